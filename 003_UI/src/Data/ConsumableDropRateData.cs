using UnityEngine;

namespace Data
{
    public class ConsumableDropRateData : ScriptableObject
    {
        public bool m_DropConsumables = true;

        /// <summary>
        /// Shares of a single roll, taken cumulatively from ultra rare upward; common gets what is
        /// left.
        /// </summary>
        public float m_CommonDropRate = 0.5f;
        public float m_UncommonDropRate = 0.3f;
        public float m_RareDropRate = 0.05f;
        public float m_UltraRareDropRate = 0.05f;

        public float m_MaxTimeBetweenBossDrops = 300.0f; // 5 Minutes
        public float m_MinTimeBetwenBossDrops = 150.0f; // 2.5 Minutes
    }
}
