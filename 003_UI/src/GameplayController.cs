/*
 * Connects the battle screen view to the shared models in the data container. The constructor
 * subscribes view updates to model events and routes view input (taps, buttons, boss timer expiry)
 * back to the models. On each gameplay state change, OnGameplayStateChanged picks the next enemy:
 * a random pool enemy, a stage boss, or the daily dungeon's current enemy. It then starts or stops
 * the boss timer and pushes enemy, stage and progress data to the view. Models are read fresh from
 * the container on every access, so the controller's own state is the view, the last enemy view
 * data and the last random enemy index. A null view skips all wiring, and the other methods then
 * have no view to draw on.
 */
using System.Collections.Generic;
using UnityEngine;
using UI.Models;
using UI.Views;

/// Controller that handles all battle system logic and the gameplay view within the battle system
public sealed class GameplayController {
    /// <summary>
    /// Set only in the constructor, and only when a non-null view is passed.
    /// </summary>
    private UI.Views.GameplayView m_MainView {get; set;}
	/// <summary>
	/// Stages run in cycles of this length. Stage numbers are turned into a pool or boss slot by
	/// (stage - 1) % 5, and stage numbers divisible by it count as the main boss.
	/// </summary>
	private const int m_EraChangeOnStageChange = 5;

	private UI.Views.GameplayView.EnemyViewData m_EnemyViewData;

	private DataContainer m_DataContainer;

    /// <summary>
    /// Starts at -1, so the first pick in a session is never restricted.
    /// </summary>
    int m_LastRandomEnemy = -1; //We use this in the environment enemy random selection algorithm to make sure we dont encounter the same enemy twice in a row

	private UI.Models.EnemyModel m_EnemyModel {
		get {
			return m_DataContainer.enemyModel;
		}
	}

	private UI.Models.ProgressionModel m_ProgressionModel {
		get {
			return m_DataContainer.progressionModel;
		}
	}

	private UI.Models.CurrencyModel m_CurrencyModel {
		get {
			return m_DataContainer.currencyModel;
		}
	}

	/// <summary>
	/// Looked up by eraProgression on every access, so it follows era changes without any
	/// re-subscription. An era index outside eraDataList throws.
	/// </summary>
	private Data.EraData m_CurrentEra {
		get {
			return m_DataContainer.eraDataList[m_ProgressionModel.eraProgression];
		}
	}

	private FormulaData m_FormulaData {
		get {
			return m_DataContainer.formulaData;
		}
	}

	private Gameplay.Models.CollectableManagerModel m_CollectableMgrModel {
		get {
			return m_DataContainer.collectableManagerModel;
		}
	}

	private System.Collections.Generic.List<UI.Models.SkillModel> m_SkillModelList
	{
		get
		{
			return m_DataContainer.skillModelList;
		}
	}
    
	private System.Collections.Generic.List<UI.Models.ConsumableModel> m_ConsumableModelList
	{
		get
		{
			return m_DataContainer.consumableModelList;
		}
	}

	private UI.Models.IdleAbilityModel m_IdleAbilityModel { 
		get { 
			return m_DataContainer.idleAbilityModel;
		}
	}        

	private UI.Models.AdModel m_AdModel { 
		get { 
			return m_DataContainer.adModel;
		}
	}

	private System.Collections.Generic.List<UI.Models.SidekickModel> m_SidekickModelList {
		get {
			return m_DataContainer.sidekickModelList;
		}
	}
    
    private UI.Models.StatTrackingModel m_StatTrackingModel
	{
		get
		{
			return m_DataContainer.statTrackingModel;
		}
	}

	private UI.Models.GameplayModel m_GameplayModel {
		get {
			return m_DataContainer.gameplayModel;
		}
	}

	private UI.Models.DailyDungeonModel m_DailyDungeonModel
	{
		get
		{
			return m_DataContainer.dailyDungeonModel;
		}
	}

	/// <summary>
	/// Runs on every idle ability update. The widget is shown only once the Encores stat is above
	/// zero, and the countdown is redrawn together with whether an ad is loaded.
	/// </summary>
	void OnIdleAbilityTimerChanged(System.TimeSpan timeRemaining) {
		m_MainView.idleAbilityView.gameObject.SetActive(m_StatTrackingModel[Data.StatTrackingData.EStatType.Encores] > 0);
		m_MainView.idleAbilityView.UpdateView(timeRemaining, m_IdleAbilityModel.idleAbilityData.duration, m_AdModel.adLoaded);
	}

