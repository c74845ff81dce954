/*
 * Display data for one achievement row: its description, reward, progress against a threshold,
 * level and numLevels.
 */
namespace UI.Views
{
    public struct AchievementItemViewData
    {
        public string description;
        public int rewardAmount;
        public double progress;
        public double threshold;
        public int numLevels;
        public int level;
        public bool thresholdMet;
    }
}
