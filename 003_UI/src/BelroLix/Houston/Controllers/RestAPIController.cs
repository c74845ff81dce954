/*
 * Implements the same online-controller contract over HTTP services, while still starting the
 * native MSDK for user profiles. Init runs a strict chain: it downloads the houston key table,
 * then initializes the environment, user-profile, save-data and store services one after another.
 * It then activates analytics, starts MSDK and the profile, fetches game data, and finally
 * registers the merge callback and calls back. Store actions are stubbed to succeed, except
 * real-money buys, which report failure, and cloud save transfer is not supported.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Online.Controllers;
using static MSDK;
using BelroLix.Core;
using JsonFx.Json;
using BelroLix.Houston.Services;
using BelroLix.Houston.Db;
using BelroLix.Domain;
using BelroLix.Houston.DataModel;
using UnityEngine;
using System.Collections;
using BelroLix.Houston.Data;

namespace BelroLix.Houston.Controllers
{
    public class RestAPIController : IOnlineController
    {
        GameEnvironmentService gameEnvironmentService;
        UserProfileService userProfileService;
        SaveDataService saveDataService;
        StoreService storeService;
        RequestManager httpRequester;

        ABTesting m_ABTestingData;               // Data unique to rest.

        Dictionary<string, string> m_HoustonKeys = new Dictionary<string, string>();

        string m_Version;
        private msdk_InitializationFields mSDKinitParams;
        ICoroutineStarter m_CoroutineStarter;

        /// <summary>
        /// All four services share one RequestManager, one data path and one data container. On
        /// iPhone, the game.app/Data segment of the path becomes Documents/.
        /// </summary>
        public RestAPIController(ICoroutineStarter coroutineStarter, int productId, string version, string portal, string msdkSQLLiteKey, msdk_LogLevel msdkLogLevel, msdk_Mode msdkMode)
        {
            m_Version = version;
            m_CoroutineStarter = coroutineStarter;

            OnlineDataContainer dataContainer = new OnlineDataContainer(productId, version, portal);
            m_ABTestingData = new ABTesting();

            httpRequester = new RequestManager(coroutineStarter);
            string persistentDataPath = Application.persistentDataPath;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                persistentDataPath = Application.persistentDataPath.Replace(@"game.app/Data","Documents/");
            }
            gameEnvironmentService = new GameEnvironmentService(httpRequester, persistentDataPath, dataContainer);
            userProfileService = new UserProfileService(httpRequester, persistentDataPath, dataContainer);
            saveDataService = new SaveDataService(httpRequester, persistentDataPath, dataContainer);
            storeService = new StoreService(httpRequester, persistentDataPath, dataContainer);

            mSDKinitParams = new msdk_InitializationFields();
            InitializationFields_Init(mSDKinitParams);
            mSDKinitParams.mode = msdkMode;
            mSDKinitParams.minLogLevel = (uint)msdkLogLevel;
            mSDKinitParams.sqliteKey = msdkSQLLiteKey;

            string env = "gamecfg.example";

            m_HoustonKeysEnvURL = (System.Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://" + env) + "/?product=" + productId+"&portal="+portal+"&version="+version + "&gzip=off";
        }

        RestAPIController()
        {
        }

        void IOnlineController.OnResume()
        {
        }

        string m_HoustonKeysEnvURL;
        /// <summary>
        /// Static, so the delegate given to native code stays referenced for as long as it may be
        /// called.
        /// </summary>
        static UserProfile_MergeData s_OnMerge= TestMergeCallback;

        delegate msdk_Status IsAsyncCallComplete();
        delegate void StartAsyncCall();

        /// <summary>
        /// Keys load first and environment init waits for them, so the key table and A/B data are
        /// settled before any service starts, whether or not the download succeeded.
        /// </summary>
        public void Init(OnAsynCallCompleteDel callback)
        {
            LoadHoustonKeys(() => gameEnvironmentService.Init(() => OnEnvironmentServiceInitComplete(callback),false));
        }

        public void UnInit()
        {
            
        }

        void LoadHoustonKeys(OnAsynCallCompleteDel callback)
        {
            httpRequester.MakeGetRequestAsync(m_HoustonKeysEnvURL, (string response, RequestManager.EResponseStatus status) =>
            {
                OnLoadHoustonKeys(response, status, callback);
            });
        }


        /// <summary>
        /// The callback runs whatever the status, so a failed download still lets Init continue,
        /// with the key table and A/B data left as they were. If the JSON cannot be read, the table
        /// is emptied, and the A/B data keeps its current model because the abtesting key is then
        /// missing.
        /// </summary>
        void OnLoadHoustonKeys(string response, RequestManager.EResponseStatus status, OnAsynCallCompleteDel callback)
        {
            if (status == RequestManager.EResponseStatus.SUCCESS)
            {
                JsonReader reader = new JsonReader(response, new JsonReaderSettings());
                try
                {
                    m_HoustonKeys = reader.Deserialize<Dictionary<string, string>>();
                }
                catch(Exception e)
                {
                    m_HoustonKeys = new Dictionary<string, string>();
                }
                m_ABTestingData.Init(GetHoustonKey("abtesting"));
            }

            if (callback != null)
                callback();
        }
        /// <summary>
        /// Returns null for any key that is not in the downloaded table.
        /// </summary>
        public string GetHoustonKey(string key)
        {
            string s = null;
            m_HoustonKeys.TryGetValue(key, out s);
            return s;
        }

        public ABTesting GetABTestingData()
        {
            return m_ABTestingData;
        }

        /// <summary>
        /// Each service starts only after the previous one reports back; the false and true flags
        /// are passed unchanged to each service's Init.
        /// </summary>
        void OnEnvironmentServiceInitComplete(OnAsynCallCompleteDel callback)
        {
            userProfileService.Init(() => OnProfileServiceInitComplete(callback),false);
        }

        void OnProfileServiceInitComplete(OnAsynCallCompleteDel callback)
        {
            saveDataService.Init(() => OnSaveDataServiceComplete(callback),true);
        }

        void OnSaveDataServiceComplete(OnAsynCallCompleteDel callback)
        {
            storeService.Init(() => OnStoreServiceComplete(callback));
        }

        void OnStoreServiceComplete(OnAsynCallCompleteDel callback)
        {
            Analytics_ActivateDNAOnUAT();

            m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(
                () => msdk_Init(mSDKinitParams),
                msdk_StatusInit,
                () => OnMSDKInitComplete(callback)
                ));
        }

        void OnMSDKInitComplete(OnAsynCallCompleteDel callback)
        {
            m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(
                UserProfile_CallInit,
                UserProfile_StatusInit,
                () => OnUserProfileInitComplete(callback)
                ));
        }

        /// <summary>
        /// A failed profile start skips the game-data fetch, but the chain still ends through
        /// OnGameDataRetrieved, so the caller is always called back.
        /// </summary>
        void OnUserProfileInitComplete(OnAsynCallCompleteDel callback)
        {
            bool profileInitPass = false;
            msdk_Result profileInitResult = UserProfile_ResultInit();
            if (profileInitResult == msdk_Result.MSDK_SUCCESS)
            {
                profileInitPass = true;
            }
            else
            {
                Debug.LogError("User Profile Init Failed.");
            }

            if (profileInitPass)
                m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(UserProfile_CallGameData, UserProfile_StatusGameData, () =>
                {
                    OnGameDataRetrieved(callback);
                }));
            else
                OnGameDataRetrieved(callback);
        }

        public void BuyPrimaryItem(uint tradeitemId, Action<uint, bool> callback, UI.Models.TelemetryModel telemetryModel)
        {
            // No billing behind the REST back end: a real-money purchase is never paid.
            callback(tradeitemId, false);
        }

        /// <summary>
        /// These store stubs report success without doing anything, so every secondary buy, credit,
        /// consume and availability check passes.
        /// </summary>
        public bool BuySecondaryStoreItem(uint secondaryStoreItemId)
        {
            return true;
        }

        public bool CreditStoreItem(UserItem item, bool singleItem)
        {
            return true;
        }

        public bool ConsumeStoreItem(UserItem item)
        {
            return true;
        }

        public bool IsIABAvailable()
        {
            return true;
        }

        /// <summary>
        /// Restoring purchases and listing user items do nothing, and GetUserItems leaves the
        /// caller's list as it was.
        /// </summary>
        public void RestorePurchases()
        {

        }

        public void GetUserItems(List<UserItem> items)
        {

        }

        /// <summary>
        /// The merge callback is registered only at the very end, after the profile and game-data
        /// steps, and then completion is signalled.
        /// </summary>
        void OnGameDataRetrieved(OnAsynCallCompleteDel callback)
        {
            Userprofile_RegisterMergeCallback(s_OnMerge);

            if (callback != null)
                callback();
        }

        [AOT.MonoPInvokeCallback(typeof(UserProfile_MergeData))]
        public static string TestMergeCallback(string saves)
        {
            string local = null;
            if (saves != null)
            {
                Debug.Log("Save to merge is : " + saves);
                // The save with the latest msdk_date wins, else the local profile, as in the MSDK
                // controller; with no save it returns null.
                local = MSDKOnlineController.TestMergeCallback(saves);
            }

            return local;
        }

        /// <summary>
        /// Starts the call once, then polls it each frame; onComplete runs only after
        /// MSDK_COMPLETED is seen.
        /// </summary>
        IEnumerator MSDKAsyncPoll(StartAsyncCall startAsync,IsAsyncCallComplete isComplete,OnAsynCallCompleteDel onComplete)
        {
            startAsync();
            while (isComplete() != msdk_Status.MSDK_COMPLETED)
            {
                yield return null;
            }
            onComplete();
        }


        /// <summary>
        /// Cloud save transfer is not available with this controller, and calling either method
        /// throws NotSupportedException.
        /// </summary>
        public void FetchGameSaveDataFromCloud(OnAsynCallCompleteDel callback)
        {
            throw new NotSupportedException();
        }

        public void UploadGameSaveDataToCloud(OnAsynCallCompleteStatusDel callback)
        {
            throw new NotSupportedException();
        }

        public PersistentData GetPersistentSavedDataValue(string key, bool isPrivate, bool autoUpdate)
        {
            return saveDataService.GetPersistentValue(key, isPrivate, autoUpdate);
        }

        /// <summary>
        /// Resetting save data does nothing here.
        /// </summary>
        public void ResetSaveData()
        {
        }

        public void FlushAllDataToPersistentStore()
        {
            saveDataService.FlushToDisk();
        }

        /// <summary>
        /// A store response with no items list is replaced by one in which every list is empty, so
        /// MakeStoreData always gets non-null lists along with the version given to the
        /// constructor.
        /// </summary>
        public StoreData GetStoreData(DateTime now)
        {
            JsonStoreData jsonStore = storeService.GetStoreData();
            StoreData store = null;
            if (jsonStore.items != null)
                store = StoreServiceHelper.MakeStoreData(jsonStore, now,m_Version);
            else
            {
                jsonStore = new JsonStoreData()
                {
                    category = new List<JsonStoreData.Category>(),
                    items = new List<JsonStoreData.Item>(),
                    primaryStore = new List<JsonStoreData.PrimaryStore>(),
                    promos = new List<JsonStoreData.Promo>(),
                    secondaryStore = new List<JsonStoreData.SecondaryStore>(),
                    views = new List<System.Object>()
                };
                store = StoreServiceHelper.MakeStoreData(jsonStore, now, m_Version);
            }

            return store;
        }
    }
}
