/*
 * Backs a debug menu in which sliders and buttons write straight into the currency, stage,
 * prestige, daily dungeon and tournament models, then redraw the menu from them. Sliders set exact
 * values, while the step buttons multiply or divide by ten. Stage edits only set a flag, and the
 * next UpdateView uses it to restart battle progress. Currency change events also redraw the menu,
 * so outside changes show while it is open.
 */
namespace UI.Controllers {
	using UnityEngine;
	using UI.Models;
	using UI.Views;
	using System.Collections.Generic;
	using System;

	public class DebugMenuController {

		private DataContainer m_DataContainer;

		private DebugMenuView m_MainView;

		/// <summary>
		/// Set by every stage edit and cleared in UpdateView once the restart has run.
		/// </summary>
		private bool m_StageChanged;


		private HeroModel m_MainHeroModel {
			get {
				return m_DataContainer.heroModel;
			}
		}

		private CurrencyModel m_CurrencyModel {
			get {
				return m_DataContainer.currencyModel;
			}
		}

		private List<SkillModel> m_SkillModelList {
			get {
				return m_DataContainer.skillModelList;
			}
		}

		private List<SidekickModel> m_HeroModelList {
			get {
				return m_DataContainer.sidekickModelList;
			}
		}

		private ProgressionModel m_ProgressionModel {
			get {
				return m_DataContainer.progressionModel;
			}
		}

		private GameplayModel m_GameplayModel {
			get {
				return m_DataContainer.gameplayModel;
			}
		}

		private DailyDungeonModel m_DailyDungeonModel {
			get {
				return m_DataContainer.dailyDungeonModel;
			}
		}

		private TournamentModel m_TournamentModel {
			get {
				return m_DataContainer.tournamentModel;
			}
		}	

		public DebugMenuController(DataContainer dataContainer, DebugMenuView dbView) {
			m_DataContainer = dataContainer;

			m_MainView = dbView;

			m_CurrencyModel.onSoftCurrencyChangedEvent += (t) => UpdateView();
			m_CurrencyModel.onHardCurrencyChangedEvent += (t) => UpdateView();

			m_MainView.softCurrencySlider.onValueChanged.AddListener(OnSCChanged);
			m_MainView.increaseSCButton.onClick.AddListener(IncreaseSC);
			m_MainView.decreaseSCButton.onClick.AddListener(DecreaseSC);

			m_MainView.hardCurrencySlider.onValueChanged.AddListener(OnHCChanged);
			m_MainView.increaseHCButton.onClick.AddListener(IncreaseHC);
			m_MainView.decreaseHCButton.onClick.AddListener(DecreaseHC);

			m_MainView.stageSlider.onValueChanged.AddListener(OnStageChanged);
			m_MainView.increaseStageButton.onClick.AddListener(IncreaseStage);
			m_MainView.decreaseStageButton.onClick.AddListener(DecreaseStage);

			m_MainView.fansSlider.onValueChanged.AddListener(OnFansChanged);
			m_MainView.increaseFansButton.onClick.AddListener(IncreaseFans);
			m_MainView.decreaseFansButton.onClick.AddListener(DecreaseFans);

			m_MainView.dailyDungeonsDoneSlider.onValueChanged.AddListener(OnDungeonChanged);
			m_MainView.resetDailyDungeonButton.onClick.AddListener(ResetDungeon);
			m_MainView.resetTournamentButton.onClick.AddListener(ResetTournament);
			m_MainView.startNewTournamentButton.onClick.AddListener(StartNewTournament);
			m_MainView.backButton.onClick.AddListener(HideView);

			UpdateView();
		}

		public void ShowView() {
			UpdateView();
			m_MainView.gameObject.SetActive(true);
		}

		public void HideView() {
			m_MainView.gameObject.SetActive(false);
		}

		private void StartNewTournament()
		{
			m_TournamentModel.debugTournamentAvailable = true;
		}

