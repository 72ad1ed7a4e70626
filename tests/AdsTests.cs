/*
 * Drives the ad and Facebook handlers from a freshly started game. It checks their effects through
 * the console lines that Game.Printed collects and clears, through diamond totals in the store,
 * and through saved preferences. Each test begins with Game.Start, which wipes preferences and
 * runs four seconds of game time so Home is up. Many tests then call Game.Printed once to drop the
 * start-up lines, so later checks see only what the test's own calls printed. Lines are counted,
 * not just searched for, wherever a repeat must fail the test, as with interstitials and the
 * screenshot post.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Facebook.Unity;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AdsTests
{
    static AdMobHandler Ads
    {
        get { return AdMobHandler.Instance; }
    }

    /// <summary>
    /// Escapes the line so characters such as '?', '.' and '*' in addresses and messages match
    /// literally; overlapping matches are not counted, so a line printed twice gives 2.
    /// </summary>
    static int Count(string text, string line)
    {
        return Regex.Matches(text, Regex.Escape(line)).Count;
    }

    [Fact]
    public void BannerShowsOnceLoadedAndHidesOnCall()
    {
        // No show call is made here: the banner line comes from start-up alone.
        Game.Start();
        Assert.Contains("Banner shown", Game.Printed());
        Ads.OnHideBanner();
        Assert.Contains("Banner hidden", Game.Printed());
        Ads.OnShowBanner();
        Assert.Contains("Banner shown", Game.Printed());
    }

    [Fact]
    public void InterstitialShowsOnTheFourthCall()
    {
        Game.Start();
        // Drops the start-up output so the first count sees only the three calls below.
        Game.Printed();
        // Three calls print no interstitial and the fourth prints one; of the next four calls,
        // fifth to eighth, exactly one prints again.
        for (int i = 0; i < 3; i++)
            Ads.OnShowInterstitial();
        Assert.Equal(0, Count(Game.Printed(), "Interstitial shown"));
        Ads.OnShowInterstitial();
        Assert.Equal(1, Count(Game.Printed(), "Interstitial shown"));
        for (int i = 0; i < 4; i++)
            Ads.OnShowInterstitial();
        Assert.Equal(1, Count(Game.Printed(), "Interstitial shown"));
    }

    [Fact]
    public void FinishedVideosAddDiamonds()
    {
        Game.Start();
        Game.Printed();
        // Each finished video adds 10 diamonds to a new install's 0, giving 10, 20, 30 across the
        // three videos.
        Ads.OnShowRewardVideo();
        Assert.Contains("Rewarded video shown", Game.Printed());
        Assert.Equal(10, StoreHandler.Instance.diamond);
        // The second video comes from Unity Ads, and its reward turns the hidden watch button back
        // on.
        StoreHandler.Instance.btn_WatchAds.SetActive(false);
        Ads.OnShowRewardVideo();
        Assert.Contains("Unity Ads video rewardedVideo shown", Game.Printed());
        Assert.Equal(20, StoreHandler.Instance.diamond);
        Assert.True(StoreHandler.Instance.btn_WatchAds.activeSelf);
        // The underscored variant also goes through Unity Ads and pays the same 10.
        Ads.On_ShowRewardVideo();
        Assert.Contains("Unity Ads video", Game.Printed());
        Assert.Equal(30, StoreHandler.Instance.diamond);
        // Loading again brings a second manager; only the kept one sets ads up and rewards.
        SceneManager.LoadSceneAsync(ObjectTag.LOADING);
        // Four seconds lets Loading reach Home again; the total then rises to 40, not 50.
        Engine.Run(4);
        Ads.OnShowRewardVideo();
        Assert.Equal(40, StoreHandler.Instance.diamond);
    }

    [Fact]
    public void RemoveAdsStaysUnpaidUntilPaid()
    {
        Game.Start();
        // Before paying, the tap only records CLICK_REMOVE_ADS with the server, and isAds stays 0.
        Program.Tap("HomeHandler.btn_RemoveAds_Click", null);
        Assert.Equal("CLICK_REMOVE_ADS", Scenes.server.events.Last());
        Assert.Equal(0, Ads.isAds);
        // Once Billing.Pay has recorded the purchase, the same tap saves isAds as 1 and hides the
        // banner.
        Billing.Pay("remove_ads");
        Program.Tap("HomeHandler.btn_RemoveAds_Click", null);
        Assert.Equal(1, PlayerPrefs.GetInt("isAds"));
        Assert.Contains("Banner hidden", Game.Printed());
        Ads.OnShowBanner();
        Ads.bannerView.LoadAd(new AdRequest.Builder().Build());
        for (int i = 0; i < 5; i++)
            Ads.OnShowInterstitial();
        // After the purchase, a banner show, a banner load and five interstitial calls together
        // print no 'shown' line.
        Assert.DoesNotContain("shown", Game.Printed());
        // Restarting with the flag saved leaves all three ad objects null.
        Scenes.Start();
        Engine.Run(1);
        Assert.True(Ads.bannerView == null && Ads.interstitial == null && Ads.rewardBasedVideo == null);
    }

    [Fact]
    public void FacebookSessionSignsIntoTheBackendAtStart()
    {
        Game.Start();
        // The read login is answered on the next frame, which also signs into the backend and
        // saves fb_id.
        FacebookHandler.Instance.FacebookLoginWithRead();
        Engine.Frame();
        Assert.True(FB.IsLoggedIn && APIManager.isLogin);
        Assert.Equal("local-user", PlayerPrefs.GetString("fb_id"));
        // Clearing the backend flag and restarting checks that the kept Facebook session signs
        // into the backend again by itself.
        APIManager.isLogin = false;
        Scenes.Start();
        Engine.Frame();
        Assert.True(APIManager.isLogin);
        FacebookHandler.Instance.FacebookLogout();
        Assert.False(FB.IsLoggedIn);
    }

    [Fact]
    public void ShareAsksForPublishPermissionThenPostsTheScreenshotOnce()
    {
        Game.Start();
        // Shares made before publish permission post nothing; after a read-only login, the share
        // leads to publish_actions being added to the token.
        FacebookHandler.Instance.OnShareScreenShot();
        FacebookHandler.Instance.FacebookLogout();
        FacebookHandler.Instance.FacebookLoginWithRead();
        FacebookHandler.Instance.OnShareScreenShot();
        Engine.Frame();
        Assert.DoesNotContain("me/photos", Game.Printed());
        Assert.Contains("publish_actions", AccessToken.CurrentAccessToken.Permissions);
        // Two shares in one frame give a single post, so the message line is counted exactly once.
        FacebookHandler.Instance.OnShareScreenShot();
        FacebookHandler.Instance.OnShareScreenShot();
        Engine.Frame();
        string printed = Game.Printed();
        Assert.Equal(1, Count(printed, "Facebook POST me/photos: message=* Play Android : https://play.google.com/store/apps/details?id="));
        // The message ends with the page line and the hashtags, and is followed by the screenshot
        // file name.
        Assert.Contains("* Our Page : https://www.facebook.com/\n#puzzle #jewel , Screenshot.jpg", printed);
    }

    [Fact]
    public void InviteAndOpenPage()
    {
        Game.Start();
        Game.Printed();
        // The first open tries the app link and then the web address, and both lines are printed.
        FacebookHandler.Instance.OnInviteFriend();
        FacebookHandler.Instance.OnOpenPage();
        Engine.Run(1);
        string printed = Game.Printed();
        Assert.Contains("Facebook: invite to https://fb.me/", printed);
        Assert.Contains("Opens fb://profile/", printed);
        Assert.Contains("Opens https://www.facebook.com/", printed);
        // The app opened: the game stops while the player is in it, and the address stays shut.
        FacebookHandler.Instance.OnOpenPage();
        // The pause is real time with no frames run; after one second of game time, the web
        // address must not be opened this time.
        Thread.Sleep(1100);
        Engine.Run(1);
        Assert.DoesNotContain("Opens https://www.facebook.com/", Game.Printed());
    }
}
