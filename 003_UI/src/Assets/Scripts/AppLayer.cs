/*
 * Boots the game once the online service facade reports it is ready. Start hands
 * OnOnlineServicesInitComplete to the facade's Init. That callback initialises the shared data
 * container, finds every view under the UI root and the scene transforms, and builds one
 * controller per view around the same data container; only controllers needed later are kept in
 * fields. It then initialises the models and telemetry, sets the first visibility of the views and
 * starts a save every 60 seconds. Pause, resume and quit end or restart the telemetry session and
 * flush data, but the resume and save work runs only after initialisation has set
 * m_OnlineServiceInitialized.
 */
using System.Collections.Generic;
using UnityEngine;
using HfxCore;
using BelroLix.Houston.Services;
using Assets.Scripts.Online.Controllers;
using Scripts;
using Extensions;

namespace Assets.Scripts
{
    public class AppLayer : MonoBehaviour
    {
        /// <summary>
        /// When this is null the init callback skips all wiring and only removes the loading
        /// screen, so the flag stays false and saving or resume refreshing never run.
        /// </summary>
        public DataContainer dataContainer;

        /// <summary>
        /// Holds the views searched with inactive children included; every type read with [0] must
        /// exist here, or the index throws and the rest of the setup stops.
        /// </summary>
        public GameObject uiRoot;

        // Unity resources
        public UI.Views.PopupBaseView genericPopupView; // Used to have the same generic popup accross gameObjects
        // Environment Objects + Gameplay
        public Transform fullSceneGameplayObjects;
        /// <summary>
        /// Its SidekickView components are indexed by sidekick data index, so there must be at
        /// least as many of them as entries in sidekickDataList, in matching order.
        /// </summary>
        public Transform sidekickSpawnPoints;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public Transform bossSceneGameplayObjects;
        /// <summary>
        /// Supplies the hero view and the player tint views.
        /// </summary>
        public Transform fullSceneHeroSpawn;
        /// <summary>
        /// Supplies the views handed to HeroTintController.
        /// </summary>
        public Transform sidekickSpawn;

        public Gameplay.Views.CollectableManagerView collectableManagerViews;
        /// <summary>
        /// Passed to the camera controller during setup.
        /// </summary>
        public Camera mainCamera;

        // Controllers
        private GameplayController m_GameplayController;

        /// <summary>
        /// The controllers stored in fields are the ones this class calls again after setup; all
        /// others are constructed and never referenced afterwards.
        /// </summary>
        private UI.Controllers.HeroMenuController m_HeroMenuController;
        private UI.Controllers.SidekickMenuController m_SidekickMenuController;
        private UI.Controllers.RewindMenuController m_RewindMenuController;
        private UI.Controllers.ConsumableMenuController m_ConsumableMenuController;
        private UI.Controllers.MenuButtonsController m_MenuButtonsController;
        private UI.Controllers.DebugMenuController m_DebugMenuController;
        private UI.Controllers.RiftController m_RiftController;
        private UI.Controllers.AdDialogueController m_AdDialogueController;
        private UI.Controllers.IdleGoldPopupController m_IdleGoldPopupController;
        private UI.Controllers.QuickBuyMainHeroController m_QuickBuyMainHeroController;
        private UI.Controllers.QuickBuySidekickController m_QuickBuySidekickController;
        private IOnlineController onlineServices;
        private UI.Controllers.BuffPopupController m_BuffPopupController;
        /// <summary>
        /// Guards every path that touches models after startup: resume refresh and
        /// SavePersistentDataToDisk do nothing while it is false.
        /// </summary>
        private bool m_OnlineServiceInitialized = false;
        private UI.Controllers.DailyDungeonController m_DailyDungeonController;
        /// <summary>
        /// Handed to dataContainer.Init together with the online services.
        /// </summary>
        public ViewUpdateEvents viewUpdateEvents;
       

        // Lists
        private List<UI.Controllers.SidekickController> m_SidekickControllerList = new List<UI.Controllers.SidekickController>();

