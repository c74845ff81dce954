/*
 * Shows a popup each time the idle farm awards idle gold. ActivationHelper subscribes to the award
 * event, which sets a flag; the next condition check claims the onboarding slot, requests the
 * popup and wires its button through connectPopupButton. A click lets the following check end the
 * sequence. It ends with false, so isComplete stays unset and the award subscription stays in
 * place, and the same cycle runs again on the next award.
 */
using BelroLix.Domain;
using UnityEngine.UI;

namespace UI.Models.OnboardingSequences
{
    public class IdleGoldSequence : OnboardingSequence
    {
        private bool m_IdleGoldAwarded;
        private bool m_PopupComplete;

        private Button.ButtonClickedEvent m_ClickEvent;

        public IdleGoldSequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
            m_IdleGoldAwarded = false;
        }

        private IdleFarmModel m_IdleFarmModel { get { return m_DataContainer.idleFarmModel; } }

        protected override void ActivationHelper()
        {
            m_IdleFarmModel.onIdleGoldAwarded += OnIdleGoldAwarded;
        }

        private void OnIdleGoldAwarded()
        {
            m_IdleGoldAwarded = true;
            // Clears the click flag so that a popup answered in an earlier cycle cannot end a new
            // cycle at once.
            m_PopupComplete = false;
        }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (m_IdleGoldAwarded)
                {
                    if (m_MainModel.SetCurrentSequence(this))
                    {
                        m_MainModel.connectPopupButton += OnPopupButtonConnect;
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowIdleGoldPopup, this);
                    }
                }
            }
            else
            {
                if (m_PopupComplete == true)
                {
                    // False keeps the sequence eligible; clearing the award flag after ending
                    // stops the next check from claiming the slot again until another award
                    // arrives.
                    EndSequence(false);
                    m_IdleGoldAwarded = false;
                }
            }
        }

        private void OnPopupButtonConnect(Button.ButtonClickedEvent clickedEvent, EOnboardingSequenceLabel label)
        {
            if (label == EOnboardingSequenceLabel.ShowIdleGoldPopup)
            {
                m_ClickEvent = clickedEvent;
                m_ClickEvent.AddListener(ClickHandler);
                m_MainModel.connectPopupButton -= OnPopupButtonConnect;
            }
        }

        private void ClickHandler()
        {
            m_PopupComplete = true;
        }

        protected override void EndSequenceHelper()
        {
            // Expects OnPopupButtonConnect to have stored the popup's click event before the
            // sequence ends.
            m_ClickEvent.RemoveListener(ClickHandler);
        }
    }
}
