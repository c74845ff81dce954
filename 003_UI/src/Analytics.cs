/*
 * Sends gameplay and monetization analytics events to the MSDK analytics layer through one static
 * method per event. Every sender follows the same pattern: it adds each named parameter under the
 * event's name with MSDK.Analytics_AddEventParameter, then calls MSDK.Analytics_SendEvent with
 * that same name, so parameters must be added before the send. Numbers and booleans become strings
 * through Convert.ToString, and strings pass through FixNullValues so that null is sent as an
 * empty string. InAppPurchase also reports to the Fb event calls and to MATSDK.MATBinding, and
 * StartSession tracks an Fb event after its send.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds no mutable state, only constant event names, so each call stands alone and depends only on
/// its arguments and on what MSDK keeps between the add and send calls.
/// </summary>
public static class Analytics
{
  /// <summary>
  /// Event names sent as the first argument of every MSDK call; the add and send calls for one
  /// event must use the same constant so the parameters and the send refer to the same event.
  /// Changing a value changes the event name the analytics backend receives.
  /// </summary>
  private const string k_StartSessionEventName = "01_START_SESSION"; //no spaces in the naming!!!
  private const string k_StopSessionEventName = "02_END_SESSION";
  private const string k_InAppPurchaseEventName = "03_IAP";
  private const string k_CrossPromoEventName = "04_CROSSPROMO";
  private const string k_CustomerSupportEventName = "05_CUSTOMER_SUPPORT";
  private const string k_LegalEventName = "06_LEGAL";
  private const string k_EncoreEventName = "07_ENCORE";
  /// <summary>
  /// BossExit sends under this value, so the event reaches analytics as "08_MAP_STOP" whatever the
  /// constant's name suggests.
  /// </summary>
  private const string k_BossExitEventName = "08_MAP_STOP";
  /// <summary>
  /// The interstitial and elective advertisement events share the 09 prefix and are told apart by
  /// the A and B suffix.
  /// </summary>
  private const string k_InterstitialAdvertisementEventName = "09A_ADVERTISEMENT_INTERSTITIAL";
  private const string k_ElectiveAdvertisementEventName = "09B_ADVERTISEMENT_ELECTIVE";
  private const string k_ContentUnlockedEventName = "10_CONTENT_UNLOCKED";
  private const string k_BossDefeatedEventName = "11_BOSS_DEFEATED";
  private const string k_HCSpentEventName = "12_HC_SPENT";
  private const string k_TournamentStartEventName = "22_TOURNAMENT_START";
  private const string k_TournamentClaimedEventName = "23_TOURNAMENT_CLAIMED";
  private const string k_TournamentLeaderboardEventName = "24_TOURNAMENT_LEADERBOARD";
  private const string k_DailyStartEventName = "25_DAILY_START";
  private const string k_DailyFledEventName = "26_DAILY_FLED";
  private const string k_DailyCompletedEventName = "27_DAILY_COMPLETED";
  private const string k_DailyFailureEventName = "28_DAILY_FAILURE";
  /// <summary>
  /// Unlike the other names this one has no numeric prefix; ABTestEvent is its only user.
  /// </summary>
  private const string k_ABTestEvent = "AB_TEST_EVENT";

    /// <summary>
    /// Reports the start of a session with nine parameters. Integer arguments such as sessionNb and
    /// xp are sent as plain decimal strings, e.g. 3 becomes "3"; string arguments that are null go
    /// out as empty strings.
    /// </summary>
    public static void StartSession(string language, float globalPlaytime, string operatingSystem, string playerGains, string startedFromPush, int sessionNb, string country, string date, int xp)
    {
        MSDK.Analytics_AddEventParameter(k_StartSessionEventName, "Game_Language", FixNullValues(language));
        // Convert.ToString on a float uses the current culture, so 90.5f is sent as "90.5" under a
        // culture with a dot separator and as "90,5" under one with a comma.
        MSDK.Analytics_AddEventParameter(k_StartSessionEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlaytime)));
        MSDK.Analytics_AddEventParameter(k_StartSessionEventName, "Operating_System", FixNullValues(operatingSystem));
        MSDK.Analytics_AddEventParameter(k_StartSessionEventName, "Player_Gains", FixNullValues(playerGains));
        MSDK.Analytics_AddEventParameter(k_StartSessionEventName, "Push_Impact", FixNullValues(startedFromPush));
        MSDK.Analytics_AddEventParameter(k_StartSessionEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_StartSessionEventName, "User_Country", FixNullValues(country));
        MSDK.Analytics_AddEventParameter(k_StartSessionEventName, "User_LocalTime", FixNullValues(date));
        MSDK.Analytics_AddEventParameter(k_StartSessionEventName, "XP", FixNullValues(Convert.ToString(xp)));

        // Sent only after all nine parameters are added; a parameter added after this line would
        // not be part of this send.
        MSDK.Analytics_SendEvent(k_StartSessionEventName, false);

        // Tracks the Fb event with no Fb parameters added in this method, after the MSDK event has
        // been sent.
        MSDK.Analytics_TrackFbEvent(MSDK.MSDK_FACEBOOK_EVENT.EVENT_TYPE_TUTORIAL_COMPLETION);
    }

    /// <summary>
    /// Reports the end of a session with ten parameters. lastMap and maxMap are strings here and go
    /// through FixNullValues only, while playerCoins and the two connection values are also passed
    /// as caller-formatted strings.
    /// </summary>
    public static void StopSession(float globalPlaytime, int duration, string lastMap, string maxMap, float packCollection, string playerCoins, string playerFirstConnection, string playerLastConnection, int sessionNb, int xp)
    {
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlaytime)));
        // duration is an int, so the value is a whole number string such as "125" with no decimal
        // part.
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "Duration", FixNullValues(Convert.ToString(duration)));
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "Last_Map", FixNullValues(lastMap));
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "Max_Map", FixNullValues(maxMap));
        // packCollection is a float here, so it follows the culture-dependent float formatting;
        // InAppPurchase takes the same key as an int.
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "Pack_Collection", FixNullValues(Convert.ToString(packCollection)));
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "Player_Coins", FixNullValues(playerCoins));
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "Player_First_Connection", FixNullValues(playerFirstConnection));
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "Player_Last_Connection", FixNullValues(playerLastConnection));
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_StopSessionEventName, "XP", FixNullValues(Convert.ToString(xp)));

        MSDK.Analytics_SendEvent(k_StopSessionEventName, false);
    }
    
    /// <summary>
    /// Reports a purchase to three sinks in order: the MSDK event with ten parameters, an Fb event
    /// with five Fb parameters, and MATSDK.MATBinding.MeasureIAP. The title argument is not part of
    /// the MSDK event and is used only by the Fb and MATBinding calls.
    /// </summary>
    public static void InAppPurchase(int duration, string lastMap, string moneyCurrency, float amountSpent, string purchasedObjectId, int packCollection, int storeVisits, int sessionNb, string transactionId, int xp, string title)
    {
        // The duration argument is sent under the key "Seconds_From_App_Start", so callers must
        // pass that measure in this parameter.
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "Seconds_From_App_Start", FixNullValues(Convert.ToString(duration)));
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "Last_Map", FixNullValues(lastMap));
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "Money_Currency", FixNullValues(moneyCurrency));
        // amountSpent is converted with the current culture, e.g. 1.5f becomes "1.5" or "1,5",
        // while the MeasureIAP call below receives the raw float.
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "Money_IAP", FixNullValues(Convert.ToString(amountSpent)));
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "Object_ID", FixNullValues(purchasedObjectId));
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "Pack_Collection", FixNullValues(Convert.ToString(packCollection)));
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "PStore_Visits", FixNullValues(Convert.ToString(storeVisits)));
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        // A null transactionId is sent as an empty string rather than skipped, so the key is
        // always present on the event.
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "Transaction_ID", FixNullValues(transactionId));
        MSDK.Analytics_AddEventParameter(k_InAppPurchaseEventName, "XP", FixNullValues(Convert.ToString(xp)));

        // This send closes the MSDK event before any Fb parameters are added, so the two groups of
        // calls do not share parameters.
        MSDK.Analytics_SendEvent(k_InAppPurchaseEventName, false);


        // Fb parameters are added under EVENT_TYPE_ADD_TO_WISHLIST and must all be in place before
        // TrackFbEvent on that same event type.
        MSDK.Analytics_AddParamFbString(MSDK.MSDK_FACEBOOK_EVENT.EVENT_TYPE_ADD_TO_WISHLIST, MSDK.MSDK_FACEBOOK_PARAM.PARAM_TYPE_CONTENT_ID, FixNullValues(purchasedObjectId));
        // The item count is always 1, one call per purchase, whatever was bought.
        MSDK.Analytics_AddParamFbInt(MSDK.MSDK_FACEBOOK_EVENT.EVENT_TYPE_ADD_TO_WISHLIST, MSDK.MSDK_FACEBOOK_PARAM.PARAM_TYPE_NUM_ITEMS, 1);
        MSDK.Analytics_AddParamFbString(MSDK.MSDK_FACEBOOK_EVENT.EVENT_TYPE_ADD_TO_WISHLIST, MSDK.MSDK_FACEBOOK_PARAM.PARAM_TYPE_CURRENCY, FixNullValues(moneyCurrency));
        // The content type is the fixed string "PRODUCT" for every purchase.
        MSDK.Analytics_AddParamFbString(MSDK.MSDK_FACEBOOK_EVENT.EVENT_TYPE_ADD_TO_WISHLIST, MSDK.MSDK_FACEBOOK_PARAM.PARAM_TYPE_CONTENT_TYPE, "PRODUCT");
        // The title may be null from the caller; FixNullValues turns it into an empty content
        // name.
        MSDK.Analytics_AddParamFbString(MSDK.MSDK_FACEBOOK_EVENT.EVENT_TYPE_ADD_TO_WISHLIST, MSDK.MSDK_FACEBOOK_PARAM.PARAM_TYPE_CONTENT_NAME, FixNullValues(title));

        // Tracks the Fb event after its five parameters are added.
        MSDK.Analytics_TrackFbEvent(MSDK.MSDK_FACEBOOK_EVENT.EVENT_TYPE_ADD_TO_WISHLIST);

        // Both strings are null-safe through FixNullValues, the amount is passed as the float
        // itself, and the quantity is fixed at 1 to match the Fb item count above.
        MATSDK.MATBinding.MeasureIAP(FixNullValues(title), FixNullValues(moneyCurrency), amountSpent, 1);
    }

    /// <summary>
    /// Reports a cross-promotion display with seven parameters, including the player's purchase
    /// total and payer flag.
    /// </summary>
    public static void CrossPromoShown(string adZone, string campaignId, string adFormat, float inAppPurchaseSpent, bool isPayer, int sessionNb, int xp)
    {
        MSDK.Analytics_AddEventParameter(k_CrossPromoEventName, "Ad_zone", FixNullValues(adZone));
        MSDK.Analytics_AddEventParameter(k_CrossPromoEventName, "Campaign_id", FixNullValues(campaignId));
        MSDK.Analytics_AddEventParameter(k_CrossPromoEventName, "Format", FixNullValues(adFormat));
        // The float total is culture-formatted, so 0f becomes "0" and 12.5f becomes "12.5" under a
        // dot-separator culture.
        MSDK.Analytics_AddEventParameter(k_CrossPromoEventName, "inAppPurchaseSpent", FixNullValues(Convert.ToString(inAppPurchaseSpent)));
        // Convert.ToString on a bool gives "True" or "False", with a capital first letter.
        MSDK.Analytics_AddEventParameter(k_CrossPromoEventName, "IsPayer", FixNullValues(Convert.ToString(isPayer)));
        MSDK.Analytics_AddEventParameter(k_CrossPromoEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_CrossPromoEventName, "XP", FixNullValues(Convert.ToString(xp)));

        MSDK.Analytics_SendEvent(k_CrossPromoEventName, false);
    }

    /// <summary>
    /// Reports a customer support visit with five parameters; isPayer is sent as "True" or "False".
    /// </summary>
    public static void CustomerSupport(bool isPayer, string lastMap, string prevPage, int sessionNb, int xp)
    {
        MSDK.Analytics_AddEventParameter(k_CustomerSupportEventName, "IsPayer", FixNullValues(Convert.ToString(isPayer)));
        MSDK.Analytics_AddEventParameter(k_CustomerSupportEventName, "Last_Map", FixNullValues(lastMap));
        // prevPage is a caller string; null is sent as an empty string.
        MSDK.Analytics_AddEventParameter(k_CustomerSupportEventName, "Page_Previous", FixNullValues(prevPage));
        MSDK.Analytics_AddEventParameter(k_CustomerSupportEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_CustomerSupportEventName, "XP", FixNullValues(Convert.ToString(xp)));

        MSDK.Analytics_SendEvent(k_CustomerSupportEventName, false);
    }

    /// <summary>
    /// Reports a legal screen visit with the session number as its only parameter.
    /// </summary>
    public static void Legal(int sessionNb)
    {
        MSDK.Analytics_AddEventParameter(k_LegalEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));

        MSDK.Analytics_SendEvent(k_LegalEventName, false);
    }

    /// <summary>
    /// Reports an encore with nine parameters. The counters and play time are doubles, unlike the
    /// float play time in other events, so Convert.ToString(double) formats them, e.g. 3.0 becomes
    /// "3" and 12.5 becomes "12.5" under a dot-separator culture.
    /// </summary>
    public static void Encore(double totalEncores, double timeSinceLastEncore, double globalPlayTime, string lastMap, string consumablesInInventory, string currency, int sessionNb, int xp, string sidekickLevels)
    {
        // totalEncores is a double, so a whole count is sent without a decimal part, e.g. 4.0
        // becomes "4".
        MSDK.Analytics_AddEventParameter(k_EncoreEventName, "Total_Encores", FixNullValues(Convert.ToString(totalEncores)));
        MSDK.Analytics_AddEventParameter(k_EncoreEventName, "Time_Since_Last_Encore", FixNullValues(Convert.ToString(timeSinceLastEncore)));
        MSDK.Analytics_AddEventParameter(k_EncoreEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_EncoreEventName, "Last_Map", FixNullValues(lastMap));
        // consumablesInInventory and the other inventory and level values are strings built by the
        // caller and sent unchanged apart from the null check.
        MSDK.Analytics_AddEventParameter(k_EncoreEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_EncoreEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_EncoreEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_EncoreEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_EncoreEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));

        MSDK.Analytics_SendEvent(k_EncoreEventName, false);
    }

    /// <summary>
    /// Reports leaving a map under the "08_MAP_STOP" name with ten parameters. Here lastMap is an
    /// int, so map 12 is sent as "12", whereas StopSession and InAppPurchase take it as a caller
    /// string.
    /// </summary>
    public static void BossExit(string outcome, string skillsUsed, string consumablesUsed, string currency, string consumablesInInventory, int lastMap, int sessionNb, int xp, string sidekickLevels, int mapTime)
    {
        // The outcome argument is sent under the key "Reason_For_Stop".
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "Reason_For_Stop", FixNullValues(outcome));
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "Skills_Used", FixNullValues(skillsUsed));
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "Consumables_Used", FixNullValues(consumablesUsed));
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));
        // mapTime is an int, so the time spent is sent as a whole number string.
        MSDK.Analytics_AddEventParameter(k_BossExitEventName, "Map_Time_Spent", FixNullValues(Convert.ToString(mapTime)));

        MSDK.Analytics_SendEvent(k_BossExitEventName, false);
    }

    /// <summary>
    /// Reports an interstitial advertisement with seven parameters describing the player's state at
    /// that moment.
    /// </summary>
    public static void InterstitialAdvertisement(float globalPlayTime, int lastMap, string currency, string consumablesInInventory, int sessionNb, int xp, string sidekickLevels)
    {
        MSDK.Analytics_AddEventParameter(k_InterstitialAdvertisementEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_InterstitialAdvertisementEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_InterstitialAdvertisementEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_InterstitialAdvertisementEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_InterstitialAdvertisementEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_InterstitialAdvertisementEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_InterstitialAdvertisementEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));

        MSDK.Analytics_SendEvent(k_InterstitialAdvertisementEventName, false);
    }

    /// <summary>
    /// Reports an elective advertisement with nine parameters; the first two say what reward was
    /// offered and whether it was accepted.
    /// </summary>
    public static void ElectiveAdvertisement(string offer, string accepted, float globalPlayTime, int lastMap, string currency, string consumablesInInventory, int sessionNb, int xp, string sidekickLevels)
    {
        MSDK.Analytics_AddEventParameter(k_ElectiveAdvertisementEventName, "Reward_Offered", FixNullValues(offer));
        // accepted is a string, not a bool, so the sent value is whatever text the caller chose,
        // or empty when null.
        MSDK.Analytics_AddEventParameter(k_ElectiveAdvertisementEventName, "Reward_Accepted", FixNullValues(accepted));
        MSDK.Analytics_AddEventParameter(k_ElectiveAdvertisementEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_ElectiveAdvertisementEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_ElectiveAdvertisementEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_ElectiveAdvertisementEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_ElectiveAdvertisementEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_ElectiveAdvertisementEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_ElectiveAdvertisementEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));

        MSDK.Analytics_SendEvent(k_ElectiveAdvertisementEventName, false);
    }

    /// <summary>
    /// Reports an unlock with nine parameters; type and name identify the content and use the same
    /// keys as HCSpent.
    /// </summary>
    public static void ContentUnlocked(string type, string name, float globalPlayTime, int lastMap, string currency, string consumablesInInventory, int sessionNb, int xp, string sidekickLevels)
    {
        MSDK.Analytics_AddEventParameter(k_ContentUnlockedEventName, "Content_Type", FixNullValues(type));
        MSDK.Analytics_AddEventParameter(k_ContentUnlockedEventName, "Content_Name", FixNullValues(name));
        MSDK.Analytics_AddEventParameter(k_ContentUnlockedEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_ContentUnlockedEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_ContentUnlockedEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_ContentUnlockedEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_ContentUnlockedEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_ContentUnlockedEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_ContentUnlockedEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));

        MSDK.Analytics_SendEvent(k_ContentUnlockedEventName, false);
    }

    /// <summary>
    /// Reports a boss defeat with ten parameters, including the skills and consumables used in the
    /// fight.
    /// </summary>
    public static void NewBossDefeated(string name, string skillsUsed, string consumablesUsed, float globalPlayTime, int lastMap, string currency, string consumablesInInventory, int sessionNb, int xp, string sidekickLevels)
    {
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "Boss_Name", FixNullValues(name));
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "Skills_Used", FixNullValues(skillsUsed));
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "Consumables_Used", FixNullValues(consumablesUsed));
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_BossDefeatedEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));

        MSDK.Analytics_SendEvent(k_BossDefeatedEventName, false);
    }

    /// <summary>
    /// Reports a spend of HC with ten parameters; it shares the Content_Type and Content_Name keys
    /// with ContentUnlocked and adds the cost.
    /// </summary>
    public static void HCSpent(string type, string name, int cost, float globalPlayTime, int lastMap, string currency, string consumablesInInventory, int sessionNb, int xp, string sidekickLevels)
    {
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "Content_Type", FixNullValues(type));
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "Content_Name", FixNullValues(name));
        // cost is an int, so a price of 50 is sent as "50".
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "HC_Cost", FixNullValues(Convert.ToString(cost)));
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_HCSpentEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));

        MSDK.Analytics_SendEvent(k_HCSpentEventName, false);
    }

    /// <summary>
    /// Reports the start of a tournament with nine parameters; its keys match DailyCompleted
    /// exactly and only the event name differs.
    /// </summary>
    public static void TournamentStart(float globalPlayTime, int lastMap, int sessionNb, int xp, string sidekickLevels, string currency, string consumablesInInventory, string consumablesUsed, string skillsUsed)
    {
        MSDK.Analytics_AddEventParameter(k_TournamentStartEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_TournamentStartEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_TournamentStartEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_TournamentStartEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_TournamentStartEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));
        MSDK.Analytics_AddEventParameter(k_TournamentStartEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_TournamentStartEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_TournamentStartEventName, "Consumables_Used", FixNullValues(consumablesUsed));
        MSDK.Analytics_AddEventParameter(k_TournamentStartEventName, "Skills_Used", FixNullValues(skillsUsed));

        MSDK.Analytics_SendEvent(k_TournamentStartEventName, false);
    }

    /// <summary>
    /// Reports a tournament claim with nine parameters; it shares its keys with
    /// TournamentLeaderboard and differs from TournamentStart only by sending Tournament_Rank
    /// instead of Skills_Used.
    /// </summary>
    public static void TournamentClaimed(float globalPlayTime, int lastMap, int sessionNb, int xp, string sidekickLevels, string currency, string consumablesInInventory, string consumablesUsed, int tournamentRank)
    {
        MSDK.Analytics_AddEventParameter(k_TournamentClaimedEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_TournamentClaimedEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_TournamentClaimedEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_TournamentClaimedEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_TournamentClaimedEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));
        MSDK.Analytics_AddEventParameter(k_TournamentClaimedEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_TournamentClaimedEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_TournamentClaimedEventName, "Consumables_Used", FixNullValues(consumablesUsed));
        // tournamentRank is an int sent as a decimal string, e.g. rank 7 becomes "7".
        MSDK.Analytics_AddEventParameter(k_TournamentClaimedEventName, "Tournament_Rank", FixNullValues(Convert.ToString(tournamentRank)));

        MSDK.Analytics_SendEvent(k_TournamentClaimedEventName, false);
    }

    /// <summary>
    /// Sends the same nine keys as TournamentClaimed under its own event name, so the two events
    /// can be compared key by key.
    /// </summary>
    public static void TournamentLeaderboard(float globalPlayTime, int lastMap, int sessionNb, int xp, string sidekickLevels, string currency, string consumablesInInventory, string consumablesUsed, int tournamentRank)
    {
        MSDK.Analytics_AddEventParameter(k_TournamentLeaderboardEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_TournamentLeaderboardEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_TournamentLeaderboardEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_TournamentLeaderboardEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_TournamentLeaderboardEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));
        MSDK.Analytics_AddEventParameter(k_TournamentLeaderboardEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_TournamentLeaderboardEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_TournamentLeaderboardEventName, "Consumables_Used", FixNullValues(consumablesUsed));
        MSDK.Analytics_AddEventParameter(k_TournamentLeaderboardEventName, "Tournament_Rank", FixNullValues(Convert.ToString(tournamentRank)));

        MSDK.Analytics_SendEvent(k_TournamentLeaderboardEventName, false);
    }

    /// <summary>
    /// Reports the start of a daily challenge with nine parameters, ending with the attempt count.
    /// </summary>
    public static void DailyStart(float globalPlayTime, int lastMap, int sessionNb, int xp, string sidekickLevels, string currency, string consumablesInInventory, string consumablesUsed, int dailyAttempts)
    {
        MSDK.Analytics_AddEventParameter(k_DailyStartEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_DailyStartEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_DailyStartEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_DailyStartEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_DailyStartEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));
        MSDK.Analytics_AddEventParameter(k_DailyStartEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_DailyStartEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_DailyStartEventName, "Consumables_Used", FixNullValues(consumablesUsed));
        // dailyAttempts is an int, so 0 is sent as "0" rather than left out.
        MSDK.Analytics_AddEventParameter(k_DailyStartEventName, "Daily_Attempts", FixNullValues(Convert.ToString(dailyAttempts)));

        MSDK.Analytics_SendEvent(k_DailyStartEventName, false);
    }

    /// <summary>
    /// Reports fleeing a daily challenge with ten parameters; its keys are the same as
    /// DailyFailure's and only the event name differs.
    /// </summary>
    public static void DailyFled(string bossName, float globalPlayTime, int lastMap, int sessionNb, int xp, string sidekickLevels, string currency, string consumablesInInventory, string consumablesUsed, string skillsUsed)
    {
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "Boss_Name", FixNullValues(bossName));
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "Consumables_Used", FixNullValues(consumablesUsed));
        MSDK.Analytics_AddEventParameter(k_DailyFledEventName, "Skills_Used", FixNullValues(skillsUsed));

        MSDK.Analytics_SendEvent(k_DailyFledEventName, false);
    }

    /// <summary>
    /// Reports completing a daily challenge with nine parameters; unlike DailyFled and DailyFailure
    /// it sends no Boss_Name.
    /// </summary>
    public static void DailyCompleted(float globalPlayTime, int lastMap, int sessionNb, int xp, string sidekickLevels, string currency, string consumablesInInventory, string consumablesUsed, string skillsUsed)
    {
        MSDK.Analytics_AddEventParameter(k_DailyCompletedEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_DailyCompletedEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_DailyCompletedEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_DailyCompletedEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_DailyCompletedEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));
        MSDK.Analytics_AddEventParameter(k_DailyCompletedEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_DailyCompletedEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_DailyCompletedEventName, "Consumables_Used", FixNullValues(consumablesUsed));
        MSDK.Analytics_AddEventParameter(k_DailyCompletedEventName, "Skills_Used", FixNullValues(skillsUsed));

        MSDK.Analytics_SendEvent(k_DailyCompletedEventName, false);
    }

    /// <summary>
    /// Reports failing a daily challenge with the same ten keys as DailyFled, starting with the
    /// boss name.
    /// </summary>
    public static void DailyFailure(string bossName, float globalPlayTime, int lastMap, int sessionNb, int xp, string sidekickLevels, string currency, string consumablesInInventory, string consumablesUsed, string skillsUsed)
    {
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "Boss_Name", FixNullValues(bossName));
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "Global_Playtime", FixNullValues(Convert.ToString(globalPlayTime)));
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "Last_Map", FixNullValues(Convert.ToString(lastMap)));
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "Session_nb", FixNullValues(Convert.ToString(sessionNb)));
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "XP", FixNullValues(Convert.ToString(xp)));
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "Sidekick_Levels", FixNullValues(sidekickLevels));
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "Currency", FixNullValues(currency));
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "Consumables_In_Inventory", FixNullValues(consumablesInInventory));
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "Consumables_Used", FixNullValues(consumablesUsed));
        MSDK.Analytics_AddEventParameter(k_DailyFailureEventName, "Skills_Used", FixNullValues(skillsUsed));

        MSDK.Analytics_SendEvent(k_DailyFailureEventName, false);
    }

    /// <summary>
    /// Sends one A/B test event whose keys come from the caller's dictionary instead of being
    /// fixed. abParams must not be null, since the Count check would throw before anything is sent.
    /// </summary>
    public static void ABTestEvent(string testName, Dictionary<string, string> abParams)
    {
        // An empty dictionary sends nothing at all, not even the test name; with two entries the
        // event carries three parameters, "name" plus both keys.
        if (abParams.Count > 0)
        {
            // testName and the dictionary values are passed to MSDK as given, without
            // FixNullValues.
            MSDK.Analytics_AddEventParameter(k_ABTestEvent, "name", testName);

            // Parameters are added in the dictionary's enumeration order; Dictionary does not
            // guarantee that order, so nothing should depend on it.
            foreach (string key in abParams.Keys) 
            {
                // Each key becomes a parameter name; since dictionary keys are unique, no
                // parameter is added twice from this loop.
                MSDK.Analytics_AddEventParameter(k_ABTestEvent, key, abParams[key]);
            }

            // Sent once after the name and all dictionary entries are added.
            MSDK.Analytics_SendEvent(k_ABTestEvent, false);
        }
    }

  /// <summary>
  /// Turns a null string into string.Empty and returns any other string, including an empty one,
  /// unchanged. Convert.ToString on the int, float, double and bool arguments above never returns
  /// null, so for those calls the value passes through as is; only the raw string arguments can be
  /// changed here.
  /// </summary>
  private static string FixNullValues(string myVal)
  {
    if (myVal == null)
    {
      myVal = string.Empty;
    }

    return myVal;
  }
}
