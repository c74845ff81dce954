/*
 * Keeps the player's analytics state and turns game events into Analytics calls. Most members are
 * properties that read and write PersistentData under a fixed key on every access, with a fallback
 * when nothing is stored, so counters and timestamps survive between sessions. Other values are
 * read live from the DataContainer models. Session and boss methods store snapshots that later
 * events subtract from, such as the play time saved at session start and the map time saved on a
 * boss defeat. Init must run after consumable data is loaded and before any report formats the
 * consumable usage array.
 */
using Data;
using BelroLix.Domain;
using UnityEngine;

namespace UI.Models
{
    public class TelemetryModel
    {
        public TelemetryModel(PersistentData persistentData, DataContainer dataContainer)
        {
            m_PersistentData = persistentData;
            m_DataContainer = dataContainer;
            m_AbsoluteStartTime = 0;
        }

        public void Init()
        {
            // Resizes the usage array to the loaded consumable data count. Labelling it in
            // SpecialIntegerArrayToString needs consumableModelList to be at least that long.
            consumablesUsedOnBoss = new int[m_DataContainer.consumableData.Count];
        }

        /// <summary>
        /// Each key string is the storage name of its property, so renaming one makes existing
        /// players read the fallback value instead of what they had saved.
        /// </summary>
        string gameLanguageKey = "telemetry_game_language_key";
        public string gameLanguage
        {
            // Until a value is stored, the getter falls back to the device language as read at the
            // time of the call.
            get { return m_PersistentData.GetValue(gameLanguageKey, MSDK.DeviceLanguageCode()); }
            set { m_PersistentData.SetValue(gameLanguageKey, value); }
        }

        string operatingSystemKey = "telemetry_operating_system_key";
        public string operatingSystem
        {
            get { return m_PersistentData.GetValue(operatingSystemKey, SystemInfo.operatingSystem); }
            set { m_PersistentData.SetValue(operatingSystemKey, value); }
        }

        string sessionNumberKey = "telemetry_session_number";
        public int sessionNumber
        {
            // Starts at 0 for a new player. StartSession increments it before reporting, so the
            // first session is reported as 1.
            get { return m_PersistentData.GetValue(sessionNumberKey, 0); }
            set { m_PersistentData.SetValue(sessionNumberKey, value); }
        }

        string userCountryKey = "telemetry_user_country_key";
        public string userCountry
        {
            get { return m_PersistentData.GetValue(userCountryKey, MSDK.DeviceCountryCode()); }
            set { m_PersistentData.SetValue(userCountryKey, value); }
        }

        string userLocalTimeKey = "telemetry_user_local_time_key";
        public System.DateTime userLocalTime
        {
            // The fallback is the current local time, evaluated again on each read while nothing
            // is stored.
            get { return m_PersistentData.GetValue(userLocalTimeKey, System.DateTime.Now); }
            set { m_PersistentData.SetValue(userLocalTimeKey, value); }
        }

        string maxMapKey = "telemetry_max_map_key";
        public int maxMap
        {
            get { return m_PersistentData.GetValue(maxMapKey, 0); }
            set { m_PersistentData.SetValue(maxMapKey, value); }
        }

        string packCollectionKey = "telemetry_pack_collection_key";
        public int packCollection
        {
            get { return m_PersistentData.GetValue(packCollectionKey, 0); }
            set { m_PersistentData.SetValue(packCollectionKey, value); }
        }

        string firstConnectionKey = "telemetry_first_connection_key";
        public System.DateTime firstConnection
        {
            // MinValue marks "never connected", and UpdateConnectionTelemetry relies on it to
            // write the first connection only once.
            get { return m_PersistentData.GetValue(firstConnectionKey, System.DateTime.MinValue); }
            set { m_PersistentData.SetValue(firstConnectionKey, value); }
        }

        string lastConnectionKey = "telemetry_last_connection_key";
        public System.DateTime lastConnection
        {
            get { return m_PersistentData.GetValue(lastConnectionKey, System.DateTime.MinValue); }
            set { m_PersistentData.SetValue(lastConnectionKey, value); }
        }

        string previousGlobalPlaytimeKey = "telemetry_previous_global_playtime_key";
        /// <summary>
        /// Holds the total play time snapshotted at session start, truncated to an int. EndSession
        /// subtracts it to get the session length.
        /// </summary>
        public int previousGlobalPlaytime
        {
            get { return m_PersistentData.GetValue(previousGlobalPlaytimeKey, 0); }
            set { m_PersistentData.SetValue(previousGlobalPlaytimeKey, value); }
        }

