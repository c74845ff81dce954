/*
 * Paces interstitial ads with a counter that starts negative and rises by one per DisplayAd call.
 * At zero an ad is shown if one is loaded, a subscriber exists and no premium purchase is stored;
 * the counter is then set negative again. When an ad is shown, the callback goes to adShowEvent
 * through the view queue; otherwise it runs before DisplayAd returns.
 */
using BelroLix.Domain;

namespace UI.Models
{
    public class InterstitialAdModel
    {
        public delegate void AdShow(OnAdShown onShown);
        public delegate void OnAdShown();

        public bool adLoaded;
        public AdShow adShowEvent;

        private Scripts.ViewUpdateEvents m_UpdateEvents;
        private PersistentData m_PersistentData;
        private DataContainer m_DataContainer;
        private int m_NumTimesClicked;

        private string m_KeyPremiumPurchaseMade = "premium_purchase";

        public InterstitialAdModel( DataContainer dataCont,
                                    Scripts.ViewUpdateEvents eventBus,
                                    PersistentData persistentData)
        {
            m_PersistentData = persistentData;
            m_UpdateEvents = eventBus;
            m_DataContainer = dataCont;

            // adIntData is read here, so the container must hold it before this model is built.
            m_NumTimesClicked = -(int)adIntData.showFirstTimeAfter;
        }

        public Data.AdIntData adIntData { get { return m_DataContainer.adIntData; } }

        public bool premiumPurchaseMade
        {
            get { return m_PersistentData.GetValue(m_KeyPremiumPurchaseMade, false); }
            set { m_PersistentData.SetValue(m_KeyPremiumPurchaseMade, value); }
        }

        /// <summary>
        /// With showFirstTimeAfter 3 the counter goes -3, -2, -1, 0 over three calls that run
        /// onShown directly, and the fourth call shows the ad; if it cannot show, the counter stays
        /// at 0 and the next call tries again.
        /// </summary>
        public void DisplayAd(OnAdShown onShown)
        {
            bool wasNotDisplayed = false;

            // Present ad if the ad is not ready or pass the moment on
            if (!(m_NumTimesClicked == 0))
            {
                m_NumTimesClicked++;
            }
            else
            {
                wasNotDisplayed = true;
            }

            //display the ad.
            if (!premiumPurchaseMade && adLoaded && adShowEvent != null)
            {
                if (wasNotDisplayed)
                {
                    // Cleared so that no further ad is shown until adLoaded is set true again.
                    adLoaded = false;

                    uint showNextTimeAfter = adIntData.showNextTimeAfter;

                    //override with A/B test results
                    ABAdFriction adFrictionOverride = m_DataContainer.abTestingModel.GetABTestSubject<ABAdFriction>();
                    if (adFrictionOverride != null)
                    {
                        showNextTimeAfter = adFrictionOverride.DurationOfClicksBetweenSubsequentAds();
                    }

                    //then reset the clicks until next ad.
                    m_NumTimesClicked = -(int)showNextTimeAfter;

                    m_UpdateEvents.AddEvent(() => { adShowEvent(onShown); });
                    return;
                }
            }

            //otherwise call immediately.
            onShown();
        }
    }
}
