/*
 * Tracks one hero variation's locked or unlocked state and applies its combat buff to the hero and
 * sidekicks. The unlock and seen flags live in persistent data under fixed keys, so each property
 * read or write goes through that store. A variation unlocks in one of three ways: at once for a
 * zero threshold, on a stage or fan count, or by a hard-currency purchase whose price and store
 * item are looked up in the store data when the model is built. Each unlock goes through
 * UnlockVariation, which sets the flag, adds the buff and queues the unlock callback.
 */
using System.Collections.Generic;
using Data;
using BelroLix.Domain;
using BelroLix.Houston.DataModel;
using Scripts;
using Assets.Scripts.Online.Controllers;

namespace UI.Models {
    public class VariationModel {

        public delegate void OnVariationUnlocked(VariationModel model);

        // =========================== PUBLIC MEMBER VARIABLES =====================

        public OnVariationUnlocked onVariationUnlocked = null;

        // =========================== PRIVATE MEMBER VARIABLES ====================

        private DataContainer m_DataContainer = null;

        private ViewUpdateEvents m_UpdateEvents = null;

        private PersistentData m_PersistentData = null;

        private HeroVariationData m_VariationData;

        private IOnlineController m_OnlineService;

        private int m_UnlockHCRequired = 0;

        private uint m_StoreItemId;

        /// <summary>
        /// Persistent-data key for the unlock flag; each instance passes the same key to its
        /// PersistentData.
        /// </summary>
        private string unlockKey = "variation_is_unlocked";

        private string hasBeenEquippedKey = "variation_has_been_equipped";

        // =========================== ACCESSORS ===================================

        private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }

