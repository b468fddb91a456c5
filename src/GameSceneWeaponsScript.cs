/*
 * Handles a weapon pick during a multiplayer question. The pick is logged with the matching
 * weaponsPoints entry, then a guest gets the sign-in prompt, or for other players the choice is
 * recorded and the current answer is sent through the question script. weaponSelected stops later
 * picks from overwriting weaponNumber.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneWeaponsScript : MonoBehaviour {

	public GameSceneQuestionScript questionScript;
	public GameScenePlayScript gamePlayScript;
	public bool weaponSelected;
	public bool tryTwiceSelected;
	/// <summary>
	/// The timer script's doubling methods also put this back to 10.
	/// </summary>
	public int weaponNumber = 10;

	void Start () {
	}

	void Update () {

	}
		
	public void setWeapon(int weaponNo) {
		
		switch (weaponNo) {
		case 1:
			// Any number other than 1, 2 or 3 is logged as Double Time.
			GlobalScript.sendAnalyticsLog (AnalyticsData.MULTI_GAME_WEAPON_USED, "Remove two answers Clicked", gamePlayScript.weaponsPoints [1].ToString (), string.Empty);
			break;
		case 2:
			GlobalScript.sendAnalyticsLog (AnalyticsData.MULTI_GAME_WEAPON_USED, "Pass Question Clicked", gamePlayScript.weaponsPoints [2].ToString (), string.Empty);
			break;
		case 3:
			GlobalScript.sendAnalyticsLog (AnalyticsData.MULTI_GAME_WEAPON_USED, "Try Twice Clicked", gamePlayScript.weaponsPoints [3].ToString (), string.Empty);
			break;
		default:
			// Cases 1 to 3 read indexes 1 to 3, so weaponsPoints needs at least four entries.
			GlobalScript.sendAnalyticsLog (AnalyticsData.MULTI_GAME_WEAPON_USED, "Double Time Clicked", gamePlayScript.weaponsPoints [0].ToString (), string.Empty);
			break;
		}

		// Guests only see the prompt; weaponNumber and weaponSelected stay unchanged.
		if (GlobalScript.isGuestLogin == true) {
			GlobalScript.drawGuestLogin (GlobalScript.sceneManager.toastsPanel);
		} else if (weaponSelected == false) {
			weaponNumber = weaponNo;
			weaponSelected = true;
			string myScoreStringMultiGame = GlobalScript.sfs.sfs.MySelf.GetVariable ("pt").GetIntValue ().ToString ();
			string formatedStringMultiGame = GlobalScript.formatString (myScoreStringMultiGame);
			// The answer goes out with the question script's current isCorrectAnswer, after
			// weaponNumber is set.
			questionScript.sendAnswer (questionScript.isCorrectAnswer);
		}
	}
}
