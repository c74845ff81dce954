/*
 * Checks saving, cloud save and the store through the online service facade, plus the save and
 * store helpers used directly, in the temporary folder GameRun provides. Start initialises the
 * facade singleton and steps engine frames until its ready callback fires. Restart resets the
 * engine before starting again, standing for a new launch. Some tests play a full PlayToMain game;
 * others call DeviceSaveDataService, RestAPIController, MSDKSaveDataService or StoreServiceHelper
 * with hand-made input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Online.Controllers;
using BelroLix.Domain;
using BelroLix.Houston.Controllers;
using BelroLix.Houston.DataModel;
using BelroLix.Houston.Services;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    /// <summary>Saving, cloud save and the store, through the online facade on the MSDK stand-in.</summary>
    public class OnlineTests : GameRun {
        /// <summary>
        /// Advances time in 1/30 s frames, up to 300 frames or 10 seconds, then fails if the
        /// condition still does not hold.
        /// </summary>
        private static void StepUntil(Func<bool> condition) {
            for (int i = 0; i < 300 && !condition(); ++i) {
                Engine.Step(1f / 30f);
            }
            Assert.True(condition());
        }

        /// <summary>A new start of the online services: Init, then frames until its callback fires.</summary>
        private static IOnlineController Start() {
            IOnlineController online = HfxCore.BehaviourSingleton<OnlineServiceFacade>.instance;
            bool ready = false;
            online.Init(() => ready = true);
            StepUntil(() => ready);
            return online;
        }

        private static IOnlineController Restart() {
            Engine.Reset();
            return Start();
        }

        [Fact]
        public void LocalSaveResumesEveryValueTypeOnNextStart() {
            var when = new DateTime(2021, 3, 4, 5, 6, 7, 890, DateTimeKind.Utc);
            PersistentData hero = Start().GetPersistentSavedDataValue("hero_model", true, false);
            // Seven value types are set, and a nested object is included too. Nothing reaches the
            // disk until the explicit flush.
            hero.SetValue("level", 42);
            hero.SetValue("gold", 12345678901234L);
            hero.SetValue("dps", 1.5f);
            hero.SetValue("ratio", 0.1 + 0.2);
            hero.SetValue("boss", true);
            hero.SetValue("name", "Axe, \"the\" one");
            hero.SetValue("saved", when);
            hero.GetPeristentDataValue("stage").SetValue("index", 7);
            Assert.False(File.Exists(Private("hero_model")));
            ((IOnlineController)OnlineServiceFacade.instance).FlushAllDataToPersistentStore();
            Assert.True(File.Exists(Private("hero_model")));

            PersistentData back = Restart().GetPersistentSavedDataValue("hero_model", true, false);
            // After the restart every value must come back exactly. This covers a long beyond int
            // range, a float, the double 0.1 + 0.2 (which is not 0.3), a string with comma and
            // quotes, and the DateTime with its milliseconds and Utc kind.
            Assert.Equal(42, back.GetValue("level", 0));
            Assert.Equal(12345678901234L, back.GetValue("gold", 0L));
            Assert.Equal(1.5f, back.GetValue("dps", 0f));
            Assert.Equal(0.1 + 0.2, back.GetValue("ratio", 0.0));
            Assert.True(back.GetValue("boss", false));
            Assert.Equal("Axe, \"the\" one", back.GetValue("name", ""));
            Assert.Equal(when, back.GetValue("saved", DateTime.MinValue));
            Assert.Equal(DateTimeKind.Utc, back.GetValue("saved", DateTime.MinValue).Kind);
            Assert.Equal(7, back.GetPeristentDataValue("stage").GetValue("index", 0));
        }

        [Fact]
        public void GameSavesOnTimerPauseAndQuitAndNextStartResumes() {
            Host.Session game = PlayToMain();
            string farm = Private("idle_farm_model");
            Assert.True(File.Exists(Private("gameplay_model")));
            // For each trigger, the idle farm file is deleted, and two taps with a 2 s wait must
            // not rewrite it. The trigger (a 60 s wait, pause or quit) must then write it, and the
            // assert message names the trigger that failed.
            foreach (string trigger in new[] { "wait 60", "pause", "quit" }) {
                File.Delete(farm);
                game.Execute("tap");
                game.Execute("tap");
                game.Execute("wait 2");
                Assert.False(File.Exists(farm));
                game.Execute(trigger);
                Assert.True(File.Exists(farm), trigger);
            }
            // The progression and currency files are parsed back, and currency must have moved off
            // "0". After a second PlayToMain, both keys' in-memory data must equal what was on
            // disk.
            string[] keys = { "progression_model", "currency_model" };
            var saved = keys.Select(k => Newtonsoft.Json.JsonConvert.DeserializeObject<PersistentData>(File.ReadAllText(Private(k)))).ToList();
            Assert.NotEqual("0", saved[1].m_Data["soft_currency"]);

            PlayToMain();
            IOnlineController online = OnlineServiceFacade.instance;
            Assert.All(keys.Zip(saved), p => Assert.Equal(p.Second.m_Data, online.GetPersistentSavedDataValue(p.First, true, false).m_Data));
        }

        [Fact]
        public void CloudUploadThenDownloadReplacesLocalSaveThroughResetScene() {
            IOnlineController online = Start();
            PersistentData currency = online.GetPersistentSavedDataValue("currency_model", true, false);
            currency.SetValue("gold", 500);
            var statuses = new List<AsynCallStatus>();
            // The upload reports SUCCESS exactly once before returning and writes the private data
            // under the MSDKCloud folder.
            OnlineServiceFacade.instance.UploadGameSaveDataToCloud(s => statuses.Add(s));
            Assert.Equal(new[] { AsynCallStatus.SUCCESS }, statuses);
            Assert.Contains("500", File.ReadAllText(Path.Combine(m_Dir, "MSDKCloud", "private", "currency_model")));

            // Local gold is changed to 3 and flushed. The fetch then loads the ResetScene
            // registered here, whose component makes the engine report a quit request, and the
            // fetch flag is cleared by then.
            currency.SetValue("gold", 3);
            online.FlushAllDataToPersistentStore();
            Engine.RegisterScene("ResetScene", () => new GameObject("ResetToLoadingScene").AddComponent<ResetToLoadingScene>());
            OnlineServiceFacade.instance.FetchGameSaveDataFromCloud(null);
            StepUntil(() => Engine.quitRequested);
            Assert.False(OnlineServiceFacade.instance.fetchGameSaveDataFromCloud);

            // A restart reads 500, so the cloud save replaced the local one.
            Assert.Equal(500, Restart().GetPersistentSavedDataValue("currency_model", true, false).GetValue("gold", 0));
        }

        [Fact]
        public void CloudSaveMergeKeepsTheLatestSaveAndReadsShortText() {
            string save = "{\"msdk_date\":\"2020-01-01\",\"private\":{}}";
            // A one-element array merges to its only element.
            Assert.Equal(save, RestAPIController.TestMergeCallback("[" + save + "]"));
            Assert.Empty(MSDKSaveDataService.ParseSaveObjects(""));
            // An empty string gives no objects. The array left open at the end still yields both
            // top-level objects, with nested braces kept whole.
            Assert.Equal(new[] { "{\"a\":{\"b\":1}}", "{}" }, MSDKSaveDataService.ParseSaveObjects("[{\"a\":{\"b\":1}}, {}"));
        }

        [Fact]
        public void StoreIsBuiltFromCatalogueAndPurchasesAreUnpaid() {
            IOnlineController online = Start();
            StoreData.Database store = online.GetStoreData(DateTime.UtcNow).database;
            // The catalogue gives four primary trades, 1001 to 1004, and seven secondary trades;
            // 1001 and 1003 share categories.
            Assert.Equal(new uint[] { 1001, 1002, 1003, 1004 }, store.m_primaryTradeDict.Keys.OrderBy(k => k));
            Assert.Equal(7, store.m_secondaryTradeDict.Count);
            Assert.Equal(StoreData.EProductType.durable, store.m_productDict["com.example.idlegame.slot_unlock"].type);
            Assert.Equal(0.99f, store.m_productDict[store.m_primaryTradeDict[1001].productId].price);
            Assert.Equal(new StoreData.ItemQuantity(3, 150), store.m_secondaryTradeDict[2020].cost);
            Assert.Equal(store.m_primaryTradeDict[1001].categoryIds, store.m_primaryTradeDict[1003].categoryIds);

            // Purchases are reported as available, yet buying 1004 answers once with paid false,
            // and secondary item 2010 is refused.
            Assert.True(online.IsIABAvailable());
            var answers = new List<KeyValuePair<uint, bool>>();
            online.BuyPrimaryItem(1004, (id, paid) => answers.Add(new KeyValuePair<uint, bool>(id, paid)), null);
            StepUntil(() => answers.Count > 0);
            Assert.Equal(new KeyValuePair<uint, bool>(1004, false), answers.Single());
            Assert.False(online.BuySecondaryStoreItem(2010));

            // A restore before any credit yields no items. After two credits of 5 for item 2, the
            // next restore reports it with amount 1.
            online.RestorePurchases();
            Engine.Step(1f / 30f);
            var items = new List<UserItem>();
            online.GetUserItems(items);
            Assert.Empty(items);
            Assert.True(online.CreditStoreItem(new UserItem { id = 2, amount = 5 }, true));
            Assert.True(online.CreditStoreItem(new UserItem { id = 2, amount = 5 }, true));
            online.RestorePurchases();
            Engine.Step(1f / 30f);
            online.GetUserItems(items);
            Assert.Equal(1u, items.Single(i => i.id == 2).amount);
        }

        [Fact]
        public void SaveFlushesOnlyWhatChangedAndAutoUpdateWritesAtOnce() {
            var service = new DeviceSaveDataService(m_Dir);
            PersistentData data = service.GetPersistentSavedDataValue("k", true, false);
            data.SetValue("a", 1);
            // Only changed data is written: once flushed, deleting the file and flushing again
            // does not bring it back.
            service.FlushToDisk();
            File.Delete(Private("k"));
            service.FlushToDisk();
            Assert.False(File.Exists(Private("k")));

            // A change in a nested child counts as a change to its key, so the next flush writes
            // the file again.
            data.GetPeristentDataValue("child").SetValue("b", 2);
            service.FlushToDisk();
            Assert.True(File.Exists(Private("k")));

            File.Delete(Private("k"));
            // Asking again with the last argument true returns the same object. From then on
            // SetValue writes at once, and the value is stored as a string.
            Assert.Same(data, service.GetPersistentSavedDataValue("k", true, true));
            data.SetValue("a", 3);
            Assert.Contains("\"a\":\"3\"", File.ReadAllText(Private("k")));
        }

        [Fact]
        public void SavedFilesThatAreEmptyOrHoldBadValuesLoadWithDefaults() {
            Directory.CreateDirectory(Path.Combine(m_Dir, "GameSave", "Public"));
            Directory.CreateDirectory(Path.Combine(m_Dir, "GameSave", "Private"));
            File.WriteAllText(Private("empty"), "");
            File.WriteAllText(Private("odd"), "{\"m_Data\":{\"n\":\"x1\",\"big\":\"99999999999\",\"t\":\"later\"},\"m_DataObjects\":{}}");
            var service = new DeviceSaveDataService(m_Dir);
            // An empty file loads as empty data.
            Assert.Empty(service.GetPersistentSavedDataValue("empty", true, false).m_Data);
            PersistentData odd = service.GetPersistentSavedDataValue("odd", true, false);
            // A non-numeric int, a value too big for int and an unparsable date each fall back to
            // the given default, while the same big value reads fine as a long.
            Assert.Equal(4, odd.GetValue("n", 4));
            Assert.Equal(-1, odd.GetValue("big", -1));
            Assert.Equal(99999999999L, odd.GetValue("big", 0L));
            Assert.Equal(DateTime.MinValue, odd.GetValue("t", DateTime.MinValue));
        }

        [Fact]
        public void RestStoreCatalogueKeepsOnlyValidCurrentEntries() {
            var now = new DateTime(2024, 6, 1, 12, 0, 0, DateTimeKind.Utc);
            var raw = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonStoreData>(@"{
                'items': [ {'item_id':'1','type':'durable','title':'Gem'}, {'item_id':'2','min_version':'1.10'}, {'item_id':'x'} ],
                'category': [ {'category_id':'10'}, {'category_id':'11','start_date':'2024-06-02 00:00:00'},
                              {'category_id':'12','end_date':'2024-06-01 12:00:00'} ],
                'primaryStore': [
                    {'args':[],'trade_id':'100','end_date':'2020-01-01 00:00:00','for':{'product_id':'p1','price':'1.99'},'get':{'items':[{'item_id':'1','amount':'5'}]},'category_ids':['10','11','10']},
                    {'args':[],'trade_id':'101','for':{'product_id':'p1'},'get':{'items':[{'item_id':'1','amount':'5'}]}},
                    {'args':[],'trade_id':'102','start_date':'2021-01-01 00:00:00','for':{'product_id':'p1'},'get':{'items':[{'item_id':'1','amount':'9'}]}},
                    {'args':[],'trade_id':'103','for':{'product_id':'p2'},'get':{'items':[{'item_id':'2','amount':'1'}]}},
                    {'args':[],'trade_id':'104','for':{'product_id':''},'get':{'items':[{'item_id':'1','amount':'1'}]}},
                    {'args':[],'trade_id':'105','max_version':'1.10','for':{'product_id':'p3'},'get':{'items':[{'item_id':'1','amount':'2'}]}},
                    {'args':[],'trade_id':'106','min_version':'1.9','for':{'product_id':'p3'},'get':{'items':[{'item_id':'1','amount':'3'}]}} ],
                'secondaryStore': [
                    {'args':[],'trade_id':'200','for':{'items':[{'item_id':'1','amount':'3'}]},'get':{'items':[{'item_id':'1','amount':'1'}]},'category_ids':['10']},
                    {'args':[],'trade_id':'201','for':{'items':[{'item_id':'1','amount':'3'}]},'get':{'items':[{'item_id':'1','amount':'0'}]}} ],
                'promos': [ {'rebate':'20','bonus':'x','trade_ids':['100','200','999']} ] }");
            // The catalogue is built as of 12:00 on 1 June 2024 for version 1.9. Versions compare
            // by number, so item 2, needing 1.10, is dropped, and so is the non-numeric item "x".
            // Category 11 starts later, and 12 ends exactly at now, leaving only 10.
            StoreData.Database db = StoreServiceHelper.MakeStoreData(raw, now, "1.9").database;
            Assert.Equal(new uint[] { 1 }, db.m_itemDict.Keys);
            Assert.Equal(StoreData.EProductType.durable, db.m_itemDict[1].type);
            Assert.Equal(new uint[] { 10 }, db.m_categoryDict.Keys);
            // Trades 100, 102 and 105 are kept, and 100's category list shrinks to the one
            // surviving id, listed once.
            Assert.Equal(new uint[] { 100, 102, 105 }, db.m_primaryTradeDict.Keys.OrderBy(k => k));
            Assert.Equal(new uint[] { 10 }, db.m_primaryTradeDict[100].categoryIds);
            Assert.Equal(new uint[] { 100, 200 }, db.m_categoryDict[10].tradeIds.OrderBy(k => k));
            Assert.Equal(1.99f, db.m_productDict["p1"].price);
            // Secondary trade 201 gives an amount of 0 and is dropped. Trade 200's cost is item 1
            // with amount 3.
            Assert.Equal(new uint[] { 200 }, db.m_secondaryTradeDict.Keys);
            Assert.Equal(new StoreData.ItemQuantity(1, 3), db.m_secondaryTradeDict[200].cost);
            // The promo keeps its 20% rebate, and the non-numeric bonus reads as 0. Its id 0 is
            // attached to trades 100 and 200, while unknown trade 999 is ignored.
            StoreData.Promo promo = db.m_promoDict[0];
            Assert.Equal(20u, promo.percentageRebate);
            Assert.Equal(0u, promo.percentageBonus);
            Assert.Equal(new uint[] { 0 }, db.m_primaryTradeDict[100].promoIds);
            Assert.Equal(new uint[] { 0 }, db.m_secondaryTradeDict[200].promoIds);
        }
    }
}
