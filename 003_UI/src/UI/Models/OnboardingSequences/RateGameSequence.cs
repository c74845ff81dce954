/*
 * Asks the player to rate the game once stage progression reaches the target stage while the
 * network is reachable. Claiming the slot subscribes OnPopupConnect and requests the popup, which
 * reports its confirm and decline buttons as separate connections, and each gets its own handler.
 * Either click marks the popup done; the next check sends OpenRateGame only if the player
 * confirmed, and then ends the sequence as completed in both cases.
 */
using BelroLix.Domain;
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class RateGameSequence : OnboardingSequence
    {
        /// <summary>
        /// Compared with &gt;=, so stage 76 and any later stage qualify.
        /// </summary>
        private const int k_TargetStage = 76;

        private Button.ButtonClickedEvent m_ConfirmedClickEvent;
        private Button.ButtonClickedEvent m_DeclincedClickEvent;

        private bool m_Confirmed;
        private bool m_PopupComplete;

        public RateGameSequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
        }

        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (m_ProgressionModel.stageProgression >= k_TargetStage)
                {
                    // The slot is claimed only when online, since the popup is shown only then;
                    // offline the check repeats on later updates.
                    if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable && m_MainModel.SetCurrentSequence(this))
                    {
                        m_MainModel.connectPopupButton += OnPopupConnect;

                        if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
                        {
                            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowRateGamePopup, this);
                        }
                    }
                }
            }
            else
            {
                if (m_PopupComplete)
                {
                    // A decline also ends the sequence as completed, so the request is not shown
                    // again after either answer.
                    if (m_Confirmed)
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.OpenRateGame, this);
                    }
                    EndSequence(true);
                }
            }
        }

        private void OnPopupConnect(Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label)
        {
            // Each label stores its own event, and the handler unsubscribes only after both are
            // stored, so the two connections may arrive in either order.
            if (label == EOnboardingSequenceLabel.ConnectConfirmButton)
            {
                m_ConfirmedClickEvent = clickedEvent;
                m_ConfirmedClickEvent.AddListener(ConfirmClickHandler);
            }
            else if (label == EOnboardingSequenceLabel.ConnectDeclineButton)
            {
                m_DeclincedClickEvent = clickedEvent;
                m_DeclincedClickEvent.AddListener(DeclineClickHandler);
            }

            if (m_ConfirmedClickEvent != null && m_DeclincedClickEvent != null)
            {
                m_MainModel.connectPopupButton -= OnPopupConnect;
            }
        }

        private void ConfirmClickHandler()
        {
            // Sets both flags, so the next check sees the confirmation together with completion.
            m_Confirmed = true;
            m_PopupComplete = true;
        }

        private void DeclineClickHandler()
        {
            m_PopupComplete = true;
        }

        protected override void EndSequenceHelper()
        {
            // Expects both buttons to have been connected before the sequence ends.
            m_ConfirmedClickEvent.RemoveListener(ConfirmClickHandler);
            m_DeclincedClickEvent.RemoveListener(DeclineClickHandler);
        }
    }
}
