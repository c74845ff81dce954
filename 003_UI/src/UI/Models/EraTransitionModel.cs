/*
 * Passes a request to change the displayed era by name to the subscribed listener through
 * ViewUpdateEvents; with no subscriber the request is dropped.
 */
namespace UI.Models
{
    using Scripts;

    public class EraTransitionModel
    {
        private ViewUpdateEvents m_UpdateEvents;

        public EraTransitionModel(ViewUpdateEvents updateEvents)
        {
            m_UpdateEvents = updateEvents;
        }
        #region Events

        public delegate void OnTriggerEraTransitionEvent(string eraName);

        public OnTriggerEraTransitionEvent onTriggerEraTransition;

        #endregion Events

        public void TriggerEraTransition(string eraName)
        {
            if (onTriggerEraTransition != null)
            {
                m_UpdateEvents.AddEvent(() => onTriggerEraTransition(eraName));
            }
        }
    }
}
