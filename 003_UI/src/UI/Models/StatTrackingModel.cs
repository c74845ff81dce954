/*
 * Keeps gameplay statistics as doubles in persistent storage, one key per stat type, and queues a
 * per-type listener call on the update-event queue whenever a value is written. Every model update
 * adds the frame's delta time to TotalPlaytime. Init replays the stored values to the listeners
 * and, once per instance, hands the playtime at that moment to the telemetry model as its start
 * time.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;
using Gameplay.Models;
using BelroLix.Domain;

namespace UI.Models
{
	public class StatTrackingModel
	{
		public delegate void StatChangedEvent( double statValue );

		private string m_StatTrackerKey = "stat_tracker_key_";
		private DataContainer m_DataContainer;
		private PersistentData m_PersistentData;
		private Scripts.ViewUpdateEvents m_UpdateEvents;
		public Dictionary<StatTrackingData.EStatType, StatChangedEvent> callbackTable;

        private bool m_StartTimeSet = false;

		public StatTrackingModel( DataContainer dataContainer, PersistentData persistentData, Scripts.ViewUpdateEvents updateEvents )
		{
			m_DataContainer = dataContainer;
			m_PersistentData = persistentData;
			m_UpdateEvents = updateEvents;
			callbackTable = new Dictionary<StatTrackingData.EStatType, StatChangedEvent>();
			// Each type in the stat list gets a null slot up front, so the indexer can read
			// callbackTable[type] directly; writing a type missing from the list throws
			// KeyNotFoundException.
			for( int i = 0; i < m_StatTrackingData.Count; i++ )
			{
				callbackTable.Add( m_StatTrackingData[ i ].statType, null );
			}
			m_DataContainer.onModelUpdate += UpdateModel;
		}

		List<StatTrackingData> m_StatTrackingData
		{
			get
			{
				return m_DataContainer.statTrackingData;
			}
		}

		public double this[ StatTrackingData.EStatType type ]
		{
			get
			{
				// The key is the prefix plus the enum name, for example
				// stat_tracker_key_TotalPlaytime; a stat never written reads as 0.0.
				return m_PersistentData.GetValue( m_StatTrackerKey + type.ToString(), 0.0 );
			}
			set
			{
				m_PersistentData.SetValue( m_StatTrackerKey + type.ToString(), value );
				var callback = callbackTable[ type ];
				if( callback != null )
				{
					// The lambda captures the value from this write, so the listener gets that
					// value even if later writes happen before the queue runs.
					m_UpdateEvents.AddEvent( () =>
						{
							callback.Invoke( value );
						} );
				}
			}
		}

		private void UpdateModel()
		{
			this [ StatTrackingData.EStatType.TotalPlaytime ] = this [ StatTrackingData.EStatType.TotalPlaytime ] + Time.deltaTime;
        }

		public void Init()
		{
			for( int i = 0; i < m_StatTrackingData.Count; i++ )
			{
				StatTrackingData.EStatType type = m_StatTrackingData[ i ].statType;
				var callback = callbackTable[ type ];
				if( callback != null )
				{
					m_UpdateEvents.AddEvent( () =>
						{
							callback.Invoke( this[ type ] );
						} );
				}
			}

            // The flag keeps repeated Init calls from moving the telemetry start time forward.
            if (!m_StartTimeSet)
            {
                m_DataContainer.telemetryModel.m_AbsoluteStartTime = this[StatTrackingData.EStatType.TotalPlaytime];
                m_StartTimeSet = true;
            }
		}
	}
}
