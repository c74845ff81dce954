/*
 * Activates the popup, fills its title and message with template text, and restarts the Animator's
 * "In" state; HidePopup only deactivates the object.
 */
using UnityEngine;
using GameClient.Localization.UI;
using HfxLocalization.UI;

namespace UI.Views
{
	[RequireComponent(typeof(Animator))]
	public class BuffPopupView : MonoBehaviour
	{
		public LocalizedText abilityName;
		public LocalizedText popupText;

		public void ShowPopup(string message, string title)
		{
			gameObject.SetActive(true);

			abilityName.SetTemplateText(title);
			popupText.SetTemplateText(message);

			// Layer -1 with normalized time 0 replays the intro from its start even if it already
			// ran.
			GetComponent<Animator>().Play("In", -1, 0f);

		}


		public void HidePopup()
		{
			gameObject.SetActive(false);
		}
	}
}
