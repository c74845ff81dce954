/*
 * Builds and lays out the shop's scrolling list at runtime. Init creates the two lists that track
 * spawned rows. Each Add method instantiates a prefab, fills it, records it and parents it under
 * m_ScrollContentTransform at a sibling index computed from the current list counts. Secondary
 * rows take their own list position, and primary rows sit after an offset of one plus the
 * secondary count. ClearViewItems destroys every spawned row so the list can be rebuilt, and
 * SetPrimaryEnabled and SetSecondaryEnabled address rows by the order in which they were added.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using System.Linq;

using GameClient.Localization;
using GameClient.Localization.UI;
using HfxCore;


using UI.Models;

namespace UI.Views
{
    // Controls the Shop menu.  Displaying and handling normal view events such as button presses.
    public class ShopMenuView : MonoBehaviour
    {
        // REFERENCES ///////////////////////////////////////
        public Button toggleHeightBtn;
        public LocalizedText removeAdsForeverText;
        public GameObject removeAdsObject;
        public GameObject outfitSetObject;
        public LocalizedText hardCurrencyText;
        /// <summary>
        /// Turns a consumable's rarity value into the text shown on its row.
        /// </summary>
        public Data.RarityData rarityData;

        [SerializeField]
        private RectTransform m_ScrollContentTransform;

        public PrimaryShopItemView m_PrimaryShopItemPrefab;
        public SecondaryShopItemView m_SecondaryItemViewPrefab;

        /// <summary>
        /// Rows are stored in add order; the unlock-slot and restore-purchase rows also go into
        /// m_PrimaryStoreItemViews, so they shift the indices that SetPrimaryEnabled uses.
        /// </summary>
        private List<PrimaryShopItemView>   m_PrimaryStoreItemViews;
        private List<SecondaryShopItemView> m_SecondaryStoreItemViews;
        /// <summary>
        /// Separate reference to the unlock-slot row, which is also in the primary list;
        /// ClearViewItems resets it to null.
        /// </summary>
        private PrimaryShopItemView         m_UnlockPurchaseViewItem;

        public Sprite unlockSlotIcon;
        public List<Sprite> primaryStoreIcons;
        public Sprite RestorePurchaseIcon;
        public SingleButtonPopupDialogView noConnectionDialog;
        public FullInventoryPurchaseWarningPopupView fullInventoryPopup;
        ///////////////////////////////////////////////////


        #region Initialization
        // Initializes
        public void Init()
        {
            // The lists are created only when removeAdsForeverText is assigned; every Add, Clear
            // and Set method below relies on Init having created them.
            bool error = false;
            if( null == removeAdsForeverText ){ error = true; }
            if (error) { return; }

            // Create the store items
            m_PrimaryStoreItemViews    = new List<PrimaryShopItemView>();
            m_SecondaryStoreItemViews  = new List<SecondaryShopItemView>();
        }
        #endregion Init


        #region External Controls
        // Shows the view
        public void ShowView()
        {
            gameObject.SetActive(true);
        }

        public void HideView()
        {
            gameObject.SetActive(false);
        }

        // Sets the value of the hard currency
        public void SetHardCurrency(string hardCurrency)
        {
            hardCurrencyText.SetTemplateText(hardCurrency);
        }

        // Clears all the items (including the unlock purchase view)
        public void ClearViewItems()
        {
            // Clears all the stored views
            m_PrimaryStoreItemViews.ForEach(x =>
            {
                // Unity defers Destroy to the end of the frame, so the rows stay on screen until
                // then even though the lists are cleared below.
                UnityEngine.Object.Destroy(x.gameObject);
            });

            m_SecondaryStoreItemViews.ForEach(x =>
            {
                UnityEngine.Object.Destroy(x.gameObject);
            });

            // Clears the unlock slot view
            if( m_UnlockPurchaseViewItem != null)
            {
                UnityEngine.Object.Destroy(m_UnlockPurchaseViewItem.gameObject);
            }

            // The lists are cleared only after both loops, because ForEach cannot run over a list
            // that is being modified.
            m_PrimaryStoreItemViews.Clear();
            m_SecondaryStoreItemViews.Clear();
            m_UnlockPurchaseViewItem = null;
        }
        
        // Adds in the unlock slot.
        public PrimaryShopItemView AddUnlockSlotItem(ConsumableMenuModel.UnlockSlotPurchase newItem)
        {
            // instantiate the view item
            PrimaryShopItemView newView = UnityEngine.Object.Instantiate(m_PrimaryShopItemPrefab);

            // set the view with the information
            newView.SetPriceString(newItem.price);
            newView.SetName(newItem.name);
            newView.SetDescription(newItem.description);
            newView.SetIcon(unlockSlotIcon);
            // The button label is a localization template key passed through unchanged.
            newView.SetButtonText("$[863]");

            m_PrimaryStoreItemViews.Add(newView);
            // temporarily parent to scroll content
            newView.transform.SetParent(m_ScrollContentTransform, false);
            // Placed right after the secondary rows: with 2 secondary rows the index is 1 + 2 = 3.
            newView.transform.SetSiblingIndex(1 + m_SecondaryStoreItemViews.Count);
            newView.transform.localScale = HfxCore.IntVector3.one;
            m_UnlockPurchaseViewItem = newView;

            return m_UnlockPurchaseViewItem;
        }
        
        // Adds a new primary store item
        public PrimaryShopItemView AddPrimaryStoreItem(ConsumableMenuModel.HardCurrencyPurchase newItem, int id)
        {
            // instantiate the view item
            PrimaryShopItemView newView = UnityEngine.Object.Instantiate(m_PrimaryShopItemPrefab);

            // set the view with the information
            newView.SetPriceString(newItem.price);
            newView.SetName(newItem.purchaseName);
            newView.SetDescription(newItem.purchaseDescription);
            // id must be a valid index into primaryStoreIcons.
            newView.SetIcon(primaryStoreIcons[id]);
            newView.SetButtonText("$[568]");


            m_PrimaryStoreItemViews.Add(newView);
            // temporarily parent to scroll content
            newView.transform.SetParent(m_ScrollContentTransform, false);
            // FindIndex gives the row's position in the primary list, counting any unlock-slot row
            // added earlier; with 2 secondary rows and this as the second primary row, the index
            // is 1 + 2 + 1 = 4.
            newView.transform.SetSiblingIndex(1 + m_SecondaryStoreItemViews.Count + m_PrimaryStoreItemViews.FindIndex(x => x == newView));
            newView.transform.localScale = HfxCore.IntVector3.one;

            return newView;
        }

        public PrimaryShopItemView AddRestorePurchaseItem()
        {
            PrimaryShopItemView newView = UnityEngine.Object.Instantiate(m_PrimaryShopItemPrefab);

            // No price is shown for this row.
            newView.SetPriceString(string.Empty );
            newView.SetName("$[767]");
            newView.SetDescription("$[865]");
            newView.SetButtonText("$[767]");
            newView.SetIcon(RestorePurchaseIcon);

            m_PrimaryStoreItemViews.Add(newView);
            //temporarily parent to the scroll content
            newView.transform.SetParent(m_ScrollContentTransform, false);
            // Count already includes this row, so with 2 secondary rows and 3 earlier primary rows
            // the index is 1 + 2 + 1 + 4 + 1 = 9.
            newView.transform.SetSiblingIndex(1 + m_SecondaryStoreItemViews.Count + 1 + m_PrimaryStoreItemViews.Count + 1);
            newView.transform.localScale = HfxCore.IntVector3.one;

            return newView;
        }

        // Add a new secondary store item
        public SecondaryShopItemView AddSecondaryStoreItem(ConsumableMenuModel.ConsumablePurchase newItem)
        {
            // instantiate the view item
            SecondaryShopItemView newView = UnityEngine.Object.Instantiate(m_SecondaryItemViewPrefab);

            // set the view with the information
            newView.SetPriceString(newItem.price.ToString());
            // The icon, name, description and rarity come from the consumable itself; only the
            // price comes from the purchase entry.
            newView.SetIcon(newItem.consumable.m_ConsumableIcon);
            newView.SetName(newItem.consumable.m_ConsumableName);
            newView.SetDescription(newItem.consumable.GetFormatedAndLocalizedInfostring());
            newView.SetRarity(rarityData.GetRarityString(newItem.consumable.m_Rarity));

            m_SecondaryStoreItemViews.Add(newView);
            // temporarily parent to scroll content
            newView.transform.SetParent(m_ScrollContentTransform, false);
            // Secondary rows take their own list position, so the third one goes to index 2 and
            // pushes later siblings down.
            newView.transform.SetSiblingIndex(m_SecondaryStoreItemViews.FindIndex(x => x == newView));
            newView.transform.localScale = HfxCore.IntVector3.one;

            return newView;
        }
        #endregion External Controls


        // ADS RELATED STUFF
        #region Ads
        // Rearranges the remove ads
        public void AddRemoveAdsText()
        {
            // Each SetAsFirstSibling call moves its object to the top, so after both calls
            // removeAdsObject is first and outfitSetObject second.
            outfitSetObject.transform.SetAsFirstSibling();
            removeAdsObject.transform.SetAsFirstSibling();
        }

        #endregion

        #region Callers

        public void SetPrimaryEnabled(int index, bool canAfford)
        {
            // index follows the primary list's add order, including the unlock-slot and restore
            // rows; an index out of range throws.
            m_PrimaryStoreItemViews[index].SetEnabled(canAfford);
        }

        public void SetSecondaryEnabled(int index, bool canAfford)
        {
            // index follows the order of AddSecondaryStoreItem calls since the last clear.
            m_SecondaryStoreItemViews[index].SetEnabled(canAfford);
        }
        #endregion
    }
}
