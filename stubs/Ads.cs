// Stand-in for Google Mobile Ads and Unity Ads: ads load at once and showing one prints a line.
// A banner raises OnAdLoaded when loaded; an interstitial shown closes at once; a rewarded video
// shown rewards, then closes, and needs a new load; Unity Ads' video is always ready and finishes.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }
    public enum Gender { Male }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// The builder here ignores every argument and builds an empty request, while the SDK's
            /// builder adds the test devices, keywords and gender to the request it builds.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }
            public Builder AddKeyword(string keyword) { return this; }
            public Builder SetGender(Gender gender) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class BannerView
    {
        bool shown;
        public event EventHandler<EventArgs> OnAdLoaded;

        /// <summary>
        /// The ad unit id, size and position are ignored here, while the SDK places the banner by
        /// them.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            if (OnAdLoaded != null)
                OnAdLoaded(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!shown)
                Console.WriteLine("Banner shown");
            shown = true;
        }

        public void Hide()
        {
            if (shown)
                Console.WriteLine("Banner hidden");
            shown = false;
        }
    }

    public class InterstitialAd
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { loaded = true; }
        public bool IsLoaded() { return loaded; }
        public void Destroy() { loaded = false; }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Console.WriteLine("Interstitial shown");
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        internal static RewardBasedVideoAd instance;
        bool loaded;
        /// <summary>
        /// OnAdFailedToLoad is never raised here, so the failure path that a load can take in the
        /// SDK never runs.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public static RewardBasedVideoAd Instance
        {
            get { return instance ?? (instance = new RewardBasedVideoAd()); }
        }

        public void LoadAd(AdRequest request, string adUnitId) { loaded = true; }
        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Console.WriteLine("Rewarded video shown");
            if (OnAdRewarded != null)
                OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Unity Ads video " + placementId + " shown");
            showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
