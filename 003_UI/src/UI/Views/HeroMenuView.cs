/*
 * Presents the hero upgrade menu: hero stats, level-up cost, the next-skill progress bar, the
 * buy-amount denomination and a scrolling list of skill rows. ViewData.ModelToView converts a
 * HeroModel, the chosen denomination, the hero's skill models and the soft-currency amount into
 * strings. UpdateView then writes those strings onto the labels and forwards each skill's data to
 * the matching HeroMenuItemView. Skill rows created with AddHeroSkillView must match the skill
 * model list one-to-one and in order. Otherwise UpdateView stops before the skill rows, the
 * denomination and the upgrade button are refreshed.
 */
using System;
using GameClient.Localization.UI;
using UI.Models;
using UnityEngine;
using UnityEngine.UI;
using UI.Style;
using System.Collections.Generic;
using HfxLocalization.UI;
using System.Globalization;

namespace UI.Views
{
    [RequireComponent(typeof(UnlockEffectView))]
    public class HeroMenuView : MonoBehaviour
    {
        /// <summary>
        /// Reusable container filled by ModelToView. heroViewData reuses the row data type, but
        /// only its cost, bonus, level and info fields are set here.
        /// </summary>
        public class ViewData
        {
            public bool canAfford = false;
            public float unlockPercentage;
            public string denomination = string.Empty;
            public string softCurrency = string.Empty;
            public string tapDmg = string.Empty;
            public string critChance = string.Empty;
            public string critDamage = string.Empty;
            public string nextSkillBonus = string.Empty;
            public HeroMenuItemView.ViewData heroViewData = new HeroMenuItemView.ViewData();
            public List<HeroMenuItemView.ViewData> skillViewDataList = new List<HeroMenuItemView.ViewData>();

            public void ModelToView(HeroModel model, MenuModel.EDenomination denom, List<SkillModel> heroSkillModelList, double sc)
            {
                heroViewData.nextLevelCost = NumberStringGenerator.GetString(model.nextLevelCost);
                heroViewData.bonusAdded = string.Format(TextLocalizationHelper.ExpandLocPlaceholders("+{0} $[463]"), NumberStringGenerator.GetString(model.tapDmgAdded));
                heroViewData.level = model.level;
                heroViewData.info = NumberStringGenerator.GetString(model.tapDamage);
                canAfford = model.canAfford;
                // Chance and damage are fractions turned into whole percentages with the invariant
                // culture, so 0.25 becomes "25%" and 1.5 becomes "150%" whatever the device
                // locale.
                critChance = (100d * model.criticalChance).ToString("F0", CultureInfo.InvariantCulture) + "%";
                critDamage = (100d * model.criticalDamage).ToString("F0", CultureInfo.InvariantCulture) + "%";
                softCurrency = NumberStringGenerator.GetString(sc);
                tapDmg = NumberStringGenerator.GetString(model.tapDamage);

                Data.MainHeroProgressSkillData nextSkill = model.GetNextSkill();
                // Empty when the model has no next skill, which clears the bonus label.
                nextSkillBonus = nextSkill != null ? NumberStringGenerator.GetString(100d * nextSkill.effectAmount) + "%" : string.Empty;
                unlockPercentage = model.GetSkillProgress();

                // Every denomination except max is shown as x followed by its numeric enum value,
                // so a value of 10 gives "x10"; max uses a localization placeholder instead.
                denomination = denom != MenuModel.EDenomination.max ? "x" + ((int)denom).ToString() : "$[89]";

                // The list is rebuilt only when the skill count changes, so repeated refreshes
                // reuse the same ViewData objects.
                if (skillViewDataList == null || skillViewDataList.Count != heroSkillModelList.Count)
                {
                    skillViewDataList = new List<HeroMenuItemView.ViewData>(heroSkillModelList.Count);
                    for (int i = 0; i < heroSkillModelList.Count; ++i)
                    {
                        skillViewDataList.Add(new HeroMenuItemView.ViewData());
                    }
                }

                for (int i = 0; i < heroSkillModelList.Count; ++i)
                {
                    // Each skill's unlock check uses the hero's level as the player level.
                    skillViewDataList[i].ModelToView(heroSkillModelList[i], model.level);
                }
            }
        }

