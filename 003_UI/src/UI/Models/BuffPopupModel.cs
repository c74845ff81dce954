/*
 * Forwards popup show and hide requests to subscribers through the view update event queue instead
 * of calling them directly. The subscriber check happens at request time, so requests made while
 * nothing is subscribed are dropped.
 */
using UnityEngine;

using Scripts;


namespace UI.Models
{
    public class BuffPopupModel
    {
        public delegate void OnShowPopup(string message, string abilityName);
        public delegate void OnHidePopup();

        public OnShowPopup onShowPopup;
        public OnHidePopup onHidePopup;

        ViewUpdateEvents m_UpdateEvents;

        public BuffPopupModel(ViewUpdateEvents updateEvents)
        {
            m_UpdateEvents = updateEvents;
        }

        public void ShowPopup(string message, string abilityName)
        {
            if (onShowPopup != null)
                m_UpdateEvents.AddEvent(() => onShowPopup(message, abilityName));
        }

        public void HidePopup()
        {
            if (onHidePopup != null)
                m_UpdateEvents.AddEvent(() => onHidePopup());
        }
    }
}
