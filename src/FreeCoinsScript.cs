/*
 * Runs a free-coins screen: on start it asks the game server for the reward amount of each offer,
 * and fills the "+N" labels when the "gfc" reply arrives in OnExtensionResponse. Some offers only
 * open another view. Facebook and Twitter sharing rewards come back through an "sos" server reply.
 * Liking or following a page stores a token and a pageType, then opens the page in the browser;
 * when the app resumes, OnApplicationPause sends that token to the server. Server replies are
 * routed by command name, and successful ones show a reward popup. FixedUpdate pumps the server
 * event queue and reports a dropped connection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Requests;
using System.Linq;
using Facebook.Unity;
using Facebook.MiniJSON;
using TwitterKit.Unity;

using System.IO;



public class FreeCoinsScript : MonoBehaviour
{
    /// <summary>
    /// Static labels are filled by setTextsLocalizations; the *CoinsCountText labels are filled
    /// from the gfc reply.
    /// </summary>
    public Text infoMessageText, addQuestionText, shareText, likeText, inviteText, mergeAccountsText, watchVideoText, viewTitleText, addQuestionCoinsCountText, shareCoinsCountText, likeCoinsCountText, inviteCoinsCountText, mergeCoinsCountText, watchCoinsCountText, promotionCodeText;
    public Image loadingView, containerView, viewPanel;
    public Image videoLoadingBar;

    bool internetIsValid = true;
    private SmartFoxConnection sfsFox;
    /// <summary>
    /// Set once the lost connection has been reported, so FixedUpdate disconnects and shows the
    /// toast only once for this screen instance.
    /// </summary>
    private bool disconnected = false;

    public Image giftRewardLayoutPanel;
    public Image giftRewardImage;
    public Text giftRewardTitleText;
    public Text giftRewardValueText;

    /// <summary>
    /// Reward amounts cached from the gfc reply, so later success replies (LFP, FTA, sos) can show
    /// the right amount without another request; they stay zero until that reply arrives.
    /// </summary>
    private int addQuestionsCoins, mergeAccountsCoins, shareCoins, likeCoins, inviteCoins, videoCoins, coinsCount;

    string twitterAccessToken = string.Empty;
    string twitterSecretToken = string.Empty;
    string appLink = "http://applink.example/hexa";

    /// <summary>
    /// Static flag polled by Update: when true, Update resets it and hides the video loading bar.
    /// </summary>
    public static bool loadingFinished;

    /// <summary>
    /// Makes Escape (the Android back button) call goToLobby only once; this class never resets it.
    /// </summary>
    bool androidBackButtonClicked = false;

    bool isShareToTwitter = false;

    public string ApiQuery = string.Empty;

    bool shareToTwitterLink = false;
    /// <summary>
    /// Holds the latest Facebook status text; Callback sets it to null before checking the Graph
    /// result.
    /// </summary>
    public static string lastResponse = string.Empty;

    /// <summary>
    /// A non-empty value tells OnApplicationPause that the Facebook like flow reached the browser;
    /// a successful LFP reply clears it.
    /// </summary>
    string facebookToken = string.Empty;

    /// <summary>
    /// Selects what happens on resume: 1 sends LFP, 4 sends FTA, and both are reset to 0 once sent;
    /// 3 is set by the Twitter share and plugin paths but OnApplicationPause does not act on it.
    /// </summary>
    int pageType;

    /// <summary>
    /// Panel returned by showPopupPanel; it is closed with a reverse animation on a hearts promo
    /// reward or when the connection is lost.
    /// </summary>
    Image promoCodePanel;

    /// <summary>
    /// The video and share rewards both arrive as an sos reply, so this flag tells the sos handler
    /// which amount to show.
    /// </summary>
    bool watchVideo;
    /// <summary>
    /// The connection is taken and Caller is set before gfc is sent, so the reply is handled by
    /// this instance; labels are localized first so text is ready before the container is shown.
    /// </summary>
    void Start()
    {
        sfsFox = GlobalScript.sfs;
        sfsFox.Caller = this;
        GlobalScript.sendAnalyticsLog(AnalyticsData.FREE_VISIT_VIEW, "free coins", "Visit View", "Free Coins");
        setTextsLocalizations();
        sfsFox.Send(new ExtensionRequest("gfc", new SFSObject()));
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!androidBackButtonClicked)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                androidBackButtonClicked = true;


                goToLobby();

            }


        }
        // Cleared right away so the bar is hidden once per signal.
        if (loadingFinished)
        {
            loadingFinished = false;
            videoLoadingBar.gameObject.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        // Queued server events are dispatched only when ProcessEvents runs, so server replies
        // reach this class during FixedUpdate.
        if (sfsFox != null && sfsFox.IsConnected())
        {
            sfsFox.sfs.ProcessEvents();
        }
        else
        {
            // Covers both a null and a closed connection; the null check guards Disconnect because
            // OnConnectionLost sets sfsFox to null.
            if (!disconnected && !GlobalScript.guestPopupAppeared)
            {
               print("GlobalScript.isGuestLogin In Lobby " + GlobalScript.guestPopupAppeared);
                if (sfsFox != null)
                {

                    sfsFox.sfs.Disconnect();
                }
                GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
                disconnected = true;
            }
        }
    }

    void setTextsLocalizations()
    {
        infoMessageText.text = GlobalScript.currentLanguagesValues["Key.FreeCoinsMessage"];
        addQuestionText.text = GlobalScript.currentLanguagesValues["Key.FreeCoinsAddQuestion"];
        shareText.text = GlobalScript.currentLanguagesValues["Key.FreeCoinsShare"];
        likeText.text = GlobalScript.currentLanguagesValues["Key.FreeCoinsLike"];
        inviteText.text = GlobalScript.currentLanguagesValues["Key.FreeCoinsInvite"];
        mergeAccountsText.text = GlobalScript.currentLanguagesValues["Key.FreeCoinsMergeAccounts"];
        watchVideoText.text = GlobalScript.currentLanguagesValues["Key.FreeCoinsWatchVideo"];
        viewTitleText.text = GlobalScript.currentLanguagesValues["Key.FreeCoins"];
        promotionCodeText.text = GlobalScript.currentLanguagesValues["Key.PromoCode"];
    }

    public void goToProfileView()
    {
        GlobalScript.sendAnalyticsLog(AnalyticsData.FREE_MERGE_ACCOUNTS,
            "free coins", "merge accounts", "Free Coins");
        GlobalScript.sceneManager.drawView("ProfileView", true);
   }

    public void goToInviteView()
    {
        GlobalScript.sendAnalyticsLog(AnalyticsData.FREE_INVITE_FRIENDS,
            "free coins",  "Invite friends",  "Free Coins");
        GlobalScript.sceneManager.drawView(GlobalScript.SceneNames.inviteFriendsView.ToString(), true);
    }

    public void openAddQuestionView()
    {
        GlobalScript.sendAnalyticsLog(AnalyticsData.FREE_ADD_QUESTION,
            "free coins", 
            "Add Question",
            "Free Coins");
        // The panel prefab is loaded from Resources and given a back-reference to this screen;
        // SetParent with false keeps the prefab's local layout inside viewPanel.
        Image questionFormPanel = Instantiate(Resources.Load<Image>("QuestionForm - Panel"));
        questionFormPanel.GetComponent<QuestionFormScript>().freeCoinsScipt = this;
        questionFormPanel.transform.SetParent(viewPanel.transform, false);
    }

    public void goToLobby()
    {
        GlobalScript.sceneManager.closeView(GlobalScript.SceneNames.LobbyView.ToString());
    }

    public void likeSocialPage(string networkName)
    {



        // Any name other than exactly "facebook" goes to Twitter. pageType 1 is set before login
        // so that the resume after the browser visit sends LFP.
        if (networkName.Equals("facebook"))
        {
            pageType = 1;
            CallFBInit();

        }
        else
        {
            Twitter.Init();
            // On success openTwitterPage stores the tokens and opens the page; on failure the SDK
            // message is shown as a toast.
            Twitter.LogIn(openTwitterPage, (ApiError error) => {
                Debug.Log("code=" + error.code + " msg=" + error.message);
                LoginFailure(error);
            });
        }
    }

    /// <summary>
    /// Tokens are stored before the URL is opened; the browser pauses the app, and on resume
    /// pageType 4 with a non-empty secret sends FTA with both tokens.
    /// </summary>
    void openTwitterPage(TwitterSession session)
    {

        Debug.Log("LOgin Success");
        twitterAccessToken = session.authToken.token;
        twitterSecretToken = session.authToken.secret;
        pageType = 4;
        Application.OpenURL("https://twitter.com/HexaTriviaGame");
    }

    /// <summary>
    /// Stores the same tokens and pageType as openTwitterPage but opens no page, so the FTA request
    /// goes out at the next resume.
    /// </summary>
    public void LoginComplete(TwitterSession session)
    {
        Debug.Log("LOgin Success");
        twitterAccessToken = session.authToken.token;
        twitterSecretToken = session.authToken.secret;
        pageType = 4;
    }

    public void shareToSocial(string networkName)
    {
        if (networkName.Equals("facebook"))
        {
            shareToFacebook();
        }
        else
        {
            shareToTwitter();
        }
    }

    /// <summary>
    /// If the SDK is not initialized, the chain is Init, then ShareOnLoginComplete (login), then
    /// ShareLoginCallback, then sendFeed; otherwise the feed is posted at once.
    /// </summary>
    void shareToFacebook()
    {
        if (FB.IsInitialized)
        {
            print("FB is Initialized");
            sendFeed();
        }
        else
        {
            print("FB is NOT Initialized");
            FB.Init(ShareOnLoginComplete, OnHideUnity);
        }
    }
    void shareToTwitter()
    {

        GlobalScript.sendAnalyticsLog(AnalyticsData.FREE_TWITTER_SHARE_GAME,
            "free coins", "Share twitter", "Free Coins");
        // pageType 3 is not handled on resume; the reward for this path comes from the sos reply
        // sent after the tweet succeeds.
        isShareToTwitter = true;
        pageType = 3;
        Twitter.Init();
        Twitter.LogIn(ShareLoginComplete, (ApiError error) =>
        {
            Debug.Log("code=" + error.code + " msg=" + error.message);
            LoginFailure(error);
        });
    }

    public void ShareLoginComplete(TwitterSession session)
    {
        // shareImageLink is unused and the Uri values below are only logged; the tweet image is chosen by
        // the platform check on the Compose call.
        string shareImageLink = "http://scores.example/image_scores/level.php?l=" + GlobalScript.playerLastLevel + "&lang=" +GlobalScript.currentLanguageCode;

        // The language code picks the image file, and any unlisted code falls back to English.
        string imgPath = "";
        if (GlobalScript.currentLanguageCode.Equals("en"))
        {
            imgPath = "hexa-english.png";
        }
        else if (GlobalScript.currentLanguageCode.Equals("ar"))
        {
            imgPath = "hexa-arabic.png";
        }
        else if (GlobalScript.currentLanguageCode.Equals("es"))
        {
            imgPath = "hexa-spanish.png";
        }
        else if (GlobalScript.currentLanguageCode.Equals("fr"))
        {
            imgPath = "hexa-french.png";
        }
        else
        {
            imgPath = "hexa-english.png";
        }
        string fullImagePath = Path.Combine(Application.dataPath, imgPath);


        var uri = new System.Uri(fullImagePath);

        var myUriBuilder = new System.UriBuilder(uri);

        var uri1 = myUriBuilder.Uri;




        print(" URL "+ uri1.AbsolutePath);
        print(" URL " + uri1.AbsoluteUri);
        print(" URL " + uri1.IsFile);
        print(" URL " + uri1.IsAbsoluteUri);
        print(" URL " + uri1.LocalPath);

        string path = "jar:file://" + Application.dataPath + "!/assets/";
        print("Path " + path);

        WWW www = new WWW(path );
        print(" URL " + www.url);
        // On Android the image argument is the URL built from that packaged-asset path; elsewhere
        // it is imgPath under StreamingAssets. A posted tweet sends sos with empty params, and the
        // server's sos reply then shows shareCoins unless watchVideo is set.
        TwitterKit.Unity.Twitter.Compose(session, Application.platform == RuntimePlatform.Android ? www.url : Path.Combine(Application.streamingAssetsPath, imgPath), GlobalScript.currentLanguagesValues["Key.SharingHexa"], new string[] { appLink }, (string tweetId) =>
        {

            sfsFox.Send(new ExtensionRequest("sos", new SFSObject()));
        }, (ApiError error) => {
            Debug.Log("Tweet Failed " + error.message);
            GlobalScript.showPopupToast(error.message);
        }, () =>
        {
            Debug.Log("Compose cancelled");
        }

        );
    }

    public void LoginFailure(TwitterKit.Unity.ApiError error)
    {
        Debug.Log("code=" + error.code + " msg=" + error.message);
        GlobalScript.showPopupToast(error.message);
    }

    /// <summary>
    /// The share image URL is chosen by language code, with English as the fallback; shareCallback
    /// handles the result.
    /// </summary>
    void sendFeed()
    {
        string imgLink = string.Empty;

        if (GlobalScript.currentLanguageCode.Equals("en"))
        {
            imgLink = "http://scores.example/image_scores/img/share_en.png";
        }
        else if (GlobalScript.currentLanguageCode.Equals("ar"))
        {
            imgLink = "http://scores.example/image_scores/img/share_ar.png";
        }
        else if (GlobalScript.currentLanguageCode.Equals("es"))
        {
            imgLink = "http://scores.example/image_scores/img/share_sp.png";
        }
        else if (GlobalScript.currentLanguageCode.Equals("fr"))
        {
            imgLink = "http://scores.example/image_scores/img/share_fr.png";
        }
        else
        {
            imgLink = "http://scores.example/image_scores/img/share_en.png";
        }

        FB.ShareLink(new System.Uri(appLink), GlobalScript.currentLanguagesValues["Key.ShareTitle"], GlobalScript.currentLanguagesValues["Key.SharingHexa"], new System.Uri(imgLink), shareCallback);
    }

    void OnLoginComplete()
    {
        List<string> readPermissions = new List<string>() { "user_friends,email,public_profile" };
        FB.LogInWithReadPermissions(readPermissions, LoginCallback);
    }

    /// <summary>
    /// Passed as the Init callback by shareToFacebook, so login completes in ShareLoginCallback,
    /// which posts the feed.
    /// </summary>
    void ShareOnLoginComplete()
    {
        List<string> readPermissions = new List<string>() { "user_friends,email,public_profile" };
        FB.LogInWithReadPermissions(readPermissions, ShareLoginCallback);
    }


    /// <summary>
    /// Only a result that has a PostId sends sos and leads to a reward. A cancel or error hides the
    /// loading view, and a success without a PostId is only logged.
    /// </summary>
    void shareCallback(IShareResult result) {
        print ("share callback : " + result);
	    if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
            loadingView.gameObject.SetActive(false);
		    Debug.Log ("ShareLink Error: "+result.Error);
	    } else if (!string.IsNullOrEmpty(result.PostId)) {
            GlobalScript.sendAnalyticsLog(AnalyticsData.FREE_FACEBOOK_SHARE_GAME,
                "free coins", "Share facebook", "Free Coins");
            sfsFox.Send(new ExtensionRequest("sos", new SFSObject()));
            // Print post identifier of the shared content
            Debug.Log("SHARE " + result.PostId);
	    } else {
		    // Share succeeded without postID
		    Debug.Log("ShareLink success!");
	    }
    }

    void APICallback(IShareResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            
            Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!string.IsNullOrEmpty(result.PostId))
        {
            Debug.Log( result.PostId);
        }
        else
        {
            // Share succeeded without postID
            Debug.Log("ShareLink success!");
        }
    }

    void OnShareLinkComplete(IShareResult result) {
        print ("SHAER RESULT " + result.RawResult);
    }

    /// <summary>
    /// When already logged in, Init is skipped and login is requested directly, so LoginCallback
    /// still runs the Graph call; otherwise Init leads to OnInitComplete, which logs in.
    /// </summary>
    void CallFBInit()
    {
        if (!FB.IsLoggedIn)
        {
            print("FACEBOOK NOT logged in");
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            print("FACEBOOK is logged in ");
            FB.ActivateApp();
            List<string> readPermissions = new List<string>() { "public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(readPermissions, LoginCallback);
        }
    }
    /// <summary>
    /// The init state is only logged; the app is activated and login is requested in either case.
    /// </summary>
    void OnInitComplete()
    {
        lastResponse = "FaceBook Did Init";
        if (FB.IsInitialized)
        {
            print("IsInitialized = true ");
        }
        else
        {
            print("IsInitialized = false ");
        }
        FB.ActivateApp();
        List<string> readPermissions = new List<string> { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(readPermissions, LoginCallback);
    }
    /// <summary>
    /// A timeScale of 0 freezes time-based updates while the SDK covers the game, and 1 restores
    /// normal speed.
    /// </summary>
    void OnHideUnity(bool isGameShown)
    {
        lastResponse = "Is game showing? " + isGameShown;
        Debug.Log("OnHideUnity");
        if (!isGameShown)
        {
            // pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // start the game back up - we're getting focus again
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// A successful login leads to a Graph "me" request; a failed one hides the loading view and
    /// stops the like flow.
    /// </summary>
    void LoginCallback(ILoginResult result)
    {
        print(result.RawResult);
        if (FB.IsLoggedIn)
        {
            print("facebook is ready .. call get method");

            FB.API("me", Facebook.Unity.HttpMethod.GET, Callback);
        }
        else
        {
            print("facebook is not logged in .. ");
            loadingView.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// When login fails or returns an error, nothing is shown and the share simply ends.
    /// </summary>
    void ShareLoginCallback(ILoginResult result)
    {

        print(" facebook result is --> " + result.RawResult);
        if (result.Error == null && FB.IsLoggedIn)
        {
            sendFeed();
        }
    }
    /// <summary>
    /// The Graph payload itself is not read; success only means the current access token is usable.
    /// The token goes into the field, which signals OnApplicationPause, and into PlayerPrefs, which
    /// is the value sent with LFP. The loading view stays on while the page is open.
    /// </summary>
    void Callback(IGraphResult result)
    {
        lastResponse = null;
        loadingView.gameObject.SetActive(true);


        if (!string.IsNullOrEmpty(result.Error))
        {
            lastResponse = "Error Response:\n" + result.Error;
            loadingView.gameObject.SetActive(false);
        }
        else
        {

            var accessToken = AccessToken.CurrentAccessToken.TokenString;
            facebookToken = accessToken;
            print("THE ACCESS_TOKEEEN received");
            loadingView.gameObject.SetActive(true);
            PlayerPrefs.SetString("FBAccessToken", accessToken);
            PlayerPrefs.Save();
            Application.OpenURL("https://www.facebook.com/HexaTriviaGame/");
        }

    }

    /// <summary>
    /// Unity calls this with false when the app regains focus. For example, after a Facebook like,
    /// pageType is 1 and facebookToken is set, so coming back from the browser resets pageType to 0
    /// and sends LFP once. Because of that reset, a later resume does not send it again.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            if (pageType == 1)
            {
                if (!facebookToken.Equals(string.Empty))
                {
                    pageType = 0;
                    loadingView.gameObject.SetActive(false);
                    SFSObject parms = new SFSObject();
                    parms.PutUtfString("ft", PlayerPrefs.GetString("FBAccessToken"));
                    sfsFox.Send(new ExtensionRequest("LFP", parms));
                }
            }
            else if (pageType == 4)
            {
                if (!twitterSecretToken.Equals(string.Empty))
                {
                    pageType = 0;
                    // The loading view stays on until the FTA reply hides it.
                    loadingView.gameObject.SetActive(true);
                    SFSObject parms = new SFSObject();
                    parms.PutUtfString("tt", twitterAccessToken);
                    parms.PutUtfString("ts", twitterSecretToken);
                    sfsFox.Send(new ExtensionRequest("FTA", parms));
                }
            }
        }
    }


    /// <summary>
    /// The promo popup plays its reverse animation and is destroyed after 0.15 s so the animation
    /// can finish. The one-second wait keeps the toast visible before the room is left and the
    /// scene changes: guests go to the login scene, others to the silent scene with isOldConnection
    /// set.
    /// </summary>
    IEnumerator goConnectionIsLost()
    {
       
        if (promoCodePanel != null  && promoCodePanel.gameObject.activeSelf)
        {
            promoCodePanel.GetComponent<Animator>().Play("ReverseLikePopupShowing");
            Destroy(promoCodePanel.gameObject, 0.15f);
        }



        yield return new WaitForSeconds(1f);
        if (sfsFox != null)
        {
            sfsFox.Send(new LeaveRoomRequest(GlobalScript.room));
        }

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

    /// <summary>
    /// Shows the reward popup only; this class changes no balance here.
    /// </summary>
    public void updateCoins(int points)
    {
        StartCoroutine(showGiftRewardPopup(points));
    }

    /// <summary>
    /// The popup appears after a 0.1 s delay, using the "coins" sprite from Resources.
    /// </summary>
    IEnumerator showGiftRewardPopup(int coinsCount)
    {
        yield return new WaitForSeconds(0.1f);
        GlobalScript.showRewardPanel(GlobalScript.sceneManager.toastsPanel,
            Instantiate(Resources.Load<Sprite>("coins")), coinsCount);
        yield return new WaitForSeconds(3.5f);
    }

    /// <summary>
    /// An empty reply, or one containing "error" in any letter case, hides the loading view.
    /// Otherwise the JSON's authToken and authTokenSecret become the stored tokens and the page is
    /// opened with pageType 3.
    /// </summary>
    public void receiveTwitterAccessToken(string userData)
    {
        print("twtter user data received");

        if (userData.Equals(string.Empty) || userData.ToLower().Contains("error"))
        {
            loadingView.gameObject.SetActive(false);
        }
        else
        {
            var deserializedDict = Json.Deserialize(userData) as Dictionary<string, object>;
            string user_id = (string)deserializedDict["userId"];
            string authToken = (string)deserializedDict["authToken"];
            string authTokenSecret = (string)deserializedDict["authTokenSecret"];

            twitterAccessToken = authToken;
            twitterSecretToken = authTokenSecret;
            pageType = 3;
            Application.OpenURL("https://twitter.com/HexaTriviaGame");
        }
    }

    /// <summary>
    /// The reply is split on commas: field 0 is ignored, field 1 is the token, field 2 the secret
    /// and field 3 the user id. For example, "x,tok,sec,42" stores "tok" and "sec". An empty reply,
    /// or one containing "error", hides the loading view.
    /// </summary>
    public void pluginCallBack(string response)
    {
        print("TWITTER RESPOSNE received");

        if (response.Equals(string.Empty) || response.ToLower().Contains("error"))
        {
            loadingView.gameObject.SetActive(false);
        }
        else
        {
            loadingView.gameObject.SetActive(true);
            string[] responseFields = response.Split(',');
            string authToken = responseFields[1];
            string authTokenSecret = responseFields[2];
            string userID = responseFields[3];

            
            SFSObject parms = new SFSObject();
            twitterAccessToken = authToken;
            twitterSecretToken = authTokenSecret;
            Application.OpenURL("https://twitter.com/HexaTriviaGame");
            pageType = 3;
        }
    }

    /// <summary>
    /// Replies are routed by "cmd": gfc, sos and pcr are matched in any letter case, while LFP and
    /// FTA must match exactly.
    /// </summary>
    public void OnExtensionResponse(BaseEvent e)
    {
        print("e " + e);
        if (e.Params["cmd"].ToString().ToLower().Equals("gfc"))
        {
            loadingView.gameObject.SetActive(false);
            containerView.gameObject.SetActive(true);
            SFSObject gfsObj = (SFSObject)e.Params["params"];
            print(" gfc Obj is : " + gfsObj.GetDump());
            // Each label shows the server amount with a plus sign; for example, add_question = 50
            // gives "+50", and the same value is cached for later rewards.
            addQuestionCoinsCountText.text = "+" + gfsObj.GetInt("add_question");
            mergeCoinsCountText.text = "+" + gfsObj.GetInt("merge_account");
            shareCoinsCountText.text = "+" + gfsObj.GetInt("share");
            likeCoinsCountText.text = "+" + gfsObj.GetInt("like");
            inviteCoinsCountText.text = "+" + gfsObj.GetInt("invite");
            watchCoinsCountText.text = "+" + gfsObj.GetInt("video");

            addQuestionsCoins = gfsObj.GetInt("add_question");
            mergeAccountsCoins = gfsObj.GetInt("merge_account");
            shareCoins = gfsObj.GetInt("share");
            likeCoins = gfsObj.GetInt("like");
            inviteCoins = gfsObj.GetInt("invite");
            videoCoins = gfsObj.GetInt("video");
        }
        else if (e.Params["cmd"].Equals("LFP"))
        {
            SFSObject outPut = (SFSObject)e.Params["params"];
            print("LFP is " + outPut.GetDump());
            bool response = outPut.GetBool("rsp");
            string message = outPut.GetUtfString("msg");
            print("Facebook like message :  " + message);
            loadingView.gameObject.SetActive(false);
            // On success the token is cleared so the next resume sends nothing; the server message
            // is shown either way.
            if (response)
            {
                GlobalScript.sendAnalyticsLog(AnalyticsData.FREE_LIKE_FACEBOOK,
                    "free coins",  "Like facebook", "Free Coins");
                facebookToken = string.Empty;
                updateCoins(likeCoins);

            }
            Image toastImg = GlobalScript.showPopupToast(message);
            GlobalScript.removeWarningPopup(toastImg);
        }
        else if (e.Params["cmd"].Equals("FTA"))
        {
            SFSObject outPut = (SFSObject)e.Params["params"];
            print("FTA is " + outPut.GetDump());
            bool response = outPut.GetBool("rsp");
            string message = outPut.GetUtfString("msg");
            print("Twitter like message :  " + message);
            loadingView.gameObject.SetActive(false);
            if (response)
            {
                // The points string is refreshed from the user variable "pt" and saved to
                // PlayerPrefs; the tokens are cleared, and the popup shows the likeCoins amount.
                GlobalScript.playerPoints = sfsFox.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
                GlobalScript.sendAnalyticsLog(AnalyticsData.FREE_FOLLOW_TWITTER,
                    "free coins",  "Follow Twitter", "Free Coins");
                PlayerPrefs.SetString("playerPoints", GlobalScript.playerPoints);
                PlayerPrefs.Save();
                Image toastImg = GlobalScript.showPopupToast(message);
                GlobalScript.removeWarningPopup(toastImg);
                twitterAccessToken = string.Empty;
                twitterSecretToken = string.Empty;
                updateCoins(likeCoins);

            }
            else
            {
                Image toastImg = GlobalScript.showPopupToast(message);
                GlobalScript.removeWarningPopup(toastImg);
            }
        }
        else if (e.Params["cmd"].ToString().ToLower().Equals("sos"))
        {
            SFSObject sosObj = (SFSObject)e.Params["params"];
            print("SOS is " + sosObj.GetDump());
            loadingView.gameObject.SetActive(false);
            string message = sosObj.GetUtfString("msg");
            // watchVideo is set by showVideoSDK and cleared here, so the next sos reply counts as
            // a share unless another video is started.
            if (watchVideo)
            {
                watchVideo = false;
                updateCoins(videoCoins);
                videoLoadingBar.gameObject.SetActive(false);
            }else
            {
                updateCoins(shareCoins);
            }            
        }
        else if (e.Params["cmd"].ToString().ToLower().Equals("pcr"))
        {
            SFSObject response = (SFSObject)e.Params["params"];
            print("PCR is " + response.GetDump());
            // The server message is always shown. On success, "cs" coins and "hts" hearts are each
            // shown only when nonzero; for example, cs = 0 and hts = 2 shows just the hearts panel
            // and closes the promo popup.
            GlobalScript.showPopupToast(response.GetUtfString("msg"));
            if (response.GetBool("rsp"))
            {
                int coins = response.GetInt("cs");
                int hearts = response.GetInt("hts");
                if (coins != 0)
                {
                    updateCoins(coins);
                }
                if (hearts != 0)
                {
                    GlobalScript.showRewardPanel(GlobalScript.sceneManager.toastsPanel,
                    Instantiate(Resources.Load<Sprite>("hearts")), hearts);
                    promoCodePanel.GetComponent<Animator>().Play("ReverseLikePopupShowing");
                    Destroy(promoCodePanel.gameObject,0.15f);
                }
            }
        }
    }

    /// <summary>
    /// Keeps the cached points string in step with the server's "pt" user variable.
    /// </summary>
    void OnUSER_VARIABLES_UPDATE(BaseEvent evt)
    {
        GlobalScript.playerPoints = sfsFox.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
    }

    public void showPromotionCode()
    {
        GlobalScript.sendAnalyticsLog(AnalyticsData.PROMOTION_CODE_ENTERED, "Promotion Code", "Clicked", "Free Awards");
        promoCodePanel = GlobalScript.showPopupPanel();
    }

    public void showVideoSDK()
    {
        // Set before the video starts, so the sos reply that follows is shown as the video reward.
        watchVideo = true;
        GlobalScript.showVideo(false, null);
    }

    void OnUserEnterRoom(BaseEvent evt)
    {
        MonoBehaviour.print("OnUserEnterRoom event : " + evt.Params);
        User user = (User)evt.Params["user"];
        // Distinct keeps the first of any equal entries, so a repeated enter event leaves a single
        // entry for that user.
        GlobalScript.userList.Add(user);
        GlobalScript.userList = GlobalScript.userList.Distinct().ToList();
    }

    void OnUSER_EXIT_ROOM(BaseEvent evt)
    {
        MonoBehaviour.print("OnUSER_EXIT_ROOM event : " + evt.Params);
        User user = (User)evt.Params["user"];
        // List.Remove drops only the first match and does nothing if the user is absent.
        GlobalScript.userList.Remove(user);
    }

    private void OnConnectionLost(BaseEvent e)
    {
        MonoBehaviour.print("connection lost free coins " +
            (string)e.Params["reason"]);
        // The shared connection and this screen's reference are both cleared before the toast and
        // the coroutine that leaves the view.
        GlobalScript.sfs.Caller = null;
        GlobalScript.sfs = null;
        sfsFox = null;
        Image toastImg = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
        GlobalScript.removeWarningPopup(toastImg);
        StartCoroutine(goConnectionIsLost());
    }
}
