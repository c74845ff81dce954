/*
 * Highlights the main hero quick-buy while the hero is affordable. When canAfford holds and the
 * onboarding slot is claimed, the highlight is sent and the quick-buy click event is hooked. Each
 * later check ends the sequence as completed if a quick-buy click was seen, ends it without
 * completion if the hero is no longer affordable, or otherwise sends the highlight again.
 */
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
    public class QuickBuyMainHeroSequence : OnboardingSequence
    {
        private bool m_QuickBuyComplete;

        public QuickBuyMainHeroSequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
            // Seeded from the persisted flag.
            m_QuickBuyComplete = isComplete;
        }

        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        private QuickBuyHeroModel m_QuickBuyHeroModel { get { return m_DataContainer.quickBuyHeroModel; } }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (m_HeroModel.canAfford)
                {
                    if (m_MainModel.SetCurrentSequence(this))
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightMainHeroQuickbuy, this);
                        // Any quick-buy click counts, whatever it buys; the handler is removed in
                        // EndSequenceHelper.
                        m_QuickBuyHeroModel.onQuickBuyButtonClicked += OnQuickBuyButtonClicked;
                    }
                }
            }
            else
            {
                if (m_QuickBuyComplete == true)
                {
                    EndSequence(true);
                }
                else if (m_HeroModel.canAfford == false)
                {
                    // Ending with false keeps the sequence eligible, so it can restart once the
                    // hero is affordable again.
                    EndSequence(false);
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightMainHeroQuickbuy, this);
                }
            }
        }

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            m_QuickBuyHeroModel.onQuickBuyButtonClicked -= OnQuickBuyButtonClicked;
        }

        private void OnQuickBuyButtonClicked()
        {
            m_QuickBuyComplete = true;
        }
    }
}
