// Stand-ins for the ad network (GoogleMobileAds.Api) and the rest of the ads plug-in that
// UM_GoogleNonRewardedAds builds on. No ad is fetched or shown: an ad with a unit id loads, an empty id
// fails to load, and a shown ad is closed by the viewer at once.
using System;
using GoogleMobileAds.Api;
using SA.Foundation.Patterns;
using SA.Foundation.Templates;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class InterstitialAd
    {
        readonly string adUnitId;

        public InterstitialAd(string adUnitId) => this.adUnitId = adUnitId;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            if (string.IsNullOrEmpty(adUnitId))
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No ad unit id" });
            else
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show() => OnAdClosed?.Invoke(this, EventArgs.Empty);

        // Released: it raises no more events.
        public void Destroy()
        {
            OnAdLoaded = null;
            OnAdFailedToLoad = null;
            OnAdClosed = null;
        }
    }
}

namespace SA.Foundation.Templates
{
    public class SA_Result
    {
        public SA_Result(string error = null) => Error = error;

        // null on success.
        public string Error { get; }
        public bool IsSucceeded => Error == null;
    }
}

namespace SA.Foundation.Patterns
{
    public class SA_ScriptableSingleton<T> where T : new()
    {
        public static T Instance { get; } = new T();
    }
}

namespace SA.CrossPlatform.Advertisement
{
    public interface UM_iNonRewardedAds
    {
        bool IsReady { get; }
        void Load(Action<SA_Result> callback);
        void Show(Action callback);
    }

    public abstract class UM_GoogleBaseAds
    {
        protected Action<SA_Result> m_loadCallback;
        protected bool m_isReady;

        public bool IsReady => m_isReady;

        protected void HandleAdLoaded(object sender, EventArgs e)
        {
            m_isReady = true;
            m_loadCallback?.Invoke(new SA_Result());
        }

        protected void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            m_isReady = false;
            m_loadCallback?.Invoke(new SA_Result(e.Message));
        }
    }

    public class UM_GoogleAdsSettings : SA_ScriptableSingleton<UM_GoogleAdsSettings>
    {
        public class PlatformIds
        {
            // The ad unit id setting.
            public string NonRewardedId = "interstitial-ad-unit";
        }

        public PlatformIds Platform = new PlatformIds();
    }

    public static class UM_GoogleAdsClient
    {
        public static AdRequest BuildAdRequest() => new AdRequest();
    }
}
