/*
 * Each test runs a LocalGameServer whose URL is put in GAME_SERVER_URL. It then starts
 * OnlineServiceFacade with its private m_UseRestAPI flag forced on and checks both sides: what the
 * client got, and what the server recorded as request counts, registered profiles and stored
 * saves. Start builds the engine and facade anew on every call, so calling it twice in one test is
 * a restart over the same save folder and server state. PlayToMainOnRest does the same through the
 * host's full start. Failures are produced by adding request names to the server's failing set
 * before starting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Assets.Scripts;
using Assets.Scripts.Online.Controllers;
using BelroLix.Houston.DataModel;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    /// <summary>The REST back end (RestAPIController and 002_BelroLix's services) through the facade, against the game-server stand-in.</summary>
    public class RestTests : GameRun {
        private readonly LocalGameServer m_Server;

        public RestTests() {
            // The server's state file sits in m_Dir beside the game's saves, so it lasts for one
            // test.
            m_Server = new LocalGameServer(Path.Combine(m_Dir, "server-state.json"));
            // xUnit builds a new instance for each test, so every test gets its own server and
            // URL.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_Server.url);
        }

        public override void Dispose() {
            // The server is shut down and the variable cleared before the base cleanup, so a later
            // test cannot reach this server.
            m_Server.Dispose();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
            base.Dispose();
        }

        /// <summary>A new start on the REST setting: Init, then frames until its callback fires.</summary>
        private static IOnlineController Start() {
            Engine.Reset();
            OnlineServiceFacade facade = new GameObject("OnlineServiceFacade").AddComponent<OnlineServiceFacade>();
            // Reflection sets the private field so that Init takes the REST path.
            typeof(OnlineServiceFacade).GetField("m_UseRestAPI", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(facade, true);
            IOnlineController online = facade;
            bool ready = false;
            online.Init(() => ready = true);
            Stopwatch clock = Stopwatch.StartNew();
            // Frames are stepped at 30 per second, with 10 s of real time as the limit. If the
            // callback never fires, the assert below fails the test.
            while (!ready && clock.ElapsedMilliseconds < 10000) {
                Engine.Step(1f / 30f);
                Thread.Sleep(1);
            }
            Assert.True(ready);
            return online;
        }

        [Fact]
        public void StartUpLoadsKeysEnvironmentProfileSaveAndStore() {
            IOnlineController online = Start();
            foreach (string request in new[] { "keys", "environment", "register", "game_get", "game_set", "store" }) {
                // Each start-up request is made exactly once. The game_set comes from the first
                // start uploading its new local save.
                Assert.Equal(1, m_Server.RequestCount(request));
            }
            Assert.Equal("0", online.GetHoustonKey("newversionavailable"));
            var ab = online.GetABTestingData().abTestingData;
            Assert.Equal("AdFriction", ab.testName);
            Assert.True(ab.testState);
            // The first subject's first parameter set maps ClickBetweenInts to "10", as sent by
            // the server.
            Assert.Equal("10", ab.subjects[0].subjectParams[0]["ClickBetweenInts"]);

            StoreData.Database store = online.GetStoreData(DateTime.UtcNow).database;
            // There are four primary trades. 1001's price comes through its product, 1004 gives an
            // item whose parameters include slot_unlock, and secondary trade 2010 costs
            // ItemQuantity(3, 20) in category 3.
            Assert.Equal(4, store.m_primaryTradeDict.Count);
            Assert.Equal("$0.99", store.m_productDict[store.m_primaryTradeDict[1001].productId].formattedPrice);
            Assert.Contains("slot_unlock", store.m_itemDict[store.m_primaryTradeDict[1004].gettings[0].itemId].paramDict.Values);
            Assert.Equal(new StoreData.ItemQuantity(3, 20), store.m_secondaryTradeDict[2010].cost);
            Assert.Equal(3u, store.m_secondaryTradeDict[2010].categoryIds[0]);
        }

        [Fact]
        public void PrimaryPurchaseStaysUnpaid() {
            bool? paid = null;
            // paid starts as null, so Assert.False passes only if the callback ran before
            // BuyPrimaryItem returned and reported false.
            Start().BuyPrimaryItem(1001, (id, success) => paid = success, null);
            Assert.False(paid);
        }

        [Fact]
        public void SavesAreKeptLocallyUploadedWhenNewerAndDownloadedWhenLost() {
            IOnlineController online = Start();
            // Exactly one profile is registered, and its token keys the save stored on the server.
            string token = Assert.Single(m_Server.profiles).Value;
            Assert.Contains("fileVersion", m_Server.saves[token]);
            online.GetPersistentSavedDataValue("currency_model", true, false).SetValue("hard_currency", 42);
            online.FlushAllDataToPersistentStore();

            // The local copy is newer than the one uploaded at the first start, so it is uploaded.
            Assert.Equal(42, Start().GetPersistentSavedDataValue("currency_model", true, false).GetValue("hard_currency", 0));
            // The second game_set is this start's upload of the newer local copy.
            Assert.Equal(2, m_Server.RequestCount("game_set"));
            Assert.Contains("hard_currency", m_Server.saves[token]);

            // With the local save gone, the server's copy is the save, written to disk whole: a later
            // change and the next start keep it on both sides.
            Directory.Delete(Path.Combine(m_Dir, "GameSave"), true);
            online = Start();
            Assert.Equal(42, online.GetPersistentSavedDataValue("currency_model", true, false).GetValue("hard_currency", 0));
            // Taking the server's copy sends nothing back, so the count is still 2.
            Assert.Equal(2, m_Server.RequestCount("game_set"));
            online.GetPersistentSavedDataValue("hero_model", true, false).SetValue("level", 3);
            online.FlushAllDataToPersistentStore();
            // The later hero change, flushed locally, does not lose the downloaded currency on the
            // next start.
            Assert.Equal(42, Start().GetPersistentSavedDataValue("currency_model", true, false).GetValue("hard_currency", 0));
            Assert.Contains("hard_currency", m_Server.saves[token]);
        }

        [Fact]
        public void ServerSaveWhoseVersionLacksFileVersionCountsAsVersionZero() {
            Seed("currency_model", "\"hard_currency\":\"5\"");
            // The seeded local save gets a version file with no fileVersion in it.
            File.WriteAllText(Path.Combine(m_Dir, "GameSave", "version"), "{\"m_Data\":{},\"m_DataObjects\":{}}");
            Start();
            // The uploaded copy keeps that version file without fileVersion, and the next start
            // still reads 5.
            Assert.DoesNotContain("fileVersion", Assert.Single(m_Server.saves).Value);
            Assert.Equal(5, Start().GetPersistentSavedDataValue("currency_model", true, false).GetValue("hard_currency", 0));
        }

        [Fact]
        public void FailedSignInAndStoreLeaveTheProfileOfflineAndTheStoreEmpty() {
            m_Server.failing.Add("register");
            m_Server.failing.Add("store");
            IOnlineController online = Start();
            // Without a profile nothing is fetched or stored on the server, the store stays empty
            // and the Houston key still reads "0". The local save is still written under
            // GameSave/Private.
            Assert.Equal(0, m_Server.RequestCount("game_get"));
            Assert.Empty(m_Server.saves);
            Assert.Empty(online.GetStoreData(DateTime.UtcNow).database.m_primaryTradeDict);
            Assert.Equal("0", online.GetHoustonKey("newversionavailable"));
            online.GetPersistentSavedDataValue("currency_model", true, false).SetValue("hard_currency", 7);
            online.FlushAllDataToPersistentStore();
            Assert.True(File.Exists(Path.Combine(m_Dir, "GameSave", "Private", "currency_model")));
        }

        /// <summary>The host's start on the REST setting, into the Main scene.</summary>
        private static Host.Session PlayToMainOnRest() {
            Host.Session game = Host.Session.Start();
            // The flag is set on the facade that Host.Session.Start created, before the privacy
            // and permission clicks let the start continue.
            typeof(OnlineServiceFacade).GetField("m_UseRestAPI", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(OnlineServiceFacade.instance, true);
            game.Execute("click LoadingCanvas/PrivacyPolicyPopupView/continueButton");
            game.Execute("wait 1");
            game.Execute("click LoadingCanvas/AndroidPermissionGranter/initialPermissionView/okButton");
            Stopwatch clock = Stopwatch.StartNew();
            // Poll in 0.1 s game waits, for at most 10 s of real time, until Container appears,
            // then wait 2 more seconds.
            while (Container == null && clock.ElapsedMilliseconds < 10000) {
                game.Execute("wait 0.1");
                Thread.Sleep(1);
            }
            game.Execute("wait 2");
            return game;
        }

        [Fact]
        public void HostStartOnRestReachesMainWithTheShopFromTheServersStore() {
            PlayToMainOnRest();
            DataContainer data = Container;
            Assert.Equal(1, m_Server.RequestCount("store"));
            // All from the single store request: three primary packs by amount, the slot unlock at
            // $2.99 and four secondary entries.
            Assert.Equal(new[] { 100, 550, 1200 }, data.shopMenuModel.primaryStore.ConvertAll(p => p.amount));
            Assert.Equal("$2.99", data.shopMenuModel.unlockSlotPurchase.price);
            Assert.Equal(4, data.shopMenuModel.secondaryStore.Count);
        }

        [Fact]
        public void LockedSlotWithoutItsStoreEntryTellsThePurchaseIsUnavailable() {
            m_Server.failing.Add("store");
            Host.Session game = PlayToMainOnRest();
            game.Execute("click uiRoot/ConsumableView2");
            game.Execute("click uiRoot/lockedItemSlotPopup/buyButton");
            // With the store request failed there is no slot-unlock entry, so pressing buy opens
            // the no-connection dialog.
            Assert.True(Active("uiRoot/noConnectionDialog"));
        }
    }
}
