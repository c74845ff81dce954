/*
 * Plays the satyr, the shop, consumables, outfits and interstitial ads through the host, and
 * checks Container models, MSDK event counts and screen text. Real-money purchases are answered
 * unpaid by default. BuyPaid turns MSDK.purchasesPaid on for one click and always turns it off
 * again, even if the click throws. SummonSatyr zeroes the rift timing data and cycles pause and
 * resume, so the satyr appears on the next session start. PlayToSatyrAdOffer waits first so that
 * rewarded ads are loaded, which makes a tap bring the video offer instead of a direct gift.
 */
using System.IO;
using System.Linq;
using Data;
using UI.Models;
using Xunit;
using Object = UnityEngine.Object;
using Reward = UI.Models.RiftModel.ERiftRewardType;

namespace Game.Tests {
    /// <summary>The satyr and its ad offers, consumables, the shop, outfits and ads, played through the host.</summary>
    public class ShopTests : GameRun {
        private const string k_Shop = "uiRoot/ShopMenuView/m_ScrollContentTransform/";
        /// <summary>
        /// "#1" is the platinum pack and the unsuffixed primary item is the Extra Slot unlock, as
        /// the shop listing test shows.
        /// </summary>
        private const string k_HcPack = "click " + k_Shop + "PrimaryShopItemView(Clone)#1/purchaseButton";
        private const string k_SlotUnlock = "click " + k_Shop + "PrimaryShopItemView(Clone)/purchaseButton";
        private const string k_Outfits = "uiRoot/HeroInfoView/scrollContentTransform/itemViewPrefab(Clone)";

        private static int Events(string name) {
            return MSDK.sentEvents.Count(e => e.name == name);
        }

        private static bool Interactable(string path) {
            // Reads the Button component of the object at the path.
            return Host.Session.Find(path).GetComponent<UnityEngine.UI.Button>().interactable;
        }

        /// <summary>Presses a real-money purchase button with a paid answer from the store.</summary>
        private static void BuyPaid(Host.Session game, string click) {
            MSDK.purchasesPaid = true;
            try {
                game.Execute(click);
                // The short wait lets the store's answer arrive before purchasesPaid is reset.
                game.Execute("wait 0.2");
            } finally {
                MSDK.purchasesPaid = false;
            }
        }

        /// <summary>Opens the shop and buys the 100 platinum pack with a paid answer from the store.</summary>
        private static Host.Session PlayToShopWithPlatinum() {
            Host.Session game = PlayToMain();
            // Menu button 3 opens the shop.
            game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons3/menuButton");
            BuyPaid(game, k_HcPack);
            return game;
        }

        /// <summary>The satyr's timers run on the wall clock: the test's rift data lets it come at once, from the next session start (resume).</summary>
        private static void SummonSatyr(Host.Session game) {
            // With no first-spawn time, no random spread and no stage requirement, the satyr is
            // due at once. It is only checked at a session start, hence the pause and resume.
            Container.riftData.timeToFirstSpawn = 0;
            Container.riftData.spawnTimeVariability = 0;
            Container.riftData.firstSpawnStage = 0;
            game.Execute("pause");
            game.Execute("resume");
            game.Execute("wait 0.2");
            Assert.True(Container.riftModel.isSatyrActive);
        }

        /// <summary>Lets the satyr come once rewarded ads are loaded and taps it: it offers its gift for a video.</summary>
        private static Host.Session PlayToSatyrAdOffer() {
            Host.Session game = PlayToMain();
            // Five seconds lets rewarded ads load before the satyr comes.
            game.Execute("wait 5");
            SummonSatyr(game);
            game.Execute("tap fullSceneGameplayObjects/RiftView");
            game.Execute("wait 1");
            return game;
        }

        /// <summary>The reward the rift rolled reached the counters or the inventory.</summary>
        private static void AssertRewardArrived() {
            // Tests start with no currency, so any payout raises the counter above zero. Every
            // other reward type is expected in consumable slot 0, matching the consumable cached
            // by the rift.
            switch (Container.riftModel.currentRewardType) {
                case Reward.SoftCurrency_Ad:
                case Reward.SoftCurrency_NoAd:
                    Assert.True(Container.currencyModel.softCurrency > 0);
                    break;
                case Reward.HardCurrency_Ad:
                case Reward.HardCurrency_NoAd:
                    Assert.True(Container.currencyModel.hardCurrency > 0);
                    break;
                default:
                    Assert.Equal(Container.riftModel.consumableAdRewardCached, Container.inventoryModel.GetConsumableInSlot(0));
                    break;
            }
        }

