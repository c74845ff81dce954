using System;
using UnityEngine;

namespace UI.Models
{
    /// <summary>
    /// Works out gold earned while away, and predicts future idle gold, from purchased sidekick
    /// DPS, enemy health and the idle boost.
    /// </summary>
    public class IdleFarmModel
    {
        #region Delegates
        public delegate void OnIdleGoldAwarded();
        #endregion

        #region Events
        public OnIdleGoldAwarded onIdleGoldAwarded;
        #endregion

        #region Members
        private BelroLix.Domain.PersistentData m_PersistentData;
        private DataContainer m_DataContainer;
        private Scripts.ViewUpdateEvents m_UpdateEvents;
        /// <summary>
        /// Gold-award events raised before Init are held back and sent from Init, so listeners
        /// attached after construction still get them.
        /// </summary>
        private bool m_firstInitComplete;

        private bool m_SendGoldEvent;
        #endregion

        #region Keys
        private string m_keyDateTimeOfSave = "save_date";
        #endregion

        #region Data

        private double m_CurrencyCollected;
        private double m_TimeSpentIdle;
        #endregion

        #region Constructor
        /// <summary> Constructor for the idle farm model. </summary>
        /// <param name="dCont"> The data container that the model needs to access. </param>
        /// <param name="updateEvents"> The event bus for accessing events that need creation for update. </param>
        public IdleFarmModel(   BelroLix.Domain.PersistentData persistentData,
                                DataContainer dCont,
                                Scripts.ViewUpdateEvents updateEvents)
        {
            m_PersistentData = persistentData;
            m_DataContainer = dCont;
            m_UpdateEvents = updateEvents;
            m_firstInitComplete = false;
        }
        #endregion

        #region Properties
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        
        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }

        private IdleAbilityModel m_IdleAbilityModel { get { return m_DataContainer.idleAbilityModel; } }

        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

        /// <summary> The date the player last saved and logged out. </summary>
        public System.DateTime dateTime
        {
            // With no saved date this falls back to now, so a first run counts as zero seconds
            // idle.
            private get { return m_PersistentData.GetValue(m_keyDateTimeOfSave, DateTime.UtcNow); }
            set { m_PersistentData.SetValue(m_keyDateTimeOfSave, value); }
        }

        public double IdleCurrencyAccumulated { get { return m_CurrencyCollected; } }
        public double timeSpentIdle { get { return m_TimeSpentIdle; } }
        #endregion

        public void SendGoldAwardedEvent()
        {
            if (m_firstInitComplete)
            {
                if (null != onIdleGoldAwarded)
                { m_UpdateEvents.AddEvent(() => { onIdleGoldAwarded(); }); }
            }
            else
            { m_SendGoldEvent = true; }
        }

        public void Init()
        {
            if (m_SendGoldEvent)
            {
                if (null != onIdleGoldAwarded)
                { m_UpdateEvents.AddEvent(() => { onIdleGoldAwarded(); }); }
                m_SendGoldEvent = false;
            }

            m_firstInitComplete = true;
        }

