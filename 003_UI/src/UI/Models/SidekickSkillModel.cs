/*
 * Represents one skill of a sidekick, with its unlock flag kept in its own persistent data.
 * Setting isUnlocked to true stores the flag, applies the buff to the shared hero, sidekick,
 * currency or enemy models, and shows a popup. Init reapplies the buff on load without the popup,
 * and Rewind clears the flag. Buffs are additive, so each application raises its target by
 * buffAmount.
 */
using Data;
using BelroLix.Domain;
using System.Collections.Generic;
using UnityEngine;
using HfxLocalization.UI;

namespace UI.Models
{
    /**
     * Model corresponding to a Hero's Skill.
     */
    public class SidekickSkillModel {
        private PersistentData m_PersistentData;
        private DataContainer m_DataContainer;
        private SidekickSkillData m_SkillData;
        /// <summary>
        /// The owning sidekick's index in the shared sidekick model list, used by the
        /// sidekickDamage buff.
        /// </summary>
        private int m_HeroId;

        //Persistent Data Keys 
        private string m_KeyIsUnlocked = "is_unlocked";
        /// <summary>
        /// The sidekick level at which SidekickModel unlocks this skill.
        /// </summary>
        private int m_UnlockLevel;

        public SidekickSkillModel(SidekickSkillData skillData, DataContainer dc, int id, int unlockLevel, PersistentData persistentData )
        {
            m_DataContainer = dc;
            m_PersistentData = persistentData;
            m_SkillData = skillData;
            m_HeroId = id;
            m_UnlockLevel = unlockLevel;
        }

        public SidekickSkillData skillData { get { return m_SkillData; } }
        public string skillName { get { return m_SkillData.skillName; } }
        public Sprite skillGraphic { get { return m_SkillData.skillGraphic; } }

        public double buffAmount { get { return m_SkillData.buffAmount; } }
        public SidekickSkillData.EHeroSkillBuffType skillBuff { get { return m_SkillData.buffType; } }

        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }
        private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
        private BuffPopupModel m_PopupModel { get { return m_DataContainer.buffPopupModel; } }

        public int unlockLevel { get { return m_UnlockLevel; } } 

        public bool isUnlocked
        {
            get { return m_PersistentData.GetValue( m_KeyIsUnlocked, false ); }
            set
            {
                m_PersistentData.SetValue( m_KeyIsUnlocked, value );
                // Setting the flag to false only stores it and applies nothing.
                if( value == true )
                {
                    UnlockSidekickSkill();
                    // The popup text receives buffAmount as a percentage; for example, 0.25
                    // becomes 25.
                    m_PopupModel.ShowPopup(string.Format(m_SkillData.info.ExpandLocPlaceholders(), NumberStringGenerator.GetStringWithDecimals(100 * buffAmount)), m_SkillData.skillName);
                }
            }
        }

        /// <summary>
        /// Adds buffAmount to the field its buff type targets. For example, allDamage 0.5 raises
        /// the damageMultiplier of the hero and of every sidekick by 0.5, say from 1 to 1.5, while
        /// sidekickDamage raises only the owning sidekick's. A buff type not listed changes
        /// nothing.
        /// </summary>
        public void UnlockSidekickSkill()
        {
            switch (m_SkillData.buffType)
            {
                case SidekickSkillData.EHeroSkillBuffType.allDamage:
                    m_HeroModel.damageMultiplier += m_SkillData.buffAmount;
                    m_SidekickModelList.ForEach(x => x.damageMultiplier += m_SkillData.buffAmount);
                    break;
                case SidekickSkillData.EHeroSkillBuffType.critChance:
                    m_HeroModel.criticalChance += m_SkillData.buffAmount;
                    break;
                case SidekickSkillData.EHeroSkillBuffType.critDamage:
                    m_HeroModel.criticalDamage += m_SkillData.buffAmount;
                    break;
                case SidekickSkillData.EHeroSkillBuffType.goldDropped:
                    m_CurrencyModel.goldMultiplier += m_SkillData.buffAmount;
                    break;
                case SidekickSkillData.EHeroSkillBuffType.sidekickDamage:
                    m_SidekickModelList[m_HeroId].damageMultiplier += m_SkillData.buffAmount;
                    break;
                case SidekickSkillData.EHeroSkillBuffType.portAPottyGold:
                    m_EnemyModel.extraGoldenFleeceMultiplier += m_SkillData.buffAmount;
                    break;
                case SidekickSkillData.EHeroSkillBuffType.tapDamage:
                    m_HeroModel.damageMultiplier += m_SkillData.buffAmount;
                    break;
                case SidekickSkillData.EHeroSkillBuffType.tapDamageFromDPS:
                    m_HeroModel.damageFromSidekicks += m_SkillData.buffAmount;
                    break;
                case SidekickSkillData.EHeroSkillBuffType.extraBossDamage:
                   m_EnemyModel.extraBossDamage += m_SkillData.buffAmount;
                   break;
            }
        }

        public void Init()
        {
            // SidekickModel.Init resets damage multipliers to 1, so this must run after it for the
            // unlocked buff to be added on top.
            if(isUnlocked)
            {
                UnlockSidekickSkill();
            }
        }

        public void Rewind()
        {
            isUnlocked = false;
        }
    }
}
