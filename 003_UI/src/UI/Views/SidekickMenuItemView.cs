/*
 * Renders one sidekick row in the sidekick menu. The nested ViewData turns a SidekickModel into
 * display strings and flags. Its constructor copies the fixed name and skill images once, and
 * UpdateViewModel refreshes the values that change as the sidekick levels up. UpdateView then
 * pushes a ViewData into the row, choosing between the blank and active content and picking the
 * level-up button's palette.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization;
using GameClient.Localization.UI;

using System;
using System.Collections.Generic;

using UI.Models;
using UI.Style;

namespace UI.Views
{
    // Displays a SIDEKICK and its current status.
    [RequireComponent(typeof(UnlockEffectView))]
    public sealed class SidekickMenuItemView : MonoBehaviour
    {
        #region Classes--------------------------------------------------------------------------------------------
        // Used to carry relevant data for the view
        public class ViewData
        {
            // REFERENCES ////////////////////////////////
            public bool canAfford = false;
            public bool isVisible = false;
            public bool nextLevelSkill = false;

            public string heroName;
            public string dps;
            public string level;
            public float nextSkillPercentage = 0;

            // Generated cost/dps for next level
            public string nextLevelCost;
            public string damageAdded;
            public Sprite heroImage;
            public List<Sprite> skillImages;
            /////////////////////////////////////////////

            // Constructors
            public ViewData(UI.Models.SidekickModel model)
            {
                this.heroName = model.heroName;
                // Skill images are captured only here at construction; UpdateViewModel does not
                // refresh them.
                this.skillImages = new List<Sprite>(model.skillList.Count);
                for( int i = 0; i < model.skillList.Count; i++)
                {
                    this.skillImages.Add(model.skillList[i].skillGraphic);
                }
                this.UpdateViewModel(model);
            }

            public void UpdateViewModel(UI.Models.SidekickModel model)
            {
                this.level = model.level.ToString();
                // At level 0 a template key is shown in place of the damage gain; higher levels
                // show a plus sign, the formatted gain and a second template key.
                this.damageAdded = model.level == 0 ? "$[863]" : "+" + NumberStringGenerator.GetString(model.damageAdded) + " $[800]";
                // The bought graphic is used once the sidekick has a level or is affordable; only
                // a level-0, unaffordable sidekick shows the unbought graphic.
                this.heroImage = model.level > 0 ? model.boughtGraphic : (model.canAfford ? model.boughtGraphic : model.unboughtGraphic);
                this.isVisible = model.isVisable;
                this.canAfford = model.canAfford;

                this.nextLevelSkill = false;
                for( int i = 0; i < model.skillList.Count; i++)
                {
                    // A skill counts when its unlock level lies in (level, level +
                    // nextLevelIncrement]: at level 10 with an increment of 10, a skill unlocking
                    // at 20 sets the flag, while one at 10 does not.
                    if( model.skillList[i].unlockLevel > model.level && model.skillList[i].unlockLevel <= (model.level + model.nextLevelIncrement))
                    {
                        this.nextLevelSkill = true;
                        break;
                    }
                }
                this.nextSkillPercentage = model.GetNextSkillProgress();

                // dps
                this.dps = (model.dpsPercentage == 0) ? "0" : NumberStringGenerator.GetString(model.dpsPercentage);

                this.nextLevelCost = NumberStringGenerator.GetString(model.nextLevelCost);
            }
        }
        #endregion Classes


        // REFERENCES ///////////////////////////////////////
        public GameObject backgroundBlank;
        public GameObject activeContent;
        public Button lvlUpBtn;
        public ButtonColorizer lvlUpBtnColorizer;
        public Button heroBtn;                  // btn to display hero info
        public LocalizedText upgradeCostText;
        public LocalizedText dpsAddedText;
        public Image skillLevelUp;
        public Image heroGraphic;
        public LocalizedText dpsText;
        public LocalizedText lvlText;
        public float skillRotationMax;
        public float skillRotationMin = -160;

        public void UpdateView(ViewData data)
        {
            // The blank background and the active content are toggled opposite each other, so
            // exactly one of them is shown.
            backgroundBlank.SetActive(!data.isVisible);
            activeContent.SetActive(data.isVisible);
            upgradeCostText.SetTemplateText(data.nextLevelCost);
            dpsAddedText.SetTemplateText(data.damageAdded);
            dpsText.SetTemplateText(data.dps);
            lvlText.SetTemplateText(data.level);
            heroGraphic.sprite = data.heroImage;
            // The progress towards the next skill (0..1) is the fill amount.
            skillLevelUp.fillAmount = data.nextSkillPercentage;
            

            lvlUpBtn.interactable = data.canAfford;
            // Affordability is checked first: an unaffordable level that would unlock a skill
            // still shows Inactive, and Upgrade appears only when the level is affordable and
            // nextLevelSkill is set.
            if(data.canAfford == false)
            {
                lvlUpBtnColorizer.palletKey = ButtonPallet.EKey.Inactive;
            }
            else if( data.nextLevelSkill)
            {
                lvlUpBtnColorizer.palletKey = ButtonPallet.EKey.Upgrade;
            }
            else
            {
                lvlUpBtnColorizer.palletKey = ButtonPallet.EKey.PositiveActive;
            }
     
        }

        // Plays the unlock effect.  This effect is used to display when a new paw comes available for purchase
        // i.e. a lighting flash over the UI
        public void ResetUnlockEffect()
        {
            // UnlockEffectView is a component on the game object
            this.GetComponent<UnlockEffectView>().ResetEffect();
        }

    }
}
