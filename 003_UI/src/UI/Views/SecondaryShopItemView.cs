/*
 * Fills one consumable shop entry: each setter pushes one string or sprite into its own UI
 * element, and SetEnabled ties the purchase button's clickability to its colour so both change
 * together. ShopMenuView instantiates this prefab, calls the setters once per item, and later uses
 * SetEnabled whenever affordability changes.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization;
using GameClient.Localization.UI;
using UI.Style;


namespace UI.Views
{
    // Displays Consumable items that can be built and purchased
    public class SecondaryShopItemView : MonoBehaviour
    {
        // REFERENCES ///////////////////////////////////////
        public Button purchaseButton;
        public ButtonColorizer  purchaseButtonColorizer;
        public Image itemImage;
        public LocalizedText costText;
        public LocalizedText itemName;
        public LocalizedText itemDescription;
        public LocalizedText rarityText;
        /////////////////////////////////////////////////////


        #region Setters
        // Set cost
        public void SetPriceString(string priceString)
        {
            // The price arrives already formatted; ShopMenuView passes the consumable's price
            // through ToString before calling this.
            costText.SetTemplateText(priceString);
        }

        // Set the icon/image
        public void SetIcon(Sprite icon)
        {
            this.itemImage.sprite = icon;
        }

        // Set the name
        public void SetName(string nameString)
        {
            this.itemName.SetTemplateText(nameString);
        }

        // Set the item description
        public void SetDescription(string description)
        {
            this.itemDescription.SetTemplateText(description);
        }

        // Set the item rarity text
        public void SetRarity(string rarity)
        {
            this.rarityText.SetTemplateText(rarity);
        }

        // Set interactable and colorize
        public void SetEnabled(bool canAfford)
        {
            purchaseButton.interactable = canAfford;
            // Affordable items get the PositiveActive palette and all others get Inactive, so the
            // colour always matches the interactable state set just above.
            purchaseButtonColorizer.palletKey = (canAfford ? ButtonPallet.EKey.PositiveActive : ButtonPallet.EKey.Inactive);
        }
        #endregion Setters
    }
}