	/// <summary>
	/// Fired when an ad becomes ready; it redraws the widget with the current remaining bonus time
	/// so the button reflects the ad's availability.
	/// </summary>
	void IdleAbilityReady() {
		m_MainView.idleAbilityView.UpdateView(m_IdleAbilityModel.bonusTimeRemaining, m_IdleAbilityModel.idleAbilityData.duration, m_AdModel.adLoaded);
	}

	void OnStartIdleAbilityClicked() {
		// Needs both network reachability and a loaded ad. The ad flow gets the idle ability's
		// dialog texts and icons, plus StartBoost as the reward callback. If either check fails,
		// the unavailable popup opens instead.
		if (Application.internetReachability != NetworkReachability.NotReachable && m_AdModel.adLoaded) {
			m_DataContainer.telemetryModel.adOffer = "Double idle gold";
			m_IdleAbilityModel.SendButtonClickedEvent();
			m_AdModel.OnStateGenerateAd(m_IdleAbilityModel.idleAbilityData.queryDialogText, m_IdleAbilityModel.idleAbilityData.queryDialogRewardText, m_IdleAbilityModel.idleAbilityData.queryDialogRewardIcon, m_IdleAbilityModel.idleAbilityData.claimDialogText, m_IdleAbilityModel.idleAbilityData.claimDialogRewardText, m_IdleAbilityModel.idleAbilityData.claimDialogRewardIcon, m_IdleAbilityModel.StartBoost, false, false, string.Empty);
		} else {
			m_MainView.idleAbilityView.unavaliblePopupDialog.OpenPopup();
		}
	}

	// Returns a Random EnemyData from EnemyDataList, does not get the same one twice in a row
	Data.EnemyData GetRandomNonBossEnemyData(int stage) {
		// The golden fleece check runs first and skips the pools entirely, leaving
		// m_LastRandomEnemy unchanged.
		if (m_EnemyModel.ChooseGoldenFleeceEnemyTime()) {
			return m_CurrentEra.GoldenFleeceEnemy;
		}

		List<Data.EnemyData> enemyDataList = null;

	    // The 1-based stage selects one of five pools. For example, stage 7 becomes 6 % 5 = 1,
	    // giving enemyDataList2, and stage 5 becomes 4, giving enemyDataList5. Stage 0 gives -1 in
	    // C#, which falls to the default case.
	    stage--;
        stage %= m_EraChangeOnStageChange;
        
	    switch (stage) {
	        case 0:
	            enemyDataList = m_CurrentEra.enemyDataList1;
	            break;
            case 1:
                enemyDataList = m_CurrentEra.enemyDataList2;
                break;
            case 2:
                enemyDataList = m_CurrentEra.enemyDataList3;
                break;
            case 3:
                enemyDataList = m_CurrentEra.enemyDataList4;
                break;
            case 4:
                enemyDataList = m_CurrentEra.enemyDataList5;
                break;
            default:
                enemyDataList = m_CurrentEra.enemyDataList1;
	            break;
	    }

        int index = m_LastRandomEnemy;

		// Rerolls while the pick matches the previous index. With a single-entry pool the repeat
		// is accepted, so the loop still ends.
		do {			
			index = Random.Range(0, enemyDataList.Count);
		} while (index == m_LastRandomEnemy && enemyDataList.Count > 1);

		// The index is shared by all five pools, so after a stage change it only blocks the same
		// position in the new pool.
		m_LastRandomEnemy = index;

		return enemyDataList[index];
	}

    void UpdateStageGraphics() {
        // Stage graphics are hidden in both daily dungeon states. The stage number and frame color
        // come from the progression model.
        m_MainView.SetStageGraphics(!(m_GameplayModel.currentState == EGameplayState.DailyProgression || m_GameplayModel.currentState == EGameplayState.DailyBoss));
	    m_MainView.SetCurrentStageNumber(m_ProgressionModel.stageProgression);
        m_MainView.SetCurrentStageFrameColor(m_ProgressionModel.currentEra.icons.ticketColor);
    }

	Data.EnemyData GetRandomBossData(int stage) {
	    // For example, stage 10 becomes 9 % 5 = 4, giving bossData[4], and stage 3 gives
	    // bossData[2].
	    stage--;
        stage %= m_EraChangeOnStageChange;

		return m_CurrentEra.bossData[stage];
	}

