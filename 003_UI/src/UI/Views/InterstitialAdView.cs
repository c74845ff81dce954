/*
 * Picks a MoPub interstitial ad unit for phone or tablet, requests an ad immediately in Init and
 * shows it on demand. Later loads go through LoadAd. By default LoadAd waits 60 seconds before
 * requesting and keeps at most one delayed request pending at a time.
 */
using System.Collections;
using UnityEngine;

namespace UI.Views
{
    public class InterstitialAdView : MonoBehaviour
    {
        private bool m_LoadingInProcess = false;

        public string adUnitIdIphone = "YOUR_IPHONE_AD_UNIT_ID";
        public string adUnitIdIpad = "YOUR_IPAD_AD_UNIT_ID";
        public string adUnitIdAndroidphone = "YOUR_ANDROID_PHONE_AD_UNIT_ID";
        public string adUnitIdAndroidTablet = "YOUR_ANDROID_TABLET_AD_UNIT_ID";
        string m_AdUnitId = string.Empty;

        // View Code
        public void Init()
        {
            m_AdUnitId = adUnitIdAndroidphone;

            // A tablet is detected by the text of deviceType containing "tablet" in any case;
            // otherwise the phone unit set above remains.
            if (UnityEngine.SystemInfo.deviceType.ToString().IndexOf("tablet", System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                m_AdUnitId = adUnitIdAndroidTablet;
            }
            LoadAd(false);
        }

        public void ShowAd()
        {
            MoPub.showInterstitialAd(m_AdUnitId);
        }

        public void LoadAd(bool delayed = true)
        {
            if (delayed)
            {
                // Further delayed calls while one is waiting are dropped, not queued.
                if (!m_LoadingInProcess)
                {
                    m_LoadingInProcess = true;
                    StartCoroutine(DelayedLoad());
                }
            }
            else
            {
                MoPub.requestInterstitialAd(m_AdUnitId, string.Empty);
            }
        }

        IEnumerator DelayedLoad()
        {
            yield return new WaitForSeconds(60.0f);
            // The flag is cleared before the request, so a new delayed load can be scheduled right
            // away.
            m_LoadingInProcess = false;

            MoPub.requestInterstitialAd(m_AdUnitId, string.Empty);
        }
    }
}
