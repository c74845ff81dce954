/*
 * Declares the calls the game makes on the online backend: lifecycle, configuration and A/B data,
 * persistent saves with cloud fetch and upload, and the store with its purchases and owned items.
 * Cloud and real-money purchase calls report back through callbacks, while the local store actions
 * return a bool.
 */
using System;
using System.Collections.Generic;
using BelroLix.Domain;
using BelroLix.Houston.Data;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Services;

namespace Assets.Scripts.Online.Controllers
{
    /// <summary>
    /// The game's view of the online backend: lifecycle, configuration keys, saves and store.
    /// </summary>
    public interface IOnlineController
    {
        void Init(OnAsynCallCompleteDel callback);
        void UnInit();
        void OnResume();

        string GetHoustonKey(string key);
        ABTesting GetABTestingData();

        PersistentData GetPersistentSavedDataValue(string key, bool isPrivate, bool autoUpdate);
        void FlushAllDataToPersistentStore();
        void ResetSaveData();
        void FetchGameSaveDataFromCloud(OnAsynCallCompleteDel callback);
        void UploadGameSaveDataToCloud(OnAsynCallCompleteStatusDel callback);

        StoreData GetStoreData(DateTime now);
        /// <summary>
        /// Completes through the callback with a uint and a bool instead of a return value.
        /// </summary>
        void BuyPrimaryItem(uint tradeItemId, Action<uint, bool> callback, UI.Models.TelemetryModel telemetryModel);
        bool BuySecondaryStoreItem(uint secondaryStoreItemId);
        bool CreditStoreItem(UserItem item, bool singleItem);
        bool ConsumeStoreItem(UserItem item);
        bool IsIABAvailable();
        void RestorePurchases();
        /// <summary>
        /// Fills the list the caller passes in instead of returning a new one.
        /// </summary>
        void GetUserItems(List<UserItem> items);
    }
}
