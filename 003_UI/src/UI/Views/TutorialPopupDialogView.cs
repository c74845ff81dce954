/*
 * Opens a tutorial popup with the given title and text. Its continue button stays hidden until
 * continueButtonDelay seconds have passed, and Update then shows it.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class TutorialPopupDialogView : PopupBaseView
    {
        public LocalizedText tutorialTitleText;
        public LocalizedText tutorialText;

        public Button continueButton;

        public float continueButtonDelay = 0.8f;
        private float m_Timer;

        public void ShowTutorialPopup(string title, string text)
        {
            // Resetting the timer restarts the delay each time a popup is shown. Update counts up
            // and activates the button once, on the frame the timer crosses the delay.
            m_Timer = 0;
            tutorialTitleText.SetTemplateText(title);
            tutorialText.SetTemplateText(text);
            OpenPopup();

            continueButton.gameObject.SetActive(false);
        }

        void Update()
        {
            if (m_Timer < continueButtonDelay)
            {
                m_Timer += Time.deltaTime;
                if (m_Timer >= continueButtonDelay)
                {
                    continueButton.gameObject.SetActive(true);
                }
            }
        }
    }
}
