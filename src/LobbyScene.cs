/*
 * Runs the game lobby as a Unity MonoBehaviour that talks to a SmartFox server. Start localizes
 * the labels, fills the player header from GlobalScript and PlayerPrefs, points the shared
 * connection's Caller at this component and sends the opening GNC and, when needed, USI extension
 * requests. It then joins or reuses the online room to list connected users. Server replies are
 * handled in OnExtensionResponse and in the room and user-variable handlers, and FixedUpdate pumps
 * ProcessEvents on every physics step while connected. FixedUpdate also polls PlayerPrefs keys
 * that act as a mailbox and clears each key once it is handled. Navigation methods share two
 * rules: guests get the guest-login prompt, and nothing opens while the camera Blur effect is
 * enabled.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity; 
using System.Collections.Generic;
using Sfs2X.Core;
using System.Security.Cryptography;
using System.Globalization;
using Firebase.Analytics;
using TwitterKit.Unity;
using UnityEngine.Purchasing;
using Sfs2X.Entities.Variables;
using System;
using System.Linq;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine.UI;

public class LobbyScene : MonoBehaviour {
	public Image TouchDisable;
	public AnimationClip animClip;
	public Text playerName,chatText, playerTitle, playerScore, guestPlayerNameText;
	public Image NotificationONButton, NotificationTextBG;
	public Image playerImage, chatPopoup, playerFlag;
	public Image lobbyPanel, playButtonPlaceholder, challengeButtonPlaceholder;
	public Sprite cellRead, defaultImage, chatFriendPending;
	/// <summary>
	/// Static flags keep their values across lobby reloads within one app session, unlike the
	/// instance fields below.
	/// </summary>
	public static bool fromChat = false;
	public SmartFoxConnection sfsFox;
	private VerticalLayoutGroup vet;
	private ArabicText arabicText;
	private Button addButton;
	public Image LoadingObj;
	private string facebookToken = string.Empty;
	private string twitterAccessToken = string.Empty;
	private string twitterSecretToken = string.Empty;
	private float fadeTime = 0;
	private int showView = 0;
	public Image ConnectionPanel;
	private bool internetIsValid = true;
	private bool hasInapp = true;
	/// <summary>
	/// lobbyLoaded is set once by Start, so the intro sound and music start only on the first lobby
	/// load of the session. connectedBack is not read here.
	/// </summary>
	public static bool connectedBack = false, lobbyLoaded = false;
	private InputField.SubmitEvent submitEvent;
	public AudioClip LobbyClib;
	public Image MessagesPopupsPanel;
	/// <summary>
	/// connectionIsFailed is set from outside this component; Update turns it into a single
	/// no-internet toast and then clears it. inLobby is true while the lobby is shown and is
	/// cleared by every navigation method that leaves it.
	/// </summary>
	public static bool connectionIsFailed = false,inLobby = false;
	private List<Image> popupsList = new List<Image>();
	public Text notificationText,top10Text,inviteText,storeText,createQuestionText, createQuestionText1, settingsText;
	private string oldLanguage = string.Empty, newLanguage = string.Empty;
	/// <summary>
	/// Gates onCheckBoxClick. A request goes out only while this is 1; sending sets it to 0, and
	/// the next toggle event raises it back to 1 without sending anything.
	/// </summary>
	private int languageSelected = 1;
	private TouchScreenKeyboard keyboard;
	public Button playButton, challengeButton, notificationButton, storeButton, soloButton, chatButton;
	public Image balanceViewPanel, balancePlayerImage;
	public Text NotificaitonText, balanceYouHaveText, balancePointsText, balanceCongatsText, aabalancePlayerName;
	public Sprite chatPendingSprite, chatAddSprite, hexaDefaultHexa;
	/// <summary>
	/// Other screens set these before reopening the lobby, and Start consumes at most one of them
	/// per load. openWaiting wins if both are set.
	/// </summary>
	public static bool openWaiting = false, openStore = false;
	private bool isSoloMode = false, profileCanClick = false;
	public Text lobbyChallengeText, lobbyMultiPlayText, lobbySoloModeText, mapText;
	//FOLLOWING
	public Image onlinePlayerPopupImage, onlinePopupPlayerImage, onlinePopupFlagImage;
	public Text onlinePopupText;
	public Button onlinePopupChallengeButton, onlinePopupAddButton;
	public Sprite pendingImageSprite, challengeClickedSprite, defaultAddSprite, defaultChallengeSprite;
	/// <summary>
	/// onlineClickedId holds the dbid of the player whose online popup is open, and 0 means none.
	/// onlineServerId comes from the GSP reply and is passed with the challenge.
	/// </summary>
	private int isOnlineMyFriend = -1, onlineClickedId = 0, onlineServerId = 0, onlineId = 0, onlineIsFriend = 0;
	/// <summary>
	/// Lets the online popup send at most one challenge per opening; openOnlinePlayersProfile
	/// resets it.
	/// </summary>
	private bool challengeButtonClicked = false;
	public Text onlinePlayersCountText,onlinePlayersCountLabelText;
	public Image scrollPanelImage;
	public Image lobbyViewPanel;

	//Language
	public Image languageLoading,languageView, languageCellsPanel;
	public ToggleGroup group;
	public Text selectLanguageText;
	public Image titleBar;
	/// <summary>
	/// Kept true while the language list is being built, so toggle changes raised during
	/// construction don't send a UL request. drawLanguages clears it at the end.
	/// </summary>
	private bool appeared = false;
	public DynamicScrollView dyanamicScroll;
	public Image tutorialView;
	public static string lastResponse;
	private bool watchVideo = false;
	public Image videoLoadingBar;
	public Text myProfile;
	/// <summary>
	/// Filled from the USI reply and handed to the title bar.
	/// </summary>
	public int barScore,barMin,barMax;
	public bool isGuestBar,newTitle;
	public Image singleTutorial,twoPlayerTutorial;
	//lobby tutorial
	public Text VideoCoins;
	public Image noCoin;
	public Image progressBarImageFilling;
	public Image lobbyTutorialView;
	public Text progressBarText;
	private bool smartfoxStarted = false;
	private bool gpsInit = false;
	private LocationInfo currentGPSPosition;
	private float lon, lat;
	private int id, serverId;
	private int playerClickedId;
	private bool connectedPlayersPanelOpened;
	/// <summary>
	/// Makes sure the connection-lost sequence (toast and scene change) starts only once, whether
	/// FixedUpdate or OnConnectionLost notices the drop first.
	/// </summary>
	private bool disconnected;
	public static bool loadingFinished = false;
	private bool androidBackButtonClicked = false;
	private Image mailPanel,toastObj;
	private Blur blurEffect;
	/// <summary>
	/// Records which social flow is active: 1 for Facebook, 2 for Twitter login, 3 after the
	/// Twitter page was opened. OnApplicationPause acts only on 1.
	/// </summary>
	private int pageType = 0;
	/// <summary>
	/// Blocks repeated map fades. Nothing in this class sets it back to false, so
	/// openGameLevelsScene fades at most once per lobby instance.
	/// </summary>
	private bool mapButtonClicked = false;
	public static bool doneButtonClicked = false;
    /// <summary>
    /// Set only by onRoomJoin. It is used by the LeaveRoomRequests in goToGameScene and
    /// goConnectionIsLost.
    /// </summary>
    Room room;

	// Use this for initialization
	void Awake () {
		// Clears a failure flagged before this scene loaded, so Update doesn't show a stale
		// no-internet toast.
		connectionIsFailed = false;
		// firstTimeInLobby becomes true on the first visit (see Start). Later visits disable the
		// panel Animator so the intro animation doesn't replay.
		if (GlobalScript.firstTimeInLobby) {
						lobbyPanel.GetComponent<Animator> ().enabled = false;
				}
		if(GlobalScript.isGuestLogin){
			titleBar.gameObject.SetActive(false);
		}
		
	}
	void Start ()
	{
		Debug.Log("get" + PlayerPrefs.GetInt("shownfirsttime"));
		Debug.Log("get" + GlobalScript.firstUse);
		Debug.Log("get" + GlobalScript.isGuestLogin);
		
		// The new-features tutorial shows only to returning, non-guest players who haven't seen
		// it; newFeatureTutorial stores shownfirsttime as 1 so it shows once per install.
		if(!GlobalScript.firstUse && PlayerPrefs.GetInt("shownfirsttime") == 0 && !GlobalScript.isGuestLogin)
		{
			newFeatureTutorial();
		}
        if (GlobalScript.playerNowPlaying)
        {
            GlobalScript.playerNowPlaying = false;
        }
        VideoCoins.text = "+"+ GlobalScript.VideoValue;

		myProfile.text = GlobalScript.currentLanguagesValues ["Key.MyProfile"];
		// When the store is being reopened, this assignment is skipped; openStoreView sets the
		// same value itself.
		if(!openStore){
			GlobalScript.fromSceneId = (int)GlobalScript.SceneNames.LobbyScene;
		}
		inLobby = true;
		blurEffect = Camera.main.GetComponent<Blur>();

		//SET LOCALIZATION
		GlobalScript.setLocalizedText(notificationText, "Key.Notifications",GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(top10Text, "Key.Top10" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(inviteText, "Key.Invite" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(storeText, "Key.Store" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(createQuestionText, "Key.Free" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(createQuestionText1, "Key.Reward" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(settingsText, "Key.Settings" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(lobbyChallengeText, "Key.LobbyChallengeText" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(lobbyMultiPlayText, "Key.LobbyMultiPlayText" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(lobbySoloModeText, "Key.LobbySoloModeText" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(mapText, "Key.MapText" ,GlobalScript.currentLanguagesValues);
		//END LOCALIZATION

		
		if (!lobbyLoaded) {
						lobbyPanel.gameObject.SetActive (true);
						ConnectionPanel.gameObject.SetActive (false);
						if (PlayerPrefs.GetInt ("effectSound") == 0) {
								StartCoroutine (PlayLobbyEffect ());
						}
						if (PlayerPrefs.GetInt ("musicSound") == 0) {
								StartCoroutine (PlayBackgroundMusic ());
						}

						lobbyLoaded = true;
				}

		// A sprite cached by an earlier download is reused. Otherwise the stored image URL is
		// fetched, with GlobalScript.defaultImage as the fallback.
		if(GlobalScript.playerImage == null){
			StartCoroutine (GlobalScript.coDownloadImage(playerImage, PlayerPrefs.GetString("playerImage"),1,GlobalScript.defaultImage));
		}else{
			playerImage.sprite = GlobalScript.playerImage;
		}

		if(GlobalScript.isGuestLogin){
			guestPlayerNameText.text = GlobalScript.playerName;
		} else {

			// ToTitleCase follows the current thread culture, so the casing rules depend on the
			// device locale.
			playerName.text = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(GlobalScript.playerName);
			playerTitle.text = PlayerPrefs.GetString("playerTitle");


			
			
		}
		// A score of "0" hides the score label. An empty score leaves the label text unchanged.
		if(GlobalScript.playerScore.Equals("0")){
			playerScore.gameObject.SetActive(false);
		}
		if (!GlobalScript.playerScore.Equals (string.Empty)) {
			playerScore.text = GlobalScript.formatString(GlobalScript.playerScore);
		}

		if (!GlobalScript.playerPoints.Equals (string.Empty)) {
            titleBar.GetComponent<titleBarScript>().Coins.text = GlobalScript.formatString(GlobalScript.playerPoints); 
		}

		if (GlobalScript.playerFlagId != 0) {
			// Flag sprites are Resources assets named by their numeric id; 0 means no flag and
			// keeps the default sprite.
			playerFlag.sprite = Instantiate(Resources.Load<Sprite>(GlobalScript.playerFlagId.ToString()));
		}
		
		// Every request in this class goes through sfsFox, so it must be taken from the shared
		// GlobalScript.sfs before the first Send below.
		sfsFox = GlobalScript.sfs;
		sfsFox.Caller = this;

		GlobalScript.sendAnalyticsLog (AnalyticsData.LOBBY_VISIT, string.Empty, string.Empty, "Lobby View");

		
		SFSObject obj1 = new SFSObject();
		// int.Parse throws a FormatException if userDBId isn't numeric, and then the rest of Start
		// doesn't run. The reply is handled in the GNC branch of OnExtensionResponse.
		obj1.PutInt("dbid",int.Parse(GlobalScript.userDBId));
		sfsFox.Send(new ExtensionRequest("GNC", obj1));

		///// new title control 
		Debug.Log("current ::" + PlayerPrefs.GetFloat("Current"));
		Debug.Log("current ::" + PlayerPrefs.GetFloat("CurrentScore"));
		Debug.Log("current ::" + PlayerPrefs.GetFloat("MaxScore"));
		Debug.Log("current ::" + PlayerPrefs.GetFloat("MinScore"));
		// Missing keys read as 0. When both the stored fill fraction and the stored score are 0 or
		// less, fresh bar data is requested with USI. Otherwise the bar is drawn from the stored
		// values: Current 0.4, CurrentScore 40 and MaxScore 100 give a 40% fill and the text "40 /
		// 100".
		if((int)PlayerPrefs.GetFloat("Current",0f) <= 0 && (int)PlayerPrefs.GetFloat("CurrentScore",0f) <= 0)
		{
			Debug.Log("first time");
			sfsFox.Send(new ExtensionRequest("USI", new SFSObject()));
		}
		else
		{
			Debug.Log("not first time");
			progressBarImageFilling.GetComponent<Image>().fillAmount = PlayerPrefs.GetFloat("Current");
			progressBarText.GetComponent<Text>().text =  PlayerPrefs.GetFloat("CurrentScore").ToString() + " / " + PlayerPrefs.GetFloat("MaxScore").ToString();
		}

		// firstTimeInLobby is static, so the mail reminder, or for guests the language picker, runs
		// only on the first lobby visit of the session.
		if (!GlobalScript.firstTimeInLobby) {
						GlobalScript.firstTimeInLobby = true;
						
						if (!GlobalScript.isGuestLogin) {
								// The mail reminder waits until the lobby tutorial has been shown
								// once (TutorialShown is non-zero).
								if (PlayerPrefs.GetInt ("TutorialShown") != 0) {
										StartCoroutine (drawMailNotification ());
								}
						} else {
								showLanguageView ();
						}
				
				}
		print("openStore " + openStore);
		// openWaiting takes priority. If both flags are set, openStore stays true and is handled
		// on the next Start.
		if(openWaiting){
			openWaiting = false;
			playGame();
		}
		else if (openStore) {
			openStore = false;
			openStoreView();
		}

        // The profile button stays inert for 0.5 s after Start, because goToProfile checks
        // profileCanClick.
        StartCoroutine(enableProfileButton());

		//if guest in lobby
		if(GlobalScript.isGuestLogin){
			playerScore.gameObject.SetActive(false);
			playerTitle.gameObject.SetActive(false);
			playerFlag.gameObject.SetActive(false);
		}

		// On first use the balance view is shown instead of the tutorial. Otherwise the tutorial
		// is invoked by name after 0.6 s, which works for private methods.
		if(GlobalScript.firstUse){
			StartCoroutine(showGratzView());
			GlobalScript.firstUse = false;
		}else if(PlayerPrefs.GetInt("TutorialShown") == 0 && !GlobalScript.isGuestLogin){
			Invoke("drawTutorialView",.6f);
		}


		//FOLLOWiNG AREA
        sfsFox.Caller = this;
		onlinePlayersCountLabelText.text = GlobalScript.currentLanguagesValues ["Key.PlayerOnline"];
		onlinePlayersCountLabelText.gameObject.SetActive (false);
		onlinePlayersCountText.gameObject.SetActive (false);
		// With no online room name, the player list stays hidden. With a room name but no cached
		// room, the list is built in onRoomJoin once the join succeeds.
		if (!GlobalScript.onlineRoomName.Equals (string.Empty)) {
			if(GlobalScript.room == null){
				sfsFox.Send (new JoinRoomRequest (GlobalScript.onlineRoomName));
			}else{
				if(GlobalScript.room.UserList != null){
					dyanamicScroll.InitializeList(GlobalScript.room.UserList);
					// More than one user means someone besides this player is online. The number
					// shown is the scroll grid's child count, not the list size.
					if(GlobalScript.userList.Count > 1){
						onlinePlayersCountLabelText.gameObject.SetActive(true);
						onlinePlayersCountText.gameObject.SetActive(true);
						onlinePlayersCountText.text = dyanamicScroll.gridLayout.transform.childCount.ToString();
						scrollPanelImage.GetComponent<Animator>().speed = 1;
						scrollPanelImage.GetComponent<Animator>().Play("ShowFriendsScrollClip");
						onlinePlayersCountLabelText.text = GlobalScript.currentLanguagesValues ["Key.PlayerOnline"];
					}
					print("User List : "+GlobalScript.room.UserList);
				}else{
					print("No users");
				}
			}
		} else {
			print ("Online Room is empty .. check server side. ");
		}
		///END

		//check for rate app
		if (GlobalScript.checkForRateApp ()) {
			print ("Rate is ready ");
			// The prefab is loaded by name from Resources; worldPositionStays false keeps its
			// layout relative to lobbyViewPanel.
			Image rateObj = Instantiate (Resources.Load<Image>("Rate App - Panel"));
			rateObj.transform.SetParent (lobbyViewPanel.transform, false);
		} else {
			print("rate app is not ready");
		}

		//load unity inapp data
		GameObject.Find("InApp - Payment").GetComponent<InAppPaymentScript>().loadInAppData();

	}

	

	private void getCurrentGPSLocation () {
			// The argument is the desired accuracy in meters.
			Input.location.Start(0.5F);
			Input.compass.enabled = true;
			//make sure hes' getting the latest ..
			int maxWait = 1000;
			if (Input.location.isEnabledByUser) {

				// The wait loop runs at most 1000 iterations inside this call and never yields a
				// frame.
				while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0) {
					maxWait--;
				}
				if (Input.location.status == LocationServiceStatus.Failed) {
					
				}
				else { 	
					gpsInit = true;
					// Schedules RetrieveGPSData at once and then every 3 s. gpsInit must be true
					// first, because RetrieveGPSData ignores calls until then.
					InvokeRepeating("RetrieveGPSData", 0f, 3f);
					Input.location.Stop();
				}
			}else{
				print("GPS not available");
				Image LocationPanel = Instantiate (Resources.Load<Image>("GPS - Panel"));
				LocationPanel.transform.SetParent (lobbyPanel.transform, false);
			}
		}
	
	/// <summary>
	/// Copies the last reading into GlobalScript and PlayerPrefs. ToString uses the current
	/// culture, so the stored strings may use a comma as the decimal separator.
	/// </summary>
	void RetrieveGPSData(){
		if (gpsInit) {
			currentGPSPosition = Input.location.lastData;
			lat = currentGPSPosition.latitude;
			lon = currentGPSPosition.longitude;
			GlobalScript.lon = lon;
			GlobalScript.lat = lat;
			print (" Retrieve dataaa " + GlobalScript.lon + " " + GlobalScript.lat);

		
			PlayerPrefs.SetString("locationLon",lon.ToString());
			PlayerPrefs.SetString("locationLat",lat.ToString());
			PlayerPrefs.Save();
			

		}
	}


	/// <summary>
	/// Logs the help click, then hands the tutorial view and single-tutorial image to
	/// GlobalScript.tutorialPopup.
	/// </summary>
	public void openTutorialGame(){
		GlobalScript.sendAnalyticsLog (AnalyticsData.CLICKED_HELP_LOBBY, "help tutorial", "clicked", "lobby");
		GlobalScript.tutorialPopup(tutorialView,singleTutorial);
	}
	
	
	/// <summary>
	/// Opens the language picker with a spinner. The language list arrives later as the GL reply
	/// and is built by drawLanguages, which clears appeared.
	/// </summary>
	private void showLanguageView(){
		appeared = true;
		languageLoading.gameObject.SetActive (true);
		selectLanguageText.text = GlobalScript.currentLanguagesValues ["Key.SelectLanguage"];
		languageView.gameObject.SetActive (true);
		languageView.GetComponent<Animator> ().Play ("SettingsLanguageAnimation");
		StartCoroutine (drawLanguagesSFS ());
	}
	
	private IEnumerator drawLanguagesSFS(){
		// The GL request is sent 0.3 s after the open animation starts.
		yield return new WaitForSeconds (0.3f);
		sfsFox.Send (new ExtensionRequest ("GL", new SFSObject ()));
	}

	private void drawTutorialView(){
		lobbyTutorialView.gameObject.SetActive (true);
		// Storing TutorialShown as 1 stops Start from scheduling this tutorial again and lets the
		// mail reminder run on later first visits.
		PlayerPrefs.SetInt ("TutorialShown", 1);
		PlayerPrefs.Save ();
	}

	private void newFeatureTutorial(){
		// The prefab gets this lobby and the scene manager's blur panel as its lobbyPanel, and is
		// parented under parentPanel with its scale reset to 1.
		Image newTuto = Instantiate(Resources.Load<Image>("TutorialnewFeatures - Panel"));
		newTuto.GetComponent<pagerscriptfornewfeatures>().lobbyScene = this;
		Image parentPanel = GlobalScript.sceneManager.parentPanel;
		newTuto.GetComponent<pagerscriptfornewfeatures>().lobbyPanel = GlobalScript.sceneManager.blurPanel;
		newTuto.transform.SetParent (parentPanel.transform, false);
		newTuto.transform.localScale = new Vector3 (1, 1, 1);

		// Marks the tutorial as seen, so the check in Start stays false from now on.
		PlayerPrefs.SetInt("shownfirsttime",1);
		Debug.Log("get" + PlayerPrefs.GetInt("shownfirsttime"));
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Invoked by name 0.3 s after the last online user leaves, once the scroll panel's remove
	/// animation has started.
	/// </summary>
	void closeConnectedPlaersPanel(){
		onlinePlayersCountText.gameObject.SetActive(false);
		connectedPlayersPanelOpened = false;
	}

	/// <summary>
	/// Shows the mail confirmation panel on a due date that is stored in PlayerPrefs and moved 7
	/// days ahead each time. The first call only sets a date and shows nothing.
	/// </summary>
	IEnumerator drawMailNotification(){
		DateTime currentDate = DateTime.Now;
		print ("currentDate " + currentDate);
		string popupNextDateStr = PlayerPrefs.GetString ("MailPopupNextDate");
		print ("popupNextDateStr : "+popupNextDateStr);
		// notifyMail is set just before it is tested, so the body always runs after the 2 s wait.
		GlobalScript.notifyMail = true;
		if (GlobalScript.notifyMail) {
						yield return new WaitForSeconds (2.0f);
						if (popupNextDateStr.Equals (string.Empty)) {
								DateTime newDate = currentDate.AddDays(7);
								print("newdatetime " + newDate);
								// Dates are stored as "MM/dd/yyyy hh:mm:ss" in the invariant
								// culture; hh is a 12-hour field with no AM/PM marker.
								string convertedDate = newDate.ToString("MM/dd/yyyy hh:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
								print ("date " + convertedDate);
								PlayerPrefs.SetString("MailPopupNextDate",convertedDate);
								PlayerPrefs.Save();
						} else {
								String date = "30-12-1899 07:50:00:AM";
								DateTime date2 = DateTime.ParseExact(date, "dd-MM-yyyy hh:mm:ss:tt", System.Globalization.CultureInfo.InvariantCulture);
							print(date2+string.Empty);
								// Convert.ToDateTime with the invariant culture reads the month
								// first, matching the format written above.
								DateTime nextDate = Convert.ToDateTime(popupNextDateStr, System.Globalization.CultureInfo.InvariantCulture);

								print ("Next Date Time : " + nextDate);
								// Only the day of the month is compared. A date stored for the
								// 17th matches the 17th of any month. This branch sets
								// mailPopupAppeared to 1, which blocks it while the key stays 1.
								if(nextDate.Day == currentDate.Day && PlayerPrefs.GetInt("mailPopupAppeared") == 0){
									DateTime newDate = currentDate.AddDays(7);
									print("newdatetime " + newDate);
									string convertedDate = newDate.ToString("MM/dd/yyyy hh:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
									print ("date " + convertedDate);
									PlayerPrefs.SetString("MailPopupNextDate",convertedDate);
									PlayerPrefs.SetInt("mailPopupAppeared",1);
									PlayerPrefs.Save();
									mailPanel = GlobalScript.drawMailConfirmationPanel(GlobalScript.sceneManager.toastsPanel,this);
								}

						}


				}
	}
	public void addOnlineFriend () {
		// The sprite check stops a second request once the button shows the pending sprite. The
		// button is also disabled and the popup closes after 1 s.
		if (!isOnlineMyFriend.Equals("-1") && onlinePopupAddButton.image.sprite != pendingImageSprite) {
			onlinePopupAddButton.image.sprite = pendingImageSprite;
			GlobalScript.addFriend(onlineClickedId.ToString());
			onlinePopupAddButton.interactable = false;
			Invoke("closeOnlinePlayerPopup",1f);
		}
	}
	public void challengeOnlineFriend () {
		// At most one challenge per popup opening. openOnlinePlayersProfile clears the flag when
		// the next popup opens.
		if (!challengeButtonClicked) {
			challengeButtonClicked = true;
			if(blurEffect.enabled){
				toastObj = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues ["Key.ChallengeSent"]);
			}else{
				toastObj = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues ["Key.ChallengeSent"]);
			}
			GlobalScript.removeWarningPopup (toastObj);

			GlobalScript.sendAnalyticsLog (AnalyticsData.LOBBY_SELECT_CHALLENGE, "online player challenged", "player challenged", string.Empty);
			print("challenge id "+onlineServerId + " id "+onlineClickedId);
			// onlineServerId comes from the GSP reply for this popup. If that reply hasn't arrived
			// yet, the value left by the previous popup (0 initially) is sent.
			GlobalScript.challengeFriend(onlineServerId, onlineClickedId);
			onlinePopupChallengeButton.interactable = false;
			onlinePopupChallengeButton.gameObject.SetActive (true);
			Invoke("closeOnlinePlayerPopup",1f);

		}


	}
	public void closeOnlinePlayerPopup () {
		// Resetting onlineClickedId to 0 stops goToProfile from opening the closed player's
		// profile. The popup is deactivated 0.5 s later, after the reverse animation.
		onlineClickedId = 0;
		onlinePlayerPopupImage.GetComponent<Animator> ().Play ("ReverseLikePopupShowing");
		StartCoroutine (dismissPopup (onlinePlayerPopupImage));
	}
	private IEnumerator enableProfileButton () {
		yield return new WaitForSeconds (.5f);
		profileCanClick = true;
	}
	private IEnumerator dismissPopup(Image popupObj){		
		yield return new WaitForSeconds (0.5f);
		popupObj.gameObject.SetActive(false);
	}
	   
	/// <summary>
	/// Guests are shown the guest-login prompt. Other players get the Free Coins view.
	/// </summary>
	public void showcreateQuestionsPopup () {
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin (lobbyPanel);
		} else {
			GlobalScript.sceneManager.drawView ("Free Coins - Panel",true);
		}
	}

	/// <summary>
	/// pagetype 1 starts the Facebook flow and 2 the Twitter flow; other values only show the
	/// spinner. The spinner is hidden later by the reply or failure handlers.
	/// </summary>
	public void openSocrialPage (int pagetype) {
		if (!GlobalScript.isGuestLogin) {
			LoadingObj.gameObject.SetActive(true);
			pageType = pagetype;
			if(pageType == 1){
				CallFBInit ();
			}else if(pageType == 2){
				Twitter.Init ();
				// On success Twitter calls LoginComplete; on failure this lambda logs the error
				// and calls LoginFailure.
				Twitter.LogIn (LoginComplete, (TwitterKit.Unity.ApiError error) => {
					Debug.Log ("code=" + error.code + " msg=" + error.message);
					LoginFailure (error);
					return;
				});
			}
		} else {
			GlobalScript.drawGuestLogin (lobbyPanel);
		}
	}
	public void LoginComplete (TwitterKit.Unity.TwitterSession session) {
		LoadingObj.gameObject.SetActive(true);
		SFSObject obj = new SFSObject();
		// The token and secret go to the server as tt and ts. The result comes back in the FTA
		// branch, which grants the reward and clears the stored Twitter tokens.
		obj.PutUtfString("tt",session.authToken.token);
		obj.PutUtfString("ts",session.authToken.secret);
		sfsFox.Send (new ExtensionRequest ("FTA", obj));
	}
	/// <summary>
	/// Shows the SDK's error message as a toast and hides the spinner, which ends the Twitter flow.
	/// </summary>
	public void LoginFailure (TwitterKit.Unity.ApiError error) {
		Debug.Log ("code=" + error.code + " msg=" + error.message);
		GlobalScript.showPopupToast (error.message);
		LoadingObj.gameObject.SetActive (false);
	}

	/// <summary>
	/// If Facebook is already logged in, init is skipped and the permission login runs directly.
	/// Otherwise it runs from OnInitComplete after FB.Init.
	/// </summary>
	void CallFBInit () {
		if (!FB.IsLoggedIn) {
			print("FACEBOOK NOT logged in");
			FB.Init (OnInitComplete, OnHideUnity, null); 
		} else {
			print("FACEBOOK is logged in ");
			FB.ActivateApp ();
			List<string> permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
			permissions.Add("user_friends");
			FB.LogInWithReadPermissions(permissions, LoginCallback);
		}
	}
	/// <summary>
	/// Runs the same ActivateApp and read-permission login as the logged-in branch of CallFBInit,
	/// even when IsInitialized is false.
	/// </summary>
	void OnInitComplete () {
		lastResponse = "FaceBook Did Init";
		if (FB.IsInitialized) {
			print ("IsInitialized = true ");
		} else {
			print ("IsInitialized = false ");
		}
		FB.ActivateApp ();
		List<string> permissions = new List<string>();
		permissions.Add("public_profile");
		permissions.Add("email");
		permissions.Add("user_friends");
		FB.LogInWithReadPermissions(permissions, LoginCallback);
	}
	/// <summary>
	/// Freezes game time while the Facebook UI covers the game and restores it afterwards.
	/// </summary>
	void OnHideUnity (bool isGameShown) {
		lastResponse = "Is game showing? " + isGameShown;
		Debug.Log("OnHideUnity");
		if (!isGameShown) {
			// pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// start the game back up - we're getting focus again
			Time.timeScale = 1;
		}
	}
	/// <summary>
	/// A failed or cancelled login only hides the spinner. A successful one queries "me", and the
	/// result goes to Callback.
	/// </summary>
	void LoginCallback (ILoginResult result) {
		print ("facebook login result received");
		if (!FB.IsLoggedIn) {
			print("facebook is not logged in .. ");
			LoadingObj.gameObject.SetActive(false);
		} else {
			print("facebook is ready .. call get method");
			FB.API("me", HttpMethod.GET, Callback);
		}
	}
	/// <summary>
	/// On success the token is kept in the field and in PlayerPrefs, and the page opens in the
	/// browser. The spinner stays up until OnApplicationPause sees the app resume.
	/// </summary>
	void Callback (IGraphResult result) {
		lastResponse = null;
		LoadingObj.gameObject.SetActive(true);
		if  (!string.IsNullOrEmpty(result.Error)) {
			lastResponse = "Error Response:\n" + result.Error;
			LoadingObj.gameObject.SetActive(false);
		} else {
			string tokenString = AccessToken.CurrentAccessToken.TokenString;
			facebookToken = tokenString;
			print("THE ACCESS_TOKEEEN received");
			LoadingObj.gameObject.SetActive(true);
			PlayerPrefs.SetString("FBAccessToken",tokenString);
			PlayerPrefs.Save();
			Application.OpenURL("https://www.facebook.com/ExampleQuizPage/");
		}
	}

	/// <summary>
	/// Takes a JSON string. An empty value, or one containing "error" in any letter case, cancels
	/// the flow.
	/// </summary>
	public void receiveTwitterAccessToken (string userData) {
		print ("twtter user data received");
		if (userData.Equals (string.Empty) || userData.ToLower().Contains ("error")) {
			LoadingObj.gameObject.SetActive (false);
		} else {
			// The casts and dictionary lookups throw if a key is missing or isn't a string.
			var dict = Facebook.MiniJSON.Json.Deserialize(userData) as Dictionary<string, object>;
			string user_Id = (string) dict["userId"];
			string authToken =(string) dict["authToken"];
			string authTokenSecret =(string) dict["authTokenSecret"];
			twitterAccessToken = authToken;
			twitterSecretToken = authTokenSecret;
			// pageType 3 isn't handled by OnApplicationPause, so no request is sent when the app
			// resumes after this.
			pageType = 3;
			Application.OpenURL("https://twitter.com/ExampleQuizPage");
		}
	}

	/// <summary>
	/// Runs when the app returns from the browser. Only the Facebook flow with a token waiting
	/// sends the LFP request. pageType is cleared first so a later resume doesn't send it again.
	/// </summary>
	void OnApplicationPause (bool paused) {
		if (!paused) {
			if(pageType == 1 && !facebookToken.Equals(string.Empty)){
				pageType = 0;
				LoadingObj.gameObject.SetActive(false);
				SFSObject obj = new SFSObject();
				obj.PutUtfString("ft",PlayerPrefs.GetString("FBAccessToken"));
				sfsFox.Send (new ExtensionRequest ("LFP", obj));
			}
		}
	}
	/// <summary>
	/// The one-shot plays on the AudioSource of this GameObject, 0.5 s after Start.
	/// </summary>
	IEnumerator PlayLobbyEffect () {
		yield return new WaitForSeconds (.5f);
		GetComponent<AudioSource> ().PlayOneShot(LobbyClib);
	}
	IEnumerator PlayBackgroundMusic ()
	{
		// The music is unmuted after 1.6 s when the intro effect is enabled (0), and at once
		// otherwise.
		if(PlayerPrefs.GetInt("effectSound") == 0){
			yield return new WaitForSeconds(1.6f);
		} else {
			yield return new WaitForSeconds(0);
		}

		backgroundMusic.backgroudnMusicMuted = false;
	}

	/// <summary>
	/// Polls PlayerPrefs keys that act as a mailbox, and clears each key before acting so that
	/// every message is handled once.
	/// </summary>
	void FixedUpdate () {
		if(!PlayerPrefs.GetString("UserProfileForID",string.Empty).Equals(string.Empty)){
			// The id is pushed onto profilesIds before goToProfile runs. If goToProfile returns
			// early (guest, blur on, or profile button still locked), the message is dropped
			// because the key is already cleared.
			string id = PlayerPrefs.GetString("UserProfileForID",string.Empty);
			PlayerPrefs.SetString("UserProfileForID",string.Empty);
			GlobalScript.profilesIds.Add(id);
			goToProfile();
		}

		if(!PlayerPrefs.GetString("AddUserForID",string.Empty).Equals(string.Empty)){
			string id = PlayerPrefs.GetString("AddUserForID",string.Empty);
			PlayerPrefs.SetString("AddUserForID",string.Empty);
			GlobalScript.addFriend(id);
		}
		
		if(!PlayerPrefs.GetString("ChallengeUserForID",string.Empty).Equals(string.Empty)){
			// The value is "first,second", and the second part goes first in the call. "42,7"
			// calls challengeFriend(7, 42). A value without a comma throws
			// IndexOutOfRangeException, and a non-numeric part throws FormatException. The key is
			// cleared before parsing, so a bad value isn't retried.
			string [] challengeIDs = PlayerPrefs.GetString("ChallengeUserForID",string.Empty).Split(',');
			PlayerPrefs.SetString("ChallengeUserForID",string.Empty);
			Image toastChallengeObj = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues ["Key.ChallengeSent"]);
			GlobalScript.removeWarningPopup (toastChallengeObj);
			GlobalScript.challengeFriend(int.Parse(challengeIDs[1]),int.Parse(challengeIDs[0]));
		}

		// challengeResponse uses 1 for accept, 0 for reject and -1 for none. sid -1 means no
		// pending challenge. Both keys go back to -1 after the RCH answer is sent.
		if(PlayerPrefs.GetInt("challengeResponse",-1) == 1 && PlayerPrefs.GetInt("sid",-1) != -1){
			print("challenge accepted ");
			GlobalScript.acceptChallenge("RCH", PlayerPrefs.GetInt("sid",-1),1);
			PlayerPrefs.SetInt("challengeResponse",-1);
			PlayerPrefs.SetInt("sid",-1);
		}else if(PlayerPrefs.GetInt("challengeResponse",-1) == 0 && PlayerPrefs.GetInt("sid",-1) != -1){
			print("challenge rejected ");
			GlobalScript.acceptChallenge("RCH", PlayerPrefs.GetInt("sid",-1),0);
			PlayerPrefs.SetInt("challengeResponse",-1);
			PlayerPrefs.SetInt("sid",-1);
		}

		//chat

		if(!PlayerPrefs.GetString("SendText",string.Empty).Equals(string.Empty)){
			Debug.Log("ChatEmoji before Encoding in unity = " + PlayerPrefs.GetString("SendText", string.Empty));
			// The UTF-8 round trip gives back the same string. Here the text is only logged and
			// then cleared.
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(PlayerPrefs.GetString("SendText", string.Empty));
			string newText = System.Text.Encoding.UTF8.GetString(bytes);
			Debug.Log("ChatEmoji After Encoding in unity = " + newText);
			PlayerPrefs.SetString("SendText",string.Empty);
		}
		//cehck key board
		if(TouchDisable.gameObject.activeSelf){
			// While touch input is blocked, a didRemoveChatView value of 1 unblocks it and resets
			// the key to -1.
			int chatViewRemoved = PlayerPrefs.GetInt ("didRemoveChatView",-1);
			if(chatViewRemoved == 1){
				Debug.Log("didRemoveChatView = " + chatViewRemoved);
				TouchDisable.gameObject.SetActive(false);
				PlayerPrefs.SetInt ("didRemoveChatView", -1);
			}
		}
		if ((sfsFox != null) && (sfsFox.IsConnected ())) {
	
			//this is important for smartfox ... it will works could as forever loop.
			sfsFox.sfs.ProcessEvents ();
		} else if (!disconnected && !GlobalScript.guestPopupAppeared) {
			print("GlobalScript.isGuestLogin In Lobby " + GlobalScript.guestPopupAppeared);
			if(sfsFox != null){
				sfsFox.sfs.Disconnect();
			}
			Image toastApprovalObj = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ConnectionLost"]);
			GlobalScript.removeWarningPopup (toastApprovalObj);
			disconnected = true;
			StartCoroutine(goConnectionIsLost());
		}
	}
	
	/// <summary>
	/// Downloads an image and sets it on the given Image. On error the default male image is used
	/// and the cached GlobalScript.playerImage is left as it was. On success the whole texture
	/// becomes a centre-pivot sprite that is also cached.
	/// </summary>
	private IEnumerator coDownloadImage(Image playerImage, string imageUrl) {
		WWW www = new WWW (imageUrl);
		yield return www;
		
		Sprite image;
		
		if (www.error != null) {
			image = GlobalScript.defaultMaleImage; 
			
		} else {
			image = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
			
			
			GlobalScript.playerImage = image;
			
		}
		
		playerImage.sprite = image;
		
	}

	/// <summary>
	/// Expects comma-separated fields and uses indexes 1 to 3, ignoring index 0. Fewer than four
	/// fields throws IndexOutOfRangeException. An empty value, or one containing "error", cancels
	/// the flow.
	/// </summary>
	public void pluginCallBack(string response) {
		print ("TWITTER RESPOSNE received");
		if (response.Equals (string.Empty) || response.ToLower().Contains ("error")) {
			LoadingObj.gameObject.SetActive (false);
		} else {
			LoadingObj.gameObject.SetActive(true);
			string [] aToken = new string[0];
			aToken = response.Split(',');
			string authToken = aToken[1];
			string authTokenSecret = aToken[2];
			string userProfileURL = aToken[3];
			SFSObject obj = new SFSObject();
			twitterAccessToken = authToken;
			twitterSecretToken = authTokenSecret;
			Application.OpenURL("https://twitter.com/ExampleQuizPage");
			pageType = 3;
		}
	}

	// Update is called once per frame
	void Update () {
		// Shows the no-internet toast once per failure and clears the flag so it doesn't repeat
		// every frame.
		if (connectionIsFailed) {
			LoadingObj.gameObject.SetActive (false);
			Image toastApprovalObj = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.NoInternetConnection"]);
			GlobalScript.removeWarningPopup (toastApprovalObj);
			connectionIsFailed = false;
		}

		//close the app with android back button
		if (!androidBackButtonClicked && Input.GetKeyDown(KeyCode.Escape)){
			androidBackButtonClicked = true;

			Application.Quit();

			GoogleAnalyticsV4.instance.StopSession();//always should to be called when the app is closed on Android.

		}

		// A non-empty heartsUpdated value is shown once as an admin message and then cleared.
		if(!PlayerPrefs.GetString("heartsUpdated").Equals(string.Empty)){
			string message = PlayerPrefs.GetString ("heartsUpdated");
			Image adminMessageObj = GlobalScript.drawAdminMessage (lobbyPanel, message);
			GlobalScript.removeWarningPopup(adminMessageObj);
			PlayerPrefs.SetString("heartsUpdated", string.Empty);
			PlayerPrefs.Save ();
		}
        // Set by other code when the rewarded video has loaded; Update hides the loading bar and
        // clears the flag.
        if (loadingFinished)
        {
            loadingFinished = false;
            videoLoadingBar.gameObject.SetActive(false);
        }

	}

	private void sendOldInapp () {
		// Sends a stored purchase to the server when hasOldStorePackage is 0 and a provider is
		// stored. Provider 1 sends the receipt data; any other non-zero provider sends the
		// subscription fields. The PUR reply branch sets hasOldStorePackage to 0.
		if(PlayerPrefs.GetInt("hasOldStorePackage") == 0 && PlayerPrefs.GetInt("storeProvider") != 0){
			print("has an inapp");
			SFSObject pkgObj = new SFSObject();
			pkgObj.PutInt("prv", PlayerPrefs.GetInt("storeProvider"));
			pkgObj.PutInt("pid", PlayerPrefs.GetInt("storePckId"));
			
			if(PlayerPrefs.GetInt("storeProvider") == 1){//google
				pkgObj.PutUtfString("rd", PlayerPrefs.GetString("storeData"));		
			}else{//apple
				pkgObj.PutUtfString("sbid", PlayerPrefs.GetString("storeSubId"));	
				pkgObj.PutUtfString("sbty", PlayerPrefs.GetString("storeSubType"));	
				pkgObj.PutUtfString("sbt", PlayerPrefs.GetString("storeToken"));	
			}
			sfsFox.Send (new ExtensionRequest ("PUR", pkgObj));
		}

	}

	public void openChallenageTutorial(){
		GlobalScript.sendAnalyticsLog (AnalyticsData.CLICKED_CHALLENGE_LOBBY, "challenge ", "clicked", "lobby");
		singleTutorial.gameObject.SetActive(true);
	}
	public void openTwoPlayerTutorial(){
		twoPlayerTutorial.gameObject.SetActive (true);
	}
	/// <summary>
	/// Waits 1 s, then opens the balance view with the points from gratzPoints and downloads the
	/// player image again.
	/// </summary>
	private IEnumerator showGratzView(){
		yield return new WaitForSeconds (1f);
		balanceViewPanel.gameObject.SetActive (true);
		GlobalScript.setLocalizedText(balanceYouHaveText, "Key.YouHave" ,GlobalScript.currentLanguagesValues);
		GlobalScript.setLocalizedText(balanceCongatsText, "Key.Congratulation" ,GlobalScript.currentLanguagesValues);
		balancePointsText.text = GlobalScript.gratzPoints.ToString();
		StartCoroutine (GlobalScript.coDownloadImage (playerImage, PlayerPrefs.GetString ("playerImage"), 1, GlobalScript.defaultImage));
		balanceViewPanel.GetComponent<Animator> ().Play ("BalanceAnimation");
	}
	/// <summary>
	/// Turning the Blur effect off here re-enables the navigation methods, which all refuse to run
	/// while blurEffect.enabled is true.
	/// </summary>
	public void closeGratzView(){
		balanceViewPanel.gameObject.SetActive (false);
		GlobalScript.sceneManager.blurCanvas.gameObject.SetActive(false);
		GlobalScript.sceneManager.blurPanel.gameObject.SetActive(false);
		// The panel is moved back under lobbyPanel; the default worldPositionStays of true keeps
		// its world position.
		balanceViewPanel.transform.SetParent (lobbyPanel.transform);
		blurEffect.enabled = false;
	}
	public void openChallengeScene() {
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin(lobbyPanel);
			return;
		} 
		// blurEffect is the Blur on the main camera. The one disabled below is found by type name
		// on this GameObject, which can be a different component.
		if (!blurEffect.enabled) {
			inLobby = false;
			if (MessagesPopupsPanel.gameObject.activeSelf) {

				// If the popup panel is open, the challenge button is moved back under lobbyPanel
				// before the panel is hidden.
				challengeButton.transform.SetParent(lobbyPanel.transform);
				MessagesPopupsPanel.gameObject.SetActive(false);
				(GetComponent("Blur") as MonoBehaviour).enabled = false;
			}
			PlayerPrefs.SetInt("TutChallenge", 1);
			PlayerPrefs.Save();
			GlobalScript.sceneManager.drawView ("ChallengeView", true);
		}
	}

	/// <summary>
	/// Only when the popup panel is empty is the newest entry of popupsList shown in it. An empty
	/// list throws ArgumentOutOfRangeException.
	/// </summary>
	private void loadViewOnPopup(Image nextPanel){
		print ("Count : " + popupsList.Count);
		if (MessagesPopupsPanel.transform.childCount == 0) {
			MessagesPopupsPanel.gameObject.SetActive(true);
			
			
				popupsList [popupsList.Count - 1].transform.SetParent (MessagesPopupsPanel.transform, false);
				popupsList [popupsList.Count - 1].gameObject.SetActive (true);
			MessagesPopupsPanel.transform.GetChild(MessagesPopupsPanel.transform.childCount-1).gameObject.SetActive(true);
		}
	}
	/// <summary>
	/// After removal, the newest remaining popup is moved into the panel and shown, so popups are
	/// handled last in, first out.
	/// </summary>
	public void removeFromViewPopups (Image imageGameObject) {
		popupsList.Remove(imageGameObject);
		if (popupsList.Count > 0) {
			popupsList[popupsList.Count - 1].transform.SetParent (MessagesPopupsPanel.transform, false);
			popupsList[popupsList.Count - 1].gameObject.SetActive (true);
			MessagesPopupsPanel.transform.GetChild(MessagesPopupsPanel.transform.childCount-1).gameObject.SetActive(true);
		}
	}

	public void openTopTenScene() {
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin(lobbyPanel);
			return;
		} 
		if (!blurEffect.enabled) {
			inLobby = false;
			GlobalScript.sceneManager.drawView ("Top-10View", true);
		}
	}

	/// <summary>
	/// A non-zero onlineClickedId (an open online-player popup) is pushed onto profilesIds before
	/// the profile view opens. With 0, nothing is pushed.
	/// </summary>
	public void goToProfile() {
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin(lobbyPanel);
			return;
		} 
		if (!blurEffect.enabled && profileCanClick) {
			inLobby = false;
			GlobalScript.fromTopTen = false;
			GlobalScript.fromChallengeScene = false;
			if(onlineClickedId != 0){
				GlobalScript.profilesIds.Add(onlineClickedId.ToString());
			}
			GlobalScript.sceneManager.drawView ("ProfileView",true);
		}
	}
	public void goToSettings () {
		if (!blurEffect.enabled) {
			inLobby = false;
			GlobalScript.sceneManager.drawView ("SettingsView",true);
		}
	}
	/// <summary>
	/// The first multiplayer start with the default waiting scene shows the tutorial instead and
	/// stores MultiGameTutorial as 1, so the player has to press play again. Later calls go
	/// straight to startGameScene.
	/// </summary>
	public void playGame() {
		print ("GlobalScript.isDefaultWaitingScene : " + GlobalScript.isDefaultWaitingScene);
		if(PlayerPrefs.GetInt("MultiGameTutorial") == 0 && GlobalScript.isDefaultWaitingScene){
			tutorialView.gameObject.SetActive(true);
			PlayerPrefs.SetInt("MultiGameTutorial",1);
			PlayerPrefs.Save();
		}
		else{
			startGameScene();
		
		}
	}

    /// <summary>
    /// The waiting view is drawn as parent, and removeLobby destroys the lobby 0.3 s later. Unlike
    /// startMultigame, this does nothing while blur is on.
    /// </summary>
    public void startGameScene()
    {
        if (!blurEffect.enabled)
        {

			GlobalScript.sceneManager.drawViewAsParent ("WaitingView");
            StartCoroutine(removeLobby());
        }
    }

    public void startMultigame()
    {
		GlobalScript.sceneManager.drawViewAsParent ("WaitingView");
        StartCoroutine(removeLobby());
    }

    /// <summary>
    /// The isSoloMode field decides whether a later SM reply starts a multiplayer match or the
    /// single-player scene.
    /// </summary>
    public void playSoloGame() {
        isSoloMode = true;
        GlobalScript.isSoloMode = true;
		GlobalScript.isMapGame = false;
		GlobalScript.sceneManager.fadeViewIn (gameObject, GlobalScript.SceneNames.MapScene.ToString());
	}

    /// <summary>
    /// Destroys child 0 of parentPanel, which relies on the lobby still being the first child when
    /// the 0.3 s delay ends.
    /// </summary>
    IEnumerator removeLobby()
    {
        yield return new WaitForSeconds(0.3f);
        Destroy(GlobalScript.sceneManager.parentPanel.transform.GetChild(0).gameObject);
    }

	public void openNotificaitonView() {
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin(lobbyPanel);
			return;
		} 
		if (!blurEffect.enabled) {
			inLobby = false;
			PlayerPrefs.SetInt("TutNotification", 1);
			PlayerPrefs.Save();
			GlobalScript.sceneManager.drawView ("NotificationView", true);
		}
	}

	public void goToInviteView () {
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin(lobbyPanel);
			return;
		} 

		if (!blurEffect.enabled) {
			inLobby = false;
			GlobalScript.sceneManager.drawView ("inviteFriendsView", true);


		}
	}
	public void openStoreView () {
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin(lobbyPanel);
			return;
		} 

		if (!blurEffect.enabled) {
			inLobby = false;
			PlayerPrefs.SetInt("TutStore", 1);
			PlayerPrefs.Save();
			GlobalScript.fromSceneId = (int)GlobalScript.SceneNames.LobbyScene;
			GlobalScript.sceneManager.drawView ("newStore", true);

		}
	}

	
	/// <summary>
	/// Builds one Toggle cell per language and registers it in the shared ToggleGroup, so only one
	/// cell can be on. Each listener captures its own cell and languageId, because both are
	/// declared inside the loop.
	/// </summary>
	private void drawLanguages(SFSArray languages){
		languageLoading.gameObject.SetActive (false);
		int count = languages.Size ();
		for (int i= 0; i<count; i++) {
			SFSObject tmpObj = (SFSObject)languages.GetSFSObject (i);
			string name = tmpObj.GetUtfString ("name");
			string ic =  tmpObj.GetLong("ic").ToString();
			string languageId =  tmpObj.GetInt("id").ToString();
			
			print("language name : "+name + " icCurrent "+ic + " lang id " + languageId);
			
			Toggle cell = Instantiate(Resources.Load<Toggle>("LanguageCell"));
			cell.transform.SetParent(languageCellsPanel.transform, false);
			
			group.RegisterToggle (cell);
			cell.group = group;
			cell.transform.localScale = new Vector3 (1f, 1f, 1f);
			// Value changes that arrive while appeared is true are ignored. Later clicks store the
			// cell's label as newLanguage, which the UL reply compares with the current language.
			cell.GetComponent<Toggle>().onValueChanged.AddListener(delegate {
				if(!appeared){
					newLanguage = cell.GetComponentInChildren<Text>().text;
					onCheckBoxClick(cell.GetComponentInChildren<Text>().text, cell.GetComponent<Toggle>().isOn,languageId);
				}
			});
			
			Text[] tmpText = cell.gameObject.GetComponentsInChildren<Text>();
			// The first Text in the cell gets the language name, and the third Image gets the flag
			// loaded from Resources by language id. This depends on the child order of the prefab.
			tmpText[0].text = name;
			
			Image [] tmpImg = cell.gameObject.GetComponentsInChildren<Image>();
			tmpImg[2].sprite = Instantiate (Resources.Load<Sprite>(languageId));
			
			
		}
		appeared = false;
		
	}
	/// <summary>
	/// A ToggleGroup switch fires two value-change events, one for the cell turned off and one for
	/// the cell turned on. Starting at 1, the first event sends UL and sets 0, the second only
	/// raises the value back to 1, and the next click sends again. The request carries the language
	/// id and whether the player is a guest.
	/// </summary>
	public void onCheckBoxClick(string name, bool value, string id) {
	
		print ("languageSelected " + languageSelected);
		if (languageSelected == 1) {
			languageSelected = 0;
			languageLoading.gameObject.SetActive (true);
			print ("nlid " + id);
			SFSObject obj = new SFSObject ();
			obj.PutUtfString ("nlid", id);
			if (GlobalScript.isGuestLogin) {
				obj.PutBool ("ig", true);
			} else {
				obj.PutBool ("ig", false);
			}
			sfsFox.Send (new ExtensionRequest ("UL", obj));
			
			Debug.Log("Button: " + name + " is set to: " + value);
		} else {
			languageSelected ++;
		}
		
		
	}
	
	/// <summary>
	/// Plays the reverse animation and hides the language view 0.3 s later.
	/// </summary>
	private void closeCanvas(){
		languageView.GetComponent<Animator> ().Play ("LanguageReverseAnimation");
		StartCoroutine (dismissLanguageView ());
	}
	
	private IEnumerator dismissLanguageView(){
		yield return new WaitForSeconds (0.3f);
		languageView.gameObject.SetActive (false);
	}

	/// <summary>
	/// Dispatches server replies by their cmd string through a chain of if-else tests, so only the
	/// first matching branch runs.
	/// </summary>
	public void OnExtensionResponse (BaseEvent e) {
		print ("e " + e);
		if (e.Params["cmd"].Equals("GNC")){
			SFSObject Obj =  (SFSObject)e.Params["params"];
			print(" GNC Obj is : "  + Obj.GetDump());
			int count = Obj.GetInt("nc");

			// A positive count shows the badge with the number. Zero or less hides the badge and
			// shows NotificationTextBG.
			if(count > 0){
				NotificaitonText.text = count.ToString();
				NotificationONButton.gameObject.SetActive (true);
			}else{
				NotificationONButton.gameObject.SetActive (false);
				NotificationTextBG.gameObject.SetActive (true);
			}

		}else if (e.Params["cmd"].Equals ("GL")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print ("GL Obj is " + Obj.GetDump ());
			SFSArray languages = (SFSArray)Obj.GetSFSArray ("rsp");
			drawLanguages (languages);
		} else if (e.Params ["cmd"].Equals ("UL")) {
			if (!GlobalScript.selectedLanguage.Equals (newLanguage)) {
				print ("updateed language ... " + GlobalScript.selectedLanguage + " and the new " + newLanguage);
				GlobalScript.sendAnalyticsLog (AnalyticsData.LANGUAGE_CHANGED, GlobalScript.selectedLanguage.ToLower (), newLanguage.ToLower (), "Guest Language Popup");
			}
			
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print ("UL Obj is languae " + Obj.GetDump ());
			
			
			if (!GlobalScript.selectedLanguage.Equals (newLanguage)) {
				
				PlayerPrefs.SetString("lastSelectedLanguage",newLanguage);
				PlayerPrefs.Save();
				GlobalScript.updateLocalization (newLanguage);
				
				GlobalScript.setLocalizedText(notificationText, "Key.Notifications",GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(top10Text, "Key.Top10" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(inviteText, "Key.Invite" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(storeText, "Key.Store" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(createQuestionText, "Key.Free" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(createQuestionText1, "Key.Coins" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(settingsText, "Key.Settings" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(lobbyChallengeText, "Key.LobbyChallengeText" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(lobbyMultiPlayText, "Key.LobbyMultiPlayText" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(lobbySoloModeText, "Key.LobbySoloModeText" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(mapText, "Key.MapText" ,GlobalScript.currentLanguagesValues);
				GlobalScript.setLocalizedText(selectLanguageText, "Key.SelectLanguage",GlobalScript.currentLanguagesValues);
				GlobalScript.selectedLanguage = newLanguage;
				
			}
			sfsFox.Send (new ExtensionRequest ("GPD", new SFSObject ()));
		} else if (e.Params ["cmd"].Equals ("GPD")) {
			// Replaces the shown name and GlobalScript.playerName with the server value un, then
			// closes the language view. This ends the UL, GPD chain started by a language click.
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" GPD Obj is : " + Obj.GetDump ());
			guestPlayerNameText.text = Obj.GetUtfString ("un");
			GlobalScript.playerName = Obj.GetUtfString ("un");
			closeCanvas ();		
		} else if (e.Params ["cmd"].Equals ("GSP")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" GSP Obj is : " + Obj.GetDump ());
			
			//SENDER DATA
			onlineServerId = Obj.GetInt ("sid");
			
			//RECEIVER DATA
			if (Obj.GetInt ("imf") == 1) {//IS MY FRIEND
				onlinePopupAddButton.gameObject.SetActive (false);
			} else if (Obj.GetInt ("imf") == 2 || Obj.GetInt ("imf") == 3) {//PENDING
				onlinePopupAddButton.gameObject.SetActive (true);
				onlinePopupAddButton.image.sprite = pendingImageSprite;
				onlinePopupAddButton.interactable = false;
			} else if (Obj.GetInt ("imf") != -1) {//ADD TO FRIEND
				onlinePopupAddButton.gameObject.SetActive (true);
				onlinePopupAddButton.image.sprite = defaultAddSprite;
				onlinePopupAddButton.interactable = true;
			}
			
		} else if (e.Params ["cmd"].Equals ("CH") || e.Params ["cmd"].Equals ("SWS")) {
			SFSObject responseObj = (SFSObject)e.Params ["params"];
			if (responseObj.Size () != 0) {
				string sentCmd = string.Empty;
				string titleText = string.Empty;
				if (e.Params ["cmd"].Equals ("CH")) {
					sentCmd = "RCH";
					titleText = "Key.ChallengeYou";
				} else if (e.Params ["cmd"].Equals ("SWS")) {
					sentCmd = "RWS";
					titleText = "Key.ChallengeToWaiting";
				}
				// Without rsp, the challenger data is read from god. A panel is built only when no
				// challenge panel exists, under the blur panel if blur is on.
				if (!responseObj.ContainsKey ("rsp")) {
					SFSObject Obj = (SFSObject)responseObj.GetSFSObject ("god");
					string nameText = Obj.GetUtfString ("ufn");
					string playerImage = Obj.GetUtfString ("av");
					int sid = Obj.GetInt ("sid");
					int fid = Obj.GetInt ("fid");
					if (GlobalScript.challengePanel == null) {
						Image challengeObj;
						if (blurEffect.enabled) {
							challengeObj = GlobalScript.loadChallengeView (GlobalScript.sceneManager.blurPanel, nameText, playerImage, defaultImage, sid, fid, titleText);
						} else {
							challengeObj = GlobalScript.loadChallengeView (lobbyPanel, nameText, playerImage, defaultImage, sid, fid, titleText);	
						}
						Button[] challengeButtons = challengeObj.gameObject.GetComponentsInChildren<Button> ();
						StartCoroutine (GlobalScript.coDownloadImage (GlobalScript.challengerImage, Obj.GetUtfString ("av"), 2, GlobalScript.defaultMaleImage));
						
						// The challenge panel is removed after 30 s if neither button has been
						// pressed.
						StartCoroutine (destroyToastChallenge (GlobalScript.challengePanel));
						
						
						// Accept and reject are the first two Buttons in the panel's child order.
						// Their lambdas capture sentCmd and sid and send 1 or 0 through
						// acceptChallenge.
						Button acceptButton = challengeButtons [0];
						Button rejectButton = challengeButtons [1];
						acceptButton.onClick.AddListener (() => {
							print ("challenge accepted " + sentCmd);
							GlobalScript.acceptChallenge (sentCmd, sid, 1);
							StartCoroutine (destroyToast (GlobalScript.challengePanel));
							
						});
						rejectButton.onClick.AddListener (() => {
							print ("challenge rejected " + sentCmd);
							GlobalScript.acceptChallenge (sentCmd, sid, 0);
							StartCoroutine (destroyToast (GlobalScript.challengePanel));
						});
					} else {
						print ("challenge panel is null");
					}
				} else if (responseObj.ContainsKey ("msg")) {
					Image toastApprovalObj = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.PlayerNoAvailable"]);
					GlobalScript.removeWarningPopup (toastApprovalObj);
				}
					
			} else {
				GlobalScript.isDefaultWaitingScene = false;
				GlobalScript.isWaitingForAccept = true;
				StartCoroutine (goToGameScene (0.3f));
			}
		} else if (e.Params ["cmd"].Equals ("SM")) {
			SFSObject Obj = ((SFSObject)e.Params ["params"]);
			print ("Obj SM  " + Obj.GetDump ());
			
			// The whole payload is kept for the game scene. god holds the opponent data, wps the
			// weapons and gcid this player's colour id.
			GlobalScript.gameSceneSFSobject = Obj;

			SFSObject opponentData = (SFSObject)Obj.GetSFSObject ("god");
			GlobalScript.weaponsArr = (SFSArray)Obj.GetSFSArray ("wps");
			GlobalScript.player2Name = opponentData.GetUtfString ("ufn");
			GlobalScript.playerColorId = Obj.GetInt ("gcid");
			if(!isSoloMode){
				GlobalScript.player2Image = opponentData.GetUtfString ("av");
				// With colour id 1 the opponent's avatar is downloaded and an accepted toast is
				// shown. In every multiplayer case the game scene opens after 1 s.
				if (GlobalScript.playerColorId == 1) {
					StartCoroutine (GlobalScript.coDownloadImage (GlobalScript.challengerImage, GlobalScript.player2Image, 2, GlobalScript.defaultMaleImage));
					MessagesPopupsPanel.gameObject.SetActive (true);
					Image toastApprovalObj1 = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ChallengeAccepted"]);
					GlobalScript.removeWarningPopup (toastApprovalObj1);
				}
				GlobalScript.player2Title = opponentData.GetUtfString ("ut");
				StartCoroutine (goToGameScene (1));
			}else{
			
				GlobalScript.sceneManager.fadeViewIn (this.gameObject, GlobalScript.SceneNames.SingleModeScene.ToString());
			}
			
		} else if (e.Params ["cmd"].Equals ("PUR")) {
			PlayerPrefs.SetInt("hasOldStorePackage",0);
			PlayerPrefs.Save (); 
		} else if (e.Params ["cmd"].Equals ("RCH")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" RCH Obj is : " + Obj.GetDump ());
			
			// Hides any open challenge panel. A msg value is shown as is; otherwise a false cha
			// shows the rejected toast.
			if(GlobalScript.challengePanel != null){
				GlobalScript.challengePanel.gameObject.SetActive(false);
			}
			if(Obj.ContainsKey("msg")){
				Image toastApprovalObj = GlobalScript.showPopupToast (Obj.GetUtfString ("msg"));
				GlobalScript.removeWarningPopup (toastApprovalObj);
			}else{
				bool chaStatus = Obj.GetBool("cha");
				if(!chaStatus){
					Image toastApprovalObj = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.ChallengeRejected"]);
					GlobalScript.removeWarningPopup (toastApprovalObj);
				}
			}
			
			LoadingObj.gameObject.SetActive(false);		
		} else if (e.Params ["cmd"].Equals ("SFR")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print ("Obj is " + e.Params ["cmd"] + " " + Obj.GetDump ());
			bool status = Obj.GetBool ("rsp");
			if (status) {
				GlobalScript.sendAnalyticsLog (AnalyticsData.LOBBY_FRIEND_ADDED, "friend added", "friend added", string.Empty);
			}
		} else if (e.Params ["cmd"].Equals ("LFP")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print ("LFP is " + Obj.GetDump ());
			// The server message is always shown. On success, 20 coins are shown as the reward and
			// the Facebook token is cleared.
			bool success = Obj.GetBool ("rsp");
			string msg = Obj.GetUtfString ("msg");
			print ("Facebook like message :  " + msg);
			LoadingObj.gameObject.SetActive (false);
			Image toastApprovalObj = GlobalScript.showPopupToast (msg);
			GlobalScript.removeWarningPopup (toastApprovalObj);
			if (success) {
				//show panel
				GlobalScript.showRewardPanel (GlobalScript.sceneManager.toastsPanel, Instantiate (Resources.Load<Sprite> ("coins")), 20);
				facebookToken = string.Empty;
			}
		} else if (e.Params ["cmd"].Equals ("FTA")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print ("FTA is " + Obj.GetDump ());
			bool success = Obj.GetBool ("rsp");
			string msg = Obj.GetUtfString ("msg");
			print ("Twitter like message :  " + msg);
			LoadingObj.gameObject.SetActive (false);
			Image toastApprovalObj = GlobalScript.showPopupToast(msg);
			GlobalScript.removeWarningPopup(toastApprovalObj);
			
			// On success, the new coin total is read from this player's pt variable and saved to
			// the title bar, GlobalScript and PlayerPrefs. Then the 20-coin reward is shown and
			// both Twitter tokens are cleared.
			if (success) {
				string newPoints = sfsFox.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
				titleBar.GetComponent<titleBarScript>().Coins.text = GlobalScript.formatString(newPoints);
				GlobalScript.playerPoints = newPoints;
				PlayerPrefs.SetString("playerPoints",GlobalScript.playerPoints);
				PlayerPrefs.Save();
				GlobalScript.showRewardPanel (GlobalScript.sceneManager.toastsPanel, Instantiate (Resources.Load<Sprite> ("coins")), 20);
				twitterAccessToken = string.Empty;
				twitterSecretToken = string.Empty;
			}
		} else if (e.Params ["cmd"].Equals ("BW")) {
			Image toastApprovalObj = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.UserChatWarning"]);
			GlobalScript.removeWarningPopup (toastApprovalObj);
		} else if (e.Params ["cmd"].Equals ("BN")) {
			Image toastApprovalObj = GlobalScript.showPopupToast (GlobalScript.currentLanguagesValues ["Key.UserChatBanned"]);
			GlobalScript.removeWarningPopup (toastApprovalObj);
		} 
		else if (e.Params ["cmd"].Equals ("SFR")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print ("Obj is " + e.Params ["cmd"] + " " + Obj.GetDump ());
			
			GlobalScript.sendAnalyticsLog (AnalyticsData.LOBBY_FRIEND_ADDED, "friend added", "friend added", string.Empty);
			
		} 
		//FOLLOWING
		else if (e.Params ["cmd"].Equals ("FIS")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" FIS Obj is : " + Obj.GetDump ());
			
			// Shows the popup, loads the avatar into the Image three children deep, and removes
			// the popup after 4 s.
			Image onlinePlayerPopup = GlobalScript.showOnlinePopup(lobbyPanel,Obj);
			Image playerObj = onlinePlayerPopup.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
			StartCoroutine (GlobalScript.coDownloadImage (playerObj, Obj.GetUtfString ("av"), 2, GlobalScript.defaultMaleImage));
			StartCoroutine (removeOnlinePopup (onlinePlayerPopup));
		} else if (e.Params ["cmd"].Equals ("GE")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" GE Obj is : " + Obj.GetDump ());
			GlobalScript.showToastText (lobbyPanel, Obj.GetUtfString ("msg"));			
		} else if (e.Params ["cmd"].Equals ("REFR")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" REFR Obj is : " + Obj.GetDump ());
			string ufn = Obj.GetUtfString ("ufn");
			string av = Obj.GetUtfString ("av");
			string giftMessage =  Obj.GetUtfString ("msg");
			int fid = Obj.GetInt ("fid");
			// The id value is passed as sid; the avatar sits four children deep in the request
			// popup.
			int sid = Obj.GetInt ("id");
			Image FRPopup = GlobalScript.drawFriendRequestPopup (lobbyPanel,ufn,sid,fid,giftMessage);
			Image playerObj = FRPopup.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
			StartCoroutine (GlobalScript.coDownloadImage (playerObj, av, 2, GlobalScript.defaultMaleImage));
		} else if (e.Params ["cmd"].Equals ("RTN")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" RTN Obj is : " + Obj.GetDump ());
		} else if (e.Params ["cmd"].Equals ("RFR")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" RFR Obj is : " + Obj.GetDump ());
			// Only the message is shown; fa is read but the toast doesn't depend on it.
			bool friendRequest = Obj.GetBool ("fa");
			string message = Obj.GetUtfString ("msg");
			Image toastApprovalObj = GlobalScript.showPopupToast(message);
			GlobalScript.removeWarningPopup(toastApprovalObj);
		} else if (e.Params ["cmd"].Equals ("RG")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" RG Obj is : " + Obj.GetDump ());
			// drawGiftReceivedPanel can return null, and then no avatar is loaded.
			Image FRPopup = GlobalScript.drawGiftReceivedPanel (lobbyPanel,Obj);
				
			if(FRPopup!=null){
				Image playerObj = FRPopup.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
				StartCoroutine (GlobalScript.coDownloadImage (playerObj, Obj.GetUtfString ("av"), 3, GlobalScript.defaultMaleImage));
			}
		} else if (e.Params ["cmd"].Equals ("QG")) {
			SFSObject Obj = (SFSObject)e.Params ["params"];
			print (" QG Obj is : " + Obj.GetDump ());
			Image FRPopup = GlobalScript.drawGiftReceivedAction(lobbyPanel,Obj);
			Image playerObj = FRPopup.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>();
			StartCoroutine (GlobalScript.coDownloadImage (playerObj, Obj.GetUtfString ("av"), 3, GlobalScript.defaultMaleImage));
		}else if(e.Params["cmd"].Equals("SH")){
			SFSObject Obj = (SFSObject)e.Params["params"];
			print(" Sh Obj is : " + Obj.GetDump());
		}else if(e.Params["cmd"].Equals("NCE")){
            Debug.Log("show the popup");
            SFSObject Obj = (SFSObject)e.Params["params"];
            print(" NCE Obj is : " + Obj.GetDump());
            // invite and video go to the no-coin panel. msg is only logged.
            int invite = Obj.GetInt("invite");
            int video = Obj.GetInt("video");
            string msg = Obj.GetUtfString("msg");
            Debug.Log("message" + msg);
            noCoin = GlobalScript.showPopupNoCoinPanel(invite,video);
			GlobalScript.sendAnalyticsLog (AnalyticsData.NOCOINENOUGH_SHOW, "no coin enough popup", "show", "lobby");
        }
        else if(e.Params["cmd"].Equals("CPU"))
        {
            SFSObject Obj = (SFSObject)e.Params["params"];
            Debug.Log("PCR res : " + Obj.GetDump());
			GlobalScript.showCongratulationPopup (Obj);
        }
        else if(e.Params["cmd"].Equals("NUL"))
        {
            Debug.Log("start and end ");
            SFSObject Obj = (SFSObject)e.Params["params"];
            // Only msg is shown. type is only logged.
            string type = Obj.GetUtfString("type");
            Debug.Log("start or end" + type);
          
            string msg = Obj.GetUtfString("msg");
            Debug.Log("msg" + msg);
			GlobalScript.showPopupToast(msg);
        }
        else if (e.Params["cmd"].ToString().ToLower().Equals("sos")) {
            SFSObject Obj = (SFSObject)e.Params["params"];
            print("SOS is " + Obj.GetDump());
            string msg = Obj.GetUtfString("msg");
            videoLoadingBar.gameObject.SetActive(false);
			GlobalScript.showRewardPanel (GlobalScript.sceneManager.toastsPanel, Instantiate (Resources.Load<Sprite> ("coins")), GlobalScript.VideoValue);
        }
        else if (e.Params["cmd"].Equals("USI"))
        {
            SFSObject Obj = (SFSObject)e.Params["params"];
            Debug.Log("USI res : " + Obj.GetDump());

            // Only bmin, bmax and bscore are kept and drawn. The r values, interval and new_score
            // are only logged. Guests get the title bar hidden instead.
            int RScore = Obj.GetInt("rscore");
            Debug.Log("r score " + RScore);

            int Rmin = Obj.GetInt("rmin");
            Debug.Log("r min " + Rmin);

            int Rmax = Obj.GetInt("rmax");
            Debug.Log("r max " + Rmax);

            int interval = Obj.GetInt("interval");
            Debug.Log("r interval " + interval);

            int bmin = Obj.GetInt("bmin");
			barMin = bmin;
            Debug.Log("b min " + bmin);

            int bmax = Obj.GetInt("bmax");
            Debug.Log("b max " + bmax);
			barMax = bmax;

            int bscore = Obj.GetInt("bscore");
            Debug.Log("b score " + bscore);
			barScore = bscore;

            bool newScore = Obj.GetBool("new_score");
            Debug.Log("new score " + newScore);
			if (GlobalScript.isGuestLogin) {
				titleBar.gameObject.SetActive(false);
			}else{
				titleBar.GetComponent<titleBarScript>().lobbyBar(bmin,bmax,bscore,0,1);
			}
        }
	}


	public void showVideoSDK(){

		// The click is logged before the guest check, so guest clicks are counted too. The loading
		// bar stays up until the sos reply or loadingFinished hides it.
		GlobalScript.sendAnalyticsLog (AnalyticsData.CLICKED_WATCHVIDEO_LOBBY, "watch video ", "clicked", "lobby");
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin (lobbyPanel);
		} else {
			watchVideo = true;
			videoLoadingBar.gameObject.SetActive (true);
			GlobalScript.showVideo (false, null);
		}
	}
	
	
	private IEnumerator removeOnlinePopup (Image onlinePlayerPopup) {
		yield return new WaitForSeconds (4f);
		GlobalScript.removeOnlinePopup (onlinePlayerPopup);
	}
	/// <summary>
	/// isDefaultWaitingScene is cleared before playGame, so playGame skips the tutorial branch and
	/// goes to startGameScene, which still needs blur to be off.
	/// </summary>
	private IEnumerator goToGameScene (float seconds) {		
		yield return new WaitForSeconds(seconds);
		GlobalScript.isDefaultWaitingScene = false;
		sfsFox.Send (new LeaveRoomRequest (room));
		playGame ();
	}

    /// <summary>
    /// Logs the solo start, then fades this view out to the single-player scene.
    /// </summary>
    private IEnumerator goToSoloMode() {		
		yield return new WaitForSeconds(0);
		GlobalScript.sendAnalyticsLog ("Lobby To Solo Game", string.Empty, string.Empty, string.Empty);

		GlobalScript.sceneManager.fadeViewIn (this.gameObject, GlobalScript.SceneNames.SingleModeScene.ToString());
	}

	private IEnumerator destroyToast (Image toastObj) {		
		yield return new WaitForSeconds (0.25f);
		GlobalScript.removePopupToast (toastObj);
		toastObj = null;
		removeFromViewPopups (toastObj);
	}
	
	/// <summary>
	/// Holds a challenge panel for 30 s before removing it, which is the time limit for answering.
	/// </summary>
	private IEnumerator destroyToastChallenge(Image toastObj){
		yield return new WaitForSeconds (30f);
		GlobalScript.removePopupToast (toastObj);
		toastObj = null;
		removeFromViewPopups (toastObj);
	}



	/// <summary>
	/// Drops every reference to the connection, including the shared GlobalScript.sfs and its
	/// Caller. It sets disconnected so FixedUpdate doesn't start a second connection-lost sequence.
	/// </summary>
	void OnConnectionLost (BaseEvent e) {
		print ("guestPopupAppeared IN LOBBY " + GlobalScript.guestPopupAppeared);
		smartfoxStarted = false;
		print ("connection lost "+(string)e.Params["reason"]);
		GlobalScript.sfs.Caller = null;
		GlobalScript.sfs = null;
		sfsFox = null;
		disconnected = true;
			Image toastApprovalObj = GlobalScript.showPopupToast(GlobalScript.currentLanguagesValues ["Key.ConnectionLost"]);
			GlobalScript.removeWarningPopup (toastApprovalObj);
			StartCoroutine(goConnectionIsLost());
	}

	/// <summary>
	/// After 1 s, guests return to the login scene. Other players set isOldConnection and move to
	/// SilentScene.
	/// </summary>
	IEnumerator goConnectionIsLost () {
		inLobby = false;
		yield return new WaitForSeconds (1);
		if(sfsFox != null){
			sfsFox.Send (new LeaveRoomRequest (room));
		} 
		
		if(GlobalScript.isGuestLogin){
			GlobalScript.sceneManager.fadeViewIn (this.gameObject,GlobalScript.SceneNames.LoginScene.ToString());
		}else{
			GlobalScript.isOldConnection = true;
			GlobalScript.sceneManager.fadeViewIn (this.gameObject, GlobalScript.SceneNames.SilentScene.ToString());
		}
	}

	/// <summary>
	/// Opens the popup panel and shows the admin message as a warning toast that GlobalScript
	/// removes.
	/// </summary>
	void OnADMIN_MESSAGE (BaseEvent evt) {
		Debug.Log("ON ADMIN MESSAGE : " + (string)evt.Params["message"]);
		MessagesPopupsPanel.gameObject.SetActive(true);
		Image adminMessageObj = GlobalScript.showPopupToast ((string)evt.Params["message"]);
		GlobalScript.removeWarningPopup (adminMessageObj);
	}

	/// <summary>
	/// Destroys the given message panel after 3 s and hides the popup panel.
	/// </summary>
	IEnumerator removeAdminMessage (Image messagePanel) {
		yield return new WaitForSeconds (3f);
		DestroyObject(messagePanel.gameObject);
		MessagesPopupsPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Disconnects from the server when the app quits, if a connection is still referenced.
	/// </summary>
	void OnApplicationQuit () {
		//CODE FOR LOGOUT 
		print ("Application quit");
		if(sfsFox != null){
			sfsFox.sfs.Disconnect ();
		}
	}

	public void openGameLevelsScene () {
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin(lobbyPanel);
			return;
		}else{
			if (!mapButtonClicked) {
				mapButtonClicked = true;
				GlobalScript.sceneManager.fadeViewIn (this.gameObject, GlobalScript.SceneNames.MapScene.ToString());
			}
		}
	}


	/// <summary>
	/// Stores the joined room in this component and in GlobalScript and caches its user list for
	/// OnUserEnterRoom and OnUSER_EXIT_ROOM. The scroll panel opens only when the list holds more
	/// than one user.
	/// </summary>
	void onRoomJoin(BaseEvent evnt){
		print ("event : "+evnt.Params["room"]);
		room = (Room)evnt.Params["room"];
		GlobalScript.room = room;
		GlobalScript.userList = room.UserList;
		print ("ONROOMJON " + GlobalScript.userList.Count);
		dyanamicScroll.InitializeList(room.UserList);
		print ("dyanamicScroll.gridLayout.transform.childCount " + dyanamicScroll.gridLayout.transform.childCount);
		if((GlobalScript.userList.Count-1) > 0){
			scrollPanelImage.gameObject.SetActive(true);
			onlinePlayersCountLabelText.gameObject.SetActive(true);
			onlinePlayersCountText.gameObject.SetActive(true);
			onlinePlayersCountText.text = dyanamicScroll.gridLayout.transform.childCount.ToString();
			scrollPanelImage.GetComponent<Animator>().speed = 1;
			scrollPanelImage.GetComponent<Animator>().Play("ShowFriendsScrollClip");
			onlinePlayersCountLabelText.text = GlobalScript.currentLanguagesValues ["Key.PlayerOnline"];
		}
	}


	/// <summary>
	/// Resets the challenge button for the new popup and reads the player's dbid user variable. The
	/// flag sprite changes only when prefab isn't null, so otherwise the previous flag stays. The
	/// GSP reply sets up the add button and onlineServerId.
	/// </summary>
	public void openOnlinePlayersProfile (User user, string name, Sprite prefab, Sprite avatar) {
		if (GlobalScript.isGuestLogin) {
			GlobalScript.drawGuestLogin(lobbyPanel);
			return;
		} 
			onlinePlayerPopupImage.gameObject.SetActive(true);
			onlinePlayerPopupImage.GetComponent<Animator>().Play("LikePopupShowing");
			onlinePopupChallengeButton.image.sprite = defaultChallengeSprite;
			onlinePopupChallengeButton.interactable = true;
			challengeButtonClicked = false;
			onlineClickedId = user.GetVariable("dbid").GetIntValue();
			onlinePopupPlayerImage.sprite = avatar;
			onlinePopupText.text = name;
			
			if (prefab != null) {
				onlinePopupFlagImage.sprite = prefab;
			}
			
			SFSObject obj1 = new SFSObject();
			obj1.PutInt("oid",onlineClickedId);
			sfsFox.Send (new ExtensionRequest ("GSP", obj1));

	}

	/// <summary>
	/// A user who is already listed gets their scroll element removed and added again. A new user
	/// is added to the list, and Distinct drops any duplicate entries. The name is read from ufn,
	/// falling back to un, but is only logged.
	/// </summary>
	void OnUserEnterRoom(BaseEvent evt) {
		print("OnUserEnterRoom event : " + evt.Params);
		User user = (User)evt.Params["user"];
		if (GlobalScript.userList.Contains(user)) {
			print("Player has already added " + user.Name);
			dyanamicScroll.RemoveElementFromList(user);
			dyanamicScroll.AddNewElement(user);
		} else {
			GlobalScript.userList.Add(user);
			GlobalScript.userList = GlobalScript.userList.Distinct().ToList<User>();

			string name = string.Empty;
			if (user.ContainsVariable("ufn")) {
				name = user.GetVariable("ufn").GetStringValue();
			} else {
				name = user.GetVariable("un").GetStringValue();
			}
			print("User Name : " + name);
			scrollPanelImage.gameObject.SetActive(true);
			dyanamicScroll.AddNewElement(user);
			onlinePlayersCountLabelText.gameObject.SetActive(true);
			onlinePlayersCountText.gameObject.SetActive(true);
			onlinePlayersCountText.text = dyanamicScroll.gridLayout.transform.childCount.ToString();
			if (dyanamicScroll.gridLayout.transform.childCount >= 0) {
				scrollPanelImage.GetComponent<Animator>().speed = 1;
				scrollPanelImage.GetComponent<Animator>().Play("ShowFriendsScrollClip");
			}
		}
	}

	/// <summary>
	/// When this player is the one removed, the cached room is cleared and the room is joined
	/// again; onRoomJoin then rebuilds the list. The leaving user is removed either way.
	/// </summary>
	void OnUSER_EXIT_ROOM (BaseEvent evt) {
		User user = (User)evt.Params["user"];
		if (user.ContainsVariable ("ufn")) {
			print("OnUSER_EXIT_ROOM event : " + user.GetVariable ("ufn").GetStringValue ());
		} else {
			print ("OnUSER_EXIT_ROOM event : " + user.GetVariable ("un").GetStringValue());
		}

		if (user.IsItMe)
		{
			print("I have been removed from LobbyRoom");
			GlobalScript.room = null;
			sfsFox.Send (new JoinRoomRequest (GlobalScript.onlineRoomName));
		}

		dyanamicScroll.RemoveElementFromList(user);
		GlobalScript.userList.Remove(user);
		onlinePlayersCountText.text = dyanamicScroll.gridLayout.transform.childCount.ToString();
		// An empty grid hides the counters, plays the remove animation and hides the count text
		// 0.3 s later.
		if (dyanamicScroll.gridLayout.transform.childCount == 0) {
			scrollPanelImage.gameObject.SetActive(true);
			onlinePlayersCountLabelText.gameObject.SetActive(false);
			onlinePlayersCountText.gameObject.SetActive(false);
			scrollPanelImage.GetComponent<Animator>().Play("RemoveFriendsScrollClip");
			Invoke ("closeConnectedPlaersPanel", .3f);
		}
	}

	/// <summary>
	/// Shows the push payload as an admin message that GlobalScript removes.
	/// </summary>
	public void pushNotificationResponse (string response) {
		print ("push notification response " + response);
		Image adminMessageObj = GlobalScript.drawAdminMessage (lobbyPanel, response);
		GlobalScript.removeWarningPopup(adminMessageObj);
		
	}
	
	/// <summary>
	/// Only the first changed variable is handled per event, checked in the order pt, scr, usl. A
	/// single update that changes several of them shows only the first.
	/// </summary>
	void OnUSER_VARIABLES_UPDATE(BaseEvent evt) {
		List<string> changedVars = (List<string>)evt.Params["changedVars"];
		if (changedVars.Contains ("pt")) {
			string newPoints = sfsFox.sfs.MySelf.GetVariable("pt").GetIntValue().ToString();
			print ("The updated poinst " + newPoints);
			GlobalScript.playerPoints = newPoints;
			titleBar.GetComponent<titleBarScript>().Coins.text = GlobalScript.formatString(newPoints);
			PlayerPrefs.SetString("playerPoints",GlobalScript.playerPoints);
			PlayerPrefs.Save();
		}else if(changedVars.Contains("scr")){
			// The reward shown is the score change. An old score of 120 and a new one of 150 show
			// +30. int.Parse throws if playerScore is empty.
			int oldScore = int.Parse(GlobalScript.playerScore);
			string newScore = sfsFox.sfs.MySelf.GetVariable("scr").GetIntValue().ToString();
			GlobalScript.playerScore = newScore;
			GlobalScript.showRewardPanel (GlobalScript.sceneManager.toastsPanel,Instantiate (Resources.Load<Sprite> ("experience")), int.Parse(newScore) - oldScore);
		} else if(changedVars.Contains ("usl")){
			// The reward shown is the change in hearts, so a drop from 5 to 3 passes -2.
			int oldusl = GlobalScript.heartsCount;
			int usl =sfsFox.sfs.MySelf.GetVariable ("usl").GetIntValue ();
			GlobalScript.heartsCount = usl;
			titleBar.GetComponent<titleBarScript>().Lives.text = usl.ToString();
			GlobalScript.showRewardPanel (GlobalScript.sceneManager.toastsPanel,Instantiate (Resources.Load<Sprite> ("hearts")), usl - oldusl);
		}
	}
	
	void OnPinPongRecieved (BaseEvent evt) {
		print ("ping bong .. " + evt);
	}
	/// <summary>
	/// Runs only while the guest login object exists. It prefers errorMessage, falls back to
	/// message, and sets alreadyLoggedIn.
	/// </summary>
	public void OnErrorMessage(BaseEvent evt){
		if (GlobalScript.guestLoginObj != null) {
			string msg;
			if(evt.Params["errorMessage"] != null){
				msg = evt.Params["errorMessage"].ToString();
			}else{
				msg = evt.Params["message"].ToString();
			}
			GlobalScript.alreadyLoggedIn = true;
			 print ("The error message lobby : " + msg);
		}
	}

}
