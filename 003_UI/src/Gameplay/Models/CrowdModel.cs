/*
 * Pushes crowd setup, size and color changes to a subscribed view, always by queueing them on the
 * ViewUpdateEvents bus. The crowd size comes from the data container's crowd data, given the
 * progression model's prestige points. Each method skips queueing when its delegate is unset.
 */
using Data;
using UI.Models;
using UnityEngine;

namespace Gameplay.Models
{
    public class CrowdModel
    {
        private DataContainer m_DataContainer;
        public delegate void SetCrowdSizeCB(int crowdSize);
        public SetCrowdSizeCB onSetCrowdSize;
        public delegate void OnInit();
        public OnInit onInit;
        public delegate void OnCrowdColorChangeEvent(Color color);
        public OnCrowdColorChangeEvent onCrowdColorChange;
        private global::Scripts.ViewUpdateEvents m_UpdateEvents;

        public CrowdModel(DataContainer dc, global::Scripts.ViewUpdateEvents vue)
        {
            m_UpdateEvents = vue;
            m_DataContainer = dc;
        }

        public void Init()
        {
            if (onInit != null)
            {
                m_UpdateEvents.AddEvent(() => onInit());
            }

            SetCrowdSize();
        }

        public void SetCrowdSize()
        {
            if (onSetCrowdSize != null)
            {
                // The size is computed inside the lambda, so it uses the prestige points current
                // when the queued event runs, not those at the time SetCrowdSize was called.
                m_UpdateEvents.AddEvent(() => onSetCrowdSize(m_DataContainer.crowdData.GetCrowdSize(m_DataContainer.progressionModel.prestigePoints)));
            }
        }

        public void SetCrowdColor(Color color)
        {
            if (onCrowdColorChange != null)
            {
                m_UpdateEvents.AddEvent(() => onCrowdColorChange(color));
            }
        }
    }
}
