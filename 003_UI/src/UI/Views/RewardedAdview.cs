using UnityEngine;
using System.Collections;

namespace UI.Views
{
    public class RewardedAdview : MonoBehaviour
    {
        [SerializeField] private FakeAdView m_FakeAdView;
        /// <summary>
        /// Rewarded Video Ad Unit IDs
        /// </summary>
        public string adUnitIdIphone = "YOUR_IPHONE_AD_UNIT_ID";
        public string adUnitIdIpad = "YOUR_IPAD_AD_UNIT_ID";
        public string adUnitIdAndroidphone = "YOUR_ANDROID_PHONE_AD_UNIT_ID";
        public string adUnitIdAndroidTablet = "YOUR_ANDROID_TABLET_AD_UNIT_ID";

        private string m_AdUnitId = string.Empty;

        // This is simply here to make the load trigger more robust.  Since kicking them off from 
        // the onAdDimissed callback doesn't seem to work.
        [SerializeField] private float m_DelayedLoadingOfAd = 5.0f;

        public void Init()
        {
            // Select Correct Key
            m_AdUnitId = adUnitIdAndroidphone;

            // Any device type whose name contains "tablet", in any case, selects the tablet unit;
            // everything else keeps the phone unit.
            if(SystemInfo.deviceType.ToString().IndexOf("tablet", System.StringComparison.OrdinalIgnoreCase) >= 0)
            {
                m_AdUnitId = adUnitIdAndroidTablet;
            }

            // Init assigns the unit id before loading begins, so calling TriggerANewLoad before
            // Init requests an ad with an empty id.
            TriggerANewLoad();
        }

        public void TriggerANewLoad()
        {
            // The coroutine is started by name, so renaming DelayedTriggeringOfLoadingAd breaks it
            // silently at runtime.
            StartCoroutine("DelayedTriggeringOfLoadingAd");
        }

        IEnumerator DelayedTriggeringOfLoadingAd()
        {
            // The request waits m_DelayedLoadingOfAd seconds, 5 by default, before going out.
            yield return new WaitForSeconds(m_DelayedLoadingOfAd);

            MoPub.requestRewardedVideo(m_AdUnitId, null);
        }

        public void ShowRewardedAd()
        {
            // This shows whatever was loaded for the current unit id; nothing here checks that a
            // load has finished.
            MoPub.showRewardedVideo(m_AdUnitId);
        }
    }
}