        string purchaseCurrencyKey = "telemetry_purchase_currency_key";
        public string purchaseCurrency
        {
            get { return m_PersistentData.GetValue(purchaseCurrencyKey, string.Empty); }
            set { m_PersistentData.SetValue(purchaseCurrencyKey, value); }
        }

        string purchaseMoneyKey = "telemetry_purchase_money_key";
        public float purchaseMoneySpent
        {
            get { return m_PersistentData.GetValue(purchaseMoneyKey, 0.0f); }
            set { m_PersistentData.SetValue(purchaseMoneyKey, value); }
        }

        string purchaseNameKey = "telemetry_purchase_name_key";
        public string purchaseName
        {
            get { return m_PersistentData.GetValue(purchaseNameKey, string.Empty); }
            set { m_PersistentData.SetValue(purchaseNameKey, value); }
        }

        string storeVisitsKey = "telemetry_store_visits_key";
        public int storeVisits
        {
            get { return m_PersistentData.GetValue(storeVisitsKey, 0); }
            set { m_PersistentData.SetValue(storeVisitsKey, value); }
        }

        string purchaseIDKey = "telemetry_purchase_id_key";
        public string purchaseID
        {
            get { return m_PersistentData.GetValue(purchaseIDKey, string.Empty); }
            set { m_PersistentData.SetValue(purchaseIDKey, value); }
        }

        string adZoneKey = "telemetry_ad_zone_key";
        public string adZone
        {
            get { return m_PersistentData.GetValue(adZoneKey, string.Empty); }
            set { m_PersistentData.SetValue(adZoneKey, value); }
        }

        string campaignIDKey = "telemetry_ad_campaign_id_key";
        public string campaignID
        {
            get { return m_PersistentData.GetValue(campaignIDKey, string.Empty); }
            set { m_PersistentData.SetValue(campaignIDKey, value); }
        }

        string isPayerKey = "telemetry_is_payer_key";
        public bool isPayer
        {
            get { return m_PersistentData.GetValue(isPayerKey, false); }
            set { m_PersistentData.SetValue(isPayerKey, value); }
        }

        string previousPageKey = "telemetry_previous_page_key";
        public string previousPage
        {
            get { return m_PersistentData.GetValue(previousPageKey, string.Empty); }
            set { m_PersistentData.SetValue(previousPageKey, value); }
        }

        string timeOfLastEncoreKey = "telemetry_time_of_last_encore";
        public int timeOfLastEncore
        {
            get { return m_PersistentData.GetValue(timeOfLastEncoreKey, 0); }
            set { m_PersistentData.SetValue(timeOfLastEncoreKey, value); }
        }

        string charactersPreviouslyUnlockedKey = "telemetry_characters_previously_unlocked_key";
        public string charactersPreviouslyUnlocked
        {
            get { return m_PersistentData.GetValue(charactersPreviouslyUnlockedKey, string.Empty); }
            set { m_PersistentData.SetValue(charactersPreviouslyUnlockedKey, value); }
        }

        string bossesPreviouslyDefeatedKey = "telemetry_bosses_previously_defeated";
        public string bossesPreviouslyDefeated
        {
            get { return m_PersistentData.GetValue(bossesPreviouslyDefeatedKey, string.Empty); }
            set { m_PersistentData.SetValue(bossesPreviouslyDefeatedKey, value); }
        }

        string mapTimeKey = "telemetry_map_time";
        public int mapTime
        {
            get { return m_PersistentData.GetValue(mapTimeKey, 0); }
            set { m_PersistentData.SetValue(mapTimeKey, value); }
        }

        string mapSoftCurrencyKey = "telemetry_map_soft_currency";
        public int mapSoftCurrency
        {
            get { return m_PersistentData.GetValue(mapSoftCurrencyKey, 0); }
            set { m_PersistentData.SetValue(mapSoftCurrencyKey, value); }
        }
        
