using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System;
using System.Collections;
using System.IO;
using Sfs2X;
using UnityEngine.Purchasing;
using System.Net;
using System.Linq;
#if UNITY_ANDROID
using Firebase.Analytics;
#endif
using Sfs2X.Requests;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;

public class GlobalScript : MonoBehaviour {
	public static int heartsCount = 0;
	public static Sprite playerImage = null;
	public static string playerName;

	public static int packId = 0;//pack id purchased

	public static int playerHexaRank = 0;

    public static int playerLangRank = 0;

    public static int playerFriendsRank = 0;

    public static int facebookLikesPoints = 0;
	public static int twitterLikesPoints = 0;
	public static int isNoAdsAvailable = 0;

	/************************************************/
	public static string HostIP = "";
	public static int ServerPort = 0;
	public static int HTTP = 0;
	public static int HTTPS = 0;

	public static string zoneName = "hexa";

	public static string myProfileRank = "";
	public static bool alreadyLoggedIn = false;

	public static string playerTitle = "";

	public static string playerScore = "0";

	public static string playerPoints = "";
	public static int playerFlagId = 1;

	public static string userDBId = "";
	public static string selectedLanguage = "";
	public static string playerEmail = "";
	public static string playerImageString = "";

	public static string sessionId;
	public static string userId;
	public static string onlineRoomName = "";
	public static bool adLoadFailed = false;
	public static bool playerNowPlaying = false;

	public static string username;

	public static int VideoValue;

	public static bool shouldOpenCoinsTab;

	public static bool shouldOpenHeartsTab;

	public static bool gameWasEnded = false;

	public static List<string> profilesIds = new List<string>();


	/*Get opponent parameters*/
	public static string player2Name = "";

	public static string deviceToken = "";
	public static Sprite player2ImageSprite = null;
	public static string player2Image;

	public static string player2Title = "";
	public static int playerColorId = 0;
	public static bool fromTopTen = false;
	public static bool fromChallengeScene = false;
	public static Image challengePanel;

	public static bool isSilentLogin = false;

	public static string profileGender;
	public static SFSArray profileLanguages;

	public static SFSArray socialAccounts;

	public static SFSArray weaponsArr;
	public static bool firstUse;
	public static bool facebookLiked;
	public static bool twitterLiked;
	public static int gratzPoints = 0;

	/********/
	public static int roundNo = 0;

	public static Dictionary<string, string> currentLanguagesValues;

	public static SmartFoxConnection sfs;

	public static bool inappFinishLoad = false;

	public static bool firstTimeInLobby = false;

	public static string packageEnum = "";

	public static string selectedPackageName = "";
	public static double selectedPackagePrice = 0;
	public static string selectedPackageCurrency = "";
	public static bool mapTimeIsOut = false;
	public static string currentLanguageCode = "";

	public static int adsAppearanceCount = 0;

	public static bool isMale = true;

	public static double lon = 0;

	public static double lat = 0;

	public static bool packaegsCompleted = false;

	public static bool isDefaultWaitingScene = true;

	public static bool isWaitingPaused = false;

	public static bool isWaitingForAccept = false;

	public static Button challengeClickedButton;

	public static Image challengerImage;

	public static string bannersAdsEnabled = "";

	public static string errorMessage = "";

	public static string interstitialAdsEnabled = "";

	public static bool isTesting = false;

	public static bool isInMapScene = false;

	public static string SceneType = "";

	public static int lastRedRoundsPoints = 0;

	public static int lastBlueRoundsPoints = 0;

	Canvas canvas;

	public static SFSArray connectedPlayers = null;

	public static bool notifyMail = false;

	public static bool mailWaitingForValidation = false;

	public static string mailValidationMessage = "";

	public static string supportMail = "support@company.example";

	public static Sprite defaultImage;
	public static Sprite defaultMaleImage;
	public static Sprite defaultFemaleImage;

	public static SFSArray productsSFSArray;

	public static Image profilePanel;
	public static Button tutorialView;
	public static Image tutorialImageView;
	public static Image tutorialPanel;
	public static Image tutorialMainPanel;
	public static MonoBehaviour tutorialBlurScript;

	public static SceneManager sceneManager = null;

	public static Image toastPanel;
	public static int challengerID = 0;

	public static bool isGuestLogin = false;

	public static bool isSoloMode = false;

	public static bool isHelpOnePlayer = false;

    public static bool isHelpMultiPlayer = false;

    public static bool isMapGame = false;

	public static bool guestPopupAppeared = false;

	public static SFSObject gameSceneSFSobject=null;

	public static bool soloModeLoaded = false;

	public static GameObject backgroundMusicObject;

	public static GameObject gameSceneMusicObject;

	public static bool fromMapScene = false;

	public static Room room=null;

	public static List<User> userList = new List<User>();

	public static int connectedUsersCount = 0;

	public static bool gameIsReset = false;

    public static int currentPlayingLevel =0;

    public static bool isOldConnection = false;

    public static string currentZoneName;

    public static Image friendRequestImage;

    public static int totalMapLevelsCount;

    public static int playerLastLevel;

    public static Image guestLoginObj;

    public static int fromSceneId = (int)SceneNames.LobbyScene;

    public static int loginVersionNumber = 1;

    public static bool guestPopupOpened = false;

    public static bool isLiveReceived = false;

    public static bool isFromNoCoin = false;

    public static int watchVideoCoins = 0;

    public class QuestionData {
        public int qi { get; set; }
        public string fl { get; set; }
        public string q { get; set; }
        public string a { get; set; }
        public string b { get; set; }
        public string c { get; set; }
        public string d { get; set; }
        public string ca { get; set; }
        public string Maping { get; set; }
        public int lid { get; set; }
        public string scs { get; set; }
        public int sci { get; set; }
        public string scn { get; set; }

        public override string ToString()
        {
            return Maping;
        }
    }

    public class OnlinePlayer {
		public int flagId { get; set; }
		public bool addClicked { get; set; }
        public int isMyFriend { get; set; }
    }

    public enum SceneNames{
        SplashScene,
        LobbyView,
		SingleModeScene,
		SilentScene,
		LoginScene,
		MapScene,
		MultiGameScene,
		ChallengeView,
		inviteFriendsView,
		NewStoreScene,
		LobbyScene = 1, MultiGameModeScene = 2, MapGameModeScene = 4
	}
	public enum Scenes
	{
		SplashScene,LoginScene, GameScene,SilentLogin ,SceneManager,SingleModeScene,GameLevelsScene
	}

