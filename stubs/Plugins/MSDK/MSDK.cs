// Stand-in for the native mobile SDK binding (MSDK): core, server keys, analytics, user profile (cloud save),
// social sign-in, store and notifications. No native library is loaded; every call answers locally.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The mobile SDK binding. Async calls complete at once (their status reads completed); server keys and
/// the store catalogue come from files beside the stand-in (MSDK/houston_keys.json,
/// MSDK/store_catalogue.json in the output folder); the user profile is kept in files under
/// persistentDataPath/MSDKCloud/&lt;domain&gt;/&lt;key&gt; and written on UserProfile_SaveGameData; social
/// sign-in stays not connected; every real-money purchase answers unpaid unless a test sets
/// <see cref="purchasesPaid"/>; analytics and notifications are recorded.
/// </summary>
public static partial class MSDK
{
    /// <summary>A sent analytics event with the parameters queued for it.</summary>
    public class RecordedEvent
    {
        public string name;
        public Dictionary<string, string> parameters;
    }

    static bool s_Initialised;
    static Dictionary<string, string> s_HoustonKeys;
    static Dictionary<msdk_UserProfileDomain, Dictionary<string, string>> s_Profile;
    static msdk_Result s_SaveResult = msdk_Result.MSDK_SUCCESS;
    static Dictionary<string, Dictionary<string, string>> s_PendingParams = new Dictionary<string, Dictionary<string, string>>();
    static Dictionary<MSDK_FACEBOOK_EVENT, Dictionary<MSDK_FACEBOOK_PARAM, string>> s_PendingFbParams = new Dictionary<MSDK_FACEBOOK_EVENT, Dictionary<MSDK_FACEBOOK_PARAM, string>>();
    static bool s_StoreInitialised;
    static Catalogue s_Catalogue;
    static Dictionary<uint, uint> s_UserItems;
    static bool s_RegisteredForPush;

    /// <summary>Analytics events sent, in order.</summary>
    public static readonly List<RecordedEvent> sentEvents = new List<RecordedEvent>();

    /// <summary>Facebook events tracked, in order, with the parameters added to them.</summary>
    public static readonly List<KeyValuePair<MSDK_FACEBOOK_EVENT, Dictionary<MSDK_FACEBOOK_PARAM, string>>> trackedFbEvents = new List<KeyValuePair<MSDK_FACEBOOK_EVENT, Dictionary<MSDK_FACEBOOK_PARAM, string>>>();

    /// <summary>Local notifications currently scheduled.</summary>
    public static readonly List<msdk_LocalNotification> scheduledNotifications = new List<msdk_LocalNotification>();

    /// <summary>
    /// Whether real-money purchases are paid. False: every purchase answers failed. Only a test sets it.
    /// </summary>
    public static bool purchasesPaid { get; set; }

    /// <summary>Server keys a test sets; they answer before the keys file's values.</summary>
    public static readonly Dictionary<string, string> houstonKeyOverrides = new Dictionary<string, string>();

    static string dataFolder { get { return Path.Combine(AppContext.BaseDirectory, "MSDK"); } }

    static string cloudFolder { get { return Path.Combine(Application.persistentDataPath, "MSDKCloud"); } }

    static string userItemsFile { get { return Path.Combine(cloudFolder, "store_user_items.json"); } }

    // ------------------------------------------------------------------ core

    public static void InitializationFields_Init(msdk_InitializationFields fields)
    {
        fields.mode = msdk_Mode.MSDK_MODE_PRODUCTION;
        fields.minLogLevel = 0;
        fields.sqliteKey = string.Empty;
        fields.vm = IntPtr.Zero;
        fields.androidActivity = IntPtr.Zero;
    }

    public static void msdk_Init(msdk_InitializationFields fields)
    {
        s_Initialised = true;
    }

    public static msdk_Status msdk_StatusInit()
    {
        return msdk_Status.MSDK_COMPLETED;
    }

    public static void msdk_Uninit()
    {
        s_Initialised = false;
        s_StoreInitialised = false;
    }