		private void UpdateView() {
			DebugMenuView.ViewData data = new DebugMenuView.ViewData();

			data.scAmount = m_CurrencyModel.softCurrency;
			data.hcAmount = m_CurrencyModel.hardCurrency;
			data.stage = m_DataContainer.progressionModel.stageProgression;
			data.fans = m_ProgressionModel.prestigePoints;
			data.dailyDungeonsDone = m_DailyDungeonModel.consecutiveDays;

			// When the stage changed, battle progress is zeroed, the state is set back to
			// Progression, and OnEnemyDeathFinished runs. The flag is then cleared so each edit
			// restarts only once.
			if (m_StageChanged)
			{
				m_DataContainer.progressionModel.battleProgression = 0;
				m_DataContainer.gameplayModel.SetGameplayState(EGameplayState.Progression);
				m_DataContainer.progressionModel.OnEnemyDeathFinished();
				m_StageChanged = false;
			}

			m_MainView.UpdateView(data);
		}

		/// <summary>
		/// Zero or below becomes 1; otherwise the value is multiplied by ten, for example 1 to 10
		/// to 100.
		/// </summary>
		public void IncreaseSC() {
			if (m_CurrencyModel.softCurrency <= 0) {
				m_CurrencyModel.softCurrency = 1;
			}
			else {
				m_CurrencyModel.softCurrency *= 10;
			}

			UpdateView();
		}

		/// <summary>
		/// Values of 10 or more are divided by ten, for example 25 becomes 2.5. Anything below 10
		/// becomes 0.
		/// </summary>
		public void DecreaseSC() {
			if (m_CurrencyModel.softCurrency >= 10) {
				m_CurrencyModel.softCurrency *= 0.1;
			}
			else {
				m_CurrencyModel.softCurrency = 0;
			}

			UpdateView();
		}


		
		public void IncreaseHC() {
			if (m_CurrencyModel.hardCurrency <= 0) {
				m_CurrencyModel.hardCurrency = 1;
			}
			else {
				// Capped at 10000, for example 5000 becomes 10000, not 50000.
				m_CurrencyModel.hardCurrency = Mathf.Min(10000, m_CurrencyModel.hardCurrency * 10);
			}

			UpdateView();
		}
		
		public void DecreaseHC() {
			if (m_CurrencyModel.hardCurrency >= 10) {
				// The cast truncates, for example 15 becomes 1.
				m_CurrencyModel.hardCurrency = (int)(m_CurrencyModel.hardCurrency * 0.1);
			}
			else {
				m_CurrencyModel.hardCurrency = 0;
			}

			UpdateView();
		}

		public void OnSCChanged(float value) {
			m_CurrencyModel.softCurrency = value;
			UpdateView();
		}

		public void OnHCChanged(float value) {
			m_CurrencyModel.hardCurrency = Mathf.RoundToInt(value);
			UpdateView();
		}

		public void OnStageChanged(float value) {
			m_DataContainer.progressionModel.stageProgression = Mathf.RoundToInt(value);
			m_StageChanged = true;
			UpdateView();
		}

		public void IncreaseStage() {
			m_ProgressionModel.stageProgression += 1;
			m_StageChanged = true;
			UpdateView();
		}

		public void DecreaseStage() {
			m_ProgressionModel.stageProgression -= 1;
			m_StageChanged = true;
			UpdateView();
		}

		public void OnFansChanged(float value) {
			m_ProgressionModel.prestigePoints = (int)value;
			UpdateView();
		}

		public void IncreaseFans() {
			// 0 becomes 1; any other value is multiplied by ten.
			m_ProgressionModel.prestigePoints = m_ProgressionModel.prestigePoints != 0 ? m_ProgressionModel.prestigePoints * 10 : 1;
			UpdateView();
		}
		
		public void DecreaseFans() {
			// Integer division, for example 25 becomes 2 and 9 becomes 0.
			m_ProgressionModel.prestigePoints = Mathf.Max(0, m_ProgressionModel.prestigePoints / 10);
			UpdateView();
		}

		public void OnDungeonChanged(float value) {
			m_DailyDungeonModel.consecutiveDays = (int)value;
			UpdateView();
		}

		public void ResetDungeon()
		{
			// Moves both dates back to one day before now in UTC.
			m_DailyDungeonModel.lastDailyCompletedDate = DateTime.UtcNow.AddDays(-1);
			m_DailyDungeonModel.lastDailyStartedDate = DateTime.UtcNow.AddDays(-1);

			UpdateView();
		}

		public void ResetTournament()
		{
			// Shifts the start back one day. It does not redraw the menu.
			m_TournamentModel.tournamentStartTime = m_TournamentModel.tournamentStartTime.Subtract(TimeSpan.FromDays(1));
		}
	}
}
