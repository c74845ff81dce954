using UI.Views;

using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Controllers
{
    /// <summary>
    /// Shows a preloaded interstitial on request and calls the caller's callback once the ad ends,
    /// or right away when none is ready.
    /// </summary>
    public class InterstitialAdController
    {
        private InterstitialAdView m_View;
        private DataContainer m_DataContainer;
        /// <summary>
        /// Starts as true so no show is tried until the first ad loads.
        /// </summary>
        private bool m_AdAlreadyShown = true;
        private Models.InterstitialAdModel.OnAdShown m_OnAdShown;

        private Models.InterstitialAdModel m_InterstitialAdModel
        {
            get { return m_DataContainer.interstitialAdModel; }
        }

        /// <summary>
        /// Pretty much just subscribes to MoPub events
        /// </summary>
        public InterstitialAdController(DataContainer dataContainer, InterstitialAdView adView)
        {
            m_DataContainer = dataContainer;
            m_View = adView;
            m_View.Init();

            m_InterstitialAdModel.adShowEvent += OnDisplayAd;

            MoPubManager.onInterstitialLoadedEvent += OnInterstitialLoaded;
            MoPubManager.onInterstitialFailedEvent += OnInterstitialFailed;
            MoPubManager.onInterstitialDismissedEvent += OnInterstitialDismissed;
            MoPubManager.onInterstitialExpiredEvent += OnInterstitialExpired;
            MoPubManager.onInterstitialShownEvent += OnInterstitialShown;
            MoPubManager.onInterstitialClickedEvent += OnInterstitialClicked;
        }

        /// <summary>
        /// Shows AD immediately if already loaded.
        /// </summary>
        private void OnDisplayAd(Models.InterstitialAdModel.OnAdShown onAdShown)
        {
            m_DataContainer.telemetryModel.InterstitialAdvertisement();
            m_OnAdShown = onAdShown;
            // Each loaded ad is shown once; later requests call the callback straight away until
            // the next load.
            if (!m_AdAlreadyShown)
            {
                m_AdAlreadyShown = true;
                m_View.ShowAd();
            }
            else if (m_OnAdShown != null)
            {
                m_OnAdShown();
            }
        }

        /// <summary>
        /// Events for MoPub
        /// </summary>
        private void OnInterstitialLoaded()
        {
            m_AdAlreadyShown = false;
            m_InterstitialAdModel.adLoaded = true;
        }

        /// <summary>
        /// Events for MoPub
        /// </summary>
        private void OnInterstitialFailed()
        {
            m_View.LoadAd(true);
        }

        /// <summary>
        /// Event for MoPub
        /// Ad is Dismissed
        /// </summary>
        private void OnInterstitialDismissed()
        {
            // The callback is cleared after use so a dismiss that follows a click does not call it
            // again.
            if (m_OnAdShown != null)
            {
                m_OnAdShown();
                m_OnAdShown = null;
            }
            this.m_View.LoadAd(true);
        }

        /// <summary>
        /// Event for MoPub
        /// </summary>
        private void OnInterstitialExpired()
        {
            m_InterstitialAdModel.adLoaded = false;
            m_View.LoadAd(true);
        }

        /// <summary>
        /// Event for MoPub
        /// </summary>
        private void OnInterstitialShown()
        {
        }

        /// <summary>
        /// Event for MoPub
        /// </summary>
        private void OnInterstitialClicked()
        {
            // So when the link is clicked outside of the game, we join back without a new interstitial call,
            // so... do a manual call.
            if (m_OnAdShown != null)
            {
                m_OnAdShown();
                m_OnAdShown = null;
            }
            this.m_View.LoadAd(true);
        }
    }
}
