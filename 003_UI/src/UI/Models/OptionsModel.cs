/*
 * Stores two volume settings and a notifications toggle in persistent data and raises menu and
 * notification events. Each getter reads the stored value on every access, with a default when
 * nothing is saved. Setting notifications saves the value and then notifies listeners at once,
 * while HideMenu queues its invocation on the view update events.
 */
using BelroLix.Domain;
using Scripts;

namespace UI.Models
{
    public class OptionsModel
    {
        private PersistentData m_PersistentData;
        private ViewUpdateEvents m_UpdateEvents;

        private string guitarVolumeKey = "guitar_volume_option_key";
        private string bandVolumeKey = "band_volume_option_key";
        private string notificationsKey = "notifications_option_key";

        public OptionsModel(PersistentData persistentData, ViewUpdateEvents updateEvents)
        {
            m_PersistentData = persistentData;
            m_UpdateEvents = updateEvents;
        }

        public float guitarVolume
        {
            // Defaults to 1.0 when nothing has been saved; band volume defaults to 0.75.
            get { return m_PersistentData.GetValue(guitarVolumeKey, 1.0f); }
            set { m_PersistentData.SetValue(guitarVolumeKey, value); }
        }

        public float bandVolume
        {
            get { return m_PersistentData.GetValue(bandVolumeKey, 0.75f); }
            set { m_PersistentData.SetValue(bandVolumeKey, value); }
        }

        public bool notificationsEnabled
        {
            // Notifications count as enabled until a value is saved.
            get { return m_PersistentData.GetValue(notificationsKey, true); }
            set 
            { 
                m_PersistentData.SetValue(notificationsKey, value); 
                // Runs after the save, so listeners that read notificationsEnabled see the new
                // value; it fires even when the value is unchanged.
                NotificationChange();
                
            }  
        }

        #region Events
        public MenuEvent onHideMenu;
        public OnNotificationChanged onNotificationChange;

        public void HideMenu()
        {
            if (onHideMenu != null)
            {
                // The null check happens at queue time, and the queued lambda reads onHideMenu
                // again when it runs.
                m_UpdateEvents.AddEvent(() =>
                {
                    onHideMenu.Invoke();
                });
            }
        }

        public delegate void MenuEvent();
        
        public void NotificationChange()
        {
            if (onNotificationChange != null)
            {
                onNotificationChange.Invoke();
            }
        }

        public delegate void OnNotificationChanged();
        
        #endregion
    }
}
