/*
 * Shows a count badge and hides it when the count is 0 or negative.
 */
using GameClient.Localization.UI;
using UnityEngine;

namespace UI.Views {
    public class AchievementNotificationView : MonoBehaviour {

        [SerializeField]
        private LocalizedText m_Text = null;

        public void SetNotificationNumber(int number) {
            m_Text.SetTemplateText(number.ToString());
            gameObject.SetActive(number > 0);
        }
    }
}
