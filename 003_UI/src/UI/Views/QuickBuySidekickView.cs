using UnityEngine;
using UnityEngine.UI;

using GameClient;
using GameClient.Localization;
using GameClient.Localization.UI;

namespace UI.Views
{
    /// <summary>
    /// RequireComponent guarantees the GetComponent call in PlayUnlockEffect finds an
    /// UnlockEffectView.
    /// </summary>
    [RequireComponent(typeof(UnlockEffectView))]
    public class QuickBuySidekickView : MonoBehaviour
    {
        public Button levelUpButton;

        public Graphic multiplierBackground;
        public LocalizedText multiplierText;
        public Image portrait;
        public Material disabledMaterial;

        public Graphic backgroundGraphic;
        public Image fillPercentage;
        public PurchaseVFX purchaseVFX;
        #region DataSetters--------------------------------------------------------------------------------------------

        // Update view with the data
        public void UpdateView(Sprite quickBuyGraphic, bool purchased, int increment, bool canAfford, float skillProgress)
        {
            // overrideSprite replaces the displayed sprite without changing the assigned sprite,
            // so passing null shows the original portrait again.
            portrait.overrideSprite = quickBuyGraphic;

            // A null material restores the default rendering; the disabled material only applies
            // while the item cannot be afforded.
            Material overlay = canAfford ? null : disabledMaterial;

            portrait.material = overlay;
            backgroundGraphic.material = overlay;
            fillPercentage.material = overlay;
            multiplierBackground.material = overlay;
            fillPercentage.fillAmount = skillProgress;

            // The multiplier badge appears only after purchase and only for a positive increment.
            if (purchased && increment > 0)
            {
                multiplierText.gameObject.SetActive(true);
                multiplierBackground.gameObject.SetActive(true);
                // For example, an increment of 100 displays as "x100".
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

        // Used to hide the quick buy menu
        public void HideButton()
        {
            this.gameObject.SetActive(false);
        }

        // Used to show the quick buy menu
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
