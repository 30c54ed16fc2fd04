/*
 * Drives the app on a shared phone through its background work and checks each effect from
 * outside: lines the server logged, notifications the device holds, and the screen in front. Each
 * test first reaches the main screen through Main. It then counts the server log lines it cares
 * about, triggers one event (a push, a geofence, a restart or a log call), and waits for that
 * count to grow, so lines left by earlier tests on the same log do not count. Tests that send the
 * app home bring it back with launch, so the next test finds it in the foreground.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using BackendLibrary.LogFolder;
using Xunit;

namespace Program.Tests
{
    // Jobs: push messages, geofences, analytics, logs (the app's background work).
    [Collection("phone")]
    public class BackgroundTests
    {
        readonly Phone _phone;

        /// <summary>
        /// xUnit injects the phone; tests in the "phone" collection do not run in parallel, so each
        /// one finds the app where the previous test left it.
        /// </summary>
        public BackgroundTests(Phone phone) { _phone = phone; }

        // The main screen with the hints on it answered.
        string Main()
        {
            var screen = _phone.Home();
            // Taps CONTINUE at most five times and stops as soon as no dialog with a CONTINUE
            // button is shown; the cap keeps a dialog that keeps coming back from looping forever.
            for (var i = 0; i < 5 && screen.Contains("-- dialog") && screen.Contains("\"CONTINUE\""); i++) screen = _phone.Do("tap CONTINUE");
            return screen;
        }

        [Fact]
        public void APushInTheBackgroundIsShownReportedAndOpensTheMainScreen()
        {
            Main();
            // The count before the push; the wait below compares against it because the server log
            // also holds push-received lines from earlier tests.
            var received = _phone.ServerSays("/push-received -> 200");
            try
            {
                // "home" first puts the app in the background, so the push arrives with no
                // activity in front and has to be shown as a notification.
                _phone.Do("home", "push {\"message\":\"Two coffees for one today\",\"type\":\"text\",\"push-id\":\"4711\"}");
                // Finds the notification by its text and keeps its key to tap it; Single fails if
                // the push posted none, or more than one, with that text.
                var id = _phone.Run(() => ActivityThread.Notifications.Single(n => n.Value.Extras.GetString(Notification.ExtraText) == "Two coffees for one today").Key);
                _phone.WaitUntil(() => _phone.ServerSays("/push-received -> 200") > received, "push-received reached the server");

                var screen = _phone.Do("notification " + id);

                Assert.StartsWith("== MainScreenActivity", screen);
                Assert.Equal("frontend.activities.MainScreenActivity", _phone.Run(() => Frontend.LpFrontend.ActiveActivity));
                Assert.Empty(_phone.Run(() => ActivityThread.Notifications.ToList()));
            }
            finally
            {
                // Runs even when an assertion fails, so the app is in the foreground again for the
                // next test.
                _phone.Do("launch");
            }
        }

        [Fact]
        public void APushWithTheAppOpenPostsNoNotificationAndSyncsAtOnce()
        {
            Main();
            var syncs = _phone.ServerSays("/sync -> 200");

            // No "home" before this push: the app stays in front, so it is expected to sync
            // instead of posting a notification.
            _phone.Do("push {\"message\":\"Happy hour now\",\"type\":\"text\",\"push-id\":\"4712\"}");

            _phone.WaitUntil(() => _phone.ServerSays("/sync -> 200") > syncs, "the app synced");
            Assert.Empty(_phone.Run(() => ActivityThread.Notifications.ToList()));
        }

        [Fact]
        public void EnteringAZoneReachesTheServerAndBringsTheZonesMessage()
        {
            Main();
            var triggered = _phone.ServerSays("/geofence-triggered -> 200");

            // The zone's message is expected on the next launch, only after the server has taken
            // the trigger.
            _phone.Do("geofence 1");
            _phone.WaitUntil(() => _phone.ServerSays("/geofence-triggered -> 200") > triggered, "geofence-triggered reached the server");
            _phone.Do("home", "launch");

            var screen = _phone.WaitFor("You are near DK Coffee Riverside");
            _phone.Do("tap OK");

            // The dialog holds the full message, including the second sentence the wait did not
            // match.
            Assert.Contains("dialogFragmentPlainTextView  TextView  You are near DK Coffee Riverside. Drop in for a coffee!", screen);
        }

        [Fact]
        public void AZoneKeptFromTheLastProcessReachesTheAppByItsBroadcast()
        {
            Main();
            // The app's process ends, with the zones it holds, and starts again; the cached start does not set the
            // plugin up again.
            _phone.Run(() => { BackendLibrary.Backend.EngineFolder.Engine.GeofencingModule = null; _phone.Device.Restart(); });
            Main();
            // Checks the premise of the test: if the plugin had been set up again, the trigger
            // could reach the app that way and the test would prove nothing about the broadcast.
            Assert.False(_phone.Run(() => Geofence.Plugin.CrossGeofence.IsInitialized));
            var triggered = _phone.ServerSays("/geofence-triggered -> 200");

            _phone.Do("geofence 1");

            _phone.WaitUntil(() => _phone.ServerSays("/geofence-triggered -> 200") > triggered, "geofence-triggered reached the server");
            _phone.Do("home", "launch");
            Assert.Contains("You are near DK Coffee Riverside", _phone.WaitFor("You are near DK Coffee Riverside"));
            _phone.Do("tap OK");
        }

        [Fact]
        public void AnalyticsOfTheLastStartAreSentAtTheNextStart()
        {
            Main();
            // The count before the restart; the analytics of this start are expected only at the
            // next start.
            var sent = _phone.ServerSays("client analytics: ");

            // The app's process ends and starts again; its files stay.
            _phone.Run(() => _phone.Device.Restart());
            Main();

            _phone.WaitUntil(() => _phone.ServerSays("client analytics: ") > sent, "the sessions reached the analytics server");
            // Each session line must report exactly one state entry; [1-9]\d* requires at least
            // one navigation entry, with no leading zero.
            Assert.Matches(@"client analytics: session \d+ of client \d+: 1 state, [1-9]\d* navigation, \d+ action entries\r?\n", _phone.ServerLog);
        }

        [Fact]
        public void AWarningAndAnErrorAreStoredAndSentToTheServer()
        {
            Main();
            // A fresh marker per run ties the log entries to this test, so entries left by earlier
            // runs cannot match.
            var marker = Guid.NewGuid().ToString("N");

            _phone.Run(() => LpLogger.LOG_W("Warning " + marker));
            // The warning must be in the app's stored logs before the error is logged, because the
            // error is what sends them.
            _phone.WaitUntil(() => LpLogger.GetLogs().Any(log => log.Data == "Warning " + marker), "the warning is stored");
            // An error sends the logs at once; coming back from the background sends them too.
            _phone.Run(() => LpLogger.LOG_E("Error " + marker));
            _phone.Do("home", "launch");

            var kept = "";
            // Polls up to 40 times, half a second apart (about 20 seconds), and joins the device
            // output with the server's control/logs page; it stops once the error has arrived.
            for (var i = 0; i < 40 && !kept.Contains("error: Error " + marker); i++) kept = _phone.Do("wait 0.5") + _phone.Control("control/logs");
            Assert.Contains("warn: Warning " + marker, kept);
            Assert.Contains("error: Error " + marker, kept);
            // Once sent, neither entry with the marker may remain in the app's stored logs.
            Assert.DoesNotContain(_phone.Run(() => LpLogger.GetLogs()), log => log.Data.Contains(marker));
        }
    }
}