    /// <summary>The server key's value, or null when the keys file lacks it; object values come as JSON text.</summary>
    public static string HoustonKeys_Get(string key)
    {
        if (s_HoustonKeys == null)
        {
            s_HoustonKeys = new Dictionary<string, string>();
            foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "houston_keys.json"))))
            {
                s_HoustonKeys[pair.Key] = pair.Value.Type == JTokenType.String ? (string)pair.Value : pair.Value.ToString(Formatting.None);
            }
        }
        string value;
        if (!houstonKeyOverrides.TryGetValue(key, out value))
        {
            s_HoustonKeys.TryGetValue(key, out value);
        }
        return value;
    }

    public static string DeviceLanguageCode()
    {
        string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        return code == "iv" ? "en" : code;
    }

    public static string DeviceCountryCode()
    {
        return CultureInfo.CurrentCulture.Name.Length == 0 ? "US" : new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
    }

    // ------------------------------------------------------------------ analytics

    public static void Analytics_AddEventParameter(string evt, string name, string value)
    {
        Pending(s_PendingParams, evt)[name] = value;
    }

    public static void Analytics_SendEvent(string evt, bool immediate)
    {
        sentEvents.Add(new RecordedEvent { name = evt, parameters = Pending(s_PendingParams, evt) });
        s_PendingParams.Remove(evt);
    }

    public static void Analytics_TrackFbEvent(MSDK_FACEBOOK_EVENT evt)
    {
        trackedFbEvents.Add(new KeyValuePair<MSDK_FACEBOOK_EVENT, Dictionary<MSDK_FACEBOOK_PARAM, string>>(evt, Pending(s_PendingFbParams, evt)));
        s_PendingFbParams.Remove(evt);
    }

    public static void Analytics_AddParamFbString(MSDK_FACEBOOK_EVENT evt, MSDK_FACEBOOK_PARAM param, string value)
    {
        Pending(s_PendingFbParams, evt)[param] = value;
    }

    public static void Analytics_AddParamFbInt(MSDK_FACEBOOK_EVENT evt, MSDK_FACEBOOK_PARAM param, int value)
    {
        Analytics_AddParamFbString(evt, param, value.ToString(CultureInfo.InvariantCulture));
    }

    public static void Analytics_ActivateDNAOnUAT()
    {
    }

    /// <summary>The parameters queued for evt, an empty set queued when there are none.</summary>
    static Dictionary<TParam, string> Pending<TEvent, TParam>(Dictionary<TEvent, Dictionary<TParam, string>> pending, TEvent evt)
    {
        Dictionary<TParam, string> parameters;
        if (!pending.TryGetValue(evt, out parameters))
        {
            pending[evt] = parameters = new Dictionary<TParam, string>();
        }
        return parameters;
    }

    // ------------------------------------------------------------------ user profile (cloud save)

    public static void UserProfile_CallInit()
    {
    }

    public static msdk_Status UserProfile_StatusInit()
    {
        return msdk_Status.MSDK_COMPLETED;
    }

    public static msdk_Result UserProfile_ResultInit()
    {
        return s_Initialised ? msdk_Result.MSDK_SUCCESS : msdk_Result.MSDK_FAILED;
    }

    /// <summary>Reads the profile's values back from the cloud folder.</summary>
    public static void UserProfile_CallGameData()
    {
        s_Profile = null;
        LoadProfile();
    }

    public static msdk_Status UserProfile_StatusGameData()
    {
        return msdk_Status.MSDK_COMPLETED;
    }

    public static void UserProfile_ReleaseGameData()
    {
    }

    /// <summary>The value kept for key in domain, or null when there is none.</summary>
    public static string UserProfile_GetData(string key, msdk_UserProfileDomain domain)
    {
        string value;
        LoadProfile()[domain].TryGetValue(key, out value);
        return value;
    }

    public static void UserProfile_UpdateData(string key, string json, msdk_UserProfileDomain domain)
    {
        LoadProfile()[domain][key] = json;
    }

    public static void UserProfile_DeleteData(string key, msdk_UserProfileDomain domain)
    {
        LoadProfile()[domain].Remove(key);
    }

    /// <summary>The local profile as one JSON object: {"private":{key:value…},"public":{…}}.</summary>
    public static string UserProfile_GetLocal()
    {
        var profile = LoadProfile();
        return JsonConvert.SerializeObject(new Dictionary<string, Dictionary<string, string>>
        {
            { "private", profile[msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PRIVATE] },
            { "public", profile[msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PUBLIC] },
        });
    }

    /// <summary>Writes every domain's values to the cloud folder, one file per key; removed keys lose their file.</summary>
    public static void UserProfile_SaveGameData()
    {
        try
        {
            foreach (var domain in LoadProfile())
            {
                string folder = DomainFolder(domain.Key);
                Directory.CreateDirectory(folder);
                foreach (string file in Directory.GetFiles(folder))
                {
                    if (!domain.Value.ContainsKey(Path.GetFileName(file)))
                    {
                        File.Delete(file);
                    }
                }
                foreach (var pair in domain.Value)
                {
                    File.WriteAllText(Path.Combine(folder, pair.Key), pair.Value ?? string.Empty);
                }
            }
            s_SaveResult = msdk_Result.MSDK_SUCCESS;
        }
        catch (IOException)
        {
            s_SaveResult = msdk_Result.MSDK_FAILED;
        }
        catch (UnauthorizedAccessException)
        {
            s_SaveResult = msdk_Result.MSDK_FAILED;
        }
    }

    /// <summary>The save completes at once, as the other async calls do.</summary>
    public static msdk_Status UserProfile_SaveGameDataOnlineStatus()
    {
        return msdk_Status.MSDK_COMPLETED;
    }

    public static msdk_Result UserProfile_SaveGameDataOnlineResult()
    {
        return s_SaveResult;
    }

    /// <summary>No account merge happens while no social network connects.</summary>
    public static void Userprofile_RegisterMergeCallback(UserProfile_MergeData callback)
    {
    }

    public static void UserProfile_RegisterWindowCallbacks(UserProfile_DisplayAccountSelection accountSelection, UserProfile_DisplayMergeAccounts mergeAccounts, UserProfile_DisplayUnregisterAccount unregisterAccount)
    {
    }

    public static void UserProfile_OnAccountSelection(msdk_ProfileInfo profile)
    {
    }

    public static void UserProfile_OnMergeAction(int mergeBoth)
    {
    }

    static string DomainFolder(msdk_UserProfileDomain domain)
    {
        return Path.Combine(cloudFolder, domain == msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PUBLIC ? "public" : "private");
    }

    static Dictionary<msdk_UserProfileDomain, Dictionary<string, string>> LoadProfile()
    {
        if (s_Profile == null)
        {
            s_Profile = new Dictionary<msdk_UserProfileDomain, Dictionary<string, string>>();
            foreach (msdk_UserProfileDomain domain in new[] { msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PRIVATE, msdk_UserProfileDomain.MSDK_USER_PROFILE_DOMAIN_PUBLIC })
            {
                var values = new Dictionary<string, string>();
                string folder = DomainFolder(domain);
                if (Directory.Exists(folder))
                {
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        values[Path.GetFileName(file)] = File.ReadAllText(file);
                    }
                }
                s_Profile[domain] = values;
            }
        }
        return s_Profile;
    }

    // ------------------------------------------------------------------ social (never connected)

    public static void SocialConnection_CallAutoConnect()
    {
    }

    public static msdk_Status SocialConnection_StatusAutoConnect()
    {
        return msdk_Status.MSDK_COMPLETED;
    }

    public static void SocialConnection_ReleaseAutoConnect()
    {
    }

    public static void SocialConnection_CallConnect(msdk_NetworkId network)
    {
    }

    public static msdk_Status SocialConnection_StatusConnect(msdk_NetworkId network)
    {
        return msdk_Status.MSDK_COMPLETED;
    }

    public static void SocialConnection_ReleaseConnect(msdk_NetworkId network)
    {
    }

    public static int SocialConnection_IsConnected(msdk_NetworkId network)
    {
        return MSDK_FALSE;
    }

    public static msdk_UserInfo SocialConnection_GetInfo(msdk_NetworkId network)
    {
        return new msdk_UserInfo();
    }

    // ------------------------------------------------------------------ store

    /// <summary>The catalogue file's shape: the game items, then the real-money and item-paid trades.</summary>
    class Catalogue
    {
        public msdk_StoreItem[] items = new msdk_StoreItem[0];
        public msdk_PrimaryStoreItem[] primaryStore = new msdk_PrimaryStoreItem[0];
        public msdk_SecondaryStoreItem[] secondaryStore = new msdk_SecondaryStoreItem[0];
    }

    public static void Store_RegisterRefreshCallback(Action<char> callback)
    {
    }

    public static void Store_CallInit()
    {
        s_StoreInitialised = s_Initialised;
    }

    public static msdk_Status Store_StatusInit()
    {
        return msdk_Status.MSDK_INIT_FINISHED;
    }

    public static msdk_Result Store_ResultInit()
    {
        return s_StoreInitialised ? msdk_Result.MSDK_SUCCESS : msdk_Result.MSDK_FAILED;
    }

    public static void Store_Release()
    {
        s_StoreInitialised = false;
    }

    public static msdk_PrimaryStoreItem[] Store_PrimaryStore()
    {
        return s_StoreInitialised ? LoadCatalogue().primaryStore : null;
    }

    public static msdk_SecondaryStoreItem[] Store_SecondaryStore()
    {
        return s_StoreInitialised ? LoadCatalogue().secondaryStore : null;
    }

    /// <summary>The items the user holds, with the catalogue's details.</summary>
    public static msdk_StoreItem[] Store_UserItems()
    {
        return LoadUserItems().Select(pair => WithDetails(pair.Key, pair.Value)).ToArray();
    }

    public static msdk_StoreItem[] Store_GameItems()
    {
        return s_StoreInitialised ? LoadCatalogue().items : null;
    }

    public static void Store_CallBuyPrimaryItem(msdk_PrimaryStoreItem item)
    {
    }

    public static msdk_Status Store_StatusBuyPrimaryItem(msdk_PrimaryStoreItem item)
    {
        return msdk_Status.MSDK_PURCHASE_FINISHED;
    }

    /// <summary>Unpaid (failed) unless a test set <see cref="purchasesPaid"/>; a paid trade credits its gettings.</summary>
    public static msdk_PrimaryPurchaseResult Store_ResultBuyPrimaryItem(msdk_PrimaryStoreItem item)
    {
        if (!purchasesPaid)
        {
            return new msdk_PrimaryPurchaseResult { transactionStatus = msdk_TransactionStatus.MSDK_FAILED };
        }
        foreach (msdk_StoreItem getting in item.gettings)
        {
            Store_CreditItem(getting);
        }
        return new msdk_PrimaryPurchaseResult { transactionStatus = msdk_TransactionStatus.MSDK_PURCHASED };
    }

    public static void Store_ReleaseBuyPrimaryItem(msdk_PrimaryStoreItem item)
    {
    }

    /// <summary>Pays the trade's price from the user's items; a message on success, null when the user lacks the price.</summary>
    public static string Store_BuySecondaryItem(msdk_SecondaryStoreItem item)
    {
        uint held;
        if (!LoadUserItems().TryGetValue(item.priceItem.itemId, out held) || held < item.priceAmount)
        {
            return null;
        }
        s_UserItems[item.priceItem.itemId] = held - item.priceAmount;
        foreach (msdk_StoreItem getting in item.gettings)
        {
            Store_CreditItem(getting);
        }
        SaveUserItems();
        return "trade " + item.itemId + " bought";
    }

    public static void Store_CreditItem(msdk_StoreItem item)
    {
        uint held;
        LoadUserItems().TryGetValue(item.itemId, out held);
        s_UserItems[item.itemId] = held + item.amount;
        SaveUserItems();
    }

    public static void Store_ConsumeItem(msdk_StoreItem item)
    {
        uint held;
        if (LoadUserItems().TryGetValue(item.itemId, out held))
        {
            s_UserItems[item.itemId] = held > item.amount ? held - item.amount : 0;
            SaveUserItems();
        }
    }

    public static void Store_CallRestoreItems()
    {
        s_UserItems = null;
    }

    public static msdk_Status Store_StatusRestoreItems()
    {
        return msdk_Status.MSDK_REQUEST_FINISHED;
    }

    public static msdk_Result Store_ResultRestoreItems()
    {
        return msdk_Result.MSDK_SUCCESS;
    }

    public static void Store_ReleaseRestoreItems()
    {
    }

    public static void Store_RestoreSecondaryStore()
    {
    }

    public static void Store_ReleaseRestoreSecondaryStore()
    {
    }

    /// <summary>Reads the catalogue file once; each trade's gettings take the details of the game item with their id.</summary>
    static Catalogue LoadCatalogue()
    {
        if (s_Catalogue == null)
        {
            s_Catalogue = JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(Path.Combine(dataFolder, "store_catalogue.json")));
            foreach (msdk_PrimaryStoreItem trade in s_Catalogue.primaryStore)
            {
                FillDetails(trade.gettings);
            }
            foreach (msdk_SecondaryStoreItem trade in s_Catalogue.secondaryStore)
            {
                FillDetails(trade.gettings);
            }
        }
        return s_Catalogue;
    }

    static void FillDetails(msdk_StoreItem[] items)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            items[i] = WithDetails(items[i].itemId, items[i].amount);
        }
    }

    static msdk_StoreItem WithDetails(uint itemId, uint amount)
    {
        msdk_StoreItem item = LoadCatalogue().items.FirstOrDefault(x => x.itemId == itemId);
        item.itemId = itemId;
        item.amount = amount;
        return item;
    }

    static Dictionary<uint, uint> LoadUserItems()
    {
        if (s_UserItems == null)
        {
            s_UserItems = File.Exists(userItemsFile)
                ? JsonConvert.DeserializeObject<Dictionary<uint, uint>>(File.ReadAllText(userItemsFile))
                : new Dictionary<uint, uint>();
        }
        return s_UserItems;
    }

    static void SaveUserItems()
    {
        Directory.CreateDirectory(cloudFolder);
        File.WriteAllText(userItemsFile, JsonConvert.SerializeObject(s_UserItems));
    }

    // ------------------------------------------------------------------ notifications

    public static void Notification_Register()
    {
    }

    public static void Notification_RegisterForPush()
    {
        s_RegisteredForPush = true;
    }

    public static int Notification_IsRegisteredForPush()
    {
        return s_RegisteredForPush ? 1 : 0;
    }

    public static void Notification_RegisterCallback(Action<string, int> callback)
    {
    }

    public static void Notification_CancelAllLocalNotifications()
    {
        scheduledNotifications.Clear();
    }

    public static msdk_LocalNotification Notification_CreateLocalNotification()
    {
        return new msdk_LocalNotification();
    }

    public static void Notification_SetBody(msdk_LocalNotification notification, string body)
    {
        notification.body = body;
    }

    public static void Notification_SetTitle(msdk_LocalNotification notification, string title)
    {
        notification.title = title;
    }

    public static void Notification_SetIcon(msdk_LocalNotification notification, string icon)
    {
        notification.icon = icon;
    }

    public static void Notification_SetFireTime(msdk_LocalNotification notification, uint secondsFromNow)
    {
        notification.fireTime = secondsFromNow;
    }

    public static void Notification_ScheduleLocal(msdk_LocalNotification notification)
    {
        scheduledNotifications.Add(notification);
    }

    public static void Notification_CancelLocal(msdk_LocalNotification notification)
    {
        scheduledNotifications.Remove(notification);
    }

    public static void Notification_ReleaseLocal(msdk_LocalNotification notification)
    {
    }
}
