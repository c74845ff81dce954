/*
 * Turns the raw store payload into a StoreData of dictionaries keyed by parsed numeric ids,
 * keeping only entries whose version range fits the running version and whose ids and quantities
 * parse. MakeStoreData is the only entry point, and its order matters. Items are cooked first
 * because every trade's get and cost lists keep only items found there. Categories come next so
 * trades can link to the ones active now, then primary and secondary trades, and promos last so
 * they can attach to trades already cooked. Primary trades also build one Product per store
 * product id, and two trades for the same product whose version and date ranges overlap are not
 * both kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BelroLix.Houston.DataModel;

namespace BelroLix.Houston.Services {

    public static class StoreServiceHelper {



        /// <summary>
        /// Cook the data from server to be more efficient.
        /// </summary>
        public static StoreData MakeStoreData(JsonStoreData rawStoreData, DateTime now, string version)
        {
            var database = new StoreData.Database();
            // Items must exist before any trade is cooked: CreateItemQuantityList drops entries
            // whose item id is not in this dictionary, so an item outside the version range also
            // drops out of every trade that uses it.
            database.m_itemDict = CookItems(rawStoreData.items, version);
            // The current time is formatted once here and then compared as a string against each
            // category's start and end.
            var nowString = StoreHelper.FormatDateTime(now);
            database.m_categoryDict = CookCategories(rawStoreData, nowString);
            database.m_productDict = new Dictionary<string, StoreData.Product>(rawStoreData.primaryStore.Count);
            database.m_primaryTradeDict = new Dictionary<uint, StoreData.PrimaryTrade>(rawStoreData.primaryStore.Count);
            // productTradeDict is local: it holds the raw trades accepted so far for each product
            // id, is used only to test new trades for overlap, and is dropped once this method
            // returns.
            var productTradeDict = new Dictionary<string, List<JsonStoreData.PrimaryStore>>(rawStoreData.primaryStore.Count);
            // Raw order matters: when two trades for the same product overlap, the one earlier in
            // the list is kept and the later one is rejected.
            foreach (var iRawTrade in rawStoreData.primaryStore) {
                if (!StoreHelper.IsInVersion(version, iRawTrade.min_version, iRawTrade.max_version)) {
                    continue;
                }
                // Runs before cooking, so a trade rejected here leaves nothing behind; a trade
                // accepted here and then dropped by the cook is taken off the per-product list, so
                // it blocks no later trade for the same product.
                var accepted = UpdateProducts(iRawTrade, database.m_productDict, productTradeDict);
                if (accepted) {
                    var tradeInfo = CookPrimaryStoreTrade(iRawTrade, iRawTrade.@for.product_id, database.m_itemDict);
                    if (tradeInfo != null) {
                        // Dictionary.Add throws if two accepted trades share the same parsed trade
                        // id; this applies to primary trades here and to secondary trades below.
                        database.m_primaryTradeDict.Add(tradeInfo.id, tradeInfo);
                        // Categories are linked both ways: the trade first gets its valid category
                        // ids, then each of those categories records the trade id.
                        LinkTradeToCategories(tradeInfo, iRawTrade.category_ids, database.m_categoryDict.Keys);
                        LinkCategoriesToTrade(database.m_categoryDict, tradeInfo);
                    } else {
                        // The Product created for this trade stays in m_productDict, even if this
                        // was its only trade.
                        productTradeDict[iRawTrade.@for.product_id].Remove(iRawTrade);
                    }
                }
            }
            database.m_secondaryTradeDict = new Dictionary<uint, StoreData.SecondaryTrade>(rawStoreData.secondaryStore.Count);
            // Secondary trades need no product and get no overlap check; one is kept whenever its
            // version fits and it cooks to a non-null result.
            foreach (var iRawTrade in rawStoreData.secondaryStore) {
                if (!StoreHelper.IsInVersion(version, iRawTrade.min_version, iRawTrade.max_version)) {
                    continue;
                }
                var tradeInfo = CookSecondaryStoreTrade(iRawTrade, database.m_itemDict);
                if (tradeInfo != null) {
                    database.m_secondaryTradeDict.Add(tradeInfo.id, tradeInfo);
                    LinkTradeToCategories(tradeInfo, iRawTrade.category_ids, database.m_categoryDict.Keys);
                    LinkCategoriesToTrade(database.m_categoryDict, tradeInfo);
                }
            }
            // Promos run last because they add their ids to the promoIds lists of trades already
            // in the two trade dictionaries.
            database.m_promoDict = CookPromos(rawStoreData, database.m_primaryTradeDict, database.m_secondaryTradeDict);
            return new StoreData(database);
        }

        /// <returns>false if this Primary trade is rejected and should be skipped when building the store.</returns>
        private static bool UpdateProducts(JsonStoreData.PrimaryStore rawTrade,
                                           Dictionary<string, StoreData.Product> productDict,
                                           Dictionary<string, List<JsonStoreData.PrimaryStore>> productTradeDict)
        {
            var rawProduct = rawTrade.@for;
            // A null or empty product id ends here, before either dictionary is touched.
            if (string.IsNullOrEmpty(rawProduct.product_id)) {
                return false; // Not an IAP
            }
            StoreData.Product product;
            productDict.TryGetValue(rawProduct.product_id, out product);
            List<JsonStoreData.PrimaryStore> rawTradeList;
            // Example: trades A then B both name product "gems" and have no versions. A creates
            // the Product and its list and is accepted. B is tested against A only and is rejected
            // if their dates overlap.
            if (product == null) {
                // Create product
                product = CookProduct(rawProduct);
                // The Product is built from the @for of the first accepted trade that names this
                // id; the @for of later trades is never read for it.
                productDict[product.productId] = product;
                // Create trade list
                rawTradeList = new List<JsonStoreData.PrimaryStore>();
                productTradeDict[product.productId] = rawTradeList;
            } else {
                rawTradeList = productTradeDict[product.productId];
                // check simultaneousness
                foreach (var prev in rawTradeList) {
                    if (ArePrimaryStoreTradesSimultaneous(rawTrade, prev)) {
                        return false;
                    }
                }
            }
            rawTradeList.Add(rawTrade);
            return true;
        }

        /// <summary>
        /// Builds the item lookup keyed by parsed item_id. An item out of version, or whose id is
        /// not a valid uint, is skipped, and a repeated id keeps the last item read.
        /// </summary>
        private static Dictionary<uint, StoreData.Item> CookItems(List<JsonStoreData.Item> rawItemList, string version)
        {
            var dict = new Dictionary<uint, StoreData.Item>(rawItemList.Count);
            uint id;
            foreach (var iRawItem in rawItemList) {
                if (!StoreHelper.IsInVersion(version, iRawItem.min_version, iRawItem.max_version)) {
                    continue;
                }
                if (!uint.TryParse(iRawItem.item_id, out id)) {
                    continue;
                }
                var cooked = new StoreData.Item();
                cooked.id = id;
                cooked.type = DecodeProductType(iRawItem.type);
                cooked.title = iRawItem.title;
                cooked.description = iRawItem.description;
                // paramDict is always created, and stays empty when params is null; a repeated key
                // keeps its last value.
                cooked.paramDict = new Dictionary<string, string>();
                if (iRawItem.@params != null) {
                    foreach (var rawParam in iRawItem.@params) {
                        cooked.paramDict[rawParam.key] = rawParam.value;
                    }
                }
                dict[id] = cooked;
            }
            return dict;
        }

        /// <summary>
        /// Keeps only the categories active at nowString. Categories get no version filter, and a
        /// repeated id keeps the last one read.
        /// </summary>
        private static Dictionary<uint, StoreData.Category> CookCategories(JsonStoreData rawStoreData, string nowString)
        {
            var dict = new Dictionary<uint, StoreData.Category>();
            foreach (var iRawCategory in rawStoreData.category) {
                if (!string.IsNullOrEmpty(iRawCategory.start_date)) {
                    // The start bound is inclusive: a category whose start_date equals nowString
                    // is kept, and only a later start skips it. A null or empty start means no
                    // lower bound.
                    if (string.CompareOrdinal(nowString, iRawCategory.start_date) < 0) {
                        continue;
                    }
                }
                if (!string.IsNullOrEmpty(iRawCategory.end_date)) {
                    // The end bound is exclusive: an end_date equal to nowString already drops the
                    // category.
                    if (string.CompareOrdinal(iRawCategory.end_date, nowString) <= 0) {
                        continue;
                    }
                }

                uint id;
                if (!uint.TryParse(iRawCategory.category_id, out id)) {
                    continue;
                }
                var cooked = new StoreData.Category();
                cooked.id = id;
                cooked.categoryName = iRawCategory.category_name;
                cooked.tradeIds = new HashSet<uint>();
                dict[id] = cooked;
            }
            return dict;
        }

        /// <summary>
        /// Skips ids that do not parse, that name a category CookCategories did not keep, or that
        /// are already on the trade, so categoryIds holds distinct active ids. A null list leaves
        /// categoryIds empty.
        /// </summary>
        private static void LinkTradeToCategories(StoreData.Trade trade, List<string> categoryIds, ICollection<uint> validCategoryIds)
        {
            if (categoryIds != null) {
                uint id;
                foreach (var catIdStr in categoryIds) {
                    if (!uint.TryParse(catIdStr, out id)) {
                        continue;
                    }
                    if (!validCategoryIds.Contains(id)) {
                        continue;
                    }
                    if (trade.categoryIds.Contains(id)) {
                        continue;
                    }
                    trade.categoryIds.Add(id);
                }
            }
        }

        private static void LinkCategoriesToTrade(Dictionary<uint, StoreData.Category> categoryDict, StoreData.Trade trade)
        {
            // Reverse link: each category in the trade's list records the trade id, and the
            // HashSet ignores a repeat.
            foreach (var id in trade.categoryIds) {
                StoreData.Category cat;
                categoryDict.TryGetValue(id, out cat);
                if (cat != null) {
                    cat.tradeIds.Add(trade.id);
                }
            }
        }

        /// <summary>
        /// Returns null, which MakeStoreData treats as a rejected trade, when trade_id is not a
        /// uint or when no get entry survives CreateItemQuantityList.
        /// </summary>
        private static StoreData.PrimaryTrade CookPrimaryStoreTrade(JsonStoreData.PrimaryStore rawTrade, string productId, Dictionary<uint, StoreData.Item> itemDict)
        {
            StoreData.PrimaryTrade cooked = null;
            uint tradeId;
            if (uint.TryParse(rawTrade.trade_id, out tradeId)) {
                var gettings = CreateItemQuantityList(rawTrade.@get, itemDict, tradeId);
                if (gettings.Count > 0) {
                    cooked = new StoreData.PrimaryTrade();
                    cooked.id = tradeId;
                    cooked.icon = rawTrade.icon;
                    cooked.startDate = StoreHelper.ParseDateWithFallback(rawTrade.start_date, StoreHelper.k_defaultStartDate);
                    cooked.endDate = StoreHelper.ParseDateWithFallback(rawTrade.end_date, StoreHelper.k_defaultEndDate);
                    cooked.gettings = gettings;
                    // categoryIds and promoIds start empty; the linking steps and CookPromos fill
                    // them later.
                    cooked.categoryIds = new List<uint>();
                    cooked.promoIds = new List<uint>();
                    cooked.args = StoreHelper.CreateArgumentDictionary(rawTrade.args);
                    cooked.productId = productId;
                }
            }
            return cooked;
        }

        private static StoreData.SecondaryTrade CookSecondaryStoreTrade(JsonStoreData.SecondaryStore rawTrade, Dictionary<uint, StoreData.Item> itemDict)
        {
            StoreData.SecondaryTrade cooked = null;
            uint tradeId;
            if (uint.TryParse(rawTrade.trade_id, out tradeId)) {
                var gettings = CreateItemQuantityList(rawTrade.@get, itemDict, tradeId);
                // The @for list is what the player pays. Both lists must keep at least one entry,
                // or the trade is dropped.
                var costs = CreateItemQuantityList(rawTrade.@for, itemDict, tradeId);
                if (gettings.Count > 0 && costs.Count > 0) {
                    cooked = new StoreData.SecondaryTrade();
                    cooked.id = tradeId;
                    cooked.icon = rawTrade.icon;
                    cooked.startDate = StoreHelper.ParseDateWithFallback(rawTrade.start_date, StoreHelper.k_defaultStartDate);
                    cooked.endDate = StoreHelper.ParseDateWithFallback(rawTrade.end_date, StoreHelper.k_defaultEndDate);
                    cooked.gettings = gettings;
                    cooked.categoryIds = new List<uint>();
                    cooked.promoIds = new List<uint>();
                    cooked.args = StoreHelper.CreateArgumentDictionary(rawTrade.args);
                    // Only the first valid cost entry is kept. Example: costs [coins x100, gems
                    // x5] give cost coins x100.
                    cooked.cost = costs[0];
                }
            }
            return cooked;
        }

        private static StoreData.Product CookProduct(JsonStoreData.For rawProduct)
        {
            var cooked = new StoreData.Product();
            cooked.productId = rawProduct.product_id;
            cooked.type = DecodeProductType(rawProduct.type);
            cooked.localizedTitle = rawProduct.title;
            cooked.localizedDescription = rawProduct.description;
            float priceFloat;
            // Invariant culture makes "4.99" parse the same way on any device locale. A price that
            // fails to parse leaves TryParse's out value of 0.
            float.TryParse(rawProduct.price, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out priceFloat);
            cooked.price = priceFloat;
            cooked.formattedPrice = rawProduct.formatted_price;
            return cooked;
        }

        private static StoreData.Promo CookPromo(uint id, JsonStoreData.Promo rawPromo)
        {
            var cooked = new StoreData.Promo();
            cooked.id = id;
            cooked.startDate = StoreHelper.ParseDateWithFallback(rawPromo.start_date, StoreHelper.k_defaultStartDate);
            cooked.endDate = StoreHelper.ParseDateWithFallback(rawPromo.end_date, StoreHelper.k_defaultEndDate);
            // Percentages
            if (!uint.TryParse(rawPromo.rebate, out cooked.percentageRebate)) {
                cooked.percentageRebate = 0;
            }
            if (!uint.TryParse(rawPromo.bonus, out cooked.percentageBonus)) {
                cooked.percentageBonus = 0;
            }
            // The promo's description is taken from the raw title.
            cooked.description = rawPromo.title;
            return cooked;
        }

        private static Dictionary<uint, StoreData.Promo> CookPromos(JsonStoreData rawStoreData, Dictionary<uint, StoreData.PrimaryTrade> primaryTradeDict, Dictionary<uint, StoreData.SecondaryTrade> secondaryTradeDict)
        {
            var dict = new Dictionary<uint, StoreData.Promo>(rawStoreData.promos.Count);
            foreach (var iRawPromo in rawStoreData.promos) {
                // Promo ids are positions in the raw list: the first promo gets 0, the second 1,
                // and so on, because dict.Count grows by one per promo and none is skipped.
                var cookedPromo = CookPromo((uint)dict.Count, iRawPromo);
                dict.Add((uint)dict.Count, cookedPromo);
                uint tradeId;
                foreach (var idString in iRawPromo.trade_ids) {
                    if(uint.TryParse(idString, out tradeId)) {
                        StoreData.PrimaryTrade trade;
                        // A trade id is looked up among primary trades first, then among secondary
                        // ones. Ids that match no cooked trade, such as trades dropped for version
                        // or bad items, are ignored.
                        if (primaryTradeDict.TryGetValue(tradeId, out trade)) {
                            trade.promoIds.Add(cookedPromo.id);
                        } else {
                            StoreData.SecondaryTrade sTrade;
                            if (secondaryTradeDict.TryGetValue(tradeId, out sTrade)) {
                                sTrade.promoIds.Add(cookedPromo.id);
                            }
                        }
                    }
                }
            }
            return dict;
        }

        /// <summary>
        /// Return true if both tradesS may both be valid simultaneously
        /// </summary>
        private static bool ArePrimaryStoreTradesSimultaneous(JsonStoreData.PrimaryStore a, JsonStoreData.PrimaryStore b)
        {
            // Game version compatibility
            if (!string.IsNullOrEmpty(a.min_version)
                && !string.IsNullOrEmpty(b.max_version)
                && !StoreHelper.IsVersionGreaterOrEqual(b.max_version, a.min_version)) {
                // Versions compare by their numeric parts, as IsInVersion does, so "1.10" follows "1.9".
                return false;
            }
            // Two version ranges overlap unless one ends before the other starts, and a missing
            // bound on either side counts as open. Example: a.min_version "2.0" with b.max_version
            // "1.9" makes the first test return false.
            if (!string.IsNullOrEmpty(b.min_version)
                && !string.IsNullOrEmpty(a.max_version)
                && !StoreHelper.IsVersionGreaterOrEqual(a.max_version, b.min_version)) {
                return false;
            }
            // Date range
            var aStartDate = StoreHelper.ParseDateWithFallback(a.start_date, DateTime.MinValue);
            // The date test mirrors the version test: if a starts after b ends, or b starts after
            // a ends, there is no overlap. The MinValue and MaxValue fallbacks keep an absent date
            // from bounding the range. The variable names are reused here, so they hold b's end
            // and, below, b's start.
            var aEndDate = StoreHelper.ParseDateWithFallback(b.end_date, DateTime.MaxValue);
            // Only a strict > rejects, so a range that starts at the exact instant the other ends
            // still counts as simultaneous.
            if (aStartDate > aEndDate) {
                return false;
            }
            aStartDate = StoreHelper.ParseDateWithFallback(b.start_date, DateTime.MinValue);
            aEndDate = StoreHelper.ParseDateWithFallback(a.end_date, DateTime.MaxValue);
            if (aStartDate > aEndDate) {
                return false;
            }
            // Reached only when both the versions and the dates overlap; the caller then rejects
            // the newer trade.
            return true;
        }

        private static List<StoreData.ItemQuantity> CreateItemQuantityList(JsonStoreData.ItemCollection @get, Dictionary<uint, StoreData.Item> itemDict, uint tradeId)
        {
            var gettings = new List<StoreData.ItemQuantity>();
            // A null items list gives an empty result.
            foreach (var item in @get.items ?? new List<JsonStoreData.Item2>()) {
                var iq = new StoreData.ItemQuantity();
                // An entry is skipped if its item_id or amount is not a uint, if its amount is 0,
                // or if its item is not in itemDict. The remaining entries keep their raw order.
                if (!uint.TryParse(item.item_id, out iq.itemId)) {
                    // Bad item id
                    continue;
                }
                if (!uint.TryParse(item.amount, out iq.quantity)) {
                    continue;
                }
                // Zero quantities are not valid
                if (iq.quantity == 0) {
                    continue;
                }
                if (!itemDict.ContainsKey(iq.itemId)) {
                    continue;
                }
                gettings.Add(iq);
            }
            return gettings;
        }

        private static StoreData.EProductType DecodeProductType(string productTypeString) {
            StoreData.EProductType typeEnum;
            // Only the exact, case-sensitive string "durable" gives durable; anything else,
            // including null or "Durable", falls to consumable.
            if (string.Compare(productTypeString, "durable") == 0) {
                typeEnum = StoreData.EProductType.durable;
            } else {
                typeEnum = StoreData.EProductType.consumable;
            }
            return typeEnum;
        }


    }
}
