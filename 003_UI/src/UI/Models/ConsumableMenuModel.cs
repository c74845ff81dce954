/*
 * Builds the consumables menu's store from the downloaded store data. PopulateStore rebuilds three
 * things: the real-money hard-currency packs (the primary store), a single slot-unlock offer, and
 * the consumables bought with hard currency (the secondary store). Items are matched by tag values
 * found in each item's parameter dictionary. PopulateStore then queues onStoreChange on the view
 * update events. The purchase methods index into these lists, so an index only means something
 * against the lists from the latest PopulateStore. Unlocking slots raises the inventory's max
 * slots to the cap and repopulates, which removes the unlock offer.
 */
using System.Collections.Generic;
using Data;
using Scripts;
using UnityEngine;

namespace UI.Models
{
public class ConsumableMenuModel : MenuModel
{
    /// <summary>
    /// Slot cap. The unlock offer is built only while the inventory has fewer slots than this, and
    /// an unlock sets max slots straight to this value rather than adding one.
    /// </summary>
    private const int k_MaxSlots = 3;

    /// <summary>
    /// Display data for the slot-unlock offer, copied from the store product of the first primary
    /// trade whose item carries the slot-unlock tag.
    /// </summary>
    public class UnlockSlotPurchase
    {
        public string price;
        public string name;
        public string description;
        public Sprite icon;
        public uint primaryTradeId;
    }

    /// <summary>
    /// The price is an amount of hard currency, cast to int from the secondary trade's cost
    /// quantity.
    /// </summary>
    public struct ConsumablePurchase
    {
        public int price;
        public ConsumableData consumable;
        public string purchaseName;
        public string purchaseDescription;
    }

    /// <summary>
    /// The price is the product's formatted price string. The amount is the hard currency granted,
    /// cast from the trade's first getting quantity.
    /// </summary>
    public struct HardCurrencyPurchase
    {
        public string price;
        public int amount;
        public string purchaseName;
        public string purchaseDescription;
        public uint primaryTradeId;
        public Sprite icon;
    }

    public delegate void OnStoreChangeEvent();
    /// <summary>
    /// Queued through the update events after each PopulateStore, so views run it when the queue is
    /// flushed and read the rebuilt lists.
    /// </summary>
    public OnStoreChangeEvent onStoreChange;

    /// <summary>
    /// May be null. Both parsers then return early and leave their lists empty.
    /// </summary>
    private BelroLix.Houston.DataModel.StoreData m_StoreData;

    private List<HardCurrencyPurchase> m_PrimaryStore;

    private List<ConsumablePurchase> m_SecondaryStore;

    private UnlockSlotPurchase m_UnlockSlotPurchase;

    public ConsumableMenuModel(DataContainer dCont, ViewUpdateEvents updateEvents, BelroLix.Domain.PersistentData persistentData, BelroLix.Houston.DataModel.StoreData storeData)
        : base(dCont, updateEvents, persistentData)
    {
        m_PrimaryStore = new List<HardCurrencyPurchase>();
        m_SecondaryStore = new List<ConsumablePurchase>();
        m_StoreData = storeData;
    }

    public BelroLix.Houston.DataModel.StoreData storeData
    {
        get
        {
            return m_StoreData;
        }
    }

    private List<ConsumableData> m_ConsumableDataList
    {
        get
        {
            return m_DataContainer.consumableData;
        }
    }

    private CurrencyModel m_CurrencyModel
    {
        get
        {
            return m_DataContainer.currencyModel;
        }
    }

    private InventoryModel m_InventoryModel
    {
        get
        {
            return m_DataContainer.inventoryModel;
        }
    }

    private OnlineStoreData m_OnlineStoreData
    {
        get
        {
            return m_DataContainer.onlineStoreData;
        }
    }

    public List<HardCurrencyPurchase> primaryStore
    {
        get
        {
            return m_PrimaryStore;
        }
    }

    public List<ConsumablePurchase> secondaryStore
    {
        get
        {
            return m_SecondaryStore;
        }
    }

