/*
 * Forwards requests to show a sidekick's info or close the menu to view listeners, queuing each
 * call on the ViewUpdateEvents bus instead of invoking it directly. Nothing is queued when no
 * listener is attached.
 */
namespace UI.Models
{
    using Data;
    using Scripts;
    using UI;
    using UnityEngine;

    public class SideKickInfoModel
    {
        protected ViewUpdateEvents m_UpdateEvents;
        public delegate void ShowSideKickInfoEvent(int sidekickID);
        public ShowSideKickInfoEvent onShowSideKickInfoEvent;

        public delegate void OnCloseMenuEvent();
        public OnCloseMenuEvent onCloseMenu;

        public SideKickInfoModel(ViewUpdateEvents updateEvents)
        {
            m_UpdateEvents = updateEvents;
        }

        public void ShowSideKickInfo(int sidekickID)
        {
            if (onShowSideKickInfoEvent != null)
            {
                // The lambda captures the sidekick ID and passes it on when the queued event runs.
                m_UpdateEvents.AddEvent(() => { 
                    onShowSideKickInfoEvent(sidekickID);
                });
            }
        }

        public void CloseMenu()
        {
            if (onCloseMenu != null)
            {
                m_UpdateEvents.AddEvent(() => {
                    onCloseMenu();
                });
            }
        }
    }
}
