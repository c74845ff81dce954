/*
 * Shows a countdown in the active-ability view for each running consumable and skill. The
 * constructor subscribes to start, tick and end events on the models in the data container. Each
 * start asks the view for a new timer and stores its id under the model's list index. Each tick
 * reformats the remaining time into that timer, and each end removes it. Consumables and skills
 * keep separate maps, so the same index can be active in both at once.
 */
using UnityEngine;
using UI.Models;
using UI.Views;
using System.Collections.Generic;

namespace  UI.Controllers
{
	public class ActiveBuffController
	{
		private DataContainer m_DataContainer;
		private ActiveAbilityMasterView m_MainView;

		/// <summary>
		/// Maps a consumable's index in the container list to the timer id the view returned; an
		/// entry exists only between its start and stop events.
		/// </summary>
		private Dictionary<int, int> m_ActiveConsumableTimers = new Dictionary<int, int>();
		private Dictionary<int, int> m_ActiveSkillTimers = new Dictionary<int, int>();

		public ActiveBuffController(DataContainer dataContainer, ActiveAbilityMasterView view)
		{
			m_DataContainer = dataContainer;
			m_MainView = view;

			// Only models already in the lists at this point are subscribed.
			foreach(ConsumableModel model in m_ConsumableModelList)
			{
				model.onConsumableUsed += StartConsumableTimer;
				model.updateDurationTimer += UpdateConsumableTimer;
				model.onConsumableExpired += StopConsumableTimer;
			}
			foreach(SkillModel model in m_SkillModelList)
			{
				model.updateDurationTimer += UpdateSkillTimer;
				model.onSkillStart += StartSkillTimer;
				model.onSkillComplete += StopSkillTimer;
			}
		}

		private List<ConsumableModel> m_ConsumableModelList 
		{
			get{ return m_DataContainer.consumableModelList; }
		}

		private List<SkillModel> m_SkillModelList
		{
			get{ return m_DataContainer.skillModelList; }
		}

		private void StartConsumableTimer(int index, bool startTimer)
		{
			if(startTimer)
			{
				// A second start for an index that already has a timer is ignored, so one index
				// never gets two view timers.
				if(m_ActiveConsumableTimers.ContainsKey(index))
					return;

				int timerID = m_MainView.AddNewTimer(m_ConsumableModelList[index].m_ConsumableData.m_ConsumableIcon);
				m_ActiveConsumableTimers.Add(index, timerID);
			}
		}
		private void StartSkillTimer(int index, bool startTimer)
		{
			if(startTimer)
			{
				if(m_ActiveSkillTimers.ContainsKey(index))
					return;
				
				int timerID = m_MainView.AddNewTimer(m_SkillModelList[index].skillData.skillGraphic);
				m_ActiveSkillTimers.Add(index, timerID);
			}
		}

		private void UpdateSkillTimer(int index, float timer)
		{
			// For timer = 75.3: minutes = FloorToInt(1.255) = 1 and seconds = CeilToInt(15.3) =
			// 16, shown as "01:16" because D2 pads to two digits.
			int minutes = Mathf.FloorToInt(timer / 60f);
			int seconds = Mathf.CeilToInt(timer - (60 * minutes));

			// The dictionary indexer throws KeyNotFoundException if no start event created a timer
			// for this index.
			m_MainView.UpdateTimer(m_ActiveSkillTimers[index], minutes.ToString("D2") + ":" + seconds.ToString("D2"));
		}
		private void UpdateConsumableTimer(int index, float timer)
		{
			int minutes = Mathf.FloorToInt(timer / 60f);
			int seconds = Mathf.CeilToInt(timer - (60 * minutes));

			m_MainView.UpdateTimer(m_ActiveConsumableTimers[index], minutes.ToString("D2") + ":" + seconds.ToString("D2"));
		}

		private void StopConsumableTimer(int index)
		{
			// The view timer is removed before the map entry because its id is read from that
			// entry.
			m_MainView.RemoveTimer(m_ActiveConsumableTimers[index]);
			m_ActiveConsumableTimers.Remove(index);
		}
			
		private void StopSkillTimer(int index)
		{
			m_MainView.RemoveTimer(m_ActiveSkillTimers[index]);
			m_ActiveSkillTimers.Remove(index);
		}
	}
}
