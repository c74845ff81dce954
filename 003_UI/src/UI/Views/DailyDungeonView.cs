/*
 * Holds the daily dungeon start button, its label, the leave, start and resume strings and the
 * start popup; it only shows or hides the button itself.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using UI.Style;
using HfxLocalization;
using GameClient.Localization.UI;

namespace UI.Views
{
    public class DailyDungeonView : MonoBehaviour
    {
		public Button startDungeonButton;
		public LocalizedText buttonText;
        public string leaveString;
        public string startString;
        public string resumeString;
		public DailyDungeonStartPopup popup;

		public void SetDungeonButtonState(bool show)
		{
			startDungeonButton.gameObject.SetActive(show);
		}
    }

}