        // J9
        [Fact]
        public void TappedSatyrGivesItsGift() {
            Host.Session game = PlayToMain();
            SummonSatyr(game);
            // With no ad loaded, the tap gives the gift directly after the eight-second wait, and
            // the rolled type is one of the no-ad kinds.
            Assert.False(Container.adModel.adLoaded);
            game.Execute("tap fullSceneGameplayObjects/RiftView");
            game.Execute("wait 8");
            Assert.False(Container.riftModel.isSatyrActive);
            Assert.Contains(Container.riftModel.currentRewardType, new[] { Reward.SoftCurrency_NoAd, Reward.HardCurrency_NoAd, Reward.Consumable_NoAd });
            Assert.Equal(1, Stat(StatTrackingData.EStatType.SatyrGiftsCollected));
            AssertRewardArrived();
        }

        [Fact]
        public void UntappedSatyrLeavesAfterItsTimeAndGivesNothing() {
            Host.Session game = PlayToMain();
            SummonSatyr(game);
            // A zero duration makes the satyr leave on the next update, so the later tap finds
            // nothing to collect.
            Container.riftData.duration = 0;
            game.Execute("wait 0.2");
            Assert.False(Container.riftModel.isSatyrActive);
            game.Execute("tap fullSceneGameplayObjects/RiftView");
            game.Execute("wait 8");
            Assert.Equal(0, Stat(StatTrackingData.EStatType.SatyrGiftsCollected));
            Assert.Equal(0, Container.currencyModel.softCurrency + Container.currencyModel.hardCurrency);
        }

        // J16 (through J9)
        [Fact]
        public void WatchedRewardedAdPaysTheSatyrsGift() {
            Host.Session game = PlayToSatyrAdOffer();
            // The video offer is open, and no gift has been counted yet.
            Assert.Contains("queryView/contextText: The satyr has a gift for you! Watch a video to claim it?", game.Execute("show uiRoot/queryView"));
            Assert.Equal(0, Stat(StatTrackingData.EStatType.SatyrGiftsCollected));

            game.Execute("click uiRoot/queryView/yesButton");
            game.Execute("wait 0.2");
            Assert.Contains("claimView/contextText: You received your gift!", game.Execute("show uiRoot/claimView"));
            // Claiming the ad's reward registers the device for push notifications.
            Assert.Equal(1, MSDK.Notification_IsRegisteredForPush());
            game.Execute("click uiRoot/claimView/claimButton");
            game.Execute("wait 8");
            Assert.Equal(1, Stat(StatTrackingData.EStatType.VideosWatched));
            Assert.Equal(1, Stat(StatTrackingData.EStatType.SatyrGiftsCollected));
            AssertRewardArrived();
        }

        [Fact]
        public void DeclinedAdOfferGivesNothingAndFreesTheSatyr() {
            Host.Session game = PlayToSatyrAdOffer();
            Assert.True(Container.riftModel.adActive);
            // While the ad offer is open, no new satyr may spawn.
            Assert.False(Container.riftModel.ShouldSpawnSatyr());
            game.Execute("click uiRoot/queryView/noButton");
            game.Execute("wait 3");
            Assert.False(Host.Session.Find("uiRoot/queryView").activeSelf);
            Assert.False(Container.riftModel.adActive);
            Assert.Equal(0, Stat(StatTrackingData.EStatType.SatyrGiftsCollected));
            Assert.Equal(0, Container.currencyModel.softCurrency + Container.currencyModel.hardCurrency);
        }

