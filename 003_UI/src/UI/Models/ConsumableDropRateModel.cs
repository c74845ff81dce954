/*
 * Picks a random consumable by first rolling a rarity, then choosing uniformly among consumables
 * of that rarity. When none qualify, it steps down to a lower rarity. extraUltraRareChance widens
 * the ultra-rare band and, because the bands are cumulative, pushes the others up.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;

namespace UI.Models
{    
    public class ConsumableDropRateModel
    {
        public float extraUltraRareChance;

        private DataContainer m_DataContainer;

        private ConsumableDropRateData m_DropRateData { get { return m_DataContainer.dropRateData; } }
        private List<ConsumableData> m_ConsumableDataList { get { return m_DataContainer.consumableData; } }

        public ConsumableDropRateModel(DataContainer dc)
        {
            m_DataContainer = dc;
        }

        public void Init()
        {
            extraUltraRareChance = 0f;
        }

        public ConsumableData GetRandomConsumable()
        {
            float r = Random.Range(0f, 1f);

            EConsumableRarity rarity = EConsumableRarity.Common;

            // Bands are cumulative: with ultra-rare 0.05, extra 0.05, rare 0.15 and uncommon 0.25,
            // a roll up to 0.10 is ultra-rare, up to 0.25 rare, up to 0.50 uncommon, and above
            // that common.
            if (r <= m_DropRateData.m_UltraRareDropRate + extraUltraRareChance)
                rarity = EConsumableRarity.UltraRare;
            else if (r <= m_DropRateData.m_UltraRareDropRate + extraUltraRareChance + m_DropRateData.m_RareDropRate)
                rarity = EConsumableRarity.Rare;
            else if (r <= m_DropRateData.m_UltraRareDropRate + extraUltraRareChance + m_DropRateData.m_RareDropRate + m_DropRateData.m_UncommonDropRate)
                rarity = EConsumableRarity.Uncommon;

            return GetRandomConsumable(rarity);
        }

        public ConsumableData GetRandomConsumable(EConsumableRarity rarity)
        {
            List<ConsumableData> validData = m_ConsumableDataList.FindAll((x) => { return x.m_Rarity == rarity; });

            // Reset-cooldown consumables are offered only once at least one skill has level above
            // 0.
            if(!m_DataContainer.skillModelList.Exists((x) => { return x.level > 0; } ))
                validData.RemoveAll((x) => { return x.m_Effect == EConsumableEffect.ResetCooldowns; });

            if (validData.Count > 0)
            {
                var randIndex = Random.Range(0, validData.Count);
                return validData[randIndex];
            }
            else if (rarity > 0)
                return GetRandomConsumable((EConsumableRarity)((int)rarity - 1));

            return null;
        }
    }
}
