/*
 * Runs the in-game settings menu: it fills localized labels, opens and closes the menu by
 * animation, mutes effects or music and saves the choice, and sends the player back to the lobby.
 * The settingsOpened flag is shared by the menu methods and goToLobby. In goToLobby it decides
 * whether leaving starts at once or only after a confirmation prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using SmartLocalization;
using Sfs2X.Entities.Data;

public class GameSceneSettingsScript : MonoBehaviour {

	public Image settingsView;
	public Image settingsLoadingView;
	public Image warningPanel;

	public Text warningText;
	public Text settingsMusicText;
	public Text settingsSoundText;
	public Text settingsHomeText;

	public Button okayButton;
	public Button cancelButton;
	public Toggle effectsToggle;
	public Toggle musicToggle;
	public GameScenePlayScript gamePlayScript;

	/// <summary>
	/// True after the scale-in clip plays; false after the scale-out clip or closeSettingsView.
	/// </summary>
	private bool settingsOpened = false;

	void Start () {
		settingsMusicText.text = GlobalScript.currentLanguagesValues["Key.Music"];
		settingsSoundText.text = GlobalScript.currentLanguagesValues["Key.SoundsEffects"];
		settingsHomeText.text = GlobalScript.currentLanguagesValues["Key.GoHome"];
	}

	void Update () {

	}

	public void openSettingsView() {
		GlobalScript.sendAnalyticsLog (AnalyticsData.CLICKED_SHORTCUT_MULTI, "shortcur multi game ", "clicked", "multi game");
		// Each call flips the flag and plays the matching clip, so two taps open and then close
		// the menu.
		if (settingsOpened == false) {
			settingsOpened = true;
			settingsView.GetComponent<Animator>().Play ("SettingScaleAnimationClip");
		} else {
			settingsOpened = false;
			settingsView.GetComponent<Animator>().Play ("SettingScaleOutAnimationClip");
		}
	}

	public void closeSettingsView() {
		// Hides the menu object directly instead of playing the scale-out clip, and resets the
		// flag so the next open plays the scale-in clip.
		settingsView.gameObject.SetActive (false);
		settingsOpened = false;
	}

	/// <summary>
	/// With the result panel or the settings menu showing, leaves the joined room if any, sends
	/// "USI" and then "GUL"; otherwise only asks for confirmation through the warning panel.
	/// </summary>
	public void goToLobby() {	
		GlobalScript.sendAnalyticsLog (AnalyticsData.CLICKED_HOME_MULTI, "home ", "clicked", "multigame");
		// Leaving is immediate only from the result panel or the open menu; during plain play the
		// player is asked first.
		bool leavesNow = gamePlayScript.resultPanel.gameObject.activeSelf || settingsOpened;
		if (leavesNow && GlobalScript.room != null) {
			// The leave request is sent only when the local user is in the stored room; otherwise
			// a log line is printed.
			if (GlobalScript.sfs.sfs.MySelf.IsJoinedInRoom (GlobalScript.room)) {
				print ("joined the room");
				GlobalScript.sfs.Send (new LeaveRoomRequest (GlobalScript.room));
			} else {
				print ("not joined the room");
			}
		}
		Sfs2X.Entities.Data.SFSObject paramUnSubscribe = new Sfs2X.Entities.Data.SFSObject ();
		if (leavesNow) {
			GlobalScript.sfs.Send (new Sfs2X.Requests.ExtensionRequest ("USI", paramUnSubscribe));
		}
		// The result panel is checked first, so if it and the menu both show, grv is true and the
		// loading view stays hidden.
		if (gamePlayScript.resultPanel.gameObject.activeSelf == true) {
			Sfs2X.Entities.Data.SFSObject param = new Sfs2X.Entities.Data.SFSObject ();
			param.PutBool ("grv", true);
			// ig copies GlobalScript.isGuestLogin on both branches.
			if (GlobalScript.isGuestLogin == true) {
				param.PutBool ("ig", true);
			} else {
				param.PutBool ("ig", false);
			}
			GlobalScript.sfs.Send (new Sfs2X.Requests.ExtensionRequest ("GUL", param));
		} else if (settingsOpened == true) {
			// The loading view stays up after the request; this method never hides it.
			settingsLoadingView.gameObject.SetActive (true);
			Sfs2X.Entities.Data.SFSObject param = new Sfs2X.Entities.Data.SFSObject ();
			param.PutBool ("grv", false);
			if (GlobalScript.isGuestLogin == true) {
				param.PutBool ("ig", true);
			} else {
				param.PutBool ("ig", false);
			}
			GlobalScript.sfs.Send (new Sfs2X.Requests.ExtensionRequest ("GUL", param));
		} else {
			warningPanel.gameObject.SetActive (true);
			warningText.text = GlobalScript.currentLanguagesValues["Key.WantExit"];
			warningText.GetComponent<FixGUITextCS> ().ResetValues ();
			okayButton.gameObject.SetActive (true);
			cancelButton.gameObject.SetActive (true);
		}
	}

	public void muteEffects() {
		GlobalScript.sendAnalyticsLog ("challenge:clicked", "soundeffect ", "clicked", "multigame");
		// A toggle that is on means muted, stored as effectSound 1; off re-enables the camera's
		// AudioSource and stores 0.
		if (effectsToggle.isOn) {
			Camera.main.GetComponent<AudioSource> ().enabled = false;
			PlayerPrefs.SetInt ("effectSound", 1);
		} else {
			Camera.main.GetComponent<AudioSource> ().enabled = true;
			PlayerPrefs.SetInt ("effectSound", 0);
		}
		// Save writes the preference to disk now instead of at application quit.
		PlayerPrefs.Save ();
	}

	public void muteMusic() {
		GlobalScript.sendAnalyticsLog (AnalyticsData.CLICKED_SOUND_MULTI, "sound", "clicked", "multigame");
		if (musicToggle.isOn) {
			// Music is silenced both by deactivating its object and by disabling its AudioSource;
			// musicSound is 1 when muted.
			GlobalScript.gameSceneMusicObject.gameObject.SetActive (false);
			GlobalScript.gameSceneMusicObject.GetComponent<AudioSource> ().enabled = false;
			PlayerPrefs.SetInt ("musicSound", 1);
		} else {
			GlobalScript.gameSceneMusicObject.gameObject.SetActive (true);
			GlobalScript.gameSceneMusicObject.GetComponent<AudioSource> ().enabled = true;
			PlayerPrefs.SetInt ("musicSound", 0);
		}
		PlayerPrefs.Save ();
	}
}
