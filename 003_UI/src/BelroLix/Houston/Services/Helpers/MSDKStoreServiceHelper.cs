/*
 * Converts the primary and secondary store arrays returned by the native MSDK layer into a single
 * StoreData database. MakeStoreData walks each array once. For every trade it calls helpers that
 * look up or create the shared items, categories, promos and products in the database
 * dictionaries, so an entity referenced by several trades is stored once and trades keep only its
 * id. Category ids come from a static counter that persists across calls. A per-call reverse map
 * from tag text to id keeps tags consistent between primary and secondary trades in the same
 * build.
 */
using BelroLix.Houston.DataModel;
using System;
using System.Collections.Generic;

namespace BelroLix.Houston.Services.Helpers
{
    /// <summary>
    /// All members are static, and the only state kept between calls is s_newCategoryId.
    /// </summary>
    class MSDKStoreServiceHelper
    {
        /// <summary>
        /// Next id given to a category tag not yet seen in the current build. It advances by 2 for
        /// each new tag and MakeStoreData never resets it, so if the first build assigns 200 and
        /// 202, the next build starts at 204, even for the same tags.
        /// </summary>
        static uint s_newCategoryId = 200;

        /// <summary>
        /// Builds a fresh database on every call. Both arrays must be non-null because their Length
        /// is read before any loop. Trade ids must be unique within each array, because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        public static StoreData MakeStoreData(DateTime now, MSDK.msdk_PrimaryStoreItem[] primaryStoreItems, MSDK.msdk_SecondaryStoreItem[] secondaryStoreItems)
        {
            StoreData.Database storeDatabase = new StoreData.Database();
            storeDatabase.m_itemDict = new Dictionary<uint, StoreData.Item>();
            storeDatabase.m_primaryTradeDict = new Dictionary<uint, StoreData.PrimaryTrade>(primaryStoreItems.Length);
            storeDatabase.m_secondaryTradeDict = new Dictionary<uint, StoreData.SecondaryTrade>(secondaryStoreItems.Length);
            // Sized for one product per primary trade, but EnsureProduct stores trades that share
            // a product identifier only once.
            storeDatabase.m_productDict = new Dictionary<string, StoreData.Product>(primaryStoreItems.Length);
            storeDatabase.m_promoDict = new Dictionary<uint, StoreData.Promo>();
            storeDatabase.m_categoryDict = new Dictionary<uint, StoreData.Category>();

            // Maps category tag text to its assigned id for this build only. Both loops share it,
            // so a tag used by a primary trade and a secondary trade resolves to the same
            // category.
            Dictionary<string, uint> categoryReverseDict = new Dictionary<string, uint>();

            // Create Primary Trades
            foreach (MSDK.msdk_PrimaryStoreItem primaryItem in primaryStoreItems)
            {
                var trade = new StoreData.PrimaryTrade();

                trade.id = primaryItem.itemId;
                trade.icon = primaryItem.icon;
                // Trades get the fixed default dates, not dates from the raw item; only promos
                // take their own start and end dates.
                trade.startDate = StoreHelper.k_defaultStartDate;
                trade.endDate = StoreHelper.k_defaultEndDate;
                trade.gettings = CreateItemQuantityList(primaryItem.gettings, storeDatabase.m_itemDict);
                trade.categoryIds = CreateCategoryIdList(primaryItem.categoryTags, storeDatabase.m_categoryDict, categoryReverseDict);
                trade.promoIds = CreatePromoIdList(primaryItem.promos, storeDatabase.m_promoDict);
                trade.args = CreateTradeArgsDictionary(primaryItem.args);
                // The trade keeps only the product identifier. EnsureProduct stores the full
                // product in m_productDict under that same key, and its return value is not needed
                // here.
                trade.productId = primaryItem.storePack.m_productIdentifier;
                EnsureProduct(primaryItem.storePack, storeDatabase.m_productDict);

                storeDatabase.m_primaryTradeDict.Add(trade.id, trade);
            }

            foreach (MSDK.msdk_SecondaryStoreItem secondaryItem in secondaryStoreItems)
            {
                var trade = new StoreData.SecondaryTrade();

                trade.id = secondaryItem.itemId;
                trade.icon = secondaryItem.icon;
                trade.startDate = StoreHelper.k_defaultStartDate;
                trade.endDate = StoreHelper.k_defaultEndDate;
                trade.gettings = CreateItemQuantityList(secondaryItem.gettings, storeDatabase.m_itemDict);
                trade.categoryIds = CreateCategoryIdList(secondaryItem.categoryTags, storeDatabase.m_categoryDict, categoryReverseDict);
                trade.promoIds = CreatePromoIdList(secondaryItem.promos, storeDatabase.m_promoDict);
                trade.args = CreateTradeArgsDictionary(secondaryItem.args);
                // Secondary trades are paid in an in-game item, so the cost pairs the price item's
                // id with priceAmount. No product is registered for them, and the price item is
                // not added to m_itemDict here.
                trade.cost = new StoreData.ItemQuantity(secondaryItem.priceItem.itemId, secondaryItem.priceAmount);
                storeDatabase.m_secondaryTradeDict.Add(trade.id, trade);
            }

            return new StoreData(storeDatabase);
        }