	public GameplayController(DataContainer dataContainer, UI.Views.GameplayView gpView) {
		m_DataContainer = dataContainer;

	    if (null != gpView) {
			m_MainView = gpView;
		    // BossTimerExpired becomes the view's callback for when the boss timer runs out.
		    gpView.Init (BossTimerExpired, 0.4f);

			m_EnemyModel.takeDamageEvent += OnEnemyTakeDamage;
			m_EnemyModel.onEnemyDeathEvent += OnEnemyDeath;
			m_EnemyModel.onExtendBossTimer += IncreaseBossTimer;

			// Two handlers on the same event: one refreshes the soft currency label, the other
			// plays the coin-collect effect.
			m_CurrencyModel.onSoftCurrencyChangedEvent += m_MainView.UpdateSoftCurrency;
            m_CurrencyModel.onSoftCurrencyChangedEvent += (gold) => {
                m_MainView.SetCoinCollect();
            };

			m_ProgressionModel.onEraChangedEvent += UpdateEra;
			m_GameplayModel.onGameplayStateChanged += OnGameplayStateChanged;
			m_DailyDungeonModel.onDailyDungeonEntered += SetupDailyDungeon;

			m_MainView.UpdateSoftCurrency(m_CurrencyModel.softCurrency);

	        // Dungeon progress is shown 1-based, while main progress is passed unchanged. For
	        // example, dailyBattleProgression 0 with four dungeon enemies is shown as 1 of 4.
	        int battleProgression = m_GameplayModel.inDungeon ? m_DailyDungeonModel.dailyBattleProgression + 1: m_ProgressionModel.battleProgression;
            int enemiesPerStage = m_GameplayModel.inDungeon ? m_DailyDungeonModel.currentyDailyDungeonData.enemyDataList.Count : m_ProgressionModel.enemiesPerStage;
            m_MainView.UpdateBattleProgression(battleProgression, enemiesPerStage);

			m_MainView.idleAbilityView.startTimerButton.onClick.AddListener(OnStartIdleAbilityClicked);
			// The view's leave-boss trigger ends in OnLeaveBoss, which also clears stopDamage.
			m_MainView.triggerLeaveBoss += OnLeaveBoss;
            m_MainView.fightBossButton.onClick.AddListener(m_GameplayModel.OnFightBoss);
            m_MainView.leaveBossButton.onClick.AddListener(LeaveBossClicked);
			m_MainView.deathAnimFinishedCB += m_ProgressionModel.OnEnemyDeathFinished;
			m_MainView.onTap += m_EnemyModel.OnTap;

			m_EnemyModel.onTenTimesGold += m_MainView.FireTenTimesGoldParticle;

			// Each sidekick shows or hides its hero slot in the view by index when it is bought or
			// returned.
			for(int i = 0; i < m_SidekickModelList.Count; ++i) {
				UI.Models.SidekickModel model = m_SidekickModelList[i];
				model.onSidekickPurchasedCB += OnPurchasedSideKick;
				model.onSidekickReturnedCB += OnSidekickReturned;
			}

			m_DataContainer.adModel.adReady += IdleAbilityReady;
			m_IdleAbilityModel.onIdleAbilityUpdate += OnIdleAbilityTimerChanged;

	        // Sets up the current era's enemies, final boss and background once, before any era
	        // change event arrives.
	        UpdateEra(m_CurrentEra);
			m_EnemyViewData = new GameplayView.EnemyViewData();

			m_DataContainer.adModel.claimConfirmed += m_DataContainer.riftModel.OnConfirmAdWatched;
			m_DataContainer.adModel.adDeclined += m_DataContainer.riftModel.OnAdDeclined;

			m_DataContainer.rewindMenuModel.onRewind += m_MainView.CancelNextDeathSignal;			

			// Each consumable receives taps alongside the enemy model.
			foreach (var consumable in m_ConsumableModelList)
			{
				m_MainView.onTap += consumable.SpawnGoldOnTap;
			}
		}
	}

