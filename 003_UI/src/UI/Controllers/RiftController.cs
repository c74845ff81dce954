/*
 * Connects the rift view to the rift model. Model events spawn or hide the rift, and every
 * data-container model update checks whether the rift's exit animation has finished. A tap on an
 * active rift either grants the reward at once or first fills an ad offer dialog whose callback
 * grants it. The model's satyrClicked and isSatyrActive flags carry state between these paths: a
 * tapped rift is not hidden by a later hide event.
 */
using UnityEngine;

using UI.Models;
using UI.Views;
using Gameplay;

namespace UI.Controllers
{
    public class RiftController
    {
        private RiftView m_RiftView;
        private DataContainer m_DataContainer;

        /// <summary>
        /// Read through the data container on each access, so these always reflect the container's
        /// current models.
        /// </summary>
        private UI.Models.RiftModel m_Model { get { return m_DataContainer.riftModel; } }
        private UI.Models.AdModel m_AdModel { get { return m_DataContainer.adModel; } }

        private float m_Timer = 0f;

        public RiftController(DataContainer dataContainer, RiftView riftView)
        {
            m_DataContainer = dataContainer;
            m_RiftView = riftView;
            // The view is handed OnRiftClicked as its click handler before any model events are
            // wired.
            m_RiftView.Init(OnRiftClicked);

            m_Model.onSpawnRiftRequestEvent += SpawnRift;
            m_Model.onHideRiftEvent += CloseRift;
            // Runs on every model update in the container, which makes the animator check below a
            // poll rather than a one-off event.
            m_DataContainer.onModelUpdate += TestForExitComplete;
        }

        public void StartSession()
        {
            m_Model.StartSession();
        }

        public void ShowView()
        {
            m_RiftView.gameObject.SetActive(true);
        }

        private void SpawnRift()
        {
            // Dizzy is cleared before showing so a rift spawned after a tap does not start in the
            // tapped state.
            m_RiftView.StopDizzy();
            m_RiftView.ShowRift();
        }

        public void HideView()
        {
            m_RiftView.gameObject.SetActive(false);
        }


        public void CloseRift()
        {
            // Once the satyr has been tapped, the hide request is ignored and the rift is left to
            // play out its tap animation.
            if (m_Model.satyrClicked == false)
            {
                m_RiftView.HideRift();
            }
        }

        public void TestForExitComplete()
        {
            // Compares the layer 0 state's short name hash with the hash of "Exit_Complete", so it
            // only matches while the animator sits in that state.
            if (m_RiftView.riftAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Exit_Complete"))
            {
                m_Model.isSatyrActive = false;
                // Animator triggers stay set until consumed, so both are cleared here to keep a
                // leftover exit or tap from firing on the next spawn.
                m_RiftView.riftAnimator.ResetTrigger("OnExit");
                m_RiftView.riftAnimator.ResetTrigger("OnTap");
            }
        }

        public void OnRiftClicked()
        {
            // Ignores taps unless the satyr is active, so one appearance is handled only once even
            // with repeated clicks.
            if(m_Model.isSatyrActive == false)
            {
                return;
            }
            m_Model.satyrClicked = true;
            m_Model.isSatyrActive = false;
            m_RiftView.StartDizzy();
            m_RiftView.RiftClicked();
            // When this returns true, the reward is granted only through the ad callback;
            // otherwise it is activated immediately below.
            if (m_Model.GenerateRewardOrAd())
            {
                m_Model.adActive = true;
                // show ad instead
                string queryMsg = m_Model.m_RiftData.queryDialogText;
                string mainReward = null;
                Sprite mainIcon = null;
                string claimMsg = m_Model.m_RiftData.claimDialogText;
                string subReward = null;
                Sprite subIcon = null;
                bool showWarning = false;
                // The defaults here apply to any reward type the switch does not list: null reward
                // strings and icons, no warning and empty extra info.
                string subRewardExtraInfo = string.Empty;

                switch(m_Model.currentRewardType)
                {
                    case UI.Models.RiftModel.ERiftRewardType.HardCurrency_Ad:
                        // Hard currency is shown as its plain ToString, while soft currency below
                        // goes through NumberStringGenerator.
                        m_DataContainer.telemetryModel.adOffer = m_Model.hardCurrencyReward.ToString() + " HC";
                        mainReward = m_Model.hardCurrencyReward.ToString();
                        subReward = mainReward;
                        mainIcon = m_Model.m_RiftData.hcIcon;
                        subIcon = mainIcon;
                        break;
                    case UI.Models.RiftModel.ERiftRewardType.SoftCurrency_Ad:
                        m_DataContainer.telemetryModel.adOffer = NumberStringGenerator.GetString(m_Model.softCurrencyReward) + " SC";
                        mainReward = NumberStringGenerator.GetString(m_Model.softCurrencyReward);
                        subReward = mainReward;
                        mainIcon = m_Model.m_RiftData.scIcon;
                        subIcon = mainIcon;
                        break;
                    case UI.Models.RiftModel.ERiftRewardType.Consumable_Ad:
                        // For consumables, telemetry records the rare-consumable query text
                        // instead of an amount, and the warning plus the consumable's localized
                        // info line are turned on.
                        m_DataContainer.telemetryModel.adOffer = m_Model.m_RiftData.queryRareConsummableRewardText;
                        mainReward = m_Model.consumableAdRewardCached.m_ConsumableName;   
                        subReward = m_Model.consumableAdRewardCached.m_ConsumableName;
                        mainIcon = m_Model.consumableAdRewardCached.m_ConsumableIcon;
                        subIcon = m_Model.consumableAdRewardCached.m_ConsumableIcon;
                        showWarning = true;
                        subRewardExtraInfo = string.Format(m_Model.consumableAdRewardCached.GetFormatedAndLocalizedInfostring());
                        break;
                }

                // ActivateReward is passed as a callback, so the reward is granted by the ad
                // model, not by this method.
                m_AdModel.OnStateGenerateAd(queryMsg, mainReward, mainIcon,
                        claimMsg, subReward, subIcon,
                        () => { m_Model.ActivateReward(); },
                        true, showWarning, subRewardExtraInfo);
            }
            else
            {
                m_Model.ActivateReward();
            }
        }
    }
}
