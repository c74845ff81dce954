/*
 * A purchase popup whose point text and item container the prestige menu fills.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class PurchasePartPopupView : PopupBaseView
	{
		public Button closeButton;
		public LocalizedText prestigePointText;
		public GameObject upgradeContainer;
	}
}
