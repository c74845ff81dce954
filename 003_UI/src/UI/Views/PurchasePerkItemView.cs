/*
 * A perk-for-sale row that the prestige menu builds and fills. SetEnabled makes its buy button
 * clickable with the positive colour key, or not clickable with the inactive key.
 */
using GameClient.Localization.UI;
using UI.Style;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class PurchasePerkItemView : MonoBehaviour
	{
		public Button purchaseButton;
		public UI.Style.ButtonColorizer purchaseButtonColorizer;
		public LocalizedText purchaseCostText;
		public LocalizedText itemNameText;
		public LocalizedText damageText;
		public LocalizedText infoText;

		public void SetEnabled(bool canAfford)
		{
			purchaseButton.interactable = canAfford;
			purchaseButtonColorizer.palletKey = canAfford ? ButtonPallet.EKey.PositiveActive : ButtonPallet.EKey.Inactive;
		}
	}
}
