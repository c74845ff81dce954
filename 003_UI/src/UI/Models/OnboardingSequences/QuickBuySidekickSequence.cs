/*
 * Highlights the sidekick quick-buy while the sidekick named by the quick-buy model's last
 * purchase is affordable. When the onboarding slot is claimed, the highlight is sent and the
 * quick-buy click event is hooked. Each later check ends the sequence as completed after a click,
 * ends it without completion if that sidekick is no longer affordable, or sends the highlight
 * again.
 */
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
    public class QuickBuySidekickSequence : OnboardingSequence
    {
        private bool m_QuickBuyComplete;

        public QuickBuySidekickSequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
            m_QuickBuyComplete = isComplete;
        }

        /// <summary>
        /// Looked up again on every access from lastPurchasedSidekickId, so the target can change
        /// between checks; the id is used directly as a list index.
        /// </summary>
        private SidekickModel m_TargetModel { get { return m_DataContainer.sidekickModelList[m_QuickBuyModel.lastPurchasedSidekickId]; } }
        private QuickBuySidekickModel m_QuickBuyModel { get { return m_DataContainer.quickBuySidekickModel; } }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (m_TargetModel.canAfford)
                {
                    if (m_MainModel.SetCurrentSequence(this))
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightSidekickQuickbuy, this);
                        m_QuickBuyModel.onQuickBuyButtonClicked += OnQuickBuyButtonClicked;
                    }
                }
            }
            else
            {
                if (m_QuickBuyComplete == true)
                {
                    EndSequence(true);
                }
                else if (m_TargetModel.canAfford == false)
                {
                    // Ending with false keeps the sequence eligible, so it can start again when
                    // the target becomes affordable.
                    EndSequence(false);
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightSidekickQuickbuy, this);
                }
            }
        }

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            m_QuickBuyModel.onQuickBuyButtonClicked -= OnQuickBuyButtonClicked;
        }

        private void OnQuickBuyButtonClicked()
        {
            m_QuickBuyComplete = true;
        }
    }
}