        // J11
        [Fact]
        public void RealMoneyPurchasesAreAnsweredUnpaid() {
            Host.Session game = PlayToMain();
            game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons3/menuButton");
            string shop = game.Execute("show uiRoot/ShopMenuView");
            Assert.Contains("PrimaryShopItemView(Clone)#1/itemName: Pile of Platinum", shop);
            Assert.Contains("PrimaryShopItemView(Clone)#1/costText: $0.99", shop);
            Assert.Contains("PrimaryShopItemView(Clone)/itemName: Extra Slot", shop);
            // A secondary item cannot be bought while there is no platinum.
            Assert.False(Interactable(k_Shop + "SecondaryShopItemView(Clone)/purchaseButton"));

            // Both purchases are answered unpaid. No platinum arrives, the slot unlock stays
            // listed, there are still 2 slots, the premium flag stays off and no error popup
            // shows.
            game.Execute(k_HcPack);
            game.Execute(k_SlotUnlock);
            game.Execute("wait 0.2");
            shop = game.Execute("show uiRoot/ShopMenuView");
            Assert.Contains("hardCurrencyText: 0", shop);
            Assert.Contains("PrimaryShopItemView(Clone)/itemName: Extra Slot", shop);
            Assert.Equal(2, Container.inventoryModel.maxSlots);
            Assert.False(Container.interstitialAdModel.premiumPurchaseMade);
            Assert.False(Host.Session.Find("uiRoot/GenericPopupView").activeSelf);
        }

        [Fact]
        public void FullInventoryAsksFirstThenSpendsThePurchaseAtOnce() {
            const string k_Buy = "click " + k_Shop + "SecondaryShopItemView(Clone)#2/purchaseButton";
            Host.Session game = PlayToShopWithPlatinum();
            // Each consumable costs 30. The first two buys fill the two slots (100 − 60 = 40), and
            // the third opens the full-inventory popup without charging. Cancelling charges
            // nothing either.
            game.Execute(k_Buy);
            game.Execute(k_Buy);
            game.Execute(k_Buy);
            game.Execute("wait 0.2");
            Assert.True(Host.Session.Find("uiRoot/fullInventoryPopup").activeSelf);
            Assert.Equal(40, Container.currencyModel.hardCurrency);
            game.Execute("click uiRoot/fullInventoryPopup/cancelButton");
            Assert.Equal(40, Container.currencyModel.hardCurrency);

            int fought = Container.progressionModel.battleProgression;
            game.Execute(k_Buy);
            // Confirming charges 30 (40 → 10) and uses the item at once, which moves battle
            // progression on by one. Slot 1 still holds a sudden-death consumable, and with only
            // 10 left the button is no longer interactable.
            game.Execute("click uiRoot/fullInventoryPopup/confirmButton");
            game.Execute("wait 2");
            Assert.Equal(10, Container.currencyModel.hardCurrency);
            Assert.Equal(fought + 1, Container.progressionModel.battleProgression);
            Assert.Equal("ConsSuddenDeath", Container.inventoryModel.GetConsumableInSlot(1).name);
            Assert.False(Interactable(k_Shop + "SecondaryShopItemView(Clone)#2/purchaseButton"));
        }

        [Fact]
        public void RestoreBringsBackThePaidSlotUnlock() {
            Host.Session game = PlayToMain();
            game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons3/menuButton");
            // A paid slot unlock raises the slot count to 3 and removes the offer from the shop.
            BuyPaid(game, k_SlotUnlock);
            Assert.Equal(3, Container.inventoryModel.maxSlots);
            Assert.DoesNotContain("Extra Slot", game.Execute("show uiRoot/ShopMenuView"));

            game.Execute("quit");
            // Deleting the GameSave folder makes the next launch start with 2 slots again. The
            // store's restore, through the "#4" primary button, brings back 3 slots and the
            // premium flag, even though purchases are answered unpaid.
            Directory.Delete(Path.Combine(m_Dir, "GameSave"), true);
            game = PlayToMain();
            Assert.Equal(2, Container.inventoryModel.maxSlots);
            game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons3/menuButton");
            game.Execute("click " + k_Shop + "PrimaryShopItemView(Clone)#4/purchaseButton");
            game.Execute("wait 0.2");
            Assert.Equal(3, Container.inventoryModel.maxSlots);
            Assert.True(Container.interstitialAdModel.premiumPurchaseMade);
        }

