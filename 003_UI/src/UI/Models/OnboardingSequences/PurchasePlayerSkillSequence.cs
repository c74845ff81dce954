/*
 * Points the player at the first skill once it becomes affordable. When canAfford holds and the
 * onboarding slot is claimed, the highlight is sent and the skill's unlock callback is hooked.
 * Each later check ends the sequence as completed if the unlock fired, ends it without completion
 * if the skill is no longer affordable, or otherwise sends the highlight again.
 */
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
    public class PurchasePlayerSkillSequence : OnboardingSequence
    {
        private bool m_SkillPurchased;
        private SkillModel.OnSkillCB m_SkillUnlockedHandler;

        public PurchasePlayerSkillSequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
            m_SkillPurchased = isComplete;
        }

        /// <summary>
        /// Always index zero of the skill list, read on every access.
        /// </summary>
        private SkillModel m_TargetSkill { get { return m_DataContainer.skillModelList[0]; } }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (m_TargetSkill.canAfford)
                {
                    if (m_MainModel.SetCurrentSequence(this))
                    {
                        m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightPlayerSkill, this);
                        // Kept in a field so that EndSequenceHelper removes the same instance; the
                        // callback's argument is ignored.
                        m_SkillUnlockedHandler = (id) => { OnPlayerSkillPurchased(); };
                        m_TargetSkill.onUnlockedCB += m_SkillUnlockedHandler;
                    }
                }
            }
            else
            {
                if (m_SkillPurchased == true)
                {
                    EndSequence(true);
                }
                else if (m_TargetSkill.canAfford == false)
                {
                    // Ending with false leaves isComplete unset, so a later check can start the
                    // sequence again when the skill becomes affordable.
                    EndSequence(false);
                }
                else
                {
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HighlightPlayerSkill, this);
                }
            }
        }

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideOnboardingPointer, this);
            m_TargetSkill.onUnlockedCB -= m_SkillUnlockedHandler;
        }

        private void OnPlayerSkillPurchased()
        {
            m_SkillPurchased = true;
        }
    }
}
