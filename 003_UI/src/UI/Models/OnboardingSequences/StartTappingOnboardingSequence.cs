/*
 * Prompts the player to start tapping as soon as the onboarding slot is free, with no other
 * precondition. Claiming the slot subscribes to the enemy's take-damage event and shows the
 * prompt. The first damage event sets a flag, and the next check hides the prompt, detaches the
 * handler and ends the sequence as completed.
 */
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
    public class StartTappingOnboardingSequence : OnboardingSequence
    {
        private bool m_PlayerStartedTapping;
        private EnemyModel.TakeDmgCB m_TakeDamageHandler;

        public StartTappingOnboardingSequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
            : base(dataContainer, persistentData, sequenceKey)
        {
            // Seeded from the persisted flag, although a complete sequence never reaches the
            // helper.
            m_PlayerStartedTapping = isComplete;
        }

        private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }

        protected override void CheckOnboardingConditionsHelper()
        {
            if (isCurrentSequence == false)
            {
                if (m_MainModel.SetCurrentSequence(this))
                {
                    // All three arguments are ignored, so damage of any kind, including hero
                    // damage, counts as tapping; kept in a field so the same instance is removed
                    // at the end.
                    m_TakeDamageHandler = (dmg, isCrit, isHero) => { OnPlayerStartsTapping(); };
                    m_EnemyModel.takeDamageEvent += m_TakeDamageHandler;
                    m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.ShowStartTapping, this);
                }
            }
            else
            {
                if (m_PlayerStartedTapping == true)
                {
                    EndSequence(true);
                }
            }
        }

        protected override void EndSequenceHelper()
        {
            m_MainModel.SendOnboardingEvent(EOnboardingSequenceLabel.HideStartTapping, this);
            m_EnemyModel.takeDamageEvent -= m_TakeDamageHandler;
        }

        private void OnPlayerStartsTapping()
        {
            m_PlayerStartedTapping = true;
        }
    }
}
