/*
 * Drives the hero customization screen: three category tabs, a scrolling list of variation cards
 * built from a prefab, hero stat labels and a notification badge per tab. Cards are appended by
 * AddItem and removed all at once by ClearItems. The integer indices taken by SetVariation,
 * SetEnabled and MakeFirstItem refer to the order in which AddItem appended cards since the last
 * ClearItems. HideView shows the multiplier toggle on the shared HeroMenuView again before hiding
 * this screen. Every label is written through LocalizedText.SetTemplateText, so strings may still
 * carry localization placeholders when they arrive.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Data;
using GameClient.Localization.UI;
using HfxLocalization.UI;
using UI.Style;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class HeroInfoView : MonoBehaviour
    {
        /// <summary>
        /// Category indices accepted by SetCategory; any other value leaves all three tabs in their
        /// idle state.
        /// </summary>
        private const int k_BodyCategory = 0;
        private const int k_WeaponCategory = 1;
        private const int k_BandanaCategory = 2;

        /// <summary>
        /// Pairs the idle and pressed-down visuals of one tab; SetActive always shows exactly one
        /// of the two.
        /// </summary>
        [Serializable]
        public struct TabView
        {
            public GameObject idleParent;
            public GameObject depressedParent;
            public Button toggleButton;
            public void SetActive(bool active)
            {
                depressedParent.SetActive(active);
                idleParent.SetActive(!active);
            }
        }

        public HeroMenuView heroMenuView;
        public Button backMenuBtn;
        public TabView bodyTab;
        public TabView weaponTab;
        public TabView bandanaTab;


        /// <summary>
        /// Cards in the order AddItem created them. NonSerialized keeps Unity from saving the list,
        /// so it starts empty and holds only runtime instances.
        /// </summary>
        [NonSerialized] public List<CustomizationItemView> customizationViewList = new List<CustomizationItemView>();

        public RectTransform scrollContentTransform;
        public CustomizationItemView itemViewPrefab;

        // text fields
        public LocalizedText platinumAmountText;
        public LocalizedText heroLevelText;
        public LocalizedText heroDamageText;
        public LocalizedText critChanceText;
        public LocalizedText critDamageText;

        public SingleButtonPopupDialogView noConnectionPopup;

        public Image bodyNotifyIcon;
        public Image guitarNotifyIcon;
        public Image bandanaNotifyIcon;
        public LocalizedText bodyNotifyText;
        public LocalizedText guitarNotifyText;
        public LocalizedText bandanaNotifyText;

        public GameObject shopOutfitSetObject;
        public Button shopOutfitSetButton;
        public LocalizedText shopOutfitSetText;
        public FacebookPopupView facebookPopup;
        /// <summary>
        /// Number written into the {0} slot of the outfit-set text and the popup's value text by
        /// SetFacebookValue.
        /// </summary>
        public int facebookOutfitValue;

        /// <summary>
        /// Turns the multiplier toggle on heroMenuView back on before deactivating, so leaving this
        /// screen always leaves that toggle visible.
        /// </summary>
        public void HideView()
        {
            heroMenuView.SetMultiplierVisible(true);
            gameObject.SetActive(false);
        }

        public void ShowView()
        {
            gameObject.SetActive(true);
        }

        public void SetLevel(string level)
        {
            heroLevelText.SetTemplateText(level);
        }

        public void SetPlatinumAmount(int amount)
        {
            platinumAmountText.SetTemplateText(amount.ToString());
        }

        public void SetCritChance(string critChance)
        {
            critChanceText.SetTemplateText(critChance);
        }

        public void SetCritDamage(string critDamage)
        {
            critDamageText.SetTemplateText(critDamage);
        }

        public void SetHeroDamage(string heroDamage)
        {
            heroDamageText.SetTemplateText(heroDamage);
        }

        /// <summary>
        /// Exactly one tab is pressed when category is 0, 1 or 2; for example category 1 presses
        /// weaponTab and releases bodyTab and bandanaTab.
        /// </summary>
        public void SetCategory(int category)
        {
            bodyTab.SetActive(category == k_BodyCategory);
            weaponTab.SetActive(category == k_WeaponCategory);
            bandanaTab.SetActive(category == k_BandanaCategory);
        }

        /// <summary>
        /// Listeners are removed before the cards are destroyed, because Destroy only takes effect
        /// at the end of the frame and a click could otherwise still reach old handlers. Clearing
        /// the list makes later indices start again from 0.
        /// </summary>
        public void ClearItems()
        {
            customizationViewList.ForEach((x) => x.actionButton.onClick.RemoveAllListeners());
            customizationViewList.ForEach((x) => Destroy(x.gameObject));
            customizationViewList.Clear();
        }

        /// <summary>
        /// Marks only the card at position variation as equipped; a value outside 0..Count-1, such
        /// as -1, unequips every card.
        /// </summary>
        public void SetVariation(int variation)
        {
            for (int i = 0; i < customizationViewList.Count; ++i)
            {
                customizationViewList[i].SetEquiped(i == variation);
            }
        }

        /// <summary>
        /// Builds one card from data and appends it to the end of both the scroll content and
        /// customizationViewList. costHC is only displayed for locked hard-currency items.
        /// </summary>
        public void AddItem(HeroVariationData data, bool unlocked, int costHC = 0)
        {
            CustomizationItemView civ = Instantiate<CustomizationItemView>(itemViewPrefab);
            civ.itemName = data.variationName;
            civ.itemIcon.overrideSprite = data.menuSprite;
            // The effect template's placeholders are expanded and its {0} receives buffAmount as a
            // percentage: a buffAmount of 0.25 is formatted as 25.
            string effectString = string.Format(TextLocalizationHelper.ExpandLocPlaceholders(data.effectString), 100d * data.buffAmount);
            civ.itemInfoTextEquiped.SetTemplateText(effectString);
            civ.itemInfoTextUnequiped.SetTemplateText(effectString);
            // Locked cards start with the inactive palette; the Facebook case below switches back
            // to the active one.
            civ.actionButtonColorizer.palletKey = unlocked ? ButtonPallet.EKey.NeutralActive : ButtonPallet.EKey.Inactive;

            if (unlocked)
            {
                civ.costLabelParent.SetActive(false);
                civ.actionButtonText.gameObject.SetActive(true);

                civ.actionButtonText.SetTemplateText(data.equipString);
            }
            else
            {
                switch (data.unlockCriteria)
                {
                    case HeroVariationData.EUnlockCriteria.HardCurrency:
                        civ.costLabelParent.SetActive(true);
                        civ.actionButtonText.gameObject.SetActive(false);

                        // A cost of zero or less, including the default argument, shows "--"
                        // instead of a number.
                        if (costHC > 0)
                        {
                            civ.actionButtonCost.SetTemplateText(costHC.ToString());
                        }
                        else
                        {
                            civ.actionButtonCost.SetTemplateText("--");
                        }

                        break;
                    // Facebook-unlocked items hide the cost, the button text and the equipped info
                    // text, and show only the indicator with the button in the active palette.
                    case HeroVariationData.EUnlockCriteria.Facebook:
                        civ.costLabelParent.SetActive(false);
                        civ.actionButtonText.gameObject.SetActive(false);
                        civ.itemInfoTextEquiped.gameObject.SetActive(false);
                        civ.facebookIndicator.SetActive(true);
                        civ.actionButtonColorizer.palletKey = ButtonPallet.EKey.NeutralActive;
                        break;
                    // Any other criterion shows the unlock condition text with unlockThreshold in
                    // its {0} slot.
                    default:
                        civ.costLabelParent.SetActive(false);
                        civ.actionButtonText.gameObject.SetActive(true);
                        civ.actionButtonText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(data.unlockConditionString), data.unlockThreshold));
                        break;
                }
            }

            // worldPositionStays false keeps the prefab's local layout values under the scroll
            // content instead of converting from its world position.
            civ.transform.SetParent(scrollContentTransform, false);
            customizationViewList.Add(civ);
        }

        /// <summary>
        /// index refers to AddItem order; an index outside the list throws from the list indexer.
        /// </summary>
        public void SetEnabled(int index, bool canAfford)
        {
            customizationViewList[index].SetEnabled(canAfford);
        }

        /// <summary>
        /// Each badge icon is visible only for a count above zero, while its text is updated for
        /// every count.
        /// </summary>
        public void SetTabNotifyIcons(int body, int guitar, int bandana)
        {
            bodyNotifyIcon.gameObject.SetActive(body > 0);
            guitarNotifyIcon.gameObject.SetActive(guitar > 0);
            bandanaNotifyIcon.gameObject.SetActive(bandana > 0);
            bodyNotifyText.SetTemplateText(body.ToString());
            guitarNotifyText.SetTemplateText(guitar.ToString());
            bandanaNotifyText.SetTemplateText(bandana.ToString());
        }

        /// <summary>
        /// Reads each label's current template, expands its placeholders and writes it back with
        /// facebookOutfitValue in the {0} slot.
        /// </summary>
        public void SetFacebookValue()
        {
            shopOutfitSetText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(shopOutfitSetText.templateText), facebookOutfitValue));
            facebookPopup.HCValueText.SetTemplateText(string.Format(TextLocalizationHelper.ExpandLocPlaceholders(facebookPopup.HCValueText.templateText), facebookOutfitValue));
        }

        /// <summary>
        /// Moves the card to the top of the scroll content visually only; customizationViewList
        /// keeps its order, so indices stay valid.
        /// </summary>
        public void MakeFirstItem(int i)
        {
            customizationViewList[i].transform.SetAsFirstSibling();
        }
    }
}