	// Use this for initialization
	void Start () {
		sfs.Caller = this;
	}

    public static string formatString(string str)
    {
        if (!str.Equals("0"))
        {
            return string.Format("{0:#,###}", (float.Parse(str)));
        }
        else return "0";
    }
	IEnumerator CheckConnection () {
		float startTime = Time.timeSinceLevelLoad;
		Ping ping = new Ping ("8.8.8.8");
		while (true) {
			// Check if the ping has completed.
			Debug.Log("Checking network...");
			if (ping.isDone)
			{
				Debug.Log("Network available.");
				yield break;
			}
			// If the elapsed time since the start of the level is greater than some custom defined value e.g. 10 seconds then there is a problem.
			if ((Time.timeSinceLevelLoad - startTime) > 10.0f)
			{
				Debug.Log("No network.");
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	public static bool checkForInternetConnection(Image Panel)
	{
		if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			return true;
		}
		return false;
	}

	public static string isInternetConnected(string resource)
	{
		string response = "";
		HttpWebRequest webRequest;

		// Create a new request to the specified URL.
		webRequest = (System.Net.HttpWebRequest)WebRequest.Create(resource);

		try {  
			using (HttpWebResponse mResponse = (HttpWebResponse)webRequest.GetResponse())
			{
				bool goodResponse = (int) mResponse.StatusCode < 299 && (int) mResponse.StatusCode >= 200;

				if (goodResponse) {
			        using (StreamReader streamReader = new StreamReader(mResponse.GetResponseStream()))  
					{  
						char[] buff = new char[80];
						int count = streamReader.Read(buff, 0, buff.Length);
						foreach (var letter in buff.Take(count))
						{
							response = response + letter;
						}
					} 
				}
			}
		} 
		catch  
		{
			return string.Empty;
		}
		
		return response;
	}

	public static Button[] DrawChallengeViewPanel(Image canvas,string name,string avatar,Sprite defaultImage,int sid,int flagId,string message) {
		challengePanel = Instantiate (Resources.Load ("ChallengePanel", typeof(Image))) as Image;
		challengePanel.GetComponent<Animator> ().Play ("LikePopupShowing");
		challengePanel.transform.SetParent (canvas.transform, false);
		(challengePanel.transform.GetChild (0).GetChild (3)).GetComponent <Text> ().text = name;
		setLocalizedText ((challengePanel.transform.GetChild (0).GetChild (2)).GetComponent <Text> (), message, currentLanguagesValues);

		Image avatarImage = (challengePanel.transform.GetChild (0).GetChild (0).GetChild(0).GetChild(0)).GetComponent <Image> ();
        challengerImage = avatarImage;
        //set country
        Sprite countryFlagSprite = Instantiate(Resources.Load<Sprite>(flagId.ToString()));
        (challengePanel.transform.GetChild(0).GetChild(1)).GetComponent<Image>().sprite = countryFlagSprite;

		Button[] buttons = challengePanel.gameObject.GetComponentsInChildren<Button>();
		challengerID = sid;
		return buttons;
	}

    public static Image loadChallengeView(Image viewPanel,string name, string avatar,Sprite defaultImage,int sid, int flagId, string message)
    {
        challengePanel = Instantiate(Resources.Load("ChallengePanel", typeof(Image))) as Image;
        challengePanel.GetComponent<Animator>().Play("LikePopupShowing");
        challengePanel.transform.SetParent(viewPanel.transform, false);
        (challengePanel.transform.GetChild(0).GetChild(3)).GetComponent<Text>().text = name;
        setLocalizedText((challengePanel.transform.GetChild(0).GetChild(2)).GetComponent<Text>(), message, currentLanguagesValues);

        Image avatarImage = (challengePanel.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0)).GetComponent<Image>();
        challengerImage = avatarImage;
        //set country
        Sprite countryFlagSprite = Instantiate(Resources.Load<Sprite>(flagId.ToString()));
        (challengePanel.transform.GetChild(0).GetChild(1)).GetComponent<Image>().sprite = countryFlagSprite;

        challengerID = sid;
        return challengePanel;
    }

    public static Image drawFriendRequestPopup(Image panel, string name, int oid, int flagId, string message)
    {
        Image popup = Instantiate(Resources.Load<Image>("ChallengePanel"));
        popup.GetComponent<Animator>().Play("LikePopupShowing");
        popup.transform.SetParent(panel.transform, false);
        (popup.transform.GetChild(0).GetChild(3)).GetComponent<Text>().text = name;
        setLocalizedText((popup.transform.GetChild(0).GetChild(2)).GetComponent<Text>(), message, currentLanguagesValues);
        Image avatarImage = (popup.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0)).GetComponent<Image>();
		challengerImage = avatarImage;
        //set country
        Sprite countryFlagSprite = Instantiate(Resources.Load<Sprite>(flagId.ToString()));
        (popup.transform.GetChild(0).GetChild(1)).GetComponent<Image>().sprite = countryFlagSprite;

        Button acceptRequestButton = (popup.transform.GetChild(0).GetChild(4)).GetComponent<Button>();
        Button refuseRequestButton = (popup.transform.GetChild(0).GetChild(5)).GetComponent<Button>();
        Button closeButton =(popup.transform.GetChild(0).GetChild(6)).GetComponent<Button>();

        closeButton.gameObject.SetActive(true);

        acceptRequestButton.onClick.AddListener(() => {
        SFSObject objMsg = new SFSObject();
        objMsg.PutInt("id", oid);
        objMsg.PutBool("nr", true);
        GlobalScript.sfs.Send(new ExtensionRequest("RTN", objMsg));
        popup.GetComponent<Animator>().Play("ReverseLikePopupShowing");
        Destroy(popup.gameObject, 0.5f);
        });
        refuseRequestButton.onClick.AddListener(() => {
            SFSObject objMsg = new SFSObject();
            objMsg.PutInt("id", oid);
            objMsg.PutBool("nr", false);
            GlobalScript.sfs.Send(new ExtensionRequest("RTN", objMsg));
            popup.GetComponent<Animator>().Play("ReverseLikePopupShowing");
            Destroy(popup.gameObject, 0.5f);
        });
        closeButton.onClick.AddListener(() => {
            popup.GetComponent<Animator>().Play("ReverseLikePopupShowing");
            Destroy(popup.gameObject, 0.5f);
        });
        return popup;
    }

