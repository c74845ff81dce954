/*
 * Starts the game through Host.Session.Start or PlayToMain, with server keys set in
 * MSDK.houstonKeyOverrides, and checks the recording lists on MSDK, MATBinding and Engine. These
 * lists show what the loading gates, notifications, analytics, A/B tests and attribution did. The
 * lists are static, so the constructor clears them and every count starts at zero in each test;
 * Dispose clears the overrides again before the base cleanup. Loading-stage objects sit under
 * LoadingCanvas, and a uiRoot object existing means loading got past the gates.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MATSDK;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    /// <summary>Startup gates, notifications, analytics, A/B tests and attribution, through the host's scenes.</summary>
    public class ServicesTests : GameRun {
        private const string k_Privacy = "LoadingCanvas/PrivacyPolicyPopupView/";
        private const string k_Permission = "LoadingCanvas/AndroidPermissionGranter/";

        public ServicesTests() {
            // These recordings are static and survive between tests, so each test clears them
            // first.
            MSDK.sentEvents.Clear();
            MSDK.trackedFbEvents.Clear();
            MSDK.scheduledNotifications.Clear();
            MSDK.houstonKeyOverrides.Clear();
            MATBinding.calls.Clear();
        }

        public override void Dispose() {
            MSDK.houstonKeyOverrides.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Counts events by name only; their parameters are not checked.
        /// </summary>
        private static int Sent(string name) {
            return MSDK.sentEvents.Count(e => e.name == name);
        }

        [Fact]
        public void PrivacyConsentHoldsTheFirstStartOnlyAndIsReportedOnce() {
            Host.Session game = Host.Session.Start();
            game.Execute("wait 2");
            // On a first start, loading holds at the privacy popup, so after two seconds there is
            // still no uiRoot.
            Assert.Null(Engine.Find("uiRoot"));
            game.Execute("click " + k_Privacy + "privacyPolicyButton");
            Assert.Contains("https://example.com/privacy", Engine.openedUrls);
            game.Execute("click " + k_Privacy + "continueButton");
            game.Execute("wait 2");
            Assert.NotNull(Engine.Find("uiRoot"));
            Assert.Equal(1, Sent("06_LEGAL"));
            // After consent the stored key holds 2. The second start then shows no popup and sends
            // no second legal event.
            Assert.Equal(2, PlayerPrefs.GetInt("privacy_popup_key"));
            game.Execute("quit");

            game = Host.Session.Start();
            game.Execute("wait 2");
            Assert.DoesNotContain("PrivacyPolicyPopupView", game.Execute("tree LoadingCanvas"));
            Assert.NotNull(Engine.Find("uiRoot"));
            Assert.Equal(1, Sent("06_LEGAL"));
        }

        [Fact]
        public void ForcedUpdateShowsOnlyUpdateThenOpensTheStoreAndQuits() {
            // A value of "2" makes the version popup a forced update.
            MSDK.houstonKeyOverrides["newversionavailable"] = "2";
            Host.Session game = Host.Session.Start();
            // Privacy consent is given first, since the version popup is checked only after it.
            game.Execute("click " + k_Privacy + "continueButton");
            game.Execute("wait 1");
            Assert.Contains("required to keep playing", game.Execute("show LoadingCanvas/NewVersionPopupView"));
            // The forced popup has no continue button, so the update is the only way on.
            Assert.DoesNotContain("continueButton", game.Execute("tree LoadingCanvas/NewVersionPopupView"));
            game.Execute("click LoadingCanvas/NewVersionPopupView/updateButton");
            game.Execute("wait 1");
            Assert.Contains("https://play.google.com/store/apps/details?id=com.example.idlegame", Engine.openedUrls);
            Assert.True(game.finished);
            // The session finishes without ever loading uiRoot.
            Assert.Null(Engine.Find("uiRoot"));
        }

        [Fact]
        public void OptionalUpdateCanBeSkippedAndOtherVersionValuesDoNotStopLoading() {
            // A value of "1" gives an optional update that holds loading until continue is
            // pressed.
            MSDK.houstonKeyOverrides["newversionavailable"] = "1";
            Host.Session game = Host.Session.Start();
            game.Execute("click " + k_Privacy + "continueButton");
            game.Execute("wait 1");
            Assert.Contains("A new version is available", game.Execute("show LoadingCanvas/NewVersionPopupView"));
            Assert.Null(Engine.Find("uiRoot"));
            game.Execute("click LoadingCanvas/NewVersionPopupView/continueButton");
            game.Execute("wait 2");
            Assert.NotNull(Engine.Find("uiRoot"));
            Assert.DoesNotContain("A new version is available", game.Execute("show"));

            // A value of "3" shows no popup at all. No privacy click is needed here because the
            // consent from the first start is still stored.
            MSDK.houstonKeyOverrides["newversionavailable"] = "3";
            game = Host.Session.Start();
            game.Execute("wait 2");
            Assert.NotNull(Engine.Find("uiRoot"));
            Assert.DoesNotContain("NewVersionPopupView", game.Execute("tree LoadingCanvas"));
        }

        [Fact]
        public void PermissionRequestAsksForStorageAndADenialOpensTheNotGrantedView() {
            Host.Session game = Host.Session.Start();
            string tree = game.Execute("tree " + k_Permission.TrimEnd('/'));
            // The first view shown is the request, not the not-granted view.
            Assert.Contains("initialPermissionView", tree);
            Assert.DoesNotContain("permissionNotGrantedView", tree);
            game.Execute("click " + k_Permission + "initialPermissionView/okButton");
            Assert.DoesNotContain("initialPermissionView", game.Execute("tree " + k_Permission.TrimEnd('/')));
            // The ok button hides the request and calls the plug-in's grantPermission with 0 as
            // its last argument.
            Assert.Contains(Engine.androidCalls, c => c.StartsWith("com.valdemex.hfx.unityplugins.AndroidPermissionGranter.grantPermission(") && c.EndsWith(", 0)"));

            // The native plug-in answers by message to the object's name.
            AndroidPermissionGranter granter = Engine.Find("LoadingCanvas/AndroidPermissionGranter").GetComponent<AndroidPermissionGranter>();
            // Calls the private callback by reflection with the denial text, standing in for the
            // native answer.
            typeof(AndroidPermissionGranter).GetMethod("permissionRequestCallbackInternal", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(granter, new object[] { "PERMISSION_DENIED" });
            Assert.Contains("permissionNotGrantedView", game.Execute("tree " + k_Permission.TrimEnd('/')));
        }

        [Fact]
        public void PauseSchedulesIdleGoldRemindersAndResumeCancelsThem() {
            // A level-1 first bandmate gives the away-gold text an earning bandmate to report.
            Seed("sidekick_model_0", "\"level\":\"1\"");
            Host.Session game = PlayToMain();
            // Registration comes with a rewarded ad's claim dialogue (the shop's ad job); here the device registers directly.
            MSDK.Notification_RegisterForPush();
            game.Execute("pause");
            // Three reminders at 4, 12 and 24 hours, in seconds: 14400, 43200 and 86400.
            Assert.Equal(new uint[] { 4 * 3600, 12 * 3600, 24 * 3600 }, MSDK.scheduledNotifications.Select(n => n.fireTime).ToArray());
            // The amount may carry a suffix, as in "1.23K".
            Assert.All(MSDK.scheduledNotifications, n => Assert.Matches("^Your band earned [0-9.]+[A-Za-z]* gold while you were away!$", n.body));
            game.Execute("resume");
            // Resuming removes every scheduled reminder.
            Assert.Empty(MSDK.scheduledNotifications);

            game.Execute("call uiRoot/OptionsMenuView OpenPopup");
            // With notifications switched off in the options, a pause schedules nothing.
            game.Execute("click uiRoot/OptionsMenuView/notificationButton");
            game.Execute("pause");
            Assert.Empty(MSDK.scheduledNotifications);
        }

        [Fact]
        public void SessionsAreReportedAtStartPauseAndResume() {
            Host.Session game = PlayToMain();
            // A launch sends one session start, one A/B test event and the activate-app event.
            Assert.Equal(1, Sent("01_START_SESSION"));
            Assert.Equal(1, Sent("AB_TEST_EVENT"));
            Assert.Contains(MSDK.trackedFbEvents, e => e.Key == MSDK.MSDK_FACEBOOK_EVENT.MSDK_FACEBOOK_EVENT_ACTIVATE_APP);
            game.Execute("pause");
            // A pause sends one session end, and the resume sends a second session start.
            Assert.Equal(1, Sent("02_END_SESSION"));
            game.Execute("resume");
            Assert.Equal(2, Sent("01_START_SESSION"));
        }

        /// <summary>
        /// Builds one AdFriction test with two population bins and two parameter sets,
        /// ClickBetweenInts 2 and 3. The bins text gives the weights, so "100, 0" puts the player
        /// in bin 0 and "0, 100" in bin 1.
        /// </summary>
        private static void AbTest(string bins) {
            MSDK.houstonKeyOverrides["abtesting"] = "{\"testName\":\"AdFriction\",\"testState\":true,\"populationBins\":[" + bins + "],"
                + "\"subjects\":[{\"subjectname\":\"ABAdFriction\",\"subjectParams\":[{\"ClickBetweenInts\":\"2\"},{\"ClickBetweenInts\":\"3\"}]}]}";
        }

        [Fact]
        public void AbTestSubjectSetsTheInterstitialSpacing() {
            AbTest("100, 0");
            Host.Session game = PlayToMain();
            // The data's first ad comes on the 6th menu click; the next, once reloaded, after the subject's 2 (not the data's 8).
            for (int i = 0; i < 9; ++i) {
                game.Execute("click uiRoot/MenuButtonsView/m_MenuButtons0/menuButton");
                // The sixth click shows the first ad, and the long wait after it lets an ad load
                // again. The remaining three clicks reach a second ad only with a spacing of 2.
                game.Execute(i == 5 ? "wait 61" : "wait 0.1");
            }
            Assert.Equal(2, Sent("09A_ADVERTISEMENT_INTERSTITIAL"));
            MSDK.RecordedEvent ab = MSDK.sentEvents.Single(e => e.name == "AB_TEST_EVENT");
            Assert.Equal("AdFriction", ab.parameters["name"]);
            // The test's event names the test and carries the bin the player was put in.
            Assert.Contains("PopBin:0", ab.parameters["ABAdFriction"]);
        }

        // The server writes the probability with a point, whatever the device's locale.
        [Fact]
        public void AbTestAdWatchSubjectReadsItsProbabilityInAnyLocale() {
            MSDK.houstonKeyOverrides["abtesting"] = "{\"testName\":\"AdWatches\",\"testState\":true,\"populationBins\":[100],"
                + "\"subjects\":[{\"subjectname\":\"ABAdWatches\",\"subjectParams\":[{\"RewardType\":\"plat\",\"ProbabilityTarget\":\"0.5\"}]}]}";
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // The fr-FR culture writes decimals with a comma, so a culture-dependent parse of
            // "0.5" would go wrong. The finally block restores the culture so later tests are not
            // affected.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
            try {
                PlayToMain();
            } finally {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(0.5f, Container.abTestingModel.GetABTestSubject<UI.Models.ABAdWatches>().GetTargettedProbability());
        }

        [Fact]
        public void AbTestBinStoredOnFirstStartIsKeptOnTheNext() {
            AbTest("0, 100");
            // The first launch stores bin 1 and is then paused before the next launch.
            PlayToMain().Execute("pause");
            Assert.Contains("PopBin:1", MSDK.sentEvents.Single(e => e.name == "AB_TEST_EVENT").parameters["ABAdFriction"]);

            MSDK.sentEvents.Clear();
            AbTest("100, 0");
            // The weights now favour bin 0, yet the event still reports bin 1, the stored bin.
            PlayToMain();
            Assert.Contains("PopBin:1", MSDK.sentEvents.Single(e => e.name == "AB_TEST_EVENT").parameters["ABAdFriction"]);
        }

        [Fact]
        public void AttributionMeasuresASessionAtStartAndOnEachResume() {
            Host.Session game = PlayToMain();
            // Init is the first attribution call, before any MeasureSession.
            Assert.Equal("Init", MATBinding.calls[0].Split('(')[0]);
            Assert.Equal(1, MATBinding.calls.Count(c => c == "MeasureSession()"));
            game.Execute("pause");
            game.Execute("resume");
            // Each resume adds one more MeasureSession to the one made at start.
            Assert.Equal(2, MATBinding.calls.Count(c => c == "MeasureSession()"));
        }
    }
}
