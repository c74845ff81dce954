/*
 * Builds the stats screen from the stat tracking data list. It adds one row per entry showing the
 * current value, then registers a callback in the tracking model's per-stat table so later changes
 * rewrite that row. Total playtime is shown as a time span of whole seconds, and every other stat
 * goes through NumberStringGenerator.
 */
using System;
using System.Collections.Generic;

using Data;
using UI.Views;
using UI.Models;

namespace UI.Controllers
{
	public class StatScreenController
	{
        private StatsScreenView m_MainView;
        private DataContainer m_DataContainer;

        private StatTrackingModel m_StatTrackingModel {get { return m_DataContainer.statTrackingModel; } }
        private List<StatTrackingData> m_StatTrackingData { get { return m_DataContainer.statTrackingData; } }
		
        public StatScreenController(StatsScreenView view, DataContainer container)
		{
            m_DataContainer = container;
            m_MainView = view;
                        
            for (int i = 0; i < m_StatTrackingData.Count; ++i)
            {
                double value = m_StatTrackingModel[m_StatTrackingData[i].statType];
                // Playtime is floored to whole seconds before formatting, so 3725.7 seconds is
                // shown as "01:02:05".
                m_MainView.AddItem(m_StatTrackingData[i].labelString, m_StatTrackingData[i].statType == StatTrackingData.EStatType.TotalPlaytime ? TimeSpan.FromSeconds(Math.Floor(value)).ToString() : NumberStringGenerator.GetString(value));

                // Copy of i for the lambdas; it is the entry's position in statTrackingData, the
                // same order the rows are added in.
                int index = i;

                if(m_StatTrackingData[i].statType == StatTrackingData.EStatType.TotalPlaytime)
                {
                    // Subscribing with += adds this row's updater alongside any handlers already
                    // registered for the stat type.
                    m_StatTrackingModel.callbackTable[m_StatTrackingData[i].statType] += (double statValue) => m_MainView.ChangeValue(index, TimeSpan.FromSeconds(Math.Floor(statValue)).ToString());
                }
                else
                {
                    m_StatTrackingModel.callbackTable[m_StatTrackingData[i].statType] += (double statValue) => m_MainView.ChangeValue(index, NumberStringGenerator.GetString(statValue));
                }
            }
		}
	}
}
