/*
 * Plays the core loop end to end through a Host.Session started by the inherited PlayToMain. It
 * drives the game with text commands ("click", "tap", "wait", "show") and checks both the text
 * that "show" returns and the model values read from the DataContainer. Gold only comes from
 * tapping, so tests that need gold or hero levels first build them up with Earn and LevelHeroTo.
 * GameRun resets the engine and points saves at a new folder for each test instance, so every test
 * starts a new game, where the first enemy has the 3 HP several expectations rely on.
 */
using System;
using Data;
using UI.Models;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests {
    /// <summary>The core loop played through the host: tapping, hero and bandmate upgrades, bandmate info, skills, bosses and eras.</summary>
    public class CoreLoopTests : GameRun {
        /// <summary>
        /// Full click command up to the menu button index; a digit is appended to pick the button.
        /// "0" opens the hero menu and "1" the bandmate menu, as the tests below use them.
        /// </summary>
        private const string k_Menu = "click uiRoot/MenuButtonsView/m_MenuButtons";
        /// <summary>
        /// Path of the bandmate row cloned from the prefab; the "#1" suffix used below picks
        /// another clone of the same name.
        /// </summary>
        private const string k_Item = "uiRoot/SidekickMenuView/sidekickContainer/sidekickItemPrefab(Clone)";

        /// <summary>
        /// The target is an absolute balance, not an amount to add, so gold already held counts
        /// toward it. TapUntil fails the test if 2000 taps do not reach it.
        /// </summary>
        private static void Earn(Host.Session game, double gold) {
            TapUntil(game, () => Container.currencyModel.softCurrency >= gold);
        }

        /// <summary>Opens the hero menu and buys hero levels with tapped gold up to level.</summary>
        private static void LevelHeroTo(Host.Session game, int level) {
            game.Execute(k_Menu + "0/menuButton");
            // Each pass earns exactly the current next-level cost, which is read again after every
            // purchase, then buys one level. A hero already at or past level buys nothing, though
            // the menu is still opened.
            while (Container.heroModel.level < level) {
                Earn(game, Container.heroModel.nextLevelCost);
                game.Execute("click uiRoot/HeroMenuView/upgradeButton");
            }
        }

        // J1
        [Fact]
        public void TapDamagesTheEnemyAndItsCoinsPayGold() {
            Host.Session game = PlayToMain();
            // A tap aimed at a menu button must not reach the enemy, so its health is still the
            // starting 3.
            game.Execute("tap uiRoot/MenuButtonsView/m_MenuButtons3/menuButton");
            Assert.Equal(3, Container.enemyModel.enemyHealth);
            game.Execute("tap");
            // The damage is checked three ways: the HP text, the bar as a truncated whole percent
            // (health 2 gives 100*2/3 = 66.67, cast to 66), and the floating particle showing the
            // damage dealt, 3 - health.
            double health = Container.enemyModel.enemyHealth;
            string screen = game.Execute("show uiRoot/GameplayView");
            Assert.True(health < 3);
            Assert.Contains("enemyHealthText: " + health + " HP", screen);
            Assert.Contains("normalHealthBarSlider: [" + (int)(100 * health / 3) + "]", screen);
            Assert.Contains("m_StringParticleManager/StringParticle: " + (3 - health), screen);

            // Killing the first enemy moves battle progression to 1; the 4-second wait lets its
            // coins turn into gold before the gold text is read.
            TapUntil(game, () => Container.progressionModel.battleProgression == 1);
            game.Execute("wait 4");
            screen = game.Execute("show uiRoot/GameplayView");
            Assert.True(Container.currencyModel.softCurrency > 0);
            Assert.Contains("goldText: " + Container.currencyModel.softCurrency, screen);
            Assert.Contains("battleProgressionText: 1/5", screen);
        }

        // J2
        [Fact]
        public void HeroUpgradeSpendsGoldForTapDamage() {
            Host.Session game = PlayToMain();
            // The level-2 purchase must take exactly 5 gold, checked by the difference in the
            // balance rather than by its value.
            Earn(game, 5);
            double gold = Container.currencyModel.softCurrency;
            game.Execute(k_Menu + "0/menuButton");
            game.Execute("click uiRoot/HeroMenuView/upgradeButton");
            string screen = game.Execute("show uiRoot/HeroMenuView");
            Assert.Contains("heroLevel: 2", screen);
            Assert.Contains("tapDamage: 2", screen);
            Assert.Equal(gold - 5, Container.currencyModel.softCurrency);
        }

        // Gold past the last suffix is written with its own power of ten.
        [Fact]
        public void GoldPastTheLastSuffixShowsInExponentForm() {
            // Seeding the currency save before PlayToMain makes the game start with 2.5e94 gold.
            // The expected text has two decimals and a bare exponent, and carriage returns are
            // stripped so the trailing newline matches on any platform.
            Seed("currency_model", "\"soft_currency\":\"2.5E+94\"");
            Host.Session game = PlayToMain();
            Assert.Contains("goldText: 2.50e94\n", game.Execute("show uiRoot/GameplayView").Replace("\r", ""));
        }

        // A view switched off and on again leaves no pickups or flash material of its first life behind.
        [Fact]
        public void ViewsSwitchedOffAndOnAgainLeaveNothingBehind() {
            Host.Session game = PlayToMain();
            UnityEngine.GameObject coins = Host.Session.Find("uiRoot/CollectableManagerView");
            // Counts every transform under the pickup view, inactive ones included (the true
            // argument), so that any object left over after the toggle and one short wait would
            // change the count.
            int objects = coins.GetComponentsInChildren<UnityEngine.Transform>(true).Length;
            coins.SetActive(false);
            coins.SetActive(true);
            game.Execute("wait 0.1");
            Assert.Equal(objects, coins.GetComponentsInChildren<UnityEngine.Transform>(true).Length);

            UnityEngine.GameObject hero = Host.Session.Find("fullSceneHeroSpawn/HeroView");
            // The first SVG renderer of the hero is kept, and the view is cycled off, on and off
            // again; once a short wait has passed, that renderer must no longer hold an opaque
            // material.
            SVGImporter.SVGRenderer part = hero.GetComponentsInChildren<SVGImporter.SVGRenderer>(true)[0];
            hero.SetActive(false);
            hero.SetActive(true);
            hero.SetActive(false);
            game.Execute("wait 0.1");
            Assert.Null((object) part.opaqueMaterial);
        }

        // J3
        [Fact]
        public void BoughtBandmateJoinsTheStageAndAttacks() {
            Host.Session game = PlayToMain();
            Earn(game, 25);
            game.Execute(k_Menu + "1/menuButton");
            game.Execute("click " + k_Item + "/lvlUpBtn");
            Assert.Contains("lvlText: 1", game.Execute("show " + k_Item));
            // The first skill comes at level 10, so the skill progress shows a tenth.
            Assert.Equal(0.1f, Host.Session.Find(k_Item).GetComponent<UI.Views.SidekickMenuItemView>().skillLevelUp.fillAmount, 3);
            // Buying activates the first spawn point's bandmate. Total damage is snapshotted and
            // must grow over 3 seconds with no taps, so the increase can only come from the
            // bandmate.
            Assert.True(Active("sidekickSpawnPoints/SidekickView0"));
            double dealt = Container.statTrackingModel[StatTrackingData.EStatType.TotalDamageDone];
            game.Execute("wait 3");
            Assert.True(Container.statTrackingModel[StatTrackingData.EStatType.TotalDamageDone] > dealt);
        }

        // J4
        [Fact]
        public void BandmateInfoShowsNameInstrumentAndSkills() {
            Host.Session game = PlayToMain();
            game.Execute(k_Menu + "1/menuButton");
            // The hero button of the second bandmate row opens its info view; closing it must
            // deactivate the view.
            game.Execute("click " + k_Item + "#1/heroBtn");
            string screen = game.Execute("show uiRoot/SidekickInfoView");
            Assert.Contains("sidekickNameText: Low Rider", screen);
            Assert.Contains("instrumentNameText: Bass", screen);
            Assert.Contains("skillName: Deep Groove", screen);
            game.Execute("click uiRoot/SidekickInfoView/closeViewBtn");
            Assert.False(Active("uiRoot/SidekickInfoView"));
        }

        // J5
        [Fact]
        public void ShredHitsForTenTimesTapDamageThenCoolsDown() {
            Host.Session game = PlayToMain();
            // The first skill row is bought at hero level 3 with 20 earned gold, and buying it
            // makes SkillView0 appear.
            LevelHeroTo(game, 3);
            Earn(game, 20);
            game.Execute("click uiRoot/HeroMenuView/heroScrollContent/HeroMenuItemView(Clone)/upgradeButton");
            Assert.True(Active("uiRoot/SkillView0"));
            game.Execute("wait 2");
            // The skill button is clicked twice. An InstantKillsUsed count of exactly 1 shows the
            // second click, made during the cooldown, did not fire it again.
            game.Execute("click uiRoot/SkillView0");
            game.Execute("click uiRoot/SkillView0");
            string screen = game.Execute("show");
            Assert.Contains("StringParticle: " + 10 * Container.heroModel.tapDamage, screen);
            Assert.Contains("popupText: Deals 10x your tap damage at once!", screen);
            Assert.Contains("HeroMenuItemView(Clone)/infoText: Deals 10x your tap damage at once!", screen);
            Assert.Contains("HeroMenuItemView(Clone)#1/infoText: Critical chance +25%", screen);
            // The next level of a skill bought at 20 costs one growth step (x1.5) more.
            Assert.Contains("HeroMenuItemView(Clone)/upgradeCostText: 30\n", screen.Replace("\r", ""));
            // The timer may already have ticked once by the time the screen is shown, so 29 and 30
            // are both accepted.
            Assert.Matches(@"SkillView0/timerText: 00:(29|30)", screen);
            Assert.Equal(1, Container.statTrackingModel[StatTrackingData.EStatType.InstantKillsUsed]);
        }

        // J14
        [Fact]
        public void FledBossIsFoughtAgainFromGrindAndBeatenForTheNextStage() {
            Host.Session game = PlayToMain();
            // Grind kills lead to a miniboss, whose screen shows a boss timer.
            TapUntil(game, () => Container.gameplayModel.currentState == EGameplayState.MiniBoss);
            Assert.Contains("bossTimerText", game.Execute("show uiRoot/GameplayView"));
            // Leaving returns to Grind at once, and the fight button brings the miniboss back,
            // which is then beaten by tapping until stage 2.
            game.Execute("click uiRoot/GameplayView/leaveBossButton");
            Assert.Equal(EGameplayState.Grind, Container.gameplayModel.currentState);
            game.Execute("click uiRoot/GameplayView/fightBossButton");
            Assert.Equal(EGameplayState.MiniBoss, Container.gameplayModel.currentState);
            TapUntil(game, () => Container.progressionModel.stageProgression == 2);
            game.Execute("wait 1");
            // After the wait, battle progress for the new stage has started again at 0/5.
            string screen = game.Execute("show uiRoot/GameplayView");
            Assert.Contains("currentStageText: 2", screen);
            Assert.Contains("battleProgressionText: 0/5", screen);
        }

        // J14: a main boss every fifth stage moves to the next era, and the last era wraps to the first.
        [Fact]
        public void FifthStageBossesAdvanceTheEraAndWrap() {
            Host.Session game = PlayToMain();
            game.Execute(k_Menu + "0/menuButton");
            // The hero menu is opened first so each tap loop can also buy hero levels, keeping tap
            // damage growing with the gold earned until the stage-5 and stage-10 main bosses fall.
            TapUntil(game, () => {
                game.Execute("click uiRoot/HeroMenuView/upgradeButton");
                return Container.progressionModel.stageProgression == 6;
            });
            // Reaching stage 6 means the stage-5 boss fell and the era moved to 1.
            Assert.Equal(1, Container.progressionModel.eraProgression);
            Assert.Contains("eraText: Club Circuit", game.Execute("show uiRoot/EraTransistionView"));
            TapUntil(game, () => {
                game.Execute("click uiRoot/HeroMenuView/upgradeButton");
                return Container.progressionModel.stageProgression == 11;
            });
            // After the stage-10 boss, the era is expected to be back at 0.
            Assert.Equal(0, Container.progressionModel.eraProgression);
        }

        [Fact]
        public void BossTimerRunningOutKeepsTheStageAndOffersTheFightAgain() {
            Host.Session game = PlayToMain();
            TapUntil(game, () => Container.gameplayModel.currentState == EGameplayState.MiniBoss);
            // Waiting 31 seconds without tapping lets the miniboss timer run out. The game falls
            // back to Grind on the same stage and offers the fight button.
            game.Execute("wait 31");
            Assert.Equal(EGameplayState.Grind, Container.gameplayModel.currentState);
            Assert.Equal(1, Container.progressionModel.stageProgression);
            Assert.True(Active("uiRoot/GameplayView/fightBossButton"));
        }

        [Fact]
        public void UpgradesWithoutEnoughGoldOrHeroLevelAreRefused() {
            Host.Session game = PlayToMain();
            game.Execute(k_Menu + "0/menuButton");
            // With no gold the hero upgrade button is refused as not interactable.
            Assert.Contains("not interactable", game.Execute("click uiRoot/HeroMenuView/upgradeButton"));
            Earn(game, 20);
            // Twenty gold is what the first skill cost when it was bought in the Shred test, yet
            // at hero level 1 the skill row still refuses. The level stays 0, so the refusal is
            // not about gold.
            Assert.Contains("not interactable", game.Execute("click uiRoot/HeroMenuView/heroScrollContent/HeroMenuItemView(Clone)/upgradeButton"));
            Assert.Equal(0, Container.skillModelList[0].level);
        }

        [Fact]
        public void PowerChordsRaisesCritChanceOnlyWhileItLasts() {
            Host.Session game = PlayToMain();
            // The second skill row is bought at hero level 6 with 60 gold. Activating SkillView1
            // must add exactly 0.25 crit chance, compared to 6 decimals to absorb floating error,
            // and show a 15-second readout.
            LevelHeroTo(game, 6);
            Earn(game, 60);
            game.Execute("click uiRoot/HeroMenuView/heroScrollContent/HeroMenuItemView(Clone)#1/upgradeButton");
            double crit = Container.heroModel.criticalChance;
            game.Execute("click uiRoot/SkillView1");
            Assert.Equal(crit + 0.25, Container.heroModel.criticalChance, 6);
            Assert.Contains("timerReadout: 00:15", game.Execute("show uiRoot/ActiveAbilityMasterView"));
            // Skills run on the wall clock: move the activation 16 s back instead of waiting for it.
            Container.skillModelList[1].startOfActivation = DateTime.UtcNow.AddSeconds(-16);
            // One short wait lets the skill notice that its start lies 16 seconds back, past its
            // 15 seconds, and take the bonus away.
            game.Execute("wait 0.1");
            Assert.Equal(crit, Container.heroModel.criticalChance, 6);
        }

        [Fact]
        public void LeavingAMainBossWaitsForTheBossSceneToCloseThenGrinds() {
            Host.Session game = PlayToMain();
            game.Execute(k_Menu + "0/menuButton");
            // Upgrades bought during the taps raise damage until a main boss appears.
            TapUntil(game, () => {
                game.Execute("click uiRoot/HeroMenuView/upgradeButton");
                return Container.gameplayModel.currentState == EGameplayState.MainBoss;
            });
            // Leaving a main boss does not switch state at once. It stays MainBoss with enemy
            // damage stopped until the boss scene closes; after 1.5 s the state is Grind, the
            // stage animator is off and the fight button is back.
            game.Execute("click uiRoot/GameplayView/leaveBossButton");
            Assert.Equal(EGameplayState.MainBoss, Container.gameplayModel.currentState);
            Assert.True(Container.enemyModel.stopDamage);
            game.Execute("wait 1.5");
            Assert.Equal(EGameplayState.Grind, Container.gameplayModel.currentState);
            Assert.False(Active("uiRoot/GameplayView/bossSceneView/stageAnimator"));
            Assert.True(Active("uiRoot/GameplayView/fightBossButton"));
        }

        [Fact]
        public void BackButtonClosesTheOpenMenu() {
            Host.Session game = PlayToMain();
            game.Execute(k_Menu + "0/menuButton");
            Assert.True(Container.mainHeroMenuModel.menuVisible);
            // Escape is pressed through the engine's input, and one short wait later the hero menu
            // model reports the menu hidden.
            UnityEngine.Engine.SetKeyDown(UnityEngine.KeyCode.Escape);
            game.Execute("wait 0.1");
            Assert.False(Container.mainHeroMenuModel.menuVisible);
        }
    }
}
