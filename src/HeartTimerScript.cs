/*
 * Shows a popup that counts down to the next heart and offers Facebook and Twitter sharing for
 * extra hearts. showPopoup fills the labels from a server SFSObject and starts the countdown,
 * which Update runs down each frame until it sends "GRH" to the server. A Facebook share sends
 * "soh" from the share callback once a post id comes back. A Twitter share sets isShareToTwitter,
 * and "soh" is sent when the app resumes from pause while that flag is still set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using Facebook.Unity;

using TwitterKit.Unity;


public class HeartTimerScript : MonoBehaviour
{
	public Image giftTimersPopupLayout;
	public Text timerPopupHoursLabelText, timerPopupMinutesLabelText, timerPopupHoursNumberText, timerPopupMinutesNumberText;
	public Text facebookExtraHeartsText, twitterExtraHeartsText, timerPopupNoLivesText, timerPopupBuyLivesText;
	public Text facebookExtraText, twitterExtraText, gotostoreText;
	/// <summary>
	/// Set by showPopoup; Update counts down only while this is true and clears it when the
	/// countdown ends, so "GRH" is sent once per popup.
	/// </summary>
	bool heartTimerStarted;
	DateTime heartEndDateTime, currentDateTime;
	public string ApiQuery = string.Empty;
	TimeSpan heartDuration;
	float heartTimerCount;
	SmartFoxConnection sfs;
	private string appLink = "http://share.example/hexa";
	bool isShareToTwitter;

	
	void Start ()
	{
		sfs = GlobalScript.sfs;
	}

	void Update ()
	{
		if (heartTimerStarted) {
			// heartEndDateTime and currentDateTime are only set in showPopoup, so this compares
			// the starting values. In practice the countdown ends when heartTimerCount drops to 1
			// second or less.
			if (heartEndDateTime > currentDateTime && heartTimerCount > 1) {
				heartTimerCount -= Time.deltaTime;
				var time = TimeSpan.FromSeconds(heartTimerCount);
				// Minutes and seconds are shown; the hours count in the minutes, e.g. 3725 seconds
				// shows as "62 : 05".
				timerPopupHoursNumberText.text = string.Format("{0:00} : {1:00}", (int)time.TotalMinutes, time.Seconds);
			} else {
				heartTimerStarted = false;
				sfs.Send(new Sfs2X.Requests.ExtensionRequest("GRH", new Sfs2X.Entities.Data.SFSObject()));
			}
		}
	}

	public void closeTimerPopup(){
		giftTimersPopupLayout.GetComponent<Animator>().Play("ReverseLikePopupShowing");
		Destroy(gameObject, 0.5f);
	}
	/// <summary>
	/// Expects int keys "fb_heart" and "tw_heart" and date strings "hrt" and "cd". The "hours" and
	/// "minutes" labels get the minute and second keys, which matches the mm : ss text that Update
	/// writes.
	/// </summary>
	public void showPopoup(Sfs2X.Entities.Data.SFSObject obj){

		giftTimersPopupLayout.gameObject.SetActive(true);
		facebookExtraHeartsText.text = "+" + obj.GetInt("fb_heart");
		twitterExtraHeartsText.text = "+" + obj.GetInt("tw_heart");
		giftTimersPopupLayout.GetComponent<Animator>().Play("LikePopupShowing");

		timerPopupHoursLabelText.text = GlobalScript.currentLanguagesValues["Key.Minute"];
		timerPopupMinutesLabelText.text = GlobalScript.currentLanguagesValues["Key.Second"];

		timerPopupNoLivesText.text = GlobalScript.currentLanguagesValues["Key.GainNewCoinsLabel"];
		facebookExtraText.text =GlobalScript.currentLanguagesValues["Key.ShareAndWin"];
		twitterExtraText.text =GlobalScript.currentLanguagesValues["Key.ShareAndWin"];
		gotostoreText.text = GlobalScript.currentLanguagesValues["Key.BuyNewLives"];
		string heartTime = obj.GetUtfString("hrt");
		string timeNow = obj.GetUtfString("cd");

		// Convert.ToDateTime parses with the current culture. For example, hrt 10:00:00 and cd
		// 09:58:30 give 90 seconds, which shows as "01 : 30".
		currentDateTime = Convert.ToDateTime(timeNow);
		DateTime heartDateTime = Convert.ToDateTime(heartTime);

		heartDuration = new TimeSpan ((heartDateTime - currentDateTime).Days, (heartDateTime - currentDateTime).Hours, (heartDateTime - currentDateTime).Minutes, (heartDateTime - currentDateTime).Seconds);
		heartEndDateTime = heartDateTime;
		heartTimerCount = (float)(heartDateTime - currentDateTime).TotalSeconds;
		// If hrt is not after cd, the count is 1 or less, so the next Update ends the timer and
		// sends "GRH" straight away.
		heartTimerStarted = true;

	}
	/// <summary>
	/// On the first tap FB.Init runs, OnLoginComplete logs in, and LoginCallback posts the feed.
	/// Once the SDK is initialized, the feed is posted directly.
	/// </summary>
	public void shareToFacebook(){

		if (FB.IsInitialized) {
			print ("FB is Initialized");
			FB.ActivateApp ();
			sendFeed ();
		} else {
			print ("FB is NOT Initialized");
			FB.Init (OnLoginComplete, OnHideUnity);
		}
	}

	private void OnLoginComplete() {
		var perms = new List<string>(){"user_friends,email,public_profile"};
		FB.LogInWithReadPermissions(perms, LoginCallback);
		FB.ActivateApp ();
	}

	private void OnHideUnity(bool isGameShown) {
	}

	void LoginCallback(ILoginResult result)
	{
		print("Hexa  facebook result is --> " + result.RawResult.ToString());
		if (result.Error != null) {
		} else {
			if (FB.IsLoggedIn) {
				sendFeed ();
			}
		}
	}

	/// <summary>
	/// Only a result with a non-empty PostId triggers the analytics event and the "soh" request. A
	/// cancelled share, an error, or a success without a post id is only logged.
	/// </summary>
	void Callback(IShareResult result)
	{
		if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
		{
			Debug.Log("ShareLink Error: " + result.Error);
		}
		else if (!String.IsNullOrEmpty(result.PostId))
		{
			GlobalScript.sendAnalyticsLog(AnalyticsData.LEAGUE_VIEW_SOCIAL_SHARE, "Map view", "Share facebook", "Map View");
			sfs.Send(new Sfs2X.Requests.ExtensionRequest("soh", new Sfs2X.Entities.Data.SFSObject()));
		
		
			Debug.Log("SHARE " + result.PostId);
		}
		else
		{
			// Share succeeded without postID
			Debug.Log("ShareLink success!");
		}
	}
	void sendFeed(){
		string imageLink = string.Empty;
		// Language codes other than en, ar, es and fr fall back to the English image.
		if(GlobalScript.currentLanguageCode.Equals("en")) {
			imageLink = "http://images.example/image_scores/img/share_en.png";
		} else if(GlobalScript.currentLanguageCode.Equals("ar")){
			imageLink = "http://images.example/image_scores/img/share_ar.png";
		} else if(GlobalScript.currentLanguageCode.Equals("es")){
			imageLink = "http://images.example/image_scores/img/share_sp.png";
		} else if(GlobalScript.currentLanguageCode.Equals("fr")){
			imageLink = "http://images.example/image_scores/img/share_fr.png";
		} else {
			imageLink = "http://images.example/image_scores/img/share_en.png";
		}

		FB.ShareLink(new Uri(appLink),
			GlobalScript.currentLanguagesValues["Key.ShareTitle"],
			GlobalScript.currentLanguagesValues["Key.SharingHexa"],
			new Uri(imageLink),
			callback: Callback);
	}
	public void goToStore(){
		GlobalScript.fromSceneId = (int)GlobalScript.SceneNames.MapScene;
		// The static flag is set before drawing the store view, so code elsewhere can tell the
		// store was opened from here.
		fromMap = true;
		GlobalScript.sceneManager.drawView("newStore",true);
	}
	public void shareToTwitter(){
		Twitter.Init();
		Twitter.LogIn(ShareLoginComplete,
			error =>
			{
				Debug.Log("code=" + error.code + " msg=" + error.message);
				LoginFailure(error);
			});
		// The flag is set right after calling LogIn. LoginFailure clears it, and
		// OnApplicationPause reads it.
		isShareToTwitter = true;
		GlobalScript.sendAnalyticsLog(AnalyticsData.LEAGUE_VIEW_SOCIAL_SHARE, "Map view", "Share Twitter", "Map View");
	}
	public void ShareLoginComplete(TwitterSession session)
	{
		isShareToTwitter = true;
		string imageLink = "http://images.example/image_scores/level.php?l=" + GlobalScript.playerLastLevel + "&lang=" + GlobalScript.currentLanguageCode;
	
		string scores = "League-eng";
		if (GlobalScript.currentLanguageCode.Equals("en")) {
			scores = "League-eng";
		} else if (GlobalScript.currentLanguageCode.Equals("ar")) {
			scores = "League-arb";
		} else if (GlobalScript.currentLanguageCode.Equals("es")) {
			scores = "League-span";
		} else if (GlobalScript.currentLanguageCode.Equals("fr")) {
			scores = "League-fre";
		} else {
			scores = "League-eng";
		}
	
		// Picks a per-language file under StreamingAssets, with English for any other code, and
		// attaches it to the tweet with the localized text and the app link.
		string localFile = Path.Combine(Application.streamingAssetsPath, scores);
	
		Twitter.Compose (session,
			localFile, GlobalScript.currentLanguagesValues["Key.SocialShare"], new string[]{ appLink },
			tweetId =>
			{
				Debug.Log("Tweet Success, tweetId = " + tweetId);
			},
			error =>
			{
				Debug.Log("Tweet Failed " + error.message);
				GlobalScript.showPopupToast(error.message);
			},
			() =>
			{
				Debug.Log("Compose cancelled");
			});
	}
	
	public void LoginFailure(ApiError error)
	{
		Debug.Log("code=" + error.code + " msg=" + error.message);
		GlobalScript.showPopupToast (error.message);
		isShareToTwitter = false;

	}
	public static bool fromMap = false;
	
	/// <summary>
	/// On resume (paused == false), a pending Twitter share sends "soh" once and clears the flag.
	/// The request does not wait on the tweet callbacks.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if (!paused) {
			if(isShareToTwitter) {
				isShareToTwitter = false;
				sfs.Send(new Sfs2X.Requests.ExtensionRequest("soh", new Sfs2X.Entities.Data.SFSObject()));
			}
		}
	}
}
