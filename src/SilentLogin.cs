/*
 * This is the silent-login screen: it rebuilds the player's profile from PlayerPrefs, then
 * reconnects to SmartFox with stored social credentials. Awake copies cached values into
 * GlobalScript and the UI, and Start picks the default avatar, starts a one-shot GPS read, and
 * either connects after one second or shows the retry and logout controls. Each new
 * SmartFoxConnection is shared through GlobalScript.sfs and given this component as Caller, and
 * FixedUpdate pumps its events. An RDY reply refreshes GlobalScript and PlayerPrefs and then sends
 * GS; the GS reply records linked social accounts and opens the view that GlobalScript.SceneType
 * selects. Login errors set connectionFailed, which Update turns into dropping the connection and
 * showing the retry controls again.
 */
using System.Collections;
using Facebook.Unity;
using SmartLocalization;
using Sfs2X.Util;
using System;
using Sfs2X.Core;
using System.Collections.Generic;
using Sfs2X;
using System.Security.Cryptography;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;

public class SilentLogin : MonoBehaviour
{
    /// <summary>
    /// Static flag set by OnLOGIN_ERROR and cleared by Update on the next frame or by a new
    /// connection; while it is true, FixedUpdate stops pumping events.
    /// </summary>
    public static bool  connectionFailed = false;
    /// <summary>
    /// Connection currently driven by this screen; it is the same object as GlobalScript.sfs, and
    /// it is null after a failure so that FixedUpdate skips it.
    /// </summary>
    SmartFoxConnection sfs;

    public Image LoadingObj;
    public Image viewPanel;
    public Image connectionImage;

    public Image playerImage;
    public Image playerFlagImage;
    public Sprite defaulMaletImage;
    public Sprite defaulFemaletImage;
    public Text playerName;
    public Text playerTitle;
    public Text playerScore;
    public Button refreshButton;
    public Button logoutButton;
    public Button sendMailButton;

    /// <summary>
    /// This field hides the inherited Object.name, so inside this class name is the cached player
    /// name; gameObject.name still gives the object's own name.
    /// </summary>
    string name;
    /// <summary>
    /// Avatar URL from PlayerPrefs, which coDownloadImage loads into playerImage each time a
    /// connection is started.
    /// </summary>
    string avatar;
    string session;

    float lon;
    float lat;

    /// <summary>
    /// True only between a successful location start and the first RetrieveGPSData reading; after
    /// that, the repeating invocation does nothing.
    /// </summary>
    bool gpsInit = false;

    LocationInfo currentGPSPosition;

    LanguageManager thisLanguageManager;
    Dictionary<string, string> currentLanguageValues;
    List<SmartCultureInfo> availableLanguages;


    /// <summary>
    /// Read from PlayerPrefs in Awake and written back unchanged when RDY arrives.
    /// </summary>
    string loginToken = string.Empty;
    public Image titlePanel;

    public Text haveAProblemText;
    public Image surePopupImage;
    public Text sureText;
    public Text scoreTextLabel;
    public Text pointsText;

    public Text refreshText;
    public Text logoutText;

    bool tokenSent;
    /// <summary>
    /// Latches after the first Escape press so that Logout runs at most once for this component.
    /// </summary>
    bool androidBackButtonClicked;

    /// <summary>
    /// Becomes "settingsScene" when a notification asked for settings; the GS reply then stays on
    /// this view instead of navigating, and clears the value.
    /// </summary>
    string notificationSceneName = string.Empty;

