/*
 * Holds one upgrade row: the level-up cost, the name, the level, the damage and info texts, and a
 * level-up button. SetEnabled sets the button's state from affordability.
 */
using UnityEngine;
using UI.Style;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
    public class UpgradePerkItemView : MonoBehaviour
    {
        public Button levelUpBtn;
        public ButtonColorizer levelUpBtnColorizer;
        public LocalizedText levelUpCostText;
        public LocalizedText itemNameText;
        public LocalizedText itemLevelText;
        public LocalizedText damageText;
        public LocalizedText infoText;

        /// <summary>
        /// Keeps interactivity and the colour palette in step: PositiveActive when affordable, Inactive
        /// otherwise.
        /// </summary>
        public void SetEnabled(bool canAfford)
        {
            levelUpBtn.interactable = canAfford;
            levelUpBtnColorizer.palletKey = (canAfford == true) ? ButtonPallet.EKey.PositiveActive : ButtonPallet.EKey.Inactive;
        }
    }
}
