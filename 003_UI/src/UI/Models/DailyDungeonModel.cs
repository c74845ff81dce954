/*
 * Runs the once-per-UTC-day dungeon: it picks the day's dungeon data, tracks how far the player
 * has fought through its enemy list, and grants a reward from a list that advances with a
 * completion streak. All progress lives in PersistentData under the key strings below, so quitting
 * and re-entering on the same UTC day resumes where the player left off. StartDungeon must run
 * before fights so the base difficulty and progression are set before
 * GameplayModel.SetGameplayState reads difficultyLevel to size enemy health. LeaveDungeon restores
 * the main progression's era, crowd colour and gameplay state. Listeners are handed to
 * ViewUpdateEvents.AddEvent as closures rather than called here.
 */
namespace UI.Models
{
    using Data;
    using Gameplay.Models;
    using BelroLix.Domain;
    using Scripts;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class DailyDungeonModel
    {
        private DataContainer m_DataContainer;
        private PersistentData m_PersistentData;
        private ViewUpdateEvents m_UpdateEvents;

        public DailyDungeonModel(DataContainer dataContainer, PersistentData persistentData, ViewUpdateEvents updateEvents)
        {
            m_DataContainer = dataContainer;
            m_PersistentData = persistentData;
            m_UpdateEvents = updateEvents;
        }

        #region Events

        public delegate void OnDailyDungeonEnteredEvent(DailyDungeonData data);

        public delegate void OnLeaveDungeonEvent(bool succeed);

        public OnDailyDungeonEnteredEvent onDailyDungeonEntered;

        public OnLeaveDungeonEvent onLeaveDungeon;

        #endregion Events

        #region Keys

        /// <summary>
        /// Keys under which the dungeon's state is stored in PersistentData; renaming one makes
        /// saved values under the old key unreachable.
        /// </summary>
        private string m_LastDailyCompletedDateKey = "last_daily_completed_date_key";
        private string m_LastDailyStartedDateKey = "last_daily_started_date_key";
        private string m_ConsecutiveDaysKey = "consecutive_days_key";
        private string m_DailyBattleProgressionKey = "daily_battle_progression_key";
        private string m_DifficultyLevelKey = "difficulty_level_key";
        private string m_NumberOfTimesDailyStartedKey = "Number_Of_Times_Daily_Dungeon_Started";

        #endregion Keys

        #region Properties

        /// <summary>
        /// Each of these reads through DataContainer on every access, so replacing a model in the
        /// container is picked up without touching this class.
        /// </summary>
        private InventoryModel m_InventoryModel { get { return m_DataContainer.inventoryModel; } }
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        private ConsumableDropRateModel m_DropRateModel { get { return m_DataContainer.dropRateModel; } }
        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
        private List<DailyDungeonData> m_DailyDungeonData { get { return m_DataContainer.dailyDungeonData; } }
        private Data.DailyDungeonCommonData m_DailyDungeonCommonData { get { return m_DataContainer.dailyDungeonCommonData; } }
        private GameplayModel m_GameplayModel { get { return m_DataContainer.gameplayModel; } }
        private EraTransitionModel m_EraTransitionModel { get { return m_DataContainer.eraTransitionModel; } }
        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
        private CollectableManagerModel m_CollectableManagerModel { get { return m_DataContainer.collectableManagerModel; } }
        private CrowdModel m_CrowdModel { get { return m_DataContainer.crowdModel; } }

        #endregion Properties

        /// <summary>
        /// Defaults to DateTime.MinValue when never set, which makes every date comparison below
        /// treat the player as never having completed or started a dungeon.
        /// </summary>
        public DateTime lastDailyCompletedDate
        {
            get { return m_PersistentData.GetValue(m_LastDailyCompletedDateKey, DateTime.MinValue); }
            set { m_PersistentData.SetValue(m_LastDailyCompletedDateKey, value); }
        }

        public DateTime lastDailyStartedDate
        {
            get { return m_PersistentData.GetValue(m_LastDailyStartedDateKey, DateTime.MinValue); }
            set { m_PersistentData.SetValue(m_LastDailyStartedDateKey, value); }
        }

        public int consecutiveDays
        {
            // Reading this property can write: if the last completion was before yesterday (UTC),
            // the streak is reset to 0 in storage first. Example: completed two days ago gives 0;
            // completed yesterday keeps the stored count.
            get
            {
                if (lastDailyCompletedDate.Date < DateTime.UtcNow.Date.Subtract(TimeSpan.FromDays(1d)))
                {
                    m_PersistentData.SetValue(m_ConsecutiveDaysKey, 0);
                }
                return m_PersistentData.GetValue(m_ConsecutiveDaysKey, 0);
            }
            set { m_PersistentData.SetValue(m_ConsecutiveDaysKey, value); }
        }

        public int dailyBattleProgression
        {
            get { return m_PersistentData.GetValue(m_DailyBattleProgressionKey, 0); }
            set { m_PersistentData.SetValue(m_DailyBattleProgressionKey, value); }
        }

        private int baseDifficultyLevel
        {
            get { return m_PersistentData.GetValue(m_DifficultyLevelKey, 1); }
            set { m_PersistentData.SetValue(m_DifficultyLevelKey, value); }
        }

        public int difficultyLevel
        {
            // Adds the per-fight offset for the current enemy to the base level chosen at start.
            // Example: base 10, extraDifficultyLevels [0, 1, 3], progression 2 gives 13.
            get { return baseDifficultyLevel + currentyDailyDungeonData.extraDifficultyLevels[dailyBattleProgression]; }
        }

        public DailyDungeonData currentyDailyDungeonData
        {
            // Rotates through the dungeon list by UTC day of month, so the choice changes at UTC
            // midnight. Example: day 17 with 5 entries gives index 2. The list must not be empty.
            get { return m_DailyDungeonData[DateTime.UtcNow.Day % m_DailyDungeonData.Count]; }
        }

        public bool dailyDungeonStarted
        {
            get { return (lastDailyStartedDate.Date == DateTime.UtcNow.Date); }
        }

        public bool isFightingBoss
        {
            // The boss is the last entry of enemyDataList, so progression equal to Count - 1 means
            // the boss fight.
            get { return (dailyBattleProgression == currentyDailyDungeonData.enemyDataList.Count - 1); }
        }

        public bool isComplete
        {
            // Needs both progression past the last enemy and a completion stamped today, so
            // progression left over from an earlier day does not count.
            get { return (dailyBattleProgression >= currentyDailyDungeonData.enemyDataList.Count && lastDailyCompletedDate.Date == DateTime.UtcNow.Date); }
        }

        public EnemyData currentEnemyData { get { return currentyDailyDungeonData.enemyDataList[dailyBattleProgression]; } }
        /// <summary>
        /// Indexed by the streak; GrantDailyReward wraps the streak back to 0 so it stays below
        /// rewards.Count.
        /// </summary>
        public EventReward reward { get { return m_DailyDungeonCommonData.rewards[consecutiveDays]; } }

        public void GrantDailyReward()
        {
            // The reward is read before the streak is advanced below, so the player gets the
            // reward for the streak they had on entering.
            EventReward rewardToGrant = m_DailyDungeonCommonData.rewards[consecutiveDays];
            m_DataContainer.telemetryModel.DailyCompleted();
            switch (rewardToGrant.rewardType)
            {
                case EEventRewardType.CommonConsumable:
                    m_CollectableManagerModel.SpawnConsummable(m_DropRateModel.GetRandomConsumable(EConsumableRarity.Common));
                    break;

                case EEventRewardType.Fans:
                    // Fans grows prestige points by a fraction of the current total, truncated to
                    // int. Example: 1000 points with rewardAmount 0.1 becomes 1100.
                    m_ProgressionModel.prestigePoints = m_ProgressionModel.prestigePoints + (int)(m_ProgressionModel.prestigePoints * rewardToGrant.rewardAmount);
                    break;

                case EEventRewardType.HardCurrency:
                    m_CollectableManagerModel.SpawnHardCurrencyCoins((int)rewardToGrant.rewardAmount);
                    break;

                case EEventRewardType.SoftCurrency:
                    // Soft currency is sized at the last, boss-level difficulty of the day's
                    // dungeon rather than the current fight, then scaled by rewardAmount and the
                    // currency multipliers and split evenly over 20 spawned coins.
                    int difficulty = baseDifficultyLevel + currentyDailyDungeonData.extraDifficultyLevels[(currentyDailyDungeonData.extraDifficultyLevels.Count - 1)];
                    double softCurrency = rewardToGrant.rewardAmount * m_CurrencyModel.ApplyMultipliers(m_ProgressionModel.GetValueDroppedForProgressionState(difficulty));
                    m_CollectableManagerModel.spawnSCCoinsEvent(20, softCurrency / 20d, 0);
                    break;

                case EEventRewardType.UncommonConsumable:
                    m_CollectableManagerModel.SpawnConsummable(m_DropRateModel.GetRandomConsumable(EConsumableRarity.Uncommon));
                    break;
            }
            // The completion date is written before the streak is incremented so the
            // consecutiveDays getter sees today's date and does not reset the count mid-update.
            lastDailyCompletedDate = DateTime.UtcNow;
            consecutiveDays++;
            // Wraps the streak once it reaches the reward count. Example: with 7 rewards, the 7th
            // completion takes the streak to 7, which wraps to 0.
            if (consecutiveDays % m_DailyDungeonCommonData.rewards.Count == 0)
            {
                consecutiveDays = 0;
            }
            m_StatTrackingModel[StatTrackingData.EStatType.DailyDungeonsFinished]++;
        }

        public void LeaveDungeon(bool succeed = false)
        {
            // Restores the main-game era, crowd tint and era listeners, then returns to
            // Progression while the stage's enemies remain, or Grind once battleProgression
            // reaches enemiesPerStage.
            m_EraTransitionModel.TriggerEraTransition(m_ProgressionModel.currentEra.eraFullName);
            m_CrowdModel.SetCrowdColor(m_ProgressionModel.currentEra.crowdTintColor);
            m_ProgressionModel.onEraChangedEvent(m_ProgressionModel.currentEra);
            m_GameplayModel.SetGameplayState(m_ProgressionModel.battleProgression < m_ProgressionModel.enemiesPerStage ? EGameplayState.Progression : EGameplayState.Grind);
            if (onLeaveDungeon != null)
            {
                // succeed defaults to false, so callers that don't pass it, such as
                // GameplayModel.OnLeaveBoss, report a failed or abandoned run.
                m_UpdateEvents.AddEvent(() => onLeaveDungeon(succeed));
            }
        }

        public void StartDungeon()
        {
            // Counts the starts of the current UTC day and reports them to telemetry; the first
            // start of a UTC day counts from 1.
            int numDailys = (dailyDungeonStarted ? m_PersistentData.GetValue(m_NumberOfTimesDailyStartedKey, 0) : 0) + 1;
            m_PersistentData.SetValue(m_NumberOfTimesDailyStartedKey, numDailys);
            m_DataContainer.telemetryModel.DailyStart(numDailys);

            if (onDailyDungeonEntered != null)
            {
                m_UpdateEvents.AddEvent(() => onDailyDungeonEntered(currentyDailyDungeonData));
            }
            m_EraTransitionModel.TriggerEraTransition(currentyDailyDungeonData.eraFullName);
            m_CrowdModel.SetCrowdColor(currentyDailyDungeonData.crowdTintColor);
            // Only the first start of a UTC day resets progression and rolls the base difficulty;
            // later starts the same day resume the stored fight.
            if (!dailyDungeonStarted)
            {
                dailyBattleProgression = 0;
                // Base difficulty scales with the best main-game stage reached, floored at the
                // dungeon's minimum. Example: highest 40, factor 0.5 gives 20; with minimum 25 it
                // gives 25.
                baseDifficultyLevel = Mathf.Max(currentyDailyDungeonData.minStartingDifficultyLevel, (int)(m_StatTrackingModel[StatTrackingData.EStatType.HighestGigReached] * currentyDailyDungeonData.startingLevelFactor));
                lastDailyStartedDate = DateTime.UtcNow;
                m_PersistentData.SetValue(m_NumberOfTimesDailyStartedKey, numDailys);
            }
            // This call must come last: SetGameplayState sets enemy health from difficultyLevel,
            // which depends on the progression and base difficulty written above.
            m_GameplayModel.SetGameplayState(dailyBattleProgression < currentyDailyDungeonData.enemyDataList.Count - 1 ? EGameplayState.DailyProgression : EGameplayState.DailyBoss);
        }
    }
}
