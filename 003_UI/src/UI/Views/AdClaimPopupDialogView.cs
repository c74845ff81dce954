/*
 * Holds the claim popup's text, icon, button and character image references for AdDialogueView to
 * fill.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views {
    public class AdClaimPopupDialogView : PopupBaseView {
        public LocalizedText contextText;
        public Image rewardIcon;
        public LocalizedText rewardText;
        public Button claimButton;
        public GameObject satyrImage;
        public GameObject prometheusImage;
    }
}
