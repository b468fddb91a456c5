/*
 * Drives the matchmaking waiting screen, from leaving the previous room until it fades into the
 * multiplayer game, single mode or the lobby. Start chooses the path: with no known opponent it
 * animates a search and sends an RM request, and otherwise it shows the opponent and moves on
 * after two seconds. Update runs a ten-second search countdown that ends the search with GTW.
 * OnExtensionResponse reacts to server commands, with SM starting a match. FixedUpdate pumps the
 * connection's events so those responses arrive. The flags gameStarted, revealPlayerTwo,
 * isWaitingPaused, homeClicked and isSingleMode, plus GlobalScript's shared statics, coordinate
 * these paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sfs2X.Util;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.UI;

public class WaitingScene : MonoBehaviour {
	private float startTime;
	public Text playerName, playerTitle;
	public Image playerImage, player2Frame, playerFrame, player2Mask ,player2Image, redBG, blueBG, image1, image2, image3, waitingPanel, loadingPanel;
	public Text player2Name, player2Title;
	private SmartFoxConnection sfs;
	public Sprite defaultImage;
	public Button searchButton, backButton, soloButton;
	/// <summary>
	/// This is copied from or into GlobalScript.playerColorId. A value of 1 picks the red and blue
	/// frames, and any other value picks the second pair of sprites.
	/// </summary>
	public static int playerColorId;
	public Sprite redPlayerImage, bluePlayerImage, redPlayer2Image, bluePlayer2Image ;
	public Canvas canvas;
	Animator anim;
	float timer = 1.0f;
	public AudioClip waitingSinlge;
	bool homeClicked, gameStarted, isSingleMode;

	public Text soloModeButtonText, refreshButtonText, homeButtonText ,noPlayersFoundText;
	public Text tryAgainText, inviteText, challengeText;

	public Image mapViewPanel;

	bool isWaitingPaused, noOneFound, revealPlayerTwo, searchIsDone, timerIsOut, disconnected;
	/// <summary>
	/// seconds is the live search countdown and secondsNumber is the value it is reset to after
	/// each timeout.
	/// </summary>
	private float seconds = 10, secondsNumber = 10;

	public bool musicFadeOut;
	bool androidBackButtonCliked;

	// Use this for initialization
	void Start () {
		GlobalScript.sendAnalyticsLog (AnalyticsData.WAITING_VISIT, string.Empty, string.Empty, "Waiting View");
		gameStarted = false;
		sfs = GlobalScript.sfs;
		sfs.Caller = this;
		sfs.Send (new LeaveRoomRequest (GlobalScript.room));
		GlobalScript.room = null;
		// An empty opponent name means no opponent has been assigned, so the search path runs.
		// Otherwise the opponent is already known, is shown at once, and the game opens after two
		// seconds.
		if (GlobalScript.player2Name.Equals (string.Empty)) {
			waitingPanel.GetComponent<Animator> ().Play ("WaitingFadeIn");
			player2Name.text = GlobalScript.currentLanguagesValues ["Key.Searhing"];
			player2Title.text = GlobalScript.currentLanguagesValues ["Key.Opponent"];
			StartCoroutine (drawItem ());
		} else {
			player2Name.text = GlobalScript.player2Name;
			player2Title.text = GlobalScript.player2Title;
			StartCoroutine (GlobalScript.coDownloadImage (player2Image, GlobalScript.player2Image, 2, defaultImage));
			playerName.text = GlobalScript.playerName;
			playerTitle.text = GlobalScript.playerTitle;
			waitingPanel.GetComponent<Animator> ().Play ("Player2DataAnimation");
			backButton.gameObject.SetActive (false);
			revealPlayerTwo = true;
			player2Name.gameObject.SetActive (true);
			player2Title.gameObject.SetActive (true);
			player2Image.gameObject.SetActive (true);
			player2Mask.gameObject.SetActive (true);
		
			playerColorId = GlobalScript.playerColorId;
			if (playerColorId == 1) {
				playerFrame.sprite = redPlayerImage;
				player2Frame.sprite = bluePlayerImage;
			}else{
				playerFrame.sprite = redPlayer2Image;
				player2Frame.sprite = bluePlayer2Image;
			}

			StartCoroutine (goToGameScene (2));
		}
	}


	IEnumerator drawItem() {
		// The short wait lets the WaitingFadeIn clip started in Start play before it is replaced
		// by WaitingAnimation.
		yield return new WaitForSeconds (0.3f);
		waitingPanel.GetComponent<Animator> ().Play ("WaitingAnimation");
		anim = blueBG.GetComponent<Animator> ();
		startTime = Time.time;

		// Lowering first matters because ToTitleCase leaves all-capital words as they are. "ALPHA
		// BETA" would stay unchanged, but "alpha beta" becomes "Alpha Beta".
		playerName.text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase (GlobalScript.playerName.ToLower());
		playerTitle.text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase (GlobalScript.playerTitle.ToLower());
		playerImage.sprite = GlobalScript.playerImage;
		
		// There are three cases. A plain search sends RM. A non-default scene waits for an already
		// paired opponent. Waiting for an accept shows a placeholder until SM arrives.
		if (!GlobalScript.isWaitingForAccept) {
			if (GlobalScript.isDefaultWaitingScene) {
				GlobalScript.sendAnalyticsLog (AnalyticsData.WAITING_OPPONENT, "Opponents found ", "false", string.Empty);
				ISFSObject obj = new SFSObject ();
				// The "ig" flag tells the server whether the search comes from a guest login.
				if (GlobalScript.isGuestLogin) {
					obj.PutBool ("ig", true);
				} else {
					obj.PutBool ("ig", false);
				}
				sfs.Send (new ExtensionRequest ("RM", obj));
			} else {
				print("wait other player");
				StartCoroutine(waitOtherPlayer());
			}
		} else {
			GlobalScript.sendAnalyticsLog (AnalyticsData.WAITING_OPPONENT, "Opponents found ","true", string.Empty);
			noOneFound = false;
			player2Name.gameObject.SetActive (true);
			player2Title.gameObject.SetActive (true);
			player2Image.gameObject.SetActive (true);
			player2Mask.gameObject.SetActive (true);
			player2Name.text = GlobalScript.currentLanguagesValues ["Key.Searhing"];
			player2Title.text = GlobalScript.currentLanguagesValues ["Key.Opponent"];
			playerColorId = GlobalScript.playerColorId;
		}
	}

	/// <summary>
	/// The timeline from the start of this coroutine is: reveal after 1 s, names at about 1.5 s
	/// through the Invoke, then goToGameScene waits 2 s more, so the fade begins at about 5 s.
	/// </summary>
	IEnumerator waitOtherPlayer()
	{
		backButton.gameObject.SetActive (false);
		yield return new WaitForSeconds (1);
		revealPlayerTwo = true;
		player2Name.gameObject.SetActive (true);
		player2Title.gameObject.SetActive (true);
		player2Image.gameObject.SetActive (true);
		player2Mask.gameObject.SetActive (true);
		playerColorId = GlobalScript.playerColorId;
		if (playerColorId == 1) {
			playerFrame.sprite = redPlayerImage;
			player2Frame.sprite = bluePlayerImage;
		}else{
			playerFrame.sprite = redPlayer2Image;
			player2Frame.sprite = bluePlayer2Image;
		}
		player2Name.text = GlobalScript.currentLanguagesValues ["Key.Searhing"];
		player2Title.text = GlobalScript.currentLanguagesValues ["Key.Opponent"];
		StartCoroutine (GlobalScript.coDownloadImage (player2Image, GlobalScript.player2Image, 2, defaultImage));
		// Invoke finds the method by its name string, so renaming drawPlayerTwoLabels would stop
		// the labels from being set without any compile error.
		Invoke ("drawPlayerTwoLabels", 0.5f);
		yield return new WaitForSeconds (2);
		StartCoroutine (goToGameScene (2));
	}
	/// <summary>
	/// SmartFox callbacks such as OnExtensionResponse run only when ProcessEvents is called here,
	/// once per physics step. When there is no connection, the disconnected flag makes the
	/// lost-connection popup and scene change happen once.
	/// </summary>
	void FixedUpdate () {
		if (sfs != null) {
			sfs.sfs.ProcessEvents ();
		} else if (!disconnected) {
			disconnected = true;
			Image popup = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ConnectionLost"]);
			GlobalScript.removeWarningPopup (popup);
			StartCoroutine (goConnectionIsLost ());
		}
	}

	IEnumerator showSingleModeButton()
	{
		searchButton.gameObject.SetActive (true);
		noPlayersFoundText.gameObject.SetActive (true);

	
		GlobalScript.setLocalizedText (soloModeButtonText, "Key.LobbySoloModeText", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText (refreshButtonText, "Key.Refresh", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText (homeButtonText, "Key.GoHome", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText (noPlayersFoundText, "Key.NoPlayersFound", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText (inviteText, "Key.Invite", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText (challengeText, "Key.Challenge", GlobalScript.currentLanguagesValues);

		// Setting speed to zero freezes the map animation while the retry buttons are up.
		// refreshSearch sets it back to 1.
		mapViewPanel.GetComponent<Animator> ().speed = 0.0f;
		yield return new WaitForSeconds (0.3f);
		if (waitingPanel.GetComponent<Animator> () != null) {
			waitingPanel.GetComponent<Animator> ().Play ("GotoSingleModeClip");
		}
	}

	void Update(){
		// The countdown only runs while the search button is hidden, so showing it pauses the
		// search timer; it stops for good once a match is found.
		if (!searchButton.IsActive() && !gameStarted) {
			// The whole part is taken before the decrement, so the branch fires on the first frame
			// where seconds is below 1. Starting from 10, that is after about 9 s, since (int)0.9
			// is 0.
			int wholeSeconds = (int)seconds;
			seconds -= Time.deltaTime;
			if (wholeSeconds <= 0) {
				// Once the search button is shown, the condition above stops the countdown.
				// seconds is reset to 10, so the next search starts a fresh countdown.
				sfs.Send (new ExtensionRequest ("GTW", new SFSObject ()));
				sfs.Send (new LeaveRoomRequest ());
				searchButton.gameObject.SetActive (true);
				soloButton.gameObject.SetActive (true);
				noPlayersFoundText.gameObject.SetActive (true);
				StartCoroutine (showSingleModeButton ());
				noOneFound = true;
				seconds = secondsNumber;
			}
		}

		// The countdown only advances while revealPlayerTwo is set, and it falls three times
		// faster than real time, so 1.0 lasts about a third of a second.
		if (revealPlayerTwo) {
			if (timer > 0.0f) {
				timer -= Time.deltaTime * 3f;
			} else {
				// Once the timer is spent this starts a new coroutine on every frame while
				// revealPlayerTwo stays set, replaying the player-two animation each time.
				StartCoroutine (scaleAnimation ());
			}
		}

		// This is the same one-shot heartsUpdated mailbox, drawn over the waiting panel.
		if (!PlayerPrefs.GetString ("heartsUpdated").Equals (String.Empty)) {
			string response = PlayerPrefs.GetString ("heartsUpdated");
			Image popup = GlobalScript.drawAdminMessage (waitingPanel, response);
			GlobalScript.removeWarningPopup (popup);
			PlayerPrefs.SetString ("heartsUpdated", String.Empty);
			PlayerPrefs.Save ();
		}

	}

	/// <summary>
	/// The Animator is re-enabled before Play so the clip runs even if the Animator was turned off.
	/// </summary>
	IEnumerator scaleAnimation()
	{
		yield return new WaitForSeconds (0.1f);
		waitingPanel.GetComponent<Animator> ().enabled = true;
		waitingPanel.GetComponent<Animator> ().Play ("Player2DataAnimation");
	}
	/// <summary>
	/// Each server reply is chosen by its "cmd" string, and commands not listed here are ignored.
	/// </summary>
	public void OnExtensionResponse(BaseEvent e){
		// RM confirms that a search has started. It clears the retry UI, and a "w" reply hides the
		// opponent placeholder while waiting.
		if (e.Params ["cmd"].Equals ("RM")) {
			revealPlayerTwo = false;
			searchButton.gameObject.SetActive (false);
			noPlayersFoundText.gameObject.SetActive (false);
			SFSObject valueObj = (SFSObject)e.Params ["params"];
			print ("Obj RM  " + valueObj.GetDump ());
			string response = valueObj.GetUtfString ("rsp");
			if (response.Equals("w")) {
				player2Name.gameObject.SetActive (false);
				player2Title.gameObject.SetActive (false);
				player2Image.gameObject.SetActive (false);
				player2Mask.gameObject.SetActive (false);
			}
		} else if (e.Params ["cmd"].Equals ("SM")) {
			backButton.gameObject.SetActive (false);
			GlobalScript.challengerID = 0;
			GlobalScript.sendAnalyticsLog (AnalyticsData.WAITING_OPPONENT, "Opponents found ","true", string.Empty);
			gameStarted = true;
			SFSObject obj = (SFSObject)e.Params ["params"];
			GlobalScript.gameSceneSFSobject = obj;
			SFSObject god = (SFSObject)obj.GetSFSObject ("god");
			StartCoroutine (GlobalScript.coDownloadImage (player2Image, god.GetUtfString ("av"), 2, defaultImage));
			print ("Obj SM  " + obj.GetDump ());

			SFSObject gqm = (SFSObject)obj.GetSFSObject ("gqm");

			noOneFound = false;
			GlobalScript.weaponsArr = (SFSArray)obj.GetSFSArray ("wps");
			player2Name.gameObject.SetActive (true);
			player2Title.gameObject.SetActive (true);
			player2Image.gameObject.SetActive (true);
			player2Mask.gameObject.SetActive (true);
			string name = string.Empty;
			// The name in "ufn" is preferred and "un" is the fallback. A missing "ut" leaves the
			// opponent title empty.
			if (god.ContainsKey ("ufn")) {
				name = god.GetUtfString ("ufn");
			} else {
				name = god.GetUtfString ("un");
			}
			GlobalScript.player2Name = name;

			if (god.ContainsKey ("ut")) {
				GlobalScript.player2Title = god.GetUtfString ("ut");
			} else {
				GlobalScript.player2Title = string.Empty;
			}

			playerColorId = obj.GetInt ("gcid");
			Invoke ("drawPlayerTwoLabels", 0.5f);
			GlobalScript.playerColorId = playerColorId;

			// If the player already chose solo, the match is dropped for the single-mode scene.
			// Otherwise the game opens after 4 s when an invite was being accepted, or after 3 s
			// when not, unless Home was pressed.
			if (!isSingleMode) {
				revealPlayerTwo = true;
				if (playerColorId == 1) {
					playerFrame.sprite = redPlayerImage;
					player2Frame.sprite = bluePlayerImage;
				} else {
					playerFrame.sprite = redPlayer2Image;
					player2Frame.sprite = bluePlayer2Image;
				}

				if (!homeClicked) {
					if (GlobalScript.isWaitingForAccept) {
						StartCoroutine (goToGameScene (4));
					} else {
						StartCoroutine (goToGameScene (3));
					}
						
				} else {
					print ("Home button clicked");
				}
			}else {
				loadingPanel.gameObject.SetActive (true);
				StartCoroutine (goToSingleModeScene ());
			}
		} else if (e.Params ["cmd"].Equals ("GTW")) {
			SFSObject obj = (SFSObject)e.Params ["params"];
			print ("Obj GTW  " + obj.GetDump ());
			timerIsOut = true;
		} else if (e.Params ["cmd"].Equals ("GSM")) {
			SFSObject obj = (SFSObject)e.Params ["params"];
			print ("Obj GSM  " + obj.GetDump ());
			isSingleMode = true;
			StartCoroutine (goToSingleModeScene ());
		} else if (e.Params ["cmd"].Equals ("GCU")) {
			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" GCU Obj is : " + obj.GetDump ());
			GlobalScript.connectedPlayers = (SFSArray)obj.GetSFSArray ("scu");
			GlobalScript.connectedUsersCount = GlobalScript.connectedPlayers.Size ();
		} else if (e.Params ["cmd"].Equals ("GOHL")) {
			SFSObject obj = (SFSObject)e.Params ["params"];
			print ("Hexa  GOHL Obj is : " + obj.GetDump ());
			isWaitingPaused = true;
			Image popup = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.OpponentOut"]);
			GlobalScript.removeWarningPopup (popup);
			GameObject go = GlobalScript.sceneManager.drawViewAsParent ("LobbyView");
			GlobalScript.sceneManager.fadeLobbyIn (go);
		} else if (e.Params ["cmd"].Equals ("RFR")) {
			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" RFR Obj is : " + obj.GetDump ());
			bool fa = obj.GetBool ("fa");
			string message = obj.GetUtfString ("msg");
			Image popup = GlobalScript.showPopupToast(message);
			GlobalScript.removeWarningPopup (popup);
		} else if (e.Params ["cmd"].Equals ("GODS")) {
			SFSObject obj = (SFSObject)e.Params ["params"];
			GlobalScript.gameWasEnded = true;
			print (" GODS Obj is : " + obj.GetDump ());
		}
	}

	void drawPlayerTwoLabels()
	{
		player2Name.text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase (GlobalScript.player2Name.ToLower());
		player2Title.text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase (GlobalScript.player2Title.ToLower());
	}
	/// <summary>
	/// The 0.2 s Invoke gives the WaitingFadeOut clip time to play before the lobby view is drawn.
	/// </summary>
	void goBackToLobby()
	{
		waitingPanel.GetComponent<Animator> ().Play ("WaitingFadeOut");
		GlobalScript.challengerID = 0;
		Invoke ("loadLobbyView", 0.2f);
	}

	void loadLobbyView()
	{
		GlobalScript.sendAnalyticsLog (AnalyticsData.WAITING_EXIT_TO_LOBBY, string.Empty, string.Empty, string.Empty);
		GameObject go = GlobalScript.sceneManager.drawViewAsParent ("LobbyView");
	}

	IEnumerator goToGameScene(float seconds) {
		// Checked when the coroutine starts and again after the wait, so a pause that arrives
		// during the wait (the opponent left) also stops the scene change.
		if (!isWaitingPaused) {
			yield return new WaitForSeconds (seconds);
			if (isWaitingPaused) {
				yield break;
			}
			// These two flags are reset so that the next visit to this scene takes the plain
			// search path.
			GlobalScript.isDefaultWaitingScene = true;
			GlobalScript.isWaitingForAccept = false;
			GlobalScript.sceneManager.fadeViewIn (this.gameObject, "MultiGameScene - Panel");
		}
	}

	/// <summary>
	/// Hiding the search button restarts the Update countdown, which was reset to 10 on timeout.
	/// The RM request is sent again with the current guest flag.
	/// </summary>
	public void refreshSearch()
	{
		timerIsOut = false;
		waitingPanel.GetComponent<Animator> ().Play ("RefreshWaiting");
		mapViewPanel.GetComponent<Animator> ().speed = 1;
		revealPlayerTwo = false;
		searchButton.gameObject.SetActive (false);
		soloButton.gameObject.SetActive (false);
		blueBG.gameObject.SetActive (true);
		noPlayersFoundText.gameObject.SetActive (false);
		noOneFound = false;
		sfs.Caller = this;
		ISFSObject obj = new SFSObject ();
		if (GlobalScript.isGuestLogin) {
			obj.PutBool ("ig", true);
		} else {
			obj.PutBool ("ig", false);
		}
		sfs.Send (new ExtensionRequest ("RM", obj));
		GlobalScript.sendAnalyticsLog (AnalyticsData.WAITING_TO_SEARCH_AGAIN, "Waiting View", "Search Again", "Waiting View");
	}


	/// <summary>
	/// This does nothing once a match has started. Otherwise it sends GTW only if the timeout has
	/// not already sent one, including "sid" when a challenger is set, and returns to the lobby
	/// even without a connection.
	/// </summary>
	public void goToLobby()
	{

		homeClicked = true;
		print ("game started ? " + gameStarted);
		if (!gameStarted) {
			if (sfs != null && sfs.IsConnected ()) {
				print ("sfs connected " + timerIsOut);
				if (!timerIsOut) {
					if (GlobalScript.challengerID != 0) {
						print ("challenger id " +GlobalScript.challengerID);
						ISFSObject obj = new SFSObject ();
						obj.PutInt ("sid", GlobalScript.challengerID);
						sfs.Send (new ExtensionRequest ("GTW", obj));
					} else {
						print ("challenger id is zero ");
						sfs.Send (new ExtensionRequest ("GTW", new SFSObject ()));
					}
				}
			} else {
				print ("GTW sent");
			}
			goBackToLobby ();
		}
		return;
	}

	void OnConnectionLost (BaseEvent e) {
		print ((string)e.Params["reason"]);

		Image popup = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
		GlobalScript.removeWarningPopup (popup);
		StartCoroutine (goConnectionIsLost ());
	}
	IEnumerator destroyToast(Image toastObj)
	{
		yield return new WaitForSeconds (2);
		GlobalScript.removePopupToast (toastObj);
	}

	/// <summary>
	/// The 2 s delay lets the lost-connection toast be seen first. Guests go to the login scene,
	/// and other players are marked as having an old connection and go to the silent scene.
	/// </summary>
	IEnumerator goConnectionIsLost()
	{
		yield return new WaitForSeconds (2);
		if (GlobalScript.isGuestLogin) {
			GlobalScript.sceneManager.fadeViewIn (this.gameObject, GlobalScript.SceneNames.LoginScene.ToString ());
		} else {
			GlobalScript.isOldConnection = true;
			GlobalScript.sceneManager.fadeViewIn (this.gameObject, GlobalScript.SceneNames.SilentScene.ToString ());
		}
	}
		
	/// <summary>
	/// isSingleMode is set so that an SM or room-join event arriving afterwards leads to single
	/// mode instead of the multiplayer game.
	/// </summary>
	public void goToSingleMode() {
		GlobalScript.isSoloMode = true;
		GlobalScript.isMapGame = false;
		isSingleMode = true;
		GlobalScript.sendAnalyticsLog ("Lobby To Solo Game", string.Empty, string.Empty, string.Empty);
		GlobalScript.sceneManager.fadeViewIn (this.gameObject, GlobalScript.SceneNames.SingleModeScene.ToString ());
	}

	IEnumerator goToSingleModeScene() {
		yield return new WaitForSeconds (0.5f);
		GlobalScript.sceneManager.fadeViewIn (this.gameObject, GlobalScript.SceneNames.SingleModeScene.ToString ());
	}

	void onRoomJoin(BaseEvent e){
		print ("waiting on room join");
		if (isSingleMode) {
			StartCoroutine (goToSingleModeScene());
		}
	}
	void OnApplicationQuit()
	{
		print ("Application quit");
		// Listeners are removed before Disconnect, so the disconnect raises no callbacks on this
		// component while quitting.
		sfs.sfs.RemoveAllEventListeners ();
		if (sfs.sfs.IsConnected) {
			sfs.sfs.Disconnect ();
		}
		GoogleAnalyticsV4.instance.StopSession ();
	}

	private void OnUserEnterRoom(BaseEvent evt)
	{
		print ("OnUserEnterRoom esfgvent : " + evt.Params);
		User user = (User)evt.Params["user"];
		// Adding and then running Distinct leaves one entry among users that compare equal, so a
		// repeated enter event does not duplicate a user.
		GlobalScript.userList.Add (user);
		GlobalScript.userList = GlobalScript.userList.Distinct ().ToList ();
	}

	private void OnUSER_EXIT_ROOM(BaseEvent evt)
	{
		print ("OnUSER_EXIT_ROOM event : " + evt.Params);
		User user = (User)evt.Params["user"];
		GlobalScript.userList.Remove (user);

	}

	public void pushNotificationResponse(string response)
	{
		print ("push notification response " + response);
		Image popup = GlobalScript.drawAdminMessage (waitingPanel, response);
		GlobalScript.removeWarningPopup (popup);
	}

	public void goToMap()
	{	
		// Guests get the guest-login prompt instead of the map. The challenge and invite buttons
		// below follow the same rule.
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin (GlobalScript.sceneManager.toastsPanel);
		} else {
			GlobalScript.sendAnalyticsLog ("Waiting: To Map View", "Waiting View", "Map View", "Waiting View");
			GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.MapScene.ToString());

		}
	}

	public void goToChallenge()
	{	
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin (GlobalScript.sceneManager.toastsPanel);
		} else {
			GlobalScript.sendAnalyticsLog (AnalyticsData.WAITING_TO_CHALLENGE, "Waiting View", "Challenge View", "Waiting View");
			GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.ChallengeView.ToString());
		}
	}

	public void goToInvite()
	{	
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin (GlobalScript.sceneManager.toastsPanel);
		} else {
			GlobalScript.sendAnalyticsLog (AnalyticsData.WAITING_TO_INVITE, "Waiting View", "Invite View", "Waiting View");
			GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.inviteFriendsView.ToString());
		}
	}

}
