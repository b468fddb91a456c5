/*
 * Shows a top-10 leaderboard for three scopes (language, the "hexa" list and friends) and acts as
 * the SmartFox event target while that view is open. Start and the three toggle handlers each send
 * one extension request (GTL, GTH or GTF). OnExtensionResponse receives the reply and passes its
 * "rsp" array to DrawListView, which rebuilds the active panel's rows. FixedUpdate pumps SmartFox
 * events, so responses and pushed commands (challenges, match start, friend requests, gifts)
 * arrive through OnExtensionResponse and the other On* handlers. The shared GlobalScript holds
 * session state such as guest mode, the selected profile and match data for the waiting scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Requests;

public class Top10 : MonoBehaviour {

	public Toggle hexaToggle;
	public Toggle friendsToggle;
	public Text noFriendsText;
	public Image viewPanel;
	public Toggle languagesToggle;
	public Sprite pendingImage;
	public Sprite challengeClicked;
	/// <summary>
	/// Shared connection wrapper from GlobalScript; each request path sets its Caller to this view
	/// before sending.
	/// </summary>
	SmartFoxConnection sfs;
	public Sprite yellowMask;

	public Image LoadingObj;

	public VerticalLayoutGroup grid;
	public VerticalLayoutGroup languagePanel;
	public VerticalLayoutGroup hexaPanel;
	public VerticalLayoutGroup friendsPanel;
	public ScrollRect scroolRect;

	/// <summary>
	/// Set once the lost-connection toast has been shown from FixedUpdate, so it is not repeated
	/// every physics step.
	/// </summary>
	bool disconnected = false;
	/// <summary>
	/// Latches the first Escape press so the lobby is opened only once.
	/// </summary>
	bool androidBackButtonClicked = false;

	public Text viewNameText;
	public Text languageText;
	public Text hexaText;
	public Text friendsText;
	bool internetIsValid = true;

	// Use this for initialization
	void Start () {

		GlobalScript.sendAnalyticsLog(AnalyticsData.TOP_10_VISIT, "", "", "Top-10 View");

		// Assumes the language table already holds "Key.Top10"; a missing key throws before the
		// rest of Start runs.
		viewNameText.text = GlobalScript.currentLanguagesValues["Key.Top10"];

		LoadingObj.gameObject.SetActive (true);

		GlobalScript.setLocalizedText (noFriendsText, "Key.NoFriends", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText (hexaText, "Key.Hexa", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText (languageText, "Key.Language", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText (friendsText, "Key.Friends", GlobalScript.currentLanguagesValues);


		sfs = GlobalScript.sfs;
		sfs.Caller = this;

		// The language list is the one loaded first, so its toggle is locked and the other two
		// stay selectable.
		hexaToggle.interactable = true;
		friendsToggle.interactable = true;
		languagesToggle.interactable = false;

		StartCoroutine (getTopTenList ());
	}
	/// <summary>
	/// Waits 0.3 s before asking for the language top list, then re-asserts Caller in case another
	/// view took it during the wait.
	/// </summary>
	private IEnumerator getTopTenList(){
		yield return new WaitForSeconds (0.3f);
		sfs.Caller = this;
		SFSObject sfsObject = new SFSObject ();
		// The "ig" flag tells the server whether the request comes from a guest session; the same
		// flag is sent by every list request.
		if (GlobalScript.isGuestLogin)
			sfsObject.PutBool ("ig", true);
		else
			sfsObject.PutBool ("ig", false);

		sfs.Send (new ExtensionRequest ("GTL", sfsObject));

	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so childCount stays the same during the loop
	/// and every child of the current grid is removed.
	/// </summary>
	void RemoveListViewItems()
	{   

		for (int i = 0; i < grid.gameObject.transform.childCount; i++) {
			Destroy(grid.gameObject.transform.GetChild(i).gameObject);
		}
	}
	private IEnumerator destroyToast(Image toastObj){

		yield return new WaitForSeconds (2f);
		GlobalScript.removePopupToast (toastObj);
	}

	private IEnumerator destroyToastChallenge(Image toastObj){

		yield return new WaitForSeconds (30f);
		GlobalScript.removePopupToast (toastObj);
	}


	private IEnumerator enableText(Text txt){
		viewPanel.transform.GetChild (0).GetComponent<Animator> ().enabled = false;
		yield return new WaitForSeconds (0.1f);
		txt.enabled = true;
	}

	/// <summary>
	/// Clears the current grid and builds one row per entry, in server order, so entry i is shown
	/// with rank i+1. An empty array only shows the "no friends" text.
	/// </summary>
	void  DrawListView(SFSArray response)
	{
		int count = response.Size ();
		noFriendsText.gameObject.SetActive (false);
		RemoveListViewItems ();

		// The scroll view is pointed at whichever panel grid refers to, because the toggle
		// handlers swap grid between the three panels.
		scroolRect.content =grid.GetComponent<RectTransform>();

		if (count == 0) {
			noFriendsText.gameObject.SetActive (true);
		} else {
			// Rows are 180 high, with 916 as the minimum content height. For example, 3 rows give
			// 540, which is raised to 916. 10 rows give 1800, and the grid is then moved by half
			// the viewport height minus 900.
			float height = count * 180f;

			if (height < 916f)
			{				
				grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, 916);
				height = 916f;
			}
			else
			{
				grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, height);

				float offset = scroolRect.GetComponent<RectTransform>().rect.height/2 - grid.GetComponent<RectTransform>().rect.height/2 ;
				grid.transform.localPosition = new Vector3(grid.transform.localPosition.x,offset,0);
			}




			for (int i = 0; i < count; i++) {

				SFSObject obj1 = (SFSObject)response.GetSFSObject (i);
				string name = string.Empty;
				// A literal "null" string, or a read that throws, falls back to the "un" field for
				// the display name.
				try {
					name = obj1.GetUtfString ("ufn");
					if(name.Equals("null"))
					{
						name = obj1.GetUtfString ("un");
					}
				} catch (Exception e) {

					name = obj1.GetUtfString ("un");
				}

				string id = obj1.GetInt ("id").ToString ();
				string score = obj1.GetInt ("scr").ToString ();
				string avatar = obj1.GetUtfString ("av").ToString ();
				string frameId = string.Empty;
				// The frame id doubles as the name of a sprite in Resources, so "1" is used when
				// it is missing or null.
				if (obj1.IsNull ("fid")) {
					frameId = "1";
				} else {
					frameId = obj1.GetInt ("fid").ToString ();
				}
				string title = obj1.GetUtfString ("ut").ToString ();
				string serverId = obj1.GetUtfString ("sid");
				string gender = obj1.GetUtfString ("us").ToString ();
				string isMe = string.Empty;
				string wc = string.Empty;

				// "wc" may arrive as a string or an int, so both reads are tried; if both fail it
				// becomes "0". A value of "1" later marks the challenge as already sent.
				if(obj1.ContainsKey("wc")){

					try {
						wc = obj1.GetUtfString ("wc");
					} catch (Exception e) {
						try {
							wc = obj1.GetInt ("wc").ToString ();
						} catch (Exception e1) {
							wc = "0";
						}

					}
				}

				Button go = Instantiate<Button> (Camera.main.GetComponent<SceneManager> ().playersCellDataButton);
				LayoutElement goLayout = go.GetComponent<LayoutElement> ();
				goLayout.preferredHeight = 180;
				goLayout.preferredWidth = 720;
				goLayout.minWidth = 720;
				go.transform.localScale = new Vector3 (1f, 1f, 1f);
				go.transform.SetParent (grid.transform, false);

				// GetComponentsInChildren includes the row's own Button at index 0. Index 1 is
				// used as the add-friend button and index 2 as the challenge button.
				Button[] buttons = go.gameObject.GetComponentsInChildren<Button>();		
				Sprite crown1 = Instantiate (Resources.Load<Sprite> (frameId));
				go.transform.GetChild (4).GetComponent<Image> ().sprite = crown1;



				// Guests get neither button, and isMe stays empty, so the "me" highlighting below
				// never applies to them.
				if (GlobalScript.isGuestLogin) {

					buttons[1].gameObject.SetActive(false);
					buttons[2].gameObject.SetActive(false);

				} else {

					isMe = obj1.GetLong ("im").ToString ();
					var isMyFriends = obj1.GetUtfString ("imf").ToString ();
					print ("is my friends " + isMyFriends);

					// Friendship codes: "1" hides the add button, "2" or "3" shows it as pending
					// and disabled, "-1" leaves it as it is with no action, and any other value
					// makes it send a friend request.
					if (isMyFriends.Equals ("1")) {
						
						buttons [1].gameObject.SetActive (false);
					} else if (isMyFriends.Equals ("2") || isMyFriends.Equals ("3")) {

						buttons [1].image.sprite = pendingImage;
						buttons [1].interactable = false;
					} else if (!isMyFriends.Equals ("-1")) {

						buttons [1].onClick.AddListener (() => {
							GlobalScript.sendAnalyticsLog(AnalyticsData.TOP_10_FRIEND_ADDED,"friend added","friend added","");

							// The sprite check stops a second click from sending another request
							// before the disable takes effect.
							if (buttons [1].image.sprite != pendingImage) {
								buttons [1].image.sprite = pendingImage;
								GlobalScript.addFriend (id);
								buttons [1].interactable = false;
							}

						});

					}


					// Declared inside the loop body, so each row's challenge listener captures its
					// own flag, together with that row's id and serverId.
					bool challengeButtonClicked = false;

					buttons[2].onClick.AddListener(() =>{

						if(GlobalScript.isGuestLogin){
							GlobalScript.drawGuestLogin(viewPanel);
						}else {

							if (!challengeButtonClicked) {

								buttons [2].image.sprite = challengeClicked;
								GlobalScript.sendAnalyticsLog(AnalyticsData.TOP_10_FRIEND_CHALLENGED,"friend challenged","friend challenged","");

								Image toastObj = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ChallengeSent"]);
								GlobalScript.removeWarningPopup(toastObj);
								// serverId and id must parse as integers; a non-numeric "sid"
								// throws inside the click handler.
								GlobalScript.challengeFriend (int.Parse (serverId), int.Parse (id));
								challengeButtonClicked = true;
								buttons [2].interactable = false;
							}
						}
					});

					// When the server reports a challenge already sent, the challenge button
					// starts out in its clicked, disabled state.
					if (wc != null) {
						if (wc.Equals ("1")) {
							buttons [2].image.sprite = challengeClicked;
							buttons [2].interactable = false;
						}
					} else {
						wc = "0";
					}
				}
					

				// The gender string "us" selects the star and frame sprites by resource name, for
				// example "st_" + gender.
				Sprite star = Instantiate (Resources.Load<Sprite> ("st_" + gender));
				go.transform.GetChild(0).GetComponent<Image>().sprite =star;

				Sprite frame = Instantiate (Resources.Load<Sprite> ("frame_" + gender));
				go.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite =frame;

				Text[] texts = go.gameObject.GetComponentsInChildren<Text>();		
				Text nameObj = texts[0];
				Text scoreObj = texts[1];
				// The name is lowercased first and then title-cased with the current culture, so
				// "HEXA PLAYER" becomes "Hexa Player".
				nameObj.text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase ((name).ToString ().ToLower ());
				nameObj.fontSize = 35;
				// The second text in the row shows the player's title, not the score read above.
				scoreObj.text = title;


				StartCoroutine(GlobalScript.coDownloadImage (go.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image>(),avatar,0,GlobalScript.defaultMaleImage));

				// Child 7 shows an extra sprite named by "an". It is hidden when the value is
				// "null", null or empty, or when reading or loading it throws.
				string atn = string.Empty;
				try {
					atn = obj1.GetUtfString ("an");
					if (atn.Equals ("null") || atn.Equals ((string)null) || atn.Equals (string.Empty)) {
						go.transform.GetChild (7).GetComponent<Image> ().gameObject.SetActive(false);
					} else {
						Sprite atc = Instantiate (Resources.Load<Sprite> (atn));
						go.transform.GetChild (7).GetComponent<Image> ().sprite = atc;
					}
				}catch (Exception e) {
					print ("exception "+e);
					go.transform.GetChild (7).GetComponent<Image> ().gameObject.SetActive(false);
				}

					// The player's own row has both buttons hidden, full opacity and the localized
					// "me" label in place of the name.
					if (!isMe.Equals (string.Empty) && isMe.Equals ("1")) {
						buttons[1].gameObject.SetActive(false);
						buttons[2].gameObject.SetActive(false);
						go.GetComponent<Image>().color = new Color (1f,1f,1f,1f);
						GlobalScript.setLocalizedText (nameObj, "Key.Me", GlobalScript.currentLanguagesValues);
					}


				go.transform.GetChild(9).GetComponent<Text>().gameObject.SetActive(true);
				go.transform.GetChild(9).GetComponent<Text>().text = (i+1).ToString();

				// Clicking a row pushes that player's id onto the profile stack and opens the
				// profile view; for guests the click does nothing.
				go.onClick.AddListener (() => {
					if (!GlobalScript.isGuestLogin) {
						GlobalScript.fromTopTen=true;
						GlobalScript.profilesIds.Add(id);
						goToProfile ();
					}
				});
			}

		}
	}


	private void goToProfile(){

		if (!GlobalScript.isGuestLogin) {
			GlobalScript.fromTopTen = true;
			GlobalScript.sceneManager.drawView ("ProfileView",true);
		}

	}

	private IEnumerator removePanel(Image panel){
		yield return new WaitForSeconds (0.4f);
		Destroy (panel.gameObject);
	}


	/// <summary>
	/// Events are processed only while the wrapper exists. If it is null, and no guest popup is up,
	/// a single lost-connection toast is shown and the scene changes after 2 s.
	/// </summary>
	void FixedUpdate()
	{		
		if (sfs != null) {
			sfs.sfs.ProcessEvents ();
		}else if (!disconnected && !GlobalScript.guestPopupAppeared) {
			Image toastObj = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ConnectionLost"]);
			GlobalScript.removeWarningPopup(toastObj);
			StartCoroutine (goConnectionIsLost ());
			disconnected = true;
		}
	}

	void Update(){

		if (!androidBackButtonClicked && Input.GetKeyDown (KeyCode.Escape)) {
			androidBackButtonClicked = true;
			goToLobby ();
		}


		// Another part of the app leaves a message in "heartsUpdated". It is shown once and then
		// cleared and saved, so it does not appear again on the next frame.
		if (!PlayerPrefs.GetString ("heartsUpdated").Equals (string.Empty)) {

			string st = PlayerPrefs.GetString ("heartsUpdated");
			Image adminMessage = GlobalScript.drawAdminMessage (viewPanel, st);
			GlobalScript.removeWarningPopup(adminMessage);
			PlayerPrefs.SetString ("heartsUpdated", string.Empty);	
			PlayerPrefs.Save ();
		}

	}


	/// <summary>
	/// Toggle handler: shows the hexa panel, makes it the grid and requests GTH. The request is
	/// sent only when this toggle is the one turned on.
	/// </summary>
	public void openHexaFriendsList(){
		RemoveListViewItems ();
		languagePanel.gameObject.SetActive (false);
		hexaPanel.gameObject.SetActive (true);
		friendsPanel.gameObject.SetActive (false);
		grid = hexaPanel;
		LoadingObj.gameObject.SetActive (true);

		if (hexaToggle.isOn) {

			hexaToggle.interactable = false;
			friendsToggle.interactable = true;
			languagesToggle.interactable = true;
			print ("entered hexa list ");
			sfs.Caller = this;
			SFSObject obj = new SFSObject ();
			if (GlobalScript.isGuestLogin)
				obj.PutBool ("ig", true);
			else
				obj.PutBool ("ig", false);

			sfs.Send (new ExtensionRequest ("GTH", obj));
		}
	}

	public void openMyFriendsList(){
		RemoveListViewItems ();
		languagePanel.gameObject.SetActive (false);
		hexaPanel.gameObject.SetActive (false);
		friendsPanel.gameObject.SetActive (true);
		grid = friendsPanel;
		LoadingObj.gameObject.SetActive (true);
		if (friendsToggle.isOn) {
			hexaToggle.interactable = true;
			friendsToggle.interactable = false;
			languagesToggle.interactable = true;

			// Guests cannot have friends, so no GTF request is sent. The spinner is hidden and the
			// empty-list text is shown with the guest login prompt.
			if (GlobalScript.isGuestLogin) {

				GlobalScript.drawGuestLogin(viewPanel);
				LoadingObj.gameObject.SetActive (false);
				noFriendsText.gameObject.SetActive (true);

			} else {

				sfs.Caller = this;
				SFSObject obj = new SFSObject ();
				if (GlobalScript.isGuestLogin)
					obj.PutBool ("ig", true);
				else
					obj.PutBool ("ig", false);

				sfs.Send (new ExtensionRequest ("GTF", obj));
			}
		}
	}

	public void openLanguagesList(){
		RemoveListViewItems ();
		LoadingObj.gameObject.SetActive (true);
		languagePanel.gameObject.SetActive (true);
		hexaPanel.gameObject.SetActive (false);
		friendsPanel.gameObject.SetActive (false);
		grid = languagePanel;

		if (languagesToggle.isOn) {

			hexaToggle.interactable = true;
			friendsToggle.interactable = true;
			languagesToggle.interactable = false;
			print ("entered language list ");

			sfs.Caller = this;
			SFSObject obj = new SFSObject ();
			if (GlobalScript.isGuestLogin)
				obj.PutBool ("ig", true);
			else
				obj.PutBool ("ig", false);

			sfs.Send (new ExtensionRequest ("GTL", obj));
		}
	}



	/// <summary>
	/// Closes this view by asking the scene manager to return to the lobby.
	/// </summary>
	public void goToLobby(){
		GlobalScript.sceneManager.closeView("LobbyView");
	}

	/// <summary>
	/// Dispatches every extension response by its "cmd" name. The three list commands share one
	/// rendering path, and the other commands deal with challenges, match start, friends, gifts and
	/// event notices pushed while this view is active.
	/// </summary>
	public void OnExtensionResponse(BaseEvent e) {

		print ("e "+e.Params ["cmd"]);
		if (e.Params ["cmd"].Equals ("GTH") || e.Params ["cmd"].Equals ("GTF")|| e.Params ["cmd"].Equals ("GTL")) {
			
			SFSObject obj = (SFSObject)e.Params["params"];
			print ("Obj is "+e.Params ["cmd"] +" "+ obj.GetDump ());

			DrawListView ((SFSArray)obj.GetSFSArray ("rsp"));
			LoadingObj.gameObject.SetActive (false);

		}else if (e.Params ["cmd"].Equals ("SFR")) {

			SFSObject obj = (SFSObject)e.Params["params"];

			print ("Obj is " + e.Params["cmd"]+" "+ obj.GetDump ());
			GlobalScript.sendAnalyticsLog(AnalyticsData.TOP_10_FRIEND_ADDED,"friend added","friend added","");

		}else if(e.Params ["cmd"].Equals("CH") || e.Params ["cmd"].Equals("SWS")) {

			SFSObject obj = (SFSObject)e.Params ["params"];

			// An empty CH/SWS payload means this player's challenge was accepted, so the flags are
			// set for the accept-waiting state before moving to the waiting scene.
			if (obj.Size () == 0) {

				GlobalScript.isDefaultWaitingScene = false;
				GlobalScript.isWaitingForAccept = true;
				StartCoroutine (goToGameScene (0.2f));

			} else {


				// The reply command follows the incoming one: CH is answered with RCH and SWS with
				// RWS, each with its own localized prompt.
				string sentCmd=string.Empty;
				string msg=string.Empty;
				if(e.Params ["cmd"].Equals("CH")){
					sentCmd = "RCH";
					msg = "Key.ChallengeYou";
				}else if(e.Params ["cmd"].Equals("SWS")){
					sentCmd = "RWS";
					msg = "Key.ChallengeToWaiting";
				}

				print (e.Params ["cmd"] + " Obj is : " + obj.GetDump ());

				if (!obj.ContainsKey ("rsp")) {

					var challengerObj = (SFSObject)obj.GetSFSObject ("god");

					var challengerName = challengerObj.GetUtfString ("ufn");
					var challengerImage = challengerObj.GetUtfString ("av");
					var sid = challengerObj.GetInt ("sid");
					var fid = challengerObj.GetInt ("fid");


					// Only one challenge panel is drawn at a time; a challenge that arrives while
					// one is showing gets no panel.
					if (GlobalScript.challengePanel == null) {
						
						Button[] buttons = GlobalScript.DrawChallengeViewPanel (viewPanel, challengerName, challengerImage, GlobalScript.defaultMaleImage, sid, fid,msg);

						StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, challengerObj.GetUtfString ("av"),2,GlobalScript.defaultMaleImage));

						// An unanswered panel is removed after 30 s. Yes or No sends the reply
						// with 1 or 0 and removes the panel after 2 s.
						StartCoroutine (destroyToastChallenge (GlobalScript.challengePanel));

						Button yes = buttons [0];
						Button no = buttons [1];


						yes.onClick.AddListener (() => {
							print ("challenge accepted " + sentCmd + " " + sid);
							GlobalScript.acceptChallenge (sentCmd, sid, 1);
							StartCoroutine (destroyToast (GlobalScript.challengePanel));
						});

						no.onClick.AddListener (() => {
							print ("challenge rejected ");
							GlobalScript.acceptChallenge (sentCmd, sid, 0);
							StartCoroutine (destroyToast (GlobalScript.challengePanel));
						});
					}

				} else if (obj.ContainsKey ("msg")) {

					Image msgPopup = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.PlayerNoAvailable"]);
					GlobalScript.removeWarningPopup(msgPopup);
				}
			

			}

		}else if (e.Params ["cmd"].Equals ("SM")) {

			SFSObject obj = (SFSObject)e.Params ["params"];
			print ("Obj SM  " + obj.GetDump ());
			// Stores the match setup (opponent name, title, image, weapons and colour id) in
			// GlobalScript for the game scene to read.
			GlobalScript.gameSceneSFSobject = obj;

			SFSObject player2Obj = (SFSObject)obj.GetSFSObject ("god");
			GlobalScript.player2Name = player2Obj.GetUtfString ("ufn");
			GlobalScript.player2Title = player2Obj.GetUtfString ("ut");

			GlobalScript.weaponsArr = (SFSArray)obj.GetSFSArray ("wps");

			GlobalScript.playerColorId = obj.GetInt ("gcid");
			GlobalScript.player2Image = player2Obj.GetUtfString ("av");

			// Colour id 1 shows the "challenge accepted" toast before the move to the waiting
			// scene 1 s later.
			if(GlobalScript.playerColorId == 1){
			
				Image popup = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeAccepted"]);
				GlobalScript.removeWarningPopup(popup);
			}


			StartCoroutine(GlobalScript.coDownloadImage (GlobalScript.challengerImage, GlobalScript.player2Image,2,GlobalScript.defaultMaleImage));

			StartCoroutine (goToGameScene (1f));

		}else if (e.Params ["cmd"].Equals ("RCH")) {

			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" RCH Obj is : " + obj.GetDump ());

			if (obj.ContainsKey ("msg")) {
				Image msgPopup = GlobalScript.showPopupToast (obj.GetUtfString ("msg"));
				GlobalScript.removeWarningPopup(msgPopup);
			} else {
				
				// Without "msg", "cha" holds the opponent's answer; only a refusal produces a
				// toast.
				bool cha = obj.GetBool ("cha");
				if (!cha) {

					Image rejectPopup = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ChallengeRejected"]);
					GlobalScript.removeWarningPopup(rejectPopup);
				}
			}
			LoadingObj.gameObject.SetActive (false);

		}else if (e.Params ["cmd"].Equals ("GCU")) {

			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" GCU Obj is : " + obj.GetDump ());

			// Replaces the connected-player list and its cached count.
			GlobalScript.connectedPlayers = (SFSArray)obj.GetSFSArray ("scu");
			GlobalScript.connectedUsersCount = GlobalScript.connectedPlayers.Size ();
			
		}else if (e.Params ["cmd"].Equals ("FIS")) {

			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" FIS Obj is : " + obj.GetDump ());
			Image onlinePlayerPopup = GlobalScript.showOnlinePopup (viewPanel, obj);
			Image image = onlinePlayerPopup.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image>();
			StartCoroutine(GlobalScript.coDownloadImage (image,obj.GetUtfString ("av"),2,GlobalScript.defaultMaleImage));
			// The online-player popup removes itself after 4 s.
			StartCoroutine (removeOnlinePopup (onlinePlayerPopup));

		}else if (e.Params ["cmd"].Equals ("REFR")) {

			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" REFR Obj is : " + obj.GetDump ());
			string ufn = obj.GetUtfString ("ufn");
			string av = obj.GetUtfString ("av");
			string msg = obj.GetUtfString ("msg");
			int fid = obj.GetInt("fid");
			int id =obj.GetInt("id");

			Image requestPopup = GlobalScript.drawFriendRequestPopup (viewPanel, ufn, id, fid, msg);
			Image image = requestPopup.transform.GetChild (0).GetChild (0).GetChild(0).GetChild (0).GetComponent<Image> ();
			StartCoroutine(GlobalScript.coDownloadImage (image,av,2,GlobalScript.defaultMaleImage));


		}else if (e.Params ["cmd"].Equals ("RFR")) {

			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" RFR Obj is : " + obj.GetDump ());
			// Only the server's message is shown; the "fa" result is read but not used here.
			bool fa = obj.GetBool ("fa");
			string msg = obj.GetUtfString ("msg");
			Image msgPopup = GlobalScript.showPopupToast (msg);
			GlobalScript.removeWarningPopup(msgPopup);

		}else if (e.Params ["cmd"].Equals ("RG")) {

			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" RG Obj is : " + obj.GetDump ());

			Image giftRecievedPanel = GlobalScript.drawGiftReceivedPanel (viewPanel, obj);

			// The gift panel may be null, and then no avatar is downloaded.
			if(giftRecievedPanel != null){
				Image image = giftRecievedPanel.transform.GetChild (0).GetChild(0).GetChild(0).GetComponent<Image> ();
			
					StartCoroutine(GlobalScript.coDownloadImage (image,obj.GetUtfString ("av"),3,GlobalScript.defaultMaleImage));
			}
			   
		}else if (e.Params ["cmd"].Equals ("QG")) {

			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" QG Obj is : " + obj.GetDump ());

			Image Panel = GlobalScript.drawGiftReceivedAction (viewPanel, obj);
			Image image = Panel.transform.GetChild (0).GetChild (0).GetChild (0).GetChild(0).GetComponent<Image> ();

					StartCoroutine(GlobalScript.coDownloadImage (image,obj.GetUtfString ("av"),3,GlobalScript.defaultMaleImage));

		}else if (e.Params ["cmd"].Equals ("SH")) {

			SFSObject obj = (SFSObject)e.Params ["params"];
			print (" Sh Obj is : " + obj.GetDump ());

		}else if (e.Params ["cmd"].Equals ("NUL")) {

			// EVENT STARTED OR ENDED
			SFSObject obj = (SFSObject)e.Params ["params"];
			// Logs the event's type and shows the server's message as a toast without scheduling
			// its removal.
			string type = obj.GetUtfString ("type");
			Debug.Log ("start or end" + type);
			string msg = obj.GetUtfString ("msg");
			Debug.Log ("msg" + msg);
			GlobalScript.showPopupToast (msg);
		}
	}
	private IEnumerator removeOnlinePopup(Image onlinePlayerPopup){
		yield return new WaitForSeconds (4f);
		GlobalScript.removeOnlinePopup (onlinePlayerPopup);
	}

	/// <summary>
	/// After the delay it leaves the current room, opens the waiting view as parent and, 1.3 s
	/// later, destroys the first child of the parent panel.
	/// </summary>
	private IEnumerator goToGameScene(float seconds){
		GlobalScript.isDefaultWaitingScene = false;
		yield return new WaitForSeconds (seconds);
		sfs.Send (new LeaveRoomRequest (GlobalScript.room));
		GlobalScript.sceneManager.drawViewAsParent ("WaitingView");
		StartCoroutine(removePrent ());
	}

	private IEnumerator removePrent(){
		yield return new WaitForSeconds (2f-0.7f);
		Destroy (GlobalScript.sceneManager.parentPanel.transform.GetChild(0).gameObject);
	}

	void OnConnectionLost(BaseEvent e)
	{


		Image popupToast = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ConnectionLost"]);
		GlobalScript.removeWarningPopup(popupToast);
		StartCoroutine (goConnectionIsLost ());
	}

	/// <summary>
	/// After 2 s guests go back to the login scene. Other users are marked as having an old
	/// connection and sent to the silent scene.
	/// </summary>
	private IEnumerator goConnectionIsLost(){

		yield return new WaitForSeconds (2f);
		if (GlobalScript.isGuestLogin) {
			GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.LoginScene.ToString());
		} else {
			GlobalScript.isOldConnection = true;
			GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.SilentScene.ToString());
		}

	}

	/// <summary>
	/// Admin messages stay up for 3 s before their panel is destroyed.
	/// </summary>
	void OnADMIN_MESSAGE(BaseEvent evt){
		Debug.Log("ON ADMIN MESSAGE : "+ (string) evt.Params["message"]);
		Image adminMessage =  GlobalScript.drawAdminMessage(viewPanel, (string) evt.Params["message"]);
		StartCoroutine(removeAdminMessage(adminMessage));
	}

	private IEnumerator removeAdminMessage(Image messagePanel){
		yield return new WaitForSeconds (3f);
		DestroyObject (messagePanel.gameObject);
	}

	void OnApplicationQuit()
	{
		print ("Application quit");

		// Listeners are removed before disconnecting, so the disconnect does not fire handlers on
		// a quitting view.
		sfs.sfs.RemoveAllEventListeners ();
		if (sfs.sfs.IsConnected) {
			sfs.sfs.Disconnect ();
		}
		GoogleAnalyticsV4.instance.StopSession ();

	}

	/// <summary>
	/// Shows a push-notification payload as an admin message.
	/// </summary>
	public void pushNotificationResponse(string response){

		print ("push notification response " + response);
		Image image = GlobalScript.drawAdminMessage(viewPanel,response);
		GlobalScript.removeWarningPopup(image);
	}

	void OnUserEnterRoom(BaseEvent evt)
	{
		print ("OnUserEnterRoom event : " + evt.Params);
		User user = (User)evt.Params["user"];
		GlobalScript.userList.Add (user);
		// Distinct drops duplicates when the same user enters twice, so the shared list keeps one
		// entry per user.
		GlobalScript.userList = GlobalScript.userList.Distinct ()
			.ToList ();
	}

	void OnUSER_EXIT_ROOM(BaseEvent evt)
	{
		print ("OnUSER_EXIT_ROOM event : " + evt.Params);
		User user = (User)evt.Params["user"];
		// Removes the user from the shared list; a user who is not present leaves it unchanged.
		GlobalScript.userList.Remove (user);
	}
}