    /// <summary>
    /// In DailyBoss or MainBoss, damage is stopped and the view plays its leave sequence. Every
    /// other state leaves at once through OnLeaveBoss. The flee outcome is recorded in every case.
    /// </summary>
    void LeaveBossClicked() {
        if (m_GameplayModel.currentState == EGameplayState.DailyProgression) {
            m_DataContainer.telemetryModel.DailyFled();
        }
        if (m_GameplayModel.currentState == EGameplayState.DailyBoss || m_GameplayModel.currentState == EGameplayState.MainBoss) {
            m_DataContainer.telemetryModel.DailyFled();
            m_EnemyModel.stopDamage = true;			
            m_MainView.StartLeaveBossSequence();
        }
        else {
            OnLeaveBoss();
        }
        m_DataContainer.telemetryModel.outcome = "fled from boss";
    }

    /// <summary>
    /// The progression model hears of the timeout first. After that, only MainBoss and DailyBoss
    /// play the leave sequence; MiniBoss and the other states leave directly.
    /// </summary>
    void BossTimerExpired() {
        m_ProgressionModel.BossTimerExpired();

	    if (m_GameplayModel.currentState == EGameplayState.MainBoss || m_GameplayModel.currentState == EGameplayState.DailyBoss) {
            m_DataContainer.telemetryModel.DailyFailed();
	        m_EnemyModel.stopDamage = true;
			m_MainView.StartLeaveBossSequence();
	    }
	    else {
            OnLeaveBoss();
	    }
        
        m_DataContainer.telemetryModel.outcome = "time limit expired";
	}

	/// <summary>
	/// Clears the stopDamage flag set by the leave paths before the gameplay model leaves the boss.
	/// </summary>
	public void OnLeaveBoss() {
	    m_EnemyModel.stopDamage = false;
	    m_GameplayModel.OnLeaveBoss();
	}

	public void ShowView() {
	    if (!m_MainView.gameObject.activeSelf) {
	        m_MainView.gameObject.SetActive(true);
	    }
	}

    public void HideView() {
	    if (m_MainView.gameObject.activeSelf) {
	        m_MainView.gameObject.SetActive(false);
	    }
	}

	/// <summary>
	/// Hero damage shows a damage number and a hit reaction; any other damage only refreshes the
	/// health bar.
	/// </summary>
	public void OnEnemyTakeDamage(double dmg, bool isCrit, bool isHero) {
        if (isHero) {
            m_MainView.ShowTapDamage(dmg, isCrit); 
            m_MainView.PlayEnemyHitReact();
        }

		m_MainView.UpdateHealthBar(NumberStringGenerator.GetString(m_EnemyModel.enemyHealth), (int)m_EnemyModel.enemyHealthPercentage);
	}

	public void UpdateEra(Data.EraData data) {
	    m_MainView.SetupEnemies(data.allEnemyDataList);
		m_MainView.SetupFinalBoss(data.finalBossData);					
		m_MainView.SetupBackground(data.background, data.ground, data.bkgMaterial);		
	}

	public void SetupDailyDungeon(Data.DailyDungeonData data) {	    
	    // Works on a copy so that appending the golden fleece enemy leaves the dungeon data's own
	    // list untouched.
	    var dataList = new List<Data.EnemyData>(data.enemyDataList);
	    dataList.Add(data.goldenFleeceEnemyData);

	    m_MainView.SetupEnemies(dataList);
	    // The last dungeon enemy is the final boss, so the list needs at least one entry.
	    m_MainView.SetupFinalBoss(data.enemyDataList[data.enemyDataList.Count-1]);
	    m_MainView.SetupBackground(data.background, data.ground, data.bkgMaterial);
	}

	public void OnEnemyDeath(double softCurrencyReward, int numSoftCurrencyObjs, int remainder) {
        m_MainView.PlayEnemyDeath();
		// Coin spawning is handed to the collectable manager together with the reward, the object
		// count and the remainder.
		m_CollectableMgrModel.SpawnSoftCurrencyCoins(numSoftCurrencyObjs, softCurrencyReward, remainder);
	}

    void IncreaseBossTimer(float addedTime){
        m_MainView.ExtendBossTimer (addedTime);
    }

	/// <summary>
	/// Main per-state handler. It chooses enemyData and the boss flags in the switch, then
	/// refreshes the stage graphics, enemy, progress and health bar for every state.
	/// </summary>
	public void OnGameplayStateChanged(EGameplayState state) {

		Data.EnemyData enemyData = null;

        // maxMap only ever grows, and it is mirrored into the HighestGigReached stat.
        m_DataContainer.telemetryModel.maxMap = Mathf.Max(m_DataContainer.telemetryModel.maxMap, m_DataContainer.progressionModel.stageProgression);
        m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestGigReached] = m_DataContainer.telemetryModel.maxMap;

