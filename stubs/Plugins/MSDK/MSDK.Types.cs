// Stand-in for the native mobile SDK binding (MSDK): its constants, enums, data types and callback delegates.
using System;
using System.Collections.Generic;

/// <summary>
/// The data shapes of the mobile SDK binding, as the game's online code reads and fills them.
/// </summary>
public static partial class MSDK
{
    public const int MSDK_TRUE = 1;
    public const int MSDK_FALSE = 0;

    public enum msdk_Status
    {
        MSDK_COMPLETED,
        MSDK_PENDING,
        MSDK_INIT_IN_PROGRESS,
        MSDK_INIT_FINISHED,
        MSDK_PURCHASE_IN_PROGRESS,
        MSDK_PURCHASE_FINISHED,
        MSDK_REQUEST_IN_PROGRESS,
        MSDK_REQUEST_FINISHED,
    }

    public enum msdk_Result
    {
        MSDK_SUCCESS = 0,
        MSDK_SUCCEED = MSDK_SUCCESS,
        MSDK_FAILED = 1,
    }

    public enum msdk_Mode
    {
        MSDK_MODE_PRODUCTION,
    }

    public enum msdk_LogLevel : uint
    {
    }

    public enum msdk_NetworkId
    {
        MSDK_SOCIALNETWORK_FACEBOOK,
        MN_SOCIAL,
    }

    public enum msdk_UserProfileDomain
    {
        MSDK_USER_PROFILE_DOMAIN_PRIVATE = 0,
        MSDK_USERPROFILE_DOMAIN_PRIVATE = MSDK_USER_PROFILE_DOMAIN_PRIVATE,
        MSDK_USER_PROFILE_DOMAIN_PUBLIC = 1,
    }

    public enum msdk_TransactionStatus
    {
        MSDK_FAILED,
        MSDK_PURCHASED,
        MSDK_RESTORED,
    }

    public enum msdk_ProductType
    {
        MSDK_PRODUCT_TYPE_CONSUMABLE,
        MSDK_PRODUCT_TYPE_NON_CONSUMABLE,
    }

    public enum MSDK_FACEBOOK_EVENT
    {
        MSDK_FACEBOOK_EVENT_ACTIVATE_APP,
        EVENT_TYPE_TUTORIAL_COMPLETION,
        EVENT_TYPE_ADD_TO_WISHLIST,
    }

    public enum MSDK_FACEBOOK_PARAM
    {
        PARAM_TYPE_CONTENT_ID,
        PARAM_TYPE_NUM_ITEMS,
        PARAM_TYPE_CURRENCY,
        PARAM_TYPE_CONTENT_TYPE,
        PARAM_TYPE_CONTENT_NAME,
    }

    /// <summary>Start-up settings handed to msdk_Init.</summary>
    public class msdk_InitializationFields
    {
        public msdk_Mode mode;
        public uint minLogLevel;
        public string sqliteKey;
        public IntPtr vm;
        public IntPtr androidActivity;
    }

    /// <summary>An account as shown in the account selection and merge windows.</summary>
    public class msdk_ProfileInfo
    {
    }

    /// <summary>The signed-in user of a social network.</summary>
    public class msdk_UserInfo
    {
        public string username;
    }

    /// <summary>A scheduled local notification and what was set on it.</summary>
    public class msdk_LocalNotification
    {
        public string body;
        public string title;
        public string icon;
        public uint fireTime;
    }

    /// <summary>An item of the store (catalogue entry, user holding or quantity in a trade).</summary>
    public struct msdk_StoreItem
    {
        public uint itemId;
        public uint amount;
        public string title;
        public string description;
        public Dictionary<string, string> args;
    }

    /// <summary>A promotion attached to a trade.</summary>
    public class msdk_StorePromo
    {
        public uint promoId;
        public string startDate;
        public string endDate;
        public string description;
        public uint percentageBonus;
        public uint percentageRebate;
    }

    /// <summary>The platform store product behind a real-money trade.</summary>
    public class msdk_IAPProduct
    {
        public string m_productIdentifier;
        public string m_localizedTitle;
        public string m_localizedDescription;
        public string m_formattedPrice;
        public string m_localCurrency;
        public string m_ubiTransactionId;
        public float m_price;
        public msdk_ProductType m_productType;
    }

    /// <summary>A real-money trade.</summary>
    public class msdk_PrimaryStoreItem
    {
        public uint itemId;
        public string icon;
        public msdk_StoreItem[] gettings = new msdk_StoreItem[0];
        public string[] categoryTags = new string[0];
        public msdk_StorePromo[] promos = new msdk_StorePromo[0];
        public Dictionary<string, string> args = new Dictionary<string, string>();
        public msdk_IAPProduct storePack;
    }

    /// <summary>A trade paid with an item the user holds.</summary>
    public class msdk_SecondaryStoreItem
    {
        public uint itemId;
        public string icon;
        public msdk_StoreItem[] gettings = new msdk_StoreItem[0];
        public string[] categoryTags = new string[0];
        public msdk_StorePromo[] promos = new msdk_StorePromo[0];
        public Dictionary<string, string> args = new Dictionary<string, string>();
        public msdk_StoreItem priceItem;
        public uint priceAmount;
    }

    /// <summary>The outcome of a real-money purchase.</summary>
    public struct msdk_PrimaryPurchaseResult
    {
        public msdk_TransactionStatus transactionStatus;
    }

    public delegate string UserProfile_MergeData(string saves);
    public delegate void UserProfile_DisplayAccountSelection(msdk_ProfileInfo currentProfile, msdk_ProfileInfo newProfile);
    public delegate void UserProfile_DisplayMergeAccounts(msdk_ProfileInfo currentProfile, msdk_ProfileInfo newProfile);
    public delegate void UserProfile_DisplayUnregisterAccount(msdk_ProfileInfo currentProfile);
}