        public Button closeBtn;
        public Button amountToggleBtn;
        public LocalizedText denominationText;
        public LocalizedText heroLevel;
        public LocalizedText tapDamage;
        public LocalizedText critChance;
        public LocalizedText critDamage;
        public LocalizedText levelUpCost;
        public LocalizedText damageGainedByLevelUp;
        public LocalizedText nextSkillBonus;
        public Image nextSkillProgress;
        /// <summary>
        /// Bounds of the progress bar's fill amount; UpdateView interpolates between them.
        /// </summary>
        public float nextSkillBarMinProgress;
        public float nextSkillBarMaxProgress = 1.0f;
        public Button upgradeButton;
        public ButtonColorizer upgradeButtonColorizer;
        public Button customizeHeroButton;
        public Transform heroScrollContent;
        public HeroMenuItemView skillViewPrefab;
        public PurchaseVFX purchaseVFX;
        public Image costumeNotificationIcon;
        public LocalizedText costumeNotificationText;

        /// <summary>
        /// Rows added by AddHeroSkillView, whose order must match the skill model list that
        /// ViewData is built from.
        /// </summary>
        [NonSerialized] public List<HeroMenuItemView> heroSkillItemList = new List<HeroMenuItemView>();

        public void Init()
        {
            bool hasNull = false;

            if (null == closeBtn) { hasNull = true; }
            if (null == amountToggleBtn) { hasNull = true; }
            if (null == denominationText) { hasNull = true; }

            if (hasNull) { return; }
        }

        public void ShowView()
        {
            gameObject.SetActive(true);
        }

        public void HideView()
        {
            gameObject.SetActive(false);
        }

        public void AddHeroSkillView(Data.SkillData data)
        {
            // Only the icon is set here; the row's text and button state come from a later
            // UpdateView or UpdateHeroSkillView.
            HeroMenuItemView HMIV = Instantiate(skillViewPrefab);
            HMIV.skillImage.sprite = data.skillGraphic;
            HMIV.transform.SetParent(heroScrollContent.transform);
            // SetParent keeps the world position by default and can change the scale to make up
            // for it, so the scale is reset to one afterwards.
            HMIV.transform.localScale = Vector3.one;
            heroSkillItemList.Add(HMIV);
        }

        public void UpdateView(ViewData viewData)
        {
            heroLevel.SetTemplateText(viewData.heroViewData.level.ToString());
            tapDamage.SetTemplateText(viewData.tapDmg);
            critChance.SetTemplateText(viewData.critChance);
            critDamage.SetTemplateText(viewData.critDamage);
            levelUpCost.SetTemplateText(viewData.heroViewData.nextLevelCost);
            damageGainedByLevelUp.SetTemplateText(viewData.heroViewData.bonusAdded);
            nextSkillBonus.SetTemplateText(viewData.nextSkillBonus);
            // unlockPercentage is the interpolation factor, clamped to 0..1 by Mathf.Lerp; with a
            // minimum of 0.1 and a maximum of 1, a progress of 0.5 fills 0.55.
            nextSkillProgress.fillAmount = Mathf.Lerp(nextSkillBarMinProgress, nextSkillBarMaxProgress, viewData.unlockPercentage);

            // On a count mismatch, the method logs an error and returns early, so the denomination
            // and upgrade button keep their state from the previous update.
            if (viewData.skillViewDataList.Count != heroSkillItemList.Count)
            {
                Debug.LogError("Number of skills does not match number of skill views");
                return;
            }

            for (int i = 0; i < viewData.skillViewDataList.Count; ++i)
            {
                // Rows destroyed by Unity compare equal to null and are skipped.
                if (null != heroSkillItemList[i])
                {
                    heroSkillItemList[i].UpdateView(viewData.skillViewDataList[i]);
                }
            }

            denominationText.SetTemplateText(viewData.denomination);
            upgradeButton.interactable = viewData.canAfford;
            upgradeButtonColorizer.palletKey = viewData.canAfford
                ? ButtonPallet.EKey.PositiveActive
                : ButtonPallet.EKey.Inactive;
        }

        /// <summary>
        /// Refreshes a single row without touching the rest; i must be a valid row index.
        /// </summary>
        public void UpdateHeroSkillView(int i, HeroMenuItemView.ViewData skillViewData)
        {
            heroSkillItemList[i].UpdateView(skillViewData);
        }

        public void SetMultiplierVisible(bool setting)
        {
            amountToggleBtn.gameObject.SetActive(setting);
        }

        public void PlayUnlockEffect()
        {
            // RequireComponent guarantees an UnlockEffectView on this object, so GetComponent
            // finds it.
            GetComponent<UnlockEffectView>().ResetEffect();
        }

        public void SetVariationNotification(int number)
        {
            costumeNotificationIcon.gameObject.SetActive(number > 0);
            costumeNotificationText.SetTemplateText(number.ToString());
        }
    }
}