        /// <summary>
        /// Returns the trade's promo ids in input order. If a promo id was already stored by an
        /// earlier trade in the same build, the stored promo is reused and the later raw fields are
        /// ignored. An id repeated within one trade appears in the list more than once.
        /// </summary>
        static List<uint> CreatePromoIdList(MSDK.msdk_StorePromo[] rawPromos, Dictionary<uint, StoreData.Promo> promoDict)
        {
            var idList = new List<uint>(rawPromos.Length);
            foreach (MSDK.msdk_StorePromo rawPromo in rawPromos)
            {
                StoreData.Promo promo;
                if (!promoDict.TryGetValue(rawPromo.promoId, out promo))
                {
                    promo = new StoreData.Promo();
                    promo.id = rawPromo.promoId;
                    // Both dates go through StoreHelper with the default start and end dates
                    // passed as fallbacks.
                    promo.startDate = StoreHelper.ParseDateWithFallback(rawPromo.startDate, StoreHelper.k_defaultStartDate);
                    promo.endDate = StoreHelper.ParseDateWithFallback(rawPromo.endDate, StoreHelper.k_defaultEndDate);
                    promo.description = rawPromo.description;
                    promo.percentageBonus = rawPromo.percentageBonus;
                    promo.percentageRebate = rawPromo.percentageRebate;

                    promoDict.Add(promo.id, promo);
                }

                idList.Add(promo.id);
            }

            return idList;
        }

        /// <summary>
        /// Resolves each tag to a category id and creates the category the first time a tag is
        /// seen. Example: tags ["gems","sale"], counter at 200 and an empty reverse map give [200,
        /// 202], leaving the counter at 204. A later trade tagged "sale" gets 202 and no new
        /// category is created.
        /// </summary>
        static List<uint> CreateCategoryIdList(string[] categoryTags, Dictionary<uint, StoreData.Category> categoryDict, Dictionary<string, uint> categoryReverseDict)
        {
            var idList = new List<uint>(categoryTags.Length);
            foreach (string categoryTag in categoryTags)
            {
                uint categoryId;
                if (!categoryReverseDict.TryGetValue(categoryTag, out categoryId))
                {
                    categoryId = s_newCategoryId;
                    s_newCategoryId += 2;

                    var category = new StoreData.Category();
                    category.id = categoryId;
                    category.categoryName = categoryTag;
                    // The trade-id set starts empty, and nothing in this helper fills it.
                    category.tradeIds = new HashSet<uint>();
                    categoryDict.Add(categoryId, category);

                    categoryReverseDict.Add(categoryTag, categoryId);
                }
                idList.Add(categoryId);
            }
            return idList;
        }

        /// <summary>
        /// Builds (item id, amount) pairs in input order and registers each referenced item once in
        /// itemDict.
        /// </summary>
        static List<StoreData.ItemQuantity> CreateItemQuantityList(MSDK.msdk_StoreItem[] rawStoreItems, Dictionary<uint, StoreData.Item> itemDict)
        {
            var quantityList = new List<StoreData.ItemQuantity>(rawStoreItems.Length);

            for (int i = 0; i < rawStoreItems.Length; ++i)
            { 
                var item = EnsureItem(ref rawStoreItems[i], itemDict);
                quantityList.Add(new StoreData.ItemQuantity(item.id, rawStoreItems[i].amount));
            }
            return quantityList;
        }

        /// <summary>
        /// The first occurrence of an item id wins: title, description and args from later raw
        /// entries with the same id are ignored. The stored item is returned whether it was just
        /// created or already present.
        /// </summary>
        static StoreData.Item EnsureItem(ref MSDK.msdk_StoreItem rawStoreItem, Dictionary<uint, StoreData.Item> itemDict)
        {
            StoreData.Item item;
            if (!itemDict.TryGetValue(rawStoreItem.itemId, out item))
            {
                item = new StoreData.Item();
                item.id = rawStoreItem.itemId;
                item.title = rawStoreItem.title;
                item.description = rawStoreItem.description;
                item.paramDict = rawStoreItem.args;

                itemDict.Add(item.id, item);
            }

            return item;
        }

        /// <summary>
        /// Uses the same first-occurrence rule, keyed by product identifier. The product type is
        /// decoded only when the product is first created.
        /// </summary>
        static StoreData.Product EnsureProduct(MSDK.msdk_IAPProduct rawProduct, Dictionary<string, StoreData.Product> productDict)
        {
            StoreData.Product product;
            if (!productDict.TryGetValue(rawProduct.m_productIdentifier, out product))
            {
                product = new StoreData.Product();
                product.productId = rawProduct.m_productIdentifier;
                product.type = DecodeProductType(rawProduct.m_productType);
                product.localizedTitle = rawProduct.m_localizedTitle;
                product.localizedDescription = rawProduct.m_localizedDescription;
                product.price = rawProduct.m_price;
                product.formattedPrice = rawProduct.m_formattedPrice;

                productDict.Add(product.productId, product);
            }

            return product;
        }

        /// <summary>
        /// Only the values of rawArgs are passed to StoreHelper.CreateArgumentDictionary; the raw
        /// keys are not used here.
        /// </summary>
        static Dictionary<string, string> CreateTradeArgsDictionary(Dictionary<string, string> rawArgs)
        {
            return StoreHelper.CreateArgumentDictionary(rawArgs.Values);
        }

        /// <summary>
        /// Only the consumable type maps to Consumable. Every other raw value, including any
        /// unlisted one, maps to Durable.
        /// </summary>
        static StoreData.EProductType DecodeProductType(MSDK.msdk_ProductType productType)
        {
            return (productType == MSDK.msdk_ProductType.MSDK_PRODUCT_TYPE_CONSUMABLE) ? StoreData.EProductType.Consumable : StoreData.EProductType.Durable;
        }
    }
}