        void Start() {
            // Nothing else is set up here; all game wiring waits until the facade invokes the
            // callback.
            onlineServices = HfxCore.BehaviourSingleton<OnlineServiceFacade>.instance;
            onlineServices.Init(OnOnlineServicesInitComplete);
        }

        void OnOnlineServicesInitComplete() {
            if (null != dataContainer) {
                // Resolves to UnityEngine.Random and seeds it from milliseconds since system
                // start, so each launch gets a different random sequence.
                Random.seed = System.Environment.TickCount;
                dataContainer.Init(onlineServices, viewUpdateEvents);

                // Set before any view lookup, so from this point pause and save paths treat the
                // app as initialised.
                m_OnlineServiceInitialized = true;

                UI.Views.GameplayView[] _uiViewGameplay = uiRoot.GetComponentsInChildren<UI.Views.GameplayView>(true);
                // The first GameplayView found is the one used by the gameplay controller.
                UI.Views.GameplayView _genericViewGameplay = _uiViewGameplay[0];

                UI.Views.QuickBuyMainHeroView _uiViewQuickBuyHero = uiRoot.GetComponentsInChildren<UI.Views.QuickBuyMainHeroView>(true)[0];
                UI.Views.QuickBuySidekickView _uiViewQuickBuySidekick = uiRoot.GetComponentsInChildren<UI.Views.QuickBuySidekickView>(true)[0];

                UI.Views.SkillView[] _uiViewSkill = uiRoot.GetComponentsInChildren<UI.Views.SkillView>(true);
                UI.Views.ConsumableView[] _uiViewConsumable = uiRoot.GetComponentsInChildren<UI.Views.ConsumableView>(true);
                UI.Views.InventoryView _uiViewInventory = uiRoot.GetComponentsInChildren<UI.Views.InventoryView>(true)[0];
                UI.Views.BuffPopupView _uiViewBuffPopup = uiRoot.GetComponentsInChildren<UI.Views.BuffPopupView>(true)[0];
                UI.Views.IdleGoldPopupView _uiViewIdleGoldPopup = uiRoot.GetComponentsInChildren<UI.Views.IdleGoldPopupView>(true)[0];
                UI.Views.ActiveAbilityMasterView _uiViewActiveSkill = uiRoot.GetComponentsInChildren<UI.Views.ActiveAbilityMasterView>(true)[0];
                UI.Views.NotificationView[] _uiViewNotificationM = uiRoot.GetComponentsInChildren<UI.Views.NotificationView>(true);
                UI.Views.NotificationView _genericViewNotification = _uiViewNotificationM[0];

                UI.Views.HeroMenuView _uiViewHeroMenu = uiRoot.GetComponentsInChildren<UI.Views.HeroMenuView>(true)[0];
                UI.Views.SidekickMenuView _uiViewSidekickMenu = uiRoot.GetComponentsInChildren<UI.Views.SidekickMenuView>(true)[0];
                UI.Views.PrestigeMenuView _uiViewPrestigeMenu = uiRoot.GetComponentsInChildren<UI.Views.PrestigeMenuView>(true)[0];
                UI.Views.ShopMenuView _uiViewStoreMenu = uiRoot.GetComponentsInChildren<UI.Views.ShopMenuView>(true)[0];
                UI.Views.SidekickInfoView _uiViewSidekickInfo = uiRoot.GetComponentsInChildren<UI.Views.SidekickInfoView>(true)[0];
                UI.Views.HeroInfoView _uiViewHeroInfo = uiRoot.GetComponentsInChildren<UI.Views.HeroInfoView>(true)[0];
                // Kept as an array because the debug menu may be absent; the length check further
                // down makes it optional.
                UI.Views.DebugMenuView[] _uiViewDebugMenu = uiRoot.GetComponentsInChildren<UI.Views.DebugMenuView>(true);
                UI.Views.InterstitialAdView _uiInterstitialAdView = uiRoot.GetComponentsInChildren<UI.Views.InterstitialAdView>(true)[0];
                AudioView _uiAudioView = uiRoot.GetComponentsInChildren<AudioView>(true)[0];
                UI.Views.AdDialogueView _uiAdDialogueView = uiRoot.GetComponentsInChildren<UI.Views.AdDialogueView>(true)[0];
                UI.Views.OptionsMenuView _uiViewOptionsMenu = uiRoot.GetComponentsInChildren<UI.Views.OptionsMenuView>(true)[0];
                UI.Views.StatsScreenView _uiStatScreen = uiRoot.GetComponentsInChildren<UI.Views.StatsScreenView>(true)[0];
                UI.Views.AchievementScreenView _uiAchievementScreen = uiRoot.GetComponentsInChildren<UI.Views.AchievementScreenView>(true)[0];
                UI.Views.AchievementNotificationView _uiAchievementNotificationScreen = uiRoot.GetComponentsInChildren<UI.Views.AchievementNotificationView>(true)[0];
                UI.Views.TournamentView _uiTournamentView = uiRoot.GetComponentsInChildren<UI.Views.TournamentView>(true)[0];
                UI.Views.MenuButtonsView _uiMenuButtonsView = uiRoot.GetComponentsInChildren<UI.Views.MenuButtonsView>(true)[0];
                UI.Views.OnboardingView _uiOnboardingView = uiRoot.GetComponentsInChildren<UI.Views.OnboardingView>(true)[0];
                UI.Views.EraTransistionView _uiEraTransitionView = uiRoot.GetComponentsInChildren<UI.Views.EraTransistionView>(true)[0];
                UI.Views.RewardedAdview _uiRewardedAdView = uiRoot.GetComponentsInChildren<UI.Views.RewardedAdview>(true)[0];

                // Gameplay Objects
                UI.Views.RiftView _uiRiftView = fullSceneGameplayObjects.GetComponentsInChildren<UI.Views.RiftView>(true)[0];
                UI.Views.SidekickView[] _uiSidekickViews = sidekickSpawnPoints.GetComponentsInChildren<UI.Views.SidekickView>(true);
                Gameplay.Views.HeroView _uiHeroView = fullSceneHeroSpawn.GetComponentsInChildren<Gameplay.Views.HeroView>(true)[0];

                UI.Views.StageView _uiViewStage = fullSceneGameplayObjects.GetComponentsInChildren<UI.Views.StageView>(true)[0];
                // The stage view is initialised here, before the stage controller is built around
                // it further down.
                _uiViewStage.Init();

                Gameplay.Views.CrowdView _uiCrowdView = fullSceneGameplayObjects.GetComponentsInChildren<Gameplay.Views.CrowdView>(true)[0];
                UI.Views.CannonView[] _uiCannonView = fullSceneGameplayObjects.GetComponentsInChildren<UI.Views.CannonView>(true);
                List<CharacterFlashView> _initialHeroTintViews = new List<CharacterFlashView>();
                // This overload fills the given list instead of allocating an array.
                sidekickSpawn.GetComponentsInChildren<CharacterFlashView>(true, _initialHeroTintViews);
                List<CharacterFlashView> _initialPlayerTintViews = new List<CharacterFlashView>();
                fullSceneHeroSpawn.GetComponentsInChildren<CharacterFlashView>(true, _initialPlayerTintViews);
                UI.Views.DailyDungeonView[] _uiDailyDungeonView = uiRoot.GetComponentsInChildren<UI.Views.DailyDungeonView>(true);

                m_SidekickControllerList = new List<UI.Controllers.SidekickController>();
                // Pairs sidekick data entry i with view i; for example three data entries need
                // views 0, 1 and 2, and a missing view throws before any later controller is
                // built.
                for (int i = 0; i < dataContainer.sidekickDataList.Count; ++i) {
                    UI.Controllers.SidekickController uiSidekickViewController = new UI.Controllers.SidekickController(dataContainer, i, _uiSidekickViews[i], _uiAudioView);
                    m_SidekickControllerList.Add(uiSidekickViewController);
                }

                m_MenuButtonsController = new UI.Controllers.MenuButtonsController(dataContainer, _uiMenuButtonsView);
                new UI.Controllers.SkillsController(dataContainer, _uiViewSkill.ToList());
                m_HeroMenuController = new UI.Controllers.HeroMenuController(dataContainer, _uiViewHeroMenu);
                m_SidekickMenuController = new UI.Controllers.SidekickMenuController(dataContainer, _uiViewSidekickMenu);
                m_RewindMenuController = new UI.Controllers.RewindMenuController(dataContainer, _uiViewPrestigeMenu);
                // Built before the store is populated below, and given the online services and
                // shared popup as well as the view.
                m_ConsumableMenuController = new UI.Controllers.ConsumableMenuController(dataContainer, _uiViewStoreMenu, onlineServices, genericPopupView);

                // Any exception while populating the store is logged and not rethrown, so the
                // remaining wiring still runs.
                try {
                    dataContainer.shopMenuModel.PopulateStore();
                }
                catch (System.Exception e) {
                    Debug.LogException(e);
                }


                new UI.Controllers.SidekickInfoController(dataContainer, _uiViewSidekickInfo);

                // No debug view under uiRoot means no debug controller, which the hide step and
                // null check further down allow for.
                if (_uiViewDebugMenu.Length > 0)
                    m_DebugMenuController = new UI.Controllers.DebugMenuController(dataContainer, _uiViewDebugMenu[0]);
                
                new UI.Controllers.CameraController(mainCamera, dataContainer);
                m_RiftController = new UI.Controllers.RiftController(dataContainer, _uiRiftView);
                m_AdDialogueController = new UI.Controllers.AdDialogueController(dataContainer, _uiAdDialogueView);

                new UI.Controllers.OnboardingController(dataContainer, _uiOnboardingView);
                new UI.Controllers.EraTransistionController(dataContainer, _uiEraTransitionView);
                m_GameplayController = new GameplayController(dataContainer, _genericViewGameplay);

                new UI.Controllers.HeroInfoController(dataContainer, _uiViewHeroInfo);
                new UI.Controllers.InventoryController(dataContainer, _uiViewInventory, genericPopupView, onlineServices, _uiViewConsumable);
                new UI.Controllers.OptionsMenuController(dataContainer, _uiViewOptionsMenu, _uiAudioView);
                m_QuickBuyMainHeroController = new UI.Controllers.QuickBuyMainHeroController(dataContainer, _uiViewQuickBuyHero);
                m_QuickBuySidekickController = new UI.Controllers.QuickBuySidekickController(dataContainer, _uiViewQuickBuySidekick);

                new Gameplay.Controllers.HeroController(dataContainer, _uiHeroView);
                new Gameplay.Controllers.CollectableManagerController(dataContainer, collectableManagerViews);
                new UI.Controllers.StageController(dataContainer, _uiViewStage);
                new Gameplay.Controllers.CrowdController(dataContainer, _uiCrowdView);
                new UI.Controllers.AudioController(dataContainer, _uiAudioView);
                new UI.Controllers.BuffPopupController(dataContainer, _uiViewBuffPopup);
                m_IdleGoldPopupController = new UI.Controllers.IdleGoldPopupController(dataContainer, _uiViewIdleGoldPopup);
                new UI.Controllers.ActiveBuffController(dataContainer, _uiViewActiveSkill);
                new UI.Controllers.RewardedAdViewController(dataContainer, _uiRewardedAdView);
                new UI.Controllers.InterstitialAdController(dataContainer, _uiInterstitialAdView);
                new UI.Controllers.CannonController(dataContainer, _uiCannonView);
                new UI.Controllers.NotificationController(dataContainer, _genericViewNotification);
                new UI.Controllers.HeroTintController(dataContainer, _initialHeroTintViews);
                new UI.Controllers.PlayerTintController(dataContainer, _initialPlayerTintViews);
                new UI.Controllers.StatScreenController(_uiStatScreen, dataContainer);
                new UI.Controllers.AchievementScreenController(dataContainer, _uiAchievementScreen);
                UI.Controllers.AchievementNotificationController _ui_achievementNotification = new UI.Controllers.AchievementNotificationController(dataContainer, _uiAchievementNotificationScreen);
                // Called once right after construction with 0, before the models are initialised.
                _ui_achievementNotification.UpdateAchievementUnlocks(0);
                new UI.Controllers.TournamentController(dataContainer, _uiTournamentView);
                // Only the first daily dungeon view is used; none found makes this index throw.
                m_DailyDungeonController = new UI.Controllers.DailyDungeonController(dataContainer, _uiDailyDungeonView[0]);

                // Runs only after every controller has been constructed around the data container.
                dataContainer.InitModels();
                // The telemetry session starts here; pause ends it and resume starts it again.
                dataContainer.telemetryModel.Legal();
                dataContainer.telemetryModel.StartSession();
                // Gives the formula data a reference to the progression model.
                dataContainer.formulaData.m_ProgressionModel = dataContainer.progressionModel;


                // These four controllers are hidden and then shown at once, so they end visible;
                // the four menus below are only hidden.
                m_GameplayController.HideView();
                m_GameplayController.ShowView();

                m_RiftController.HideView();
                m_RiftController.ShowView();

                m_MenuButtonsController.HideView();
                m_MenuButtonsController.ShowView();
                m_AdDialogueController.HideView();
                m_AdDialogueController.ShowView();

                m_HeroMenuController.HideView();
                m_SidekickMenuController.HideView();
                m_RewindMenuController.HideView();
                m_ConsumableMenuController.HideView();

                // Matches the optional creation above.
                if (m_DebugMenuController != null)
                {
                    m_DebugMenuController.HideView();
                }

                // Refreshes both quick-buy views once against the now-initialised models.
                m_QuickBuyMainHeroController.UpdateView();
                m_QuickBuySidekickController.UpdateView();

                dataContainer.telemetryModel.UpdateConnectionTelemetry();

                // Looks the method up by name: the first save runs after 1 second, then every 60
                // seconds, and renaming TimedSaving silently stops it.
                InvokeRepeating("TimedSaving", 1.0f, 60.0f);
            }

            // Remove LoaDingscreen.
			if (LoadingScreen.current != null) {
                // Runs whether or not the data container was set, so the loading screen is removed
                // even when no wiring took place.
                LoadingScreen.current.RemoveLoadingScreen();
            }
        }

