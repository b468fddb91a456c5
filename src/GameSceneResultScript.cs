using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End of a match, on the result panel: win, loss or draw, both players, and the title bar filled
/// from the last USI values the play script stored. Play again and home leave through the settings
/// script's goToLobby, so the server gets USI and GUL and the GUL reply opens WaitingView or
/// LobbyView (or newStore, when the title bar's store buttons asked for it).
/// </summary>
public class GameSceneResultScript : MonoBehaviour {

	public Text finalResultText, playerNameText, player2NameText, playAgainText, homeText;
	public Image playerImage, player2Image;
	public GameScenePlayScript gamePlayScript;
	public GameSceneSettingsScript settingsScript;
	public MGParicleSystem winnerParticles;

	public void showFinalResultView(bool isWinner, bool isDraw) {
		playerNameText.text = GlobalScript.playerName;
		player2NameText.text = GlobalScript.player2Name;
		playerImage.sprite = GlobalScript.playerImage;
		player2Image.sprite = GlobalScript.player2ImageSprite;
		GlobalScript.setLocalizedText (playAgainText, "Key.PlayAgain", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText (homeText, "Key.GoHome", GlobalScript.currentLanguagesValues);
		if (isDraw) {
			GlobalScript.setLocalizedText (finalResultText, "Key.Draw", GlobalScript.currentLanguagesValues);
		} else if (isWinner) {
			GlobalScript.setLocalizedText (finalResultText, "Key.YouWin", GlobalScript.currentLanguagesValues);
			winnerParticles.particleSystemWinner.gameObject.SetActive (true);
		} else {
			GlobalScript.setLocalizedText (finalResultText, "Key.YouLose", GlobalScript.currentLanguagesValues);
		}
		StartCoroutine (showTitleBar ());
	}

	// The USI reply that ends a match comes with the last answer, so the bar waits for it.
	IEnumerator showTitleBar() {
		yield return new WaitForSeconds (1.5f);
		if (!GlobalScript.isGuestLogin) {
			gamePlayScript.titleBar.GetComponent<titleBarScript> ().detailsProgressBar (GameScenePlayScript.barMin, GameScenePlayScript.barMax,
				GameScenePlayScript.barScore, 0.0f, 1.0f, GameScenePlayScript.newTitle);
		}
	}

	public void playAgain() {
		gamePlayScript.toWaiting = true;
		settingsScript.goToLobby ();
	}

	public void goHome() {
		settingsScript.goToLobby ();
	}
}
