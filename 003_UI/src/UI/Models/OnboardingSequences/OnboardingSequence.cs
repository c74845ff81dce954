/*
 * Base for onboarding steps whose completion is stored in persistent data. Activate runs the
 * subclass hook only while the step is incomplete. CheckOnboardingConditions is polled from
 * outside; it returns true once the step is complete and otherwise runs the subclass step logic.
 * Subclasses claim the onboarding model's current-sequence slot themselves, and EndSequence saves
 * the result, runs subclass cleanup and then releases the slot.
 */
using BelroLix.Domain;

namespace UI.Models.OnboardingSequences
{
    public abstract class OnboardingSequence
    {
        private const string k_IsCompleteKeySegment = "is_complete_key";

        protected DataContainer m_DataContainer;
        protected PersistentData m_PersistentData;
        protected string m_SequenceKey;

        private string m_IsCompleteKey;
        protected OnboardingModel m_MainModel { get { return m_DataContainer.onbaordingModel; } }

        public OnboardingSequence(DataContainer dataContainer, PersistentData persistentData, string sequenceKey)
        {
            m_DataContainer = dataContainer;
            m_PersistentData = persistentData;
            // The suffix is appended with no separator, so a sequence key "intro" gives
            // "introis_complete_key".
            m_IsCompleteKey = sequenceKey + k_IsCompleteKeySegment;
        }

        public bool isComplete
        {
            get { return m_PersistentData.GetValue<bool>(m_IsCompleteKey, false); }
            private set
            {
                m_PersistentData.SetValue(m_IsCompleteKey, value);
            }
        }

        public bool isCurrentSequence { get { return m_MainModel.currentSequence == this; } }

        public void Activate()
        {
            if (isComplete == false)
            {
                ActivationHelper();
            }
        }

        protected void EndSequence(bool completed)
        {
            // Saved before cleanup and release; passing false stores false, so the sequence keeps
            // being polled and can start again.
            isComplete = completed;
            EndSequenceHelper();
            m_MainModel.ClearCurrentSequence(this);
        }

        protected abstract void EndSequenceHelper();

        protected virtual void ActivationHelper() { }

        public bool CheckOnboardingConditions()
        {
            // A complete step returns true without running subclass logic; an incomplete step
            // always returns false, even on the check that ends it.
            if (isComplete == true) return true;

            CheckOnboardingConditionsHelper();

            return false;
        }

        protected abstract void CheckOnboardingConditionsHelper();
    }
}
