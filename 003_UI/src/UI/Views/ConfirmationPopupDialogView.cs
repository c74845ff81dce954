/*
 * Popup that only exposes its yes and no buttons.
 */
using UnityEngine;	
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
	public class ConfirmationPopupDialogView : PopupBaseView
	{
		public Button yesButton;
		public Button noButton;
	}
}