        /// <summary>
        /// The m_ properties below are not stored: each read pulls the current value from the
        /// DataContainer models.
        /// </summary>
        int m_XP { get { return m_DataContainer.heroModel.level; } }
        int m_LastMap { get { return m_DataContainer.progressionModel.stageProgression; } }
        double m_GlobalPlayTime { get { return m_DataContainer.statTrackingModel[StatTrackingData.EStatType.TotalPlaytime]; } }
        double m_Encores { get { return m_DataContainer.statTrackingModel[StatTrackingData.EStatType.Encores]; } }
        /// <summary>
        /// Play time since the last StartSession. With 5000 recorded at start and 5600 now,
        /// EndSession reports 600. The start value was truncated, so any fractional part is added
        /// to the result.
        /// </summary>
        double m_DurationSeconds { get { return m_GlobalPlayTime - previousGlobalPlaytime; } }
        /// <summary>
        /// Subtracts m_AbsoluteStartTime, which the constructor sets to 0 and callers can
        /// overwrite. While it stays 0, this equals total play time.
        /// </summary>
        double m_PrePurchaseDurationSeconds { get { return m_GlobalPlayTime - m_AbsoluteStartTime; } }
        double m_PlayerGains { get { return m_DataContainer.statTrackingModel[StatTrackingData.EStatType.TotalCoinsCollected]; } }
        int m_TournamentRank {  get { return m_DataContainer.tournamentModel.playersPreviousTournamentRank; } }
        string m_Consumables
        {
            get
            {
                string returnString = string.Empty;
                // Walks every inventory slot and joins the names of occupied ones with commas,
                // skipping empty slots. Two filled slots out of four give "A, B", and an empty
                // inventory gives an empty string.
                for (int i = 0; i < m_DataContainer.inventoryModel.maxSlots; ++i)
                {
                    if (m_DataContainer.inventoryModel.GetConsumableInSlot(i) != null)
                    {
                        if (returnString != string.Empty)
                        {
                            returnString += ", ";
                        }

                        returnString += m_DataContainer.inventoryModel.GetConsumableInSlot(i).name;
                    }
                }

                return returnString;
            }
        }

        string m_SidekickLevels
        {
            get
            {
                string returnString = string.Empty;
                for (int i = 0; i < m_DataContainer.sidekickModelList.Count; ++i)
                {
                    if (returnString != string.Empty)
                    {
                        returnString += ", ";
                    }

                    // Each sidekick appears as "name: level", in list order, separated by commas.
                    returnString += m_DataContainer.sidekickModelList[i].heroName + ": " + m_DataContainer.sidekickModelList[i].level;
                }

                return returnString;
            }
        }

        /// <summary>
        /// Joins the array with commas. An empty type gives bare numbers. "skills" or "consumables"
        /// puts the name of model i in front of entry i, so [2, 0] as skills gives "NameA: 2,
        /// NameB: 0". Any other type appends nothing, and the separator check then keeps the result
        /// empty. The labelled forms index the model lists by array position, so those lists must
        /// be at least as long as the array.
        /// </summary>
        private string SpecialIntegerArrayToString(int[] myArray, string type)
        {
            string returnString = string.Empty;
            for (int i = 0; i < myArray.Length; ++i)
            {
                if (returnString != string.Empty)
                {
                    returnString += ", ";
                }

                if (type == string.Empty)
                {
                    returnString += myArray[i];
                }
                else if (type == "skills")
                {
                    returnString += m_DataContainer.skillModelList[i].skillName + ": " + myArray[i];
                }
                else if (type == "consumables")
                {
                    returnString += m_DataContainer.consumableModelList[i].m_ConsumableData.name + ": " + myArray[i];
                }
            }

            return returnString;
        }

        private string m_Currency
        {
            get
            {
                // Soft currency goes through NumberStringGenerator, while hard currency is
                // appended in its default string form.
                return "Soft Currency: " + NumberStringGenerator.GetString(m_DataContainer.currencyModel.softCurrency) +
                       ", Hard Currency: " + m_DataContainer.currencyModel.hardCurrency;
            }
        }

        public double m_AbsoluteStartTime;
        /// <summary>
        /// BossFightExited reports nothing while outcome holds "started". No method here changes
        /// it, so it only changes through direct assignment.
        /// </summary>
        public string outcome = "started";
        public string adOffer = string.Empty;
        public string adResult = string.Empty;
        public string currentEnemyName = string.Empty;
        /// <summary>
        /// Fixed at three entries, so formatting it as skills needs skillModelList to have at least
        /// three entries.
        /// </summary>
        public int[] skillsUsedOnBoss = new int[3];
        public int[] consumablesUsedOnBoss = new int[5];
        private PersistentData m_PersistentData;
        private DataContainer m_DataContainer;

        #region Telemetry Events
        public void PurchasePrimary(float amount, string currency, string itemName, string id, string title = "")
        {
            // The stored fields are updated before the call, so the first purchase reports a pack
            // count of 1 and the payer flag stays set for later events.
            isPayer = true;
            purchaseMoneySpent = amount;
            purchaseCurrency = currency;
            purchaseName = itemName;
            purchaseID = id;
            packCollection += 1;

            Analytics.InAppPurchase((int)(m_PrePurchaseDurationSeconds), m_LastMap.ToString(), purchaseCurrency, amount, itemName, packCollection, storeVisits, sessionNumber, purchaseID, m_XP, title);
        }

