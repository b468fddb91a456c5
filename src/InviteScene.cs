/*
 * Drives the invite screen while it is active. It registers itself as the SmartFox wrapper's
 * Caller and pumps its events in FixedUpdate. It answers server extension commands with challenge,
 * friend-request, gift and reward popups, or by moving to the waiting view. Connection loss is
 * detected by polling or by the lost event. Either way, after a short delay it leads to the login
 * scene for guests or the silent scene otherwise. Handlers for room users and user variables keep
 * GlobalScript's user list and points up to date.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Core;
using Sfs2X.Logging;
using Sfs2X.Entities.Data;
using System.Linq;
using System;
using Sfs2X.Requests;
using Sfs2X.Entities;

public class InviteScene : MonoBehaviour
{
	public Text selectAllText, inviteText, getAuthinText, viewNameText, buttonInviteText;
	SmartFoxConnection sfs;

	/// <summary>
	/// Once true, FixedUpdate stops processing events and never runs the loss branch again.
	/// </summary>
	bool disconnected;
	bool androidBackButtonClicked;
	bool internetIsValid=true;
	void Start() {
		GlobalScript.sendAnalyticsLog(AnalyticsData.INVITE_VISIT, string.Empty, string.Empty, "Invite View");
		viewNameText.text = GlobalScript.currentLanguagesValues["Key.Invite"];
		GlobalScript.setLocalizedText(getAuthinText, "Key.GetAuthentication", GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(buttonInviteText, "Key.Continue", GlobalScript.currentLanguagesValues);
		sfs = GlobalScript.sfs;
		sfs.Caller = this;
	}


	void FixedUpdate() {
		
		// Events are processed only while both the wrapper and the inner client report connected.
		if(sfs != null && sfs.IsConnected() && sfs.sfs.IsConnected && !disconnected){
			sfs.sfs.ProcessEvents();
		} else {
			// This runs only on the first frame the connection is found down. It disconnects,
			// shows the toast and starts the scene change.
			if(!disconnected) {
				if(sfs != null) sfs.sfs.Disconnect();
				Image conLostPopup = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
				
				StartCoroutine(goConnectionIsLost());
				
				disconnected = true;
			}
		}
	}
	void Update() {
		// The flag makes the Escape key act only once, so repeated presses don't close the view
		// again.
		if(!androidBackButtonClicked) {
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				androidBackButtonClicked = true;
				goToLobby();
			}
		}
	}
	public void goToLobby(){
		GlobalScript.sceneManager.closeView("LobbyView");
	}
	private void OnConnectionLost(BaseEvent e) {
		
		print((string)e.Params["reason"]);
		disconnected = true;
		Image conLostPopup = GlobalScript.showPopupToast(string.Empty + (string)e.Params["reason"]);
		GlobalScript.removeWarningPopup(conLostPopup);
		StartCoroutine(goConnectionIsLost());
	}
	
	/// <summary>
	/// Waits 2 seconds so the toast can be read. Guests go back to login; other users are marked as
	/// an old connection and sent to the silent scene.
	/// </summary>
	IEnumerator goConnectionIsLost() {
		yield return new WaitForSeconds (2f);
		if(GlobalScript.isGuestLogin) {
			GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.LoginScene.ToString());
		} else {
			
			GlobalScript.isOldConnection = true;
			GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.SilentScene.ToString());
		}
	}
	
	public void OnExtensionResponse(BaseEvent e){
		print("e " + e);
		// "CH" and "SWS" share one path: a non-empty payload is a request or a reply, and an empty
		// payload means the match is going ahead.
		if(e.Params["cmd"].Equals("CH") || e.Params["cmd"].Equals("SWS")) {
			ISFSObject obj = (SFSObject)e.Params["params"];
			if(obj.Size() != 0) {
				string sentCmd = string.Empty;
				string msg ="";
				// The reply command and message key are chosen by the incoming command: CH gives
				// RCH with ChallengeYou, and SWS gives RWS with ChallengeToWaiting.
				if(e.Params["cmd"].Equals("CH")) {
					sentCmd = "RCH";
					msg = "Key.ChallengeYou";
				} else if(e.Params["cmd"].Equals("SWS")){
					sentCmd = "RWS";
					msg = "Key.ChallengeToWaiting";
				}
				
				
				print(e.Params["cmd"] + " Obj is : " + obj.GetDump());
				// A payload without "rsp" is an incoming challenge. A payload with both "rsp" and
				// "msg" shows the player-unavailable toast, and any other "rsp" payload is
				// ignored.
				if(!obj.ContainsKey("rsp")){
					ISFSObject challengerObj = obj.GetSFSObject("god");
					string uname = challengerObj.GetUtfString("ufn");
					string avatar = challengerObj.GetUtfString("av");
					int sid = challengerObj.GetInt("sid");
					int fid = challengerObj.GetInt("fid");
					
					
					
					// Only one challenge panel is shown at a time; a new challenge that arrives
					// while one is open is dropped.
					if(GlobalScript.challengePanel == null) {
						Button[] btns = GlobalScript.DrawChallengeViewPanel(GlobalScript.sceneManager.toastsPanel, uname, avatar, GlobalScript.defaultImage, sid, fid, msg);
						StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, challengerObj.GetUtfString("av"), 2, GlobalScript.defaultMaleImage));
						Button acceptBtn = btns[0];
						Button rejectBtn = btns[1];
						// The listeners capture sentCmd and sid. They answer with 1 to accept and
						// 0 to reject.
						acceptBtn.onClick.AddListener(() => {
							print("challenge accepted " );
							GlobalScript.acceptChallenge(sentCmd, sid, 1);
						});
						rejectBtn.onClick.AddListener(() => {
							print("challenge rejected " );
							GlobalScript.acceptChallenge(sentCmd, sid, 0);
						});
					}
					
				} else if(obj.ContainsKey("msg")) {
					Image messagePanel = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.PlayerNoAvailable"]);
					GlobalScript.removeWarningPopup(messagePanel);
				}
			} else {
				GlobalScript.isDefaultWaitingScene = false;
				GlobalScript.isWaitingForAccept = true;
				StartCoroutine(goToGameScene());
			}
		} else if(e.Params["cmd"].Equals("SM")){
			// Stores the match data in GlobalScript for the next view, then leaves the room and
			// opens the waiting view through goToGameScene.
			SFSObject gameSceneObj = (SFSObject) e.Params["params"];
			print("Obj SM  " + gameSceneObj.GetDump());
			GlobalScript.gameSceneSFSobject = gameSceneObj;
			ISFSObject player2Obj = gameSceneObj.GetSFSObject("god");
			GlobalScript.player2Name = player2Obj.GetUtfString("ufn");
			GlobalScript.player2Title = player2Obj.GetUtfString("ut");
			
			GlobalScript.weaponsArr = (SFSArray)gameSceneObj.GetSFSArray("wps");
			
			GlobalScript.playerColorId = gameSceneObj.GetInt("gcid");
			
			// A color id of 1 also shows the challenge-accepted toast.
			if(GlobalScript.playerColorId == 1) {
				Image messagePanel = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeAccepted"]);
				GlobalScript.removeWarningPopup(messagePanel);
			}
			
			GlobalScript.player2Image = player2Obj.GetUtfString("av");
			StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, GlobalScript.player2Image, 2, GlobalScript.defaultMaleImage));
			StartCoroutine(goToGameScene());
		} else if(e.Params["cmd"].Equals("GCU")){
			SFSObject obj = (SFSObject)e.Params["params"];
			print(" GCU Obj is : " + obj.GetDump());
			GlobalScript.connectedPlayers = (SFSArray)obj.GetSFSArray("scu");
			GlobalScript.connectedUsersCount = GlobalScript.connectedPlayers.Size();
		} else if(e.Params["cmd"].Equals("REFR")) {
			SFSObject obj = (SFSObject)e.Params["params"];
			print(" REFR Obj is : " + obj.GetDump());
			
			string uname = obj.GetUtfString("ufn");
			string avatar = obj.GetUtfString("av");
			string message = obj.GetUtfString("msg");;
			int fid = obj.GetInt("fid");
			int uid = obj.GetInt("id");
			
			Image requestPanel = GlobalScript.drawFriendRequestPopup(GlobalScript.sceneManager.toastsPanel, uname, uid, fid, message);
			// The avatar is found by a fixed child path four levels deep, so changing the popup's
			// hierarchy breaks this lookup.
			Image avatarImage = requestPanel.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
			StartCoroutine(GlobalScript.coDownloadImage(avatarImage, avatar, 2, GlobalScript.defaultMaleImage));
		} else if(e.Params["cmd"].Equals("RFR")) {
			SFSObject obj = (SFSObject)e.Params["params"];
			print(" RFR Obj is : " + obj.GetDump());
			bool success = obj.GetBool("fa");
			string msg = obj.GetUtfString("msg");
			Image messagePanel = GlobalScript.showPopupToast(msg);
			GlobalScript.removeWarningPopup(messagePanel);
		} else if(e.Params["cmd"].Equals("RG")) {
			SFSObject obj = (SFSObject)e.Params["params"];
			print(" RG Obj is : " + obj.GetDump());
			
			Image giftRecievedLayout = GlobalScript.drawGiftReceivedPanel(GlobalScript.sceneManager.toastsPanel, obj);
			if(giftRecievedLayout != null) {
				// The gift panel may be null, so this path is checked first. Here the avatar sits
				// three levels deep, not four as in the QG popup.
				Image avatarImage = giftRecievedLayout.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
				StartCoroutine(GlobalScript.coDownloadImage(avatarImage, obj.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
			}
			
		} else if(e.Params["cmd"].Equals("QG")){
			SFSObject obj = (SFSObject)e.Params["params"];
			print(" QG Obj is : " + obj.GetDump());
			
			Image giftRecievedLayout = GlobalScript.drawGiftReceivedAction(GlobalScript.sceneManager.toastsPanel, obj);
			Image avatarImage = giftRecievedLayout.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
			
			StartCoroutine(GlobalScript.coDownloadImage(avatarImage, obj.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
		} else if(e.Params["cmd"].Equals("SH")) {
			SFSObject obj = (SFSObject)e.Params["params"];
			print(" Sh Obj is : " + obj.GetDump());
		} else if(e.Params["cmd"].Equals("GIFF")){
			SFSObject obj = (SFSObject)e.Params["params"];
			print(" GIFF Obj is : " + obj.GetDump());
			string msg = obj.GetUtfString("msg");
			Image messagePanel = GlobalScript.showPopupToast(msg);
			// A true "rsp" also shows a 20-coin reward panel after the message toast.
			if(obj.GetBool("rsp")) {
				GlobalScript.showRewardPanel(GlobalScript.sceneManager.toastsPanel, Instantiate(Resources.Load<Sprite>("coins")), 20);
			}
		} else if(e.Params["cmd"].ToString().ToLower().Equals("sos")){
			SFSObject obj = (SFSObject)e.Params["params"];
			print("SOS is " + obj.GetDump());
			string msg = obj.GetUtfString("msg");
			GlobalScript.showRewardPanel(GlobalScript.sceneManager.toastsPanel, Instantiate(Resources.Load<Sprite>("coins")), 20);
		}
	}
	
	
	/// <summary>
	/// The flag is cleared before the 1-second wait. After the wait the player leaves
	/// GlobalScript.room, and WaitingView is drawn as the parent view.
	/// </summary>
	IEnumerator goToGameScene() {
		GlobalScript.isDefaultWaitingScene = false;
		yield return new WaitForSeconds (1f);
		sfs.Send(new LeaveRoomRequest(GlobalScript.room));
		GlobalScript.sceneManager.drawViewAsParent("WaitingView");
	}
	
	void OnADMIN_MESSAGE(BaseEvent evt) {
		Debug.Log("ON ADMIN MESSAGE : " + (string)evt.Params["message"]);
		
		Image messagePanel = GlobalScript.drawAdminMessage(GlobalScript.sceneManager.toastsPanel, (string)evt.Params["message"]);
		StartCoroutine(removeAdminMessage(messagePanel));
	}
	
	/// <summary>
	/// Admin messages and push notification text both show for 3 seconds and are then removed
	/// through this coroutine.
	/// </summary>
	IEnumerator removeAdminMessage(Image messagePanel) {
		yield return new WaitForSeconds (3f);
		GlobalScript.removePopupToast (messagePanel);
	}
	public void loginFacebook(){
		GlobalScript.sceneManager.GetComponent<InviteFriendsScript>().inviteFriends();
	}
	
	/// <summary>
	/// Listeners are removed before disconnecting, so no handler on this object runs during
	/// shutdown.
	/// </summary>
	void OnApplicationQuit() {
		print("Application quit");
		sfs.sfs.RemoveAllEventListeners();
		if (sfs.sfs.IsConnected) {
			sfs.sfs.Disconnect();
		}
		GoogleAnalyticsV4.instance.StopSession();
	}
	
	public void pushNotificationResponse (string response) {
		print ("push notification response " + response);
		Image messagePanel = GlobalScript.drawAdminMessage(GlobalScript.sceneManager.toastsPanel, response);
		StartCoroutine(removeAdminMessage(messagePanel));
	}
	
	void OnUserEnterRoom(BaseEvent evt) {
		print("OnUserEnterRoom event : " + evt.Params);
		User userEntered = (User)evt.Params["user"];
		GlobalScript.userList.Add(userEntered);
		// Distinct removes duplicates, so a user reported as entering twice appears only once.
		GlobalScript.userList = GlobalScript.userList.Distinct().ToList();
	}
	
	void OnUSER_EXIT_ROOM(BaseEvent evt) {
		print("OnUSER_EXIT_ROOM event : " + evt.Params);
		User userLeft = (User)evt.Params["user"];
		GlobalScript.userList.Remove(userLeft);
	}
	
	void OnUSER_VARIABLES_UPDATE(BaseEvent evt) {
		// Reads this player's own "pt" user variable and stores it in GlobalScript.playerPoints as
		// a string.
		string myPoints = sfs.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
		print("Last points : " +  GlobalScript.playerPoints );
		print("Updated points : " + myPoints);
		GlobalScript.playerPoints = myPoints;
	}
}
