/*
 * Manages the daily dungeon button and its popup. The button's enabled state is recomputed on
 * every gameplay state change and after a reward is claimed. Clicking it shows the start screen,
 * or the claim screen when today's dungeon has been played through. The popup's confirm button
 * starts the dungeon and its claim button grants the daily reward, while a successful leave from
 * the dungeon opens the claim screen.
 */
using UI.Models;
using UI.Views;
using System;

namespace UI.Controllers
{
	public class DailyDungeonController
	{
		private DataContainer m_DataContainer;
		private DailyDungeonView m_MainView;

		public DailyDungeonController(DataContainer dataContainer, DailyDungeonView view)
		{
			m_MainView = view;
			m_DataContainer = dataContainer;

			m_MainView.startDungeonButton.onClick.AddListener(OnDailyDungeonButtonClicked);

			// The state argument is ignored; Update reads the current state from the model itself.
			m_GameplayModel.onGameplayStateChanged += delegate(EGameplayState state) { Update(); };

			m_MainView.popup.confirmButton.onClick.AddListener(m_DailyDungeonModel.StartDungeon);
			m_MainView.popup.confirmButton.onClick.AddListener(m_MainView.popup.ClosePopup);
			m_MainView.popup.cancelButton.onClick.AddListener(m_MainView.popup.ClosePopup);

			// Claim runs in this order: close the popup, grant the reward, then Update so the
			// button reflects the finished dungeon.
			m_MainView.popup.claimButton.onClick.AddListener(m_MainView.popup.ClosePopup); 
			m_MainView.popup.claimButton.onClick.AddListener(m_DailyDungeonModel.GrantDailyReward);
			m_MainView.popup.claimButton.onClick.AddListener(Update);

			m_DailyDungeonModel.onLeaveDungeon += OnLeaveDungeon;
		}

		private DailyDungeonModel m_DailyDungeonModel
		{ get { return m_DataContainer.dailyDungeonModel; }}

		private ProgressionModel m_ProgressionModel
		{ get { return m_DataContainer.progressionModel; }}

		private GameplayModel m_GameplayModel
		{ get { return m_DataContainer.gameplayModel; }}

		private Data.DailyDungeonCommonData m_DailyDungeonCommonData
		{ get { return m_DataContainer.dailyDungeonCommonData; }}

		private StatTrackingModel m_StatTrackingModel
		{ get { return m_DataContainer.statTrackingModel; }}

		private void OnLeaveDungeon(bool succeed)
		{
			if(succeed)
			{
				// With 7 rewards and consecutiveDays 2, currentCap is 7 - 2 - 1 = 4.
				int currentCap = m_DailyDungeonCommonData.rewards.Count - m_DailyDungeonModel.consecutiveDays - 1;
				m_MainView.popup.ShowClaimScreen();
				// consecutiveDays is clamped to at least 0 for the popup; a failed leave opens
				// nothing.
				m_MainView.popup.SetupPopup(m_DailyDungeonModel.currentyDailyDungeonData, m_DailyDungeonCommonData.rewards, UnityEngine.Mathf.Max(0, m_DailyDungeonModel.consecutiveDays), currentCap);
				m_MainView.popup.OpenPopup();
			}
		}

		public void Update()
		{
			// Enabled only when the highest gig reached meets the dungeon's minimum difficulty,
			// the dungeon is not complete, and the game is not already in the daily boss or daily
			// progression state.
			m_MainView.SetDungeonButtonState(m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestGigReached] >= m_DailyDungeonModel.currentyDailyDungeonData.minStartingDifficultyLevel
													&& m_DailyDungeonModel.isComplete == false
													&& m_GameplayModel.currentState != EGameplayState.DailyBoss
													&& m_GameplayModel.currentState != EGameplayState.DailyProgression);
		}

		private void OnDailyDungeonButtonClicked()
		{
			// Both checks must hold: the dungeon was started on today's UTC date, and
			// dailyBattleProgression has reached the number of enemies in the dungeon data.
			if(m_DailyDungeonModel.lastDailyStartedDate.Date == DateTime.UtcNow.Date && 
				m_DailyDungeonModel.dailyBattleProgression == m_DailyDungeonModel.currentyDailyDungeonData.enemyDataList.Count)
			{
				OnLeaveDungeon(true);
			}
			else
			{
				DateTime tommorow = DateTime.UtcNow.AddDays(1.0f).Date;
				// Time until the next UTC midnight. At 21:30 UTC this is 2:30, and only its Hours
				// part, 2, is passed to the popup.
				TimeSpan timeToTommorow = tommorow.Subtract(DateTime.UtcNow);
				m_MainView.popup.ShowStartScreen();
				m_MainView.popup.SetupPopup(m_DailyDungeonModel.currentyDailyDungeonData, m_DailyDungeonCommonData.rewards, m_DailyDungeonModel.consecutiveDays, timeToTommorow.Hours);
				m_MainView.popup.OpenPopup();
			}
		}
	}
}
