/*
 * Shows one achievement row: description, clamped progress, level stars, reward amount and a
 * collect button whose look follows whether the threshold is met. Setup binds the row to its index
 * and click callback, then each UpdateView call redraws the row from the data.
 */
using System;
using System.Collections.Generic;
using GameClient.Localization.UI;
using UI.Controllers;
using UI.Style;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views {

    [RequireComponent(typeof(Image))]
    public class AchievementScreenItemView : MonoBehaviour {

        [SerializeField]
        private LocalizedText m_DescriptionText = null;

        [SerializeField]
        private List<Image> m_ProgressStars = null;

        [SerializeField]
        private Color m_UnlockedStarColor = Color.white;

        [SerializeField]
        private Color m_LockedStarColor = Color.white;

        [SerializeField]
        private LocalizedText m_ProgressText = null;

        [SerializeField]
        private LocalizedText m_RewardAmount = null;

        public LocalizedText buttonText = null;

        [SerializeField]
        private Button m_CollectRewardButton = null;

        [SerializeField]
        private ButtonColorizer m_RewardButtonColorizer = null;

        public String rewardString;
        public String claimString;

        public Sprite rewardBackground;
        public Sprite claimBackground;
        private Image m_BackgroundImage;

        private int m_ID;

        public Button collectRewardButton { get { return m_CollectRewardButton; } }

        /// <summary>
        /// Each Setup call adds another listener. Clicks report this row's index, not the data.
        /// </summary>
        public void Setup(AchievementItemViewData data, int index, AchievementScreenController.OnButtonClickedCallback callback) {
            m_BackgroundImage = GetComponent<Image>();
            m_ID = index;
            m_CollectRewardButton.onClick.AddListener(() => callback(m_ID));

            UpdateView(data);
        }

        public void UpdateView(AchievementItemViewData data) {

            m_DescriptionText.SetTemplateText(data.description);

            // Progress is clamped to the threshold, so 120 against 100 shows "100 / 100".
            double progress = Math.Min(data.progress, data.threshold);
            m_ProgressText.SetTemplateText(NumberStringGenerator.GetString(progress) + " / " + NumberStringGenerator.GetString(data.threshold));

            for(int i = 0; i < m_ProgressStars.Count; i++) {
                // Stars with index up to numLevels are shown, so 3 levels show 4 stars. Stars at
                // or above the current level use the locked colour: at level 2, stars 0 and 1 are
                // unlocked and 2 and 3 locked.
                m_ProgressStars[i].gameObject.SetActive(i <= data.numLevels);
                m_ProgressStars[i].color = i >= data.level ? m_LockedStarColor : m_UnlockedStarColor;
            }

            m_RewardAmount.SetTemplateText(data.rewardAmount.ToString());
            m_CollectRewardButton.interactable = data.thresholdMet;

            m_RewardButtonColorizer.palletKey = data.thresholdMet ? ButtonPallet.EKey.PositiveActive : ButtonPallet.EKey.Inactive;

            m_BackgroundImage.overrideSprite = data.thresholdMet ? claimBackground : rewardBackground;
            buttonText.SetTemplateText(data.thresholdMet ? claimString : rewardString);

            // The button is hidden once level reaches numLevels.
            m_CollectRewardButton.gameObject.SetActive(data.level < data.numLevels);
        }

    }
}
