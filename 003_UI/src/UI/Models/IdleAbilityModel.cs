/*
 * Tracks a timed idle boost whose start instant is stored in UTC; the remaining time and the end
 * instant are both derived from that start plus idleAbilityData.duration. The constructor
 * subscribes UpdateModel to the container's onModelUpdate, so every container update queues
 * onIdleAbilityUpdate with the current remaining time. StartBoost restarts the timer and counts
 * the use.
 */
using System;

namespace UI.Models
{
    public class IdleAbilityModel
    {
        public delegate void OnIdleAbilityUpdate( TimeSpan timeRemaining );
        public delegate void OnButtonClickedEvent();

        public OnIdleAbilityUpdate onIdleAbilityUpdate;
        public OnButtonClickedEvent onButtonClickedEvent;

        private BelroLix.Domain.PersistentData m_PersistentData;
        private DataContainer m_DataContainer;
        private Scripts.ViewUpdateEvents m_UpdateEvents;

        private string lastTimerKey = "lastTimerKey";

        public IdleAbilityModel(DataContainer dataContainer,
                                BelroLix.Domain.PersistentData persistentData,
                                Scripts.ViewUpdateEvents updateEvents)
        {
            m_PersistentData = persistentData;
            m_DataContainer = dataContainer;
            m_UpdateEvents = updateEvents;

            m_DataContainer.onModelUpdate += UpdateModel;
        }

        StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

        public Data.IdleAbilityData idleAbilityData { get { return m_DataContainer.idleAbilityData; } }

        public DateTime timeLastBonusStarted
        {
            // Reads as DateTime.MinValue when no boost was ever started, which makes the remaining
            // time hugely negative.
            get { return m_PersistentData.GetValue(lastTimerKey, DateTime.MinValue); }
            set { m_PersistentData.SetValue(lastTimerKey, value); }
        }

        /// <summary>
        /// Not clamped at zero: a 30 minute boost started 10 minutes ago gives 20 minutes, and one
        /// started 40 minutes ago gives minus 10 minutes.
        /// </summary>
        public TimeSpan bonusTimeRemaining
        {
            get
            {
                var timeDiff = DateTime.UtcNow - timeLastBonusStarted;
                var remaining = idleAbilityData.duration - timeDiff;

                return remaining;
            }
        }

        public DateTime timeBonusEnds { get { return timeLastBonusStarted + idleAbilityData.duration; } }

        private void UpdateModel()
        {
            if (onIdleAbilityUpdate != null)
            {
                m_UpdateEvents.AddEvent(() => { onIdleAbilityUpdate(bonusTimeRemaining); });
            }
        }

        public void SendButtonClickedEvent()
        {
            if (null != onButtonClickedEvent)
            {
                m_UpdateEvents.AddEvent(() => { onButtonClickedEvent(); });
            }
        }

        /// <summary>
        /// Overwrites any earlier start, so a running boost is restarted at full duration.
        /// </summary>
        public void StartBoost()
        {
            timeLastBonusStarted = DateTime.UtcNow;
            m_StatTrackingModel[Data.StatTrackingData.EStatType.IdleAbilitiesUsed] += 1.0;
        }
    }
}
