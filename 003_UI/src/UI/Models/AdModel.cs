/*
 * Coordinates a rewarded ad offer through a series of state calls that share the pending award
 * callback in onAward. OnStateGenerateAd stores the callback and queues adEvent with the dialog
 * texts, but only when adLoaded is set and adEvent has a subscriber. Declining in
 * OnStateAdViewingAccepted clears the callback and marks the rift model's ad inactive. A completed
 * video with an award bumps the VideosWatched stat and raises claimEvent, and
 * OnStateClaimConfirmed finally runs the stored callback. Only adEvent goes through the view
 * update queue; the other delegates are invoked immediately.
 */
using UnityEngine;

namespace UI.Models
{
    public class AdModel
    {
        public delegate void AdEvent(string queryDialogText, string queryDialogRewardText, Sprite queryDialogRewardIcon, string claimDialogText, string claimRewardText, Sprite claimDialogRewardIcon, bool hasSubString = false, string subString = "");

        public delegate void OnAdFinishedCB();

        public delegate void AdPresenter();

        public delegate void OnAdLoadedCB();

        public delegate void ClaimEvent();

        public delegate void OnClaimConfirmedCB();

        public delegate void OnAdDeclinedCB();

        public bool adLoaded;
        public bool adIsSatyr;
        private DataContainer m_DataContainer;
        RiftModel m_RiftModel { get { return m_DataContainer.riftModel; } }

        /// <summary>
        /// A second OnStateGenerateAd before a claim or decline replaces this callback.
        /// </summary>
        private OnAdFinishedCB onAward;

        public AdPresenter adPresenter;
        public AdEvent adEvent;
        public ClaimEvent claimEvent;
        public OnAdLoadedCB adReady;
        public OnClaimConfirmedCB claimConfirmed;
        public OnAdDeclinedCB adDeclined;

        private Scripts.ViewUpdateEvents m_UpdateEvents;

        public AdModel(DataContainer dataContainer, Scripts.ViewUpdateEvents eventBus)
        {
            m_DataContainer = dataContainer;
            m_UpdateEvents = eventBus;
        }


        public void OnStateGenerateAd(string queryDialogText, string queryDialogRewardText, Sprite queryDialogRewardIcon, string claimDialogText, string claimRewardText, Sprite claimDialogRewardIcon, OnAdFinishedCB onAwarded, bool isSatyr, bool hasSubstring = false, string subString = "")
        {
            if (adLoaded)
            {
                if (adEvent != null)
                {
                    onAward = onAwarded;
                    adIsSatyr = isSatyr;
                    m_UpdateEvents.AddEvent(() => adEvent(queryDialogText, queryDialogRewardText, queryDialogRewardIcon, claimDialogText, claimRewardText, claimDialogRewardIcon, hasSubstring, subString));
                }
            }
        }

        public void OnStateAdViewingAccepted(bool accepted)
        {
            if (accepted)
            {
                if (adPresenter != null)
                    adPresenter();
            }
            else
            {
                adDeclined();
                m_RiftModel.adActive = false;
                onAward = null;
            }
        }

        public void OnStateRewardedVideoShowingComplete(bool awardGiven)
        {
            if (awardGiven)
            {
                if (claimEvent != null)
                {
                    // The stat only counts when claimEvent has a subscriber, since the increment
                    // sits inside that check.
                    m_DataContainer.statTrackingModel[Data.StatTrackingData.EStatType.VideosWatched]++;
                    claimEvent();
                }
            }
        }

        public void OnStateClaimConfirmed()
        {
            if (onAward != null)
            {
                onAward();
                claimConfirmed();
                // Clearing after the call makes repeated confirmations do nothing until a new ad
                // is generated.
                onAward = null;
            }
        }

        public void OnAdLoaded()
        {
            if (adReady != null)
                adReady();
        }
    }
}
