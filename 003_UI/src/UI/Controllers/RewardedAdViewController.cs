/*
 * Connects the ad model to MoPub's rewarded-video events. A request through the model's
 * adPresenter shows the ad through the view. Two flags keep the callbacks idempotent. m_AdShown is
 * set when an ad is shown and cleared by AwardReward, so the reward is reported once even if both
 * the reward and close callbacks fire. The model's adLoaded is set on load and cleared by
 * RewardedVideoComplete, which then asks the view for a new load, so there is at most one reload
 * per loaded ad.
 */
using Assets.Scripts;
using BelroLix.Houston.Services;
using UnityEngine;
using UnityEngine.Events;
using UI.Views;
using UI.Models;

namespace UI.Controllers
{
public class RewardedAdViewController
{
    private RewardedAdview m_RewardedAdView;
    private DataContainer m_DataContainer;
    private bool m_AdShown;

    public RewardedAdViewController(DataContainer dataContainer, RewardedAdview rewardedAdView)
    {
        m_DataContainer = dataContainer;
        m_RewardedAdView = rewardedAdView;
        m_Model.adPresenter += ShowAd;
        MoPubManager.onRewardedVideoLoadedEvent += onRewardedVideoLoaded;
        MoPubManager.onRewardedVideoFailedEvent += onRewardedVideoFailed;
        MoPubManager.onRewardedVideoExpiredEvent += onRewardedVideoExpired;
        MoPubManager.onRewardedVideoShownEvent += onRewardedVideoShown;
        MoPubManager.onRewardedVideoFailedToPlayEvent += onRewardedVideoFailedToPlay;
        MoPubManager.onRewardedVideoReceivedRewardEvent += onRewardedVideoReceivedReward;
        MoPubManager.onRewardedVideoClosedEvent += onRewardedVideoClosedEvent;
        MoPubManager.onRewardedVideoLeavingApplicationEvent += onRewardedVideoLeavingApplication;
        m_RewardedAdView.Init();
    }

    private AdModel m_Model
    {
        get
        {
            return m_DataContainer.adModel;
        }
    }

    void ShowAd()
    {
        m_RewardedAdView.ShowRewardedAd();
    }

    void OnModelDialogConfirmation()
    {
        
    }

    #region MoPubCallbacks

    private void onRewardedVideoLoaded(string adUnit)
    {
        // The flag is set before OnAdLoaded so handlers of that call already see the ad as loaded.
        m_Model.adLoaded = true;
        m_Model.OnAdLoaded();
    }

    private void onRewardedVideoFailed(string adUnit)
    {
        RewardedVideoComplete();
    }

    private void onRewardedVideoExpired(string adUnit)
    {
        RewardedVideoComplete();
    }

    private void onRewardedVideoShown(string adUnit) {
        m_AdShown = true;
    }

    private void onRewardedVideoFailedToPlay(string error)
    {
        RewardedVideoComplete();
    }

    /// <summary>
    /// Both this callback and the close callback call AwardReward; whichever runs second finds
    /// m_AdShown already false and grants nothing.
    /// </summary>
    private void onRewardedVideoReceivedReward(MoPubManager.RewardedVideoData rewardedData)
    {
        AwardReward();
        RewardedVideoComplete();
    }

    private void onRewardedVideoClosedEvent(string adUnitId)
    {
        AwardReward();
        RewardedVideoComplete();
    }

    private void onRewardedVideoLeavingApplication(string adUnitId)
    {
        RewardedVideoComplete();
    }

    #endregion
    /// <summary>
    /// Failure, expiry, failure to play, reward, close and leaving the app all end here. Only the
    /// first of them after a load starts a new load.
    /// </summary>
    private void RewardedVideoComplete()
    {
        if (m_Model.adLoaded)
        {
            m_Model.adLoaded = false;
            m_RewardedAdView.TriggerANewLoad();
        }
    }

    private void AwardReward() {
        if (m_AdShown) {
            m_AdShown = false;
            m_Model.OnStateRewardedVideoShowingComplete(true);
        }
    }
}
}