        private HeroModel m_HeroModel { get { return m_DataContainer.heroModel; } }

        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }

        private CurrencyModel m_CurrencyModel { get { return m_DataContainer.currencyModel; } }

        private StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }

        public HeroVariationData variationData { get { return m_VariationData; } }

        public int unlockHCRequired { get { return m_UnlockHCRequired; } }

        /// <summary>
        /// A false-to-true write sends telemetry and bumps the outfits stat, but not for a free
        /// unlock: non-currency variations need a threshold above 0, and currency ones need a price
        /// above 0. Writing false, or true when already true, only stores the value.
        /// </summary>
        public bool unlocked { get { return m_PersistentData.GetValue(unlockKey, false); } private set {
                if(value && !unlocked) {
                    if(m_VariationData.unlockCriteria != HeroVariationData.EUnlockCriteria.HardCurrency) {
                        if(m_VariationData.unlockThreshold > 0) {
                            m_DataContainer.telemetryModel.ContentUnlocked("customization", variationData.name);
                            m_StatTrackingModel[StatTrackingData.EStatType.OutfitsCollected]++;
                        }
                    } else if(m_UnlockHCRequired > 0) {
                        m_DataContainer.telemetryModel.ContentUnlocked("customization", variationData.name);
                        m_DataContainer.telemetryModel.HCSpent("customization", variationData.name, m_VariationData.unlockThreshold);
                        m_StatTrackingModel[StatTrackingData.EStatType.OutfitsCollected]++;
                    }
                }
                m_PersistentData.SetValue(unlockKey, value);
            } }

        /// <summary>
        /// Setting true also refreshes the call-to-action notifications, before the new value is
        /// stored.
        /// </summary>
        public bool hasBeenSeen { get { return m_PersistentData.GetValue(hasBeenEquippedKey, false); } set {
                if(value) {
                    m_DataContainer.callToActionModel.UpdateNotifications();
                }
                m_PersistentData.SetValue(hasBeenEquippedKey, value);
            } }

        /// <summary>
        /// Currency variations notify while still locked, affordable and unseen; for example a
        /// price of 50 with 60 held gives true. Other variations notify once unlocked and not yet
        /// seen. Reading this calls CanAfford, which can clear hasBeenSeen.
        /// </summary>
        public bool shouldNotify { get { return m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrency ? !unlocked && CanAfford() && !hasBeenSeen : unlocked && !hasBeenSeen; } }

        // ================================== PUBLIC METHODS =======================

        public VariationModel(HeroVariationData data, DataContainer dataContainer, ViewUpdateEvents updateEvents, PersistentData persistentData, IOnlineController onlineService) {
            m_DataContainer = dataContainer;

            m_UpdateEvents = updateEvents;

            m_PersistentData = persistentData;

            m_VariationData = data;

            m_OnlineService = onlineService;

            StoreData storeData;

            // Finds the store trade for this variation: the first secondary trade whose first item
            // has the unlock tag among its parameter values. If none matches, the price stays 0,
            // so purchase and CanAfford both refuse.
            if(data.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrency) {
                storeData = m_OnlineService.GetStoreData(System.DateTime.UtcNow);

                StoreData.SecondaryTrade _secondaryTrade = null;
                StoreData.Item _item = null;

                foreach(StoreData.SecondaryTrade secondaryTrade in storeData.database.m_secondaryTradeDict.Values) {
                    StoreData.Item item = storeData.database.m_itemDict[secondaryTrade.gettings[0].itemId];
                    if(item.paramDict.ContainsValue(m_VariationData.unlockHoustonTagForHC)) {
                        _secondaryTrade = secondaryTrade;
                        _item = item;
                        break;
                    }
                }

                if(_secondaryTrade != null) {
                    // The trade cost is cast to int to become the price; the item id is kept for
                    // crediting and for RestorePurchases.
                    m_UnlockHCRequired = (int)_secondaryTrade.cost.quantity;
                    m_StoreItemId = _item.id;
                }
            }

            // Stage unlocks are event driven, so only these models subscribe to stage changes.
            if(data.unlockCriteria == HeroVariationData.EUnlockCriteria.StageCount) {
                m_ProgressionModel.onStageChanged += OnStageChange;
            }
        }

        /// <summary>
        /// Call once per model: an already unlocked variation adds its buff here, so a second call
        /// adds it again.
        /// </summary>
        public void Init() {
            if(!unlocked) {
                // A zero threshold unlocks a non-currency variation at once and marks it seen, so
                // no notification is raised.
                if(m_VariationData.unlockThreshold == 0 && m_VariationData.unlockCriteria != HeroVariationData.EUnlockCriteria.HardCurrency) {
                    UnlockVariation();
                    hasBeenSeen = true;
                } else if(m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.FanCount && m_ProgressionModel.prestigePoints >= m_VariationData.unlockThreshold) {
                    UnlockVariation();
                }
            } else {
                ApplyBuff();
            }
        }

        private void OnStageChange(int stage) {
            if(!unlocked && m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.StageCount && stage >= m_VariationData.unlockThreshold) {
                UnlockVariation();
            }
        }

        /// <summary>
        /// The store item is credited first, and currency is subtracted and the variation unlocked
        /// only if that succeeds. With a price of 50 and 60 held, 10 remains.
        /// </summary>
        public void PurchaseWithHardCurrency() {
            if(!unlocked && m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrency && m_CurrencyModel.hardCurrency >= m_UnlockHCRequired && m_UnlockHCRequired > 0) {
                UserItem item = new UserItem();
                item.id = m_StoreItemId;
                item.amount = 1;
                if (m_OnlineService.CreditStoreItem(item, true)) {
                    m_CurrencyModel.SubtractHardCurrency(m_UnlockHCRequired);
                    UnlockVariation();
                }
            }
        }

        /// <summary>
        /// Returns true only for a locked currency variation with a known price that the player can
        /// pay. Any other outcome also writes hasBeenSeen as false.
        /// </summary>
        public bool CanAfford() {
            if(!unlocked && m_VariationData.unlockCriteria == HeroVariationData.EUnlockCriteria.HardCurrency && m_CurrencyModel.hardCurrency >= m_UnlockHCRequired && m_UnlockHCRequired > 0) {
                return true;
            }
            hasBeenSeen = false;
            return false;
        }

        /// <summary>
        /// Unlocks if any restored item has this model's store item id, which stays 0 unless the
        /// constructor found a matching trade.
        /// </summary>
        public void RestorePurchases(List<UserItem> userItems) {
            int index = userItems.FindIndex(x => x.id == m_StoreItemId);
            if (index >= 0) {
                UnlockVariation();
            }
        }

        /// <summary>
        /// There is no unlocked check here, so ApplyBuff runs on every call.
        /// </summary>
        public void UnlockVariation() {
            unlocked = true;
            ApplyBuff();
            
            if(onVariationUnlocked != null) {
                // The callback is queued on the update events rather than called directly, and it
                // reads onVariationUnlocked when the queued event runs.
                m_UpdateEvents.AddEvent(delegate { onVariationUnlocked(this); });
            }
        }

        /// <summary>
        /// Adds buffAmount to the matching stat. The damage buff also goes to each sidekick in the
        /// list at call time. Other buff values change nothing.
        /// </summary>
        public void ApplyBuff() {
            switch(m_VariationData.variationBuff) {
                case HeroVariationData.EVariationBuff.ExtaDamage:
                    m_HeroModel.damageMultiplier += m_VariationData.buffAmount;
                    m_SidekickModelList.ForEach(x => x.damageMultiplier += m_VariationData.buffAmount);
                    break;

                case HeroVariationData.EVariationBuff.ExtraCritChance:
                    m_HeroModel.criticalChance += m_VariationData.buffAmount;
                    break;

                case HeroVariationData.EVariationBuff.ExtraCritDamage:
                    m_HeroModel.criticalDamage += m_VariationData.buffAmount;
                    break;
            }
        }
    }
}
