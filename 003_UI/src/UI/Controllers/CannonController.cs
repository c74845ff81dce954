/*
 * Lights up cannon views when certain skills start. The constructor hooks every skill model's
 * updateDurationTimer to SetTimer. For skills whose effect is CriticalTaps, ClickRate or
 * SidekickSpeedBoost, it also hooks onSkillStart to ActivateCannon. The skill index passed by
 * these events is used directly as the index into the cannon view list, so the view array must be
 * ordered to match skill indices. Each cannon also needs its stage part owned through a perk.
 */
using UI.Models;
using UI.Views;
using System.Collections.Generic;

namespace UI.Controllers
{
    public class CannonController
    {
        private List<CannonView> m_CannonViews;
        private DataContainer m_DataContainer;

        public CannonController(DataContainer dataContainer, CannonView[] views)
        {
            m_CannonViews = new List<CannonView>(views);
            // m_DataContainer must be assigned before the loop, since m_SkillModelList reads the
            // skill list through it.
            m_DataContainer = dataContainer;

            for (int i = 0; i != m_SkillModelList.Count; ++i)
            {
                m_SkillModelList[i].updateDurationTimer += SetTimer;

                if (
                    m_SkillModelList[i].skillData.skillEffect == Data.SkillData.ESkillEffect.CriticalTaps ||
                    m_SkillModelList[i].skillData.skillEffect == Data.SkillData.ESkillEffect.ClickRate ||
                    m_SkillModelList[i].skillData.skillEffect == Data.SkillData.ESkillEffect.SidekickSpeedBoost
                    )
                {
                    m_SkillModelList[i].onSkillStart += (skill, cooldown) =>
                    {
                        ActivateCannon(skill, m_SkillModelList[0].GetDurationRemaining());
                    };
                }
            }
        }

        List<SkillModel> m_SkillModelList { get { return m_DataContainer.skillModelList; } }

        void ActivateCannon(int skillIndex, float timer)
        {
            // Skill indices past the last view are ignored, and a cannon whose stagePartNeeded is
            // not owned stays off.
            if (skillIndex < m_CannonViews.Count && HasStagePart(m_CannonViews[skillIndex].stagePartNeeded))
            {
                if (m_CannonViews[skillIndex].isInstant)
                    SetTimerInstant(skillIndex);
                else
                    SetTimer(skillIndex, timer);

                m_CannonViews[skillIndex].SetCannon(true);
            }
        }

        void SetTimer(int skillIndex, float timer)
        {
            // Skills beyond the cannon count are ignored, as in ActivateCannon.
            if (skillIndex < m_CannonViews.Count)
                m_CannonViews[skillIndex].CannonIsFiring();
        }

        void SetTimerInstant(int skillIndex)
        {
            m_CannonViews[skillIndex].SetTimer(m_CannonViews[skillIndex].instantFireDuration);
        }

        /// <summary>
        /// Only the first perk whose stagePartNumber matches is checked; later perks with the same
        /// number are never looked at. No match gives false, and a matching perk at level 0 also
        /// counts as not owned.
        /// </summary>
        bool HasStagePart(int partNumber)
        {
            for (int i = 0; i < m_DataContainer.perkModelList.Count; ++i)
            {
                if (m_DataContainer.perkModelList[i].perkData.stagePartNumber == partNumber)
                {
                    return m_DataContainer.perkModelList[i].level > 0;
                }
            }

            return false;
        }
    }
}
