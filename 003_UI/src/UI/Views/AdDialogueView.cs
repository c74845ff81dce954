/*
 * Drives the ad offer flow through a query popup and a claim popup. SetDialogData fills both,
 * ShowClaimDialogue picks the character image, and the owner gets enable and disable hooks. The
 * yes and no buttons stay hidden until buttonDelay seconds of frame time have passed since the
 * last reset.
 */
using System;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views {
    public class AdDialogueView : MonoBehaviour {

        public delegate void Callback();

        public AdQueryPopupDialogView queryView;
        public AdClaimPopupDialogView claimView;

        public Callback onEnabledCB;
        public Callback onDisabledCB;

        private float m_Timer;
        public float buttonDelay = 0.5f;

        private void OnEnable() {
            if(onEnabledCB != null) {
                onEnabledCB();
            }
        }

        private void OnDisable() {
            if(onDisabledCB != null) {
                onDisabledCB();
            }
        }

        public void ShowQueryDialogue() {
            queryView.OpenPopup();
        }

        public void HideQueryDialogue() {
            queryView.ClosePopup();
        }

        /// <summary>
        /// isSatyr picks which character image the query shows. hasSubString shows the reward text
        /// version with a substring instead of the plain one. Both versions get the same reward
        /// text.
        /// </summary>
        public void SetDialogData(String queryContextText, String queryRewardText, Sprite queryRewardIcon,
            String claimContextText, String claimRewardText, Sprite claimRewardIcon, bool isSatyr, bool hasSubString = false, String subString = "") {

            queryView.satyrImage.SetActive(isSatyr);
            queryView.prometheusImage.SetActive(!isSatyr);

            queryView.contextText.SetTemplateText(queryContextText);
            queryView.rewardText.SetTemplateText(queryRewardText);
            queryView.rewardIcon.overrideSprite = queryRewardIcon;
            queryView.rewardTextWithSubstring.SetTemplateText(queryRewardText);
            queryView.subString.SetTemplateText(subString);
            queryView.rewardTextWithSubstring.gameObject.SetActive(hasSubString);
            queryView.rewardText.gameObject.SetActive(!hasSubString);

            claimView.contextText.SetTemplateText(claimContextText);
            claimView.rewardText.SetTemplateText(claimRewardText);
            claimView.rewardIcon.overrideSprite = claimRewardIcon;
        }

        public void ShowClaimDialogue(bool isSatyr) {
            claimView.satyrImage.SetActive(isSatyr);
            claimView.prometheusImage.SetActive(!isSatyr);
            claimView.OpenPopup();
        }

        public void HideClaimDialogue() {
            claimView.ClosePopup();
        }

        public void ResetButtonDelay() {
            // Resets only while the query popup is closed, so an open dialog keeps its buttons.
            if(!queryView.isOpen) {
                m_Timer = 0f;
                queryView.yesButton.gameObject.SetActive(false);
                queryView.noButton.gameObject.SetActive(false);
            }
        }

        private void Update() {
            // delay button availability after show to prevent skipping critical messages
            if(m_Timer < buttonDelay) {
                m_Timer += Time.deltaTime;
                // The buttons are revealed once: with a 0.5 delay and 0.2-second frames the timer
                // goes 0.2, 0.4, 0.6 and they appear on the third frame.
                if(m_Timer >= buttonDelay) {
                    queryView.yesButton.gameObject.SetActive(true);
                    queryView.noButton.gameObject.SetActive(true);
                }
            }
        }
    }
}