		bool isBoss = false;
        
        bool showBossTimer = false;

        m_MainView.SetDungeonMode(state == EGameplayState.DailyBoss || state == EGameplayState.DailyProgression);

		switch (state) {
			case EGameplayState.Progression:
				enemyData = GetRandomNonBossEnemyData(m_ProgressionModel.stageProgression);
				m_MainView.StopBossTimer();
                m_MainView.ShowBattleProgression();
				break;
            case EGameplayState.DailyProgression:
                enemyData = m_DailyDungeonModel.currentEnemyData;
                m_MainView.ShowLeaveBossBtn();
                m_MainView.StopBossTimer();
                break;
			case EGameplayState.MiniBoss:
            case EGameplayState.MainBoss:
                enemyData = GetRandomBossData(m_ProgressionModel.stageProgression);
				// For example, stage 10 gives 10 % 5 = 0, so it is the main boss with no timer
				// label. Stage 7 is a mini boss, and showBossTimer is true. The timer itself
				// starts in both cases.
				isBoss = m_ProgressionModel.stageProgression % m_EraChangeOnStageChange == 0;
                showBossTimer = !isBoss;
				m_MainView.ShowBossText(isBoss);
                // The time limit is the base boss limit multiplied by the enemy model's
                // bossTimerIncrease.
                m_MainView.StartBossTimer(m_DataContainer.formulaData.m_BaseBossTimeLimit * m_DataContainer.enemyModel.bossTimerIncrease);
				m_MainView.ShowLeaveBossBtn();
				m_MainView.CancelNextDeathSignal();

			    // Entering the main boss stops an active satyr. Mini bosses leave it running.
			    if (isBoss) {
			        if (m_DataContainer.riftModel.isSatyrActive)
			        {
			            m_DataContainer.riftModel.StopSatyr(); 
			            m_DataContainer.riftModel.isSatyrActive = false;
			        }
			    }
			    
				break;
            case EGameplayState.DailyBoss:
                enemyData = m_DailyDungeonModel.currentEnemyData;
                m_MainView.ShowLeaveBossBtn();
                m_MainView.ShowBossText(true);
                isBoss = true;
                m_MainView.StartBossTimer(m_DataContainer.formulaData.m_BaseBossTimeLimit * m_DataContainer.enemyModel.bossTimerIncrease);
				m_MainView.CancelNextDeathSignal();
                // In the daily boss, the satyr is stopped without checking whether it is active.
                m_DataContainer.riftModel.StopSatyr(); 
                m_DataContainer.riftModel.isSatyrActive = false;
                break;
            case EGameplayState.Grind:
				enemyData = GetRandomNonBossEnemyData(m_ProgressionModel.stageProgression);
				m_MainView.StopBossTimer();
			    m_MainView.ShowFightBossBtn();
                break;
		    default:
			    Debug.LogError("Invalid Gameplay State");
			    break;
		}
        
        UpdateStageGraphics();

        // Builds the view data from the chosen enemy, the formatted current health, the era's name
        // tags and the timer flag.
        m_EnemyViewData = Extensions.ModelToViewExtensions.DataToView(enemyData, NumberStringGenerator.GetString(m_EnemyModel.enemyHealth), m_CurrentEra.costumeAndEnemyNameTags, showBossTimer);

		m_DataContainer.telemetryModel.currentEnemyName = enemyData.name;
		m_MainView.SetEnemy (m_EnemyViewData, isBoss);

        // Same progress rule as in the constructor, recomputed because state changes move
        // progress.
        int battleProgression = m_GameplayModel.inDungeon ? m_DailyDungeonModel.dailyBattleProgression + 1: m_ProgressionModel.battleProgression;
        int enemiesPerStage = m_GameplayModel.inDungeon ? m_DailyDungeonModel.currentyDailyDungeonData.enemyDataList.Count : m_ProgressionModel.enemiesPerStage;

        m_MainView.UpdateBattleProgression(battleProgression, enemiesPerStage);
		m_MainView.UpdateHealthBar(NumberStringGenerator.GetString(m_EnemyModel.enemyHealth), (int)m_EnemyModel.enemyHealthPercentage);
    }

	public void OnPurchasedSideKick(int index) {
		m_MainView.ShowHero(index);
	}

	public void OnSidekickReturned(int index) {
		m_MainView.HideHero(index);
	}
}
