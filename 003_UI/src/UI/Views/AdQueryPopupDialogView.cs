/*
 * Holds the query popup's references: two reward text versions, a substring field and the yes and
 * no buttons that AdDialogueView shows or hides.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views {
    public class AdQueryPopupDialogView : PopupBaseView {
        public LocalizedText contextText;
         public GameObject satyrImage;
         public GameObject prometheusImage;
        public Image rewardIcon;
        public LocalizedText rewardText;
        public LocalizedText rewardTextWithSubstring;
        public LocalizedText subString;
        public Button yesButton;
        public Button noButton;
    }
}