    public UnlockSlotPurchase unlockSlotPurchase
    {
        get
        {
            return m_UnlockSlotPurchase;
        }
    }

    private BelroLix.Houston.DataModel.StoreData.Item GetItemDetails(BelroLix.Houston.DataModel.StoreData.SecondaryTrade trade)
    {
        // Only the first getting of the trade is looked up. Any further items the trade grants are
        // ignored.
        return GetItemDetails(trade.gettings[0].itemId);
    }

    private BelroLix.Houston.DataModel.StoreData.Item GetItemDetails(uint houstonIDNumber)
    {
        // The dictionary indexer throws KeyNotFoundException when the id is not in the item table.
        return m_StoreData.database.m_itemDict[houstonIDNumber];
    }

    //Restores premium items that were already bought
    public void RestorePrimaryItems(uint itemId, uint amount)
    {
        // Only items whose parameter values include the slot-unlock tag do anything here. The
        // premium flag is set before the unlock, so the ad model already sees a paid player when
        // the store repopulates.
        if (GetItemDetails(itemId).paramDict.ContainsValue(m_OnlineStoreData.slotUnlockHoustonTag))
        {
            m_DataContainer.interstitialAdModel.premiumPurchaseMade = true;
            TryPurchaseSlockUnlock();
        }
    }

    public void PopulateStore()
    {
        // Both lists are rebuilt before the change event is queued, so listeners never see one
        // list updated and the other stale.
        ParsePrimaryStore();
        ParseSecondaryStore();

        if (onStoreChange != null)
        {
            m_UpdateEvents.AddEvent(() => onStoreChange());
        }
    }

    /// <summary>
    /// Scans every primary trade and matches the tag against the values, not the keys, of the
    /// item's parameter dictionary. Only each trade's first getting is checked. The result follows
    /// the dictionary's enumeration order.
    /// </summary>
    private List<BelroLix.Houston.DataModel.StoreData.PrimaryTrade> GetPrimaryTradesWithItemParamTag(string houstonTag)
    {
        List<BelroLix.Houston.DataModel.StoreData.PrimaryTrade> trades = new List<BelroLix.Houston.DataModel.StoreData.PrimaryTrade>();

        foreach (KeyValuePair<uint, BelroLix.Houston.DataModel.StoreData.PrimaryTrade> pair in m_StoreData.database.m_primaryTradeDict)
        {
            BelroLix.Houston.DataModel.StoreData.Item item = GetItemDetails(pair.Value.gettings[0].itemId);
            if (item.paramDict.ContainsValue(houstonTag))
            {
                trades.Add(pair.Value);
            }
        }

        return trades;
    }

    private void ParsePrimaryStore()
    {
        // Cleared before the null check, so missing store data gives an empty primary store rather
        // than entries left over from an earlier call.
        m_PrimaryStore.Clear();

        if (m_StoreData == null || m_StoreData.database.m_primaryTradeDict == null)
        {
            return;
        }

        BelroLix.Houston.DataModel.StoreData.PrimaryTrade slotTrade = null;
        List<BelroLix.Houston.DataModel.StoreData.PrimaryTrade> trades = GetPrimaryTradesWithItemParamTag(m_OnlineStoreData.slotUnlockHoustonTag);
        if (trades.Count > 0)
        {
            // If several trades carry the slot-unlock tag, only the first one enumerated becomes
            // the offer.
            slotTrade = trades[0];
        }

        // Example: maxSlots 2 is below the cap of 3 and a tagged trade exists, so the offer is
        // built. After an unlock, maxSlots is 3, so the offer becomes null and the menu stops
        // showing it.
        if (m_InventoryModel.maxSlots < k_MaxSlots && slotTrade != null)
        {
            m_UnlockSlotPurchase = new UnlockSlotPurchase();
            BelroLix.Houston.DataModel.StoreData.Product product = m_StoreData.database.m_productDict[slotTrade.productId];
            m_UnlockSlotPurchase.description = product.localizedDescription;
            m_UnlockSlotPurchase.name = product.localizedTitle;
            m_UnlockSlotPurchase.price = product.formattedPrice;
            m_UnlockSlotPurchase.primaryTradeId = slotTrade.id;
        }
        else
        {
            m_UnlockSlotPurchase = null;
        }

        trades = GetPrimaryTradesWithItemParamTag(m_OnlineStoreData.hardCurrencyHoustonTag);
        foreach (BelroLix.Houston.DataModel.StoreData.PrimaryTrade trade in trades)
        {
            HardCurrencyPurchase purchase = new HardCurrencyPurchase();
            // Reads through the public storeData property, which returns the same object as
            // m_StoreData.
            BelroLix.Houston.DataModel.StoreData.Product product = storeData.database.m_productDict[trade.productId];
            purchase.price = product.formattedPrice;
            // The quantity is cast to int for the amount credited by TryPrimaryPurchase.
            purchase.amount = (int)trade.gettings[0].quantity;
            purchase.purchaseName = product.localizedTitle;
            purchase.purchaseDescription = product.localizedDescription;
            purchase.primaryTradeId = trade.id;
            m_PrimaryStore.Add(purchase);
        }
    }

