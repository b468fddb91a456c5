/*
 * Drives the profile screen: it shows the signed-in player's own profile or another player's
 * profile, the friends, ranks and statistics tabs, and the linking of social accounts, all over
 * the shared SmartFox connection held in GlobalScript.sfs. GlobalScript.profilesIds works as a
 * stack of visited profile ids. When it is empty the view shows the player's own profile;
 * otherwise the last id is shown, and setting the static newID makes the next Update send a "GPD"
 * request for it. FixedUpdate pumps the connection's events, and OnExtensionResponse branches on
 * each reply's "cmd" string to fill the header, show challenge, friend and gift popups, switch to
 * the waiting view, or draw the list that the current tab asked for into the layout group held in
 * grid. Social linking gets a token from the Facebook, Twitter or Google flow, sends it with
 * SendRequest as "ASN", and the "ASN" reply marks the matching button as linked and saves a flag
 * in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Facebook.MiniJSON;
using Facebook.Unity;
using LitJson;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every request path first sets sfs.Caller to this component, and server replies are then handled
/// in OnExtensionResponse. Much of the state lives in GlobalScript statics, such as the profile
/// stack, ranks, cached score and points, and the challenge panel, so other views see the changes
/// made here.
/// </summary>
public class ProfileSceneSript : MonoBehaviour {

    public Text playerName;

    public Text playerPoints;

    public Text playerScore;

    public Text playerTitle;

    public Image playerImage;

    /// <summary>
    /// Shown only for the player's own profile, together with playerPoints and plusIconImage;
    /// hidden when a GPD reply belongs to someone else.
    /// </summary>
    public Image hexaIcon;

    public Image viewPanel;

    public Image socialPanel;

    public Image plusIconImage;

    public Button challengeButton;

    public Button addButton;

    /// <summary>
    /// Database id of the profile on screen, taken from the "id" key of a GPD reply and used by
    /// AddFriend and ChallangeFriend. A cell click also overwrites it before the new profile
    /// arrives.
    /// </summary>
    private int playerId;
    private int points = 0;
    /// <summary>
    /// Taken from the "sid" key of a GPD reply and passed as the first argument of
    /// GlobalScript.challengeFriend by the header's challenge button.
    /// </summary>
    private int playerServerId;
    private string avatar;
    /// <summary>
    /// The "im" flag of the GPD reply. When false, the add button is shown according to
    /// playerState. When true, the profile is treated as a friend, or as the player's own if the id
    /// matches GlobalScript.userDBId.
    /// </summary>
    private bool IsMyFriend;
    /// <summary>
    /// Static and shared with list cells. Any non-empty value makes Update send one "GPD" request
    /// with it as "oid" and then clear it, so setting it from anywhere triggers exactly one profile
    /// fetch on the next frame.
    /// </summary>
    public static string newID = String.Empty;
    public Image profileFlag;
    public Sprite defaultImage;
    /// <summary>
    /// Wrapper around the SmartFox client; its inner sfs field is the client itself, used for
    /// ProcessEvents, Disconnect and the player's own user variables.
    /// </summary>
    SmartFoxConnection sfs;
    public Image LoadingObj;
    public Image profileBrain;
    public Sprite pendingImage;
    public Sprite profilePendingImage;
    public Sprite profileAddImage;
    public Sprite addImage;
    public Button facebookButton;
    public Button twitterButton;
    public Button googleButton;

    // Scrool Image , and player cell profiles ids
    private int playerState;
    /// <summary>
    /// Holds the "imf" value of the last GPD reply. 1 hides the add button, and 2 or 3 show the
    /// pending image.
    /// </summary>
    private string clickedId;

    public Image flagImage;
    /// <summary>
    /// Which network a link attempt is for: 1 Facebook, 2 Twitter, 3 Google. The "ASN" reply and
    /// WaitForRequest read it to decide which button and PlayerPrefs flag to update, so it must be
    /// set before the token request goes out.
    /// </summary>
    private int socialAccount;
    public Sprite facebookActiveSprite;
    public Sprite twitterActiveSprite;
    public Sprite googleActiveSprite;
    public Sprite challengeButtonClickedSprite;
    private bool googlePlusResponsed;
    /// <summary>
    /// Guards the header challenge button: the first press swaps the sprite and shows
    /// "Key.ChallengeSent", and later presses show "Key.RequestAlreadySent". Every GPD reply resets
    /// it, so each newly shown profile starts unpressed.
    /// </summary>
    private bool profileChallengeClicked;
    private int playerTitleLevel;
    private string playerTitleLevelColor;
    /// <summary>
    /// Set on the first Escape press and never cleared in this class, so the back key navigates
    /// only once for the lifetime of this component, while the on-screen back button can call
    /// goToLogin again.
    /// </summary>
    private bool androidBackButtonClicked;

    // Panel new design 
    public Image wholeProfilePanel;
    public Image loadinView;
    public Button rateButton;
    public Button friendsButton;
    public Button statsictButton;

    // Grid for language, friends, and hexa rank
    public VerticalLayoutGroup languageVerticalGroup;
    public VerticalLayoutGroup friendsVerticalGroup;
    public VerticalLayoutGroup hexaVerticalGroup;
    public ScrollRect scrollRect;
    /// <summary>
    /// The layout group that the current list is drawn into. The tab methods and the reply branches
    /// set it, and DrawListItems, drawPointsList and RemoveListViewItems rely on it pointing at one
    /// of the three groups.
    /// </summary>
    private VerticalLayoutGroup grid;

    // players cells buttons
    private int friendsPageNo = 0;
    /// <summary>
    /// Cells drawn since the last RemoveListViewItems. DrawListItems adds its count to the new
    /// page's size when sizing the grid, and uses an empty list to tell a first page from a later
    /// one.
    /// </summary>
    private List<Button> cellsList = new List<Button>();
    private Button loadMoreButton, emptyCell;

    public Text noFriendsText, inviteButtonText, ranksText, friendsText, pointsText, playerIdText;
    public Sprite challengeClickedSprite;

    /// <summary>
    /// One flag per tab so that pressing an already open tab does nothing. drawPanelUI sets exactly
    /// one of them, and every GPD reply clears all three so any tab can be reopened for the new
    /// profile.
    /// </summary>
    private bool rankTabOpened,
        friendsTabOpened,
        pointsTabOpened;

    /// <summary>
    /// The extension command of the list on screen. The load-more button resends it with the next
    /// page number, so it must match the list that is currently drawn.
    /// </summary>
    private string lastCommand = string.Empty;
    public Image rewardPanel;
    public Text rewadText;
    public Image coinsHolder;
    /// <summary>
    /// Once true, FixedUpdate stops pumping events and will not run its connection-lost handling
    /// again; OnConnectionLost sets it too, so the lost-connection path runs once from either side.
    /// </summary>
    private bool internetIsValid = true, disconnected;
    /// <summary>
    /// Read from the "wc" key of a GPD reply. A value of "1" means a challenge was already sent, so
    /// the header's challenge button starts disabled.
    /// </summary>
    private string wasChallenged = string.Empty;
    private bool WaitingForTwitter;
    /// <summary>
    /// Static text updated by the Facebook callbacks with the init state, the game-shown state, or
    /// the result of the Graph call.
    /// </summary>
    public static string lastResponse;
    public Image actionBar;
    public Toggle rateLanguageToggle;
    public Toggle rateFriendToggle;
    public Toggle rateHexaToggle;
    public Text rankHexaNumber;
    public Text rankFriendsNumber;
    public Text rankLanguageNumber;

    // Use this for initialization
    private void Start() {
        GlobalScript.sendAnalyticsLog(AnalyticsData.PROFILE_VISIT, String.Empty, String.Empty, "Profile View");
        GlobalScript.setLocalizedText(ranksText, "Key.Ranks", GlobalScript.currentLanguagesValues);
        GlobalScript.setLocalizedText(friendsText, "Key.Friends", GlobalScript.currentLanguagesValues);
        GlobalScript.setLocalizedText(pointsText, "Key.Statistics", GlobalScript.currentLanguagesValues);

        // An empty profile stack means the player's own profile, so only then is the own database
        // id shown.
        if (GlobalScript.profilesIds.Count > 0) {
            playerIdText.gameObject.SetActive(false);
        }
        else {
            playerIdText.text = "ID: " + GlobalScript.userDBId;
        }

        print("database id  " + GlobalScript.userDBId);

        // An "effectSound" value of 1 turns this view's AudioSource off; any other value,
        // including a missing key read as 0, leaves it on.
        if (PlayerPrefs.GetInt("effectSound") == 1) {
            GetComponent<AudioSource>().enabled = false;
        }
        else {
            GetComponent<AudioSource>().enabled = true;
        }
        // Registers this view's panel in GlobalScript and makes this component the receiver of
        // replies before any request is sent.
        GlobalScript.profilePanel = viewPanel;
        sfs = GlobalScript.sfs;
        sfs.Caller = this;
        profileChallengeClicked = false;
        LoadingObj.gameObject.SetActive(false);
        print("profile sisze " + GlobalScript.profilesIds.Count);
        // Another player's profile is pending: the loader stays up and newID takes the top of the
        // stack, so the next Update sends the GPD request, whose reply hides the loader.
        if (GlobalScript.profilesIds.Count > 0) {
            LoadingObj.gameObject.SetActive(true);
            newID = GlobalScript.profilesIds[GlobalScript.profilesIds.Count - 1];
        }
        else {
            // The own profile is drawn straight from the values cached in GlobalScript, with no
            // server request, and the image falls back to a download from the "playerImage"
            // preference when no sprite is cached.
            LoadingObj.gameObject.SetActive(false);
            playerName.text = GlobalScript.playerName;
            playerTitle.text = GlobalScript.playerTitle;
            if (GlobalScript.playerImage != null && !GlobalScript.playerImage.Equals(String.Empty)) {
                playerImage.sprite = GlobalScript.playerImage;
            }
            else {
                StartCoroutine(GlobalScript.coDownloadImage(playerImage, PlayerPrefs.GetString("playerImage"), 1, GlobalScript.defaultImage));
            }
            playerScore.text = GlobalScript.formatString(GlobalScript.playerScore);
            playerPoints.text = GlobalScript.formatString(GlobalScript.playerPoints);
            print("GlobalScript.playerFlagId   " + GlobalScript.playerFlagId);
            // Flag sprites are Resources assets named by the numeric flag id, so an id of 5 loads
            // the sprite "5".
            profileFlag.sprite = Instantiate(Resources.Load<Sprite>(GlobalScript.playerFlagId.ToString()));
            // FILL BUTTONS 
            socialPanel.gameObject.SetActive(true);
            // Each network whose PlayerPrefs flag is "true" gets its active sprite and is made
            // non-interactive. The add methods compare against these sprites, so a linked network
            // cannot be linked again.
            if (PlayerPrefs.GetString("social_facebook").Equals("true")) {
                facebookButton.image.sprite = facebookActiveSprite;
                facebookButton.interactable = false;
            }

            if (PlayerPrefs.GetString("social_twitter").Equals("true")) {
                twitterButton.image.sprite = twitterActiveSprite;
                twitterButton.interactable = false;
            }

            if (PlayerPrefs.GetString("social_google").Equals("true")) {
                googleButton.interactable = false;
                googleButton.image.sprite = googleActiveSprite;
            }
            playerTitleLevel = PlayerPrefs.GetInt("titleLevel");
            // A score of "0" forces the title level to 0 whatever value was saved under
            // "titleLevel".
            if (GlobalScript.playerScore.Equals("0")) {
                playerTitleLevel = 0;
            }
        }
    }

    /// <summary>
    /// Runs on a fixed timestep. Events are only processed while both the wrapper and the client
    /// report a connection; otherwise the connection-lost steps run a single time, guarded by
    /// disconnected.
    /// </summary>
    private void FixedUpdate() {
        if (sfs != null && sfs.IsConnected() && sfs.sfs.IsConnected && !disconnected) {
            // Dispatches the SmartFox events queued since the last call, so reply handlers such as
            // OnExtensionResponse run on Unity's main thread.
            sfs.sfs.ProcessEvents();
        }
        else {
            if (!disconnected) {
                // Disconnects the client, shows a toast, and after two seconds goConnectionIsLost
                // moves to the silent scene.
                if (sfs != null)
                    sfs.sfs.Disconnect();
                Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["ConnectionLost"]);
                GlobalScript.removeWarningPopup(toast);
                StartCoroutine(goConnectionIsLost());
                disconnected = true;
            }
        }
    }

    public void LoginComplete(TwitterSession session) {
        // A successful Twitter login passes both the token and its secret, which SendRequest only
        // includes for "twitter".
        SendRequest("twitter", session.authToken.token, session.authToken.secret);
    }

    public void LoginFailure(ApiError error) {
        Debug.Log("code=" + error.code + " msg=" + error.message);
        GlobalScript.showPopupToast(error.message);
        // A failed Twitter login shows the error message and hides the loader, so the button can
        // be pressed again.
        LoadingObj.gameObject.SetActive(false);
    }

    // Update is called once per frame
    private void Update() {
        if (!newID.Equals(string.Empty)) {
            // Rebinds the reply receiver before sending, in case another component took it over
            // since Start.
            sfs.Caller = this;
            SFSObject obj = new SFSObject();
            obj.PutUtfString("oid", newID);
            sfs.Send(new ExtensionRequest("GPD", obj));
            newID = String.Empty;
        }

        // Other code writes "Close" under "recieveClose" to ask for the loader to hide. Writing
        // "Open" back keeps the request from being handled again on the next frame.
        if (PlayerPrefs.GetString("recieveClose").Equals("Close")) {
            LoadingObj.gameObject.SetActive(false);
            PlayerPrefs.SetString("recieveClose", "Open");
            PlayerPrefs.Save();
        }

        if (!androidBackButtonClicked && Input.GetKeyDown(KeyCode.Escape)) {
            androidBackButtonClicked = true;
            goToLogin();
        }

        // A non-empty "heartsUpdated" value is shown once as a message over the profile panel and
        // then cleared and saved, so it is not shown again.
        if (!PlayerPrefs.GetString("heartsUpdated").Equals(String.Empty)) {
            string notifa = PlayerPrefs.GetString("heartsUpdated");
            Image toast = GlobalScript.drawAdminMessage(wholeProfilePanel, notifa);
            GlobalScript.removeWarningPopup(toast);
            PlayerPrefs.SetString("heartsUpdated", string.Empty);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Removes a toast or panel two seconds later; used for the challenge panel once accept or
    /// reject is pressed.
    /// </summary>
    private IEnumerator destroyImage(Image toast) {
        yield return new WaitForSeconds(2);
        GlobalScript.removePopupToast(toast);
    }

    /// <summary>
    /// Removes the incoming challenge panel after 30 seconds if no button removed it first.
    /// </summary>
    private IEnumerator destroyToastChallenge(Image toastObj) {
        yield return new WaitForSeconds(30);
        GlobalScript.removePopupToast(toastObj);
    }

    public void ChallangeFriend() {
        // The challenge request goes out on every press; profileChallengeClicked only decides
        // which toast is shown and swaps the sprite once.
        GlobalScript.challengeFriend(playerServerId, playerId);
        if (!profileChallengeClicked) {
            Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeSent"]);
            GlobalScript.removeWarningPopup(toast);
            challengeButton.image.sprite = challengeButtonClickedSprite;
            profileChallengeClicked = true;
        }
        else {
            Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.RequestAlreadySent"]);
            GlobalScript.removeWarningPopup(toast);
        }
    }

    private IEnumerator destroyToast(Image toastObj) {
        yield return new WaitForSeconds(1.5f);
        GlobalScript.removePopupToast(toastObj);
    }

    public void AddFriend(Button button) {
        // The button's sprite doubles as the state: once it shows profilePendingImage, further
        // presses send nothing.
        if (button.image.sprite != profilePendingImage) {
            button.image.sprite = profilePendingImage;
            GlobalScript.addFriend(playerId.ToString());
        }
    }

    /// <summary>
    /// Every server reply for this view arrives here and is routed by its "cmd" string through one
    /// if/else chain, so each command string runs at most one branch.
    /// </summary>
    public void OnExtensionResponse(BaseEvent e) {
        print("e " + e);
        if (e.Params["cmd"].Equals("GPD")) {
            // Resets the per-profile state before filling in the new one, so no image, challenge
            // flag or open tab from the previous profile remains.
            playerImage.sprite = defaultImage;
            profileChallengeClicked = false;
            rankTabOpened = friendsTabOpened = pointsTabOpened = false;
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print("Obj is GPD DDDDD " + responseObject.GetDump() + " Count " + GlobalScript.profilesIds.Count);
            // The id label is only shown when the stack is empty, that is when the reply is the
            // player's own profile.
            if (GlobalScript.profilesIds.Count > 0) {
                playerIdText.gameObject.SetActive(false);
            }
            else {
                playerIdText.gameObject.SetActive(true);
            }

            playerId = responseObject.GetInt("id");
            playerServerId = responseObject.GetInt("sid");

            playerName.text = responseObject.GetUtfString("ufn");
            playerPoints.text = responseObject.GetInt("pt").ToString();
            IsMyFriend = responseObject.GetBool("im");
            playerState = responseObject.GetInt("imf");
            playerScore.text = responseObject.GetInt("scr").ToString();
            int flag_type = responseObject.GetInt("fid");
            string img = responseObject.GetUtfString("av");
            // "wc" may arrive as a string or as an int. The nested tries read it as a string
            // first, then as an int, and fall back to "0" when both throw.
            try {
                wasChallenged = responseObject.GetUtfString("wc");
            }
            catch (Exception getWasChallenge) {
                try {
                    wasChallenged = responseObject.GetInt("wc").ToString();
                }
                catch (Exception e2) {
                    wasChallenged = "0";
                }               
            }
            

            // Only "1" marks an earlier challenge; a null read is replaced with "0" and leaves the
            // button as it is.
            if (wasChallenged != null) {
                if (wasChallenged.Equals("1")) {
                    challengeButton.image.sprite = challengeButtonClickedSprite;
                    challengeButton.interactable = false;
                }
            }
            else {
                wasChallenged = "0";
            }

            // The three ranks are stored globally; drawPanelUI later shows them in the rank tab
            // labels.
            GlobalScript.playerHexaRank = responseObject.GetInt("hr");
            GlobalScript.playerFriendsRank = responseObject.GetInt("fr");
            GlobalScript.playerLangRank = responseObject.GetInt("lr");

            flagImage.sprite = Instantiate(Resources.Load<Sprite>(flag_type.ToString()));

            print("GlobalScript.profilesIds.Count " + GlobalScript.profilesIds.Count);

            // Own profile: the social buttons are shown, challenge and add are hidden, and the
            // server's score, points and title overwrite the GlobalScript cache and PlayerPrefs.
            if (GlobalScript.profilesIds.Count == 0) {
                coinsHolder.gameObject.SetActive(true);
                StartCoroutine(GlobalScript.coDownloadImage(playerImage, img, 1, GlobalScript.defaultImage));
                facebookButton.gameObject.SetActive(true);
                twitterButton.gameObject.SetActive(true);
                googleButton.gameObject.SetActive(true);
                challengeButton.gameObject.SetActive(false);
                if (addButton.gameObject.activeSelf) {
                    addButton.gameObject.SetActive(false);
                }

                playerPoints.gameObject.SetActive(true);
                hexaIcon.gameObject.SetActive(true);
                plusIconImage.gameObject.SetActive(true);


                // FILL BUTTONS 
                if (PlayerPrefs.GetString("social_facebook").Equals("true")) {
                    facebookButton.image.sprite = facebookActiveSprite;
                    facebookButton.interactable = false;
                }

                if (PlayerPrefs.GetString("social_twitter").Equals("true")) {
                    twitterButton.image.sprite = twitterActiveSprite;
                    twitterButton.interactable = false;
                }

                if (PlayerPrefs.GetString("social_google").Equals("true")) {
                    googleButton.image.sprite = googleActiveSprite;
                    googleButton.interactable = false;
                }
                GlobalScript.playerScore = responseObject.GetInt("scr").ToString();
                GlobalScript.playerPoints = responseObject.GetInt("pt").ToString();
                GlobalScript.playerTitle = responseObject.GetUtfString("ut");
                PlayerPrefs.SetString("playerScore", GlobalScript.playerScore);
                PlayerPrefs.SetString("playerPoints", GlobalScript.playerPoints);
                PlayerPrefs.Save();
            }
            else {
                // Someone else's profile: points, coins and social buttons are hidden and the
                // challenge and add buttons are shown, before the friend checks below adjust them.
                StartCoroutine(GlobalScript.coDownloadImage(playerImage, img, 0, GlobalScript.defaultMaleImage));
                
                playerPoints.gameObject.SetActive(false);
                coinsHolder.gameObject.SetActive(false);
                facebookButton.gameObject.SetActive(false);
                twitterButton.gameObject.SetActive(false);
                googleButton.gameObject.SetActive(false);
                challengeButton.gameObject.SetActive(true);
                addButton.gameObject.SetActive(true);

                if (!IsMyFriend) {
                    challengeButton.gameObject.SetActive(true);
                    addButton.gameObject.SetActive(true);
                    addButton.image.sprite = profileAddImage;
                    // For a non-friend, "imf" 2 or 3 shows the pending sprite, 1 hides the add
                    // button, and any other value keeps the plain add sprite.
                    if (playerState == 2 || playerState == 3) {
                        addButton.image.sprite = profilePendingImage;
                    }
                    else if (playerState == 1) {
                        addButton.gameObject.SetActive(false);
                    }
                }
                else {
                    // CHECK IF THE CURRENT USER IS ME   
                    if (GlobalScript.userDBId.Equals(playerId.ToString())) {
                        challengeButton.gameObject.SetActive(false);
                        addButton.gameObject.SetActive(false);
                        facebookButton.gameObject.SetActive(true);
                        twitterButton.gameObject.SetActive(true);
                        googleButton.gameObject.SetActive(true);

                        // FILL BUTTONS 
                        if (PlayerPrefs.GetString("social_facebook").Equals("true")) {
                            facebookButton.image.sprite = facebookActiveSprite;
                            facebookButton.interactable = false;
                        }

                        if (PlayerPrefs.GetString("social_twitter").Equals("true")) {
                            twitterButton.image.sprite = twitterActiveSprite;
                            twitterButton.interactable = false;

                        }

                        if (PlayerPrefs.GetString("social_google").Equals("true")) {
                            googleButton.interactable = false;
                            googleButton.image.sprite = googleActiveSprite;
                        }
                    }
                    else {
                        challengeButton.gameObject.SetActive(true);
                        addButton.gameObject.SetActive(false);

                        // FILL BUTTONS 
                        if (PlayerPrefs.GetString("social_facebook").Equals("true")) {
                            facebookButton.image.sprite = facebookActiveSprite;
                            facebookButton.interactable = false;
                        }

                        if (PlayerPrefs.GetString("social_twitter").Equals("true")) {
                            twitterButton.image.sprite = twitterActiveSprite;
                            twitterButton.interactable = false;
                        }

                        if (PlayerPrefs.GetString("social_google").Equals("true")) {
                            googleButton.image.sprite = googleActiveSprite;
                            googleButton.interactable = false;
                        }
                    }
                } // END ELZ IF
            } // END ELZ GlobalScript.profilesIds.Count==0
            // Both branches end here, so the loader shown by Start or goToLogin is hidden once the
            // profile is filled.
            LoadingObj.gameObject.SetActive(false);
            playerTitle.text = responseObject.GetUtfString("ut");
            avatar = responseObject.GetUtfString("av");
            // A displayed score of "0" resets the title level, in the same way as Start does for
            // the own profile.
            if (playerScore.text.Equals("0")) {
                playerTitleLevel = 0;
            }
        } // END ELZ GPD
        else if (e.Params["cmd"].Equals("SFR")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print("Obj is " + e.Params["cmd"] + " " + responseObject.GetDump());
            GlobalScript.sendAnalyticsLog(AnalyticsData.PROFILE_FRIEND_ADDED, "friend added", "friend added", string.Empty);
        }
        else if (e.Params["cmd"].Equals("CH") || e.Params["cmd"].Equals("SWS")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            if (responseObject.Size() != 0) {
                // NEW 
                string sentCmd = string.Empty;
                string text = string.Empty;
                if (e.Params["cmd"].Equals("CH")) {
                    sentCmd = "RCH";
                    text = "Key.ChallengeYou";
                }
                else if (e.Params["cmd"].Equals("SWS")) {
                    sentCmd = "RWS";
                    text = "Key.ChallengeToWaiting";
                }
                print(e.Params["cmd"] + " Obj is : " + responseObject.GetDump());
                // Without an "rsp" key the object carries the challenger in "god", and a panel is
                // drawn for it; with both "rsp" and "msg" the player is reported as unavailable.
                if (!responseObject.ContainsKey("rsp")) {
                    SFSObject othersData = (SFSObject)responseObject.GetSFSObject("god");
                    string userName = othersData.GetUtfString("ufn");
                    string avatar = othersData.GetUtfString("av");
                    int serverId = othersData.GetInt("sid");
                    int fId = othersData.GetInt("fid");

                    // Only one challenge panel at a time: while GlobalScript.challengePanel is
                    // set, further challenges are dropped without being shown.
                    if (GlobalScript.challengePanel == null) {
                        Button[] buttons = GlobalScript.DrawChallengeViewPanel(viewPanel, userName, avatar, defaultImage, serverId, fId, text);
                        StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, othersData.GetUtfString("av"), 2, GlobalScript.defaultMaleImage));
                        StartCoroutine(destroyToastChallenge(GlobalScript.challengePanel));
                        Button acceptButton = buttons[0];
                        Button rejectButton = buttons[1];

                        // Both listeners capture sentCmd and serverId, so the reply goes back with
                        // the command and server id of this challenge; 1 accepts and 0 rejects.
                        acceptButton.onClick.AddListener(delegate() {
                            print("challenge accepted ");
                            GlobalScript.acceptChallenge(sentCmd, serverId, 1);
                            StartCoroutine(destroyImage(GlobalScript.challengePanel));
                        });

                        rejectButton.onClick.AddListener(delegate() {
                            print("challenge rejected ");
                            GlobalScript.acceptChallenge(sentCmd, serverId, 0);
                            StartCoroutine(destroyImage(GlobalScript.challengePanel));
                        });
                    }
                }
                else if (responseObject.ContainsKey("msg")) {
                    Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.PlayerNoAvailable"]);
                    GlobalScript.removeWarningPopup(toast);
                }
            }
            else {
                // An empty reply: the waiting view is reached with isWaitingForAccept set, after a
                // 0.2 second pause.
                GlobalScript.isDefaultWaitingScene = false;
                GlobalScript.isWaitingForAccept = true;
                StartCoroutine(goToGameScene(0.2f));
            }
        } // END ELZ CMD CHALLENGE
        else if (e.Params["cmd"].Equals("SM")) {
            // Match start: the full reply, the "wps" array, and the opponent's name, title and
            // avatar are stored globally for the game scene before moving to the waiting view one
            // second later.
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print("Obj SM  " + responseObject.GetDump());
            GlobalScript.gameSceneSFSobject = responseObject;
            SFSObject othersData = (SFSObject)responseObject.GetSFSObject("god");
            GlobalScript.weaponsArr = (SFSArray)responseObject.GetSFSArray("wps");
            GlobalScript.player2Name = othersData.GetUtfString("ufn");
            GlobalScript.player2Title = othersData.GetUtfString("ut");
            GlobalScript.playerColorId = responseObject.GetInt("gcid");
            // Only a "gcid" of 1 shows the "Key.ChallengeAccepted" toast; the stored color id is
            // kept in either case.
            if (GlobalScript.playerColorId == 1) {
                Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeAccepted"]);
                GlobalScript.removeWarningPopup(toast);
            }
            GlobalScript.player2Image = othersData.GetUtfString("av");
            StartCoroutine(GlobalScript.coDownloadImage(GlobalScript.challengerImage, GlobalScript.player2Image, 2, GlobalScript.defaultMaleImage));
            StartCoroutine(goToGameScene(1));
        }
        else if (e.Params["cmd"].Equals("RCH")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" RCH Obj is : " + responseObject.GetDump());
            // A reply to this player's challenge: a "msg" is shown as it is; otherwise only a
            // false "cha" shows the rejection toast.
            if (responseObject.ContainsKey("msg")) {
                Image toast = GlobalScript.showPopupToast(responseObject.GetUtfString("msg"));
                GlobalScript.removeWarningPopup(toast);
            }
            else {
                bool challengeResponse = responseObject.GetBool("cha");
                if (!challengeResponse) {
                    Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeRejected"]);
                    GlobalScript.removeWarningPopup(toast);
                }
            }
            LoadingObj.gameObject.SetActive(false);
        }
        else if (e.Params["cmd"].Equals("ASN")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" ASN Obj is : " + responseObject.GetDump());
            LoadingObj.gameObject.SetActive(false);
            // Result of an "ASN" social link. On success the points come from the player's own
            // "pt" user variable, the button chosen by socialAccount is marked linked, and the
            // reward popup plays.
            bool success = responseObject.GetBool("rsp");
            if (success) {
                // When the server confirms the link, its points ("pt" of your own user variables)
                // already hold the reward.
                GlobalScript.playerPoints = sfs.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
                playerPoints.text = GlobalScript.formatString(GlobalScript.playerPoints);
                if (socialAccount == 1) {
                    facebookButton.image.sprite = facebookActiveSprite;
                    facebookButton.interactable = false;
                    PlayerPrefs.SetString("social_facebook", "true");
                }

                if (socialAccount == 2) {
                    twitterButton.image.sprite = twitterActiveSprite;
                    twitterButton.interactable = false;
                    PlayerPrefs.SetString("social_twitter", "true");
                }

                if (socialAccount == 3) {
                    googleButton.image.sprite = googleActiveSprite;
                    googleButton.interactable = false;
                    PlayerPrefs.SetString("social_google", "true");
                }
                PlayerPrefs.Save();
                rewardPanel.gameObject.SetActive(true);
                StartCoroutine(showGiftRewardPopup());
            }
            else {
                print("error occured ");
                // On failure the server's "msg" text is shown as a toast.
                Image toast = GlobalScript.showPopupToast((responseObject.GetUtfString("msg")).ToString());
                GlobalScript.removeWarningPopup(toast);
            }
        }
        else if (e.Params["cmd"].Equals("GCU")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" GCU Obj is : " + responseObject.GetDump());
            // Keeps the "scu" array of connected users and its size in GlobalScript.
            GlobalScript.connectedPlayers = (SFSArray)responseObject.GetSFSArray("scu");
            GlobalScript.connectedUsersCount = GlobalScript.connectedPlayers.Size();
        }
        else if (e.Params["cmd"].Equals("FIS")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" FIS Obj is : " + responseObject.GetDump());
            // Online notice: the avatar sits three children deep in the popup, and the popup is
            // removed after four seconds.
            Image notifactionPopup = GlobalScript.showOnlinePopup(viewPanel, responseObject);
            Image img = notifactionPopup.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(img, responseObject.GetUtfString("av"), 2, GlobalScript.defaultMaleImage));
            StartCoroutine(removeOnlinePopup(notifactionPopup));
        } // END ELZ FIS

        else if (e.Params["cmd"].Equals("GMF")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print("Obj my friends is " + responseObject.GetDump());
            // The friends list is the only list drawn with load more enabled, and it always goes
            // into the friends group.
            SFSArray resultArr = (SFSArray)responseObject.GetSFSArray("rsp");
            // SET WICH LIST TYPE GRID TO USE 
            grid = friendsVerticalGroup;
            DrawListItems(resultArr, responseObject.GetBool("next"), true);
        }
        else if (e.Params["cmd"].Equals("GMS")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" GMS Obj is : " + responseObject.GetDump());
            // Statistics reply: the loader is hidden here because drawPointsList does not hide it.
            loadinView.gameObject.SetActive(false);
            grid = friendsVerticalGroup;
            drawPointsList(responseObject);
        }

        else if (e.Params["cmd"].Equals("GLAR") ||
                e.Params["cmd"].Equals("GHAR") ||
                e.Params["cmd"].Equals("GFAR")) {
            // Rank lists draw into whichever group getFriends selected, without a load-more
            // button.
            SFSObject responseObject = (SFSObject)e.Params["params"];
            SFSArray resultArr = (SFSArray)responseObject.GetSFSArray("rsp");
            print(lastCommand + " " + responseObject.GetDump());
            DrawListItems(resultArr, responseObject.GetBool("next"), false);
        }
        else if (e.Params["cmd"].Equals("REFR")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" REFR Obj is : " + responseObject.GetDump());
            // Incoming friend request: a popup with the sender's name, id, flag and message, and
            // its avatar downloaded four children deep.
            string name = responseObject.GetUtfString("ufn");
            string img = responseObject.GetUtfString("av");
            string msg = responseObject.GetUtfString("msg");
            int flagId = responseObject.GetInt("fid");
            int playerId = responseObject.GetInt("id");
            Image notifactionPopup = GlobalScript.drawFriendRequestPopup(viewPanel, name, playerId, flagId, msg);
            Image tmpImg = notifactionPopup.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(tmpImg, img, 2, GlobalScript.defaultMaleImage));
        } // END ELZ REFR  
        else if (e.Params["cmd"].Equals("RFR")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" RFR Obj is : " + responseObject.GetDump());
            // Reply to a friend request; only the server's "msg" text is shown.
            bool isApproved = responseObject.GetBool("fa");
            string notifa = responseObject.GetUtfString("msg");
            Image toast = GlobalScript.showPopupToast(notifa);
            GlobalScript.removeWarningPopup(toast);
        } // END ELZ RFR
        else if (e.Params["cmd"].Equals("RG")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" RG Obj is : " + responseObject.GetDump());
            Image notifactionPopup = GlobalScript.drawGiftReceivedPanel(viewPanel, responseObject);
            // drawGiftReceivedPanel may return null, in which case no avatar is downloaded.
            if (notifactionPopup != null) {
                Image tmpImg =
                notifactionPopup.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
                StartCoroutine(GlobalScript.coDownloadImage(tmpImg, responseObject.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
            }
        } // END ELZ RG

        else if (e.Params["cmd"].Equals("QG")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" QG Obj is : " + responseObject.GetDump());
            // Gift action popup, whose avatar is found four children deep.
            Image notifactionPopup = GlobalScript.drawGiftReceivedAction(viewPanel, responseObject);
            Image tmpImg =
                notifactionPopup.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            StartCoroutine(GlobalScript.coDownloadImage(tmpImg, responseObject.GetUtfString("av"), 3, GlobalScript.defaultMaleImage));
        } // end elz QG //
        else if (e.Params["cmd"].Equals("SH")) {
            SFSObject responseObject = (SFSObject)e.Params["params"];
            print(" Sh Obj is : " + responseObject.GetDump());
        }
    }

    private IEnumerator removeOnlinePopup(Image onlinePlayerPopup) {
        // Online notices stay on screen for four seconds.
        yield return new WaitForSeconds(4);
        GlobalScript.removeOnlinePopup(onlinePlayerPopup);
    }

    /// <summary>
    /// The room is left before switching to the waiting view. removeParent then destroys the old
    /// first child of the parent panel 1.3 seconds later, so the new view is already in place.
    /// </summary>
    private IEnumerator goToGameScene(float seconds) {
        // Set here as well, so the "SM" path, which does not set it itself, reaches the waiting
        // view with it false.
        GlobalScript.isDefaultWaitingScene = false;
        yield return new WaitForSeconds(seconds);
        sfs.Send(new LeaveRoomRequest(GlobalScript.room));
        GlobalScript.sceneManager.drawViewAsParent("WaitingView");
        StartCoroutine(removeParent());
    }

    private IEnumerator showGiftRewardPopup() {
        // Timeline: 0.1 second delay, show animation, five seconds on screen, reverse animation,
        // 0.5 seconds, then hidden, about 5.6 seconds in all.
        yield return new WaitForSeconds(0.1f);

        rewardPanel.gameObject.SetActive(true);
        rewardPanel.GetComponent<Animator>().Play("LikePopupShowing");
        rewadText.text = GlobalScript.currentLanguagesValues["Key.YouGot"];

        yield return new WaitForSeconds(5);

        rewardPanel.GetComponent<Animator>().Play("ReverseLikePopupShowing");
        yield return new WaitForSeconds(0.5f);

        rewardPanel.gameObject.SetActive(false);
    }

    private IEnumerator removeParent() {
        yield return new WaitForSeconds(1.3f);
        // Destroys whatever is the first child of parentPanel when the timer ends, so it relies on
        // the new view having been added after the old one.
        Destroy(GlobalScript.sceneManager.parentPanel.transform.GetChild(0).gameObject);
    }

    private void recieveClose(string recievetxt) {
        print("recieveClose merge");
        // Hides the loader when called; the string argument is not read.
        LoadingObj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Back navigation. For the own profile it closes the view the player came from; otherwise it
    /// pops the top profile and shows the one beneath. For example, with ["12","40"] on the stack,
    /// "40" is removed and "12" is requested.
    /// </summary>
    public void goToLogin() {
        if (GlobalScript.profilesIds.Count == 0) {
            // The origin flags are checked in order: top ten, then challenge view, then the lobby
            // as the default.
            if (GlobalScript.fromTopTen) {
                GlobalScript.sceneManager.closeView("Top-10View");
            }
            else if (GlobalScript.fromChallengeScene) {
                GlobalScript.sceneManager.closeView("ChallengeView");
            }
            else {
                GlobalScript.sceneManager.closeView("LobbyView");
            }
        }
        else {
            sfs.Caller = this;
            LoadingObj.gameObject.SetActive(true);
            // Pops the profile being left. The default image is set at once so the old avatar does
            // not linger while the request runs.
            GlobalScript.profilesIds.RemoveAt(GlobalScript.profilesIds.Count - 1);
            playerImage.sprite = defaultImage;
            SFSObject obj = new SFSObject();
            if (GlobalScript.profilesIds.Count > 0) {
                obj.PutUtfString("oid", GlobalScript.profilesIds[GlobalScript.profilesIds.Count - 1]);
                sfs.Send(new ExtensionRequest("GPD", obj));
            }
            else {
                // The stack is now empty: it returns to the top ten, challenge or map view. With
                // none of those, it sends "GPD" with no "oid", whose reply takes the empty-stack
                // branch and redraws the player's own profile.
                if (GlobalScript.fromTopTen) {
                    GlobalScript.sceneManager.closeView("Top-10View");
                }
                else if (GlobalScript.fromChallengeScene) {
                    GlobalScript.sceneManager.closeView("ChallengeView");
                }
                else if (GlobalScript.fromMapScene) {
                    GlobalScript.fromMapScene = false;
                    GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.MapScene.ToString());
                }
                else {
                    sfs.Send(new ExtensionRequest("GPD", new SFSObject()));
                }
            }
        }
    }
    private void OnConnectionLost(BaseEvent e) {
        print((string)e.Params["reason"]);
        // Same outcome as the FixedUpdate path: stop pumping events, show a toast, and move to the
        // silent scene after two seconds.
        disconnected = true;
        Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
        GlobalScript.removeWarningPopup(toast);
        StartCoroutine(goConnectionIsLost());
    }

    private IEnumerator goConnectionIsLost() {
        yield return new WaitForSeconds(2);
        // Marks the connection as old before fading to the silent scene, two seconds after the
        // loss.
        GlobalScript.isOldConnection = true;
        GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.SilentScene.ToString());
    }

    public void addTwitterAccount() {
        // An already linked network shows its active sprite, so the sprite check stops a second
        // link attempt.
        if (twitterButton.image.sprite != twitterActiveSprite) {
            socialAccount = 2;
            LoadingObj.gameObject.SetActive(true);
            print("twitter CLICKED ");
            WaitingForTwitter = true;
            Twitter.Init();
            // Success goes to LoginComplete, which sends the token and secret; failure logs and
            // goes to LoginFailure, which hides the loader.
            Twitter.LogIn(LoginComplete, error => {
                Debug.Log("code=" + error.code + " msg=" + error.message);
                LoginFailure(error);
            });
        }
    }

    public void addGoogleAccount() {
        // Same guard as Twitter. The plug-in's token later arrives in
        // receiveGooglePlusAccessToken, which sends it without a secret.
        if (googleButton.image.sprite != googleActiveSprite) {
            print("GOOGLE CLICKED ");
            socialAccount = 3;
            LoadingObj.gameObject.SetActive(true);
            googlePlusResponsed = true;
            login();
        }
    }

    private void login() {
        // The plug-in answers receiveGooglePlusAccessToken on this object with the account's token.
        BridgeClass.GooglePlusLogin(this.name);
    }

    private void login_callback(string token) {
    }

    public void receiveGooglePlusAccessToken(string token) {
        // Google links send only the token; SendRequest leaves out "st" for every network except
        // "twitter".
        SendRequest("gplus", token, string.Empty);
    }

    public void receiveTwitterAccessToken(string userData) {
        // Expects a JSON object with string fields "authToken" and "authTokenSecret"; a missing
        // key throws when the dictionary is indexed.
        Dictionary<string, object> responseJson = Json.Deserialize(userData) as Dictionary<string, object>;
        string userId = (string)responseJson["userId"];
        string authToken = (string)responseJson["authToken"];
        string authTokenSecret = (string)responseJson["authTokenSecret"];
        SendRequest("twitter", authToken, authTokenSecret);
    }

    // USE THIS TO SEND TWITTER AND GOOGLE REQUEST TO THE SERVER 
    private void SendRequest(string social_network, string access_token, string secret_token) {
        SFSObject obj = new SFSObject();
        obj.PutUtfString("s", social_network);
        obj.PutUtfString("t", access_token);
        if (social_network.Equals("twitter")) {
            obj.PutUtfString("st", secret_token);
        }
        sfs.Send(new ExtensionRequest("ASN", obj));
    }

    /// <summary>
    /// Waits for the web request, hides the loader and reads "status" from the JSON body. "success"
    /// marks the network chosen by socialAccount as linked in PlayerPrefs; the button is not
    /// re-enabled on failure.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www) {
        yield return www;
        print("MelvavexResponse : " + www.text);
        string response = www.text;
        LoadingObj.gameObject.SetActive(false);
        Dictionary<string, object> dict2 = Json.Deserialize(response) as Dictionary<string, object>;
        string state = (string)dict2["status"];
        print("PRINT " + response + state);
        if (state.Equals("success")) {
            if (socialAccount == 1) {
                facebookButton.image.sprite = facebookActiveSprite;
                facebookButton.interactable = false;
                PlayerPrefs.SetString("social_facebook", "true");
            }

            if (socialAccount == 2) {
                twitterButton.image.sprite = twitterActiveSprite;
                twitterButton.interactable = false;
                PlayerPrefs.SetString("social_twitter", "true");
            }

            if (socialAccount == 3) {
                googleButton.image.sprite = googleActiveSprite;
                googleButton.interactable = false;
                PlayerPrefs.SetString("social_google", "true");
            }
            PlayerPrefs.Save();
        }
        else {
            LoadingObj.gameObject.SetActive(false);
        }
    }

    public void addFacebookAccount() {
        // Starts the Facebook chain: FB.Init, then OnInitComplete logs in with read permissions,
        // LoginCallback queries "me", and Callback sends the current access token with
        // SendRequest.
        if (facebookButton.image.sprite != facebookActiveSprite) {
            print("FACEBOOK CLICKED ");
            socialAccount = 1;
            LoadingObj.gameObject.SetActive(true);
            CallFBInit();
        }
    }

    private void CallFBInit() {
        FB.Init(OnInitComplete, OnHideUnity, null);
    }

    private void OnInitComplete() {
        lastResponse = "FaceBook Did Init";
        FB.ActivateApp();
        // The permissions requested at login: public profile, email and friends list.
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, LoginCallback);
    }

    private void OnHideUnity(bool isGameShown) {
        lastResponse = "Is game showing? " + isGameShown;
    }

    private void LoginCallback(ILoginResult result) {

        // A login error or a cancel hides the loader; only a logged-in result continues to the
        // Graph call for "me".
        if (result.Error != null) {
            LoadingObj.gameObject.SetActive(false);
        }
        else if (FB.IsLoggedIn) {
            FB.API("me", HttpMethod.GET, Callback);
        }
        else {
            if (LoadingObj.gameObject.activeSelf) {
                LoadingObj.gameObject.SetActive(false);
            }
        }
    }

    void Callback(IGraphResult result) {
        lastResponse = null;
        // A Graph error only records lastResponse; success sends the current access token, not any
        // value from the result body.
        if (!String.IsNullOrEmpty(result.Error)) {
            lastResponse = "Error Response:\n" + result.Error;
        }
        else {
            lastResponse = "Face ID = " + AccessToken.CurrentAccessToken.TokenString + " Success Response:\n" + result.RawResult;
            print("facebook response " + lastResponse);
            SendRequest("facebook", AccessToken.CurrentAccessToken.TokenString, string.Empty);
        }
    }

    void OnADMIN_MESSAGE(BaseEvent evt) {
        Debug.Log("ON ADMIN MESSAGE : " + (string)evt.Params["message"]);
        // Server admin messages are drawn over the view panel and destroyed after three seconds.
        Image toast = GlobalScript.drawAdminMessage(viewPanel, (string)evt.Params["message"]);
        StartCoroutine(removeAdminMessage(toast));
    }

    private IEnumerator removeAdminMessage(Image messagePanel) {
        yield return new WaitForSeconds(3);
        DestroyObject(messagePanel.gameObject);
    }

    void OnUSER_VARIABLES_UPDATE(BaseEvent evt) {
        Debug.Log("Hexa ON USER VARIABLE UPDATE : " + (string)evt.Params["pt"]);
        print("before score " + GlobalScript.playerScore + " title " + GlobalScript.playerTitle + " points " + GlobalScript.playerPoints);

        // Score, points and title are read from the player's own user variables, not from the
        // event, then cached in GlobalScript and saved to PlayerPrefs.
        string points = sfs.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
        GlobalScript.playerPoints = points;
        string score = sfs.sfs.MySelf.GetVariable("scr").GetIntValue().ToString();
        GlobalScript.playerScore = score;
        string title = sfs.sfs.MySelf.GetVariable("ut").GetStringValue().ToString();
        GlobalScript.playerTitle = title;

        print("updated score " + score + " title " + title + " points " + points);
        PlayerPrefs.SetString("playerScore", GlobalScript.playerScore);
        PlayerPrefs.SetString("playerPoints", GlobalScript.playerPoints);
        PlayerPrefs.SetString("playerTitle", GlobalScript.playerTitle);
        PlayerPrefs.Save();
    }
    void OnApplicationQuit() {
        print("Application quit");
        // Removes the listeners and disconnects if still connected, then stops the Google
        // Analytics session.
        sfs.sfs.RemoveAllEventListeners();
        if (sfs.sfs.IsConnected) {
            sfs.sfs.Disconnect();
        }
        GoogleAnalyticsV4.instance.StopSession();
    }

    /// <summary>
    /// Plug-in reply as comma-separated fields: "gplus,token" or "twitter,token,secret,screenName".
    /// For example, "twitter,abc,def,name" sends "abc" and "def". Other text containing "error" is
    /// shown as a toast, and an empty reply shows the login error.
    /// </summary>
    public void pluginCallBack(string response) {
        print("toekn callBack : " + response);
        if (!response.Equals(string.Empty)) {
            LoadingObj.gameObject.SetActive(true);
            string[] data = new string[0];
            data = response.Split(',');
            string network = data[0];
            if (network.Equals("gplus")) {
                string access_token = data[1];
                SendRequest(network, access_token, string.Empty);
            }
            else if (network.Equals("twitter")) {
                string authToken = data[1];
                string authTokenSecret = data[2];
                string screenName = data[3];
                SendRequest(network, authToken, authTokenSecret);
            }

            else if (response.Contains("error")) {
                LoadingObj.gameObject.SetActive(false);
                Image toast = GlobalScript.showPopupToast(response);
                GlobalScript.removeWarningPopup(toast);
            }
        }
        else {
            Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.LoginError"]);
            GlobalScript.removeWarningPopup(toast);
            LoadingObj.gameObject.SetActive(false);
        }
        
    }

    public void animateWholeView(bool isOpened) {
        print("View is opened ? " + isOpened);
        // false plays the opening clip and true the closing clip; cell clicks pass true while the
        // next profile loads.
        if (!isOpened) {
            wholeProfilePanel.GetComponent<Animator>().Play("OpenProfileWholeView");
        }
        else {
            wholeProfilePanel.GetComponent<Animator>().Play("CloseProfilePanel");
        }
    }

    /// <summary>
    /// Tab switch: 1 friends, 2 ranks, 3 statistics. Each clears the lists and sends the matching
    /// request only if that tab is not already open, and rebinds sfs so replies come back here.
    /// </summary>
    public void drawPanelUI(int viewId) {
        sfs = GlobalScript.sfs;
        sfs.Caller = this;
        switch (viewId) {
            case 1:
                if (!friendsTabOpened) {
                    RemoveListViewItems();
                    // The friends and statistics tabs close the rank action bar; only the ranks
                    // tab opens it.
                    actionBar.GetComponent<Animator>().Play("CloseProfileActionBarClip");
                    rankTabOpened = false;
                    friendsTabOpened = true;
                    pointsTabOpened = false;
                    friendsVerticalGroup.gameObject.SetActive(true);
                    hexaVerticalGroup.gameObject.SetActive(false);
                    languageVerticalGroup.gameObject.SetActive(false);
                    grid = friendsVerticalGroup;
                    scrollRect.content = grid.GetComponent<RectTransform>();
                    openMyFriendsList();
                }
                break;
            case 2:
                if (!rankTabOpened) {
                    RemoveListViewItems();
                    actionBar.GetComponent<Animator>().Play("ProfileActionBarClip");
                    actionBar.gameObject.SetActive(true);
                    rankTabOpened = true;
                    friendsTabOpened = false;
                    pointsTabOpened = false;
                    // Forcing the language toggle on and interactable makes getFriends(1) meet its
                    // send condition, so opening the tab always loads the language ranks.
                    rateLanguageToggle.isOn = true;
                    rateLanguageToggle.interactable = true;
                    lastCommand = "GLAR";
                    // Labels hold "/ " plus the rank, e.g. "/ 7". DrawListItems strips the first
                    // two characters to show "7" on the player's own row.
                    rankHexaNumber.text = "/ " + GlobalScript.playerHexaRank;
                    rankFriendsNumber.text = "/ " + GlobalScript.playerFriendsRank;
                    rankLanguageNumber.text = "/ " + GlobalScript.playerLangRank;
                    getFriends(1);
                }
                break;
            case 3:
                if (!pointsTabOpened) {
                    RemoveListViewItems();
                    actionBar.GetComponent<Animator>().Play("CloseProfileActionBarClip");
                    rankTabOpened = false;
                    friendsTabOpened = false;
                    pointsTabOpened = true;
                    friendsVerticalGroup.gameObject.SetActive(true);
                    hexaVerticalGroup.gameObject.SetActive(false);
                    languageVerticalGroup.gameObject.SetActive(false);
                    grid = friendsVerticalGroup;
                    scrollRect.content = grid.GetComponent<RectTransform>();
                    openpointsList();
                }
                break;
        }
    }

    public void openMyFriendsList() {
        print("friends");
        lastCommand = "GMF";
        // Every open of the friends list starts again at page 0, which load more then counts up
        // from.
        friendsPageNo = 0;
        // No "oid" means the player's own friends; otherwise the top profile id is sent, as a
        // string.
        if (GlobalScript.profilesIds.Count == 0) {
            playerIdText.gameObject.SetActive(true);
            SFSObject obj = new SFSObject();
            obj.PutInt("p", friendsPageNo);
            sfs.Send(new ExtensionRequest("GMF", obj));
        }
        else {
            playerIdText.gameObject.SetActive(false);
            SFSObject obj = new SFSObject();
            obj.PutUtfString("oid", GlobalScript.profilesIds[GlobalScript.profilesIds.Count - 1] + "");
            obj.PutInt("p", friendsPageNo);
            sfs.Send(new ExtensionRequest("GMF", obj));
        }
        loadinView.gameObject.SetActive(true);
    }

    /// <summary>
    /// Type 1 is the language ranks, 2 hexa and 3 friends. Each selects its group, clears the lists
    /// and records the rank label for the own-row display. The request only goes out when its
    /// toggle is on and interactable; that toggle is then disabled and the other two enabled, so
    /// re-selecting the current one sends nothing.
    /// </summary>
    public void getFriends(int type) {
        loadinView.gameObject.SetActive(true);
        print(type);
        SFSObject obj = new SFSObject();
        if (type == 1) {
            grid = languageVerticalGroup;
            RemoveListViewItems();
            languageVerticalGroup.gameObject.SetActive(true);
            hexaVerticalGroup.gameObject.SetActive(false);
            friendsVerticalGroup.gameObject.SetActive(false);
            // Copied so DrawListItems can print this rank on the player's own row.
            GlobalScript.myProfileRank = rankLanguageNumber.text;
            if (rateLanguageToggle.isOn && rateLanguageToggle.interactable) {
                rateFriendToggle.interactable = true;
                rateHexaToggle.interactable = true;
                rateLanguageToggle.interactable = false;
                lastCommand = "GLAR";
                if (GlobalScript.profilesIds.Count != 0) {
                    obj.PutUtfString("oid", GlobalScript.profilesIds[GlobalScript.profilesIds.Count - 1] + "");
                }
                sfs.Send(new ExtensionRequest(lastCommand, obj));
            }
        }
        else if (type == 2) {
            grid = hexaVerticalGroup;
            RemoveListViewItems();
            languageVerticalGroup.gameObject.SetActive(false);
            hexaVerticalGroup.gameObject.SetActive(true);
            friendsVerticalGroup.gameObject.SetActive(false);
            GlobalScript.myProfileRank = rankHexaNumber.text;
            if (rateHexaToggle.isOn && rateHexaToggle.interactable) {
                lastCommand = "GHAR";
                rateFriendToggle.interactable = true;
                rateHexaToggle.interactable = false;
                rateLanguageToggle.interactable = true;
                if (GlobalScript.profilesIds.Count != 0) {
                    obj.PutUtfString("oid", GlobalScript.profilesIds[GlobalScript.profilesIds.Count - 1] + "");
                }
                sfs.Send(new ExtensionRequest(lastCommand, obj));
            }
        }
        else if (type == 3) {
            grid = friendsVerticalGroup;
            RemoveListViewItems();
            languageVerticalGroup.gameObject.SetActive(false);
            hexaVerticalGroup.gameObject.SetActive(false);
            friendsVerticalGroup.gameObject.SetActive(true);
            GlobalScript.myProfileRank = rankFriendsNumber.text;
            if (rateFriendToggle.isOn && rateFriendToggle.interactable) {
                lastCommand = "GFAR";
                rateHexaToggle.interactable = true;
                rateFriendToggle.interactable = false;
                rateLanguageToggle.interactable = true;
                if (GlobalScript.profilesIds.Count != 0) {
                    obj.PutUtfString("oid", GlobalScript.profilesIds[GlobalScript.profilesIds.Count - 1] + "");
                }
                sfs.Send(new ExtensionRequest(lastCommand, obj));
            }
        }
    }

    public void openpointsList() {
        loadinView.gameObject.SetActive(true);
        RemoveListViewItems();
        if (GlobalScript.profilesIds.Count == 0) {
            SFSObject obj1 = new SFSObject();
            // Requests statistics with "n" set to 3. For another player the id goes out as an int
            // "oid", unlike the string "oid" of the other requests, so int.Parse throws if the top
            // id is not numeric.
            obj1.PutInt("n", 3);
            sfs.Send(new ExtensionRequest("GMS", obj1));
        }
        else {
            SFSObject obj1 = new SFSObject();
            obj1.PutInt("n", 3);
            obj1.PutInt("oid", int.Parse(GlobalScript.profilesIds[GlobalScript.profilesIds.Count - 1]));
            sfs.Send(new ExtensionRequest("GMS", obj1));
        }
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so the children stay in place while the
    /// loops index them. Since grid is one of the three groups, its loop destroys the same children
    /// again. The load-more and empty cells are children and go too.
    /// </summary>
    private void RemoveListViewItems() {
        for (int i = 0; i < languageVerticalGroup.gameObject.transform.childCount; i++)
            Destroy(languageVerticalGroup.gameObject.transform.GetChild(i).gameObject);

        for (int i = 0; i < hexaVerticalGroup.gameObject.transform.childCount; i++)
            Destroy(hexaVerticalGroup.gameObject.transform.GetChild(i).gameObject);

        for (int i = 0; i < friendsVerticalGroup.gameObject.transform.childCount; i++)
            Destroy(friendsVerticalGroup.gameObject.transform.GetChild(i).gameObject);

        if (grid != null) {
            for (int i = 0; i < grid.gameObject.transform.childCount; i++)
                Destroy(grid.gameObject.transform.GetChild(i).gameObject);
        }
        // Clearing the list makes the next DrawListItems treat its page as the first one.
        cellsList.Clear();
    }

    /// <summary>
    /// Draws one page of player rows. Cells from earlier pages stay in cellsList and count towards
    /// the height, and every call removes the previous load-more button so the new one ends up
    /// after the rows.
    /// </summary>
    private void DrawListItems(SFSArray response, bool hasNext, bool enableLoadMore) {
        // FIRST DELETE THE OLD LOAD MORE BUTTON 
        if (loadMoreButton != null) {
            Destroy(loadMoreButton.gameObject);
        }
        loadinView.gameObject.SetActive(false);
        // SET THE SCROLL TARGET TO BE THE CURRENT GRIP
        scrollRect.content = grid.GetComponent<RectTransform>();
        // OBTAIN THE PLAYER'S COUNT
        int size = response.Size();
        print(size + " " + cellsList.Count);
        // An empty page shows the no-friends text and changes nothing else; this also happens for
        // an empty later page, below the rows already shown.
        if (size == 0) {
            // WE DON'T HAVE ANY FRIEND SO PRINT SORY MESSAGE 
            noFriendsText.gameObject.SetActive(true);
            GlobalScript.setLocalizedText(noFriendsText, "Key.NoFriends", GlobalScript.currentLanguagesValues);
        }
        else {
            // Each row is 180 tall with a minimum of 916. For example, 3 earlier cells plus 5 new
            // ones give 1440; 2 rows give 360, which is raised to 916.
            float gridHeight = (size + cellsList.Count) * 180;
            if (gridHeight < 916) {
                grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, 916);
                gridHeight = 916;
            }
            else {
                grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, gridHeight);
            }
            // Only the first page repositions the grid, so that its top lines up: y = 458 - height
            // / 2. With 1440 that gives -262; with 916 it gives 0.
            if (cellsList.Count == 0) {
                float x = 458 - (gridHeight / 2f);
                grid.transform.localPosition = new Vector3(grid.transform.localPosition.x, x, 0);
            }
            noFriendsText.gameObject.SetActive(false);
            // TO RE ADD THE OLD REES TO RECIVED FROM SERVER
            for (int i = 0; i < cellsList.Count; i++) {
                Button cell = cellsList[i];
                cell.transform.SetParent(grid.transform, false);
            }
            for (int i = 0; i < size; i++) {

                // NOW FIND THE PLAYER DATA FROM THE RECIVD ARRAY
                SFSObject data = (SFSObject)response.GetSFSObject(i);
                string name = string.Empty;

                // The full name "ufn" may be the text "null" or missing; either way the username
                // "un" is used.
                try {
                    name = data.GetUtfString("ufn");
                    if (name.Equals("null")) {
                        name = data.GetUtfString("un");
                    }
                }
                catch (Exception e) {
                    // USE WHEN GETTING YOUR OWN DATA
                    name = data.GetUtfString("un");
                }


                // Appending "" turns a null string read into "". A missing "imf" therefore becomes
                // "", which falls through to adding an add-friend listener.
                string playerid = (data.GetInt("id")) + "";
                string img = (data.GetUtfString("av")) + "";
                string isMe = (data.GetLong("im")) + "";
                string friendState = (data.GetUtfString("imf")) + "";
                string title = (data.GetUtfString("ut")) + "";
                string flagId = string.Empty;
                // "fid" is optional. A read failure leaves the flag empty, which hides the flag
                // image below, while a "null" text becomes "1".
                if (data.ContainsKey("fid")) {
                    try {
                        flagId = (data.GetInt("fid")) + "";
                        if (flagId.Trim().Equals("null")) {
                            flagId = "1";
                        }
                        print("friend flag id : " + flagId);
                    }
                    catch (Exception e) {
                        flagId = string.Empty;
                    }
                }
                string playerServerId = (data.GetUtfString("sid")) + "";
                // "us" is parsed to pick the title sprites "st_" and "frame_" plus the number;
                // "04" gives 4 and loads "st_4". A non-numeric value throws.
                string titleLevel = (data.GetUtfString("us"));
                string score = (data.GetInt("scr")).ToString();
                string playerWasChallenged = string.Empty;
                // The same string, then int, then "0" fallback as the "wc" read in the GPD branch.
                try {
                    playerWasChallenged = data.GetUtfString("wc");
                }
                catch (Exception e) {

                    try {
                        playerWasChallenged = data.GetInt("wc").ToString();
                    }
                    catch (Exception e2) {
                        playerWasChallenged = "0";
                    }
                }
                //  CREATE C# OS THE INSTANT

                Button cell = Instantiate(GlobalScript.sceneManager.playersCellDataButton);
                cell.transform.SetParent(grid.transform, false);
                cell.transform.localScale = new Vector3(1, 1, 1);
                LayoutElement layoutElement01 = cell.GetComponent<LayoutElement>();
                layoutElement01.preferredHeight = 180;
                layoutElement01.preferredWidth = grid.transform.GetComponent<RectTransform>().sizeDelta.x;
                layoutElement01.minWidth = grid.transform.GetComponent<RectTransform>().sizeDelta.x;
                cell.transform.GetChild(3).GetComponent<Text>().text = GlobalScript.formatString(score);
                Image cellImage = cell.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
                StartCoroutine(GlobalScript.coDownloadImage(cellImage, img, 0, GlobalScript.defaultMaleImage));

                // The first two Text components in hierarchy order are taken as the name and
                // title.
                Text[] cellTexts = cell.gameObject.GetComponentsInChildren<Text>();
                Text playerName = cellTexts[0];
                Text playerTitle = cellTexts[1];

                // The name is lower-cased, then title-cased with the current culture, so "HEXA
                // PLAYER" becomes "Hexa Player".
                playerName.text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(name.ToLower());
                playerName.fontSize = 35;
                playerTitle.text = title;
                // GetComponentsInChildren includes the cell's own Button first, so index 1 is the
                // add button and index 2 the challenge button.
                Button[] buttons = cell.gameObject.GetComponentsInChildren<Button>();
                if (flagId != null && !flagId.Equals(string.Empty) && !flagId.Equals("null")) {
                    Sprite newSprite = Instantiate(Resources.Load<Sprite>(flagId));
                    cell.transform.GetChild(4).GetComponent<Image>().sprite = newSprite;
                }
                else {
                    cell.transform.GetChild(4).GetComponent<Image>().gameObject.SetActive(false);
                }
                // GET THE TITLE IMAGE  
                Sprite stateImage = Instantiate(Resources.Load<Sprite>("st_" + int.Parse(titleLevel)));
                cell.transform.GetChild(0).GetComponent<Image>().sprite = stateImage;
                Sprite stateFrameImage = Instantiate(Resources.Load<Sprite>("frame_" + int.Parse(titleLevel)));
                cell.transform.GetChild(0).GetChild(1).GetComponent<Image>().sprite = stateFrameImage;
                // CHECK IF THIS USER IS MY NEW FRIEND SO DOESN'T ENABLE THE ADD BUTTON
                if (friendState.Equals("1")) {
                    buttons[1].gameObject.SetActive(false);
                }
                else if (friendState.Equals("2") || friendState.Equals("3")) {
                    buttons[1].image.sprite = pendingImage;
                    buttons[1].interactable = false;
                }
                else if (!friendState.Equals("-1")) {
                    // ADD CLICK LISTENER FOR THE ADD BUTTON
                    buttons[1].onClick.AddListener(delegate () {
                        if (buttons[1].image.sprite != pendingImage) {
                            // send to analytics player added *************
                            GlobalScript.sendAnalyticsLog(AnalyticsData.PROFILE_FRIEND_ADDED, "friend added", "friend added", string.Empty);
                            buttons[1].image.sprite = pendingImage;
                            GlobalScript.addFriend(playerid);
                            buttons[1].interactable = false;
                        }
                    });
                }
                string playerStatus = string.Empty;
                try {
                    // "an" names a status sprite. "null", empty or a read failure hides the status
                    // image.
                    playerStatus = (data.GetUtfString("an"));
                    if (playerStatus.Equals("null") || playerStatus.Equals(null) || playerStatus.Equals(string.Empty)) {
                        // Kill the view 
                        cell.transform.GetChild(7).GetComponent<Image>().gameObject.SetActive(false);
                    }
                    else {
                        Sprite newSprite = Instantiate(Resources.Load<Sprite>(playerStatus));
                        cell.transform.GetChild(7).GetComponent<Image>().sprite = newSprite;
                    }
                }
                catch (Exception e) {
                    print("exception " + e);
                    cell.transform.GetChild(7).GetComponent<Image>().gameObject.SetActive(false);
                }
                // The player's own row loses both action buttons, is labelled "Key.Me", and shows
                // the stored rank without its "/ " prefix; an empty rank leaves the text empty.
                if (playerid.Equals(GlobalScript.userDBId)) {
                    buttons[1].gameObject.SetActive(false);
                    buttons[2].gameObject.SetActive(false);
                    GlobalScript.setLocalizedText(playerName, "Key.Me", GlobalScript.currentLanguagesValues);
                    cell.transform.GetChild(9).GetComponent<Text>().gameObject.SetActive(true);
                    if (!GlobalScript.myProfileRank.Equals(string.Empty))
                        cell.transform.GetChild(9).GetComponent<Text>().text = GlobalScript.myProfileRank.Remove(0, 2);
                    else
                        cell.transform.GetChild(9).GetComponent<Text>().text = string.Empty;
                }
                // listenr to challenge 
                bool challengeButtonClicked = false;

                buttons[2].onClick.AddListener(delegate() {
                    if (!challengeButtonClicked) {
                        challengeButtonClicked = true;
                        // send to analytics player added *************
                        GlobalScript.sendAnalyticsLog(AnalyticsData.PROFILE_FRIEND_CHALLENGED, "friend challenged", "friend challenged", string.Empty);
                        Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeSent"]);
                        GlobalScript.removeWarningPopup(toast);
                        // A server id of "-1" still shows the toast and disables the button, but
                        // no challenge is sent.
                        if (!playerServerId.Equals("-1"))
                            GlobalScript.challengeFriend(int.Parse(playerServerId), int.Parse(playerid));
                        buttons[2].image.sprite = challengeClickedSprite;
                        buttons[2].interactable = false;
                    }
                });
                // ADD CLICK LISTENR TO GO TO THE PLAYER PROFILE
                cell.onClick.AddListener(delegate() {
                    if (!isMe.Equals("1")) {
                        playerId = int.Parse(playerid);
                        GlobalScript.profilesIds.Add(playerid);
                        newID = playerid;
                        animateWholeView(true);
                    }
                });
                // SET THE PLAYER CHALLENGE*******
                if (playerWasChallenged != null) {
                    if (playerWasChallenged.Equals("1")) {
                        buttons[2].image.sprite = challengeClickedSprite;
                        buttons[2].interactable = false;
                    }
                }
                else {
                    playerWasChallenged = "0";
                }

                cellsList.Add(cell);
            } // END ELZ FOR LOOP
            // ADD LAST CELL SO NO USER GET PROBELM ON TOUCHING LAST CELL
            if (rankTabOpened) {
                emptyCell = Instantiate(Resources.Load<Button>("EmptyCell"));
                LayoutElement layout = emptyCell.GetComponent<LayoutElement>();
                layout.preferredHeight = 120;
                layout.minWidth = 380;
                emptyCell.transform.SetParent(grid.transform, false);
                emptyCell.transform.localScale = new Vector3(1, 1, 0.85f);
            }
            // ADD LOAD MORE BUTTOM IF NECESARRY  but not  in column ranks
            if (hasNext && enableLoadMore) {
                loadMoreButton = Instantiate(Resources.Load<Button>("LoadMoreButton"));
                loadMoreButton.transform.GetChild(0).GetComponent<Image>().gameObject.SetActive(true);
                loadMoreButton.transform.GetChild(1).GetComponent<Image>().gameObject.SetActive(false);

                LayoutElement layout = loadMoreButton.GetComponent<LayoutElement>();
                layout.preferredHeight = 90;
                layout.minWidth = 380;
                loadMoreButton.transform.SetParent(grid.transform, false);
                loadMoreButton.transform.localScale = new Vector3(1, 1, 0.85f);
                loadMoreButton.onClick.AddListener(delegate() {
                    loadMoreButton.transform.GetChild(0).GetComponent<Image>().gameObject.SetActive(false);
                    loadMoreButton.transform.GetChild(1).GetComponent<Image>().gameObject.SetActive(true);
                    friendsPageNo = friendsPageNo + 1;
                    print("Page no. " + friendsPageNo);
                    // WE CANOT USE THE PREVILOG QREQUEST SO HAVE TO SEND A NEW REQUEST WITH THE NEW PAGE
                    if (GlobalScript.profilesIds.Count == 0) {
                        SFSObject obj = new SFSObject();
                        obj.PutInt("p", friendsPageNo);
                        sfs.Send(new ExtensionRequest(lastCommand, obj));
                    }
                    else {
                        SFSObject obj = new SFSObject();
                        obj.PutUtfString("oid", int.Parse(GlobalScript.profilesIds[GlobalScript.profilesIds.Count - 1]) + "");
                        obj.PutInt("p", friendsPageNo);
                        sfs.Send(new ExtensionRequest(lastCommand, obj));
                    }

                });
            }
        } // END ELZ SIZE==0
    }

    /// <summary>
    /// Fills the statistics tab with two summary cells, challenge matches first (i = 0) and random
    /// matches second, then the recent matches or a no-recent-matches line, all in the friends
    /// group.
    /// </summary>
    private void drawPointsList(SFSObject obj) {
        friendsVerticalGroup.gameObject.SetActive(true);
        languageVerticalGroup.gameObject.SetActive(false);
        hexaVerticalGroup.gameObject.SetActive(false);
        scrollRect.content = friendsVerticalGroup.GetComponent<RectTransform>();
        int randomLose = obj.GetInt("rml");
        int randomWin = obj.GetInt("rmw");
        int randomDraw = obj.GetInt("rmd");
        int totalRandomMatches = obj.GetInt("trm");

        int challengeLose = obj.GetInt("cml");
        int challengeWin = obj.GetInt("cmw");
        int challengeDraw = obj.GetInt("cmd");
        int totalChallangeMatches = obj.GetInt("tcm");

        SFSArray recentMatches = (SFSArray)obj.GetSFSArray("rm");
        int recentMatchSize = recentMatches.Size();
        // 160 per recent match plus 600 for the summaries. 3 matches give 1080, placed at 458 -
        // 540 = -82; 1 match gives 760, which is raised to 916 and placed at 0.
        float gridHeight = (recentMatchSize * (160)) + 600;
        friendsVerticalGroup.transform.position = new Vector3(friendsVerticalGroup.transform.position.x, 0, 0);
        if (gridHeight < 916) {
            friendsVerticalGroup.GetComponent<RectTransform>().sizeDelta = new Vector2(friendsVerticalGroup.GetComponent<RectTransform>().sizeDelta.x, 916);
            gridHeight = 916;
            grid.transform.localPosition = new Vector3(grid.transform.localPosition.x, 0, 0);
        }
        else {
            float x = 458 - (gridHeight / 2f);
            grid.GetComponent<RectTransform>().sizeDelta = new Vector2(friendsVerticalGroup.GetComponent<RectTransform>().sizeDelta.x, gridHeight);
            grid.transform.localPosition = new Vector3(grid.transform.localPosition.x, x, 0);
        }
        for (int i = 0; i < 2; i++) {
            Image cell = Instantiate(Resources.Load<Image>("PointsCell"));
            cell.transform.SetParent(friendsVerticalGroup.transform, false);
            LayoutElement layoutElement01 = cell.GetComponent<LayoutElement>();
            layoutElement01.minWidth = 270;
            layoutElement01.minHeight = 290;
            cell.transform.localScale = new Vector3(1, 1, 1);
            // SET THE TEXT 
            GlobalScript.setLocalizedText(cell.transform.GetChild(0).GetChild(1).GetComponent<Text>(), "Key.Lose", GlobalScript.currentLanguagesValues);
            GlobalScript.setLocalizedText(cell.transform.GetChild(1).GetChild(1).GetComponent<Text>(), "Key.Draw", GlobalScript.currentLanguagesValues);
            GlobalScript.setLocalizedText(cell.transform.GetChild(2).GetChild(1).GetComponent<Text>(), "Key.Win", GlobalScript.currentLanguagesValues);
            GlobalScript.setLocalizedText(cell.transform.GetChild(3).GetComponent<Text>(), "Key.TotalMatchs", GlobalScript.currentLanguagesValues);

            Image win = cell.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
            Image draw = cell.transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>();
            Image lose = cell.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Image>();
            Image playerPercent = cell.transform.GetChild(4).GetChild(0).GetComponent<Image>();
            if (i == 0) {
                // Each bar is a percentage of the total, rounded up or down. For example, 1 out of
                // 3 gives 33.3, which is 34 when rounded up. No matches give empty bars.
                win.GetComponent<LifeBar>().to = (int)Mathf.Ceil(((float)challengeLose / Mathf.Max(1, totalChallangeMatches)) * 100);
                draw.GetComponent<LifeBar>().to = (int)Mathf.Ceil(((float)challengeDraw / Mathf.Max(1, totalChallangeMatches)) * 100);
                lose.GetComponent<LifeBar>().to = (int)Mathf.Floor(((float)challengeWin / Mathf.Max(1, totalChallangeMatches)) * 100);
                GlobalScript.setLocalizedText(cell.transform.GetChild(3).GetComponent<Text>(), "Key.TotalChallengeRounds", GlobalScript.currentLanguagesValues);
                cell.transform.GetChild(3).GetComponent<Text>().text = cell.transform.GetChild(3).GetComponent<Text>().text + " : " + totalChallangeMatches;

                cell.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = cell.transform.GetChild(0).GetChild(1).GetComponent<Text>().text + " : " + challengeLose;
                cell.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = cell.transform.GetChild(1).GetChild(1).GetComponent<Text>().text + " : " + challengeDraw;
                cell.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = cell.transform.GetChild(2).GetChild(1).GetComponent<Text>().text + " : " + challengeWin;
                // The total bar is either empty (no matches) or full, never partial.
                if (totalChallangeMatches == 0) {
                    playerPercent.GetComponent<LifeBar>().to = 0;
                }
                else {
                    playerPercent.GetComponent<LifeBar>().to = 100;
                }
            }
            else {
                win.GetComponent<LifeBar>().to = (int)Mathf.Ceil(((float)randomLose / Mathf.Max(1, totalRandomMatches)) * 100);
                draw.GetComponent<LifeBar>().to = (int)Mathf.Ceil(((float)randomDraw / Mathf.Max(1, totalRandomMatches)) * 100);
                lose.GetComponent<LifeBar>().to = (int)Mathf.Floor(((float)randomWin / Mathf.Max(1, totalRandomMatches)) * 100);
                GlobalScript.setLocalizedText(cell.transform.GetChild(3).GetComponent<Text>(), "Key.TotalRandomRounds", GlobalScript.currentLanguagesValues);
                cell.transform.GetChild(3).GetComponent<Text>().text = cell.transform.GetChild(3).GetComponent<Text>().text + " : " + totalRandomMatches;
                cell.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = cell.transform.GetChild(0).GetChild(1).GetComponent<Text>().text + " : " + randomLose;
                cell.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = cell.transform.GetChild(1).GetChild(1).GetComponent<Text>().text + " : " + randomDraw;
                cell.transform.GetChild(2).GetChild(1).GetComponent<Text>().text = cell.transform.GetChild(2).GetChild(1).GetComponent<Text>().text + " : " + randomWin;

                if (totalRandomMatches == 0) {
                    playerPercent.GetComponent<LifeBar>().to = 0;
                }
                else {
                    playerPercent.GetComponent<LifeBar>().to = 100;
                }
            }
        }
        // Another player's recent matches are not drawn; the count is forced to 0, so the
        // no-recent-matches line is shown instead.
        if (GlobalScript.profilesIds.Count != 0) {
            recentMatchSize = 0;
        }
        if (recentMatchSize == 0) {
            Image cell = Instantiate(Resources.Load<Image>("NoRecentMatchsText"));
            cell.transform.GetChild(0).GetComponent<Text>().text = GlobalScript.currentLanguagesValues["Key.NoRecentMatchs"];
            cell.transform.SetParent(friendsVerticalGroup.transform, false);
            cell.transform.localScale = new Vector3(1, 1, 1);
            // SET THE TEXT
            LayoutElement layoutElement01 = cell.GetComponent<LayoutElement>();
            layoutElement01.minWidth = 720;
            layoutElement01.minHeight = 140;
            layoutElement01.preferredHeight = 140;

        }
        for (int i = 0; i < recentMatchSize; i++) {
            Image cell = Instantiate(Resources.Load<Image>("PointsChallengeButton"));
            cell.transform.SetParent(friendsVerticalGroup.transform, false);
            cell.transform.localScale = new Vector3(1, 1, 1);
            LayoutElement layoutElement01 = cell.GetComponent<LayoutElement>();
            layoutElement01.minWidth = 270;
            layoutElement01.minHeight = 160;
            SFSObject resultData = (SFSObject)recentMatches.GetSFSObject(i);
            int playerId = resultData.GetInt("id");
            int flag_type = resultData.GetInt("fid");
            int serverId = resultData.GetInt("sid");
            string fullName = resultData.GetUtfString("ufn");
            string name = resultData.GetUtfString("un");
            string img = resultData.GetUtfString("av");
            int isGameWin = resultData.GetInt("gisw");
            int isGameDraw = resultData.GetInt("gisd");
            int matchwin = resultData.GetInt("win");
            int matchlos = resultData.GetInt("los");
            int matchDraw = resultData.GetInt("drw");
            string creationDate = resultData.GetUtfString("ct");
            // "ct" is parsed with the current culture, and the time since then is shown in the
            // largest unit: 26 hours show "1" days, 90 minutes "1" hours, and 45 minutes "45"
            // minutes.
            DateTime cdate = DateTime.Parse(creationDate);
            DateTime now = DateTime.Now;
            TimeSpan dif = now - cdate;
            if (dif.Days == 0) {
                if (dif.Hours == 0) {
                    cell.transform.GetChild(4).GetComponent<Text>().text = dif.Minutes + " " + GlobalScript.currentLanguagesValues["Key.Minute"];
                }
                else {
                    cell.transform.GetChild(4).GetComponent<Text>().text = dif.Hours + " " + GlobalScript.currentLanguagesValues["Key.Hour"];
                }
            }
            else {
                cell.transform.GetChild(4).GetComponent<Text>().text = dif.Days + " " + GlobalScript.currentLanguagesValues["Key.Day"];
            }


            // The text "null" in "ufn" means no full name, so the username is shown.
            if (fullName.Equals("null")) {
                cell.transform.GetChild(2).GetComponent<Text>().text = name;
            }
            else {
                cell.transform.GetChild(2).GetComponent<Text>().text = fullName;
            }
            cell.transform.GetChild(2).GetComponent<Text>().fontSize = 32;

            StartCoroutine(GlobalScript.coDownloadImage(cell.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>(), img, 0, GlobalScript.defaultMaleImage));

            Sprite newSprite = Instantiate(Resources.Load<Sprite>(flag_type.ToString()));
            cell.transform.GetChild(1).GetComponent<Image>().sprite = newSprite;
            // A non-zero "drw" shows Draw whatever "gisw" holds; otherwise "gisw" 1 is a Win and
            // anything else a Loss, each with its own color.
            if (matchDraw == 0) {
                if (isGameWin == 1) {
                    cell.transform.GetChild(3).GetComponent<Text>().color = new Color(0.466f, 0.82f, 0.45f);
                    cell.transform.GetChild(3).GetComponent<Text>().text = GlobalScript.currentLanguagesValues["Key.Win"];
                }
                else {
                    cell.transform.GetChild(3).GetComponent<Text>().color = new Color(0.752f, 0.196f, 0.192f);
                    cell.transform.GetChild(3).GetComponent<Text>().text = GlobalScript.currentLanguagesValues["Key.Lose"];
                }
            }
            else {
                cell.transform.GetChild(3).GetComponent<Text>().color = new Color(0.360f, 0.725f, 0.694f);
                cell.transform.GetChild(3).GetComponent<Text>().text = GlobalScript.currentLanguagesValues["Key.Draw"];
            }
            // LISTENER FOR CHALLENGE THE PLAYER *************
            bool challengeButtonClicked = false;
            // The button is disabled after its first click, which stops a repeat challenge from
            // the same row.
            cell.transform.GetChild(5).GetComponent<Button>().onClick.AddListener(delegate() {
                if (!challengeButtonClicked) {
                    print("challenge");
                    Image toast = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ChallengeSent"]);
                    GlobalScript.removeWarningPopup(toast);
                    GlobalScript.challengeFriend(serverId, playerId);
                    cell.transform.GetChild(5).GetComponent<Button>().image.sprite = challengeClickedSprite;
                    cell.transform.GetChild(5).GetComponent<Button>().interactable = false;
                }
            });
        }
    }

    // PUSH NOTIFICATION *************************************

    public void pushNotificationResponse(string response) {
        print("push notification response " + response);
        // A push notification's text is shown as a message over the profile panel.
        Image toast = GlobalScript.drawAdminMessage(wholeProfilePanel, response);
        GlobalScript.removeWarningPopup(toast);
    }

    void OnUserEnterRoom(BaseEvent evt) {
        print("OnUserEnterRoom event : " + evt.Params);
        User user = (User)evt.Params["user"];

        // Adds the user entering the room, then drops duplicates using the default equality of the
        // User objects.
        GlobalScript.userList.Add(user);
        // REMOVE ANY DUPLICATED USER
        GlobalScript.userList = GlobalScript.userList.Distinct().ToList();
    }

    void OnUSER_EXIT_ROOM(BaseEvent evt) {
        print("OnUSER_EXIT_ROOM event : " + evt.Params);
        User user = (User)evt.Params["user"];
        // Removes the leaving user; nothing happens if the user is not in the list.
        GlobalScript.userList.Remove(user);
    }
}
