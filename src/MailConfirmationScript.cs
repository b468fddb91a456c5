/*
 * Unity component that shows the mail confirmation popup over the lobby and sends an e-mail
 * address to the server with the "GE" extension command. While it is open it takes over the shared
 * SmartFox connection from the lobby. Start makes it the connection's caller, and FixedUpdate
 * pumps queued events on each physics step or, once the connection is gone, schedules a scene
 * change. OnExtensionResponse branches on the server command: a GE reply closes the panel,
 * challenge commands draw an accept/reject panel, SM stores match data and moves to the waiting
 * view, and friend and gift commands draw popups. dismissPopup hands the caller back to
 * lobbyScene, and the room handlers keep GlobalScript.userList and the lobby scroll list in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X;
using Sfs2X.Requests;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;
using System.Linq;

public class MailConfirmationScript : MonoBehaviour
{
    /// <summary>
    /// Root panel of this view; the parent for the popups drawn here, and hidden at the end of
    /// dismissPopup.
    /// </summary>
    public Image mailConfirmationPanel;
    /// <summary>
    /// Shown when no address is waiting for validation; the user types a new address into
    /// inputField.
    /// </summary>
    public Image mailInsertPanel;
    /// <summary>
    /// Shown when an address is already waiting for validation; sendMailNotification checks its
    /// active state to decide whether to resend the stored address.
    /// </summary>
    public Image mailValidationMessageImage;
    public Image warningImage;
    /// <summary>
    /// Shown by resetMail when resetInputField is empty or fails IsValid, and hidden again on a
    /// valid address.
    /// </summary>
    public Image resetWarningImage;
    public Text mailValidationText;
    public Text mailNotificationText;
    public Text descriptionText;
    public Text resetButtonText;
    public Text resendButtonText;

    public InputField inputField;
    public InputField resetInputField;

    /// <summary>
    /// Fallback avatar sprite passed to DrawChallengeViewPanel.
    /// </summary>
    public Sprite defaultImage;
    public LobbyScene lobbyScene;

    // Reference to SmartFox client library
    private SmartFoxConnection sfsFox;

    // True if disconnection occurred
    private bool disconnected;

    /// <summary>
    /// Set by onRoomJoin and copied into GlobalScript.room, which goToGameScene later leaves.
    /// </summary>
    private Room room;

    void Start()
    {
        sfsFox = GlobalScript.sfs;

        // Server events go to this component's handlers from now on, until setCallerToLobby points
        // the connection back at the lobby.
        sfsFox.Caller = this;

        drawMailConfirmationPanel();

    }

    void Update()
    {
        // The "heartsUpdated" PlayerPrefs key is a one-shot message slot: a non-empty value is
        // shown once as an admin message, then cleared and saved so later frames skip it.
        if (!PlayerPrefs.GetString("heartsUpdated").Equals(string.Empty))
        {
            string mailMessage = PlayerPrefs.GetString("heartsUpdated");
            Image popup = GlobalScript.drawAdminMessage(mailConfirmationPanel, mailMessage);
            GlobalScript.removeWarningPopup(popup);
            PlayerPrefs.SetString("heartsUpdated", string.Empty);
            PlayerPrefs.Save();
        }
    }

    void FixedUpdate()
    {

        if (sfsFox != null && sfsFox.IsConnected())
        {
            // Queued SmartFox events are dispatched here, so OnExtensionResponse and the room
            // handlers run inside FixedUpdate.
            sfsFox.sfs.ProcessEvents();
        }
        else
        {
            // disconnected makes the loss handling run once; nothing in this class resets it.
            // While a guest popup is up, the handling is postponed rather than skipped.
            if (!disconnected)
            {
                if (!GlobalScript.guestPopupAppeared)
                {
                    print("GlobalScript.isGuestLogin In Lobby " + GlobalScript.guestPopupAppeared);
                    if (sfsFox != null)
                    {
                        sfsFox.sfs.Disconnect();
                    }
                    Image popup = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
                    GlobalScript.removeWarningPopup(popup);
                    disconnected = true;
                    // The toast shows first; goConnectionIsLost changes scene one second later.
                    StartCoroutine(goConnectionIsLost());
                }

            }
        }
    }

    /// <summary>
    /// Gives the lobby back both the connection reference and the event routing; it runs after a
    /// popup closes through dismissPopup.
    /// </summary>
    private void setCallerToLobby()
    {
        lobbyScene.sfsFox = GlobalScript.sfs;
        lobbyScene.sfsFox.Caller = lobbyScene;
    }

    public void drawMailConfirmationPanel()
    {
        // GlobalScript.mailWaitingForValidation decides which of the two panels opens;
        // removeMailValidationPanel later closes whichever one is active.
        if (!GlobalScript.mailWaitingForValidation)
        {
            mailInsertPanel.gameObject.SetActive(true);
            mailInsertPanel.GetComponent<Animator>().Play("LikePopupShowing");

            mailNotificationText.text = GlobalScript.currentLanguagesValues["Key.NotifyMail"];

            descriptionText.text = GlobalScript.currentLanguagesValues["Key.MailDescription"];

        }
        else
        {
            mailValidationMessageImage.gameObject.SetActive(true);
            mailValidationMessageImage.GetComponent<Animator>().Play("LikePopupShowing");

            mailValidationText.text = GlobalScript.mailValidationMessage;

            // The reset field is prefilled with the current address so the user can edit it rather
            // than retype it.
            resetInputField.text = GlobalScript.playerEmail;

            resetButtonText.text = GlobalScript.currentLanguagesValues["Key.Reset"];

            resendButtonText.text = GlobalScript.currentLanguagesValues["Key.Resend"];
        }


    }

    /// <summary>
    /// An empty field and a malformed address both show the same warning; only an address that
    /// passes IsValid is sent, under key "em". The server's reply arrives as the GE branch of
    /// OnExtensionResponse.
    /// </summary>
    public void resetMail()
    {
        if (resetInputField.text.Equals(string.Empty))
        {
            resetWarningImage.gameObject.SetActive(true);
        }
        else if (IsValid(resetInputField.text))
        {
            resetWarningImage.gameObject.SetActive(false);

            SFSObject obj = new SFSObject();

            obj.PutUtfString("em", resetInputField.text);
            sfsFox.Send(new ExtensionRequest("GE", obj));
        }
        else
        {
            resetWarningImage.gameObject.SetActive(true);
        }
    }

    public void sendMailNotification()
    {
        // With the validation panel open, the stored GlobalScript.playerEmail is resent without
        // passing through IsValid. Otherwise inputField is checked, and an empty or invalid value
        // shows the warning and the MailValidationError text instead of sending.
        if (mailValidationMessageImage.gameObject.activeSelf)
        {
            SFSObject obj = new SFSObject();

            obj.PutUtfString("em", GlobalScript.playerEmail);
            sfsFox.Send(new ExtensionRequest("GE", obj));
        }
        else
        {
            if (inputField.text.Equals(string.Empty))
            {
                warningImage.gameObject.SetActive(true);
                mailValidationText.gameObject.SetActive(true);
                mailValidationText.text = GlobalScript.currentLanguagesValues["Key.MailValidationError"];
            }
            else if (IsValid(inputField.text))
            {
                warningImage.gameObject.SetActive(false);
                mailValidationText.gameObject.SetActive(false);


                SFSObject obj = new SFSObject();

                obj.PutUtfString("em", inputField.text);
                sfsFox.Send(new ExtensionRequest("GE", obj));
            }
            else
            {
                warningImage.gameObject.SetActive(true);
                mailValidationText.gameObject.SetActive(true);
                mailValidationText.text = GlobalScript.currentLanguagesValues["Key.MailValidationError"];
            }
        }


    }


    private bool IsValid(string emailaddress)
    {
        Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
        Match match = regex.Match(emailaddress);
        if (match.Success)
        {
            print(emailaddress + " is correct");
            return true;
        }
        else
        {
            print(emailaddress + " is incorrect");
            return false;
        }
    }

    public void removeMailValidationPanel()
    {
        Image mailPanel = null;

        // The insert panel is checked first; if it is inactive, the validation panel is assumed to
        // be the open one.
        if (mailInsertPanel.gameObject.activeSelf)
        {
            mailPanel = mailInsertPanel;
        }
        else
        {
            mailPanel = mailValidationMessageImage;
        }
        // Reverse animation first; dismissPopup destroys the panel half a second later.
        mailPanel.GetComponent<Animator>().Play("ReverseLikePopupShowing");
        StartCoroutine(dismissPopup(mailPanel));
    }


    /// <summary>
    /// Blur is removed at once, but control returns to the lobby only after the half-second reverse
    /// animation, when the panel is removed.
    /// </summary>
    IEnumerator dismissPopup(Image popupObj)
    {
        GlobalScript.sceneManager.blurCanvas.gameObject.SetActive(false);
        GlobalScript.sceneManager.blurPanel.gameObject.SetActive(false);
        Camera.main.GetComponent<Blur>().enabled = false;


        yield return new WaitForSeconds(.5f);

        setCallerToLobby();
        Destroy(popupObj.gameObject);
        // The root panel is hidden as well, so closing any popup through here, a challenge panel
        // included, closes the whole mail confirmation view.
        mailConfirmationPanel.gameObject.SetActive(false);
    }

    IEnumerator goConnectionIsLost()
    {

        yield return new WaitForSeconds(1f);
        // Guests return to the login scene; other players are flagged as an old connection and
        // sent to SilentScene.
        if (GlobalScript.isGuestLogin)
        {
            GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.LoginScene.ToString());
        }
        else
        {
            GlobalScript.isOldConnection = true;
            GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.SilentScene.ToString());
        }


    }

    // Trace all response events
    public void OnExtensionResponse(BaseEvent e)
    {
        // Each branch casts e.Params["params"] to an SFSObject; commands not matched below are
        // ignored.
        if (e.Params["cmd"].Equals("GE"))
        {
            Sfs2X.Entities.Data.SFSObject receivedObj = (Sfs2X.Entities.Data.SFSObject)e.Params["params"];

            print(" GE Obj is : " + receivedObj.GetDump());
            // The analytics event is logged for every GE reply, whatever the payload contains, and
            // the server's "msg" text is shown as a toast.
            GlobalScript.sendAnalyticsLog(AnalyticsData.MAIL_CONFIRMED, string.Empty, string.Empty, string.Empty);

            Image popup = GlobalScript.showPopupToast(receivedObj.GetUtfString("msg"));

            // Closing the panel also returns event routing to the lobby through dismissPopup.
            removeMailValidationPanel();
        }
        else if (e.Params["cmd"].Equals("CH") || e.Params["cmd"].Equals("SWS"))
        {
            Sfs2X.Entities.Data.SFSObject receivedObj = (Sfs2X.Entities.Data.SFSObject)e.Params["params"];

            // A non-empty payload is either an incoming challenge or a reply to one; an empty
            // payload takes the else branch, which marks the player as waiting for acceptance and
            // moves to the waiting view after 0.3 seconds.
            if (receivedObj.Size() != 0)
            {
                string sentCmd = string.Empty;
                string msg = string.Empty;
                // CH is answered with RCH and the ChallengeYou text; SWS with RWS and the
                // ChallengeToWaiting text. The button lambdas capture sentCmd, so each panel
                // replies with the command that opened it.
                if (e.Params["cmd"].Equals("CH"))
                {
                    sentCmd = "RCH";
                    msg = "Key.ChallengeYou";
                }
                else if (e.Params["cmd"].Equals("SWS"))
                {
                    sentCmd = "RWS";
                    msg = "Key.ChallengeToWaiting";
                }
                print(e.Params["cmd"] + " Obj is : " + receivedObj.GetDump());
                // Without "rsp" the payload carries the challenger's data under "god". With "rsp",
                // a payload that also has "msg" shows the PlayerNoAvailable toast.
                if (!receivedObj.ContainsKey("rsp"))
                {
                    Sfs2X.Entities.Data.SFSObject challengerOBJ = (Sfs2X.Entities.Data.SFSObject)receivedObj.GetSFSObject("god");

                    string challengerName = challengerOBJ.GetUtfString("ufn");
                    string avatarImage = challengerOBJ.GetUtfString("av");
                    int senderID = challengerOBJ.GetInt("sid");
                    int flagId = challengerOBJ.GetInt("fid");

                    // A challenge is drawn only when no challenge panel exists; if one is already
                    // showing, the new challenge gets no panel.
                    if (GlobalScript.challengePanel == null)
                    {
                        Button[] challengeBtns;
                        // The parent depends on whether the camera's Blur is enabled: the blur
                        // panel while it is on, this view's root panel otherwise.
                        if (Camera.main.GetComponent<Blur>().enabled)
                        {
                            challengeBtns = GlobalScript.DrawChallengeViewPanel(GlobalScript.sceneManager.blurPanel, challengerName, avatarImage, defaultImage, senderID, flagId, msg);
                        }
                        else
                        {
                            challengeBtns = GlobalScript.DrawChallengeViewPanel(mailConfirmationPanel, challengerName, avatarImage, defaultImage, senderID, flagId, msg);
                        }

                        StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, challengerOBJ.GetUtfString("av"), 2, GlobalScript.defaultMaleImage));
                        // DrawChallengeViewPanel's array is read as accept at index 0 and reject
                        // at index 1.
                        Button acceptBtn = challengeBtns[0];
                        Button rejectBtn = challengeBtns[1];

                        acceptBtn.onClick.AddListener(() =>
                        {

                            print("challenge accepted " + sentCmd);
                            // The third argument is 1 for accept and 0 for reject; both buttons
                            // then close the panel the same way.
                            GlobalScript.acceptChallenge(sentCmd, senderID, 1);
                            // Closing through dismissPopup also hands server events back to the
                            // lobby.
                            StartCoroutine(dismissPopup(GlobalScript.challengePanel));
                        });

                        rejectBtn.onClick.AddListener(() =>
                        {
                            print("challenge rejected " + sentCmd);
                            GlobalScript.acceptChallenge(sentCmd, senderID, 0);
                            StartCoroutine(dismissPopup(GlobalScript.challengePanel));
                        });
                    }
                    else
                    {
                        print("challenge panel is null");
                    }
                }
                else
                {
                    if (receivedObj.ContainsKey("msg"))
                    {
                        Image popup = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.PlayerNoAvailable"]);
                        GlobalScript.removeWarningPopup(popup);

                    }
                }
            }
            else
            {
                GlobalScript.isDefaultWaitingScene = false;
                GlobalScript.isWaitingForAccept = true;
                StartCoroutine(goToGameScene(.3f));
            }

        }
        else if (e.Params["cmd"].Equals("SM"))
        {
            Sfs2X.Entities.Data.SFSObject receivedObj = (Sfs2X.Entities.Data.SFSObject)e.Params["params"];
            print("Obj SM  " + receivedObj.GetDump());
            // The whole SM payload is kept globally for the game scene, along with the opponent's
            // name, title and avatar from "god", the weapons array "wps" and the colour id "gcid".
            GlobalScript.gameSceneSFSobject = receivedObj;
            SFSObject player2Obj = (SFSObject)receivedObj.GetSFSObject("god");

            GlobalScript.player2Name = player2Obj.GetUtfString("ufn");
            GlobalScript.player2Title = player2Obj.GetUtfString("ut");
            GlobalScript.weaponsArr = (SFSArray)receivedObj.GetSFSArray("wps");
            GlobalScript.playerColorId = receivedObj.GetInt("gcid");
            GlobalScript.player2Image = player2Obj.GetUtfString("av");

            // Only a colour id of 1 shows the ChallengeAccepted toast; every SM reply then
            // downloads the opponent's avatar and moves to the game scene after one second.
            if (GlobalScript.playerColorId == 1)
            {
                Image popup = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeAccepted"]);
                GlobalScript.removeWarningPopup(popup);
            }
            StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, GlobalScript.player2Image, 2, GlobalScript.defaultMaleImage));
            StartCoroutine(goToGameScene(1f));

        }
        else if (e.Params["cmd"].Equals("GCU"))
        {
            Sfs2X.Entities.Data.SFSObject receivedObj = (Sfs2X.Entities.Data.SFSObject)e.Params["params"];

            print(" GCU Obj is : " + receivedObj.GetDump());
            // The connected-players list is replaced outright by the "scu" array, not merged.
            GlobalScript.connectedPlayers = (SFSArray)receivedObj.GetSFSArray("scu");
        }
        else if (e.Params["cmd"].Equals("REFR"))
        {
            Sfs2X.Entities.Data.SFSObject receivedObj = (Sfs2X.Entities.Data.SFSObject)e.Params["params"];
            print(" REFR Obj is : " + receivedObj.GetDump());

            string friendName = receivedObj.GetUtfString("ufn");
            string friendImage = receivedObj.GetUtfString("av");
            string msg = receivedObj.GetUtfString("msg");
            int flagId = receivedObj.GetInt("fid");
            int receiverId = receivedObj.GetInt("id");
            Image popup = GlobalScript.drawFriendRequestPopup(mailConfirmationPanel, friendName, receiverId, flagId, msg);

            // The avatar is found through a fixed child path four levels under the popup, so a
            // change to the friend request prefab's hierarchy breaks this lookup.
            Image avatarimage = popup.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(avatarimage, friendImage, 2, GlobalScript.defaultMaleImage));

        }
        else if (e.Params["cmd"].Equals("RFR"))
        {
            Sfs2X.Entities.Data.SFSObject receivedObj = (Sfs2X.Entities.Data.SFSObject)e.Params["params"];
            print(" RFR Obj is : " + receivedObj.GetDump());

            bool acceptState = receivedObj.GetBool("fa");

            string msg = receivedObj.GetUtfString("msg");
            // The toast shows the server's "msg" text as sent.
            Image popup = GlobalScript.showPopupToast(msg);
            GlobalScript.removeWarningPopup(popup);
        }
        else if (e.Params["cmd"].Equals("RG"))
        {
            Sfs2X.Entities.Data.SFSObject receivedObj = (Sfs2X.Entities.Data.SFSObject)e.Params["params"];
            print(" RG Obj is : " + receivedObj.GetDump());

            Image popup = GlobalScript.drawGiftReceivedPanel(mailConfirmationPanel, receivedObj);

            // drawGiftReceivedPanel can return null, and then the avatar download is skipped; the
            // avatar sits three levels deep here.
            if (popup != null)
            {
                Image avatarimage = popup.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
                StartCoroutine(GlobalScript.coDownloadImage(avatarimage, receivedObj.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
            }
        }
        else if (e.Params["cmd"].Equals("QG"))
        {
            Sfs2X.Entities.Data.SFSObject receivedObj = (Sfs2X.Entities.Data.SFSObject)e.Params["params"];
            print(" QG Obj is : " + receivedObj.GetDump());

            Image popup = GlobalScript.drawGiftReceivedAction(mailConfirmationPanel, receivedObj);

            // Same fixed child path for the avatar as above, but one level deeper than the
            // gift-received panel's path.
            Image avatarimage = popup.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(avatarimage, receivedObj.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
        }

        else if (e.Params["cmd"].Equals("SH"))
        {
            Sfs2X.Entities.Data.SFSObject receivedObj = (Sfs2X.Entities.Data.SFSObject)e.Params["params"];

            // SH payloads are only logged.
            print(" Sh Obj is : " + receivedObj.GetDump());



        }

    }

    IEnumerator removeOnlinePopup(Image onlinePlayerPopup)
    {
        // Online-player popups are removed four seconds after this coroutine starts.
        yield return new WaitForSeconds(4f);
        GlobalScript.removeOnlinePopup(onlinePlayerPopup);
    }


    IEnumerator goToGameScene(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        GlobalScript.isDefaultWaitingScene = false;

        // The room is left before the waiting view is drawn; removeLobby then destroys the lobby
        // 0.3 seconds later.
        sfsFox.Send(new LeaveRoomRequest(GlobalScript.room));
        GlobalScript.sceneManager.drawViewAsParent("WaitingView");
        StartCoroutine(removeLobby());

    }

    /// <summary>
    /// Logs the move to solo mode, then fades this view into SingleModeScene.
    /// </summary>
    IEnumerator goToSoloMode()
    {
        yield return new WaitForSeconds(0f);
        GlobalScript.sendAnalyticsLog("Lobby To Solo Game", string.Empty, string.Empty, string.Empty);
        GlobalScript.sceneManager.fadeViewIn(this.gameObject, GlobalScript.SceneNames.SingleModeScene.ToString());
    }




    IEnumerator removeLobby()
    {
        yield return new WaitForSeconds(.3f);
        // Whatever is the first child of parentPanel is destroyed, which relies on the previous
        // view still being at index 0 after WaitingView is added.
        Destroy(GlobalScript.sceneManager.parentPanel.transform.GetChild(0).gameObject);

    }


    private void onRoomJoin(BaseEvent evnt)
    {
        print("event : " + evnt.Params["room"]);
        // The joined room becomes the global room, and its user list seeds both
        // GlobalScript.userList and the lobby scroll list.
        room = (Room)evnt.Params["room"];
        GlobalScript.room = room;
        GlobalScript.userList = room.UserList;
        lobbyScene.dyanamicScroll.InitializeList(room.UserList);
    }

    void OnUserEnterRoom(BaseEvent evt)
    {

        print("OnUserEnterRoom event : " + evt.Params);

        User user = (User)evt.Params["user"];

        GlobalScript.userList.Add(user);
        // Distinct drops the user if it was already listed, for example "A, B" plus B stays "A,
        // B". ToList builds a new list, so anything still holding the old list does not see the
        // change.
        GlobalScript.userList = GlobalScript.userList.Distinct().ToList();

        lobbyScene.dyanamicScroll.AddNewElement(user);


    }

    void OnUSER_EXIT_ROOM(BaseEvent evt)
    {
        print("OnUSER_EXIT_ROOM event : " + evt.Params);
        User user = (User)evt.Params["user"];
        // List.Remove drops only the first matching entry and does nothing when the user is
        // absent; the scroll list is updated either way.
        GlobalScript.userList.Remove(user);
        lobbyScene.dyanamicScroll.RemoveElementFromList(user);
    }

    public void pushNotificationResponse(string response)
    {
        print("push notification response " + response);
        // A push notification's text is shown as an admin message on this view's root panel, then
        // scheduled for removal.
        Image popup = GlobalScript.drawAdminMessage(mailConfirmationPanel, response);

        GlobalScript.removeWarningPopup(popup);
    }
}
