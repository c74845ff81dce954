/*
 * Holds the game's designer-assigned data assets and, from them and from saved state, builds the
 * runtime models that UI and gameplay code read through its accessors. Init must run first: for
 * each model it fetches a saved value from the online controller by a fixed string key and
 * constructs the model, passing this container and the shared view update events. InitModels then
 * calls the Init step of many of those models in a fixed order, once all of them exist. Each
 * frame, LateUpdate invokes onModelUpdate for any subscribers.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Online.Controllers;
using Data;
using UI.Models;
using UnityEngine;

//  -------------------------------------------------------------------------
public class DataContainer : MonoBehaviour
{
//  -------------------------------------------------------------------------
    public delegate void ModelUpdate();
        
        /// <summary>
        /// Assigned in the Inspector; apart from abTestDataHouston, nothing in this class sets
        /// these fields, so Init and the models it builds read whatever was assigned there.
        /// </summary>
        public FormulaData formulaData = null;
        public List<EraData> eraDataList = new List<EraData>();
        /// <summary>
        /// The length of each list decides how many models Init creates for it, and an entry's
        /// position is both its model index and part of its save key, so reordering entries pairs
        /// saved progress with a different entry.
        /// </summary>
        public List<SkillData> skillDataList = new List<SkillData>();
        public List<SidekickData> sidekickDataList = new List<SidekickData>();
        public List<PerkTier> perkTiers = new List<PerkTier>();
        public List<ConsumableData> consumableData = new List<ConsumableData>();
        public List<BandanaVariationData> bandanaVariationData = new List<BandanaVariationData>();
        public List<BodyVariationData> bodyVariationData = new List<BodyVariationData>();
        public List<GuitarVariationData> guitarVariationData = new List<GuitarVariationData>();
        public List<MainHeroProgressSkillData> mainHeroProgressSkillData = new List<MainHeroProgressSkillData>();
        public List<Data.DailyDungeonData> dailyDungeonData;
        public Data.DailyDungeonCommonData dailyDungeonCommonData = null;

        public List<StatTrackingData> statTrackingData = new List<StatTrackingData>();
        public List<AchievementData> achievmentData = new List<AchievementData>();
        public ConsumableDropRateData dropRateData = null;
        public CameraData cameraData = null;
        public RiftData riftData = null;
        public MenuData menuData = null;
        public MobData mobData = null;
        public CrowdData crowdData = null;
        /// <summary>
        /// Invoked once per frame from LateUpdate; it stays null, and nothing is called, until a
        /// handler is added.
        /// </summary>
        public ModelUpdate onModelUpdate;
        public IdleAbilityData idleAbilityData = null;
        public AdIntData adIntData = null;
        public OnlineStoreData onlineStoreData = null;
        /// <summary>
        /// Overwritten in Init with the result of GetABTestingData, then passed to ABTestingModel
        /// both when it is constructed and in InitModels.
        /// </summary>
        public BelroLix.Houston.Data.ABTesting abTestDataHouston;
        public TournamentData tournamentData = null;
        public ArtificialOpponentData artificialOpponentData;

        /// <summary>
        /// Read-only views of models built in Init; each returns null if read before Init has run.
        /// </summary>
        public EnemyModel enemyModel { get { return m_EnemyModel; } }
        public UI.Models.HeroModel heroModel { get { return m_HeroModel; } }
        public ProgressionModel progressionModel { get { return m_ProgressionModel; } }
        public CurrencyModel currencyModel { get { return m_CurrencyModel; } }
        public IdleFarmModel idleFarmModel { get { return m_IdleFarmModel; } }

    #region Private Data
       /// <summary>
       /// Assigned only in Init; the read-only properties expose them.
       /// </summary>
       private EnemyModel m_EnemyModel;
       private UI.Models.HeroModel m_HeroModel;
       private ProgressionModel m_ProgressionModel;
       private CurrencyModel m_CurrencyModel;
       private IdleFarmModel m_IdleFarmModel;
       private RiftModel m_RiftModel;
       private AdModel m_AdModel;
       private InterstitialAdModel m_InterstitialAdModel;
       private Gameplay.Models.CollectableManagerModel m_CollectableManagerModel;
       private SidekickMenuModel m_SidekickMenuModel;
       private MainHeroMenuModel m_MainHeroMenuModel;
       private RewindMenuModel m_RewindMenuModel;
       private ConsumableMenuModel m_ShopMenuModel;
       private HeroInfoModel m_HeroInfoModel;
       private SideKickInfoModel m_SideKickInfoModel;
       private OnboardingModel m_OnboardingModel;
       private InventoryModel m_InventoryModel;
       private ConsumableDropRateModel m_DropRateModel;
       private QuickBuyHeroModel m_QuickBuyHeroModel;
       private QuickBuySidekickModel m_QuickBuySidekickModel;
       private Gameplay.Models.CrowdModel m_CrowdModel;
       private IdleAbilityModel m_IdleAbilityModel;
       private BuffPopupModel m_BuffPopupModel;
       private CallToActionModel m_CallToActionModel;
       private OptionsModel m_OptionsModel;
       private StatTrackingModel m_StatTrackingModel;
       private TelemetryModel m_TelemetryModel;
       private ABTestingModel m_ABTestingModel;
       private DailyDungeonModel m_DailyDungeonModel;
       private GameplayModel m_GameplayModel;
       private EraTransitionModel m_EraTransitionModel;
       private TournamentModel m_TournamentModel;
       private TournamentGhostRecordingModel m_GhostModel;
       private LeaderboardModel m_LeaderboardModel;

       /// <summary>
       /// Skill, sidekick, consumable and achievement models are added in the order of their data
       /// lists, so model i belongs to data entry i; the getters return these list objects
       /// themselves, so callers share and can change their contents.
       /// </summary>
       private List<SkillModel> m_SkillModelList = new List<SkillModel>();
       private List<SidekickModel> m_SidekickModelList = new List<SidekickModel>();
       private List<PerkModel> m_PerkModelList = new List<PerkModel>();
       private List<ConsumableModel> m_ConsumableModelList = new List<ConsumableModel>();
       private List<Gameplay.Models.MainHeroProgressSkillModel> m_MainHeroProgressSkillModelList = new List<Gameplay.Models.MainHeroProgressSkillModel>();
       private List<VariationModel> m_VariationModelList = new List<VariationModel>();
       private List<AchievementModel> m_AchievementModelList = new List<AchievementModel>();

       //Available at global scope
       public List<SkillModel> skillModelList { get { return m_SkillModelList; } }
       public List<SidekickModel> sidekickModelList { get { return m_SidekickModelList; } }
       public List<PerkModel> perkModelList { get { return m_PerkModelList; } }
       public List<ConsumableModel> consumableModelList { get { return m_ConsumableModelList; } }
       public List<Gameplay.Models.MainHeroProgressSkillModel> mainHeroProgressSkillModelList { get { return m_MainHeroProgressSkillModelList; } }
       
        /// <summary>
        /// Like the properties above, these return null until Init has assigned them.
        /// </summary>
        public RiftModel     riftModel		    { get { return m_RiftModel; } }
        public AdModel adModel { get { return m_AdModel; } }
        public InterstitialAdModel interstitialAdModel { get { return m_InterstitialAdModel; } }
        public Gameplay.Models.CollectableManagerModel collectableManagerModel { get { return m_CollectableManagerModel; } }
        public SidekickMenuModel sidekickMenuModel { get { return m_SidekickMenuModel; } }
        public MainHeroMenuModel mainHeroMenuModel { get { return m_MainHeroMenuModel; } }
        public RewindMenuModel rewindMenuModel { get { return m_RewindMenuModel;} }
        public ConsumableMenuModel shopMenuModel { get { return m_ShopMenuModel; } }
        public HeroInfoModel heroInfoModel { get { return m_HeroInfoModel;} }
        public SideKickInfoModel sideKickInfoModel  { get { return m_SideKickInfoModel; } }
        public OnboardingModel onbaordingModel { get { return m_OnboardingModel; } }
        public InventoryModel inventoryModel { get { return m_InventoryModel; } }
        public ConsumableDropRateModel dropRateModel { get { return m_DropRateModel; } }
        public QuickBuyHeroModel quickBuyHeroModel { get { return m_QuickBuyHeroModel; } }
        public QuickBuySidekickModel quickBuySidekickModel { get { return m_QuickBuySidekickModel;} }
        public Gameplay.Models.CrowdModel crowdModel { get { return m_CrowdModel; } }
        public IdleAbilityModel idleAbilityModel { get { return m_IdleAbilityModel; } }
        public BuffPopupModel buffPopupModel { get { return m_BuffPopupModel; } }
        public CallToActionModel callToActionModel { get { return m_CallToActionModel; } }
        public List<VariationModel> variationModelList { get { return m_VariationModelList; } }
        public OptionsModel optionsModel { get { return m_OptionsModel; } }
        public StatTrackingModel statTrackingModel { get { return m_StatTrackingModel;  } }
        public TelemetryModel telemetryModel { get { return m_TelemetryModel; } }
        public ABTestingModel abTestingModel { get { return m_ABTestingModel; } }
        public List<AchievementModel> achievementModelList { get { return m_AchievementModelList; } }
        public DailyDungeonModel dailyDungeonModel { get { return m_DailyDungeonModel; } }
        public GameplayModel gameplayModel { get { return m_GameplayModel; } }
        public EraTransitionModel eraTransitionModel { get { return m_EraTransitionModel; } }
        public TournamentModel tournamentModel{ get { return m_TournamentModel; } }
        public TournamentGhostRecordingModel ghostModel{ get { return m_GhostModel; } }
        public LeaderboardModel leaderboardModel { get { return m_LeaderboardModel; } }
		#endregion

		#region Initializers

    //  ---------------------------------------------------------------------
        public void Init( IOnlineController onlineServices, Scripts.ViewUpdateEvents updateEvents )
        {

            // Enemy state is stored under "gameplay_model", a different key from the
            // "gameplay_model_key" that GameplayModel reads near the end of Init.
            var enemyGameplayData = onlineServices.GetPersistentSavedDataValue("gameplay_model", true, false);
            // Constructors receive this container, so a constructor that reads another model
            // through it gets null for any model built later in Init; moving a construction
            // earlier or later can change what it sees.
            m_EnemyModel = new EnemyModel( enemyGameplayData, this, updateEvents );

            var heroGameplayData = onlineServices.GetPersistentSavedDataValue("hero_model", true, false);
            m_HeroModel = new UI.Models.HeroModel( heroGameplayData, this, updateEvents );

            var currencyData = onlineServices.GetPersistentSavedDataValue("currency_model", true, false);
            // Constructor argument order differs between models: here the update events come
            // before the container, and InventoryModel takes its saved value last, so check each
            // signature instead of copying a neighbouring call.
            m_CurrencyModel = new CurrencyModel( currencyData, updateEvents, this);

            var farmData = onlineServices.GetPersistentSavedDataValue("idle_farm_model", true, false);
            m_IdleFarmModel = new IdleFarmModel( farmData, this, updateEvents );

            var progressionData = onlineServices.GetPersistentSavedDataValue("progression_model", true, false);
            m_ProgressionModel = new ProgressionModel( progressionData, this, updateEvents );

            var inventoryData = onlineServices.GetPersistentSavedDataValue("inventory_model", true, false );
            m_InventoryModel = new InventoryModel(this, updateEvents, inventoryData);

            var optionsData = onlineServices.GetPersistentSavedDataValue("options_model", true, false );
            m_OptionsModel = new OptionsModel(optionsData, updateEvents);

            var telemetryData = onlineServices.GetPersistentSavedDataValue("telemetry_model", true, false);
            m_TelemetryModel = new TelemetryModel(telemetryData, this);

            // The A/B testing saved value is read here, but its model is built only after the
            // tournament model and after the testing data has been fetched from the online
            // controller.
            var abTestingData = onlineServices.GetPersistentSavedDataValue("ab_testing_model", true, false);

            var tournamentPersistentData = onlineServices.GetPersistentSavedDataValue( "tournament_persistent_data", true, false );
            m_TournamentModel = new TournamentModel( this, tournamentPersistentData, updateEvents );

            // Stored in the public field so that InitModels passes the same object to
            // ABTestingModel.InitModel.
            abTestDataHouston = onlineServices.GetABTestingData();
            m_ABTestingModel = new ABTestingModel( abTestingData, this, abTestDataHouston );

            // Gets no saved value; it is built from the container alone.
            m_DropRateModel = new ConsumableDropRateModel(this);

            // Replaces the list, so Init fills skill models into an empty list starting at index
            // 0.
            m_SkillModelList = new List<SkillModel>();

            m_BuffPopupModel = new BuffPopupModel(updateEvents);
        
        //  --- quick buy
            string quickbuyDataKey = "quick_buy_persistent_data_key";
            // Only the sidekick quick-buy model receives this saved value; the hero quick-buy
            // model is built without saved data.
            var quickBuyData = onlineServices.GetPersistentSavedDataValue(quickbuyDataKey , true , false);

            m_QuickBuySidekickModel = new QuickBuySidekickModel(updateEvents, quickBuyData);
            m_QuickBuyHeroModel = new QuickBuyHeroModel(updateEvents);

            var idleAbilityData = onlineServices.GetPersistentSavedDataValue("idle_ability_model", true, false );
            m_IdleAbilityModel = new IdleAbilityModel(this, idleAbilityData, updateEvents);

            for ( int i=0; i < skillDataList.Count; ++i )
            {
                // For example, the third entry of skillDataList, i = 2, loads from
                // "skill_model_2".
                string skillModelDataKey = "skill_model_" + i;
                var skillModelData = onlineServices.GetPersistentSavedDataValue( skillModelDataKey, true, false );
                var skillModel = new SkillModel( i, skillModelData, this, updateEvents );
                m_SkillModelList.Add(skillModel);
            }

            for ( int i=0; i < sidekickDataList.Count; ++i )
            {
                string SidekickModelDataKey = "sidekick_model_" + i;
                var sidekickModelData = onlineServices.GetPersistentSavedDataValue( SidekickModelDataKey, true, false );
				var sidekickModel = new SidekickModel( i, sidekickModelData, this, updateEvents);
                m_SidekickModelList.Add(sidekickModel);
            }

            m_PerkModelList = new List<PerkModel>();

            // perkListIndex keeps counting across tiers instead of restarting, so save keys follow
            // the flattened perk list. With tiers holding 3 and 2 perks, tier 0 uses perk_model_0
            // to perk_model_2 and tier 1 uses perk_model_3 and perk_model_4; adding a perk to an
            // earlier tier shifts every later key.
            var perkListIndex = 0;
            for ( int perkTierIndex = 0; perkTierIndex < perkTiers.Count; ++perkTierIndex )
            {
                for ( int perkIndex = 0; perkIndex < perkTiers[perkTierIndex].m_Perks.Count; ++perkIndex )
                {
                    var perkModelPersistentKey = "perk_model_" + perkListIndex;
                    ++perkListIndex;

                    var perkModelPersistentData = onlineServices.GetPersistentSavedDataValue( perkModelPersistentKey, true, false );
                    // NOTE this creates perk model and is also responsible for loading the state of the model
                    var perk = new PerkModel( perkTiers[perkTierIndex].m_Perks[perkIndex], perkTiers[perkTierIndex], perkModelPersistentData, this, updateEvents );
                    m_PerkModelList.Add( perk );
                }
            }

            for ( int i = 0; i < consumableData.Count; ++i )
            {
                var consumableDataKey = "consumable_model_persistent_data_key_" + i;
                var consumableModelData = onlineServices.GetPersistentSavedDataValue( consumableDataKey, true, false );
                m_ConsumableModelList.Add( new ConsumableModel( i, this, updateEvents, consumableModelData ) );
            }

            for ( int i = 0; i < mainHeroProgressSkillData.Count; ++i )
            {
                // Progress skill models receive only their index, the container and the events,
                // with no saved value.
                m_MainHeroProgressSkillModelList.Add( new Gameplay.Models.MainHeroProgressSkillModel( i, this, updateEvents ) );
            }

            // Bandana, guitar and body models go into one list in that order, and each kind's key
            // prefix counts from 0 on its own. With 4 bandanas, guitar entry 0 loads from
            // "guitar_key_0" but sits at position 4 in variationModelList.
            for (int i = 0; i < bandanaVariationData.Count; i++)
            {
                var bandanaKey = "bandana_key_" + i;
                var bandanaData = onlineServices.GetPersistentSavedDataValue(bandanaKey, true, false);
                // Unlike most models, variation models also receive the online controller itself.
                m_VariationModelList.Add(new VariationModel(bandanaVariationData[i], this, updateEvents, bandanaData, onlineServices));
            }

            for (int i = 0; i < guitarVariationData.Count; i++)
            {
                var guitarKey = "guitar_key_" + i;
                var guitarData = onlineServices.GetPersistentSavedDataValue(guitarKey, true, false);
                m_VariationModelList.Add(new VariationModel(guitarVariationData[i], this, updateEvents, guitarData, onlineServices));
            }

            for (int i = 0; i < bodyVariationData.Count; i++)
            {
                var bodyKey = "body_key_" + i;
                var bodyData = onlineServices.GetPersistentSavedDataValue(bodyKey, true, false);
                m_VariationModelList.Add(new VariationModel(bodyVariationData[i], this, updateEvents, bodyData, onlineServices));
            }

            for ( int i = 0; i < achievmentData.Count; ++i )
            {
                var persistentKey = "achievement_key_" + i;
                var achievementPersistentData = onlineServices.GetPersistentSavedDataValue( persistentKey, true, false );
                m_AchievementModelList.Add( new AchievementModel( i, this, achievementPersistentData, updateEvents ) );
            }

            var riftPersistentData = onlineServices.GetPersistentSavedDataValue( "rift_model_persistent_data", true, false );
            m_RiftModel = new RiftModel( this, updateEvents, riftPersistentData );

            // The ad model gets no saved value, while the interstitial model below has its own
            // key.
            m_AdModel = new AdModel(this, updateEvents);

            var interstitialAdPersistentData = onlineServices.GetPersistentSavedDataValue( "interstitial_ad_model", true, false );
            m_InterstitialAdModel = new InterstitialAdModel( this, updateEvents, interstitialAdPersistentData );

            var sidekickMenuPersistentKey = "sidekick_menu_model_key";
            var sidekickMenuPersistentData = onlineServices.GetPersistentSavedDataValue( sidekickMenuPersistentKey, true, false );
            m_SidekickMenuModel = new SidekickMenuModel( this, updateEvents, sidekickMenuPersistentData );

            var mainHeroMenuPersistentKey = "main_hero_menu_model_key";
            var mainHeroMenuPersistentData = onlineServices.GetPersistentSavedDataValue( mainHeroMenuPersistentKey, true, false );
            m_MainHeroMenuModel = new MainHeroMenuModel( this, updateEvents, mainHeroMenuPersistentData );

            var rewindMenuPersistentKey = "rewind_menu_model_key";
            var rewindMenuPersistentData = onlineServices.GetPersistentSavedDataValue( rewindMenuPersistentKey, true, false );
            m_RewindMenuModel = new RewindMenuModel( this, updateEvents, rewindMenuPersistentData );

            var shopMenuPersistentKey = "shop_menu_model_key";
            var shopMenuPersistentData = onlineServices.GetPersistentSavedDataValue( shopMenuPersistentKey, true, false );
            // The shop menu also gets store data looked up for the device's local time at the
            // moment Init runs.
            m_ShopMenuModel = new ConsumableMenuModel( this, updateEvents, shopMenuPersistentData, onlineServices.GetStoreData(DateTime.Now) );

            var onboardingPersistentKey = "onboarding_persistent_data";
            var onboardingPersistentData = onlineServices.GetPersistentSavedDataValue( onboardingPersistentKey, true, false );
            m_OnboardingModel = new OnboardingModel( this, onboardingPersistentData, updateEvents );

            var hero_info = "hero_info";
            var heroData = onlineServices.GetPersistentSavedDataValue( hero_info, true, false );
            m_HeroInfoModel = new HeroInfoModel(this, updateEvents, heroData);

            // From here to the era transition model, models are built from the update events and,
            // for some, this container, with no saved value.
            m_SideKickInfoModel = new SideKickInfoModel(updateEvents);

            m_CrowdModel = new Gameplay.Models.CrowdModel( this, updateEvents );

            m_CallToActionModel = new CallToActionModel( this, updateEvents );

            m_CollectableManagerModel = new Gameplay.Models.CollectableManagerModel(updateEvents);

            m_EraTransitionModel = new EraTransitionModel(updateEvents);
            
            string statTrackingPersistent = "stat_tracking_model_key";
            var statTrackingData = onlineServices.GetPersistentSavedDataValue( statTrackingPersistent, true, false );
            m_StatTrackingModel = new StatTrackingModel( this, statTrackingData, updateEvents );
            
            string dailyDungeonPersistent = "daily_dungeon_model_key";
            var dailyDungeonPersistentData = onlineServices.GetPersistentSavedDataValue( dailyDungeonPersistent, true, false );
            m_DailyDungeonModel = new DailyDungeonModel( this, dailyDungeonPersistentData, updateEvents );

            string gameplayPersistent = "gameplay_model_key";
            var gameplayPersistentData = onlineServices.GetPersistentSavedDataValue( gameplayPersistent, true, false );
            m_GameplayModel = new GameplayModel( this, gameplayPersistentData, updateEvents );

            string ghostPersistent = "ghost_model_key";
            var ghostPersistentData = onlineServices.GetPersistentSavedDataValue( ghostPersistent, true, false );
            m_GhostModel = new TournamentGhostRecordingModel( this, updateEvents, ghostPersistentData );

			// Built with no arguments, so it receives neither this container nor the update
			// events.
			m_LeaderboardModel = new LeaderboardModel();
        }

        #endregion
        
    //  ---------------------------------------------------------------------
        private void LateUpdate()
        {
            // Unity calls LateUpdate once per frame after every Update, so handlers run after that
            // frame's Update calls; the null check skips the call when no handler is attached.
            if ( onModelUpdate != null ) { onModelUpdate(); }
        }
    
    //  ---------------------------------------------------------------------
        public void InitModels()
        {
            // Must run after Init, since every model used here is created there. A/B testing is
            // set up first, with the same data Init stored, before currency, enemy and hero.
            this.m_ABTestingModel.InitModel( this.abTestDataHouston );
            this.m_CurrencyModel.Init();
            this.m_EnemyModel.Init();
            this.m_HeroModel.Init();
            this.m_InventoryModel.Init();
            this.m_CrowdModel.Init();

            this.m_ProgressionModel.Init();
            this.m_GameplayModel.Init();
            this.m_SidekickMenuModel.Init();

            // These are two full passes, so a sidekick's InitSkills runs only after every sidekick
            // has run Init.
            this.m_SidekickModelList.ForEach( x => { x.Init(); } );
            this.m_SidekickModelList.ForEach( x => { x.InitSkills(); } );
            this.variationModelList.ForEach( x => { x.Init(); } );
            this.m_SkillModelList.ForEach( x => { x.Init(); } );
            this.m_ConsumableModelList.ForEach( x => { x.Init(); } );
            this.m_DropRateModel.Init();
            this.m_PerkModelList.ForEach( x => { x.Init(); } );
            
            // Calls onGameplayStateChanged with the current state only after the list models above
            // have run Init, so anything it reaches sees them initialised.
            this.m_GameplayModel.onGameplayStateChanged( this.m_GameplayModel.currentState );

            this.m_OnboardingModel.Init();

            this.m_IdleFarmModel.Init();
            // The buff popup starts hidden instead of running an Init step.
            this.m_BuffPopupModel.HidePopup();

            // Notifications are recomputed after onboarding, the idle farm and the other models
            // above have been initialised.
            this.m_CallToActionModel.UpdateNotifications();

            // Of the two quick-buy models, only the sidekick one has an Init step here.
            this.m_QuickBuySidekickModel.Init();
        //  --- stat tracking
            m_StatTrackingModel.Init();
            
            m_TournamentModel.Init();
            
            m_TelemetryModel.Init();
        }
    //  ---------------------------------------------------------------------
}