        // J10
        [Fact]
        public void ShopConsumableIsUsedFromItsSlotAndRunsOut() {
            Host.Session game = PlayToShopWithPlatinum();
            Assert.False(Active("uiRoot/ConsumableView0/consumableIcon"));
            // The first secondary item is the golden-touch consumable, which goes into slot 0 and
            // shows its icon.
            game.Execute("click " + k_Shop + "SecondaryShopItemView(Clone)/purchaseButton");
            game.Execute("wait 0.2");
            Assert.Equal("ConsGoldenTouch", Container.inventoryModel.GetConsumableInSlot(0).name);
            Assert.True(Active("uiRoot/ConsumableView0/consumableIcon"));

            game.Execute("click uiRoot/ConsumableView0");
            game.Execute("wait 1");
            // Using it empties the slot, shows the buff popup and starts a 30-second readout.
            Assert.Null(Container.inventoryModel.GetConsumableInSlot(0));
            Assert.Contains("BuffPopupView/abilityName: Golden Touch", game.Execute("show uiRoot/BuffPopupView"));
            Assert.Contains("timerReadout: 00:30", game.Execute("show uiRoot/ActiveAbilityMasterView"));
            // The effect's clock is the wall clock: 30 s of it pass.
            ConsumableModel golden = Container.consumableModelList.Single(m => m.m_ConsumableData.name == "ConsGoldenTouch");
            Assert.True(golden.IsActive());
            // Moving the start time back 30 seconds ends the effect on the next update, and the
            // readout disappears.
            golden.startOfActivation = golden.startOfActivation.AddSeconds(-30);
            game.Execute("wait 0.2");
            Assert.False(golden.IsActive());
            Assert.DoesNotContain("timerReadout", game.Execute("show uiRoot/ActiveAbilityMasterView"));
        }

        // Band practice gives each hired bandmate its bonus levels once.
        [Fact]
        public void BandPracticeAddsItsLevelsToEachHiredBandmate() {
            Seed("sidekick_model_0", "\"level\":\"10\"");
            // Bandmate 0 is seeded at level 10 and slot 0 with the seeded consumable entry. Using
            // it raises bandmate 0 from 10 to 12, while bandmate 1, never hired at level 0, stays
            // at 0.
            Seed("inventory_model", "\"inventory_slot_0\":\"7\"");
            Host.Session game = PlayToMain();
            game.Execute("click uiRoot/ConsumableView0");
            game.Execute("wait 1");
            Assert.Equal(12, Container.sidekickModelList[0].level);
            Assert.Equal(0, Container.sidekickModelList[1].level);
        }

        [Fact]
        public void LockedSlotOffersTheUnpaidUnlock() {
            Host.Session game = PlayToMain();
            // With 2 slots, ConsumableView2 is the locked third slot, and tapping it opens the
            // unlock popup with its price.
            game.Execute("click uiRoot/ConsumableView2");
            Assert.Contains("lockedItemSlotPopup/costText: $2.99", game.Execute("show uiRoot/lockedItemSlotPopup"));
            game.Execute("click uiRoot/lockedItemSlotPopup/buyButton");
            // The unlock is answered unpaid, so there are still 2 slots.
            game.Execute("wait 0.2");
            Assert.Equal(2, Container.inventoryModel.maxSlots);
        }

        // J12
        [Fact]
        public void PlatinumOutfitIsBoughtAndEquipped() {
            Host.Session game = PlayToShopWithPlatinum();
            // Two packs give 200 platinum, enough for the 150 jacket.
            BuyPaid(game, k_HcPack);
            game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons0/menuButton");
            game.Execute("click uiRoot/HeroMenuView/customizeHeroButton");
            string screen = game.Execute("show uiRoot/HeroInfoView");
            Assert.Contains("platinumAmountText: 200", screen);
            Assert.Contains("(Clone)#4/itemNameText: PLATINUM JACKET", screen);
            Assert.Contains("(Clone)#4/actionButtonCost: 150", screen);

            game.Execute("click " + k_Outfits + "#4/actionButton");
            // The first click buys the jacket (200 − 150 = 50) and the second equips it, setting
            // body variation 3. The tree then shows the equipped marker under that item.
            game.Execute("click " + k_Outfits + "#4/actionButton");
            screen = game.Execute("tree uiRoot/HeroInfoView");
            Assert.Contains("platinumAmountText: 50", game.Execute("show uiRoot/HeroInfoView"));
            Assert.Equal(3, Container.heroModel.currentBodyVariationID);
            Assert.Contains("itemViewPrefab(Clone)#4\n      itemNameText\n      itemInfoTextEquiped\n      itemInfoTextUnequiped\n      actionButtonText\n      actionButtonColorizer [button]\n      actionButtonCost\n      equipedParent", screen.Replace("\r", ""));

            // The weapon tab lists the first guitar in the unsuffixed item.
            game.Execute("click uiRoot/HeroInfoView/weaponTab/toggleButton");
            Assert.Contains("(Clone)/itemNameText: OLD SIX-STRING", game.Execute("show uiRoot/HeroInfoView"));
        }

