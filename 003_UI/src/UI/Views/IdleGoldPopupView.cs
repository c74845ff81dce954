/*
 * Activates a popup showing gold earned while idle and restarts its "In" animation from the
 * beginning.
 */
using GameClient.Localization.UI;
using UnityEngine;

namespace UI.Views
{
    [RequireComponent(typeof(Animator))]
    public class IdleGoldPopupView : MonoBehaviour
    {
        public LocalizedText popupText;
        public double popupIdleThreshold = 1800.0;

        public void ShowPopup(double goldEarned)
        {
            gameObject.SetActive(true);
            popupText.SetTemplateText(NumberStringGenerator.GetString(goldEarned));
            // Normalized time 0 restarts the state even if it is already playing.
            GetComponent<Animator>().Play("In", -1, 0.0f);
        }
    }
}
