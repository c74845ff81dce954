/*
 * Binds each skill model to the skill view at the same index. Model events unlock a view's button
 * and push cooldown timer updates to it, and button clicks try to activate the matching skill. All
 * buttons start hidden and are hidden again on a main hero menu rewind. A helper computes a
 * soft-currency drop from stage progress, currency multipliers and the level of the fifth skill,
 * with a chance to multiply it by ten.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Gameplay;
using Gameplay.Models;
using UI.Models;
using UI.Views;
using Extensions;

namespace UI.Controllers
{
    public class SkillsController
    {
        private DataContainer m_DataContainer;

        //models

        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }
        private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
        private GameplayModel m_GameplayModel { get { return m_DataContainer.gameplayModel; } }
        private FormulaData m_FormulaData { get { return m_DataContainer.formulaData; } }
        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
        public DailyDungeonModel m_DailyDungeonModel { get { return m_DataContainer.dailyDungeonModel; } }
        private CollectableManagerModel m_CollectableMgrModel { get { return m_DataContainer.collectableManagerModel; } }
        private List<SkillModel> m_SkillModelList { get { return m_DataContainer.skillModelList; } }

        private List<SkillView> m_SkillViewList = new List<SkillView>();

        public SkillsController(DataContainer dataContainer, List<SkillView> skillViews)
        {
            m_DataContainer = dataContainer;
            // The list passed in replaces the one created at the field, and it must have at least
            // as many views as there are skill models.
            this.m_SkillViewList = skillViews;

            for (int i = 0; i < m_SkillModelList.Count; ++i)
            {
                m_SkillModelList[i].onUnlockedCB += OnSkillUnlocked;
                m_SkillModelList[i].onCooldownStart += OnStartCooldown;
                m_SkillModelList[i].updateCooldownTimer += UpdateSkillCooldownTimer;

                // Copy of i so each click lambda captures its own skill index.
                int index = i;

                var view = m_SkillViewList[i];

                view.Init();
                view.skillBtn.onClick.AddListener(() => OnButtonClicked(index));

                m_DataContainer.mainHeroMenuModel.onRewind += OnRewind;
            }
            // Buttons start hidden; OnSkillUnlocked shows a button when its skill model reports an
            // unlock.
            m_SkillViewList.ForEach(x => x.HideButton());
        }

        void OnRewind()
        {
            m_SkillViewList.ForEach(x => x.HideButton());
        }

        private void OnButtonClicked(int skillIndex)
        {
            SkillModel skill = m_SkillModelList[skillIndex];
            // The usage counter goes up on every click, before the canActivate check, so clicks on
            // skills that cannot activate are counted too.
            m_DataContainer.telemetryModel.skillsUsedOnBoss[skillIndex]++;
            if (skill.canActivate)
            {
                // Activates at the skill's current level, with the second argument true.
                skill.Activate(skill.level, true);
            }
        }

        public void UpdateSkillCooldownTimer(int index, float timer, float maxTime)
        {
            m_SkillViewList[index].UpdateSkillCooldownTimer(timer, maxTime);
        }

        public void OnSkillViewDisabled(int index)
        {
            // Removes every click handler on that button, including the one added in the
            // constructor.
            m_SkillViewList[index].skillBtn.onClick.RemoveAllListeners();
        }

        public void OnSkillUnlocked(int index)
        {
            m_SkillViewList[index].ShowButton();
        }

        public void OnStartCooldown(int index) 
        { }

        void SpawnGoldOnTap()
        {
            // The progression value comes from the daily dungeon difficulty inside a dungeon and
            // from stage progression otherwise.
            double goldForBossValue = m_DataContainer.progressionModel.GetValueDroppedForProgressionState(m_GameplayModel.inDungeon ? m_DailyDungeonModel.difficultyLevel : m_ProgressionModel.stageProgression);
            goldForBossValue = m_DataContainer.currencyModel.ApplyMultipliers(goldForBossValue);

            // Scales by skill 4's level times its bonusPerLevel: level 3 with a bonus of 0.5
            // multiplies the value by 1.5, and level 0 makes it zero.
            goldForBossValue *= m_SkillModelList[4].level * m_DataContainer.skillDataList[4].bonusPerLevel;
            // The ×10 applies when the roll is below tenTimesGoldChance, so a chance of 0.1 gives
            // the bonus on about 10% of rolls.
            if (UnityEngine.Random.Range(0f, 1f) < m_DataContainer.currencyModel.tenTimesGoldChance)
            {
                goldForBossValue *= 10;
            }
            // Hands the final value to the collectable manager to spawn as soft currency coins.
            m_CollectableMgrModel.SpawnSoftCurrencyCoins(1, goldForBossValue, 0);
        }
    }
}
