/*
 * Popup with a buy button whose cost label is set from an already formatted price string.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
	public class BuyInventorySlotPopupView : PopupBaseView
	{
		public Button buyButton;
		public LocalizedText costText;

		public void SetPrice(string price)
		{
			costText.SetTemplateText( price );
		}
	}

}
