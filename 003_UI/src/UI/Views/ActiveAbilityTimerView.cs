/*
 * Displays one ability timer: an icon sprite and a localized text readout set by its owner.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views {
    public class ActiveAbilityTimerView : MonoBehaviour {

        public Image icon;
        public LocalizedText timerReadout;

        public void SetImage(Sprite image) {
            icon.sprite = image;
        }

        public void SetTimer(string timer) {
            timerReadout.SetTemplateText(timer);
        }
    }
}
