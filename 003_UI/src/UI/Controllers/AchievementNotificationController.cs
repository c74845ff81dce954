using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    /// <summary>
    /// Shows on the achievement notification badge how many achievements are ready to claim,
    /// recounting whenever any achievement is updated.
    /// </summary>
    public class AchievementNotificationController
    {
        private DataContainer m_DataContainer;
        private AchievementNotificationView m_MainView;

        public AchievementNotificationController(DataContainer dataContainer, AchievementNotificationView view)
        {
            m_DataContainer = dataContainer;
            m_MainView = view;

            for (int i = 0; i < m_DataContainer.achievementModelList.Count; ++i)
                m_DataContainer.achievementModelList[i].onAchievementUpdated += UpdateAchievementUnlocks;
        }

        /// <summary>
        /// The id is ignored: every achievement is recounted.
        /// </summary>
        public void UpdateAchievementUnlocks(int id)
        {
            int count = 0;
            for (int i = 0; i < m_DataContainer.achievementModelList.Count; ++i)
            {
                if (m_DataContainer.achievementModelList[i].thresholdMet)
                    count++;
            }
            m_MainView.SetNotificationNumber(count);
        }
    }
}