        public void ComputeIdleCurrencyCollected()
        {
            // Update consecutive days played stat
            var now = DateTime.UtcNow;
            var daybefore = now.Subtract( TimeSpan.FromDays( 1.0 ) );
            var yesterday = daybefore.Date;
            // The streak grows only when the last save fell on the previous UTC day. It resets
            // after a gap of two or more days, and same-day saves leave it unchanged.
            if (dateTime.Date == yesterday)
            { m_StatTrackingModel[Data.StatTrackingData.EStatType.ConsecutiveDaysPlayed] += 1.0; }
            else if (dateTime.Date < yesterday)
            { m_StatTrackingModel[Data.StatTrackingData.EStatType.ConsecutiveDaysPlayed] = 0.0; }

            m_TimeSpentIdle = ( DateTime.UtcNow - dateTime ).TotalSeconds;

            // First calculate the total damage
            double totalIdleDamage = 0D;

            foreach (var sidekick in m_DataContainer.sidekickModelList)
            {
                if (sidekick.isPurchased)
                {
                    // Seconds idle multiplied by each sidekick's DPS.
                    totalIdleDamage += m_TimeSpentIdle * sidekick.totalDps;
                }
            }

            // Next Calculate the number of enemies killeds
            long enemiesKilled = ( long )(totalIdleDamage / m_DataContainer.enemyModel.maxEnemyHealth);

            //this can sometimes overrun to negative due to multiplication with a large number
            if (enemiesKilled < 0)
            {
                // A negative result is treated as the largest possible kill count. The cap below
                // then limits it.
                enemiesKilled = long.MaxValue;
            }

            if( enemiesKilled > 0 )
            {
                // At most one kill per idle second. For example, 3600 seconds idle caps kills at
                // 3600 however high the damage.
                enemiesKilled = Math.Min( enemiesKilled, (long)m_TimeSpentIdle);
            }

            if (enemiesKilled != 0)
            {
                // find the number of 10x gold you should have received
                int num10xGold = (int)Math.Floor(enemiesKilled * m_CurrencyModel.tenTimesGoldChance);
                // reduce the number of gold gotten (the 10x gold isn't part of this)
                enemiesKilled -= num10xGold;
                // get all the prices of the main rewards
                double goldRewardBefore = m_CurrencyModel.ApplyMultipliers(enemiesKilled * m_ProgressionModel.GetValueDroppedForProgressionState(m_ProgressionModel.stageProgression), false);
                // A share of kills, set by tenTimesGoldChance, drop ten times the usual gold. For
                // example, 1000 kills at 0.02 gives 20 kills at 10x and 980 at 1x.
                double goldReward10xBefore = 10 * m_CurrencyModel.ApplyMultipliers(num10xGold * m_ProgressionModel.GetValueDroppedForProgressionState(m_ProgressionModel.stageProgression), false);
                double totalGoldRewardBefore = goldRewardBefore + goldReward10xBefore;

                // calculate the number of seconds which were affected by the bonus
                var secondsBonusAffected = m_IdleAbilityModel.timeBonusEnds - dateTime;
                // calculate how much of the gold gotten should have the bonus applied to it
                var bonusMultiplier = Math.Max(0.0, Math.Min(secondsBonusAffected.TotalSeconds / m_TimeSpentIdle, 1.0));
                // calculate the total bonused and not gold for the time afk
                m_CurrencyCollected = (1 - bonusMultiplier) * totalGoldRewardBefore + bonusMultiplier * (totalGoldRewardBefore * m_IdleAbilityModel.idleAbilityData.multiplier);
            }
            else
            {
                m_CurrencyCollected = 0;
            }
        }

        /// <summary>
        /// Estimates gold for the next futureTime, using the same per-second kill cap and 10x split
        /// as the idle calculation.
        /// </summary>
        public double PredictIdleCurrencyCollected(TimeSpan futureTime)
        {
            double secondsPassed = futureTime.TotalSeconds;
            // First calculate the total damage
            double totalIdleDamage = 0D;

            foreach (var sidekick in m_DataContainer.sidekickModelList)
            {
                if (sidekick.isPurchased)
                {
                    totalIdleDamage += secondsPassed * sidekick.totalDps;
                }
            }

            // Next Calculate the number of enemies killeds
            long enemiesKilled = (long)(totalIdleDamage / m_DataContainer.enemyModel.maxEnemyHealth);

            //this can sometimes overrun to negative due to multiplication with a large number
            if (enemiesKilled < 0)
            {
                enemiesKilled = long.MaxValue;
            }

            if (enemiesKilled > 0)
            {
                enemiesKilled = Math.Min(enemiesKilled, (long)secondsPassed);
            }

            if (enemiesKilled != 0)
            {
                // find the number of 10x gold you should have received
                int num10xGold = (int)Math.Floor(enemiesKilled * m_CurrencyModel.tenTimesGoldChance);
                // reduce the number of gold gotten (the 10x gold isn't part of this)
                enemiesKilled -= num10xGold;
                // get all the prices of the main rewards
                double goldRewardBefore = m_CurrencyModel.ApplyMultipliers(enemiesKilled * m_ProgressionModel.GetValueDroppedForProgressionState(m_ProgressionModel.stageProgression), false);
                double goldReward10xBefore = 10 * m_CurrencyModel.ApplyMultipliers(num10xGold * m_ProgressionModel.GetValueDroppedForProgressionState(m_ProgressionModel.stageProgression), false);
                double totalGoldRewardBefore = goldRewardBefore + goldReward10xBefore;

                // calculate the number of seconds which were affected by the bonus
                var secondsBonusAffected = m_IdleAbilityModel.timeBonusEnds - DateTime.UtcNow;
                // calculate how much of the gold gotten should have the bonus applied to it
                var bonusMultiplier = Math.Max(0.0, Math.Min(secondsBonusAffected.TotalSeconds / secondsPassed, 1.0));
                // calculate the total bonused and not gold for the time afk
                return (1 - bonusMultiplier) * totalGoldRewardBefore + bonusMultiplier * (totalGoldRewardBefore * m_IdleAbilityModel.idleAbilityData.multiplier);
            }
            else
            {
                return 0;
            }
        }
    }
}
