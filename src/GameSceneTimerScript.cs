/*
 * Counts down two clocks each frame, both shown as mm:ss. The turn timer appears on blueTimerText,
 * and the question timer appears on secondsText while the question panel shows. Both clocks freeze
 * once the play script on the same object reports the game ended. setTimer and setQuestionTimer
 * load the clocks, and the two doubling methods add time and set the weapons script's weaponNumber
 * back to 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneTimerScript : MonoBehaviour {

	float seconds;
	float secondsNumber;
	public bool timerStarted = false;
	public bool isGameEnded = false;
	private float timer;
	public Text blueTimerText;
	public Text secondsText;
	public Image QuestionPanel;
	public Image LeftGreenHexas;
	public Image RightGreenHexas;
	public Image BottomRedHexas;
	public Image TopRedHexas;
	private float gcqw;
	private float gqaw;

	void Update () {
		// Read every frame from the GameScenePlayScript on this same GameObject, so that component
		// must be present.
		isGameEnded = GetComponent<GameScenePlayScript>().isGameEnded;
		if (timerStarted == true && timer > 0 && isGameEnded == false) {
			// The local seconds here hides the field, so only timer counts down in this block; for
			// example, timer 125.4 shows 02:05.
			int minutes = Mathf.FloorToInt (timer / 60F);
			int seconds = Mathf.FloorToInt (timer - minutes * 60);
			string niceTime = string.Format ("{0:00}:{1:00}", minutes, seconds);
			blueTimerText.text = niceTime;
			timer -= Time.deltaTime;
		} 
			
		// Here seconds is the field set by setQuestionTimer and DoubleTime.
		if (seconds > 0 && isGameEnded == false) {
			int number = (int)seconds;
			int minutes = Mathf.FloorToInt(number / 60);
			int remainingSeconds = Mathf.FloorToInt((number - minutes * 60));
			string niceTime = string.Format("{0:00}:{1:00}",minutes, remainingSeconds);

			if (QuestionPanel.gameObject.activeSelf == true) {
				// The countdown goes on while the panel is hidden; only the text is skipped.
				secondsText.text = niceTime.ToString ();
			}
			seconds -= Time.deltaTime;
			// number is the whole-second value before subtracting; at 0.4 left it is 0, so 00:00
			// shows and the field is clamped to 0, ending the countdown.
			if (number <= 0) {
				seconds = 0;
			}
		}
	}

	public void setTimer(float timerSeconds) {
		timer = timerSeconds;
		print ("set timer my turn : " + timer);
		// Update also needs timer above zero, so a zero argument starts nothing.
		timerStarted = true;
	}
	public void setQuestionTimer(float gqaw) {
		// Truncated to whole seconds, so 15.9 becomes 15.
		seconds = (int)gqaw;
	}

	private void animateGreenHexas() {
		// Green groups play their turn clip while red groups dim; animateRedHexas does the
		// reverse.
		for (int x = 0; x < LeftGreenHexas.transform.childCount; x++) {
			LeftGreenHexas.transform.GetChild (x).GetComponent<Image> ().GetComponent<Animator> ().Play ("GreenHexaTurnClip",-1,0.0f);
		}
		for (int y = 0; y < RightGreenHexas.transform.childCount; y++) {
			RightGreenHexas.transform.GetChild (y).GetComponent<Image> ().GetComponent<Animator> ().Play ("GreenHexaTurnClip",-1,0.0f);
		}
		for (int x = 0; x < TopRedHexas.transform.childCount; x++) {
			TopRedHexas.transform.GetChild (x).GetComponent<Image> ().GetComponent<Animator> ().Play ("DimRedHexa",-1,0.0f);
		}
		for (int y = 0; y < BottomRedHexas.transform.childCount; y++) {
			BottomRedHexas.transform.GetChild (y).GetComponent<Image> ().GetComponent<Animator> ().Play ("DimRedHexa",-1,0.0f);
		}
	}

	private void animateRedHexas() {
		for (int x = 0; x < TopRedHexas.transform.childCount; x++) {
			TopRedHexas.transform.GetChild (x).GetComponent<Image> ().GetComponent<Animator> ().Play ("RedHexaTurnClip",-1,0.0f);
		}
		for (int y = 0; y < BottomRedHexas.transform.childCount; y++) {
			BottomRedHexas.transform.GetChild (y).GetComponent<Image> ().GetComponent<Animator> ().Play ("RedHexaTurnClip",-1,0.0f);
		}
		for (int x = 0; x < LeftGreenHexas.transform.childCount; x++) {
			LeftGreenHexas.transform.GetChild (x).GetComponent<Image> ().GetComponent<Animator> ().Play ("DimGreenHexa",-1,0.0f);
		}
		for (int y = 0; y < RightGreenHexas.transform.childCount; y++) {
			RightGreenHexas.transform.GetChild (y).GetComponent<Image> ().GetComponent<Animator> ().Play ("DimGreenHexa",-1,0.0f);
		}
	}

	public void DoubleTime (float secondsNumber)
	{
		// Only the question clock grows; the turn clock is what doubleOpponentTime extends.
		seconds = seconds + secondsNumber;
		QuestionPanel.GetComponent<GameSceneQuestionScript>().weaponsScript.weaponNumber = 10;
	}

	public void doubleOpponentTime (float timerSeconds) {
		timer = timer + timerSeconds;
		QuestionPanel.GetComponent<GameSceneQuestionScript>().weaponsScript.weaponNumber = 10;
	}
}
