using UI.Models;
using UI.Views;
using System.Collections.Generic;

namespace UI.Controllers
{
    /// <summary>
    /// Lists every achievement on the achievement screen, feeds each one the value of its tracked
    /// stat as progress, and levels an achievement up (paying its reward) when its claim button is
    /// clicked. Item ids are indices into the achievement model list.
    /// </summary>
    public class AchievementScreenController
    {
        public delegate void OnButtonClickedCallback(int id);

        private DataContainer m_DataContainer;
        private AchievementScreenView m_MainView;

        private List<AchievementModel> m_AchievementModelList { get { return m_DataContainer.achievementModelList; } }

        public AchievementScreenController(DataContainer dataContainer, AchievementScreenView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            for (int i = 0; i < m_AchievementModelList.Count; ++i)
            {
                AchievementModel model = m_AchievementModelList[i];
                m_MainView.AddItem(GetViewData(model), OnClaimClicked);
                model.onAchievementUpdated += UpdateItem;
                // Progress follows the tracked stat; StatTrackingModel.Init pushes the saved value.
                m_DataContainer.statTrackingModel.callbackTable[model.statType] += (double statValue) => model.SetProgress(statValue);
            }
        }

        private void OnClaimClicked(int id)
        {
            AchievementModel model = m_AchievementModelList[id];
            // Only a met threshold can be claimed; LevelUp pays the reward of the level reached.
            if (model.thresholdMet)
                model.LevelUp();
        }

        private void UpdateItem(int id)
        {
            m_MainView.UpdateItem(id, GetViewData(m_AchievementModelList[id]));
        }

        private static AchievementItemViewData GetViewData(AchievementModel model)
        {
            AchievementItemViewData data = new AchievementItemViewData();
            data.description = model.description;
            data.rewardAmount = model.reward;
            data.progress = model.progress;
            data.threshold = model.threshold;
            data.numLevels = model.maxLevel;
            data.level = model.level;
            data.thresholdMet = model.thresholdMet;
            return data;
        }
    }
}