    private void ParseSecondaryStore()
    {
        // Cleared first for the same reason as the primary store, so a repopulate never duplicates
        // entries.
        m_SecondaryStore.Clear();

        if (m_StoreData == null || m_StoreData.database.m_secondaryTradeDict == null)
        {
            return;
        }

        foreach (BelroLix.Houston.DataModel.StoreData.SecondaryTrade trade in m_StoreData.database.m_secondaryTradeDict.Values)
        {
            BelroLix.Houston.DataModel.StoreData.Item details = GetItemDetails(trade);
            // Takes the first consumable in the data list whose tag appears among the item's
            // parameter values. Trades with no matching consumable are left out of the store.
            ConsumableData consumable = m_ConsumableDataList.Find(x => details.paramDict.ContainsValue(x.houstonTag));
            if (consumable != null)
            {
                ConsumablePurchase purchase = new ConsumablePurchase();
                purchase.price = (int)trade.cost.quantity;
                purchase.purchaseName = details.title;
                purchase.purchaseDescription = details.description;
                purchase.consumable = consumable;
                m_SecondaryStore.Add(purchase);
            }
        }
    }

    public bool TryPrimaryPurchase(int index)
    {
        // Credits the hard currency of the pack at this index. The index must be valid for
        // primaryStore, otherwise the list throws ArgumentOutOfRangeException.
        m_CurrencyModel.AddHardCurrency(m_PrimaryStore[index].amount);
        return true;
    }

    public bool TryPurchaseSlockUnlock()
    {
        // Goes straight to the cap. PopulateStore then sees maxSlots equal to the cap and drops
        // the unlock offer.
        m_InventoryModel.maxSlots = k_MaxSlots;
        PopulateStore();
        return true;
    }

    public bool TrySecondaryPurchase(int index)
    {
        // Example: a balance of 50 and a price of 30 deducts 30, adds the consumable, logs the
        // purchase and returns true. A balance of 20 returns false and changes nothing.
        if (m_CurrencyModel.hardCurrency >= m_SecondaryStore[index].price)
        {
            m_CurrencyModel.SubtractHardCurrency(m_SecondaryStore[index].price);
            m_InventoryModel.AddConsumable(m_SecondaryStore[index].consumable, true);
            m_DataContainer.telemetryModel.PurchaseSecondary(m_SecondaryStore[index].price, m_SecondaryStore[index].purchaseName);
            return true;
        }
        return false;
    }

    public bool IsAvailablePrimary(int index)
    {
        return true;
    }

    public bool IsAvailableSecondary(int index)
    {
        // The same affordability test as TrySecondaryPurchase, so the UI can show which entries
        // can be bought without attempting a purchase.
        return m_CurrencyModel.hardCurrency >= m_SecondaryStore[index].price;
    }
}
}
