/*
 * One shop item row whose fields are set by separate setters. SetEnabled switches the buy button
 * between clickable with the positive colour key and not clickable with the inactive key.
 */
using GameClient.Localization.UI;
using UI.Style;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class PrimaryShopItemView : MonoBehaviour
	{
		public Button purchaseButton;
		public UI.Style.ButtonColorizer purchaseButtonColorizer;
		public Image itemImage;
		public LocalizedText costText;
		public LocalizedText itemName;
		public LocalizedText itemDescription;
		public LocalizedText purchaseButtonText;

		public void SetPriceString(string priceString)
		{
			costText.SetTemplateText(priceString);
		}

		public void SetIcon(Sprite icon)
		{
			itemImage.sprite = icon;
		}

		public void SetName(string nameString)
		{
			// Cuts the name before the first '(' and also drops the character just before it, so
			// "Gold Pack (Game)" becomes "Gold Pack". Names without '(' pass through unchanged.
			int endOfTextMarkup = nameString.IndexOf('(');
			if (endOfTextMarkup != -1)
			{
				nameString = nameString.Substring(0, endOfTextMarkup - 1);
			}
			itemName.SetTemplateText(nameString);
		}

		public void SetButtonText(string buttonText)
		{
			purchaseButtonText.SetTemplateText(buttonText);
		}

		public void SetDescription(string description)
		{
			itemDescription.SetTemplateText(description);
		}

		public void SetEnabled(bool canAfford)
		{
			purchaseButton.interactable = canAfford;
			purchaseButtonColorizer.palletKey = canAfford ? ButtonPallet.EKey.PositiveActive : ButtonPallet.EKey.Inactive;
		}
	}
}
