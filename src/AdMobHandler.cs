/*
 * Runs the game's ads from one instance that is kept across scenes. In Start, unless the player
 * has removed ads (the "isAds" PlayerPrefs flag), it requests a bottom banner, an interstitial and
 * an AdMob rewarded video, using the Android ad unit IDs. Rewarded playback tries AdMob first and
 * falls back to the Unity Ads "rewardedVideo" placement, and either path adds 10 diamonds through
 * StoreHandler.Instance. Interstitials are shown only after several calls. The ad event handlers
 * reload closed or failed ads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;
using Facebook.Unity;

public class AdMobHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only, and any other copy returns early from Start.
    /// </summary>
    public static AdMobHandler Instance;

    /// <summary>
    /// Used only as the test device when enableTestMode is on.
    /// </summary>
    private string deviceID;

    public InterstitialAd interstitial;
    public BannerView bannerView;
    public RewardBasedVideoAd rewardBasedVideo;

    public bool enableTestMode;

    /// <summary>
    /// 0 means ads are on. OnRemoveAds sets it to 1, and it is read back from PlayerPrefs, so the
    /// banner and interstitial methods become no-ops. The reward video paths don't check it.
    /// </summary>
    [HideInInspector]
    public int isAds;		

    public bool Enable_Banner;
    public bool Enable_Interstitial;
    public bool Enable_RewardVideo;

    [Header ("iOs")]
    public string iOs_Banner;
    public string iOs_Interstitial;
    public string iOs_RewardVideo;

    [Header ("Android")]
    public string Android_Banner;
    public string Android_Interstitial;
    public string Android_RewardVideo;

    /// <summary>
    /// The ad unit IDs the request methods actually pass; Start fills them from the Android fields.
    /// </summary>
    string _Banner;
    string _Interstitial;
    string _RewardVideo;

    /// <summary>
    /// Counts OnShowInterstitial calls since the last interstitial was shown. It lives only in
    /// memory and starts at 0 in Start.
    /// </summary>
    int adsCount;
    public int numberOfPlayToShowInterstitial = 3;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // Keeps this object, and the ad objects it holds, alive through scene loads.
            DontDestroyOnLoad(this.gameObject);
            deviceID = SystemInfo.deviceUniqueIdentifier;
        }
    }

    void Start()
    {
        // A later copy, from the scene loaded again, leaves the ads to the kept instance.
        if (Instance != this)
        {
            return;
        }

        // Read before any request, so a player who removed ads triggers no loads at all.
        isAds = PlayerPrefs.GetInt("isAds", 0);
        adsCount = 0;

        _Banner = Android_Banner;
        _Interstitial = Android_Interstitial;
        _RewardVideo = Android_RewardVideo;

        if (isAds == 0)
        {
            if (Enable_Banner)
            {
                RequestBanner();
            }

            if (Enable_Interstitial)
            {
                RequestInterstitial();
            }

            if (Enable_RewardVideo)
            {
                // Handlers are attached before the first load, so a failure on that very load
                // already schedules a retry.
                rewardBasedVideo = RewardBasedVideoAd.Instance;
                rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
                rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
                rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

                RequestRewardBaseVideo();
            }
        }
    }

    /// <summary>
    /// Returns true if either network can play. rewardBasedVideo stays null when reward video is
    /// disabled or ads were removed, and then only Unity Ads is checked.
    /// </summary>
    public bool IsAdsReady()
    {
        if (rewardBasedVideo != null)
        {
            if (rewardBasedVideo.IsLoaded())
            {
                Debug.Log("RewardVideo AdMobHandler");

                return true;
            }
        }

        if (Advertisement.IsReady("rewardedVideo"))
        {
            Debug.Log("RewardVideo UnityAdsHandler");

            return true;
        }

        return false;
    }

    public void OnShowBanner()          // Show Banner
    {
        if (isAds != 0)
        {
            return;
        }

        if (bannerView != null)
        {
            bannerView.Show();
        }
    }

    public void OnHideBanner()          // Hide Banner
    {
        if (isAds != 0)
        {
            return;
        }

        if (bannerView != null)
        {
            bannerView.Hide();
        }

    }

    public void OnShowInterstitial()            // Show Interstitial  
    {
        if (interstitial == null)
        {
            return;
        }

        if (isAds != 0)
        {
            return;
        }

        // With the default of 3, calls 1 to 3 only count. Call 4 shows the ad if it is loaded and
        // resets the count to 0. If it isn't loaded, the count keeps rising and the first later
        // call with a loaded ad shows it.
        adsCount += 1;

        if (interstitial.IsLoaded () && adsCount > numberOfPlayToShowInterstitial)
        {
            adsCount = 0;

            interstitial.Show();
        }
    }

    /// <summary>
    /// If AdMob shows, the reward arrives through HandleRewardBasedVideoRewarded, while the Unity
    /// Ads path rewards through HandleShowResult. If neither network is ready, nothing happens.
    /// </summary>
    public void OnShowRewardVideo()				// RewardBasedVideoAd
    {		
        if (rewardBasedVideo != null)
        {
            if (rewardBasedVideo.IsLoaded())
            {
                rewardBasedVideo.Show();

                return;
            }

        }

        if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions ();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", options);
        }

    }

    public void OnRemoveAds()					// Remove ads btn
    {
        // Persisted and saved at once, so the choice survives restarts. The banner is hidden but
        // not destroyed, and the interstitial and reward objects stay.
        isAds = 1;
        PlayerPrefs.SetInt("isAds", 1);
        PlayerPrefs.Save();

        if (bannerView != null)
        {
            bannerView.Hide();
        }

        FB.LogAppEvent("PurchaseSuccess");
    }

    private void RequestBanner() 			// Banner
    {
        // The banner sits at the bottom and is shown by HandleAdLoaded each time it loads, while
        // ads are on.
        bannerView = new BannerView(_Banner, AdSize.SmartBanner, AdPosition.Bottom);

        bannerView.OnAdLoaded += HandleAdLoaded;

        bannerView.LoadAd(CreateAdRequest());
    }

    private void RequestInterstitial()		// Interstitial
    {
        interstitial = new InterstitialAd(_Interstitial);

        interstitial.OnAdClosed += HandleInterstitialClosed;

        interstitial.LoadAd(CreateAdRequest());
    }

    private void RequestRewardBaseVideo() 	// RewardBasedVideoAd
    {		
        if (rewardBasedVideo != null)
        {
            rewardBasedVideo.LoadAd(CreateAdRequest(), _RewardVideo);
        }
    }

    /// <summary>
    /// Both request variants carry the keyword "game" and male gender; test mode only adds deviceID
    /// as a test device.
    /// </summary>
    private AdRequest CreateAdRequest ()
    {
        if (enableTestMode == true)
        {
            return new AdRequest.Builder()
                .AddTestDevice (deviceID)
                .AddKeyword ("game")
                .SetGender (Gender.Male)
                .Build ();
        }
        else
        {
            return new AdRequest.Builder()
                .AddKeyword ("game")
                .SetGender (Gender.Male)
                .Build ();
        }
    }


    // Banner Event
    public void HandleAdLoaded(object sender, EventArgs args) 
    {
        // Show Banner
        OnShowBanner ();

        MonoBehaviour.print("HandleAdLoaded event received.");
    }

    // Interstitial Event
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        // Destroy Interstitial
        interstitial.Destroy ();
        // Reload Interstitial
        RequestInterstitial ();

        MonoBehaviour.print("HandleInterstitialClosed event received");
    }

    private IEnumerator ReloadInterstitial()
    {
        yield return new WaitForSeconds (30f);

        RequestInterstitial ();
    }

    // RewardVideo Event
    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        //Reload
        StartCoroutine(ReloadReward());

        MonoBehaviour.print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
            + args.Message);
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        //Reload
        StartCoroutine(ReloadReward());

        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
    }

    private IEnumerator ReloadReward()
    {
        // Waiting 30 seconds paces the retries after a failed load, and spaces the reload after a
        // close.
        yield return new WaitForSeconds(30f);
        if (rewardBasedVideo != null)
        {
            RequestRewardBaseVideo();
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;

        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
            + amount.ToString() + " " + type);

        // Adds a fixed 10 diamonds. args.Amount and args.Type are only logged.
        StoreHandler.Instance.diamond += 10;
    }

    // RewardVideo 
    public void On_ShowRewardVideo()						// Button onclick()
    {
        // Calls Unity Ads directly, with no readiness check and no AdMob attempt.
        ShowOptions options = new ShowOptions ();
        options.resultCallback = HandleShowResult;
        Advertisement.Show("rewardedVideo", options);

    }

    void HandleShowResult (ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Video completed. User rewarded " + 10 + " credits.");

                // Only a Finished view grants the 10 diamonds. It then refreshes the watch-ads
                // button with the current readiness and reloads the AdMob video, which does
                // nothing when rewardBasedVideo is null.
                StoreHandler.Instance.diamond += 10;

                StoreHandler.Instance.OnShowButtonWatchAds(IsAdsReady());

                RequestRewardBaseVideo();     //Reload RewardVideo AdMobHandler

                break;
            // Skipped and Failed only log and give no reward.
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
                break;
            case ShowResult.Failed:
                Debug.LogError("Video failed to show.");
                break;
        }
    }

}
