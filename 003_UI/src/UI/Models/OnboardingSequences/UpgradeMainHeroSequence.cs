/*
 * Points the player at the main hero upgrade while it is affordable. When canAfford holds and the
 * onboarding slot is claimed, the highlight is sent and the hero's level-change event is hooked.
 * Each later check ends the sequence as completed after any level change, ends it without
 * completion when the hero is no longer affordable, or sends the highlight again.
 */
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
    public class UpgradeMainHeroSequence : OnboardingSequence
    {
        private bool m_HeroLeveledUp;

        public UpgradeMainHeroSequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
            m_HeroLeveledUp = isComplete;
        }

        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (m_HeroModel.canAfford)
                {
                    if (m_MainModel.SetCurrentSequence(this))
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightUpgradeMainHero, this);
                        // Any level change counts as the upgrade; the handler is removed in
                        // EndSequenceHelper.
                        m_HeroModel.onLevelChangedEvent += OnHeroLevelChanged;
                    }
                }
            }
            else
            {
                if (m_HeroLeveledUp == true)
                {
                    EndSequence(true);
                }
                else if (m_HeroModel.canAfford == false)
                {
                    // Ending with false keeps the sequence eligible, so it can start again when
                    // the hero becomes affordable.
                    EndSequence(false);
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightUpgradeMainHero, this);
                }
            }
        }

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            m_HeroModel.onLevelChangedEvent -= OnHeroLevelChanged;
        }

        private void OnHeroLevelChanged()
        {
            m_HeroLeveledUp = true;
        }
    }
}
