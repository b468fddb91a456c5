/*
 * Shows the player's notifications in three grids (system, friends and challenge) and pages each
 * list from a SmartFoxServer extension. It also reacts to the other server messages that arrive
 * while this view is open. Start selects the system grid and getData asks for page 1 with "GN"
 * plus an "MNAR" request; the three tab methods reset the list and ask with "GN", "GFN" or "GCN".
 * OnExtensionResponse dispatches each reply by its command name, and list replies go to drawCells,
 * which builds rows into the grid held in Panel and tracks them in cellsList. pageNo and lastCMD
 * together decide which page of which list the next request asks for. FixedUpdate pumps the
 * client's event queue and, once the connection drops, leaves for the login or silent scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Util;
using System;
using System.Linq;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities;

public class NotificationsScript : MonoBehaviour {
	/// <summary>
	/// Shared connection wrapper taken from GlobalScript in Start, where its Caller is set to this
	/// component; every request in this view goes through it.
	/// </summary>
	private SmartFoxConnection sfsFox;
	public Text noNewNotifications;
	public Image notificationLoading;
	/// <summary>
	/// One-based page of the open list. Each tab change sets it back to 1, and it grows by one when
	/// the load-more button is pressed or when the last unanswered row of a page is answered.
	/// </summary>
	private int pageNo = 1;
	public Image viewPanel;
	public VerticalLayoutGroup systemNotificaionGrid, friendsNotificationGrid, challengeNotificationGrid;
	public ScrollRect scroolRect;
	public Sprite hexaDefaultHexa, blueCellSprite;
	public Toggle systemToggleButton, challengeToggleButton, friendsToggleButton;
	public Text viewNameText, hexaText, challengeText, friendsText;

	/// <summary>
	/// Holds the array from the latest "GN" reply; friends and challenge replies use a local array
	/// instead.
	/// </summary>
	private SFSArray userNotificationsArr;
	/// <summary>
	/// There is at most one load-more button at a time, because drawCells destroys the old one
	/// before it draws a page and then adds a new one only if the server reports a next page.
	/// </summary>
	private Button loadMoreButton;
	/// <summary>
	/// Rows drawn in the open grid that have not been answered yet. drawCells counts them to size
	/// the grid and re-parents them before adding a page; OK and Cancel remove a row from the list.
	/// </summary>
	private List<Image> cellsList = new List<Image>();
	private float scrollHeight;
	/// <summary>
	/// androidBackButtonClicked stops a held or repeated Escape from closing the view twice;
	/// disconnected makes the connection-lost handling run only once, whether FixedUpdate or
	/// OnConnectionLost sees the drop first.
	/// </summary>
	private bool androidBackButtonClicked, disconnected;

	/// <summary>
	/// Command of the list currently shown, reused by load-more and by next-page requests. It stays
	/// empty until a tab is chosen or the first list reply arrives.
	/// </summary>
	private string lastCMD = string.Empty;
	private bool internetIsValid = true;

	/// <summary>
	/// Shows the loading image, makes the system grid the target of drawing, and leaves its toggle
	/// non-interactable so the open tab cannot be chosen again, while the other two toggles stay
	/// usable.
	/// </summary>
	void Start () {
		sfsFox = GlobalScript.sfs;
		sfsFox.Caller=this;
		noNewNotifications.gameObject.SetActive(false);

		PlayerPrefs.SetInt("TutNotification", 2);
		PlayerPrefs.Save ();
		notificationLoading.gameObject.SetActive (true);
		Panel = systemNotificaionGrid;
		systemToggleButton.interactable = false;
		friendsToggleButton.interactable = true;
		challengeToggleButton.interactable = true;

		viewNameText.text = GlobalScript.currentLanguagesValues ["Key.Notifications"];
		hexaText.text = GlobalScript.currentLanguagesValues ["Key.Hexa"];
		challengeText.text = GlobalScript.currentLanguagesValues ["Key.Challenge"];
		friendsText.text = GlobalScript.currentLanguagesValues ["Key.Friends"];


		// The first list request is sent from a coroutine after a one-second wait, not from Start
		// directly.
		StartCoroutine (getData ());
	}
		
	/// <summary>
	/// "GN" asks for the given page of the system list; "MNAR" is sent with an empty object, and
	/// its reply is only logged.
	/// </summary>
	IEnumerator getData(){
		yield return new WaitForSeconds (1f);
		GlobalScript.setLocalizedText (noNewNotifications,"Key.NoNotifications",GlobalScript.currentLanguagesValues);
		SFSObject obj = new SFSObject ();
		obj.PutInt ("p", pageNo);
		sfsFox.Send (new ExtensionRequest ("GN", obj));
		sfsFox.Send (new ExtensionRequest ("MNAR", new SFSObject ()));
	}
	/// <summary>
	/// Grid that currently receives rows. removeListItems clears this grid before a tab method
	/// replaces it, so the clearing hits the tab that was open before.
	/// </summary>
	private VerticalLayoutGroup Panel;
	void Update ()
	{
		// The flag is set before the view is closed, so pressing Escape again in a later frame
		// does nothing.
		if (!androidBackButtonClicked && Input.GetKeyDown(KeyCode.Escape))
		{
			androidBackButtonClicked = true;
			goToLobby ();
		}

		// The "heartsUpdated" preference is polled each frame. A non-empty value is shown once as
		// an admin message and then reset to empty, so the same text is not shown again.
		if (!PlayerPrefs.GetString ("heartsUpdated").Equals(string.Empty)) {
			string msg = PlayerPrefs.GetString ("heartsUpdated");
			Image ordersPanel = GlobalScript.drawAdminMessage (viewPanel, msg);
			GlobalScript.removeWarningPopup (ordersPanel);
			PlayerPrefs.SetString ("heartsUpdated", string.Empty);
			PlayerPrefs.Save ();
		}
	}  
	public void goToLobby(){
		GlobalScript.sceneManager.closeView("LobbyView");
	}		
	void FixedUpdate()
	{
		// Events are processed only while both the wrapper and its inner client report a
		// connection. The first frame that fails this check disconnects, shows the lost-connection
		// toast and starts the scene change, and the flag keeps this from running again.
		if (sfsFox != null && sfsFox.IsConnected() && sfsFox.sfs.IsConnected && !disconnected)
		{
			sfsFox.sfs.ProcessEvents();
		}
		else if (!disconnected) {
			if (sfsFox != null)
				sfsFox.sfs.Disconnect ();
			Image toast = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ConnectionLost"]);
			GlobalScript.removeWarningPopup (toast);
			StartCoroutine(goConnectionIsLost ());
			disconnected = true;
		}
	}
	/// <summary>
	/// Two seconds after the loss, a guest goes back to the login scene; any other player is marked
	/// as having an old connection and goes to the silent scene.
	/// </summary>
	IEnumerator goConnectionIsLost(){
		yield return new WaitForSeconds (2f);
		if (GlobalScript.isGuestLogin) {    
			GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.LoginScene.ToString());
		}else{    
			GlobalScript.isOldConnection = true;
			GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.SilentScene.ToString());
		}
	}
	/// <summary>
	/// Cells are drawn with their title still to be enabled; this coroutine turns the Text on 0.1
	/// seconds later.
	/// </summary>
	IEnumerator enableText(Text txt){
		yield return new WaitForSeconds (0.1f);
		txt.enabled = true;
	}
	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so the loop can walk the children by
	/// index without the count shrinking under it. The grids are switched and page 1 is requested
	/// only when the friends toggle is on, which lets the same call also run when a toggle is
	/// turned off.
	/// </summary>
	public void getFriendsNotificationList(VerticalLayoutGroup friendsPanel){
		print("get friends notifications ");
		for (int i = 0; i < friendsPanel.gameObject.transform.childCount; i++) {
			Destroy (friendsPanel.gameObject.transform.GetChild (i).gameObject);
		}
		removeListItems ();
		systemNotificaionGrid.gameObject.SetActive (false);
		challengeNotificationGrid.gameObject.SetActive (false);
		friendsNotificationGrid.gameObject.SetActive (true);
		Panel = friendsPanel;
		scroolRect.content = Panel.GetComponent<RectTransform>();
		pageNo = 1;
		notificationLoading.gameObject.SetActive (true);

		if (friendsToggleButton.isOn) {
			print("friends clicked");
			systemToggleButton.interactable = true;
			friendsToggleButton.interactable = false;
			challengeToggleButton.interactable = true;
			lastCMD = "GFN";
			SFSObject obj = new SFSObject ();
			obj.PutInt ("p",pageNo);
			sfsFox.Send (new ExtensionRequest ("GFN", obj));
		}
	}
	/// <summary>
	/// Works like the friends method, but for the system grid and the "GN" command.
	/// </summary>
	public void getSystemNotificationList(VerticalLayoutGroup systemPanel){
		print("get system notifications ");
		for (int i = 0; i < systemPanel.gameObject.transform.childCount; i++) {
			Destroy (systemPanel.gameObject.transform.GetChild (i).gameObject);
		}
		removeListItems ();
		systemNotificaionGrid.gameObject.SetActive (true);
		challengeNotificationGrid.gameObject.SetActive (false);
		friendsNotificationGrid.gameObject.SetActive (false);
		Panel = systemPanel;
		scroolRect.content = Panel.GetComponent<RectTransform>();
		pageNo = 1;
		notificationLoading.gameObject.SetActive (true);

		if (systemToggleButton.isOn) {
			print("system clicked");
			systemToggleButton.interactable = false;
			friendsToggleButton.interactable = true;
			challengeToggleButton.interactable = true;
			lastCMD = "GN";
			SFSObject obj = new SFSObject ();
			obj.PutInt ("p",pageNo);
			sfsFox.Send (new ExtensionRequest ("GN", obj));
		}
	}
	/// <summary>
	/// Works like the friends method, but for the challenge grid and the "GCN" command.
	/// </summary>
	public void getChallengeNotificationList(VerticalLayoutGroup challengePanel)  {

		print("get challenge notifications ");
		for (int i = 0; i < challengePanel.gameObject.transform.childCount; i++) {
			Destroy (challengePanel.gameObject.transform.GetChild (i).gameObject);
		}
		removeListItems ();
		systemNotificaionGrid.gameObject.SetActive (false);
		challengeNotificationGrid.gameObject.SetActive (true);
		friendsNotificationGrid.gameObject.SetActive (false);
		Panel = challengePanel;
		scroolRect.content = Panel.GetComponent<RectTransform>();
		pageNo = 1;
		notificationLoading.gameObject.SetActive (true);

		if (challengeToggleButton.isOn) {
			print("challange clicked");
			systemToggleButton.interactable = true;
			friendsToggleButton.interactable = true;
			challengeToggleButton.interactable = false;
			lastCMD = "GCN";
			SFSObject obj = new SFSObject ();
			obj.PutInt ("p",pageNo);
			sfsFox.Send (new ExtensionRequest ("GCN", obj));
		}
	}



	/// <summary>
	/// Resets paging and forgets the kept rows as well as destroying them, so the next drawCells
	/// sizes the grid as a first page.
	/// </summary>
	private void removeListItems(){
		pageNo = 1;
		cellsList.Clear ();
		for (int i = 0; i < Panel.gameObject.transform.childCount; i++) {
			Destroy (Panel.gameObject.transform.GetChild (i).gameObject);
		}
	}

	/// <summary>
	/// Adds one page of rows under Panel. The grid height counts the new rows, the kept rows and,
	/// when hasNext is true, one more slot for the load-more button, at 180 units each with a floor
	/// of 1018. For example, 3 new rows plus 5 kept rows with a next page give (3+1+5)*180 = 1620,
	/// while 2 rows with no next page give 360, which is raised to 1018.
	/// </summary>
	private void drawCells(SFSArray notificationsArr,bool hasNext){
		noNewNotifications.gameObject.SetActive (false);
		scroolRect.content = Panel.GetComponent<RectTransform>();

		int ArrSize = notificationsArr.Size();
		print ("size is "+ArrSize);
		if(loadMoreButton != null)
		{
			Destroy (loadMoreButton.gameObject);
		}
		// An empty page draws nothing; see the else branch at the end.
		if (ArrSize > 0) {
			if (hasNext) {
				scrollHeight = (ArrSize + 1 + cellsList.Count)*180;
			} else {
				scrollHeight = (ArrSize + cellsList.Count)*180;
			}
			if (scrollHeight < 1018) {
				Panel.GetComponent<RectTransform>().sizeDelta = new Vector2(Panel.GetComponent<RectTransform>().sizeDelta.x, 1018);
				scrollHeight = 1018;
			} else {
				Panel.GetComponent<RectTransform>().sizeDelta = new Vector2(Panel.GetComponent<RectTransform>().sizeDelta.x, scrollHeight);
			}
			// On a first page the grid is moved so that its centre lines up with the scroll view's
			// centre; for example, a 1018-unit viewport and a 1018-unit grid give an offset of 0.
			if(cellsList.Count==0){
				float listOffSet = scroolRect.GetComponent<RectTransform>().rect.height / 2 - scrollHeight / 2;
				Panel.transform.localPosition = new Vector3 (Panel.transform.localPosition.x, listOffSet, 0);
			}

			// Kept rows are re-parented to the current Panel without keeping their world position,
			// so they lay out as children of that grid again.
			for (int i = 0; i < cellsList.Count; i++) {
				Image Obj = cellsList [i];
				Obj.transform.SetParent (Panel.transform,false);
			}

			for (int i = 0; i < ArrSize; i++) {

				// Each entry carries string fields: "id" (parsed as an int when answered), "isn"
				// (compared to "false"), "ufn" (player name, where the text "null" in any case
				// means none), "msg", "nt" (type), "irp" and "av" (avatar URL).
				SFSObject obj = (SFSObject) notificationsArr.GetSFSObject (i);
				string id = obj.GetUtfString ("id");
				string isSeen = obj.GetUtfString ("isn");
				string player1Name = obj.GetUtfString ("ufn");
				string message = obj.GetUtfString ("msg");
				string notificationType = obj.GetUtfString ("nt");
				string responseNect = obj.GetUtfString ("irp");
				string avatarUrl =obj.GetUtfString ("av");

				// The cell prefab is taken from the SceneManager on the main camera and given a
				// fixed 720 by 180 layout size, matching the 180 per row used for the grid height.
				Image Obj = Instantiate (Camera.main.GetComponent<SceneManager>().NotificationCenterCell)as Image;
				LayoutElement le = Obj.GetComponent<LayoutElement>();
				le.minHeight = 180;
				le.minWidth = 720;
				le.preferredHeight = 180;
				le.preferredWidth = 720;
				Obj.transform.SetParent(Panel.transform,false);
				Obj.transform.localScale = new Vector3(1f,1f,1f);

				// The name and the title are the first two Text components found under the cell,
				// and the avatar Image is found by a fixed child path, so the prefab's child order
				// must stay the same.
				Text[] notificationTexts = Obj.gameObject.GetComponentsInChildren<Text>();
				Text playerName = notificationTexts[0];
				Text title = notificationTexts[1];
				// Type "lc" shows only the message and the default hexa sprite; every other type
				// downloads the avatar when a URL is present and shows the sender's name.
				if (notificationType.Equals ("lc")) {
					title.text = message;
					Obj.transform.GetChild (4).GetChild (0).GetChild (0).GetComponent<Image> ().sprite = hexaDefaultHexa;
				} else {
					if (avatarUrl != null) {
						StartCoroutine(GlobalScript.coDownloadImage (Obj.transform.GetChild (4).GetChild (0).GetChild (0).GetComponent<Image> (), avatarUrl,0,GlobalScript.defaultMaleImage));
					}
					title.text = message;
					if (player1Name.ToLower ().Equals ("null")) {
						playerName.text = string.Empty;
					} else {
						playerName.text = player1Name;
					}
				}

				// OK and Cancel are the first two Buttons under the cell, in that order.
				Button[] B = Obj.gameObject.GetComponentsInChildren<Button>();
				Button OKButton = B[0];
				Button CancelButton = B[1];

				// The lambda captures this row's id, cell and texts. Answering hides the buttons
				// and the name, shows the request-sent text, and then sends "RTN" with the
				// decision.
				OKButton.onClick.AddListener(() =>
					{
						print("Ok pressed");
						cellsList.Remove(Obj);
						OKButton.gameObject.SetActive (false);
						CancelButton.gameObject.SetActive (false);
						playerName.gameObject.SetActive (false);

						title.text = GlobalScript.currentLanguagesValues ["Key.RequestSent"];

						// ArrSize is shared by every closure on this page. It counts down once per
						// answered row, and when the last row on the page is answered, the next
						// page of the open tab's list is requested.
						ArrSize--;
						if (ArrSize==0) {
							pageNo++;
							SFSObject pageRequest= new SFSObject ();
							pageRequest.PutInt("p", pageNo);
							sfsFox.Send (new ExtensionRequest (lastCMD, pageRequest));
						}
						responseToNotification (id, true, Obj);
					}
				);
				// Same as OK, but sends "RTN" with false.
				CancelButton.onClick.AddListener(()=>{
						print("cancel pressed");
						cellsList.Remove(Obj);
						OKButton.gameObject.SetActive (false);
						CancelButton.gameObject.SetActive (false);
						playerName.gameObject.SetActive (false);
						title.text = GlobalScript.currentLanguagesValues["Key.RequestSent"];
						ArrSize--;
						if (ArrSize==0) {
							pageNo++;
							SFSObject pageRequest= new SFSObject ();
							pageRequest.PutInt("p", pageNo);
							sfsFox.Send (new ExtensionRequest (lastCMD, pageRequest));
						}
						responseToNotification (id, false, Obj);
				});
				// An unseen row shows the cell's first child. If it is also marked "tur" in "irp",
				// its buttons are hidden, so it cannot be answered.
				if (isSeen.Equals ("false")) {
					Obj.transform.GetChild (0).gameObject.GetComponent<Image>().gameObject.SetActive (true);
					if(responseNect.Equals("tur")){
						OKButton.gameObject.SetActive (false);
						CancelButton.gameObject.SetActive (false);

					}
				} 
				// These four types are informational: the buttons are hidden and only the message
				// is shown, whatever the seen state.
				if (notificationType.Equals ("lc") || notificationType.Equals ("fh") || notificationType.Equals ("ra") || notificationType.Equals ("sh")) {
					OKButton.gameObject.SetActive (false);
					CancelButton.gameObject.SetActive (false);
					title.text = message;
				}
				StartCoroutine(enableText (title));
				cellsList.Add (Obj);
			}
			// The load-more button is appended after the new rows, so it sits at the bottom of the
			// grid. It asks for the next page of the list named by lastCMD at click time and also
			// sends "MNAR".
			if (hasNext) {
				loadMoreButton = Instantiate (Resources.Load<Button> ("LoadMoreButton"));
				loadMoreButton.image.sprite = blueCellSprite;
				loadMoreButton.transform.SetParent (Panel.transform, false);
				loadMoreButton.transform.localScale = new Vector3 (1f, 1f, 1f);
				LayoutElement le = loadMoreButton.GetComponent<LayoutElement> ();
				le.preferredHeight = 180;
				le.minHeight = 180;
				le.preferredWidth = 10;
				loadMoreButton.onClick.AddListener (() => {
					pageNo++;
					print ("load more button clicked " + lastCMD);
					SFSObject obj = new SFSObject ();
					obj.PutInt ("p", pageNo);
					sfsFox.Send (new ExtensionRequest (lastCMD, obj));
					sfsFox.Send (new ExtensionRequest ("MNAR", new SFSObject ()));
				});
			}
		} else {
			// The empty-list text appears only when the grid has no children, so an empty later
			// page leaves the rows already shown in place.
			notificationLoading.gameObject.SetActive (false);
			if (Panel.gameObject.transform.childCount == 0) {
				noNewNotifications.gameObject.SetActive (true);
				noNewNotifications.text = GlobalScript.currentLanguagesValues ["Key.NoNotifications"];
			}
		}
	}



	/// <summary>
	/// id must be a decimal integer string, because int.Parse throws otherwise. "nr" carries true
	/// for OK and false for Cancel.
	/// </summary>
	void responseToNotification(string id, bool accepted, Image Obj){
		SFSObject obj = new SFSObject ();
		obj.PutInt ("id", int.Parse (id));
		obj.PutBool ("nr", accepted);
		sfsFox.Send (new ExtensionRequest ("RTN", obj));
	}

	/// <summary>
	/// Every branch reads the "params" object of the event and acts by the value of "cmd"; a
	/// command not listed here is ignored.
	/// </summary>
	public void OnExtensionResponse(BaseEvent e) {
		if(e.Params["cmd"].Equals("GN")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" GN Obj is : "+obj.GetDump ());
			userNotificationsArr = (SFSArray)obj.GetSFSArray("untf");
			drawCells (userNotificationsArr, obj.GetBool ("next"));
			// lastCMD is set after drawing, so the load-more and row lambdas created in drawCells
			// read "GN" when they run later.
			lastCMD = "GN";
			notificationLoading.gameObject.SetActive (false);
			
		}
		else if(e.Params["cmd"].Equals("MNAR")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" MNAR Obj is : "+obj.GetDump ());
		}
		else if(e.Params["cmd"].Equals("RTN")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print ("RTN is "+obj.GetDump ());
		}
		else if(e.Params["cmd"].Equals("CH") || e.Params["cmd"].Equals("SWS")){
			SFSObject obj = (SFSObject) e.Params["params"];
			if (obj.Size () != 0) {
				string sentCmd = string.Empty;
				string challengeText = string.Empty;
				if(e.Params["cmd"].Equals("CH")){
					sentCmd = "RCH";
					challengeText = "Key.ChallengeYou";
				}else if(e.Params["cmd"].Equals("SWS")){
					sentCmd = "RWS";
					challengeText = "Key.ChallengeToWaiting";
				}
				print (e.Params["cmd"]+" Obj is : "+obj.GetDump ());
				// Without "rsp" this is an incoming challenge from the player in "god". A new
				// panel is drawn only when no challenge panel exists yet, so a second challenge
				// that arrives while one is shown is dropped.
				if(!obj.ContainsKey("rsp")){
					SFSObject challengerObj = (SFSObject) obj.GetSFSObject("god");
					string challengerName = challengerObj.GetUtfString ("ufn");
					string challengerAvatar = challengerObj.GetUtfString ("av");
					int sid = challengerObj.GetInt("sid");
					int fid = challengerObj.GetInt("fid");


					if(GlobalScript.challengePanel == null){

						Button[] challengeGameButtons = GlobalScript.DrawChallengeViewPanel(viewPanel,challengerName,challengerAvatar,GlobalScript.defaultMaleImage,sid,fid,challengeText);
						StartCoroutine(GlobalScript.coDownloadImage (GlobalScript.challengerImage,challengerObj.GetUtfString ("av"),2,GlobalScript.defaultMaleImage));

						// An unanswered challenge panel is removed after 50 seconds; answering it
						// with Yes (1) or No (0) removes it after 2 seconds.
						StartCoroutine (destroyToastChallenge (GlobalScript.challengePanel));
						Button YesButton = challengeGameButtons[0];
						Button NoButton = challengeGameButtons[1];
						YesButton.onClick.AddListener (() => {
							print("challenge accepted ");
							GlobalScript.acceptChallenge(sentCmd,sid,1);
							StartCoroutine (destroyToast (GlobalScript.challengePanel));
						});
						NoButton.onClick.AddListener (() => {
							print("challenge rejected ");
							GlobalScript.acceptChallenge(sentCmd,sid,0);
							StartCoroutine (destroyToast (GlobalScript.challengePanel));
						});
					}
				}else {
					if (obj.ContainsKey("msg")) {
						Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.PlayerNoAvailable"]);
						GlobalScript.removeWarningPopup (toast);
					}
				}
			} else {
				GlobalScript.isDefaultWaitingScene = false;
				GlobalScript.isWaitingForAccept = true;
				StartCoroutine(goToGameScene(0.2f));
			}
		}
		else if(e.Params["cmd"].Equals("SM")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print ("Obj SM  "+obj.GetDump ());
			GlobalScript.gameSceneSFSobject = obj;
			SFSObject playerObj = (SFSObject)obj.GetSFSObject("god");
			GlobalScript.weaponsArr = (SFSArray)obj.GetSFSArray("wps");
			GlobalScript.player2Name =  playerObj.GetUtfString("ufn");
			GlobalScript.player2Title =  playerObj.GetUtfString("ut");
			GlobalScript.playerColorId =  obj.GetInt("gcid");
			if(GlobalScript.playerColorId==1){
				Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues ["Key.ChallengeAccepted"]);
				GlobalScript.removeWarningPopup (toast);
			}
			print("gcid "+obj.GetInt("gcid"));
			GlobalScript.player2Image =  playerObj.GetUtfString("av");
			StartCoroutine(GlobalScript.coDownloadImage (GlobalScript.challengerImage,GlobalScript.player2Image,2,GlobalScript.defaultMaleImage));
			StartCoroutine(goToGameScene(1f));
		}
		else if(e.Params["cmd"].Equals("RCH")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" RCH Obj is : "+obj.GetDump ());
			if (GlobalScript.challengePanel != null) {
				GlobalScript.challengePanel.gameObject.SetActive (false);
			}
			if(obj.ContainsKey("msg")){
				Image toast = GlobalScript.showPopupToast(obj.GetUtfString("msg"));
				GlobalScript.removeWarningPopup (toast);
			}else{
				bool cha = obj.GetBool ("cha");
				if(!cha){
					Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeRejected"]);
					GlobalScript.removeWarningPopup (toast);
				}
			}
		}
		else if(e.Params["cmd"].Equals("GFN")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" GFN Obj is : "+obj.GetDump ());

			SFSArray userNotificationsArr = (SFSArray)obj.GetSFSArray("untf");
			lastCMD = "GFN";
			// GFN and GCN clear cellsList before drawing a first page only, so a later page is
			// sized and laid out with the rows kept from earlier pages, as GN is.
			if (pageNo == 1) cellsList.Clear();
			drawCells (userNotificationsArr, obj.GetBool ("next"));
			notificationLoading.gameObject.SetActive (false);

		}else if(e.Params["cmd"].Equals("GCN")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" GCN Obj is : "+obj.GetDump ());

			SFSArray userNotificationsArr = (SFSArray)obj.GetSFSArray("untf");
			lastCMD = "GCN";
			if (pageNo == 1) cellsList.Clear();
			drawCells (userNotificationsArr, obj.GetBool ("next"));
			notificationLoading.gameObject.SetActive (false);
		}
		else if(e.Params["cmd"].Equals("GCU")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" GCU Obj is : "+obj.GetDump ());

			GlobalScript.connectedPlayers = (SFSArray)obj.GetSFSArray ("scu");
			GlobalScript.connectedUsersCount = GlobalScript.connectedPlayers.Size ();
		}
		else if(e.Params["cmd"].Equals("FIS")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" FIS Obj is : "+obj.GetDump ());
			Image friendOnlineImage = GlobalScript.showOnlinePopup (viewPanel,obj);
			Image playerImage = friendOnlineImage.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ();
			StartCoroutine(GlobalScript.coDownloadImage (playerImage, obj.GetUtfString ("av"),2,GlobalScript.defaultMaleImage));
			StartCoroutine (removeOnlinePopup (friendOnlineImage));
		}
		else if(e.Params["cmd"].Equals("REFR")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" REFR Obj is : "+obj.GetDump ());
			string ufn = obj.GetUtfString ("ufn");
			string av = obj.GetUtfString ("av");
			string msg = obj.GetUtfString ("msg");
			int fid = obj.GetInt ("fid");
			int id = obj.GetInt ("id");
			Image RFPopup =	GlobalScript.drawFriendRequestPopup (viewPanel, ufn, id, fid, msg);
			Image playerPic = RFPopup.transform.GetChild (0).GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ();
			StartCoroutine(GlobalScript.coDownloadImage (playerPic, av,2,GlobalScript.defaultMaleImage));
		}
		else if(e.Params["cmd"].Equals("RFR")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" RFR Obj is : "+obj.GetDump ());
			bool fa = obj.GetBool ("fa");
			string msg = obj.GetUtfString ("msg");
			Image toast = GlobalScript.showPopupToast (msg);
			GlobalScript.removeWarningPopup (toast);
		}
		else if(e.Params["cmd"].Equals("RG")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" RG Obj is : "+obj.GetDump ());
			Image toast = GlobalScript.drawGiftReceivedPanel (viewPanel,obj);
			// drawGiftReceivedPanel can return null, and in that case no sender image is loaded.
			if (toast != null) {
				Image giftSenderImage = toast.transform.GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ();
				StartCoroutine (GlobalScript.coDownloadImage (giftSenderImage, obj.GetUtfString ("av"),3,GlobalScript.defaultMaleImage));
			}
		}
		else if(e.Params["cmd"].Equals("QG")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" QG Obj is : "+obj.GetDump ());
			Image toast = GlobalScript.drawGiftReceivedAction (viewPanel,obj);
			Image giftSenderImage = toast.transform.GetChild (0).GetChild (0).GetChild (0).GetChild (0).GetComponent<Image> ();
			StartCoroutine (GlobalScript.coDownloadImage (giftSenderImage, obj.GetUtfString ("av"),3,GlobalScript.defaultMaleImage));
		}
		else if(e.Params["cmd"].Equals("SH")){
			SFSObject obj = (SFSObject) e.Params["params"];
			print (" Sh Obj is : "+obj.GetDump ());
		}
		else if(e.Params["cmd"].Equals("NUL")){
			SFSObject obj = (SFSObject) e.Params["params"];
			string status = obj.GetUtfString ("type");
			Debug.Log ("start or end" + status);
			string msg = obj.GetUtfString ("msg");
			Debug.Log ("msg" + msg);
			GlobalScript.showPopupToast (msg);
		}
	}
	IEnumerator removeOnlinePopup(Image onlinePlayerPopup){
		yield return new WaitForSeconds (4f);
		GlobalScript.removeOnlinePopup (onlinePlayerPopup);
	}
	/// <summary>
	/// Clears the children of every grid that is active, without resetting pageNo or cellsList.
	/// </summary>
	private void RemoveListViewItems(){
		noNewNotifications.gameObject.SetActive (false);
		if (systemNotificaionGrid.gameObject.activeSelf && systemNotificaionGrid.transform.childCount > 0) {
			for (int i = 0; i < systemNotificaionGrid.gameObject.transform.childCount; i++) {
				Destroy (systemNotificaionGrid.gameObject.transform.GetChild (i).gameObject);
			}
		}
		if (challengeNotificationGrid.gameObject.activeSelf && challengeNotificationGrid.transform.childCount > 0) {
			for (int i = 0; i < challengeNotificationGrid.gameObject.transform.childCount; i++) {
				Destroy (challengeNotificationGrid.gameObject.transform.GetChild (i).gameObject);
			}
		}
		if (friendsNotificationGrid.gameObject.activeSelf && friendsNotificationGrid.transform.childCount > 0) {
			for (int i = 0; i < friendsNotificationGrid.gameObject.transform.childCount; i++) {
				Destroy (friendsNotificationGrid.gameObject.transform.GetChild (i).gameObject);
			}
		}
	}
	IEnumerator destroyToast(Image toastObj){
		yield return new WaitForSeconds (2f);
		GlobalScript.removePopupToast (toastObj);
	}
	IEnumerator destroyToastChallenge(Image toastObj){
		yield return new WaitForSeconds (50f);
		GlobalScript.removePopupToast (toastObj);
	}
	/// <summary>
	/// Clears the default-waiting flag, leaves the current room after the given delay, and draws
	/// the waiting view as parent. 1.3 seconds later, the first child of the parent panel is
	/// destroyed.
	/// </summary>
	IEnumerator goToGameScene(float seconds){
		GlobalScript.isDefaultWaitingScene = false;
		yield return new WaitForSeconds (seconds);
		sfsFox.Send (new LeaveRoomRequest (GlobalScript.room));
		GlobalScript.sceneManager.drawViewAsParent ("WaitingView");
		StartCoroutine (removePrent ());
	}
	IEnumerator removePrent(){
		yield return new WaitForSeconds (1.3f);
		Destroy (GlobalScript.sceneManager.parentPanel.transform.GetChild (0).gameObject );
	}
	/// <summary>
	/// Setting disconnected first keeps FixedUpdate from showing its own toast and starting a
	/// second scene change for the same loss.
	/// </summary>
	private void OnConnectionLost(BaseEvent e)
	{
		print ((string) e.Params ["reason"]);
		disconnected = true;
		Image toast = GlobalScript.showPopupToast ("" + (string) e.Params ["reason"]);
		GlobalScript.removeWarningPopup (toast);
		StartCoroutine(goConnectionIsLost ());
	}
	public void pushNotificationResponse(string response){
		print ("push notification response "+response);
		Image ordersPanel = GlobalScript.drawAdminMessage (viewPanel,response);
		GlobalScript.removeWarningPopup (ordersPanel);
	}
	/// <summary>
	/// The user is added and the list is then passed through Distinct, so a repeated enter event
	/// for the same User object does not leave a duplicate.
	/// </summary>
	private void OnUserEnterRoom(BaseEvent evt){
		print ("OnUserEnterRoom event : "+evt.Params);
		User user = (User) evt.Params ["user"];
		GlobalScript.userList.Add (user);
		GlobalScript.userList = GlobalScript.userList.Distinct ().ToList ();
	}
	private void OnUSER_EXIT_ROOM(BaseEvent evt){
		print ("OnUSER_EXIT_ROOM event : "+evt.Params);
		User user = (User) evt.Params ["user"];
		GlobalScript.userList.Remove (user);
	}
}