    /// <summary>
    /// Runs before Start, so the screen shows the cached profile before any server reply arrives.
    /// </summary>
    private void Awake()
    {



        session = PlayerPrefs.GetString("session_id");
        name = PlayerPrefs.GetString("playerName");
        avatar = PlayerPrefs.GetString("playerImage");
        loginToken = PlayerPrefs.GetString("loginToken");

        // GetInt returns 0 for a missing key, and 0 maps to flag 1: on a fresh install the flag id
        // is 1 and the sprite named "1" is loaded.
        int flag = PlayerPrefs.GetInt("playerFlagId");

        print("players flag : " +flag);
        if (flag == 0)
        {
            GlobalScript.playerFlagId = 1;
        }
        else
        {
            GlobalScript.playerFlagId = flag;
        }
        GlobalScript.isSilentLogin = true;
        // A sprite named after the flag id must exist in a Resources folder.
        playerFlagImage.sprite = Instantiate(Resources.Load<Sprite>(GlobalScript.playerFlagId.ToString()));

        GlobalScript.playerTitle = PlayerPrefs.GetString("playerTitle");
        // Lower-casing first makes ToTitleCase act on all-caps names too: "HELLO WORLD" becomes
        // "hello world" and then "Hello World".
        GlobalScript.playerName = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(name.ToLower());
        GlobalScript.playerScore = PlayerPrefs.GetString("playerScore");
        GlobalScript.playerPoints = PlayerPrefs.GetString("playerPoints");
        GlobalScript.userDBId = PlayerPrefs.GetString("userDBID");
        GlobalScript.username = name;
        GlobalScript.sessionId = session;

        var lastSelectedLanguage = PlayerPrefs.GetString("lastSelectedLanguage");
        GlobalScript.selectedLanguage = lastSelectedLanguage;
        // Runs before the Key.* lookups below, which read GlobalScript.currentLanguagesValues.
        GlobalScript.updateLocalization(lastSelectedLanguage);

        // refresh text
        playerTitle.text = PlayerPrefs.GetString("playerTitle");
        playerScore.text = GlobalScript.formatString(GlobalScript.playerScore);
        pointsText.text =GlobalScript.formatString( GlobalScript.playerPoints);

        scoreTextLabel.text = GlobalScript.currentLanguagesValues["Key.Score"];
        haveAProblemText.text = GlobalScript.currentLanguagesValues["Key.HaveInternetProblem"];
    }

    // gps location methods
    void RetrieveGPSData()
    {

        // Invoked every 3 seconds, this takes the first reading only, publishes it to
        // GlobalScript, and stops the location service to save battery.
        if (gpsInit)
        {
            currentGPSPosition = Input.location.lastData;
            lat = currentGPSPosition.latitude;
            lon = currentGPSPosition.longitude;
            print("Lat " + lat + " Lon " + lon);
            GlobalScript.lon = lon;
            GlobalScript.lat = lat;
            Input.location.Stop();
            gpsInit = false;
        }
    }


    void Start()
    {
        // Published before anything reads GlobalScript.defaultImage, such as the failure path of
        // coDownloadImage.
        GlobalScript.defaultMaleImage = defaulMaletImage;
        GlobalScript.defaultFemaleImage = defaulFemaletImage;
        // A connection that another screen left in GlobalScript is reused, and its Caller is
        // redirected here.
        if (GlobalScript.sfs != null)
        {
            sfs = GlobalScript.sfs;
            sfs.Caller = this;
        }
        GlobalScript.sendAnalyticsLog(AnalyticsData.SILENT_LOGIN_VISIT, string.Empty, string.Empty, "Silent Login View");

        // The gender cached by an earlier RDY is "f" or "m"; any other value, including the empty
        // string for a missing key, selects the male default.
        if (PlayerPrefs.GetString("playerGender").Equals("f"))
        {
            GlobalScript.defaultImage = GlobalScript.defaultFemaleImage;
        }
        else
        {
            GlobalScript.defaultImage = GlobalScript.defaultMaleImage;
        }

        playerImage.sprite = GlobalScript.defaultImage;

        playerName.text = GlobalScript.playerName;
        // Asks for 0.5 metre accuracy; the status is checked below only if the user enabled
        // location.
        Input.location.Start(0.5f);
        int maxWait = 1000;
        int checkTitleLevel = PlayerPrefs.GetInt("titleLevel");
        if (GlobalScript.playerScore.Equals("0"))
        {
            checkTitleLevel = 0;
        }

        if (Input.location.isEnabledByUser)
        {
            // Busy-waits at most 1000 iterations while the status is Initializing; any status
            // other than Failed, including one still Initializing, enables polling.
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                maxWait--;

            }

            if (Input.location.status == LocationServiceStatus.Failed)
            {

            }
            else
            {
                gpsInit = true;
                // First call happens immediately, then every 3 seconds; the call goes by method
                // name, so renaming RetrieveGPSData breaks it silently.
                InvokeRepeating("RetrieveGPSData", 0.0f, 3f);
            }
        }
        else
        {
            print("GPS not available");
        }

