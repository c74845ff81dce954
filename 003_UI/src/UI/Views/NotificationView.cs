/*
 * Relays application lifecycle events to delegates: pausing calls OnSuspend, resuming calls
 * OnResume and quitting calls OnQuit. Each delegate is called only if a handler is set.
 */
using UnityEngine;

namespace UI.Views
{
    public class NotificationView : MonoBehaviour
    {
        public delegate void NotificationViewCb();
        public NotificationViewCb OnSuspend;
        public NotificationViewCb OnResume;
        public NotificationViewCb OnQuit;

        public string idleGoldNotificationMessage;
        public int[] hoursUntilIdleGoldNotifications;
        public string idleAbilityNotificationMessage;

        /// <summary>
        /// Unity passes true when the app goes to the background and false when it returns to the
        /// foreground.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                if (OnSuspend != null)
                {
                    OnSuspend();
                }
            }
            else
            {
                if (OnResume != null)
                {
                    OnResume();
                }
            }
        }

        void OnApplicationQuit()
        {
            if (OnQuit != null)
            {
                OnQuit();
            }
        }
    }
}
