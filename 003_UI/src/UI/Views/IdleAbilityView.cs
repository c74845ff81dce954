/*
 * Shows the idle ability's countdown and drives its Animator from three flags: whether the timer
 * is running, whether an ad is available and whether the device has network reachability.
 */
using System;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    [RequireComponent(typeof(Animator))]
    public class IdleAbilityView : MonoBehaviour
    {
        public LocalizedText multiplierText;
        public LocalizedText timerText;
        public Button startTimerButton;
        public AdUnavailablePopupDialogView unavaliblePopupDialog;
        Animator m_EffectAnimator;

        void Start()
        {
            m_EffectAnimator = GetComponent<Animator>();
        }

        void OnDestroy()
        {
            m_EffectAnimator = null;
        }

        public void UpdateView(TimeSpan currentTime, TimeSpan maxTime, bool adAvalible)
        {
            // Inactive objects are skipped entirely, so neither the timer text nor the Animator
            // parameters change while the view is hidden.
            if (!gameObject.activeSelf)
            {
                return;
            }

            // Any remaining time counts as running; a zero or negative span hides the timer.
            bool isActive = currentTime.Ticks > 0;

            if (isActive)
            {
                // Hours are not padded and days are dropped: 1 day 2 h 5 min 9 s prints as
                // 2:05:09.
                timerText.SetTemplateText(string.Format("{0}:{1:D2}:{2:D2}", currentTime.Hours, currentTime.Minutes, currentTime.Seconds));
                timerText.gameObject.SetActive(true);
            }
            else
            {
                timerText.gameObject.SetActive(false);
            }

            // Null before Start has run and after OnDestroy.
            if (m_EffectAnimator != null)
            {
                m_EffectAnimator.SetBool("isActive", isActive);
                m_EffectAnimator.SetBool("isAvailable", adAvalible);
                m_EffectAnimator.SetBool("isConnected", Application.internetReachability != NetworkReachability.NotReachable);
            }
        }
    }
}
