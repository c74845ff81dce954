/*
 * Drives the game through the host's text commands (tap, click, call, wait, show, tree, pause,
 * quit) and checks three things: the printed screen text, the live models under Container, and the
 * save files on disk. Most tests start from PlayToMain, sometimes after Seed writes save entries
 * so the launch begins in a chosen state. Object paths start at uiRoot. A "#n" suffix tells apart
 * clones that share a name, and the unsuffixed path is a different clone from "#1" and "#2". Saved
 * keys are read back only after a "pause".
 */
using System.IO;
using System.Linq;
using HfxLocalization.UI;
using UI.Views;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests {
    /// <summary>The screens played through the host: onboarding, options, stats, localization, debug menu, credits and achievements.</summary>
    public class ScreensTests : GameRun {
        /// <summary>
        /// Prefix of the achievement item clones; tests add nothing, "#1" or "#2", then a child
        /// name.
        /// </summary>
        private const string k_Ach = "uiRoot/AchievementScreenView/m_ScrollContentParent/AchievementScreenItemView(Clone)";
        /// <summary>
        /// Prefix of each stat row exactly as the show output prints it, so a label line and its
        /// field line can be matched as one string.
        /// </summary>
        private const string k_Stat = "uiRoot/StatsScreenView/m_ScollContentParentTransform/StatScreenItemView(Clone)";

        /// <summary>
        /// Sends n taps back to back with no wait between them; an n of zero sends none.
        /// </summary>
        private static void Taps(Host.Session game, int n) {
            for (int i = 0; i < n; i++) {
                game.Execute("tap");
            }
        }

        // J15
        [Fact]
        public void StartTappingHintShowsUntilTheFirstTap() {
            Host.Session game = PlayToMain();
            // On a fresh main screen the onboarding view shows the start hint before any tap.
            Assert.Contains("uiRoot/OnboardingView/startTappingObject: TAP TO ATTACK!", game.Execute("show uiRoot/OnboardingView"));

            game.Execute("tap");
            // The short wait lets the view hide after the tap; an empty show result means nothing
            // under the view is active any more.
            game.Execute("wait 0.2");
            Assert.Equal("", game.Execute("show uiRoot/OnboardingView"));
            // The pause comes before the file is read, and the completed flag is expected to be in
            // the private save after it.
            game.Execute("pause");
            Assert.Contains("\"start_tapping_sequence_is_complete_key\":\"True\"", File.ReadAllText(Private("onboarding_persistent_data")));
        }

        [Fact]
        public void FirstBandmatePurchaseShowsItsTutorialUntilContinued() {
            // Thirty gold pays for the first bandmate, and the three earlier onboarding sequences
            // are marked done, so the bandmate step is the next one.
            Seed("currency_model", "\"soft_currency\":\"30\"");
            Seed("onboarding_persistent_data", "\"start_tapping_sequence_is_complete_key\":\"True\",\"update_main_hero_sequence_is_complete_key\":\"True\",\"quickbuy_main_hero_sequence_is_complete_key\":\"True\"");
            Host.Session game = PlayToMain();
            // The onboarding pointer is already up before the purchase.
            Assert.Contains("pointerObj", game.Execute("tree uiRoot/OnboardingView"));

            game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons1/menuButton");
            // Menu button 1 opens the bandmate menu, and the first item's level-up button buys
            // that bandmate with the seeded gold.
            game.Execute("click uiRoot/SidekickMenuView/sidekickContainer/sidekickItemPrefab(Clone)/lvlUpBtn");
            game.Execute("wait 0.5");
            Assert.Contains("tutorialTitleText: BANDMATES", game.Execute("show uiRoot/tutorialPopupView"));
            // Right after the popup opens it has no continue button; it only appears after the
            // one-second wait below.
            Assert.DoesNotContain("continueButton", game.Execute("tree uiRoot/tutorialPopupView"));

            game.Execute("wait 1");
            game.Execute("click uiRoot/tutorialPopupView/continueButton");
            game.Execute("wait 0.2");
            Assert.False(Host.Session.Find("uiRoot/tutorialPopupView").activeSelf);
            game.Execute("pause");
            Assert.Contains("\"purchase_first_sidekick_sequence_is_complete_key\":\"True\"", File.ReadAllText(Private("onboarding_persistent_data")));
        }

        // J18
        [Fact]
        public void OptionsToggleNotificationsSetVolumesOpenLinksAndUpload() {
            Host.Session game = PlayToMain();
            // The popup is opened by calling OpenPopup directly rather than through a menu button.
            game.Execute("call uiRoot/OptionsMenuView OpenPopup");
            Assert.Contains("notificationText: Notifications: ON", game.Execute("show uiRoot/OptionsMenuView"));

            game.Execute("click uiRoot/OptionsMenuView/notificationButton");
            // Sets the slider through its value setter; the AudioView's guitar volume is expected
            // to follow it.
            game.Execute("call uiRoot/OptionsMenuView/guitarVolumeSlider set_value 0.4");
            string screen = game.Execute("show uiRoot/OptionsMenuView");
            Assert.Contains("notificationText: Notifications: OFF", screen);
            Assert.Contains("guitarVolumeSlider: [0.4]", screen);
            Assert.Equal(0.4f, Object.FindObjectOfType<AudioView>().guitarVolume);

            // Each button is checked by the link its click reports opening, taken from the
            // command's output.
            Assert.Contains("[OpenURL] https://example.com/privacy", game.Execute("click uiRoot/OptionsMenuView/privacyButton"));
            Assert.Contains("[OpenURL] https://example.com/support", game.Execute("click uiRoot/OptionsMenuView/contactUsButton"));
            Assert.Contains("[OpenURL] https://play.google.com/store/apps/", game.Execute("click uiRoot/OptionsMenuView/androidPlatformParent/androidRateButton"));

            // The upload writes options_model under MSDKCloud/private in the run directory, and
            // the notification key in it shows that the options were included.
            game.Execute("click uiRoot/OptionsMenuView/UploadToCloudButton");
            Assert.True(Host.Session.Find("uiRoot/uploadToCloudSuccessfulView").activeSelf);
            Assert.Contains("notifications_option_key", File.ReadAllText(Path.Combine(m_Dir, "MSDKCloud", "private", "options_model")));
            // The ok button closes only the success view, and the options popup stays open behind
            // it.
            game.Execute("click uiRoot/uploadToCloudSuccessfulView/okButton");
            Assert.True(Host.Session.Find("uiRoot/OptionsMenuView").activeSelf);
        }

        [Fact]
        public void SavedOptionsComeBackOnTheNextLaunch() {
            Host.Session game = PlayToMain();
            game.Execute("call uiRoot/OptionsMenuView OpenPopup");
            game.Execute("click uiRoot/OptionsMenuView/notificationButton");
            game.Execute("call uiRoot/OptionsMenuView/bandmateVolumeSlider set_value 0.2");
            // Quitting ends the session, so the next PlayToMain is a fresh launch that reads the
            // saved options back.
            game.Execute("quit");

            game = PlayToMain();
            game.Execute("call uiRoot/OptionsMenuView OpenPopup");
            string screen = game.Execute("show uiRoot/OptionsMenuView");
            Assert.Contains("notificationText: Notifications: OFF", screen);
            Assert.Contains("bandmateVolumeSlider: [0.2]", screen);
            Assert.Equal(0.2f, Object.FindObjectOfType<AudioView>().bandVolume);
        }

        [Fact]
        public void CloudDownloadAsksForARestartThenQuits() {
            Host.Session game = PlayToMain();
            game.Execute("call uiRoot/OptionsMenuView OpenPopup");
            game.Execute("click uiRoot/OptionsMenuView/DownloadFromCloudButton");
            // Pressing download alone does not end the session; only the restart view's ok button
            // does, after a wait.
            Assert.False(game.finished);

            game.Execute("click uiRoot/restartAfterDownloadView/okButton");
            game.Execute("wait 2");
            Assert.True(game.finished);
        }

        [Fact]
        public void ResetSaveAsksTwiceThenDeletesTheSaveAndTheNextLaunchStartsFresh() {
            // Stage 3 is seeded so that a fresh start, which goes back to stage 1, can be told
            // apart from the loaded save.
            Seed("progression_model", "\"stage_progression\":\"3\"");
            Host.Session game = PlayToMain();
            game.Execute("call uiRoot/OptionsMenuView OpenPopup");
            // The reset needs two confirmations: the reset button, then yes on the confirmation
            // view.
            game.Execute("click uiRoot/OptionsMenuView/resetSaveButton");
            game.Execute("click uiRoot/resetConfirmationView/yesButton");
            Assert.False(game.finished);

            game.Execute("click uiRoot/restartAfterSaveView/okButton");
            game.Execute("wait 2");
            Assert.True(game.finished);
            // The folder holding progression_model must be left with no files at all.
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(Private("progression_model"))));
            PlayToMain();
            Assert.Equal(1, Container.progressionModel.stageProgression);
        }

        // J19
        [Fact]
        public void StatsScreenListsEveryStatAndFollowsPlay() {
            Host.Session game = PlayToMain();
            // Three taps give a known value for the "Total taps" row.
            Taps(game, 3);
            game.Execute("call uiRoot/StatsScreenView OpenPopup");
            string screen = game.Execute("show uiRoot/StatsScreenView");
            // One label line per entry in statTrackingData, so a missing or extra row changes the
            // count.
            Assert.Equal(Container.statTrackingData.Count, screen.Split('\n').Count(l => l.Contains("/m_Label: ")));
            Assert.Contains(k_Stat + "/m_Label: Total taps\n" + k_Stat + "/m_Field: 3\n", screen.Replace("\r", ""));
            // Carriage returns are stripped so the newline-anchored patterns match. The time row
            // allows 4 to 6 seconds of launch and taps; after "wait 60" the same window moves to
            // 00:01:04 through 00:01:06.
            Assert.Matches("Time played\n[^\n]*m_Field: 00:00:0[4-6]\n", screen.Replace("\r", ""));

            game.Execute("wait 60");
            Assert.Matches("Time played\n[^\n]*m_Field: 00:01:0[4-6]\n", game.Execute("show uiRoot/StatsScreenView").Replace("\r", ""));
        }

        // J26
        [Fact]
        public void StringTableLoadsAtStartAndEveryTextIsExpanded() {
            Host.Session game = PlayToMain();
            // The placeholder for table index 10 already expands once the game is on its main
            // screen.
            Assert.Equal("LEVEL UP", "$[10]".ExpandLocPlaceholders());

            game.Execute("call uiRoot/OptionsMenuView OpenPopup");
            // "show" with no path prints the whole scene, so no "$[" anywhere means every
            // placeholder was expanded.
            string screen = game.Execute("show");
            Assert.Contains("uiRoot/OnboardingView/startTappingObject: TAP TO ATTACK!", screen);
            Assert.Contains("notificationText: Notifications: ON", screen);
            Assert.DoesNotContain("$[", screen);
        }

        // J29: nothing in the game opens the debug menu, and its sliders would rewrite the loaded
        // save at boot, so the player's scene holds none and a saved game loads as saved.
        [Fact]
        public void NoDebugMenuAndTheSavedGameLoadsAsSaved() {
            // The seeded values show up formatted: 1234 gold as "1.23K", stage 3 as "3", and
            // battle 2 as "2/5". Hard currency is checked on the model instead.
            Seed("currency_model", "\"soft_currency\":\"1234\",\"key_hard_currency\":\"7\"");
            Seed("progression_model", "\"stage_progression\":\"3\",\"battle_progression\":\"2\"");
            Host.Session game = PlayToMain();

            // No DebugMenuView exists in the scene at all.
            Assert.Empty(Object.FindObjectsOfType<DebugMenuView>());
            string screen = game.Execute("show uiRoot/GameplayView");
            Assert.Contains("goldText: 1.23K", screen);
            Assert.Contains("currentStageText: 3", screen);
            Assert.Contains("battleProgressionText: 2/5", screen);
            Assert.Equal(7, Container.currencyModel.hardCurrency);
        }

        // J30
        [Fact]
        public void CreditsScrollThroughTheCreditsFile() {
            Host.Session game = PlayToMain();
            game.Execute("call uiRoot/CreditsView OpenPopup");
            string screen = game.Execute("show uiRoot/CreditsView");
            Assert.Contains("creditLine1: Game Design", screen);
            // At open, creditLine1 holds "Game Design" and creditLine7 holds "Art".
            Assert.Contains("creditLine7: Art", screen);

            game.Execute("wait 8");
            // After 8 seconds of scrolling the creditLine0 slot holds a later entry, so each
            // slot's text follows the scroll.
            Assert.Contains("creditLine0: The Art Team", game.Execute("show uiRoot/CreditsView"));
        }

        // J31
        [Fact]
        public void AchievementsListProgressAndAClaimPaysAndLevelsUp() {
            Host.Session game = PlayToMain();
            // One hundred taps meet the first tap level, so "#2" reads 100 / 100 with CLAIM, while
            // "#1" stays at 0 / 1.
            Taps(game, 100);
            game.Execute("call uiRoot/AchievementScreenView OpenPopup");
            string screen = game.Execute("show uiRoot/AchievementScreenView");
            Assert.Contains(k_Ach + "/m_DescriptionText: Defeat 10 enemies", screen);
            Assert.Contains(k_Ach + "#1/m_ProgressText: 0 / 1", screen);
            Assert.Contains(k_Ach + "#2/m_ProgressText: 100 / 100", screen);
            Assert.Contains(k_Ach + "#2/buttonText: CLAIM", screen);

            // The claim pays that level's 5 hard currency and moves "#2" to its next level: 1000
            // taps for a reward of 10. Its button text changes back to REWARD.
            game.Execute("click " + k_Ach + "#2/m_CollectRewardButton");
            screen = game.Execute("show uiRoot/AchievementScreenView");
            Assert.Contains(k_Ach + "#2/m_DescriptionText: Tap 1000 times", screen);
            Assert.Contains(k_Ach + "#2/m_RewardAmount: 10", screen);
            Assert.Contains(k_Ach + "#2/buttonText: REWARD", screen);
            Assert.Equal(5, Container.currencyModel.hardCurrency);
        }

        [Fact]
        public void BadgeCountsEveryAchievementReadyToClaim() {
            // Ten enemies and 150 taps make two achievements claimable at launch, so the badge
            // shows 2.
            Seed("stat_tracking_model_key", "\"stat_tracker_key_EnemiesDefeated\":\"10\",\"stat_tracker_key_TapCount\":\"150\"");
            Host.Session game = PlayToMain();
            Assert.Contains("uiRoot/AchievementNotificationView/m_Text: 2", game.Execute("show uiRoot/AchievementNotificationView"));

            game.Execute("call uiRoot/AchievementScreenView OpenPopup");
            // Each claim lowers the badge by one. At zero the badge view is hidden rather than
            // showing 0.
            game.Execute("click " + k_Ach + "/m_CollectRewardButton");
            Assert.Contains("uiRoot/AchievementNotificationView/m_Text: 1", game.Execute("show uiRoot/AchievementNotificationView"));
            game.Execute("click " + k_Ach + "#2/m_CollectRewardButton");
            Assert.False(Host.Session.Find("uiRoot/AchievementNotificationView").activeSelf);
        }

        [Fact]
        public void ClaimsNeedAMetThresholdPayEachLevelAndEndAfterTheLast() {
            // Twenty thousand taps pass every tap level, but the enemy achievement is still below
            // its threshold. The click's output therefore reports that button as not interactable.
            Seed("stat_tracking_model_key", "\"stat_tracker_key_TapCount\":\"20000\"");
            Host.Session game = PlayToMain();
            game.Execute("call uiRoot/AchievementScreenView OpenPopup");
            Assert.Contains("is not interactable", game.Execute("click " + k_Ach + "/m_CollectRewardButton"));

            // Three claims on "#2" pay 5, 10 and 25 in turn. After the last level the text stays
            // "Tap 10000 times", progress shows 10.00K / 10.00K, the reward shows 0 and the button
            // is hidden.
            for (int i = 0; i < 3; i++) {
                game.Execute("click " + k_Ach + "#2/m_CollectRewardButton");
            }
            string screen = game.Execute("show uiRoot/AchievementScreenView");
            Assert.Contains(k_Ach + "#2/m_DescriptionText: Tap 10000 times", screen);
            Assert.Contains(k_Ach + "#2/m_ProgressText: 10.00K / 10.00K", screen);
            Assert.Contains(k_Ach + "#2/m_RewardAmount: 0", screen);
            Assert.False(Host.Session.Find(k_Ach + "#2/m_CollectRewardButton").activeSelf);
            Assert.Equal(5 + 10 + 25, Container.currencyModel.hardCurrency);
        }
    }
}
