/*
 * Shows whose turn it is by switching the overlay and block button, the turn label, and the timer
 * and side animations. On the opponent's turn the overlay and button are shown, and on the
 * player's own turn both are hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneTurnScript : MonoBehaviour {

	public Image viewPanel;
	public Text turnText;
	public Text blueTimerText;
	public Button turnBlockButton;
	public GameScenePlayScript gameScenePlayScript;

	void Start () {
	}

	void Update () {

	}

	public void setBlockButton(bool shouldBlocked) {
		print ("Should be blocked " + shouldBlocked);
		// The overlay and the button are always shown or hidden together.
		if (shouldBlocked == true) {
			turnBlockButton.gameObject.SetActive (true);
			viewPanel.gameObject.SetActive (true);
		} else {
			turnBlockButton.gameObject.SetActive (false);
			viewPanel.gameObject.SetActive (false);
		}
	}

	public void startTimerAnimation () {
		blueTimerText.gameObject.SetActive (true);
		// The timer text is activated first, since an Animator on an inactive object does not
		// play.
		blueTimerText.GetComponent<Animator> ().Play ("TurnTimerStartClip");
	}

	public void switchAnimation(bool isMyTurn) {
		blueTimerText.gameObject.SetActive (true);
		if (isMyTurn == true) {
			blueTimerText.GetComponent<Animator> ().Play ("TurnTimerMyTurnClip");
			viewPanel.gameObject.SetActive (false);
			turnBlockButton.gameObject.SetActive (false);
			gameScenePlayScript.gameScenePanel.GetComponent<Animator> ().Play ("PlayerRightTurn");
		} else {
			viewPanel.gameObject.SetActive (true);
			turnBlockButton.gameObject.SetActive (true);
			// The label is deactivated, given its localized text, then reactivated, so its
			// components get a fresh enable.
			turnText.gameObject.SetActive (false);
			turnText.text = (GlobalScript.currentLanguagesValues["Key.Turn"]);
			turnText.gameObject.SetActive (true);
			blueTimerText.GetComponent<Animator> ().Play ("TurnTimerStartClip");
			gameScenePlayScript.gameScenePanel.GetComponent<Animator> ().Play ("PlayerLeftTurn");
		}
	}
}