        /// <summary>
        /// Ends the telemetry session and saves before MSDK.msdk_Uninit is called last.
        /// </summary>
        void OnApplicationQuit()
        {
            dataContainer.telemetryModel.EndSession();
            SavePersistentDataToDisk();
            MSDK.msdk_Uninit();
        }

        void Update()
        {
            // Escape only works once the menu buttons controller exists, which is after
            // initialisation.
            if (Input.GetKeyDown(KeyCode.Escape) && m_MenuButtonsController != null)
            {
                m_MenuButtonsController.CloseMenu();
            }
        }

        /// <summary>
        /// Pausing ends the session and saves; resuming restarts the idle gold popup check, rift
        /// session, daily dungeon update and telemetry only after initialisation, while the
        /// facade's OnResume runs on every resume.
        /// </summary>
        void OnApplicationPause(bool pauseStatus) {
            if (pauseStatus) {
                dataContainer.telemetryModel.EndSession();
                SavePersistentDataToDisk();
            } else {
                if (m_OnlineServiceInitialized) {
                    m_IdleGoldPopupController.ShowViewIfNeeded();
                    m_RiftController.StartSession();
                    m_DailyDungeonController.Update();
                    dataContainer.telemetryModel.UpdateConnectionTelemetry();
                    dataContainer.telemetryModel.StartSession();
                }

                onlineServices.OnResume();
            }
        }

        /// <summary>
        /// The connection telemetry, the idle farm timestamp in UTC and the tournament opponents
        /// are all updated before the flush, so the flush writes their new values.
        /// </summary>
        void SavePersistentDataToDisk() {
            if (m_OnlineServiceInitialized) {
                dataContainer.telemetryModel.UpdateConnectionTelemetry();
                dataContainer.idleFarmModel.dateTime = System.DateTime.UtcNow;
                dataContainer.tournamentModel.SaveOpponents();
                onlineServices.FlushAllDataToPersistentStore();
            }
        }

        /// <summary>
        /// Target of the repeating invoke set up at the end of initialisation.
        /// </summary>
        void TimedSaving() {
            SavePersistentDataToDisk();
        }

    } //class
}