        GlobalScript.userDBId = PlayerPrefs.GetString("userDBID");
        print("GlobalScript.userDBId " + GlobalScript.userDBId);
        print("already logged in ? : " + GlobalScript.alreadyLoggedIn);
        // On a first entry, the connection starts after one second; otherwise no connection is
        // made here, and sleep shows the retry, logout and mail controls after two seconds.
        if (!GlobalScript.alreadyLoggedIn)
        {
            Invoke("conenctToSmartfox", 1f);
        }
        else
        {
            
            StartCoroutine(sleep());
        }
    }

    /// <summary>
    /// Starts a new connection with the stored social credentials; isOldConnection tells the server
    /// whether a lost connection is being resumed. Reconnect does the same with true.
    /// </summary>
    public void conenctToSmartfox()
    {
       
        // Hides every user action while connecting; the failure handlers or sleep bring them back.
        LoadingObj.gameObject.SetActive(true);
        refreshButton.gameObject.SetActive(false);
        logoutButton.gameObject.SetActive(false);

        refreshText.gameObject.SetActive(false);
        logoutText.gameObject.SetActive(false);
        sendMailButton.gameObject.SetActive(false);

        GlobalScript.isSilentLogin = true;
        playerName.text = GlobalScript.playerName;
        GlobalScript.playerImageString = avatar;

        // The avatar download runs alongside the connection attempt.
        StartCoroutine(coDownloadImage(playerImage, avatar));
        connectionFailed = false;
        sfs = new SmartFoxConnection();
        sfs.socialNetwork = PlayerPrefs.GetString("socialNetwork");
        sfs.accessToken = PlayerPrefs.GetString("accessToken");
        // These keys must match exactly the keys used when the credentials were saved.
        sfs.socialId = PlayerPrefs.GetString("socailId");
        sfs.secretKey = PlayerPrefs.GetString("secretKey");
        sfs.isOldConnection = GlobalScript.isOldConnection;
        // Publishing the connection lets the next screen's Start reuse it the way this Start does.
        GlobalScript.sfs = sfs;
        sfs.Caller = this;
    }

    /// <summary>
    /// Removes a toast two seconds after it was shown.
    /// </summary>
    IEnumerator destroyToast(Image toastObj)
    {
        yield return new WaitForSeconds(2f);
        GlobalScript.removePopupToast(toastObj);
    }



    /// <summary>
    /// Event handlers for the connection run from here, on Unity's main thread, and only while a
    /// connection exists and has not failed.
    /// </summary>
    void FixedUpdate()
    {
        if (sfs != null && !connectionFailed)
        {
            sfs.sfs.ProcessEvents();
        }
    }

    void Update()
    {
        // A pending settings request is moved into notificationSceneName and cleared in
        // PlayerPrefs, so it is acted on once.
        if (PlayerPrefs.GetString("SceneName").Equals("settingsScene"))
        {
            notificationSceneName = "settingsScene";
            PlayerPrefs.SetString("SceneName", string.Empty);

            PlayerPrefs.Save();

        }

        // Handles a failure exactly once: the controls return after two seconds, the connection
        // reference is dropped, and the flag is reset.
        if (connectionFailed)
        {
            StartCoroutine(sleep());
            sfs = null;
            connectionFailed = false;
        }


        // Escape is the Android back key here, and it logs out.
        if (!androidBackButtonClicked && Input.GetKeyDown(KeyCode.Escape))
        {
            androidBackButtonClicked = true;
            Logout();
        }

        // A non-empty "heartsUpdated" message stored elsewhere is shown as an admin message, then
        // cleared so it appears only once.
        if (!PlayerPrefs.GetString("heartsUpdated").Equals(string.Empty))
        {
            var adminMessage = PlayerPrefs.GetString("heartsUpdated");
            Image messagePanel = GlobalScript.drawAdminMessage(viewPanel, adminMessage);
            GlobalScript.removeWarningPopup(messagePanel);
            PlayerPrefs.SetString("heartsUpdated", string.Empty);
            PlayerPrefs.Save();
        }
    }


    public void OnConnection(Sfs2X.Core.BaseEvent evt)
    {
        Debug.Log("SmartFox Connected");
    }

    public void OnLogin(Sfs2X.Core.BaseEvent evt)
    {
        Debug.Log("LoginSuccess");
    }

    /// <summary>
    /// Leaves silent login, waits two seconds, clears global data, and fades to the login scene.
    /// </summary>
    IEnumerator gotoLogin()
    {
        GlobalScript.isSilentLogin = false;
        yield return new WaitForSeconds(2f);
        GlobalScript.clearData();
        GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.LoginScene.ToString());
    }

    /// <summary>
    /// Dispatches on the "cmd" parameter: RDY leads to a GS request, GS leads to navigation, and
    /// GCU and NE only update GlobalScript; other commands are ignored.
    /// </summary>
    public void OnExtensionResponse(BaseEvent e)
    {
        print("e " + e);
        if (e.Params["cmd"].Equals("RDY"))
        {

            var rdyObj = (SFSObject)e.Params["params"];
            print("RDY Obj is languae " + rdyObj.GetDump());

            GlobalScript.bannersAdsEnabled = rdyObj.GetUtfString("adf");
            GlobalScript.interstitialAdsEnabled = rdyObj.GetUtfString("adfi");

            GlobalScript.playerTitle = rdyObj.GetUtfString("ut");
            GlobalScript.playerScore = rdyObj.GetInt("scr").ToString();
            GlobalScript.playerPoints = rdyObj.GetInt("pt").ToString();
            var playerNameSfs = rdyObj.GetUtfString("ufn");
            // Removes the literal text "null" or, failing that, "Null": "Alex null" becomes "Alex
            // ", but only the lowercase form is removed when both appear.
            if (playerNameSfs.Contains("null"))
            {
                playerNameSfs = playerNameSfs.Replace("null", string.Empty);
            }
            else if (playerNameSfs.Contains("Null"))
            {
                playerNameSfs = playerNameSfs.Replace("Null", string.Empty);
            }
            GlobalScript.playerName = playerNameSfs;

            GlobalScript.playerFlagId = rdyObj.GetInt("fid");
            GlobalScript.playerLangRank = rdyObj.GetInt("lr");
            GlobalScript.playerHexaRank = rdyObj.GetInt("hr");
            GlobalScript.playerFriendsRank = rdyObj.GetInt("fr");
            GlobalScript.facebookLiked = rdyObj.GetBool("fb");
            GlobalScript.facebookLikesPoints = rdyObj.GetInt("fbp");
            GlobalScript.twitterLiked = rdyObj.GetBool("tw");
            GlobalScript.twitterLikesPoints = rdyObj.GetInt("twp");
            // A welcome the first sign-in's RDY left for the lobby is kept.
            if (!GlobalScript.firstUse)
            {
                // These values are taken only while firstUse is false; once it is true it stays
                // true until Logout resets it.
                GlobalScript.firstUse = rdyObj.GetBool("inu");
                GlobalScript.gratzPoints = rdyObj.GetInt("ipts");
            }
            GlobalScript.playerEmail = rdyObj.GetUtfString("em");
            GlobalScript.selectedLanguage = rdyObj.GetUtfString("lg");
            GlobalScript.userDBId = rdyObj.GetInt("id").ToString();
            GlobalScript.isNoAdsAvailable = rdyObj.GetInt("suna");
            GlobalScript.VideoValue = rdyObj.GetInt("video");

            // The keys "rn" and "ug" are optional; without "ug", the gender and default image stay
            // as Start set them.
            if (rdyObj.ContainsKey("rn"))
            {
                GlobalScript.onlineRoomName = rdyObj.GetUtfString("rn");
            }
            if (rdyObj.ContainsKey("ug"))
            {
                var genderTag = rdyObj.GetUtfString("ug");
                print("Gender : " + genderTag);
                // Any gender tag other than "f" counts as male; the choice is saved for the next
                // Start.
                if (genderTag.Equals("f"))
                {
                    GlobalScript.isMale = false;
                    GlobalScript.defaultImage = defaulFemaletImage;
                    PlayerPrefs.SetString("playerGender", "f");
                }
                else
                {
                    GlobalScript.isMale = true;
                    GlobalScript.defaultImage = defaulMaletImage;
                    PlayerPrefs.SetString("playerGender", "m");
                }

            }

            // Localization is switched to the server's language before that language is saved as
            // the last selected one.
            GlobalScript.updateLocalization(GlobalScript.selectedLanguage);

            // These saved values are exactly what Awake reads on the next launch.
            PlayerPrefs.SetString("loginToken", loginToken);
            PlayerPrefs.SetString("playerName", GlobalScript.playerName);
            PlayerPrefs.SetString("playerTitle", GlobalScript.playerTitle);
            PlayerPrefs.SetString("playerScore", GlobalScript.playerScore);
            PlayerPrefs.SetString("playerPoints", GlobalScript.playerPoints);
            PlayerPrefs.SetInt("playerFlagId", GlobalScript.playerFlagId);
            PlayerPrefs.SetString("playerEmail", GlobalScript.playerEmail);
            PlayerPrefs.SetString("userDBID", GlobalScript.userDBId);
            PlayerPrefs.SetInt("isSilentLogin", 1);
            PlayerPrefs.SetString("lastSelectedLanguage", GlobalScript.selectedLanguage);
            // The profile is flushed to disk before GS is requested, so it is saved even if the GS
            // reply never comes.
            PlayerPrefs.Save();

            // goto lobby
            sfs.Send(new ExtensionRequest("GS", new SFSObject()));
        }
        else if (e.Params["cmd"].Equals("GS"))
        {

            var gsObj = (SFSObject)e.Params["params"];
            print("GS Obj is " + gsObj.GetDump());
            GlobalScript.profileGender = gsObj.GetUtfString("g");
            GlobalScript.profileLanguages = (SFSArray)gsObj.GetSFSArray("ls");
            GlobalScript.socialAccounts = (SFSArray)gsObj.GetSFSArray("sa");

            // Each known network name sets its PlayerPrefs flag to "true"; unknown names are
            // ignored, and nothing here sets a flag back to false.
            for(int i=0; i < GlobalScript.socialAccounts.Size(); i++)
            {
                print(GlobalScript.socialAccounts.GetUtfString(i) +" dsdsdsd");
                if (GlobalScript.socialAccounts.GetUtfString(i).Equals("facebook"))
                {
                    PlayerPrefs.SetString("social_facebook", "true");
                }
                else if(GlobalScript.socialAccounts.GetUtfString(i).Equals("twitter"))
                {
                    PlayerPrefs.SetString("social_twitter", "true");
                }
                else if (GlobalScript.socialAccounts.GetUtfString(i).Equals("gplus"))
                {
                    PlayerPrefs.SetString("social_google", "true");
                }
                
            }
            // When a settings notification opened this screen, it stays on the view and consumes
            // the request; otherwise it proceeds to the lobby.
            if (notificationSceneName.Equals("settingsScene"))
            {
                notificationSceneName = string.Empty;
                PlayerPrefs.SetString("SceneName", string.Empty);
                PlayerPrefs.Save();
            }
            else
            {
                StartCoroutine(goToLobby());
            }

        }
        else if (e.Params["cmd"].Equals("GCU"))
        {
            var gcuObj = (SFSObject)e.Params["params"];
            print(" GCU Obj is : " + gcuObj.GetDump());
            // Replaces the connected-player list and keeps the count in step with its size.
            GlobalScript.connectedPlayers = (SFSArray)gcuObj.GetSFSArray("scu");
            GlobalScript.connectedUsersCount = GlobalScript.connectedPlayers.Size();
        }
        else if (e.Params["cmd"].Equals("NE"))
        {
            // Stores the mail-validation state and its message for later display.
            var neObj = (SFSObject)e.Params["params"];
            print(" NE Obj is : " + neObj.GetDump());
            GlobalScript.notifyMail = true;
            GlobalScript.mailWaitingForValidation = neObj.GetBool("e");
            GlobalScript.mailValidationMessage = neObj.GetUtfString("msg");
        }
    }


    /// <summary>
    /// After 0.8 seconds, plays the fade-out, which needs an Animator on this object with a
    /// CanvasGroupFadeOut state. It then picks the view: "c" opens ChallengeView; "h", "new_league"
    /// or "end" open MapScene; "leaderboard" opens Top-10View; any other value opens LobbyView.
    /// </summary>
    IEnumerator goToLobby()
    {
        yield return new WaitForSeconds(0.8f);
        gameObject.GetComponent<Animator>().Play("CanvasGroupFadeOut");
        if (GlobalScript.SceneType.Equals("c"))
        {
            GlobalScript.sceneManager.drawViewAsParent(GlobalScript.SceneNames.ChallengeView.ToString());
        }
        else if (GlobalScript.SceneType.Equals("h") || GlobalScript.SceneType.Equals("new_league") || GlobalScript.SceneType.Equals("end"))
        {
            GlobalScript.sceneManager.drawViewAsParent(GlobalScript.SceneNames.MapScene.ToString());
        }
        else if (GlobalScript.SceneType.Equals("leaderboard"))
        {
            GlobalScript.sceneManager.drawViewAsParent("Top-10View");
        }
        else
        {
            GlobalScript.sceneManager.drawViewAsParent(GlobalScript.SceneNames.LobbyView.ToString());
        }
    }

    public void Reconnect()
    {
        // Clearing alreadyLoggedIn makes a later Start of this screen connect instead of only
        // showing the controls.
        GlobalScript.alreadyLoggedIn = false;
        print("Reconnect method");
        LoadingObj.gameObject.SetActive(true);
        refreshButton.gameObject.SetActive(false);
        logoutButton.gameObject.SetActive(false);

        refreshText.gameObject.SetActive(false);
        logoutText.gameObject.SetActive(false);

        sendMailButton.gameObject.SetActive(false);

        GlobalScript.isSilentLogin = true;
        playerName.text = GlobalScript.playerName;
        GlobalScript.playerImageString = avatar;

        StartCoroutine(coDownloadImage(playerImage, avatar));
        connectionFailed = false;
        sfs = new SmartFoxConnection();
        sfs.socialNetwork = PlayerPrefs.GetString("socialNetwork");
        sfs.accessToken = PlayerPrefs.GetString("accessToken");
        sfs.socialId = PlayerPrefs.GetString("socailId");
        sfs.secretKey = PlayerPrefs.GetString("secretKey");
        sfs.isOldConnection = true;
        GlobalScript.sfs = sfs;
        sfs.Caller = this;
    }


    /// <summary>
    /// Resets the first-use flags so the next player starts fresh. It signs out of Facebook only if
    /// the SDK was initialized, then fades to the login scene.
    /// </summary>
    public void Logout()
    {
        GlobalScript.clearData();
        GlobalScript.firstUse = false;
        GlobalScript.firstTimeInLobby = false;
        if (FB.IsInitialized)
        {
            print("fb is initialized");
            FB.LogOut();
        }
        else
        {
            print("fb is  NOT  initialized");
        }

        GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.LoginScene.ToString());
    }

    /// <summary>
    /// Yes clears data and goes to login. No plays the reverse animation and hides the popup 0.5
    /// seconds later, by method name, so the animation can finish.
    /// </summary>
    public void logoutConfirmation(bool yesClicked)
    {
        if (yesClicked)
        {
            LoadingObj.gameObject.SetActive(true);
            GlobalScript.clearData();
            GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.LoginScene.ToString());
        }
        else
        {
            surePopupImage.GetComponent<Animator>().Play("LogoutReverse");
            Invoke("disableSurePopup", 0.5f);
        }
    }

    void disableSurePopup()
    {
        surePopupImage.gameObject.SetActive(false);
    }
    /// <summary>
    /// Yields until the request completes. On success, it builds a sprite over the whole texture
    /// with a centred pivot and shares it through GlobalScript.playerImage.
    /// </summary>
    IEnumerator coDownloadImage(Image playerImage, string imageUrl)
    {
        WWW www = new WWW(imageUrl);
        yield return www;

    
        Sprite image;

        // On a download error the default for the player's gender (chosen in Start) is used.
        if (www.error != null)
            image = GlobalScript.defaultImage;
        else
        {
            image = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            GlobalScript.playerImage = image;
        }

        playerImage.sprite = image;
        // Disposing frees the request's native resources once the sprite is assigned.
        www.Dispose();
    }


    private void OnConnectionLost(BaseEvent e)
    {

        print((string)e.Params["reason"]);
        LoadingObj.gameObject.SetActive(false);
        string message = string.Empty;
        // The reason is compared case-insensitively: "Unknown" gets the localized text, and any
        // other reason is shown as received.
        if (e.Params["reason"].ToString().ToLower().Equals("unknown"))
        {
            message = GlobalScript.currentLanguagesValues["Key.ConnectionUnkown"];
        }
        else
        {
            message = (string)e.Params["reason"];
        }
        Image toastObj = GlobalScript.showPopupToast(message);
        GlobalScript.removeWarningPopup(toastObj);

        StartCoroutine(sleep());
    }
    /// <summary>
    /// The labels are set from the current language each time, so they follow a language change
    /// made by RDY.
    /// </summary>
    IEnumerator sleep()
    {
        yield return new WaitForSeconds(2f);
        refreshButton.gameObject.SetActive(true);
        logoutButton.gameObject.SetActive(true);
        refreshText.gameObject.SetActive(true);
        logoutText.gameObject.SetActive(true);
        refreshText.text = GlobalScript.currentLanguagesValues["Key.TryAgain"];
        logoutText.text = GlobalScript.currentLanguagesValues["Key.Logout"];
        sendMailButton.gameObject.SetActive(true);
    }

    public void OnLOGIN_ERROR(Sfs2X.Core.BaseEvent e)
    {
        print("silent onlogin error : ");
        string message;
        // Prefers "errorMessage" and falls back to "message".
        if (e.Params["errorMessage"] != null)
        {
            message = e.Params["errorMessage"].ToString();
        }
        else
        {
            message = e.Params["message"].ToString();
        }
        print("The error message : " + message);

        // Checks run in order and the first match wins, ignoring case: "Network is unreachable"
        // maps to Key.NoInternetConnection, and unmatched text maps to Key.ConnectionUnkown.
        if (message.ToLower().Contains("network is unreachable") || message.ToLower().Contains("http connection"))
        {
            message = GlobalScript.currentLanguagesValues["Key.NoInternetConnection"];
        }
        else if (message.ToLower().Contains("already logged"))
        {
            message = GlobalScript.currentLanguagesValues["Key.AlreadyLoggedIn"];
        }
        else if (message.ToLower().Contains("connection closed by remote side"))
        {
            message = "Connection closed by remote side";
        }
        else
        {
            message = GlobalScript.currentLanguagesValues["Key.ConnectionUnkown"];
        }
        // Update will see this flag on the next frame and run its own failure handling.
        connectionFailed = true;

        Image toastObj = GlobalScript.showPopupToast((message).ToString());
        refreshButton.gameObject.SetActive(true);
        logoutButton.gameObject.SetActive(true);

        refreshText.gameObject.SetActive(true);
        logoutText.gameObject.SetActive(true);
        refreshText.text = GlobalScript.currentLanguagesValues["Key.TryAgain"];
        logoutText.text = GlobalScript.currentLanguagesValues["Key.Logout"];
        sendMailButton.gameObject.SetActive(true);
        LoadingObj.gameObject.SetActive(false);
        GlobalScript.isSilentLogin = false;
        LoadingObj.gameObject.SetActive(false);
        // Requires a live connection here; after this, FixedUpdate has nothing to pump until a new
        // connection is created.
        sfs.sfs.Disconnect();
        sfs = null;
    }

    /// <summary>
    /// Server error messages get the same handling as login failures.
    /// </summary>
    public void OnErrorMessage(Sfs2X.Core.BaseEvent e)
    {
        OnLOGIN_ERROR(e);
    }


    /// <summary>
    /// Like gotoLogin, but it leaves global data in place.
    /// </summary>
    IEnumerator goConnectionIsLost()
    {
        GlobalScript.isSilentLogin = false;
        yield return new WaitForSeconds(2f);
        GlobalScript.sceneManager.fadeViewIn(gameObject,GlobalScript.SceneNames.LoginScene.ToString());
    }

    /// <summary>
    /// Shows the server's admin message and removes it after three seconds.
    /// </summary>
    private void OnADMIN_MESSAGE(Sfs2X.Core.BaseEvent evt)
    {
        string message = (string)evt.Params["message"];
        Image messagePanel = GlobalScript.drawAdminMessage(viewPanel,message);
        StartCoroutine(removeAdminMessage(messagePanel));
    }

    IEnumerator removeAdminMessage(Image messagePanel)
    {
        yield return new WaitForSeconds(3f);
        DestroyObject(messagePanel.gameObject);
    }

    /// <summary>
    /// Skipped in testing builds; otherwise it opens a support mail with the language, a localized
    /// prompt and the "Reconnect View" label.
    /// </summary>
    public void sendMail()
    {
        if (!GlobalScript.isTesting)
        {
            BridgeClass.SendMail(GlobalScript.supportMail, GlobalScript.selectedLanguage, GlobalScript.currentLanguagesValues["Key.DescripeIssue"],  "Reconnect View");
        }
    }

    public void OnUSER_VARIABLES_UPDATE(Sfs2X.Core.BaseEvent evt)
    {
        print(evt.Params.ToString());
        User userself = sfs.sfs.MySelf;
        // Requires both variables. The total is hl * 60 + ml: hl 0 and ml 4 give 4, which
        // schedules the lives notification; hl 1 and ml 2 give 62, which does not. The map
        // notification always receives ml alone.
        if (userself.ContainsVariable("hl") && userself.ContainsVariable("ml"))
        {
            int hl = userself.GetVariable("hl").GetIntValue();
            int ml = userself.GetVariable("ml").GetIntValue();
            int totalHeartMin = (hl * 60) + ml;
            if (!GlobalScript.isTesting)
            {
                if (totalHeartMin < 5)
                {
                    BridgeClass.setHeartLocalNotification(totalHeartMin, GlobalScript.currentLanguagesValues["Key.LivesRenwed"], gameObject.name);
                }
                BridgeClass.setMapLocalNotification(ml, GlobalScript.currentLanguagesValues["Key.MapRenwed"], gameObject.name);
            }
        }
    }

    /// <summary>
    /// Shows a push notification's text as an admin message.
    /// </summary>
    public void pushNotificationResponse(string response)
    {
        print("push notification response " + response);
        Image messagePanel = GlobalScript.drawAdminMessage(viewPanel, response);
        GlobalScript.removeWarningPopup(messagePanel);
    }

    /// <summary>
    /// Keeps the device token in GlobalScript and persists it under "PushNotificationToken".
    /// </summary>
    public void pushNotificationCallback(string response)
    {
        print("Push Notification response : "+response);
        GlobalScript.deviceToken = response;
        PlayerPrefs.SetString("PushNotificationToken", GlobalScript.deviceToken);
        PlayerPrefs.Save();
    }
}
