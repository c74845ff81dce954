/*
 * Works out the counts behind menu notification badges and sends them to subscribers through the
 * view update queue. UpdateNotifications reruns whenever soft currency or hero level changes, or
 * when a perk present at construction unlocks. It filters the variation, skill and sidekick lists
 * and checks prestige points against thresholds from the formula data. Each result is delivered
 * only if its delegate has a subscriber at the moment of the update.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Scripts;

namespace UI.Models
{
    
    public class CallToActionModel
    {
        private DataContainer m_DataContainer;
        private ViewUpdateEvents m_UpdateEvents;

        public delegate void SkillNotification(int numSkills);
        public delegate void SidekickNotification(int numSidekicks);
        public delegate void RewindNotification(bool rewindAvailable);
        public delegate void OnPerkNotification(int numPerks);
        public delegate void OnVariationNotifty(int numVariations);
        public SkillNotification onSkillNotify;
        public SidekickNotification onSidekickNotify;
        public RewindNotification onRewindNotify;
        public OnPerkNotification onPerkNotify;
        public OnVariationNotifty onVariationNotify;

        private bool m_NotifiedRewind = false;
        private List<PerkModel> m_NotifiedPerks = new List<PerkModel>();
        private List<SidekickModel> m_NotifiedSidekicks = new List<SidekickModel>();
        private List<SkillModel> m_NotifiedSkills = new List<SkillModel>();

        public CallToActionModel(DataContainer dataContainer, ViewUpdateEvents updateEvents)
        {
            m_DataContainer = dataContainer;

            // The container is assigned first because the model properties used for these
            // subscriptions read through it.
            m_UpdateEvents = updateEvents;
            m_CurrencyModel.onSoftCurrencyChangedEvent += (gold) => UpdateNotifications();
            m_HeroModel.onLevelChangedEvent += UpdateNotifications;
            // Only perks already in the list now are hooked; perks added later do not trigger
            // updates.
            m_PerkModelList.ForEach(x => x.onPerkUnlocked += (perkID) => UpdateNotifications());
        }

        MainHeroMenuModel m_HeroMenuModel { get { return m_DataContainer.mainHeroMenuModel; } }
        SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
        RewindMenuModel m_RewindMenuModel { get { return m_DataContainer.rewindMenuModel; } }
        List<VariationModel> m_VariationModelList { get { return m_DataContainer.variationModelList; } }
        List<SkillModel> m_SkillModelList { get { return m_DataContainer.skillModelList; } }
        List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
        List<PerkModel> m_PerkModelList { get { return m_DataContainer.perkModelList; } }
        HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
        FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }

        public int numPerksNotified { get { return m_NotifiedPerks.Count; } }
        public int numSkillsNotified { get { return m_NotifiedSkills.Count; } }
        public int numSidekicksNotified { get { return m_NotifiedSidekicks.Count; } }

        public void UpdateNotifications()
        {
            // This count is captured in a local, so the queued call reports the value from this
            // run.
            var variationsToNotify = m_VariationModelList.FindAll((x) => { return x.shouldNotify; });
            if(onVariationNotify != null)
                m_UpdateEvents.AddEvent(() => onVariationNotify(variationsToNotify.Count));                 

            // Find skill nodes that need to notified
            m_NotifiedSkills = m_SkillModelList.FindAll((x) => { return x.canAfford && m_HeroModel.level >= x.unlockLevel; });
            // The queued lambda reads numSkillsNotified when the queue runs, so if another update
            // replaces m_NotifiedSkills first, the newer count is sent; the same holds for the
            // sidekick count and the rewind flag.
            if (onSkillNotify != null)
                m_UpdateEvents.AddEvent(() => onSkillNotify(numSkillsNotified));

            // Find sidekick nodes that need to be notified
            m_NotifiedSidekicks = m_SidekickModelList.FindAll((x) => { return x.level == 0 && x.canAfford; });
            if (onSidekickNotify != null)
                m_UpdateEvents.AddEvent(() => onSidekickNotify(numSidekicksNotified));

            // For example, an onboarding level of 10 and a prestige reward of 8 need at least 16
            // points, while a reward of 3 needs 10.
            m_NotifiedRewind = m_ProgressionModel.prestigePoints >= Mathf.Max(m_FormulaData.m_PrestigeOnboardingLevel, 2 * m_RewindMenuModel.prestigeReward);
            if (onRewindNotify != null)
                m_UpdateEvents.AddEvent(() => onRewindNotify(m_NotifiedRewind));

            // Find perk nodes that need to be notified
            if (onPerkNotify != null)
                m_UpdateEvents.AddEvent(() =>
                {
                    // Evaluated inside the queued lambda, so it uses prestige values from when the
                    // queue runs. With 100 points, a pulse ratio of 0.05 gives 5, which notifies
                    // if prestigeReward is above 5 and the pulse minimum is at most 100.
                    double prestigeRatio = m_ProgressionModel.prestigePoints * m_FormulaData.m_PrestigePulseRatio;
                    bool notified = prestigeRatio < m_RewindMenuModel.prestigeReward && m_ProgressionModel.prestigePoints >= m_FormulaData.m_PrestigePulseMinimum;
                    onPerkNotify(notified ? 1 : 0);
                });
        }
    }
}
