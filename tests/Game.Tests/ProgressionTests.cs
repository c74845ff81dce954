/*
 * Each test seeds chosen save values, starts the game through the host into the main screen and
 * drives it with text commands such as click, call, show, wait, quit, pause and resume. It then
 * checks both the screen text that show returns and the models held in Container. A quit followed
 * by another PlayToMain acts as a restart that reads what the previous run saved, so several tests
 * re-seed values or edit save files between the two runs. Wait commands give transitions and
 * payouts time to land before the asserts, and TapUntil loops until its condition holds.
 */
using System;
using System.IO;
using System.Threading;
using Data;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests {
    /// <summary>The long-run jobs played through the host: encores and stage upgrades, the daily dungeon, the tournament, idle gold and its boost.</summary>
    public class ProgressionTests : GameRun {
        /// <summary>
        /// Clicking this button opens the rewind menu, PrestigeMenuView, which the tests inspect
        /// right after it.
        /// </summary>
        private const string k_Rewind = "click uiRoot/MenuButtonsView/m_MenuButtons2/menuButton";
        /// <summary>
        /// Perk items are clones that share this name. The tests append #n to address the nth one,
        /// the same numbering show prints.
        /// </summary>
        private const string k_Perk = "uiRoot/purchasePopup/upgradeContainer/PurchasePerkItemView(Clone)";

        /// <summary>
        /// The round-trip "o" format keeps the UTC kind and full precision, so a seeded date reads
        /// back as exactly span before now. For example, Ago(TimeSpan.FromHours(1)) is one hour
        /// ago.
        /// </summary>
        private static string Ago(TimeSpan span) {
            return (DateTime.UtcNow - span).ToString("o");
        }

        /// <summary>Opens the rewind menu, confirms the encore and tears the ticket.</summary>
        private static void Encore(Host.Session game) {
            // The commands depend on each other in order: prestigeBtn only opens the confirm
            // popup, ConfirmedPressed starts the encore, and the wait lets it finish before the
            // caller goes on.
            game.Execute(k_Rewind);
            game.Execute("click uiRoot/PrestigeMenuView/prestigeBtn");
            game.Execute("call uiRoot/confirmPopup ConfirmedPressed");
            game.Execute("wait 1");
        }

        // J6
        [Fact]
        public void EncoreTradesTheStageForFans() {
            // Stage 12 gives the encore something to trade. prestigeReward is read once the menu
            // is open and must be positive.
            Seed("progression_model", "\"stage_progression\":\"12\"");
            Host.Session game = PlayToMain();
            game.Execute(k_Rewind);
            int reward = Container.rewindMenuModel.prestigeReward;
            Assert.True(reward > 0);
            // No fans have been earned yet, so the menu states a 0% bonus. The confirm popup then
            // quotes the same reward at 2% gold per fan.
            Assert.Contains("Your fans now give a 0% gold bonus.", game.Execute("show uiRoot/PrestigeMenuView"));
            game.Execute("click uiRoot/PrestigeMenuView/prestigeBtn");
            Assert.Contains("You will gain " + reward + " fans, each adding 2% gold.", game.Execute("show uiRoot/confirmPopup"));
            var reported = new System.Collections.Generic.List<int>();
            // The handler is attached only now, so reported holds just the changes caused by the
            // encore: exactly one, back to stage 1.
            Container.progressionModel.onStageChanged += stage => reported.Add(stage);
            game.Execute("call uiRoot/confirmPopup ConfirmedPressed");
            game.Execute("wait 1");
            Assert.Equal(new[] { 1 }, reported);
            // Carriage returns are stripped so the "\n" match holds whatever line endings show
            // produces.
            Assert.Contains("currentStageText: 1\n", game.Execute("show uiRoot/GameplayView").Replace("\r", ""));
            Assert.Equal(1, Stat(StatTrackingData.EStatType.Encores));
            game.Execute(k_Rewind);
            // After the encore, the fan count on screen equals the reward quoted before it.
            Assert.Contains("prestigePointsText: " + reward, game.Execute("show uiRoot/PrestigeMenuView"));
        }

        // J6: a stage upgrade bought with fans, then levelled, makes the next encore start further on.
        [Fact]
        public void StageUpgradeBoughtWithFansStartsTheNextEncoreAhead() {
            // Stage 1 with 100 fans: enough for the Tour Van purchase and one level-up.
            Seed("progression_model", "\"stage_progression\":\"1\",\"prestige_points\":\"100\"");
            Host.Session game = PlayToMain();
            game.Execute(k_Rewind);
            game.Execute("click uiRoot/PrestigeMenuView/purchasePerksButton");
            Assert.Contains("#2/itemNameText: Tour Van", game.Execute("show uiRoot/purchasePopup"));
            game.Execute("click " + k_Perk + "#2/purchaseButton");
            Assert.Contains("Buy Tour Van for 10 fans?", game.Execute("show uiRoot/confirmFanSacrifice"));
            game.Execute("click uiRoot/confirmFanSacrifice/confirmButton");
            // Levelling the bought perk asks for the same fan confirmation as buying it.
            game.Execute("click uiRoot/PrestigeMenuView/scrollContent/UpgradePerkItemView(Clone)/levelUpBtn");
            game.Execute("click uiRoot/confirmFanSacrifice/confirmButton");
            string screen = game.Execute("show uiRoot/PrestigeMenuView");
            // 100 fans, less 10 for buying Tour Van, less 20 for raising it to level 2, leaves 70.
            Assert.Contains("prestigePointsText: 70", screen);
            Assert.Contains("itemLevelText: 2", screen);
            game.Execute("click uiRoot/PrestigeMenuView/prestigeBtn");
            game.Execute("call uiRoot/confirmPopup ConfirmedPressed");
            game.Execute("wait 1");
            // Without the upgrade an encore starts at stage 1, as the first test shows; with Tour
            // Van at level 2 it starts at 3.
            Assert.Equal(3, Container.progressionModel.stageProgression);
        }

        // The ticket animator starts over each time the popup opens: a second rewind waits for its own confirmation.
        [Fact]
        public void ReopenedRewindPopupWaitsForConfirmation() {
            Seed("progression_model", "\"stage_progression\":\"12\"");
            Host.Session game = PlayToMain();
            // The first encore brings the count to 1. The second only reaches the confirm popup,
            // so after the wait the count is unchanged and the popup is still open.
            Encore(game);
            game.Execute(k_Rewind);
            game.Execute("click uiRoot/PrestigeMenuView/prestigeBtn");
            game.Execute("wait 1");
            Assert.Equal(1, Stat(StatTrackingData.EStatType.Encores));
            Assert.True(Active("uiRoot/confirmPopup"));
        }

        [Fact]
        public void PerkBeyondTheFansCannotBeBought() {
            Seed("progression_model", "\"prestige_points\":\"20\"");
            Host.Session game = PlayToMain();
            game.Execute(k_Rewind);
            game.Execute("click uiRoot/PrestigeMenuView/purchasePerksButton");
            // With 20 fans the third perk's button is disabled. The click command reports "not
            // interactable" instead of pressing, and no fans are spent.
            Assert.Contains("not interactable", game.Execute("click " + k_Perk + "#3/purchaseButton"));
            Assert.Equal(20, Container.progressionModel.prestigePoints);
        }

        // J7
        [Fact]
        public void DailyDungeonWonPaysTheDayReward() {
            Seed("progression_model", "\"stage_progression\":\"12\"");
            // Stage 12 makes the dungeon available, as the hidden-dungeon test shows by contrast,
            // and hero level 100 lets play get through its fights.
            Seed("hero_model", "\"level\":\"100\"");
            Host.Session game = PlayToMain();
            game.Execute("click uiRoot/DailyDungeonView/startDungeonButton");
            Assert.Contains("rewardViews0/dayText: Day 1", game.Execute("show uiRoot/popup"));
            game.Execute("click uiRoot/popup/confirmButton");
            Assert.True(Active("uiRoot/GameplayView/dailyDungeonHealthBarSlider"));
            // Play until the day's boss is up, then compare its maximum health with the boss
            // formula at the dungeon's difficulty times bossHealthReduction.
            TapUntil(game, () => Container.gameplayModel.currentState == UI.Models.EGameplayState.DailyBoss);
            // The day's boss has boss health at the dungeon's difficulty.
            Assert.Equal(Container.formulaData.CalculateBossHP(Container.dailyDungeonModel.difficultyLevel) * Container.enemyModel.bossHealthReduction,
                         Container.enemyModel.maxEnemyHealth);
            TapUntil(game, () => Active("uiRoot/popup/claimButton"));
            game.Execute("click uiRoot/popup/claimButton");
            // Claiming completes today. The streak counts one day, the stat counts one finished
            // dungeon, and the start button is hidden.
            Assert.Equal(1, Container.dailyDungeonModel.consecutiveDays);
            Assert.Equal(1, Stat(StatTrackingData.EStatType.DailyDungeonsFinished));
            Assert.False(Active("uiRoot/DailyDungeonView/startDungeonButton"));
            double gold = Container.currencyModel.softCurrency;
            // The payout is seen by comparing the gold read before the wait with the gold after
            // it.
            game.Execute("wait 5");
            Assert.True(Container.currencyModel.softCurrency > gold);
        }

        // An encore starts a new ghost recording: its stages count from the start again and survive a restart.
        [Fact]
        public void GhostRecordingAfterAnEncoreKeepsItsOwnStageTimes() {
            Seed("progression_model", "\"stage_progression\":\"12\"");
            Seed("ghost_model_key", "\"highest_stage_this_run_key\":\"12\",\"saved_ghost_string_key\":\"TestGhostData:2:40:95\"");
            Host.Session game = PlayToMain();
            Encore(game);
            // Reaching stage 2 after the encore, then quitting, saves the new recording. The
            // restart must read that recording, not the seeded one.
            TapUntil(game, () => Container.progressionModel.stageProgression == 2);
            game.Execute("wait 1");
            game.Execute("quit");
            game = PlayToMain();
            UnityEngine.Engine.SetKeyDown(UnityEngine.KeyCode.Return);
            game.Execute("wait 0.1");
            Assert.StartsWith("TestGhostData:1:", Container.ghostModel.savedGhostString);
        }

        [Fact]
        public void DailyDungeonIsHiddenBelowItsMinimumGig() {
            Host.Session game = PlayToMain();
            // Nothing is seeded, so the stage stays below the dungeon's minimum and its start
            // button stays hidden.
            Assert.False(Active("uiRoot/DailyDungeonView/startDungeonButton"));
        }

        // Fleeing keeps today's progress; the dungeon resumes where it stopped.
        [Fact]
        public void FledDungeonResumesWhereItStopped() {
            Seed("progression_model", "\"stage_progression\":\"12\"");
            Seed("hero_model", "\"level\":\"100\"");
            Host.Session game = PlayToMain();
            game.Execute("click uiRoot/DailyDungeonView/startDungeonButton");
            game.Execute("click uiRoot/popup/confirmButton");
            // Play until the day's second battle is reached, then flee.
            TapUntil(game, () => Container.dailyDungeonModel.dailyBattleProgression == 2);
            game.Execute("click uiRoot/GameplayView/leaveBossButton");
            Assert.False(Container.gameplayModel.inDungeon);
            // Fleeing does not complete the day, so the streak stays at 0.
            Assert.Equal(0, Container.dailyDungeonModel.consecutiveDays);
            game.Execute("click uiRoot/DailyDungeonView/startDungeonButton");
            game.Execute("click uiRoot/popup/confirmButton");
            Assert.True(Container.gameplayModel.inDungeon);
            // Starting again resumes at battle 2 instead of 1.
            Assert.Equal(2, Container.dailyDungeonModel.dailyBattleProgression);
        }

        // The last day of the streak pays its reward and the streak starts over.
        [Fact]
        public void DailyStreakWrapsAfterTheLastDay() {
            Seed("progression_model", "\"stage_progression\":\"12\"");
            Seed("hero_model", "\"level\":\"100\"");
            // Six days are done, the last one a day ago, so today's run is the final day of the
            // streak.
            Seed("daily_dungeon_model_key", "\"consecutive_days_key\":\"6\",\"last_daily_completed_date_key\":\"" + Ago(TimeSpan.FromDays(1)) + "\"");
            Host.Session game = PlayToMain();
            double platinum = Container.currencyModel.hardCurrency;
            game.Execute("click uiRoot/DailyDungeonView/startDungeonButton");
            game.Execute("click uiRoot/popup/confirmButton");
            TapUntil(game, () => Active("uiRoot/popup/claimButton"));
            game.Execute("click uiRoot/popup/claimButton");
            game.Execute("wait 5");
            // The final day pays 25 platinum, and consecutiveDays wraps back to 0.
            Assert.Equal(platinum + 25, Container.currencyModel.hardCurrency);
            Assert.Equal(0, Container.dailyDungeonModel.consecutiveDays);
        }

        // J8
        [Fact]
        public void TournamentOpensAfterAnEncoreAndRanksThePlayer() {
            Seed("progression_model", "\"stage_progression\":\"12\"");
            Host.Session game = PlayToMain();
            // Before any encore the tournament button is hidden.
            Assert.False(Active("uiRoot/TournamentView/tournamentButton"));
            Encore(game);
            game.Execute("click uiRoot/TournamentView/tournamentButton");
            Assert.Contains("firstPrizeText: 1st place: 50 platinum", game.Execute("show uiRoot/startPopup"));
            game.Execute("click uiRoot/startPopup/confirmButton");
            game.Execute("wait 1");
            Assert.False(Active("uiRoot/startPopup"));
            // Starting the tournament performs an encore of its own, so Encores reaches 2 after
            // the one above.
            Assert.Equal(2, Stat(StatTrackingData.EStatType.Encores));
            // A tournament just begun shows 23:59 and some seconds left.
            Assert.Contains("timerText: 23:59:", game.Execute("show uiRoot/TournamentView"));
            game.Execute("click uiRoot/TournamentView/tournamentButton");
            string status = game.Execute("show uiRoot/statusPopupView");
            Assert.Contains("nameText: Player", status);
            Assert.Contains("statusText: Tournament ends in 23:59:", status);
        }

        // A restart keeps the tournament's opponents (their save file), and a finished tournament pays the player's rank.
        [Fact]
        public void FinishedTournamentKeepsItsOpponentsAndPaysTheRank() {
            // Seeding one encore and highest gig 12 opens the tournament without playing an encore
            // first.
            Seed("stat_tracking_model_key", "\"stat_tracker_key_Encores\":\"1\",\"stat_tracker_key_HighestGigReached\":\"12\"");
            Host.Session game = PlayToMain();
            game.Execute("click uiRoot/TournamentView/tournamentButton");
            game.Execute("click uiRoot/startPopup/confirmButton");
            game.Execute("wait 1");
            // The opponent names are kept to compare after the restart.
            string[] names = Array.ConvertAll(Container.tournamentModel.opponents, o => o.opponentName);
            game.Execute("quit");
            string save = File.ReadAllText(Private("tournament_persistent_data"));
            // Each regex replaces one key's quoted value. The start time moves two days back so
            // the tournament has ended, and player_max_level_key becomes 999 so the player ranks
            // first.
            save = System.Text.RegularExpressions.Regex.Replace(save, "\"tournament_start_time_key\":\"[^\"]*\"", "\"tournament_start_time_key\":\"" + Ago(TimeSpan.FromDays(2)) + "\"");
            save = System.Text.RegularExpressions.Regex.Replace(save, "\"player_max_level_key\":\"[^\"]*\"", "\"player_max_level_key\":\"999\"");
            File.WriteAllText(Private("tournament_persistent_data"), save);

            game = PlayToMain();
            double platinum = Container.currencyModel.hardCurrency;
            // The same opponents come back in the same order, read from that file rather than
            // drawn again.
            Assert.Equal(names, Array.ConvertAll(Container.tournamentModel.opponents, o => o.opponentName));
            game.Execute("click uiRoot/TournamentView/tournamentButton");
            Assert.Contains("tierText: 1st place: 50 platinum", game.Execute("show uiRoot/finishPopup"));
            game.Execute("click uiRoot/finishPopup/claimButton");
            Assert.False(Active("uiRoot/finishPopup"));
            game.Execute("wait 5");
            Assert.True(Container.tournamentModel.rewardClaimed);
            // rewardClaimed and the 50 platinum are checked only after the wait lets the payout
            // land.
            Assert.Equal(platinum + 50, Container.currencyModel.hardCurrency);
        }

        // J13
        [Fact]
        public void GoldEarnedWhileAwayIsShownAndPaidOnStart() {
            // The save date is one hour back and one bandmate is at level 10. The 3600 seconds
            // away must earn at least 3600 gold, at least one per second.
            Seed("idle_farm_model", "\"save_date\":\"" + Ago(TimeSpan.FromHours(1)) + "\"");
            Seed("sidekick_model_0", "\"level\":\"10\"");
            Host.Session game = PlayToMain();
            double gold = Container.idleFarmModel.IdleCurrencyAccumulated;
            Assert.True(gold >= 3600);
            // The popup shows the same amount, formatted by NumberStringGenerator, and that amount
            // is already in the balance.
            Assert.Contains("IdleGoldPopupView/popupText: " + NumberStringGenerator.GetString(gold), game.Execute("show uiRoot"));
            Assert.True(Container.currencyModel.softCurrency >= gold);
        }

        [Fact]
        public void ResumeAfterAPausePaysTheGoldEarnedMeanwhile() {
            Seed("sidekick_model_0", "\"level\":\"10\"");
            Host.Session game = PlayToMain();
            Assert.False(Active("uiRoot/IdleGoldPopupView"));
            game.Execute("pause");
            // Real time passes between pause and resume. The 2.5 s must open the popup and earn at
            // least 1 gold.
            Thread.Sleep(2500);
            game.Execute("resume");
            Assert.True(Active("uiRoot/IdleGoldPopupView"));
            Assert.True(Container.idleFarmModel.IdleCurrencyAccumulated >= 1);
        }

        [Fact]
        public void NoBandmateMeansNoIdleGold() {
            Seed("idle_farm_model", "\"save_date\":\"" + Ago(TimeSpan.FromHours(1)) + "\"");
            Host.Session game = PlayToMain();
            // With no sidekick seeded, an hour away earns nothing and no popup opens.
            Assert.False(Active("uiRoot/IdleGoldPopupView"));
            Assert.Equal(0, Container.currencyModel.softCurrency);
        }

        // J13: the double-idle-gold boost, after an encore, through the rewarded ad.
        [Fact]
        public void DoubleIdleGoldBoostStartsAfterTheAd() {
            // One encore makes the idle boost available.
            Seed("stat_tracking_model_key", "\"stat_tracker_key_Encores\":\"1\"");
            Host.Session game = PlayToMain();
            game.Execute("wait 6");
            game.Execute("click uiRoot/GameplayView/idleAbilityView/startTimerButton");
            game.Execute("wait 1");
            // The query offers x2 gold. Answering yes and then claiming starts the boost.
            Assert.Contains("x2 gold", game.Execute("show uiRoot/queryView"));
            game.Execute("click uiRoot/queryView/yesButton");
            game.Execute("wait 2");
            game.Execute("click uiRoot/claimView/claimButton");
            game.Execute("wait 2");
            // Just under 30 minutes remain: more than 29 minutes by the model, and 0:29:5x on the
            // timer after the few seconds waited.
            Assert.True(Container.idleAbilityModel.bonusTimeRemaining.TotalMinutes > 29);
            Assert.Contains("idleAbilityView/timerText: 0:29:5", game.Execute("show uiRoot/GameplayView/idleAbilityView"));
        }

        [Fact]
        public void BoostWithoutAnAdExplainsItIsUnavailable() {
            Seed("stat_tracking_model_key", "\"stat_tracker_key_Encores\":\"1\"");
            Host.Session game = PlayToMain();
            game.Execute("click uiRoot/GameplayView/idleAbilityView/startTimerButton");
            Assert.True(Active("uiRoot/unavaliblePopupDialog"));
            // Without an ad the unavailable dialog opens and no boost time is granted.
            Assert.True(Container.idleAbilityModel.bonusTimeRemaining.Ticks <= 0);
        }

        // A boost still running covers the predicted time from now until it ends: half of the next hour.
        [Fact]
        public void PredictedIdleGoldIsBoostedForTheBoostLeft() {
            Seed("sidekick_model_0", "\"level\":\"10\"");
            PlayToMain();
            // plain is one hour's prediction with no boost. A boost started now doubles the first
            // half hour: 0.5 × 2 + 0.5 × 1 = 1.5 times plain.
            double plain = Container.idleFarmModel.PredictIdleCurrencyCollected(TimeSpan.FromHours(1));
            Container.idleAbilityModel.timeLastBonusStarted = DateTime.UtcNow;
            Assert.InRange(Container.idleFarmModel.PredictIdleCurrencyCollected(TimeSpan.FromHours(1)) / plain, 1.49, 1.51);
        }

        // Idle time under the boost earns the boost's multiple, once, for its share of the time away:
        // half of it for a boost that has since ended, all of it for one still running.
        [Theory]
        [InlineData(40, 1.5)]
        [InlineData(25, 2.0)]
        public void IdleGoldIsBoostedForTheBoostedShareOfTheTimeAway(int boostStartedMinutesAgo, double multiple) {
            Seed("idle_farm_model", "\"save_date\":\"" + Ago(TimeSpan.FromMinutes(20)) + "\"");
            Seed("sidekick_model_0", "\"level\":\"10\"");
            Seed("progression_model", "\"stage_progression\":\"1\"");
            Host.Session game = PlayToMain();
            // The first run has no boost and measures plain gold for 20 minutes away at stage 1.
            double plain = Container.idleFarmModel.IdleCurrencyAccumulated;
            game.Execute("quit");
            // The quit saved the first run's state, so the same values are seeded again, this time
            // with the boost's start time.
            Seed("idle_farm_model", "\"save_date\":\"" + Ago(TimeSpan.FromMinutes(20)) + "\"");
            Seed("idle_ability_model", "\"lastTimerKey\":\"" + Ago(TimeSpan.FromMinutes(boostStartedMinutesAgo)) + "\"");
            Seed("progression_model", "\"stage_progression\":\"1\"");
            game = PlayToMain();
            // The boost lasts 30 minutes. Started 40 minutes ago, it ended 10 minutes ago and
            // covered the first 10 of the 20 minutes away: (10 × 2 + 10) / 20 = 1.5. Started 25
            // minutes ago, it covers all 20 minutes: 2.0.
            Assert.InRange(Container.idleFarmModel.IdleCurrencyAccumulated / plain, multiple - 0.01, multiple + 0.01);
        }
    }
}
