/*
 * Drives the native MSDK through a chain of polled asynchronous steps: SDK start-up, user-profile
 * start-up and the game-data fetch. The chain then creates the device save-data and store services
 * and hands the caller's callback to the store's own Init. Each step runs as a coroutine that
 * starts the native call, checks its status once per frame and moves on only when the status
 * reports completed. Static callbacks registered with the native profile layer settle account
 * merges and clashes, picking the newest save by its msdk_date field. The save, store and purchase
 * members forward to the services built at the end of the chain, so they depend on Init having got
 * that far.
 */
using UnityEngine;
using static MSDK;
using Assets.Scripts.Online.Controllers;
using System;
using BelroLix.Core;
using BelroLix.Houston.Db;
using BelroLix.Domain;
using BelroLix.Houston.Services;
using System.Collections.Generic;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Services.Helpers;
using BelroLix.Houston.Data;
using System.Collections;

namespace BelroLix.Houston.Controllers
{
    public class MSDKOnlineController : IOnlineController
    {
        /// <summary>
        /// Built once in the constructor and read by msdk_Init when Init starts the chain.
        /// </summary>
        private msdk_InitializationFields mSDKinitParams;
        ICoroutineStarter m_CoroutineStarter;
        DeviceSaveDataService m_SaveDataService;
        private MSDKStoreService m_StoreService;
        private ABTesting m_ABTestingData;               // Data unique to MSDK.

        /// <summary>
        /// Resets the init fields to their defaults before setting the mode, log level and SQLite
        /// key. It then reads the named static field on the given Java class to get the Android
        /// activity. The activity gets a JNI global reference so that it stays valid after the
        /// AndroidJavaObject wrappers are disposed at the end of the using blocks.
        /// </summary>
        public MSDKOnlineController(ICoroutineStarter coroutineStarter, string msdkSQLLiteKey, msdk_LogLevel msdkLogLevel, msdk_Mode msdkMode, string unityPlayerActivityClass, string androidActivity, IntPtr vmPtr)
        {
            m_CoroutineStarter = coroutineStarter;

            mSDKinitParams = new msdk_InitializationFields();
            InitializationFields_Init(mSDKinitParams);
            mSDKinitParams.mode = msdkMode;
            mSDKinitParams.minLogLevel = (uint)msdkLogLevel;
            mSDKinitParams.sqliteKey = msdkSQLLiteKey;

            using (AndroidJavaClass unityPlayerActivity = new AndroidJavaClass(unityPlayerActivityClass))
            {
                using (AndroidJavaObject javaObject = unityPlayerActivity.GetStatic<AndroidJavaObject>(androidActivity))
                {
                    mSDKinitParams.vm = vmPtr;
                    mSDKinitParams.androidActivity = AndroidJNI.NewGlobalRef(javaObject.GetRawObject());

                }
            }

            m_ABTestingData = new ABTesting();
        }

        delegate msdk_Status IsAsyncCallComplete();
        delegate void StartAsyncCall();

        /// <summary>
        /// Kept in static fields so that the delegates handed to native code stay referenced, and
        /// are not collected, while the native side may still call them.
        /// </summary>
        static UserProfile_MergeData s_OnMerge = TestMergeCallback;
        static UserProfile_DisplayAccountSelection s_DisplayAccSelection = DisplayAccountSelection;
        static UserProfile_DisplayMergeAccounts s_DisplayMergeAccounts = DisplayMergeAccounts;
        static UserProfile_DisplayUnregisterAccount s_DisplayUnregisterAccount = DisplayUnregisterAccount;

        /// <summary>
        /// Becomes true only once Facebook reports connected; until then, resuming does not try to
        /// reconnect.
        /// </summary>
        bool m_SocialConnectInited;

        void IOnlineController.OnResume()
        {
            if (m_SocialConnectInited)
                m_CoroutineStarter.ExecuteCoroutine(ManualConnectSocialNetwork(msdk_NetworkId.MSDK_SOCIALNETWORK_FACEBOOK));
        }


