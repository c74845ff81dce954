/*
 * Slot for one consumable: sets or clears its icon sprite, shows or hides the icon and a lock
 * overlay, and exposes the Button on the same object.
 */
using UnityEngine;
using GameClient.Localization.UI;
using HfxLocalization.UI;
using UnityEngine.UI;

namespace UI.Views
{
    [RequireComponent(typeof(Button))]
	public class ConsumableView : MonoBehaviour
	{
        public Image consumableIcon;
        public Image lockIcon;
        public Button activationButton
        {
            // Looked up on each access rather than cached; RequireComponent ensures the Button
            // exists.
            get { return GetComponent<Button>(); }
        }

        public void SetGraphic(Sprite icon)
        {
            consumableIcon.sprite = icon;
        }
        public void TurnGraphicOn(bool active)
        {
            consumableIcon.gameObject.SetActive(active);
        }
        public void SetLock(bool locked)
        {
            lockIcon.gameObject.SetActive(locked);
        }

        /// <summary>
        /// Hides the icon and drops its sprite reference together.
        /// </summary>
        public void ClearGraphic()
        {
            consumableIcon.gameObject.SetActive(false);
            consumableIcon.sprite = null;
        }
    }
}
