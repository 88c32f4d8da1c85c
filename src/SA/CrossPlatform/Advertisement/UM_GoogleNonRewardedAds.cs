/*
 * Wraps a Google Mobile Ads interstitial behind the cross-platform non-rewarded ad interface. Load
 * creates and requests an ad, taking the id from the platform settings when none is given. Show
 * displays it and stores a callback that HandleAdClosed invokes when the user closes the ad.
 */
using System;
using SA.Foundation.Templates;
using SA.Foundation.Patterns;
using GoogleMobileAds.Api;

namespace SA.CrossPlatform.Advertisement
{
    public class UM_GoogleNonRewardedAds : UM_GoogleBaseAds, UM_iNonRewardedAds
    {
        private InterstitialAd m_interstitial;
        private Action m_showCallback;
        
        public void Load(Action<SA_Result> callback)
        {
            var setting = SA_ScriptableSingleton<UM_GoogleAdsSettings>.Instance.Platform;
            Load(setting.NonRewardedId, callback);
        }

        /// <summary>
        /// Each call destroys the previous interstitial, creates a new one and replaces the stored
        /// load callback, so only the latest caller is notified.
        /// </summary>
        public void Load(string id, Action<SA_Result> callback)
        {
            m_loadCallback = callback;

            if (m_interstitial != null)
            {
                m_interstitial.Destroy();
            }

            m_interstitial = new InterstitialAd(id);

            m_interstitial.OnAdLoaded          += HandleAdLoaded;
            m_interstitial.OnAdFailedToLoad    += HandleAdFailedToLoad;
            m_interstitial.OnAdClosed          += HandleAdClosed;
            m_interstitial.LoadAd(UM_GoogleAdsClient.BuildAdRequest());
        }


        public void Show(Action callabck)
        {
            m_showCallback = callabck;
            m_interstitial.Show();
            // The ad is marked not ready as soon as it is shown.
            m_isReady      = false;
        }


        void HandleAdClosed(object sender, EventArgs e)
        {
            // The stored callback is not cleared, so it stays set until the next Show replaces it.
            if (m_showCallback != null) m_showCallback();
        }


    }
}
