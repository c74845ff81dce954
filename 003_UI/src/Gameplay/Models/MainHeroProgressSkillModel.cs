/*
 * Represents one hero progression skill, found by its index in the data container's skill data,
 * and applies that skill's bonus to the main hero model when the skill becomes unlocked. Setting
 * isUnlocked from false to true adds the effect amount to the matching hero stat once and queues
 * the unlock callback on the update bus. Any other change only stores the flag.
 */
using Data;
using Scripts;
using UI.Models;

namespace Gameplay.Models
{
    public class MainHeroProgressSkillModel
    {
        public delegate void OnSkillUnlockEvent();
        public OnSkillUnlockEvent onSkillUnlock;
        
        readonly ViewUpdateEvents m_UpdateEvents;
        readonly DataContainer m_DataContainer;
        readonly int m_ID;
        bool m_IsUnlocked;

        public MainHeroProgressSkillModel(int skillIndex, DataContainer dataContainer, ViewUpdateEvents updateEvents)
        {
            m_DataContainer = dataContainer;
            m_UpdateEvents = updateEvents;
            m_ID = skillIndex;
            isUnlocked = false;
        }

        HeroModel m_MainHeroModel
        {
            get { return m_DataContainer.heroModel; }
        }

        public MainHeroProgressSkillData m_SkillData
        {
            get { return m_DataContainer.mainHeroProgressSkillData[m_ID]; }
        }

        public bool isUnlocked
        {
            get { return m_IsUnlocked; }
            set 
            { 
                // Only a false-to-true change applies the bonus. Setting true again adds nothing,
                // and setting false later does not take back a bonus already added.
                if (value && !m_IsUnlocked)
                {
                    ApplySkill();
                }
                m_IsUnlocked = value;
            }
        }

        private void ApplySkill()
        {
            // An effect outside the three listed cases changes no stat but still queues the unlock
            // callback.
            switch (m_SkillData.effect)
            {
                case MainHeroProgressSkillData.EProgressSkillEffect.ExtraCritChance:
                    m_MainHeroModel.criticalChance += m_SkillData.effectAmount;
                    break;
                case MainHeroProgressSkillData.EProgressSkillEffect.ExtraCritDamage:
                    m_MainHeroModel.criticalDamage += m_SkillData.effectAmount;
                    break;
                case MainHeroProgressSkillData.EProgressSkillEffect.ExtraTapDamage:
                    m_MainHeroModel.damageMultiplier += m_SkillData.effectAmount;
                    break;
            }

            if (onSkillUnlock != null)
            {
                m_UpdateEvents.AddEvent(() => onSkillUnlock());
            }
        }
    }
}
