/*
 * Each sign-in button shows the loading image and obtains credentials from its network. connect
 * then saves the network, token, id and secret in PlayerPrefs and hands them to a new
 * SmartFoxConnection, registering this script as its Caller. FixedUpdate pumps that connection's
 * events only while it is set and no failure is flagged. Each failure path (the static flag, a
 * login error or a lost connection) shows a message and clears both the local and the global
 * connection reference. On RDY the connection is dropped before the view fades to the silent login
 * scene.
 */
using System.Collections.Generic;
using Facebook.Unity;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First sign-in with Facebook, Twitter, Google or as a guest. The network's token opens a
/// SmartFox connection and is saved under the keys SilentLogin reads. Once the server's RDY
/// arrives its profile is saved and the silent login takes over: it signs in again with the
/// id and its RDY / GS flow leads to the lobby.
/// </summary>
public class LoginSceneScript : MonoBehaviour
{
    /// <summary>
    /// Static so that SmartFoxConnection can raise it; Update shows the error message and drops
    /// the connection reference.
    /// </summary>
    public static bool connectionFailed = false;
    SmartFoxConnection sfs;
    public Image LoadingObj;
    public Text errorText;
    public Button facebookButton, twitterButton, googleButton, guestButton;

    void Start()
    {
        // The flag is static, so it can still be raised from an earlier attempt; it is lowered
        // here so Update shows no stale error.
        connectionFailed = false;
        LoadingObj.gameObject.SetActive(false);
        errorText.gameObject.SetActive(false);
        facebookButton.onClick.AddListener(loginWithFacebook);
        twitterButton.onClick.AddListener(loginWithTwitter);
        googleButton.onClick.AddListener(loginWithGoogle);
        guestButton.onClick.AddListener(loginAsGuest);
        GlobalScript.sendAnalyticsLog("Visit: Login", string.Empty, string.Empty, "Login View");
    }

    void FixedUpdate()
    {
        // Events stop being processed as soon as a failure is flagged, in the same frame, before
        // Update has cleared the references.
        if (sfs != null && !connectionFailed)
        {
            sfs.sfs.ProcessEvents();
        }
    }

    void Update()
    {
        // The flag is lowered once handled, so each failure shows its message once.
        if (connectionFailed)
        {
            showError(GlobalScript.errorMessage);
            sfs = null;
            GlobalScript.sfs = null;
            connectionFailed = false;
        }
    }

    public void loginWithFacebook()
    {
        LoadingObj.gameObject.SetActive(true);
        // Init runs on every Facebook attempt, and the login request is made from its completion
        // callback because login needs the SDK initialised.
        FB.Init(() =>
        {
            FB.ActivateApp();
            FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, FacebookLoginCallback);
        });
    }

    void FacebookLoginCallback(ILoginResult result)
    {
        // A failed or declined Facebook login only hides the loading image; no error text is
        // shown.
        if (result.Error != null || !FB.IsLoggedIn)
        {
            LoadingObj.gameObject.SetActive(false);
            return;
        }
        // The Facebook token is saved under its own key as well as under "accessToken", which
        // connect writes.
        PlayerPrefs.SetString("FBAccessToken", AccessToken.CurrentAccessToken.TokenString);
        connect("facebook", AccessToken.CurrentAccessToken.TokenString, AccessToken.CurrentAccessToken.UserId, string.Empty);
    }

    public void loginWithTwitter()
    {
        LoadingObj.gameObject.SetActive(true);
        Twitter.Init();
        // Twitter is the only network that passes a secret; its numeric session id becomes the
        // social id string.
        Twitter.LogIn(session => connect("twitter", session.authToken.token, session.id.ToString(), session.authToken.secret),
            error => LoadingObj.gameObject.SetActive(false));
    }

    public void loginWithGoogle()
    {
        LoadingObj.gameObject.SetActive(true);
        BridgeClass.GooglePlusLogin(gameObject.name);
    }

    public void receiveGooglePlusAccessToken(string token)
    {
        // Google gives only a token, so the social id and secret are saved empty.
        connect("gplus", token, string.Empty, string.Empty);
    }

    public void loginAsGuest()
    {
        LoadingObj.gameObject.SetActive(true);
        // A guest sends no credentials; connect sets isGuestLogin from the network name "guest".
        connect("guest", string.Empty, string.Empty, string.Empty);
    }

    void connect(string socialNetwork, string accessToken, string socialId, string secretKey)
    {
        errorText.gameObject.SetActive(false);
        GlobalScript.isGuestLogin = socialNetwork.Equals("guest");
        // This is a first sign-in, not the silent one.
        GlobalScript.isSilentLogin = false;
        // SilentLogin reads these keys, "socailId" spelled as it spells it.
        PlayerPrefs.SetString("socialNetwork", socialNetwork);
        PlayerPrefs.SetString("accessToken", accessToken);
        PlayerPrefs.SetString("socailId", socialId);
        PlayerPrefs.SetString("secretKey", secretKey);
        // The keys are written to disk before connecting, so they are there when the silent login
        // reads them.
        PlayerPrefs.Save();
        connectionFailed = false;
        sfs = new SmartFoxConnection();
        sfs.socialNetwork = socialNetwork;
        sfs.accessToken = accessToken;
        sfs.socialId = socialId;
        sfs.secretKey = secretKey;
        sfs.isOldConnection = GlobalScript.isOldConnection;
        GlobalScript.sfs = sfs;
        sfs.Caller = this;
    }

    void showError(string message)
    {
        LoadingObj.gameObject.SetActive(false);
        errorText.text = message;
        errorText.gameObject.SetActive(true);
    }

    public void OnConnection(BaseEvent evt)
    {
        Debug.Log("SmartFox Connected");
    }

    public void OnLogin(BaseEvent evt)
    {
        Debug.Log("LoginSuccess");
    }

    public void OnLOGIN_ERROR(BaseEvent e)
    {
        showError(GlobalScript.currentLanguagesValues["Key.ConnectionUnkown"]);
        // A login error arrives on a live connection, so it is closed here; a lost connection
        // needs no Disconnect.
        sfs.sfs.Disconnect();
        sfs = null;
        GlobalScript.sfs = null;
    }

    public void OnConnectionLost(BaseEvent e)
    {
        showError(GlobalScript.currentLanguagesValues["Key.ConnectionLost"]);
        sfs = null;
        GlobalScript.sfs = null;
    }

    public void OnExtensionResponse(BaseEvent e)
    {
        // Replies other than RDY are ignored in this view.
        if (e.Params["cmd"].Equals("RDY"))
        {
            var rdyObj = (SFSObject)e.Params["params"];
            PlayerPrefs.SetString("userDBID", rdyObj.GetInt("id").ToString());
            PlayerPrefs.SetString("playerName", rdyObj.GetUtfString("ufn"));
            PlayerPrefs.SetString("playerTitle", rdyObj.GetUtfString("ut"));
            PlayerPrefs.SetString("playerScore", rdyObj.GetInt("scr").ToString());
            PlayerPrefs.SetString("playerPoints", rdyObj.GetInt("pt").ToString());
            PlayerPrefs.Save();
            // These two are kept only in memory, unlike the profile fields saved above.
            GlobalScript.firstUse = rdyObj.GetBool("inu");
            GlobalScript.gratzPoints = rdyObj.GetInt("ipts");
            // The connection is dropped on purpose: the silent scene signs in again with the saved
            // id.
            sfs.sfs.Disconnect();
            sfs = null;
            GlobalScript.sfs = null;
            GlobalScript.sceneManager.fadeViewIn(gameObject, GlobalScript.SceneNames.SilentScene.ToString());
        }
    }
}
