/*
 * Drives a skill button that has a radial cooldown overlay and an mm:ss countdown. Init must run
 * first to cache the Button; it skips caching when the icon or timer text is unassigned, which
 * leaves skillBtn null. UpdateSkillCooldownTimer is meant to be called repeatedly with the
 * remaining and total time. It does nothing while the icon is inactive, so HideButton pauses the
 * cooldown display and ShowButton resumes it.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

namespace UI.Views
{
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public class SkillView : MonoBehaviour
    {
        private UnityEngine.UI.Button m_SkillBtn;
        public UnityEngine.UI.Button skillBtn
        {
            get { return m_SkillBtn; }
        }

        public Image skillIcon;
        public Image skillCooldownIcon;
        public LocalizedText timerText;


        public void Init()
        {
            bool didSkip = false;

            if (null == skillIcon)
            {
                didSkip = true;
            }
            if (null == timerText)
            {
                didSkip = true;
            }

            if (didSkip)
            {
                return;
            }
            m_SkillBtn = gameObject.GetComponent<Button>();
        }

        public void ShowButton()
        {
            skillIcon.gameObject.SetActive(true);
        }

        public void HideButton()
        {
            skillIcon.gameObject.SetActive(false);
            skillCooldownIcon.gameObject.SetActive(false);
        }

        public void UpdateSkillCooldownTimer(float time, float maxTime)
        {
            if (skillIcon.gameObject.activeInHierarchy)
            {
                if (time > 0f)
                {
                    skillBtn.interactable = false;
                    skillCooldownIcon.gameObject.SetActive(true);

                    
                    // For example, a time of 125.7 gives 2 minutes and 5 seconds, shown as
                    // "02:05". More than 99 minutes prints three digits.
                    int minutes = Mathf.FloorToInt(time / 60);
                    int seconds = Mathf.FloorToInt(time - 60 * minutes);
                    timerText.SetTemplateText(minutes.ToString("D2") + ":" + seconds.ToString("D2"));

                    // The fill shrinks from 1 towards 0 as the remaining time runs down.
                    skillCooldownIcon.fillAmount = time / maxTime;
                }
                else
                {
                    // Once the time reaches zero or goes below it, the overlay is hidden and the
                    // button can be pressed again.
                    skillCooldownIcon.gameObject.SetActive(false);
                    skillBtn.interactable = true;
                }
            }
        }
    }
}
