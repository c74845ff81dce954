/*
 * Holds the store catalogue as one Database of id-keyed dictionaries, which a StoreData wraps and
 * exposes through its database property. Trades come in two kinds that share the Trade fields: a
 * primary trade names a product id, and a secondary trade names an item cost. Categories and
 * trades point at each other by id, trades point at promos by id, and ItemQuantity entries point
 * at items by id.
 */
using System;
using System.Collections.Generic;

namespace BelroLix.Houston.DataModel
{
    /// <summary>
    /// The cooked store catalogue: items, categories, real-money products, trades and promos keyed
    /// by their ids.
    /// </summary>
    public class StoreData
    {
        // The two spellings are the same values: the REST helper writes lower case, the MSDK helper
        // capitalised.
        public enum EProductType
        {
            consumable,
            durable,
            Consumable = consumable,
            Durable = durable,
        }

        public class Item
        {
            public uint id;
            public EProductType type;
            public string title;
            public string description;
            public Dictionary<string, string> paramDict;
        }

        public class Category
        {
            public uint id;
            public string categoryName;
            public HashSet<uint> tradeIds;
        }

        /// <summary>
        /// A value type pairing an item id with a count, used both for what a trade grants and for
        /// what a secondary trade costs.
        /// </summary>
        public struct ItemQuantity
        {
            public uint itemId;
            public uint quantity;

            public ItemQuantity(uint itemId, uint quantity)
            {
                this.itemId = itemId;
                this.quantity = quantity;
            }
        }

        /// <summary>
        /// Fields shared by primary and secondary trades; categoryIds and promoIds hold uint ids of
        /// the same type as the keys of m_categoryDict and m_promoDict.
        /// </summary>
        public class Trade
        {
            public uint id;
            public string icon;
            public DateTime startDate;
            public DateTime endDate;
            public List<ItemQuantity> gettings;
            public List<uint> categoryIds;
            public List<uint> promoIds;
            public Dictionary<string, string> args;
        }

        public class PrimaryTrade : Trade
        {
            /// <summary>
            /// A string, matching the key type of m_productDict rather than the uint ids used by
            /// the other dictionaries.
            /// </summary>
            public string productId;
        }

        public class SecondaryTrade : Trade
        {
            /// <summary>
            /// A single item id and quantity, so a secondary trade costs exactly one kind of item.
            /// </summary>
            public ItemQuantity cost;
        }

        public class Product
        {
            public string productId;
            public EProductType type;
            public string localizedTitle;
            public string localizedDescription;
            public float price;
            public string formattedPrice;
        }

        public class Promo
        {
            public uint id;
            public DateTime startDate;
            public DateTime endDate;
            public uint percentageRebate;
            public uint percentageBonus;
            public string description;
        }

        public class Database
        {
            public Dictionary<uint, Item> m_itemDict;
            public Dictionary<uint, Category> m_categoryDict;
            /// <summary>
            /// The only dictionary keyed by string, by product id.
            /// </summary>
            public Dictionary<string, Product> m_productDict;
            public Dictionary<uint, PrimaryTrade> m_primaryTradeDict;
            public Dictionary<uint, SecondaryTrade> m_secondaryTradeDict;
            public Dictionary<uint, Promo> m_promoDict;
        }

        private Database m_Database;

        public StoreData(Database database)
        {
            // Keeps the given Database by reference, and the database property returns that same
            // object, so changes made through it are seen by every holder.
            m_Database = database;
        }

        public Database database { get { return m_Database; } }
    }
}
