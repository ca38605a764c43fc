// Stand-in for the Google Mobile Ads (AdMob) SDK, an ad service that can't be reached here: the members
// that AdManager calls. Every load succeeds at once and raises OnAdLoaded; showing an interstitial
// raises OnAdClosed; each show or hide prints one line.
using System;

namespace GoogleMobileAds.Api
{
    public enum TagForChildDirectedTreatment { Unspecified = -1, False = 0, True = 1 }

    public class RequestConfiguration
    {
        public TagForChildDirectedTreatment TagForChildDirectedTreatment { get; private set; } = TagForChildDirectedTreatment.Unspecified;

        public class Builder
        {
            readonly RequestConfiguration configuration = new RequestConfiguration();

            public Builder SetTagForChildDirectedTreatment(TagForChildDirectedTreatment tag)
            {
                configuration.TagForChildDirectedTreatment = tag;
                return this;
            }

            public RequestConfiguration build() => configuration;
        }
    }

    public static class MobileAds
    {
        /// <summary>The configuration that every later ad request carries.</summary>
        public static RequestConfiguration requestConfiguration { get; private set; } = new RequestConfiguration();

        public static void SetRequestConfiguration(RequestConfiguration configuration) => requestConfiguration = configuration;
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public const int FullWidth = -1;
        public int Width { get; }
        public int Height { get; }

        public AdSize(int width, int height) { Width = width; Height = height; }

        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(FullWidth, 50);

        public static AdSize GetCurrentOrientationAnchoredAdaptiveBannerAdSizeWithWidth(int width) => new AdSize(width, 50);
    }

    public enum AdPosition { Top, Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class BannerView
    {
        readonly AdSize size;
        readonly AdPosition position;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            size = adSize;
            this.position = position;
        }

        public void LoadAd(AdRequest request) => OnAdLoaded?.Invoke(this, EventArgs.Empty);
        public void Show() => Console.WriteLine("AdMob: banner shown at the " + position.ToString().ToLower());
        public void Hide() => Console.WriteLine("AdMob: banner hidden");
        public void Destroy() => Console.WriteLine("AdMob: banner destroyed");
        public float GetHeightInPixels() => size.Height;
    }

    public class InterstitialAd
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        /// <summary>An interstitial shows once; it is closed at once.</summary>
        public void Show()
        {
            Console.WriteLine("AdMob: interstitial shown");
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() => loaded = false;
    }

    public class RewardedAd
    {
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToShow;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnUserEarnedReward;

        public RewardedAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;
    }
}
