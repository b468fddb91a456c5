/*
 * Runs a five-page tutorial where only the item at itemIndex is visible, and Next and Back move
 * that index by one. Each move hides the old item, shows the new one, selects the matching dot and
 * fills both texts through setTexts. The two key lists line up with itemsList by position, so page
 * i reads its label and message from entry i. Update shows any pending hearts message, and
 * closeTutorialPanel removes the blur overlay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TuroialsScript : MonoBehaviour {
	public GameObject[] itemsList;
	private List<string> labelsKeys;
	private List<string> tutorialsMessages;
	private int itemIndex;
	public Button nextButton, backButton;
	public GridLayoutGroup dotsPanel;
	public Text tutorialMessage;
	
	public TuroialsScript()
	{
		// All three collections must keep the same length and order, because setTexts reads both
		// key lists with the same item index.
		itemsList = new GameObject[5];
		labelsKeys = new List<string> (){ "Key.LobbySoloModeText", "Key.LobbyMultiPlayText", "Key.LobbyChallengeText", "Key.Notifications", "Key.Store" };
		tutorialsMessages = new List<string> (){ "Key.TutSoloMode", "Key.TutPlay", "Key.TutChallenge", "Key.TutNotification", "Key.TutStore" };

	}
   
	void Start () {
		itemsList[0].gameObject.SetActive(true);
		setTexts (itemsList[0], itemIndex);
	}


	void Update () {
		// The heartsUpdated preference works as a one-shot mailbox: any non-empty value is shown
		// once as a popup and then cleared and saved, so later frames skip it.
		if (!PlayerPrefs.GetString ("heartsUpdated").Equals (String.Empty)) {
			string response = PlayerPrefs.GetString ("heartsUpdated");
			Image popup = GlobalScript.drawAdminMessage (GlobalScript.sceneManager.blurPanel, response);
			GlobalScript.removeWarningPopup (popup);
			PlayerPrefs.SetString ("heartsUpdated", String.Empty);
			PlayerPrefs.Save ();
		}
	}
	public void drawNextTutorialItem()
	{
		backButton.gameObject.SetActive (true);
		itemsList [itemIndex].gameObject.SetActive (false);
		itemIndex++;
		// Next hides on the last page, so with 5 items the last page reached is index 4.
		if (itemIndex == itemsList.Length-1) {
			nextButton.gameObject.SetActive (false);
		}
		if (itemIndex < itemsList.Length) {
			// The dot panel's children are matched to items by position, so child i is the dot for
			// page i.
			dotsPanel.transform.GetChild (itemIndex).GetComponent<Toggle> ().isOn = true;
			itemsList [itemIndex].gameObject.SetActive (true);
			setTexts (itemsList[itemIndex], itemIndex);
		}

	}


	public void drawPrevoisTutorialItem()
	{
		nextButton.gameObject.SetActive (true);
		itemsList [itemIndex].gameObject.SetActive (false);
		itemIndex--;
			dotsPanel.transform.GetChild (itemIndex).GetComponent<Toggle> ().isOn = true;
			itemsList [itemIndex].gameObject.SetActive (true);
		// Back hides at index 0, so the button never lowers the index below zero.
		if (itemIndex == 0) {
			backButton.gameObject.SetActive (false);
		}
		setTexts (itemsList[itemIndex], itemIndex);
	


	}


	private void setTexts(GameObject itemButton, int index)
	{
		itemButton.transform.GetChild (1).GetComponent<Text> ().text = GlobalScript.currentLanguagesValues [labelsKeys [index]];
		tutorialMessage.text = GlobalScript.currentLanguagesValues [tutorialsMessages [index]];
		// Deactivating and then reactivating the message object makes Unity run its enable
		// handling again, for example restarting an Animator on it, each time the text changes.
		tutorialMessage.gameObject.SetActive (false);
		tutorialMessage.gameObject.SetActive (true);
	}

	public void closeTutorialPanel()
	{
		GlobalScript.sceneManager.blurCanvas.gameObject.SetActive (false);
		GlobalScript.sceneManager.blurPanel.gameObject.SetActive (false);
		Camera.main.GetComponent<Blur> ().enabled = false;
	}
	

}
