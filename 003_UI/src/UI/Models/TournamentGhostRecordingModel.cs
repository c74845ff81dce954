/*
 * Records a tournament ghost as a list of whole seconds, measured from the recording start, at
 * which each new highest stage was reached. The recording flag, start time, highest stage and the
 * encoded time list are all kept in persistent storage, so a recording survives a restart and the
 * constructor reloads the list. Stage-change events append times, and each append re-saves the
 * string. Recording ends after one day or on the Return key, and the start and finish callbacks
 * are queued on the update-event queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI.Models;
using Data;
using Gameplay.Models;
using BelroLix.Domain;

namespace UI.Models
{
	public class TournamentGhostRecordingModel 
	{
		const string k_RecordingTimeStartKey = "recording_time_start_key";
		const string k_HighestStageThisRunKey = "highest_stage_this_run_key";
		const string k_RecordingKey = "recording_key";
		const string k_SavedGhostStringKey = "saved_ghost_string_key";

		/// <summary>
		/// Stage times are written to the saved string as each is recorded (SaveGhost), so the
		/// constructor can reload them if the app restarts while a recording is in progress.
		/// </summary>
		List<int> m_Times = new List<int>();

		PersistentData m_PersistentData;
		DataContainer m_DataContainer;
		Scripts.ViewUpdateEvents m_UpdateEvents;
		TournamentModel m_TournamentModel
		{
			get
			{
				return m_DataContainer.tournamentModel;
			}
		}
		ProgressionModel m_ProgressionModel
		{
			get
			{
				return m_DataContainer.progressionModel;
			}
		}

		public delegate void GhostModelCallback();
		public GhostModelCallback onRecordingStarted;
		public GhostModelCallback onRecordingFinished;

		DateTime m_RecordingTimeStart 
		{
			get
			{
				return m_PersistentData.GetValue( k_RecordingTimeStartKey, DateTime.MinValue );
			}
			set
			{
				m_PersistentData.SetValue( k_RecordingTimeStartKey, value );
			}
		}
		int m_HighestStageThisRun 
		{
			get
			{
				return m_PersistentData.GetValue( k_HighestStageThisRunKey, 0 );
			}
			set
			{
				m_PersistentData.SetValue( k_HighestStageThisRunKey, value );
			}
		}
		public bool recording
		{
			get
			{
				return m_PersistentData.GetValue( k_RecordingKey, false );
			}
			set
			{
				m_PersistentData.SetValue( k_RecordingKey, value );
			}
		}
		public string savedGhostString
		{
			get
			{
				return m_PersistentData.GetValue( k_SavedGhostStringKey, "NOSAVEDATA" );
			}
			private set
			{
				m_PersistentData.SetValue( k_SavedGhostStringKey, value );
			}
		}

		public TournamentGhostRecordingModel( DataContainer dataContainer, Scripts.ViewUpdateEvents updateEvents, PersistentData persistentData )
		{
			m_DataContainer = dataContainer;
			m_UpdateEvents = updateEvents;
			m_PersistentData = persistentData;

			m_ProgressionModel.onStageChanged += OnNewStageReached;

			m_DataContainer.onModelUpdate += UpdateModel;

			// Resumes an interrupted recording from the saved string; without this m_Times would
			// start empty and the next save would overwrite the stored times.
			if( recording )
				LoadGhost();
		}

		void Init()
		{
		}

		void UpdateModel()
		{
			//end of time limit
			if( recording && ( ( DateTime.UtcNow - m_RecordingTimeStart ).TotalDays >= 1.0f || Input.GetKeyDown( KeyCode.Return ) ) )
			{
				SaveGhost();
				recording = false;
				if( onRecordingFinished != null )
				{
					m_UpdateEvents.AddEvent( () =>
						{
							onRecordingFinished();
						} );
				}
			}
		}

		public void StartRecording()
		{
			if( !recording )
			{
				m_Times.Clear();
				m_HighestStageThisRun = 0;
				m_RecordingTimeStart = DateTime.UtcNow;
				// recording must be true before SaveGhost, so this save runs and replaces any
				// earlier ghost string with the empty TestGhostData:0.
				recording = true;
				SaveGhost();
				if( onRecordingStarted != null )
				{
					m_UpdateEvents.AddEvent( () =>
						{
							onRecordingStarted();
						} );
				}
			}
		}

		public void SaveGhost()
		{
			if( recording )
			{

				// The format is a header, the count, then each time, all colon-separated: times 30
				// and 95 give TestGhostData:2:30:95.
				string ghostString = string.Format( "TestGhostData:{0}", m_Times.Count );
				for( int i = 0; i < m_Times.Count; i++ )
				{
					ghostString += string.Format( ":{0}", m_Times[i] );
				}

				savedGhostString = ghostString;
			}
		}

		void LoadGhost()
		{
			m_Times.Clear();

			string[] chunks = savedGhostString.Split( ':' );
			if( chunks[ 0 ] == "NOSAVEDATA" )
			{
				return;
			}

			// chunks[0] is the header, chunks[1] is the count, and the times start at index 2.
			int count = int.Parse( chunks[ 1 ] );
			int index = 2;
			for( int i = 0; i < count; i++ )
			{
				m_Times.Add( int.Parse( chunks[ index ] ) );
				index++;
			}
		}

		void OnNewStageReached( int stageReached )
		{
			// Only a stage above the best so far adds an entry, so replaying an earlier stage
			// records nothing. Each entry is the whole seconds elapsed since the recording start.
			if( recording && stageReached > m_HighestStageThisRun )
			{
				m_HighestStageThisRun = stageReached;
				m_Times.Add( (int)DateTime.UtcNow.Subtract( m_RecordingTimeStart ).TotalSeconds );
				SaveGhost();
			}
		}
	}
}
