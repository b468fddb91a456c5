using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings view (SettingsView): its back button and the Android back key return to the lobby.
/// </summary>
public class SettingsScript : MonoBehaviour {
	public Button backButton;
	bool androidBackButtonClicked;

	void Start () {
		backButton.onClick.AddListener (goToLobby);
	}

	void Update () {
		// The flag makes the Escape key leave to the lobby only once.
		if (!androidBackButtonClicked && Input.GetKeyDown (KeyCode.Escape)) {
			androidBackButtonClicked = true;
			goToLobby ();
		}
	}

	public void goToLobby () {
		GlobalScript.sceneManager.closeView ("LobbyView");
	}
}
