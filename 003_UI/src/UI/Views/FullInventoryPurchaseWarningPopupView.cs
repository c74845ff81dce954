/*
 * Holds the title, body text and confirm and cancel buttons of a warning popup, with no logic of
 * its own.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;


namespace UI.Views{
	public class FullInventoryPurchaseWarningPopupView : PopupBaseView{

		public LocalizedText title;
		public LocalizedText bodyText;
		public Button confirmButton;
		public Button cancelButton;

	}
}