        /// <summary>
        /// Secondary purchases are reported as hard currency spent, with the type "consumable".
        /// </summary>
        public void PurchaseSecondary(int amount, string itemName)
        {
            HCSpent("consumable", itemName, amount);
        }

        public void UpdateConnectionTelemetry()
        {
            // Only the first call ever writes firstConnection; later calls update only
            // lastConnection. Both are in UTC.
            if (firstConnection == System.DateTime.MinValue)
            {
                firstConnection = System.DateTime.UtcNow;
            }

            lastConnection = System.DateTime.UtcNow;
        }

        public void StartSession()
        {
            gameLanguage = MSDK.DeviceLanguageCode();
            operatingSystem = SystemInfo.operatingSystem;
            // The ++ reads the stored count and writes the incremented value back, so the count
            // persists.
            ++sessionNumber;
            userCountry = MSDK.DeviceCountryCode();
            userLocalTime = System.DateTime.Now;
            // Play time is snapshotted before reporting so EndSession can compute this session's
            // length from it.
            previousGlobalPlaytime = (int)m_GlobalPlayTime;
            Analytics.StartSession(gameLanguage, (float)m_GlobalPlayTime, operatingSystem,
                NumberStringGenerator.GetString(m_PlayerGains), "NO", sessionNumber,
                userCountry, userLocalTime.ToString("yyyy-MM-ddTHH:mm:sszzz"), m_XP);
            // Each session start also sends the A/B test event, which carries an empty name and no
            // entries when the test was off.
            m_DataContainer.abTestingModel.SendABAnalEvent();
        }

        public void EndSession()
        {
            // Session end reports soft currency with plain ToString, unlike the formatted string
            // in m_Currency.
            Analytics.StopSession((float)m_GlobalPlayTime, (int)m_DurationSeconds, m_LastMap.ToString(), maxMap.ToString(), packCollection,
                m_DataContainer.currencyModel.softCurrency.ToString(), firstConnection.ToString("yyyy-MM-ddTHH:mm:sszzz"),
                lastConnection.ToString("yyyy-MM-ddTHH:mm:sszzz"), sessionNumber, m_XP);
        }

        public void Legal()
        {
            // Sends the event only while the stored popup value is 1, then sets it to 2, so it
            // does not fire again unless the key is set back to 1. The session number passed is
            // one more than the stored count.
            if (PlayerPrefs.HasKey("privacy_popup_key") && PlayerPrefs.GetInt("privacy_popup_key") == 1)
            {
                PlayerPrefs.SetInt("privacy_popup_key", 2);
                Analytics.Legal(sessionNumber + 1);
            }
        }

        public void CrossPromoUpdate()
        {
            // Cross promo events send an empty string and 0.0 in fixed positions, alongside the
            // stored ad zone and campaign.
            Analytics.CrossPromoShown(adZone, campaignID, string.Empty, 0.0f, isPayer, sessionNumber, m_XP);
        }

        public void CustomerSupport()
        {
            Analytics.CustomerSupport(isPayer, m_LastMap.ToString(), previousPage, sessionNumber, m_XP);
        }

        public void Encore()
        {
            // Reports the time since the previous encore before storing the current play time, so
            // the gap is measured against the earlier encore. For a first encore the stored value
            // is 0, so the gap equals total play time.
            Analytics.Encore(m_Encores, m_GlobalPlayTime - timeOfLastEncore, m_GlobalPlayTime, m_LastMap.ToString(), m_Consumables, m_Currency, sessionNumber, m_XP, m_SidekickLevels);
            timeOfLastEncore = (int)m_GlobalPlayTime;
        }

        public void BossFightExited()
        {
            if (outcome != "started")
            {
                // Map time is play time since the last boss defeat, as stored by BossDefeated. The
                // int cast applies to the play time before the subtraction.
                Analytics.BossExit(outcome, SpecialIntegerArrayToString(skillsUsedOnBoss, "skills"),
                    SpecialIntegerArrayToString(consumablesUsedOnBoss, "consumables"), m_Currency, m_Consumables,
                    m_LastMap, sessionNumber, m_XP, m_SidekickLevels, (int) m_GlobalPlayTime - mapTime);
            }
        }

        public void ElectiveAdvertisement()
        {
            Analytics.ElectiveAdvertisement(adOffer, adResult, (float)m_GlobalPlayTime, m_LastMap, m_Currency,
                m_Consumables, sessionNumber, m_XP, m_SidekickLevels);
        }

