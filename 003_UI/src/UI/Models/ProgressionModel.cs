/*
 * Tracks the player's place in the campaign: a battle count within a stage, the stage and the era,
 * all stored in PersistentData, along with the prestige-point balance. OnEnemyDeathFinished is the
 * main path: it reads GameplayModel's state and picks the next one, counting kills up to a boss,
 * moving the stage and era on after bosses, and running the daily dungeon's own sequence. Public
 * modifier fields such as prestigeBonus and enemiesPerStageReduction are cleared by Init and then
 * raised by perk models, so Init must run before perks apply their bonuses. View notifications go
 * through the ViewUpdateEvents queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI.Controllers;
using Gameplay.Models;
using BelroLix.Domain;

namespace UI.Models
{
	public class ProgressionModel
	{
		private PersistentData m_PersistentData;
		private Scripts.ViewUpdateEvents m_UpdateEvents;
		private DataContainer m_DataContainer;

		/// <summary>
		/// Persistent-data keys for the values stored below; changing a key means values saved
		/// under the old key are no longer read.
		/// </summary>
		private string m_KeyBattleProgression = "battle_progression";
		private string m_KeyStageProgression = "stage_progression";
		private string m_KeyEraProgression = "era_progression";
		private string m_KeyPrestigePoints = "prestige_points";

		public ProgressionModel(PersistentData persistentData, DataContainer dCont, Scripts.ViewUpdateEvents updateEvents)
		{
			m_PersistentData = persistentData;
			m_DataContainer = dCont;
			m_UpdateEvents = updateEvents;
		}

		//data lists
		private List<Data.EraData> m_EraDataList                                	        { get { return m_DataContainer.eraDataList; } }

		// model controllers
		private FormulaData m_FormulaData                                  { get { return m_DataContainer.formulaData; } }
		private EnemyModel m_EnemyModel                 { get { return m_DataContainer.enemyModel; } }
		private HeroModel m_HeroModel                   { get { return m_DataContainer.heroModel; } }
		private CrowdModel m_CrowdModel                 { get { return m_DataContainer.crowdModel; } }
		private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
		private GameplayModel m_GameplayModel                { get { return m_DataContainer.gameplayModel; } }
		private DailyDungeonModel m_DailyDungeonModel                     { get { return m_DataContainer.dailyDungeonModel; } }
		private EraTransitionModel m_EraTransitionModel                     { get { return m_DataContainer.eraTransitionModel; } }

		public Data.EraData currentEra
		{
			// Indexes the era list directly with the stored era number.
			get { return m_DataContainer.eraDataList[eraProgression]; }
		}

		public Data.EraData nextEra
		{
			// Wraps round: past the last era, the next era is the first one.
			get { return eraProgression + 1 >= m_DataContainer.eraDataList.Count ? m_EraDataList[0] : m_EraDataList[eraProgression+1]; }
		}

		public Data.EraData previousEra
		{
			// Wraps round the other way: at era 0, the previous era is the last in the list.
			get { return eraProgression - 1 < 0 ? m_EraDataList[m_EraDataList.Count-1] : m_EraDataList[eraProgression-1]; }
		}
			
		public int battleProgression
		{
			get { return m_PersistentData.GetValue(m_KeyBattleProgression, 0); }
			set { m_PersistentData.SetValue(m_KeyBattleProgression, value); }
		}
			
		public int stageProgression
		{
			// Defaults to 1 rather than 0, because stages are counted from 1.
			get { return m_PersistentData.GetValue(m_KeyStageProgression, 1); }
			set { m_PersistentData.SetValue(m_KeyStageProgression, value); }
		}

		public int eraProgression
		{
			get { return m_PersistentData.GetValue(m_KeyEraProgression, 0); }
			set { m_PersistentData.SetValue(m_KeyEraProgression, value); }
		}

		public int prestigePoints
		{
			get { return m_PersistentData.GetValue(m_KeyPrestigePoints, 0); }
			set 
			{ 
				// The callback is queued with the new value before it is stored.
				if (onPrestigePointsChanged != null)
				{
					m_UpdateEvents.AddEvent(() =>
					{
						onPrestigePointsChanged(value);
					});
				}
				// The getter still returns the old stored value here, so the comparison and
				// difference must come before SetValue. Example: going from 50 to 30 adds 20 to
				// FansSacrificed.
				if (value < prestigePoints)
				{
					m_StatTrackingModel[Data.StatTrackingData.EStatType.FansSacrificed] += (prestigePoints - value);
				}
				m_PersistentData.SetValue(m_KeyPrestigePoints, value); 
				// The crowd size is recomputed after the store, so it sees the new balance.
				m_CrowdModel.SetCrowdSize();
				// MaxFans keeps a running high-water mark of the balance.
				m_StatTrackingModel[Data.StatTrackingData.EStatType.MaxFans] = System.Math.Max(prestigePoints, m_StatTrackingModel[Data.StatTrackingData.EStatType.MaxFans]);
			}
		}

		public double prestigeBonus = 1;

		public double perkCostReduction = 1;
		public double prestigeValueBonus = 0;

		public int enemiesPerStage
		{
			// Example: 10 base enemies per stage with a reduction of 2 gives 8 kills per stage.
			get{ return m_FormulaData.m_BaseEnemiesPerStage - enemiesPerStageReduction; }
		}

		public int enemiesPerStageReduction = 0;
		public int startingStageIncrease = 0;

		/// <summary>
		/// Resets the perk-driven modifiers to neutral values, 1 for the multiplier and 0 for the
		/// additive fields, so perks can add onto them afresh.
		/// </summary>
		public void Init()
		{
			prestigeBonus = 1;
			prestigeValueBonus = 0;
			enemiesPerStageReduction = 0;
			startingStageIncrease = 0;
			m_DataContainer.crowdModel.SetCrowdColor(currentEra.crowdTintColor);
		}

		public void Rewind()
		{
			// The restart stage is moved ahead by any starting-stage bonus from perks; a bonus of
			// 2 restarts at stage 3.
			stageProgression = 1 + startingStageIncrease;
			eraProgression = 0;
			battleProgression = 0;

			if (onEraChangedEvent != null)
            {
                m_UpdateEvents.AddEvent(() =>
                {
                    onEraChangedEvent(currentEra);
                });
            }

			m_CrowdModel.SetCrowdColor(currentEra.crowdTintColor);

			if (onStageChanged != null)
			{
				m_UpdateEvents.AddEvent(() =>
				{
					onStageChanged(stageProgression);
				});
			}
		}
			
		public double GetValueDroppedForProgressionState(int level)
		{
			return m_FormulaData.CalculateEnemyGoldDropped(level);
		}


		public delegate void StageChangedEvent(int stage);
		public StageChangedEvent onStageChanged;

		public delegate void EnemyDeathCB(double softCurrencyReward, int numSoftCurrencyObjs);
		public EnemyDeathCB onEnemyDeathCB;

		public delegate void EraChangedCB(Data.EraData currentEra);
		public EraChangedCB onEraChangedEvent;
		public EraChangedCB onStartGameEvent;

	    public delegate void OnPrestigePointsChangedEvent(int prestigePoints);
        public OnPrestigePointsChangedEvent onPrestigePointsChanged;

		public void OnEnemyDeathFinished()
		{
			switch(m_GameplayModel.currentState)
			{
			case EGameplayState.Progression:
				// The counter is increased before the comparison, so with 8 enemies per stage the
				// 8th kill triggers the boss.
				if(++battleProgression >= enemiesPerStage)
				{
					// Every fifth stage ends with a main boss, for example stages 5 and 10, and
					// all other stages end with a mini-boss.
					if(stageProgression % 5 == 0)
					{
						m_GameplayModel.SetGameplayState(EGameplayState.MainBoss);
					}
					else
					{
						m_GameplayModel.SetGameplayState(EGameplayState.MiniBoss);
					}
				}
				else
				{
					m_GameplayModel.SetGameplayState(EGameplayState.Progression);
				}
				break;

			case EGameplayState.MainBoss:	// passes to mini-boss
			case EGameplayState.MiniBoss:
				// Both boss states share this branch. Only a main boss on a multiple-of-five stage
				// moves the era on; every boss win moves the stage on and clears the battle count.
				if(m_GameplayModel.currentState == EGameplayState.MainBoss && stageProgression % 5 == 0 )
				{
					SetEra(eraProgression + 1);
				}
				
				stageProgression++;
				battleProgression = 0;

				if (onStageChanged != null)
				{
					m_UpdateEvents.AddEvent(() =>
					{
						onStageChanged(stageProgression);
					});
				}
				
				m_GameplayModel.SetGameplayState(EGameplayState.Progression);
				
				break;
			case EGameplayState.Grind:

				// Grind mode re-enters the same state and never changes stage or battle counters.
				m_GameplayModel.SetGameplayState(EGameplayState.Grind);

				break;
			case EGameplayState.DailyProgression:
				
				m_DailyDungeonModel.dailyBattleProgression++;
				
				// With 5 enemies in the dungeon list, the boss is chosen once the counter reaches
				// 4.
				if(m_DailyDungeonModel.dailyBattleProgression == ((m_DailyDungeonModel.currentyDailyDungeonData.enemyDataList.Count)-1))
				{
					m_GameplayModel.SetGameplayState(EGameplayState.DailyBoss);
				}
				else
				{
					m_GameplayModel.SetGameplayState(EGameplayState.DailyProgression);
				}
				
				break;
				
			case EGameplayState.DailyBoss:

				m_DailyDungeonModel.dailyBattleProgression++;
				// Beating the daily boss counts the kill and then leaves the dungeon, passing
				// true.
				m_DailyDungeonModel.LeaveDungeon(true);

				break;
				
			default:
				
				Debug.LogError("Invalid Gameplay State");
				
				break;
				
			}
		}

		public void SetEra(int era)
		{
			eraProgression = era;
			// Wraps only when the value equals the list count exactly, which is the case for the
			// +1 step from OnEnemyDeathFinished.
			if(eraProgression == m_DataContainer.eraDataList.Count)
			{
				eraProgression = 0;
			}
			
			if (onEraChangedEvent != null)
            {
                m_UpdateEvents.AddEvent(() =>
                {
                    onEraChangedEvent(currentEra);
                });
            }
			
			m_CrowdModel.SetCrowdColor(currentEra.crowdTintColor);

			m_EraTransitionModel.TriggerEraTransition (currentEra.eraFullName);
			// Each era change increments the EnemiesFled stat.
			m_StatTrackingModel[Data.StatTrackingData.EStatType.EnemiesFled]++;
		}

		public delegate void OnBossTimerExpired();
		public OnBossTimerExpired onBossTimerExpired;
		/// <summary>
		/// Only queues the notification, and only if a listener is attached; no progression state
		/// changes here.
		/// </summary>
		public void BossTimerExpired()
		{
			if (onBossTimerExpired != null)
			{
				m_UpdateEvents.AddEvent(() =>
				{
					onBossTimerExpired();
				});
			}
		}
	}
}
