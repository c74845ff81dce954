/*
 * Tracks one achievement's progress and level, both read from and written to persistent data on
 * every access rather than cached. Level definitions come from the achievement data at index m_ID.
 * The derived properties pick the entry for the current level and fall back to the last entry once
 * level reaches maxLevel. SetProgress stores a value capped at maxValue and raises
 * onAchievementUpdated at once. LevelUp pays the current level's reward in hard currency, advances
 * the level and queues its notifications on the view update events.
 */
using UnityEngine;
using BelroLix.Domain;
using System;

using Scripts;

namespace UI.Models
{
    public class AchievementModel
    {
        public delegate void OnAchievementUpdated(int id);
        public OnAchievementUpdated onAchievementUpdated;
        public OnAchievementUpdated onAchievementUnlocked;
        public delegate void OnThresholdMet(int id, int reward);

        private int m_ID;

        private DataContainer m_DataContainer;
        private PersistentData m_PersistentData;
        private ViewUpdateEvents m_UpdateEvents;

        /// <summary>
        /// Keys are the same for every instance; each achievement keeps them in its own save slot
        /// (achievement_key_&lt;id&gt;), so progress and level stay apart.
        /// </summary>
        private string m_ProgressKey = "achievement_progress_key";
        private string m_LevelKey = "achievement_level_key";
        CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }

        public AchievementModel(int id, DataContainer dataContainer, PersistentData persistentData, ViewUpdateEvents updateEvents)
        {
            m_ID = id;
            m_DataContainer = dataContainer;
            m_PersistentData = persistentData;
            m_UpdateEvents = updateEvents;
        }

        public Data.AchievementData m_Data { get { return m_DataContainer.achievmentData[m_ID]; } }

        public Data.StatTrackingData.EStatType statType { get { return m_Data.statType; } }
        /// <summary>
        /// With maxLevel 3, levels 0 to 2 show their own text and level 3 or higher reuses
        /// levels[2]; no levels at all gives an empty string.
        /// </summary>
        public string description { get { return maxLevel == 0 ? string.Empty : level >= maxLevel ? m_Data.levels[maxLevel-1].description : m_Data.levels[level].description; } }

        public int maxLevel { get { return m_Data.maxLevel; } }
        public double maxValue { get { return m_Data.maxValue; } }

        public double threshold
        {
            get
            {
                if(maxLevel == 0)
                    return 0;
                else if(level < maxLevel)
                {
                    return m_Data.levels[level].threshold;
                }

                return m_Data.levels[maxLevel-1].threshold;
            }
        }

        public int reward { get { return maxLevel <= 0 || level >= maxLevel ? 0 : m_Data.levels[level].reward; } }
        /// <summary>
        /// False once the final level is reached, whatever the progress.
        /// </summary>
        public bool thresholdMet { get { return level < maxLevel && progress >= threshold; } }

        public double progress
        {
            get { return m_PersistentData.GetValue(m_ProgressKey, 0d); }
            private set
            {
                // Capping here keeps stored progress at most maxValue; the update event fires
                // synchronously, unlike the queued ones in LevelUp.
                m_PersistentData.SetValue(m_ProgressKey, Math.Min(value, maxValue));
                if (onAchievementUpdated != null)
                    onAchievementUpdated(m_ID);
            }
        }

        public void SetProgress(double newProgress)
        {
            progress = newProgress;
        }

        public int level
        {
            get { return m_PersistentData.GetValue(m_LevelKey, 0); }
            private set { m_PersistentData.SetValue(m_LevelKey, value); }
        }

        public void LevelUp()
        {
            // The reward must be read before the increment, since it is indexed by the level being
            // completed; this also requires level to be below the number of level entries.
            m_CurrencyModel.hardCurrency += m_Data.levels[level].reward;
            level++;

            // The null checks run now, but the queued lambdas read the delegates again when the
            // queue is processed.
            if (onAchievementUnlocked != null)
                m_UpdateEvents.AddEvent(() => onAchievementUnlocked(m_ID));
            if(onAchievementUpdated != null)
                m_UpdateEvents.AddEvent(() => onAchievementUpdated(m_ID));
        }
    }
}