        public void InterstitialAdvertisement()
        {
            Analytics.InterstitialAdvertisement((float)m_GlobalPlayTime, m_LastMap, m_Currency, m_Consumables,
                sessionNumber, m_XP, m_SidekickLevels);
        }

        public void ContentUnlocked(string type, string name)
        {
            Analytics.ContentUnlocked(type, name, (float)m_GlobalPlayTime, m_LastMap, m_Currency, m_Consumables,
                sessionNumber, m_XP, m_SidekickLevels);
        }

        public void HCSpent(string type, string name, int cost)
        {
            Analytics.HCSpent(type, name, cost, (float)m_GlobalPlayTime, m_LastMap, m_Currency, m_Consumables, 
                sessionNumber, m_XP, m_SidekickLevels);
        }

        public void BossDefeated()
        {
            // Snapshots play time and total coins collected so later boss exits can measure time
            // spent on the current map.
            mapTime = (int) m_GlobalPlayTime;
            mapSoftCurrency = (int) m_PlayerGains;
            // Names are stored wrapped in dashes, so "Ogre" becomes "-Ogre-" and is not matched
            // inside "-BigOgre-". Only the first defeat of each name sends NewBossDefeated.
            if (!bossesPreviouslyDefeated.Contains("-" + currentEnemyName + "-"))
            {
                bossesPreviouslyDefeated += "-" + currentEnemyName + "-";
                Analytics.NewBossDefeated(currentEnemyName, SpecialIntegerArrayToString(skillsUsedOnBoss, "skills"), 
                    SpecialIntegerArrayToString(consumablesUsedOnBoss, "consumables"), (float)m_GlobalPlayTime, m_LastMap, m_Currency,
                    m_Consumables, sessionNumber, m_XP, m_SidekickLevels);
            }
        }

        public void TournamentStart()
        {
            Analytics.TournamentStart((float)m_GlobalPlayTime, m_LastMap, sessionNumber, m_XP, m_SidekickLevels,
                m_Currency, m_Consumables, SpecialIntegerArrayToString(consumablesUsedOnBoss, "consumables"), 
                SpecialIntegerArrayToString(skillsUsedOnBoss, "skills"));
        }

        public void TournamentClaimed()
        {
            // Claimed and leaderboard reports send the rank from the previous tournament, as held
            // by the tournament model.
            Analytics.TournamentClaimed((float)m_GlobalPlayTime, m_LastMap, sessionNumber, m_XP, m_SidekickLevels,
                m_Currency, m_Consumables, SpecialIntegerArrayToString(consumablesUsedOnBoss, "consumables"), m_TournamentRank);
        }

        public void TournamentLeaderboard()
        {
            Analytics.TournamentLeaderboard((float)m_GlobalPlayTime, m_LastMap, sessionNumber, m_XP, m_SidekickLevels,
                m_Currency, m_Consumables, SpecialIntegerArrayToString(consumablesUsedOnBoss, "consumables"), m_TournamentRank);
        }

        public void DailyStart(int numberOfTimesStarted)
        {
            Analytics.DailyStart((float)m_GlobalPlayTime, m_LastMap, sessionNumber, m_XP, m_SidekickLevels,
                m_Currency, m_Consumables, SpecialIntegerArrayToString(consumablesUsedOnBoss, "consumables"), numberOfTimesStarted);
        }

        public void DailyFled()
        {
            // Fled and failure reports include the current enemy name; completion reports do not.
            Analytics.DailyFled(currentEnemyName, (float)m_GlobalPlayTime, m_LastMap, sessionNumber, m_XP, m_SidekickLevels,
                m_Currency, m_Consumables, SpecialIntegerArrayToString(consumablesUsedOnBoss, "consumables"), SpecialIntegerArrayToString(skillsUsedOnBoss, "skills"));
        }

        public void DailyCompleted()
        {
            Analytics.DailyCompleted((float)m_GlobalPlayTime, m_LastMap, sessionNumber, m_XP, m_SidekickLevels,
                m_Currency, m_Consumables, SpecialIntegerArrayToString(consumablesUsedOnBoss, "consumables"), SpecialIntegerArrayToString(skillsUsedOnBoss, "skills"));
        }

        public void DailyFailed()
        {
            Analytics.DailyFailure(currentEnemyName, (float)m_GlobalPlayTime, m_LastMap, sessionNumber, m_XP, m_SidekickLevels,
                m_Currency, m_Consumables, SpecialIntegerArrayToString(consumablesUsedOnBoss, "consumables"), SpecialIntegerArrayToString(skillsUsedOnBoss, "skills"));
        }
        #endregion
    }
}
