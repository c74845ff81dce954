/*
 * Shows one hero skill row. ViewData.ModelToView turns a SkillModel and the player's level into
 * display strings and flags, and UpdateView writes them onto the row's labels, cost block and
 * upgrade button. Which label is shown and whether the button works depend on the skill level, the
 * unlock level and the max level.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;
using UI.Models;
using Assets.Scripts;
using HfxLocalization.UI;
using UI.Style;

namespace UI.Views
{
    public class HeroMenuItemView : MenuItemView
    {
        public class ViewData
        {
            public string itemName;
            public string info;
            public int level;
            public string nextLevelCost;
            public string bonusAdded;
            public bool canAfford = false;
            public bool playerLevelReached = false;
            public int unlockLevel = 0;
            public bool maxLevelReached = false;

            public void ModelToView(SkillModel model, int playerLevel)
            {
                itemName = model.skillName;
                level = model.level;

                // Non-damage effects are fractions shown as percentages, so a bonus of 0.25 is
                // formatted as 25; InstantDamage values are formatted unchanged. A locked skill
                // shows its starting bonus and an unlocked one its current bonus.
                if (model.skillData.skillEffect != Data.SkillData.ESkillEffect.InstantDamage)
                {
                    info = string.Format(TextLocalizationHelper.ExpandLocPlaceholders(model.info),
                        !model.isUnlocked ? 100d * model.skillData.startingBonus : 100d * model.currentBonus);
                }
                else
                {
                    info = string.Format(TextLocalizationHelper.ExpandLocPlaceholders(model.info),
                        !model.isUnlocked ? model.skillData.startingBonus : model.currentBonus);
                }

                canAfford = model.canAfford;
                playerLevelReached = playerLevel >= model.skillData.unlockLevel;
                unlockLevel = model.skillData.unlockLevel;

                if (model.isUnlocked)
                {
                    // A maxLevel of zero or less means there is no cap, so maxLevelReached is
                    // false.
                    maxLevelReached = model.skillData.maxLevel > 0 && model.level == model.skillData.maxLevel;

                    nextLevelCost = NumberStringGenerator.GetString(model.nextLevelCost);
                    bonusAdded = NumberStringGenerator.GetString(100d * model.bonusIncrement);
                }
                else
                {
                    // Before unlocking, the shown cost is baseCost scaled by upgradeCostReduction,
                    // and bonusAdded holds the model's unlockLevel as text rather than a bonus.
                    nextLevelCost = NumberStringGenerator.GetString(model.baseCost * model.upgradeCostReduction);
                    bonusAdded = model.unlockLevel.ToString();
                }
            }
        }

        public Image skillImage;
        public Button upgradeButton;
        public LocalizedText upgradeCostText;
        public GameObject upgradeCostGameObjectRoot;
        public ButtonColorizer upgradeButtonColorizer;
        public LocalizedText itemNameText;
        public LocalizedText itemLevelText;
        public LocalizedText infoText;
        public LocalizedText labelText;

        /// <summary>
        /// A level above zero picks one of two labels depending on max level. Level zero picks by
        /// whether the player level reaches the skill's unlock level; if not, unlockLevel is
        /// appended to the label.
        /// </summary>
        public void UpdateView(ViewData viewData)
        {
            itemNameText.SetTemplateText(viewData.itemName);
            infoText.SetTemplateText(viewData.info);
            itemLevelText.SetTemplateText("$[8] " + viewData.level);
            // The cost block is hidden once the skill has reached its max level.
            upgradeCostGameObjectRoot.SetActive(!viewData.maxLevelReached);
            upgradeCostText.SetTemplateText(viewData.nextLevelCost);

            if (viewData.level > 0)
            {
                labelText.SetTemplateText(!viewData.maxLevelReached
                    ? "$[10]"
                    : "$[456]");
            }
            else if (viewData.playerLevelReached)
            {
                labelText.SetTemplateText("$[530]");
            }
            else
            {
                labelText.SetTemplateText("$[866] " + viewData.unlockLevel);
            }

            // Upgrading needs both affordability and room to level: canAfford true with
            // maxLevelReached true leaves the button disabled and in the inactive palette.
            upgradeButton.interactable = viewData.canAfford && !viewData.maxLevelReached;
            upgradeButtonColorizer.palletKey = viewData.canAfford && !viewData.maxLevelReached
                ? ButtonPallet.EKey.PositiveActive
                : ButtonPallet.EKey.Inactive;
        }
    }
}
