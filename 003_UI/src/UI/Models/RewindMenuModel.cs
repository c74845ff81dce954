/*
 * Builds the data for the rewind screen and carries out the rewind itself. Every model is read
 * through the DataContainer inherited from MenuModel, so each private property here is re-read on
 * every access. The prestige reward and the perk shop list are computed on demand from current
 * progression and perk levels. RewindModels resets the gameplay models in a fixed order,
 * reinitialises them and queues the onRewind callback.
 */
namespace UI.Models
{
    using Data;
    using Gameplay.Models;
    using BelroLix.Domain;
    using Scripts;
    using System;
    using System.Collections.Generic;
    using UI;
    using UnityEngine;

    public class RewindMenuModel : MenuModel
    {

        /// <summary>
        /// Listener told about a rewind; RewindModels queues it on the update-event bus instead of
        /// calling it directly.
        /// </summary>
        public OnRewind onRewind;

        public RewindMenuModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData) : base(dCont, updateEvents, persistentData)
        {

        }

        public int prestigeReward
        {
            get
            {
                // Multiplies the formula's reward for the current stage by the prestige bonus and
                // truncates toward zero, e.g. 12.5 × 1.5 = 18.75 becomes 18.
                return (int)(m_DataContainer.formulaData.CalculatePrestigeProgressReward(m_DataContainer.progressionModel.stageProgression) * m_ProgressionModel.prestigeBonus);
            }
        }

        /// <summary>
        /// Returns the first perk of the tier, in list order, that is neither already picked for
        /// this shop list nor owned at a level above 0. Returns null when the tier has none left.
        /// </summary>
        private PerkData GetUnpurchasedPerkData(int tier, List<PerkData> perksForSale)
        {
            var perkDataSelection = m_DataContainer.perkTiers[tier].m_Perks.FindAll((x)=> 
            {
                return (!perksForSale.Contains(x) && !m_PerkModelList.Exists((y) => y.perkData == x && y.level > 0));

            });
            if(perkDataSelection.Count == 0)
            {
                return null;
            }
            return perkDataSelection[0];
        }

        /// <summary>
        /// Fills up to four slots, each by scanning tiers from 0 upward and taking the first
        /// eligible perk, so lower tiers are used up before higher ones. With two eligible perks in
        /// tier 0 and five in tier 1, the result is both tier 0 perks, then the first two of tier
        /// 1. Fewer than four come back when all tiers run out, and an empty list when none remain.
        /// </summary>
        public List<PerkData> GetPerksForSale()
        {
            const int numPerks = 4;
            var selectionList = new List<PerkData>(numPerks);
            for (int i = 0; i < numPerks; i++)
            {
                int tierIter = 0;
                PerkData newPerk = null;
                // The loop condition also tests newPerk, so scanning stops at the first tier that
                // yields a perk.
                for (; tierIter < m_DataContainer.perkTiers.Count && newPerk == null; tierIter++)
                {
                    newPerk = GetUnpurchasedPerkData(tierIter, selectionList);
                }

                if (newPerk != null)
                {
                    selectionList.Add(newPerk);
                }
            }

            return selectionList;
        }

        private HeroModel m_HeroModel
        {
            get
            {
                return m_DataContainer.heroModel;
            }
        }

        private List<SkillModel> m_SkillModelList
        {
            get
            {
                return m_DataContainer.skillModelList;
            }
        }

        private List<ConsumableModel> m_ConsumableModelList
        {
            get
            {
                return m_DataContainer.consumableModelList;
            }
        }

        private List<SidekickModel> m_SidekickModelList
        {
            get
            {
                return m_DataContainer.sidekickModelList;
            }
        }

        private ProgressionModel m_ProgressionModel
        {
            get
            {
                return m_DataContainer.progressionModel;
            }
        }

        private CurrencyModel m_CurrencyModel
        {
            get
            {
                return m_DataContainer.currencyModel;
            }
        }

        private List<PerkModel> m_PerkModelList
        {
            get
            {
                return m_DataContainer.perkModelList;
            }
        }

        private MainHeroMenuModel m_HeroMenuModel
        {
            get
            {
                return m_DataContainer.mainHeroMenuModel;
            }
        }

        private CollectableManagerModel m_CollectableManagerModel
        {
            get
            {
                return m_DataContainer.collectableManagerModel;
            }
        }

        private OnboardingModel m_OnboardingModel
        {
            get
            {
                return m_DataContainer.onbaordingModel;
            }
        }

        public void RewindModels()
        {
            // Only queued when a listener is attached at the moment of the call.
            if(onRewind != null)
            {
                m_UpdateEvents.AddEvent(()=>{ onRewind(); });
            }
            // The per-model rewinds run before InitModels, so reinitialisation starts from the
            // reset state; the coin spawn comes last, after the models are rebuilt.
            m_HeroModel.Rewind();
            m_HeroMenuModel.Rewind();
            m_SkillModelList.ForEach(x => x.Rewind());
            m_ConsumableModelList.ForEach(x => x.Rewind());
            m_SidekickModelList.ForEach(x => x.Rewind());
            m_ProgressionModel.Rewind();
            m_CurrencyModel.Rewind();
            m_DataContainer.quickBuySidekickModel.Rewind();
            m_DataContainer.InitModels();
            m_CollectableManagerModel.SpawnSoftCurrencyCoins(20, 5, 0);
        }

        /// <summary>
        /// Owned perks are those with a level above 0, the same test GetUnpurchasedPerkData uses to
        /// exclude them from the shop.
        /// </summary>
        public List<PerkModel> GetPurchasedPerks()
        {
            return m_PerkModelList.FindAll(x => x.level > 0);
        }

        public delegate void OnRewind();
    }
}