	public static IEnumerator coDownloadImage(Image playerImage, string imageUrl, int id,Sprite defaultImage) {
		if (imageUrl.Contains ("facebook")) {
			//facebook pictures are too big, get smaller picture
			string[] parts = imageUrl.Split (new string[]{ "picture?" }, StringSplitOptions.None);
			imageUrl = parts [0] + "picture?width=40&height=40";
		}
		else if (imageUrl.Contains ("twimg")) {
			//twitter user pictures are too big, get smaller picture twitter recomends "bigger" specifications 400X400 e.g normal_400X400
			if (imageUrl.Contains (".jpeg")) {
				imageUrl = imageUrl.Replace (".jpeg", "_normal.jpeg");
			} else {
				imageUrl = imageUrl.Replace (".jpg", "_normal.jpg");
			}
		}
		else if (imageUrl.Contains ("googleusercontent")) {
			string[] parts = imageUrl.Split (new string[]{ "?sz=" }, StringSplitOptions.None);
			imageUrl = parts [0] + "?sz=50";
		}

		if (imageUrl.Contains ("http:")) {
			imageUrl = imageUrl.Replace ("http:", "https:");
		}
		WWW www = new WWW(imageUrl);
		yield return www;
		Sprite image = null;
		if (www.error!=null) {
			image = defaultImage;
		} else if (www.texture!=null) {
			image = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0.5f, 0.5f));
		}
		if(image != null){
			if (id == 1) {
				GlobalScript.playerImage = image;
			} else if (id == 2) {
				player2ImageSprite = image;
			}
			if(!playerImage.gameObject.activeSelf)
			{
				playerImage.gameObject.SetActive(true);
			}
			playerImage.sprite = image;
        }
		www.Dispose();
		www = null;
	}

	public static Image showToast(Image canvas, string toastMessage){
		Image toastObj = Instantiate (Resources.Load("AdminMessageView", typeof(Image))) as Image;
		toastObj.transform.parent= canvas.transform;
		toastObj.transform.localScale =new Vector3(1,1,1);
		toastObj.GetComponent<RectTransform> ().sizeDelta = new Vector2 (canvas.GetComponent<RectTransform>().localPosition.x,180);
		Text text = (toastObj.gameObject.GetComponentInChildren <Text>());
		text.text = GlobalScript.currentLanguagesValues ["Key." + toastMessage];
		return toastObj;
	}

	public static Image showOnlinePopup(Image popupPanel, SFSObject playerObj)
	{
		Image onlineObject = Instantiate (Resources.Load("FriendOnline - Panel", typeof(Image))) as Image;
		onlineObject.GetComponent<Animator>().Play("OnlineBarClip");
        onlineObject.transform.SetParent(popupPanel.transform, false);
		(onlineObject.transform.GetChild (3)).GetComponent <Text> ().text = playerObj.GetUtfString("ufn");
		Sprite countryFlagSprite = Instantiate(Resources.Load<Sprite>(playerObj.GetInt("fid").ToString()));
        (onlineObject.transform.GetChild(1)).GetComponent<Image>().sprite = countryFlagSprite;

		(onlineObject.transform.GetChild (5)).GetComponent <Text> ().text = currentLanguagesValues ["Key.PlayerOnline"];

		return onlineObject;
	}
    public static Image showMainNotificationPopup(Image popupPanel)
    {
        Image onlineObject = Instantiate(Resources.Load("MainNotificationPanel", typeof(Image))) as Image;
        onlineObject.GetComponent<Animator>().Play("OnlineBarClip");
        onlineObject.transform.SetParent(popupPanel.transform, false);
        (onlineObject.transform.GetChild(0)).GetComponent<Text>().text = currentLanguagesValues["Key.NotifyMail"];
        return onlineObject;
    }
	public static void removeOnlinePopup(Image popupPanel)
	{
		popupPanel.GetComponent<Animator>().Play("RemoveOnlinePlayer");
		Destroy (popupPanel.gameObject,1);
	}

    public static Image showPopupToast(string toastMessage){

		Image popupObj = Instantiate (Resources.Load("Toast Image", typeof(Image))) as Image;
		Debug.Log ("here" +popupObj.name);
        Image rootPanel = sceneManager.toastsPanel;
		popupObj.transform.SetParent (rootPanel.transform, false);
		popupObj.transform.localScale = new Vector3 (1, 1, 1);
		popupObj.GetComponent<RectTransform>().sizeDelta = new Vector2(rootPanel.GetComponent<RectTransform>().localPosition.x,149);
		Text text = (popupObj.transform.GetChild(1)).GetComponent<Text>();
		text.text = toastMessage;
		popupObj.GetComponent<Animator>().Play("New Animation Toast");
		Destroy (popupObj.gameObject, 3);
		return popupObj;
	}

	public static Image showPopupPanel(){

		Image popupObj = Instantiate (Resources.Load("popupPanel", typeof(Image))) as Image;
        Image rootPanel = sceneManager.toastsPanel;
        popupObj.transform.SetParent (rootPanel.transform, false);

		Text popupText = (popupObj.transform.GetChild(0).GetChild(0)).GetComponent<Text>();
		Text popupButton = (popupObj.transform.GetChild(0).GetChild(1).GetChild(0)).GetComponent<Text>();
		popupText.text = GlobalScript.currentLanguagesValues ["Key." + "PromoCodeEnter"];
		popupButton.text = GlobalScript.currentLanguagesValues ["Key." + "Send"];

		popupObj.GetComponent<Animator>().Play("LikePopupShowing");

		Button cancelButton =(popupObj.transform.GetChild(0).GetChild(3)).GetComponent<Button>();
		Button doneButton = (popupObj.transform.GetChild(0).GetChild(1)).GetComponent<Button>();

		cancelButton.onClick.AddListener(() => {
			popupObj.GetComponent<Animator>().Play("ReverseLikePopupShowing");
			Destroy(popupObj.gameObject, 0.15f);
		});

		doneButton.onClick.AddListener(() => {

			if ((popupObj.transform.GetChild(0).GetChild(2)).GetComponent<InputField>().text==String.Empty) {
				Debug.Log ("field is empty");
				showPopupToast (GlobalScript.currentLanguagesValues ["Key." + "EmptyField"]);
				return;
			}
			else{
                GlobalScript.sendAnalyticsLog(AnalyticsData.PROMOTION_CODE_WRITTENSUBMIT, "Promotion Code", "submit", "free award");
                string message = (popupObj.transform.GetChild(0).GetChild(2)).GetComponent<InputField>().text.ToString();
				Debug.Log ("text input field" +message);

				SFSObject objMsg = new SFSObject();
				objMsg.PutUtfString("pc", message);
				GlobalScript.sfs.Send(new ExtensionRequest("PCR", objMsg));
			}
		});
		return popupObj;
	}

	public static Image showUpdateVersion(){

		Image popupObj = Instantiate (Resources.Load("UpdateVersion", typeof(Image))) as Image;
        Image rootPanel = sceneManager.toastsPanel;
        popupObj.transform.SetParent (rootPanel.transform, false);

		Text textTitle = (popupObj.transform.GetChild(0).GetChild(0)).GetComponent<Text>();
		Text textBody = (popupObj.transform.GetChild(0).GetChild(1)).GetComponent<Text>();
		textTitle.text = GlobalScript.currentLanguagesValues ["Key." + "UpdateTitle"];
		textBody.text = GlobalScript.currentLanguagesValues ["Key." + "UpdateMsg"];
		Text textButton = (popupObj.transform.GetChild(0).GetChild(2).GetChild(0)).GetComponent<Text> ();
		textButton.text = GlobalScript.currentLanguagesValues ["Key." + "UpdateTextButton"];
		popupObj.GetComponent<Animator>().Play("LikePopupShowing");

		Button updateButton = (popupObj.transform.GetChild(0).GetChild(2)).GetComponent<Button>();


		updateButton.onClick.AddListener(() => {
            GlobalScript.sendAnalyticsLog(AnalyticsData.CLICKED_UPDATEVIEWVERSION, "update version button ", "clicked", "scene manager");
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.gs.hexa");
		});
		return popupObj;
	}
    public static Image tutorialPopup(Image twoTutorial, Image OneTutorial)
    {
        Image popupObj = Instantiate(Resources.Load("TutorialPanel", typeof(Image))) as Image;
        Image rootPanel = sceneManager.toastsPanel;
        popupObj.transform.SetParent(rootPanel.transform, false);

        Text popupText = (popupObj.transform.GetChild(0).GetChild(0)).GetComponent<Text>();
        popupText.text = GlobalScript.currentLanguagesValues["Key." + "Tutorial"];

        Text firstButtonText = (popupObj.transform.GetChild(0).GetChild(2).GetChild(0)).GetComponent<Text>();
        Text secondButtonText = (popupObj.transform.GetChild(0).GetChild(3).GetChild(0)).GetComponent<Text>();
        firstButtonText.text = GlobalScript.currentLanguagesValues["Key." + "LobbyMultiPlayText"];
        secondButtonText.text = GlobalScript.currentLanguagesValues["Key." + "MapText"];

        popupObj.GetComponent<Animator>().Play("LikePopupShowing");

        Button closeButton = (popupObj.transform.GetChild(0).GetChild(1)).GetComponent<Button>();
        closeButton.onClick.AddListener(() => {
            popupObj.GetComponent<Animator>().Play("ReverseLikePopupShowing");
            Destroy(popupObj.gameObject, 0.15f);
        });

        Button firstButton = (popupObj.transform.GetChild(0).GetChild(2)).GetComponent<Button>();
        firstButton.onClick.AddListener(() => {
            GlobalScript.sendAnalyticsLog(AnalyticsData.CLICKED_MULTITUTORIAL_HELP, "help tutorial multigame", "clicked", "lobby");
            popupObj.GetComponent<Animator>().Play("ReverseLikePopupShowing");
            GlobalScript.isHelpMultiPlayer = true;
            Destroy(popupObj.gameObject, 0.15f);
            Image tutorialObj = Instantiate(Resources.Load("Tutorial - Panel (1)", typeof(Image))) as Image;
            Image LobbyPanel = GlobalScript.sceneManager.parentPanel;
            tutorialObj.transform.SetParent(LobbyPanel.transform, false);
            tutorialObj.GetComponent<TutorialScript>().drawLeagueTutorial = false;
        });

        Button secondButton = (popupObj.transform.GetChild(0).GetChild(3)).GetComponent<Button>();
        secondButton.onClick.AddListener(() => {
            GlobalScript.sendAnalyticsLog(AnalyticsData.CLICKED_LEAGUETUTORIAL_HELP, "help tutorial league game", "clicked", "lobby");
            GlobalScript.isHelpOnePlayer = true; 
            popupObj.GetComponent<Animator>().Play("ReverseLikePopupShowing");
            Destroy(popupObj.gameObject, 0.15f);
            Image tutorialObj = Instantiate(Resources.Load("leagueTutorial - Panel", typeof(Image))) as Image;
            Image LobbyPanel = GlobalScript.sceneManager.parentPanel;
            tutorialObj.transform.SetParent(LobbyPanel.transform, false);
            tutorialObj.GetComponent<TutorialScript>().drawLeagueTutorial = true;
        });
        return popupObj;
    }

	public static Image showPopupNoCoinPanel(int inviteValue,int watchValue){

		Image popupObj = Instantiate (Resources.Load("noCoinPopup", typeof(Image))) as Image;
        Image rootPanel = sceneManager.toastsPanel;
        popupObj.transform.SetParent (rootPanel.transform, false);

		Text popupText = (popupObj.transform.GetChild(0).GetChild(0)).GetComponent<Text>();
        Text coinsInviteText = (popupObj.transform.GetChild(0).GetChild(6)).GetComponent<Text>();
        coinsInviteText.text = "+ " + inviteValue.ToString();
        Text coinsWatchText = (popupObj.transform.GetChild(0).GetChild(7)).GetComponent<Text>();
        coinsWatchText.text = "+ " + watchValue.ToString();
        popupText.text = GlobalScript.currentLanguagesValues ["Key." + "nocoinMessage"];

		Text inviteText = (popupObj.transform.GetChild(0).GetChild(3).GetChild(1)).GetComponent<Text>();
		inviteText.text = GlobalScript.currentLanguagesValues ["Key." + "Invite"];
		Text watchText = (popupObj.transform.GetChild(0).GetChild(4).GetChild(1)).GetComponent<Text>();
		watchText.text = GlobalScript.currentLanguagesValues ["Key." + "watchVideo"];
		Text storeText = (popupObj.transform.GetChild(0).GetChild(5).GetChild(1)).GetComponent<Text>();
		storeText.text = GlobalScript.currentLanguagesValues ["Key." + "goStore"];

		popupObj.GetComponent<Animator>().Play("LikePopupShowing");


		Button closeButton =(popupObj.transform.GetChild(0).GetChild(1)).GetComponent<Button>();
		Button inviteButton = (popupObj.transform.GetChild(0).GetChild(3)).GetComponent<Button>();
		Button watchButton = (popupObj.transform.GetChild(0).GetChild(4)).GetComponent<Button>();
		Button storeButton = (popupObj.transform.GetChild(0).GetChild(5)).GetComponent<Button>();

		closeButton.onClick.AddListener(() => {
            GlobalScript.sendAnalyticsLog(AnalyticsData.NOCOINENOUGH_SHOW_NOACTION, "no coin enough popup ", "closed without no action", "lobby");
			popupObj.GetComponent<Animator>().Play("ReverseLikePopupShowing");
			Destroy(popupObj.gameObject, 0.15f);
		});




		inviteButton.onClick.AddListener(() => {
			Debug.Log ("open invite view");
            GlobalScript.sendAnalyticsLog(AnalyticsData.INVITE_NOCOINENOUGH, "no coin enough popup ", "invite button clicked", "lobby");
            sceneManager.drawView (SceneNames.inviteFriendsView.ToString(),true);
			popupObj.GetComponent<Animator>().Play("ReverseLikePopupShowing");
			Destroy(popupObj.gameObject, 0.15f);
		});
		watchButton.onClick.AddListener(() => {

			Debug.Log ("open watch view");
            GlobalScript.sendAnalyticsLog(AnalyticsData.WATCHVIDEO_NOCOINENOUGH, "no coin enough popup", "watch video button clicked", "lobby");
            isFromNoCoin = true;
            watchVideoCoins = watchValue;
            showVideo(true, popupObj);
        });

		storeButton.onClick.AddListener(() => {
			Debug.Log("open store view");
            GlobalScript.sendAnalyticsLog(AnalyticsData.STORE_NOCOINENOUGH, "no coin enough popup", "store view button clicked", "lobby");
            sceneManager.drawView ("newStore", true);
			popupObj.GetComponent<Animator>().Play("ReverseLikePopupShowing");
			Destroy(popupObj.gameObject, 0.15f);
		});

		return popupObj;
	}

	public static void removePopupToast(Image popupToast){
		popupToast.GetComponent<Animator>().Play("ReverseLikePopupShowing");
		Destroy(popupToast.gameObject, 0.2f);
	}

	public static void removeWarningPopup(Image image)
	{
	}

	public static Image showToastText(Image canvas, string message){
		Image toastObj = Instantiate (Resources.Load("AdminMessageView", typeof(Image))) as Image;
		toastObj.transform.parent= canvas.transform;
		toastObj.transform.localScale =new Vector3(1,1,1);
		toastObj.GetComponent<RectTransform> ().sizeDelta = new Vector2 (canvas.GetComponent<RectTransform>().localPosition.x,180);
		Text text = (toastObj.gameObject.GetComponentInChildren <Text>());
		text.text = message;
		return toastObj;
	}

	public static Image showLoading(Canvas canvas){
		Image loadingObj = Instantiate (Resources.Load("LoadingView", typeof(Image))) as Image;
		loadingObj.transform.parent = canvas.transform;
		loadingObj.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, 0);
		loadingObj.transform.localScale = new Vector3 (1,1,1);
		RectTransform rectTransform = (loadingObj.GetComponent<RectTransform>());
		rectTransform.transform.localPosition = new Vector3(0,0,0);
		return loadingObj;
	}

	public static void setLocalizedText(Text text,string str,Dictionary<string,string> currentLanguageValues){
		if (currentLanguageValues.ContainsKey (str)) {
			text.text = currentLanguageValues [str];
		} else {
			text.text = str;
		}
	}

	public static void challengeFriend(int serverId,int oid){
		SFSObject objMsg = new SFSObject();
		objMsg.PutInt("sid",serverId);
		objMsg.PutInt("oid", oid);
		GlobalScript.sfs.Send(new ExtensionRequest("CH", objMsg));
	}

	public static void acceptChallenge(string cmd, int sid, int accept){
        if (challengePanel != null)
            challengePanel.GetComponent<Animator>().Play("ReverseLikePopupShowing");
		print ("challenge reponse "+cmd);

		if (accept == 1) {
            GlobalScript.sendAnalyticsLog("Challenge Request", "accepted", "true", "");
        } else if (accept == 0) {
            GlobalScript.sendAnalyticsLog("Challenge Request", "accepted", "false","");
            challengerID = 0;
        } 

		SFSObject objMsg = new SFSObject();
		objMsg.PutInt("sid", sid);
		objMsg.PutInt("ac", accept);
		GlobalScript.sfs.Send(new ExtensionRequest(cmd, objMsg));
	}

    public static void addFriend(string id){
		SFSObject objMsg = new SFSObject();
		objMsg.PutUtfString("oid", id);
		GlobalScript.sfs.Send(new ExtensionRequest("SFR", objMsg));
	}

	public static Image showInviteFriendsPopup(Canvas canvas){

		Image inviteObj = Instantiate (Resources.Load(SceneNames.inviteFriendsView.ToString(), typeof(Image))) as Image;
		inviteObj.transform.parent= canvas.transform;
		inviteObj.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, 0);

		RectTransform rectTransform = (inviteObj.GetComponent<RectTransform>());
		rectTransform.transform.localPosition = new Vector3(0,0,0);

		inviteObj.transform.localScale = new Vector3(1,1,1);
		Button backButton = (inviteObj.gameObject.GetComponentInChildren<Button>());
		backButton.onClick.AddListener(() => {
			Destroy (inviteObj.gameObject);


		});

		return inviteObj;
	}
	public static Image showInviteFriendsPopupInImage(Image image){

		Image inviteObj = Instantiate (Resources.Load(SceneNames.inviteFriendsView.ToString(), typeof(Image))) as Image;
		inviteObj.transform.parent= image.transform;
		inviteObj.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, 0);

		RectTransform rectTransform = (inviteObj.GetComponent<RectTransform>());
		rectTransform.transform.localPosition = new Vector3(0,0,0);

		inviteObj.transform.localScale = new Vector3(1,1,1);
		Button backButton = (inviteObj.gameObject.GetComponentInChildren<Button>());
		backButton.onClick.AddListener(() => {
			Destroy (inviteObj.gameObject);


		});

		return inviteObj;
	}
	public static Image showStorePopup(Canvas canvas){
        Image storeObj = Instantiate(Resources.Load(SceneNames.NewStoreScene.ToString(), typeof(Image))) as Image;
        storeObj.transform.parent= canvas.transform;
		storeObj.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, 0);
		storeObj.transform.localScale = new Vector3 (1,1,1);
		RectTransform rectTransform = (storeObj.GetComponent<RectTransform>());
		rectTransform.transform.localPosition = new Vector3(0,0,0);
		return storeObj;
	}

    public static void sendAnalyticsLog(string logText, string attName, string attValue, string screenName)
    {
        if (!GlobalScript.isTesting)
        {
#if UNITY_ANDROID
            GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory(logText).SetEventAction(attName).SetEventLabel(attValue));
            GoogleAnalyticsV4.instance.LogScreen(screenName);
            Parameter[] p;
            p = new Parameter[]{
                new Parameter("ScreenName", (screenName)),
                new Parameter("EventValue", (attValue)),
            };

            FirebaseAnalytics.LogEvent(logText, p);

            BridgeClass.DoLogEvent(logText);
#endif
        }
    }

    public static void startHelpDesk()
    {
        if (!GlobalScript.isTesting)
        {
        }
    }
    public void Update (){
        sfs.Update();
        if (noConnected)
        {
            timer -= Time.deltaTime;
            UnityEngine.MonoBehaviour.print(timer);
            if (timer <= 0)
            {
                timer = 2.0f;
                noConnected = false;
            }
        }
    }

	private static bool noConnected = false;

    private static float timer = 2.0f;

	public static void updateLocalization(string newLanguage){
		
		if (newLanguage.ToLower().Equals("english")) {
			LanguageManager.Instance.ChangeLanguage("en");
			currentLanguageCode ="en";
		}
		else if(newLanguage.ToLower().Equals("arabic")){
			LanguageManager.Instance.ChangeLanguage("ar");
			currentLanguageCode ="ar";
		}
		else if(newLanguage.ToLower().Equals("russian")){
			LanguageManager.Instance.ChangeLanguage("ru");
			currentLanguageCode ="ru";
		}
		else if(newLanguage.ToLower().Equals("spanish")||newLanguage.ToLower().Equals("spain")){
			LanguageManager.Instance.ChangeLanguage("es");
			currentLanguageCode ="es";
		}
		else if(newLanguage.ToLower().Equals("chinese")){
			LanguageManager.Instance.ChangeLanguage("zh-CHS");
			currentLanguageCode ="zh-CHS";
		}
		else if(newLanguage.ToLower().Equals("french")){
			LanguageManager.Instance.ChangeLanguage("fr");
			currentLanguageCode ="fr";
		}
		else{
			LanguageManager.Instance.ChangeLanguage("en");
			currentLanguageCode ="en";
		}
		currentLanguagesValues = LanguageManager.Instance.RawTextDatabase;
	}

	public static void sendLocalNotification()
	{
		string[] messages = new string[5];
		int[] fireTime1 = new int[5];
		string message1 = currentLanguagesValues ["Key.reminder3Days"];
		string message2 = currentLanguagesValues ["Key.reminderWeek"];
		string message3 = currentLanguagesValues ["Key.reminderTwoWeeks"];
		string message4 = currentLanguagesValues ["Key.reminderMonth"];
		string message5 = currentLanguagesValues ["Key.reminderTwoMonths"];

		PlayerPrefs.SetString ("reminder_0", message1);
		PlayerPrefs.SetString ("reminder_1", message2);
		PlayerPrefs.SetString ("reminder_2", message3);
		PlayerPrefs.SetString ("reminder_3", message4);
		PlayerPrefs.SetString ("reminder_4", message5);
		PlayerPrefs.Save ();

		messages [0] = message1;
		messages [1] = message2;
		messages [2] = message3;
		messages [3] = message4;
		messages [4] = message5;
		fireTime1 [0] = 3;
		fireTime1 [1] = 7;
		fireTime1 [2] = 14;
		fireTime1 [3] = 30;
		fireTime1 [4] = 60;
        BridgeClass.localNotification(fireTime1,messages);
    }
    public static Button drawTutorial(MonoBehaviour blurScript, Image mainPanel,Image panel,Button tutorialImage, string text, int height){
		tutorialView = tutorialImage;
		tutorialPanel = panel;
		tutorialMainPanel = mainPanel;
		tutorialBlurScript = blurScript;
		Image tutorialObj = Instantiate (Resources.Load("TutorialView", typeof(Image))) as Image;
		tutorialObj.transform.parent = panel.transform;
		tutorialObj.transform.localScale = new Vector3(1,1,1);
		tutorialObj.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, 244);
		RectTransform rectTransform = (tutorialObj.GetComponent<RectTransform>());
		rectTransform.transform.localPosition = new Vector3(0,height,0);
		((tutorialObj.transform.GetChild (0)).GetComponent<Animator>()).Play ("TutorialAnimation");
		((tutorialObj.transform.GetChild (0).GetChild (0)).GetComponent <Text> ()).text = text;

		((tutorialImage.gameObject.GetComponent<Animator> ())).Play ("ScalerAnimation");
		tutorialImageView = tutorialObj;
		tutorialImage.transform.parent = panel.transform;
		return tutorialImage;
	}

	public static Image drawAdminMessage(Image panel, string message){
		return showPopupToast (message);
	}

    public static void addToBlurScene(Image view)
    {
        Camera.main.GetComponent<Blur>().enabled = true;
		view.gameObject.SetActive(true);
		sceneManager.blurCanvas.gameObject.SetActive (true);
		sceneManager.blurPanel.gameObject.SetActive (true);
		view.transform.SetParent (sceneManager.blurPanel.transform, false);
		view.transform.localScale = new Vector3(1,1,1);
		view.GetComponent<RectTransform> ().sizeDelta = new Vector2 (0, 0);
	} 

	public static void removeFromBlurScene(Image view , Image parent){
		view.gameObject.SetActive(false);
	view.transform.parent = parent.transform;
		if (sceneManager.blurPanel.transform.childCount == 0) {
			print ("remove from blur size = 0 ");

			Camera.main.GetComponent<Blur>().enabled = false;
			sceneManager.blurCanvas.gameObject.SetActive (false);
			sceneManager.blurPanel.gameObject.SetActive (false);
		} else {
			print ("remove from blur != 0 ");
		}
	} 

	public static Image drawGuestLogin(Image viewPanel){
		guestPopupAppeared = true;
		guestLoginObj = Instantiate (Resources.Load ("GuestLogin", typeof(Image))) as Image;
		guestLoginObj.transform.SetParent (viewPanel.transform, false);
		guestLoginObj.GetComponent<Animator> ().Play ("LikePopupShowing");

		guestPopupOpened = true;

		Button guestCloseButton = (guestLoginObj.transform.GetChild (0).GetChild (4).GetComponent<Button> ());
		guestCloseButton.onClick.AddListener (() => {
			print("close button clicked");
			guestPopupAppeared = false;
			guestLoginObj.GetComponent<Animator> ().enabled = true;
			removePopupToast (guestLoginObj);
			guestLoginObj=null;

			guestPopupOpened=false;
		});



		return guestLoginObj;
	}

	public static void sendStorePackage(int provider, int pckId,string subId,string subType,string subToken,string ReceiptData){
		print ("send store package");
		SFSObject storeObject = new SFSObject();
		storeObject.PutInt("prv", provider);
		storeObject.PutInt("pid", pckId); 
		if(provider == 1){
			print ("storeData "+ReceiptData);
            PlayerPrefs.SetString("storeData",ReceiptData);
			storeObject.PutUtfString("rd", ReceiptData);
		}else {
			storeObject.PutUtfString("sbid", subId);
			storeObject.PutUtfString("sbty", subType);
			storeObject.PutUtfString("sbt", subToken); 
		}
		PlayerPrefs.Save();
		GlobalScript.sfs.Send (new ExtensionRequest("PUR", storeObject));
	}

	public static void buyProduct (string pckName,string packagePrice,string packagdeEnum,string objectName,string screenName)
	{
        BridgeClass.sendInapp(pckName, "inapp", objectName, screenName);
    }

	public static Image drawWeaponStoreView(Image viewPanel,string objectName,string screenName){
		if (!GlobalScript.isTesting) {
		}

		Image weaponStoreObj = Instantiate (Resources.Load ("WeaponStore - Panel", typeof(Image))) as Image;
		weaponStoreObj.GetComponent<Animator> ().Play ("LikePopupShowing");
		weaponStoreObj.transform.SetParent (viewPanel.transform, false);
		(weaponStoreObj.transform.GetChild (0).GetChild (0)).GetComponent <Text> ().text = GlobalScript.currentLanguagesValues["Key."+"WeaponStore"];


		Button closeButton = (weaponStoreObj.transform.GetChild (0).GetChild(1).GetComponent<Button>());
		closeButton.onClick.AddListener(() => {
			Destroy (weaponStoreObj.gameObject);
		});

		//pay10 button
		Button pay10Button = (weaponStoreObj.transform.GetChild (0).GetChild(2).GetComponent<Button>());
		pay10Button.onClick.AddListener (() => {
			LobbyScene.openStore = true;
			SFSObject objMsg = new SFSObject ();
			objMsg.PutBool ("grv", false);
			if (GlobalScript.isGuestLogin) {
				objMsg.PutBool ("ig", true);
			} else {
				objMsg.PutBool ("ig", false);
			}
			GlobalScript.sfs.Send (new ExtensionRequest ("GUL", objMsg));
			Destroy (weaponStoreObj.gameObject);
		});


		Button pay2Dot99Button = (weaponStoreObj.transform.GetChild (0).GetChild(3).GetComponent<Button>());
		pay2Dot99Button.onClick.AddListener (() => {
			buyProduct("POINTS_400", "1.99","POINTS_400",objectName,screenName);
		});

		(pay2Dot99Button.transform.GetChild(0).GetComponent<Text>()).text = GlobalScript.currentLanguagesValues ["Key." + "Agree"];
		return weaponStoreObj;
	}

	public void pluginCallBack (string response){

	}
	public static Image drawMailConfirmationPanel(Image panel,LobbyScene lobbyScene){
		Image view = Instantiate(Resources.Load("Mail - Panel", typeof(Image))) as Image;
		view.transform.SetParent (panel.transform,false);
		MailConfirmationScript mailScript = view.GetComponent<MailConfirmationScript> ();
		mailScript.lobbyScene = lobbyScene;
		return view;
	}
	public static void showCreateQuestionPopup(LobbyScene lobbyScene){
		Image question = Instantiate(Resources.Load("QuestionForm - Panel", typeof(Image))) as Image;
		QuestionFormScript formScript = question.GetComponent<QuestionFormScript> ();
		formScript.lobbyScene = lobbyScene;
		GlobalScript.addToBlurScene(question);
	}
	public static void getCurrentZone()
	{
		var timeZonesCollection = TimeZoneInfo.GetSystemTimeZones();

		foreach (var zone in timeZonesCollection.OrderBy(t => t.BaseUtcOffset))
		{
			try
			{
				TimeZoneInfo.FindSystemTimeZoneById(zone.StandardName);
			}
			catch (TimeZoneNotFoundException)
			{
				if(zone.StandardName.Equals(TimeZoneInfo.Local.StandardName))
				{
					currentZoneName = zone.DisplayName;
					break;
				}
			}
		}
	}

	public static Image drawGiftReceivedPanel(Image panel,SFSObject sfsObj){
				Image popupObject = Instantiate(Resources.Load("GiftRecieve - Panel ", typeof(Image))) as Image;
		popupObject.GetComponent<Animator> ().Play ("OnlineBarClip");
				popupObject.transform.SetParent(panel.transform, false);

				(popupObject.transform.GetChild(3)).GetComponent<Text>().text = sfsObj.GetUtfString("ufn");
		Sprite countryFlagSprite = Instantiate(Resources.Load<Sprite>(sfsObj.GetInt("fid").ToString()));
		(popupObject.transform.GetChild(1)).GetComponent<Image>().sprite = countryFlagSprite;

		(popupObject.transform.GetChild(4)).GetComponent<Text>().text = currentLanguagesValues ["Key.LiveRecieved"];



				return popupObject;
	}

	public static Image drawGiftReceivedAction(Image panel,SFSObject sfsObj){
		Image popupImage = Instantiate(Resources.Load("GiftRecievedAction - Panel", typeof(Image))) as Image;
		popupImage.GetComponent<Animator> ().Play ("LikePopupShowing");
		popupImage.transform.SetParent (panel.transform, false);
		(popupImage.transform.GetChild (0).GetChild(3)).GetComponent <Text> ().text = sfsObj.GetUtfString("ufn");

		(popupImage.transform.GetChild (0).GetChild (2)).GetComponent <Text> ().text = GlobalScript.currentLanguagesValues["Key."+"LiveNeed"];
		Sprite countryFlagSprite = Instantiate(Resources.Load<Sprite>(sfsObj.GetInt("fid").ToString()));
		(popupImage.transform.GetChild (0).GetChild (1)).GetComponent<Image> ().sprite = countryFlagSprite;
		Button[] buttons  =  popupImage.gameObject.GetComponentsInChildren <Button> ();
		buttons[0].onClick.AddListener (() => {
            GlobalScript.sendAnalyticsLog(AnalyticsData.HEART_RECEIVED, "Accepted", "New Heart", "Ask/Request View Popup");

			SFSObject objMsg = new SFSObject();
			objMsg.PutInt("oid", sfsObj.GetInt("oid"));
			GlobalScript.sfs.Send(new ExtensionRequest("SH", objMsg));
			popupImage.GetComponent<Animator>().Play("ReverseLikePopupShowing");
			Destroy(popupImage.gameObject, 0.5f);
		});
		buttons[1].onClick.AddListener (() => {
            GlobalScript.sendAnalyticsLog(AnalyticsData.HEART_RECEIVED, "Rejected", "Reject Heart", "Ask/Request View Popup");
			popupImage.GetComponent<Animator>().Play("ReverseLikePopupShowing");
			Destroy(popupImage.gameObject, 0.5f);
		});
		return popupImage;
	}
	public static void helpDesk(string gameObjectName){

		CALVETIAHandler.callHelpDeskIOS ("helpdesk.example", "YOUR_HELPDESK_API_KEY", gameObjectName);
	}

	public static bool checkForRateApp(){
		return RateAppHandler.checkValidation ();
	}

	public static void clearData(){
		int soloTutorialValue = PlayerPrefs.GetInt ("soloTutorial");
		int tutorial = PlayerPrefs.GetInt ("TutorialShown");
		int leagueTutorial = PlayerPrefs.GetInt ("LeagueTutorialInapp");
		int MultiGameTutorial = PlayerPrefs.GetInt ("MultiGameTutorial");
		int musicState = PlayerPrefs.GetInt("musicSound");
		int effectSoundState = PlayerPrefs.GetInt ("effectSound");

		PlayerPrefs.DeleteAll ( );
		PlayerPrefs.Save();
		PlayerPrefs.SetInt ("soloTutorial", soloTutorialValue);
		PlayerPrefs.SetInt ("TutorialShown", tutorial);
		PlayerPrefs.SetInt ("LeagueTutorialInapp", leagueTutorial);
		PlayerPrefs.SetInt ("MultiGameTutorial", MultiGameTutorial);
		PlayerPrefs.SetInt ("musicSound", musicState);
		PlayerPrefs.SetInt ("effectSound", effectSoundState);
		PlayerPrefs.Save();
		playerName ="";
		playerTitle = "";
		playerImage = null;
		player2Name = "";
		player2Title = "";
		userId = "";
        userList.Clear();
		room = null;


	}

	public static void showRewardPanel(Image panel,Sprite rewardImage,int rewardValue){
		Image popupObject = Instantiate(Resources.Load("Reward - Panel", typeof(Image))) as Image;
		popupObject.transform.SetParent(panel.transform, false);
		popupObject.GetComponent<RewardScript> ().rewardValue = rewardValue;
		popupObject.GetComponent<RewardScript> ().rewardImage = rewardImage;
	}

	public static Image showHeartTimerPopup(Image panel,SFSObject sfsobj){
		Image popupObject = Instantiate(Resources.Load("Gift Timer - Panel", typeof(Image))) as Image;
		popupObject.transform.SetParent(panel.transform, false);

		popupObject.GetComponent<HeartTimerScript> ().showPopoup (sfsobj);

		return popupObject;
	}

	public static Image showCongratulationPopup(SFSObject sfsObj){
		string title = sfsObj.GetUtfString ("title").ToString ();
		Image popupObject = Instantiate (Resources.Load ("Congratulation - Panel", typeof(Image))) as Image;
		popupObject.transform.SetParent (sceneManager.toastsPanel.transform, false);
		popupObject.GetComponent<CongratzScript> ().bodyText.text = sfsObj.GetUtfString ("msg").ToString ();
		popupObject.GetComponent<CongratzScript> ().messageText.text = title;
		popupObject.GetComponent<CongratzScript> ().congratzType = sfsObj.GetUtfString ("type").ToString ();


		//track analytics
		if (title.Equals ("update_title")) {
			sendAnalyticsLog(AnalyticsData.CONGRATULATION_TITLE,"Congratulation","Title","Congratulation Popup");
		} else if (title.Equals ("leaderboard")) {
			sendAnalyticsLog(AnalyticsData.CONGRATULATION_LEADERBOARD,"Congratulation","Leaderboard","Congratulation Popup");
		}

		return popupObject;
	}

	public static Image showCongratulationPopup(string msg,string title,string type){
		Image popupObject = Instantiate (Resources.Load ("Congratulation - Panel", typeof(Image))) as Image;
		popupObject.transform.SetParent (sceneManager.toastsPanel.transform, false);
		popupObject.GetComponent<CongratzScript> ().bodyText.text = msg;
		popupObject.GetComponent<CongratzScript> ().messageText.text = title;
		popupObject.GetComponent<CongratzScript> ().congratzType = type;

		return popupObject;
	}

    public static void showVideo(bool isFromNoCoinsPopup,Image popupObj)
    {
		Camera.main.GetComponent<VideoAdsScript>().RequestRewardBasedVideo(isFromNoCoinsPopup, popupObj);
    }
}
