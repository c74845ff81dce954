/*
 * Asset describing one achievement as a tracked stat type and an ordered list of levels. Each
 * level has a description, a threshold to reach and an integer reward. The level count and the
 * final threshold are both derived from that list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    public class AchievementData : ScriptableObject
    {
        [SerializeField]
        private StatTrackingData.EStatType m_StatType;
        
        [SerializeField]
        private List<AchievementLevel> m_Levels;

        [System.Serializable]
        public struct AchievementLevel
        {
            [SerializeField]
            private string m_Description;

            [SerializeField]
            private double m_Threshold;

            [SerializeField]
            private int m_Reward;

            public string description
            {
                get { return this.m_Description; }
            }

            public double threshold
            {
                get { return this.m_Threshold; }
            }

            public int reward
            {
                get { return this.m_Reward; }
            }
        }

        public StatTrackingData.EStatType statType
        {
            get { return this.m_StatType; }
        }

        public List<AchievementLevel> levels
        {
            get { return this.m_Levels; }
        }

        public int maxLevel
        {
            get { return this.levels.Count; }
        }

        /// <summary>
        /// Takes the last level's threshold as the maximum, so levels must be listed in ascending
        /// order; with no levels it returns 0. For example, thresholds 10, 100 and 1000 give 1000.
        /// </summary>
        public double maxValue
        {
            get { return this.maxLevel <= 0 ? 0.0f : this.levels[this.maxLevel - 1].threshold; }
        }
    }
}
