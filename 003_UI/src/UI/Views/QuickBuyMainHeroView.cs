using UnityEngine;
using UnityEngine.UI;

using GameClient;
using GameClient.Localization;
using GameClient.Localization.UI;

namespace UI.Views
{
    // Controls Main Hero skills to buy. These skills instantly add DPS (No Increment, 10, 100, 1000 skills).
    [RequireComponent(typeof(UnlockEffectView))]
    public class QuickBuyMainHeroView : MonoBehaviour
    {
        public Button levelUpButton;

        public Image multiplierBackground;
        public LocalizedText multiplierText;
        public Image portrait;
        public Material disabledMaterial;

        public Graphic backgroundGraphic;
        public Image fillPercentage;
        public PurchaseVFX purchaseVFX;
        #region DataSetters--------------------------------------------------------------------------------------------

        // Update view with the data
        public void UpdateView(bool purchased, int increment, bool canAfford, float skillProgress)
        {
            // A null material makes each Graphic fall back to its default material, so affordable
            // items draw normally and unaffordable ones share the disabled look.
            Material overlay = canAfford ? null : disabledMaterial;

            portrait.material = overlay;
            backgroundGraphic.material = overlay;
            fillPercentage.material = overlay;
            multiplierBackground.material = overlay;
            // skillProgress is written straight to fillAmount, which Unity clamps to 0..1.
            fillPercentage.fillAmount = skillProgress;

            // The multiplier badge shows only once the skill is bought and has a positive
            // increment; a zero or negative increment hides it even after purchase.
            if (purchased && increment > 0)
            {
                multiplierText.gameObject.SetActive(true);
                multiplierBackground.gameObject.SetActive(true);
                // The text reads as, for example, "x10" for an increment of 10.
                multiplierText.SetTemplateText("x" + increment);
            }
            else
            {
                multiplierText.gameObject.SetActive(false);
                multiplierBackground.gameObject.SetActive(false);
            }
        }
        #endregion Data Setters


        #region Behavioral Logic---------------------------------------------------------------------------------------

        // Used to hide the quickbuy
        public void HideButton()
        {
            this.gameObject.SetActive(false);
        }

        // Used to show the quickbuy
        public void ShowButton()
        {
            this.gameObject.SetActive(true);
        }

        // Plays the unlock effect.  This effect is used to display when a new hero becomes available for purchase
        // i.e. a lighting flash over the UI
        public void PlayUnlockEffect()
        {
            // UnlockEffectView is a component on the game object
            this.GetComponent<UnlockEffectView>().ResetEffect();
        }

        #endregion Logic


    }
}