        /// <summary>
        /// The callback runs only at the end of the whole chain, from the store service's Init. If
        /// any polled step never reports completed, the callback never runs.
        /// </summary>
        public void Init(OnAsynCallCompleteDel callback)
        {
            m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(
                () => msdk_Init(mSDKinitParams),
                msdk_StatusInit,
                () => OnMSDKInitComplete(callback)
                ));
        }

        /// <summary>
        /// Starts the Facebook connect coroutine without waiting for it. It then registers the
        /// profile callbacks and loads the A/B test settings from the houston key before profile
        /// start-up begins.
        /// </summary>
        void OnMSDKInitComplete(OnAsynCallCompleteDel callback)
        {
            ConnectSocialNetwork();

            Userprofile_RegisterMergeCallback(s_OnMerge);
            UserProfile_RegisterWindowCallbacks(s_DisplayAccSelection, s_DisplayMergeAccounts, s_DisplayUnregisterAccount);

            m_ABTestingData.Init(GetHoustonKey("abtesting"));

            m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(
                UserProfile_CallInit,
                UserProfile_StatusInit,
                () => OnUserProfileInitComplete(callback)
                ));
        }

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

            // On profile failure the game data is not fetched, but the services are still made, so
            // the caller's init completes.
            if (profileInitPass)
                m_CoroutineStarter.ExecuteCoroutine(MSDKAsyncPoll(UserProfile_CallGameData, UserProfile_StatusGameData, () =>
                {
                    OnGameDataRetrieved(callback);
                }));
            else
                OnGameDataRetrieved(callback);
        }

        void ConnectSocialNetwork()
        {
            m_CoroutineStarter.ExecuteCoroutine(ManualConnectSocialNetwork(msdk_NetworkId.MSDK_SOCIALNETWORK_FACEBOOK));
        }

        /// <summary>
        /// Uses the same poll-and-release pattern as the manual connect, but through auto-connect,
        /// and then updates the connected flag.
        /// </summary>
        IEnumerator AutoConnectSocialNetwork()
        {
            SocialConnection_CallAutoConnect();
            while (SocialConnection_StatusAutoConnect() != msdk_Status.MSDK_COMPLETED)
            {
                yield return null;
            }
            SocialConnection_ReleaseAutoConnect();

            PrintSocialConnectionInfo();
        }

        /// <summary>
        /// This is the only place m_SocialConnectInited changes, and it only ever becomes true.
        /// </summary>
        void PrintSocialConnectionInfo()
        {
            msdk_NetworkId network = msdk_NetworkId.MSDK_SOCIALNETWORK_FACEBOOK;

            if (SocialConnection_IsConnected(network) == MSDK_TRUE)
            {
                msdk_UserInfo info = SocialConnection_GetInfo(network);
                m_SocialConnectInited = true;
            }
        }

        /// <summary>
        /// Starts the connect call and yields one frame at a time until the status is completed. It
        /// then releases the native call and records whether the network is connected.
        /// </summary>
        IEnumerator ManualConnectSocialNetwork(msdk_NetworkId network)
        {
            SocialConnection_CallConnect(network);
            while (SocialConnection_StatusConnect(network) != msdk_Status.MSDK_COMPLETED)
            {
                yield return null;
            }
            SocialConnection_ReleaseConnect(network);

            PrintSocialConnectionInfo();
        }

        /// <summary>
        /// Needs m_SaveDataService, which exists only after OnGameDataRetrieved has run.
        /// </summary>
        public void FetchGameSaveDataFromCloud(OnAsynCallCompleteDel callback)
        {
            m_SaveDataService.GetSaveDataFromCloud(callback, true, false);
        }

        public void UploadGameSaveDataToCloud(OnAsynCallCompleteStatusDel callback)
        {
            FlushAllDataToPersistentStore();
            m_SaveDataService.UploadToCloud(callback);
        }

        /// <summary>
        /// Releases the native game-data call, then creates the save-data service under the
        /// persistent data path and the store service. The store's Init receives the caller's
        /// callback, so completion is reported by the store.
        /// </summary>
        void OnGameDataRetrieved(OnAsynCallCompleteDel callback)
        {
            UserProfile_ReleaseGameData();

            string persistentDataPath = Application.persistentDataPath;
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the path segment storage/emulated/0/Android is replaced by data, so
                // for example /storage/emulated/0/Android/x/files becomes /data/x/files.
                persistentDataPath = Application.persistentDataPath.Replace(@"storage/emulated/0/Android", "data");
            }
            m_SaveDataService = new DeviceSaveDataService(persistentDataPath);

            string metagameItemData = MSDK.UserProfile_GetData("gameplay_model", msdk_UserProfileDomain.MSDK_USERPROFILE_DOMAIN_PRIVATE);

            m_StoreService = new MSDKStoreService(m_CoroutineStarter);
            m_StoreService.Init(callback);
        }

        /// <summary>
        /// The attribute lets AOT builds expose this static method to native code as the merge
        /// callback. It receives the candidate saves as one string, splits it into save objects and
        /// returns the one whose msdk_date is latest. With null input, or with no usable date, it
        /// returns the local profile from UserProfile_GetLocal.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(UserProfile_MergeData))]
        public static string TestMergeCallback(string saves)
        {
            string local = UserProfile_GetLocal();
            if (saves != null)
            {
                List<string> saveObjects = MSDKSaveDataService.ParseSaveObjects(saves);
                DateTime lastDate = DateTime.MinValue;
                string lastSaveObject = null;
                string timeName = "msdk_date";
                foreach (var save in saveObjects)
                {
                    // Locates the quoted value after the key. In "msdk_date":"123" the name is at
                    // 1, so start is 10. The colon at 11 gives valueStart 12, the quotes are at 12
                    // and 16, and the substring from 13 with length 3 is 123.
                    int start = save.IndexOf(timeName) + timeName.Length;
                    int valueStart = save.IndexOf(':', start) + 1;
                    int dateStart = save.IndexOf('"', valueStart);
                    int dateEnd = save.IndexOf('"', dateStart + 1);

                    string date = save.Substring(dateStart + 1, dateEnd - dateStart - 1);

                    DateTime time = DateTime.MaxValue;
                    // A text date is converted to UTC. Otherwise the value is read as milliseconds
                    // since the Unix epoch, so 123 becomes 123 ms after the epoch.
                    if (DateTime.TryParse(date, out time))
                    {
                        time = time.ToUniversalTime();
                    }
                    else
                    {
                        long longTime = 0;
                        if (long.TryParse(date, out longTime))
                        {
                            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                            time = dateTime.AddMilliseconds(longTime);
                        }
                    }

                    // When neither parse succeeds, the failed TryParse leaves time at
                    // DateTime.MinValue, which is never greater than the starting lastDate, so
                    // that save is never chosen. When dates are equal, the earlier save in the
                    // list is kept.
                    if (time > lastDate)
                    {
                        lastSaveObject = save;
                        lastDate = time;
                    }
                }
                if (lastSaveObject != null)
                    local = lastSaveObject;
            }

            return local;
        }

        /// <summary>
        /// Always answers the account-selection prompt with the current profile, without showing
        /// anything.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(UserProfile_DisplayAccountSelection))]
        public static void DisplayAccountSelection(
                                    msdk_ProfileInfo p_currentProfile,
                                    msdk_ProfileInfo p_newProfile)
        {
            UserProfile_OnAccountSelection(p_currentProfile);
        }

        /// <summary>
        /// Always declines to merge both saves, because mergeBothSave is fixed to false.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(UserProfile_DisplayMergeAccounts))]
        public static void DisplayMergeAccounts(
                                    msdk_ProfileInfo p_currentProfile,
                                    msdk_ProfileInfo p_newProfile)
        {
            bool mergeBothSave = false;
            UserProfile_OnMergeAction(mergeBothSave ? MSDK_TRUE : MSDK_FALSE);
        }

        /// <summary>
        /// Does nothing when the native layer asks for the unregister prompt.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(UserProfile_DisplayUnregisterAccount))]

        public static void DisplayUnregisterAccount(msdk_ProfileInfo p_currentProfile)
        {
        }


        /// <summary>
        /// Deinitializes the store and then flushes saves; both services exist only after Init has
        /// completed its chain.
        /// </summary>
        public void UnInit()
        {
            m_StoreService.Deinit();
            FlushAllDataToPersistentStore();
        }

        public ABTesting GetABTestingData()
        {
            return m_ABTestingData;
        }

        /// <summary>
        /// Reads the key straight from native MSDK storage, whereas the REST controller looks keys
        /// up in a downloaded table.
        /// </summary>
        public string GetHoustonKey(string key)
        {
            return HoustonKeys_Get(key);
        }

        public void FlushAllDataToPersistentStore()
        {
            m_SaveDataService.FlushToDisk();
        }

        public PersistentData GetPersistentSavedDataValue(string key, bool isPrivate, bool autoUpdate)
        {
            return m_SaveDataService.GetPersistentSavedDataValue(key, isPrivate, autoUpdate);
        }

        public void ResetSaveData()
        {
            m_SaveDataService.ResetSaveData();
        }

        /// <summary>
        /// Combines the store's primary and secondary item lists with the given time into one
        /// StoreData.
        /// </summary>
        public StoreData GetStoreData(DateTime now)
        {
            return MSDKStoreServiceHelper.MakeStoreData(now, m_StoreService.GetPrimaryStoreItems(), m_StoreService.GetSecondaryStoreItems());
        }

        public void BuyPrimaryItem(uint tradeId, Action<uint, bool> callback, UI.Models.TelemetryModel telemetryModel)
        {
            // The callback is wrapped so that the store service gets its own delegate, which
            // forwards the item id and the success flag unchanged.
            m_StoreService.BuyPrimaryItem(tradeId, (uint itemId, bool success) => { callback(itemId, success); }, telemetryModel);
        }

        public bool BuySecondaryStoreItem(uint tradeId)
        {
            return m_StoreService.BuySecondaryStoreItem(tradeId);
        }

        public bool CreditStoreItem(UserItem item, bool singleItem)
        {
            return m_StoreService.CreditStoreItem(item.id, item.amount, singleItem);
        }

        public bool ConsumeStoreItem(UserItem item)
        {
            return m_StoreService.ConsumeStoreItem(item.id, item.amount);
        }

        public bool IsIABAvailable()
        {
            return m_StoreService.IsIAPAvailable();
        }

        public void RestorePurchases()
        {
            m_StoreService.RestorePrimaryItemPurchases();
        }

        /// <summary>
        /// Appends one UserItem per native store item to the caller's list without clearing the
        /// list first.
        /// </summary>
        public void GetUserItems(List<UserItem> items)
        {
            msdk_StoreItem[] storeItems = Store_UserItems();
            foreach (msdk_StoreItem iter in storeItems)
            {
                UserItem item = new UserItem();
                item.id = iter.itemId;
                item.amount = iter.amount;
                items.Add(item);
            }
        }

        /// <summary>
        /// Calls startAsync once, then checks isComplete every frame, and only MSDK_COMPLETED ends
        /// the loop. A call that never completes keeps the coroutine alive, and onComplete is never
        /// invoked.
        /// </summary>
        IEnumerator MSDKAsyncPoll(StartAsyncCall startAsync, IsAsyncCallComplete isComplete, OnAsynCallCompleteDel onComplete)
        {
            startAsync();
            while (isComplete() != msdk_Status.MSDK_COMPLETED)
            {
                yield return null;
            }
            onComplete();
        }
    }
}
