/*
 * Loads and plays a rewarded video through the Google Mobile Ads singleton, then tells the game
 * server that a video was watched. Start must run first, because it initializes the SDK, fetches
 * the singleton and subscribes the handlers. RequestRewardBasedVideo records which popup asked and
 * starts a load, and the loaded handler shows the ad at once. A reward, or a close after
 * completion, dismisses the no-coins popup and sends a "watch_video" request. A failed load or a
 * close releases the lobby and free-coins loading flags.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine.UI;

public class VideoAdsScript : MonoBehaviour {

	private RewardBasedVideoAd rewardBasedVideo;

	private string adUnitId = string.Empty;
    /// <summary>
    /// Stored for each request so the shared handlers know whether to dismiss popupObject;
    /// popupObject is only touched when this is true.
    /// </summary>
    private bool isFromNoCoinsPopup;
    private Image popupObject;
    private AdRequest request;
    /// <summary>
    /// Cleared when an ad loads and set by HandleOnAdCompleted; the close handler contacts the
    /// server only when it is true.
    /// </summary>
    private bool videoCompleted;

	public void Start()
	{
		string appId = "ca-app-pub-0000000000000000~0000000000";
		MobileAds.Initialize(appId);
		this.adUnitId = "ca-app-pub-0000000000000000/0000000000";
		this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
        this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        this.rewardBasedVideo.OnAdClosed += this.HandlerOnAdClosed;
    }

    /// <summary>
    /// Overwrites the stored popup context, so a second call before the first ad ends sends the
    /// dismissal to the newer popup.
    /// </summary>
    public void RequestRewardBasedVideo(bool isFromNoCoins, Image popupObj)
	{
        isFromNoCoinsPopup = isFromNoCoins;
        popupObject = popupObj;
        request = new AdRequest.Builder().Build();
        this.rewardBasedVideo.LoadAd(request, this.adUnitId);
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
	{
		string type = args.Type;
		double amount = args.Amount;
            print("User rewarded with: " + amount.ToString() + " " + type);
            if (isFromNoCoinsPopup)
            {
                // Plays the closing animation, then destroys the popup 0.15 seconds later.
                popupObject.GetComponent<Animator>().Play("ReverseLikePopupShowing");
                Destroy(popupObject.gameObject, 0.15f);
            }

            ISFSObject data = new SFSObject();
            data.PutUtfString("type", "watch_video");
            GlobalScript.sfs.Send(new ExtensionRequest("sos", data));
	}

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        Debug.Log("Ad is ready showing it now");
        // Reset before showing so a completion from an earlier video does not count for this ad's
        // close.
        videoCompleted = false;
        this.rewardBasedVideo.Show();
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
        Debug.Log("Ad Failed To Load"+ args.Message);
        // No close event follows a failed load, so the lobby and free coins stop waiting here.
        LobbyScene.loadingFinished = true;
        FreeCoinsScript.loadingFinished = true;
    }

    public void HandlerOnAdClosed(object sender, EventArgs args)
    {
        print("ad has been closed");
        // Set whether or not the video completed, so the lobby and free coins stop waiting either way.
        LobbyScene.loadingFinished = true;
        FreeCoinsScript.loadingFinished = true;

        if (videoCompleted)
        {
            if (isFromNoCoinsPopup)
            {
                popupObject.GetComponent<Animator>().Play("ReverseLikePopupShowing");
                Destroy(popupObject.gameObject, 0.15f);
            }

            ISFSObject data = new SFSObject();
            data.PutUtfString("type", "watch_video");
            GlobalScript.sfs.Send(new ExtensionRequest("sos", data));
        }
    }

    /// <summary>
    /// Records that playback reached the end, for HandlerOnAdClosed to read.
    /// </summary>
    public void HandleOnAdCompleted(object sender, EventArgs args)
    {
        UnityEngine.MonoBehaviour.print("HandleOnAdCompleted");
        videoCompleted = true;
    }
}