        // An outfit unlocked by fans adds its crit chance to the hero's.
        [Fact]
        public void FanOutfitRaisesTheCritChanceShownInHeroInfo() {
            // Fifty prestige points unlock the fan outfit, and its crit bonus is included in the
            // 12% the hero info shows.
            Seed("progression_model", "\"prestige_points\":\"50\"");
            Host.Session game = PlayToMain();
            game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons0/menuButton");
            game.Execute("click uiRoot/HeroMenuView/customizeHeroButton");
            Assert.Contains("critChanceText: 12%\n", game.Execute("show uiRoot/HeroInfoView").Replace("\r", ""));
        }

        [Fact]
        public void FacebookOutfitOpensItsPopupAndStaysLocked() {
            Host.Session game = PlayToMain();
            game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons0/menuButton");
            game.Execute("click uiRoot/HeroMenuView/customizeHeroButton");
            Assert.Contains("(Clone)#1/itemNameText: FAN PAGE SHIRT", game.Execute("show uiRoot/HeroInfoView"));
            // The outfit's button opens its popup instead of buying the outfit.
            game.Execute("click " + k_Outfits + "#1/actionButton");
            string popup = game.Execute("show uiRoot/FacebookPopupView");
            Assert.Contains("FacebookPopupView/bandanaEffectText: Critical damage +25%", popup);
            Assert.Contains("FacebookPopupView/shirtNameText: Fan Page Shirt", popup);
            Assert.Contains("FacebookPopupView/guitarNameText: Fan Page Guitar", popup);

            // Closing the popup leaves the outfit locked, and the hero keeps body variation 0.
            game.Execute("call uiRoot/FacebookPopupView ClosePopup");
            Assert.False(Host.Session.Find("uiRoot/FacebookPopupView").activeSelf);
            Assert.False(Container.variationModelList.Single(m => m.variationData.name == "BodyFacebook").unlocked);
            Assert.Equal(0, Container.heroModel.currentBodyVariationID);
        }

        // J17
        [Fact]
        public void EverySixthMenuTapShowsAnInterstitialFirst() {
            Host.Session game = PlayToMain();
            int before = Events("09A_ADVERTISEMENT_INTERSTITIAL");
            // Five clicks on menu button 0 toggle the hero menu an odd number of times, so it ends
            // open and no ad has been shown.
            for (int i = 0; i < 5; i++) {
                game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons0/menuButton");
            }
            Assert.True(Container.mainHeroMenuModel.menuVisible);
            Assert.Equal(before, Events("09A_ADVERTISEMENT_INTERSTITIAL"));
            // The sixth click shows an interstitial first. After it the menu is closed, and the ad
            // model no longer has an ad loaded.
            game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons0/menuButton");
            Assert.Equal(before + 1, Events("09A_ADVERTISEMENT_INTERSTITIAL"));
            game.Execute("wait 0.2");
            Assert.False(Container.mainHeroMenuModel.menuVisible);
            Assert.False(Container.interstitialAdModel.adLoaded);
        }

        [Fact]
        public void PaidPurchaseRemovesInterstitials() {
            Host.Session game = PlayToShopWithPlatinum();
            // The paid platinum pack sets the premium flag.
            Assert.True(Container.interstitialAdModel.premiumPurchaseMade);
            int before = Events("09A_ADVERTISEMENT_INTERSTITIAL");
            // Ten clicks show no interstitial, and the even number of toggles leaves the menu
            // closed.
            for (int i = 0; i < 10; i++) {
                game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons0/menuButton");
            }
            Assert.Equal(before, Events("09A_ADVERTISEMENT_INTERSTITIAL"));
            Assert.False(Container.mainHeroMenuModel.menuVisible);
        }
    }
}
