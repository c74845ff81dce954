/*
 * Colours a button from a palette entry chosen by key, both in edit mode and at play time. In edit
 * mode the main image's colour is set directly. In play mode Start makes the main image the
 * button's tint target and sets it to white, so the button's colour block alone gives the final
 * colour. Changing palletKey recolours immediately.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Style {

    [RequireComponent(typeof(Button))]
    [ExecuteInEditMode]
    public class ButtonColorizer : MonoBehaviour {

        [SerializeField]
        private ButtonPallet.EKey m_PalletKey = ButtonPallet.EKey.Inactive;
        public ButtonPallet.EKey palletKey {
            get {
                return m_PalletKey;
            }
            set {
                // Recolours only when the key actually changes; setting the same key does nothing.
                if(m_PalletKey != value) {
                    m_PalletKey = value;
                    Colorize();
                }
            }
        }

        public ButtonPallet buttonPallet;

        public Image buttonBorderImage;

        public Image buttonMainImage;

        [System.NonSerialized]
        private Button m_ColorizedButton = null;

        /// <summary>
        /// Looks up the required Button once and caches it.
        /// </summary>
        public Button colorizedButton {
            get {
                if(m_ColorizedButton == null) {
                    m_ColorizedButton = GetComponent<Button>();
                }
                return m_ColorizedButton;
            }
        }

        private void Colorize() {
            // Without a palette nothing is coloured; each image is optional and skipped when
            // unassigned.
            if(buttonPallet != null) {
                ButtonPallet.Entry entry = buttonPallet[palletKey];

                if(buttonBorderImage != null) {
                    buttonBorderImage.color = entry.borderColor;
                }

                if(buttonMainImage != null) {
                    if(Application.isPlaying) {
                        // Normal, highlighted and disabled all use the main colour, and only
                        // pressed differs. The fade time comes from the palette.
                        colorizedButton.colors = new ColorBlock() { normalColor = entry.mainColor, disabledColor = entry.mainColor, highlightedColor = entry.mainColor, pressedColor = entry.pressedColor, fadeDuration = buttonPallet.pressedTransitionTime, colorMultiplier = 1.0f };
                    } else {
                        buttonMainImage.color = entry.mainColor;
                    }
                }
            }
        }

        private void Start() {
            if(Application.isPlaying && buttonMainImage != null) {
                colorizedButton.transition = Selectable.Transition.ColorTint;
                colorizedButton.targetGraphic = buttonMainImage;
                // White lets the ColorTint transition show the palette colours unchanged.
                buttonMainImage.color = Color.white;
            }
            Colorize();
        }

        private void OnDestroy() {
            m_ColorizedButton = null;
        }
    }
}
