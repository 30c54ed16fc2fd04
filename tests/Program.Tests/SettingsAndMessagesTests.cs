/*
 * Covers the partner's messages, feedback, the SMS tip card, settings changes, tech support, first
 * starts that fail and the debug screen of a test build. Screens are reached through Main, which
 * answers dialogs in English or German, and through Open and Drawer, which read list indexes from
 * the screen text. Toasts and outgoing intents are recorded by the device's ActivityThread, so
 * tests count them before a command and read only what came after. Server state changed for a
 * test, such as messages, outages or connectivity, is set through control URLs or inside Run and
 * undone in finally or by the end of the test.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using BackendLibrary;
using Xunit;

namespace Program.Tests
{
    // Jobs: the partner's messages a sync brings, feedback, the SMS donation card, the settings (city, language,
    // push), tech support, and a first start that fails.
    [Collection("phone")]
    public class SettingsAndMessagesTests
    {
        readonly Phone _phone;

        public SettingsAndMessagesTests(Phone phone) { _phone = phone; }

        // The main screen with the hints and points messages on it answered (in English or German).
        string Main()
        {
            // Stays on the current screen when it is already the main one, so the dialogs showing
            // there are answered instead of going home again.
            var screen = _phone.Screen;
            if (!screen.StartsWith("== MainScreenActivity")) screen = _phone.Home();
            // Up to eight dialogs: a points dialog is tapped on its group, a hint by its CONTINUE
            // or WEITER button, any other closed with back; the loop stops at the first screen
            // without one.
            for (var i = 0; i < 8; i++)
            {
                // [^=]* keeps the match from running past an "=" into a later section, so a button
                // found is the dialog's own.
                var hint = Regex.Match(screen, "\n-- dialog[^=]*\"(CONTINUE|WEITER)\"");
                if (screen.Contains("dialogFragmentSharePointsValue")) screen = _phone.Do("tap dialogFragmentSharePointsViewGroup");
                else if (hint.Success) screen = _phone.Do("tap " + hint.Groups[1].Value);
                else if (screen.Contains("\n-- dialog")) screen = _phone.Do("back");
                else break;
            }
            return screen;
        }

        // Taps the main screen's card with this title.
        string Open(string title)
        {
            // The title must be followed by " |" or end its line, so a title cannot match a longer
            // one that starts with it.
            var index = Regex.Match(Main(), @"\[(\d+)\] " + Regex.Escape(title) + @"( \||\r?$)", RegexOptions.Multiline).Groups[1].Value;
            return _phone.Do("item MainScreenList " + index);
        }

        // Opens the navigation drawer and taps its item with this name.
        string Drawer(string name)
        {
            // Drawer lines read "[index] word | name", and the name must end its line.
            var index = Regex.Match(_phone.Do("tap up"), @"\[(\d+)\] \w+ \| " + Regex.Escape(name) + @"\r?$", RegexOptions.Multiline).Groups[1].Value;
            return _phone.Do("item left_drawer " + index);
        }

        void Message(string query) { _phone.Control("control/message?" + query); }

        // The toasts the app showed while the commands ran.
        string ToastsOf(params string[] commands)
        {
            // Counted before the commands so Skip returns only the toasts they caused; the list is
            // read on the device side.
            var before = _phone.Run(() => ActivityThread.Toasts.Count);
            _phone.Do(commands);
            return _phone.Run(() => string.Join("\n", ActivityThread.Toasts.Skip(before)));
        }

        [Fact]
        public void PartnerMessagesFromASyncComeOneAfterAnotherEachButtonDoingWhatItsTypeSays()
        {
            Main();
            // Seven messages of different types are queued on the server; home and launch bring
            // the app back to the front, whose sync fetches them.
            Message("type=text-plain&text=Hello+from+DK+Coffee");
            Message("type=text-with-points&points=25&points-string=points&text=A+gift+of+points");
            Message("type=points-only&points=10&points-string=points");
            Message("type=text-with-url&url=https://dk-coffee.example/news&button-text=Read&text=Our+news");
            Message("type=text-with-phone-number&phone=%2B74950000001&text=Call+us+today");
            Message("type=text-with-card&card-id=202&text=Try+our+croissant");
            Message("type=feedback-form&feedback-type=default&text=How+was+your+visit");
            _phone.Do("home", "launch");

            // Points alone come first; each message is its own, with its own buttons.
            Assert.Contains("dialogFragmentSharePointsValue  TextView  +10 ", _phone.WaitFor("dialogFragmentSharePointsValue"));
            // Dismissing the points-only dialog shows the plain text message next.
            Assert.Contains("Hello from DK Coffee", _phone.Do("tap dialogFragmentSharePointsViewGroup"));
            var screen = _phone.Do("tap OK");
            Assert.Contains("+25 ", screen);
            Assert.Contains("A gift of points", screen);
            screen = _phone.Do("tap dialogFragmentSharePointsViewGroup");
            Assert.Contains("Our news", screen);
            // READ opens the message's URL in the in-app web view, and the next message shows with
            // it.
            screen = _phone.Do("tap READ");
            Assert.Contains("webViewDialogFragment_webView  WebView  https://dk-coffee.example/news", screen);
            Assert.Contains("Call us today", screen);
            // IntentsOf returns the intents the command sent; CALL dials the number given as
            // %2B74950000001 in the query.
            Assert.Contains("act=android.intent.action.DIAL dat=tel:+74950000001", _phone.IntentsOf("tap CALL"));
            Assert.Contains("Try our croissant", _phone.Screen);
            // The button's label has a space, so it is quoted in the command.
            screen = _phone.Do("tap \"MORE INFO\"");
            Assert.StartsWith("== CardActivity", screen);
            Assert.Contains("card_title_label  TextView  Croissant", screen);

            // The feedback form waits for the main screen; "not this time" leaves its card there.
            _phone.Do("back");
            // The feedback form shows only once the card page is left for the main screen.
            screen = _phone.WaitFor("How was your visit");
            Assert.Contains("dialog_stars", screen);
            // Then the news page, still open over the main screen, is closed.
            screen = _phone.Do("tap dialog_cancel", "back");
            Assert.Contains("feedback_message  TextView  How was your visit", screen);
            // Not this time removes the feedback message from the main screen.
            Assert.DoesNotContain("feedback_message", _phone.Do("tap not_this_time"));
        }

        [Fact]
        public void FeedbackWithStarsCommentAndOutletGoesToTheServerWithTheNextSync()
        {
            Assert.Contains("How was your visit today?", Open("Leave feedback"));
            // A rating of four stars brings up the RATE button.
            Assert.Contains("dialog_positive  Button  RATE", _phone.Do("tap RatingStar4"));
            // The stars open the whole dialog, which stays whole after the outlet list.
            Assert.StartsWith("== FeedbackSearchActivity", _phone.Do("tap feedback_outlet"));
            // The first item of the outlet list; the server line below expects it as outlet 2.
            Assert.Contains("dialog_positive  Button  RATE", _phone.Do("item lpOutletsListView 1", "type feedback_edittext Lovely flat white"));

            // The toast for the highest rating confirms the feedback was accepted.
            Assert.Contains("Feedback thank you max rating", ToastsOf("tap dialog_positive"));

            Assert.DoesNotContain("dialog_stars", _phone.Screen);
            // Compared with exactly 1, so this feedback text must appear once in the whole log.
            _phone.WaitUntil(() => _phone.ServerSays("feedback default, grade 4, outlet 2: Lovely flat white") == 1, "the sync carried the feedback");
        }

        [Fact]
        public void ALowRatingWithoutACommentGetsTheAppsMessageAndIsNotSent()
        {
            // Matches a grade-2 line of any feedback type and outlet.
            var sent = _phone.ServerSays(", grade 2, ");
            Open("Leave feedback");
            _phone.Do("tap RatingStar2");

            // A low rating needs a comment; the refusal comes as a toast and the dialog stays
            // open.
            Assert.Contains("Please enter feedback comment", ToastsOf("tap dialog_positive"));

            Assert.Contains("dialog_stars", _phone.Screen);
            var screen = _phone.Do("type feedback_edittext The cups were cold", "tap dialog_positive");
            Assert.DoesNotContain("dialog_stars", screen);
            _phone.WaitUntil(() => _phone.ServerSays(", grade 2, ") > sent, "the commented feedback went");
            // Exactly one grade-2 send after the wait, so the refused try sent nothing.
            Assert.Equal(sent + 1, _phone.ServerSays(", grade 2, "));
            Assert.Contains("The cups were cold", _phone.ServerLog);
        }

        [Fact]
        public void TheSmsDonationCardSendsTheSumBySmsToTheCardsNumber()
        {
            Assert.Contains("btnLeft  Button  SEND SMS", Open("Tip the barista"));
            Assert.Contains("The sum is charged to your phone account", _phone.Do("tap btnLeft"));

            // Records the intents sent while the sum is typed and sent.
            var intents = _phone.IntentsOf("type dialogFragmentEdittextEditText 150", "tap \"SEND SMS\"");

            Assert.Contains("act=android.intent.action.VIEW dat=sms:7522", intents);
            // The SMS body is the card's code followed by the sum.
            Assert.Equal("DKTIP 150", _phone.Run(() => ActivityThread.OutgoingIntents.Last().GetStringExtra("sms_body")));
        }

        [Fact]
        public void AnSmsDonationWithoutASumGetsTheAppsMessageAndNoSms()
        {
            Open("Tip the barista");
            _phone.Do("tap btnLeft");

            // Counted on the device side before the tap, so an unchanged count means no SMS intent
            // was sent.
            var before = _phone.Run(() => ActivityThread.OutgoingIntents.Count);
            var screen = _phone.Do("tap \"SEND SMS\"");

            Assert.Contains("Wrong price", screen);
            Assert.Equal(before, _phone.Run(() => ActivityThread.OutgoingIntents.Count));
            _phone.Do("tap OK");
        }

        // Settings: picks the item of the language or city list; the app asks to restart, and restarts into it.
        string ChangeIn(string settings, string button, int item)
        {
            // Each step waits for its dialog, as the choice list, the restart notice and the
            // restarted main screen come asynchronously; a city is confirmed with CONTINUE, a
            // language with OK.
            Main();
            Drawer(settings);
            _phone.Do("tap " + button);
            _phone.WaitFor("dialogFragmentChoiceListView");
            _phone.Do("item dialogFragmentChoiceListView " + item, button.Contains("City") ? "tap CONTINUE" : "tap OK");
            _phone.WaitFor("dialogFragmentPlainTextView");
            _phone.Do("tap OK");
            _phone.WaitFor("MainScreenList");
            return Main();
        }

        [Fact]
        public void ChangingTheLanguageRestartsTheAppInItForTheSameClient()
        {
            // The client's public id must survive the restart into the other language.
            var id = _phone.Run(() => LpBackend.Instance.PublicId);
            try
            {
                // The second language item switches the app to German, as the drawer's
                // Einstellungen shows.
                ChangeIn("Settings", "ChangedLanguageContainerButtonContainer", 2);

                Assert.Contains("| Einstellungen", _phone.Do("tap up"));
                _phone.Do("back");
                Assert.Equal(id, _phone.Run(() => LpBackend.Instance.PublicId));
            }
            finally
            {
                // Switches back from the German drawer name, with the first item, even when the
                // checks fail.
                ChangeIn("Einstellungen", "ChangedLanguageContainerButtonContainer", 1);
            }
            Assert.Contains("| Settings", _phone.Do("tap up"));
            _phone.Do("back");
        }

        [Fact]
        public void ChangingTheCityRestartsTheAppWithThatCitysOutlets()
        {
            var id = _phone.Run(() => LpBackend.Instance.PublicId);
            try
            {
                ChangeIn("Settings", "ChangeCityButtonContainer", 2);

                // After the restart the backend holds only the second city's outlet.
                Assert.Equal("DK Coffee Hillview", _phone.Run(() => string.Join(", ", LpBackend.Instance.Outlets.Select(outlet => outlet.Name))));
                Assert.Equal(id, _phone.Run(() => LpBackend.Instance.PublicId));
            }
            finally
            {
                // Switches back to the first city even when the checks fail.
                ChangeIn("Settings", "ChangeCityButtonContainer", 1);
            }
            Assert.Contains("DK Coffee Riverside", _phone.Run(() => string.Join(", ", LpBackend.Instance.Outlets.Select(outlet => outlet.Name))));
        }

        [Fact]
        public void ThePushSwitchSendsTheChoiceWithASync()
        {
            Main();
            // Push starts switched on.
            Assert.Contains("SubscribePushCheckbox  CheckBox  [x]", Drawer("Settings"));
            var off = _phone.ServerSays("push subscription off");
            var on = _phone.ServerSays("push subscription on");

            Assert.Contains("SubscribePushCheckbox  CheckBox  [ ]", _phone.Do("tap SubscribePushCheckbox"));
            // Each switch goes to the server with a sync, seen as a new subscription line.
            _phone.WaitUntil(() => _phone.ServerSays("push subscription off") > off, "the sync carried the unsubscription");
            _phone.Do("tap SubscribePushCheckbox");
            _phone.WaitUntil(() => _phone.ServerSays("push subscription on") > on, "the sync carried the subscription");
        }

        [Fact]
        public void OnlineTechSupportOpensThePersonalPageWithATokenFromTheServer()
        {
            Main();
            Drawer("Tech support");

            var screen = _phone.WaitFor("webViewDialogFragment_webView");

            // The token is 32 lowercase hex digits, and the URL must end its line.
            Assert.Matches(@"webViewDialogFragment_webView  WebView  https://support\.dk-coffee\.example/chat\?token=[0-9a-f]{32}\r?\n", screen);
            _phone.Do("back");
        }

        [Fact]
        public void OfflineTechSupportShowsTheIdsAndLastSyncAndCallsSupport()
        {
            Main();
            var id = _phone.Run(() => LpBackend.Instance.PublicId);
            // Connectivity is switched off inside the app, not on the server; finally switches it
            // on again.
            _phone.Run(() => Connectivity.Plugin.CrossConnectivity.SetConnected(false));
            try
            {
                var screen = Drawer("Tech support");

                Assert.StartsWith("== TechSupportActivity", screen);
                // Carriage returns are stripped so the line end matches either newline style.
                Assert.Contains("TableLoginValue  TextView  " + id + "\n", screen.Replace("\r", ""));
                // Any non-space value counts as the last sync time.
                Assert.Matches(@"TableTimeValue  TextView  \S", screen);
                Assert.Contains("Your id is " + id, _phone.Do("tap btnOneContinueButton"));
                Assert.Contains("act=android.intent.action.DIAL dat=tel:+74950000000", _phone.IntentsOf("tap CALL"));
            }
            finally
            {
                _phone.Run(() => Connectivity.Plugin.CrossConnectivity.SetConnected(true));
            }
        }

        // A fresh install while the partner's main server fails; the work runs, then the server comes back and the
        // app, started again, makes its first start.
        void FirstStartFailing(string outage, Action work)
        {
            // Outage takes the server's failure mode; the reinstall and the work both run while it
            // holds.
            _phone.Outage(outage, () =>
            {
                _phone.Reinstall();
                work();
            });
        }

        [Fact]
        public void AFirstStartWithoutInternetOffersTheSettingsAndTryAgainGoesOnOnceTheServerIsBack()
        {
            FirstStartFailing("drop=true", () =>
            {
                // Without a connection the first start offers SETTINGS and TRY AGAIN, but no EXIT.
                var screen = _phone.WaitFor("TRY AGAIN");
                Assert.Contains("\"SETTINGS\"", screen);
                Assert.DoesNotContain("\"EXIT\"", screen);
                // SETTINGS sends the system settings intent.
                Assert.Contains("act=android.settings.SETTINGS", _phone.IntentsOf("tap SETTINGS"));

                // Back from the settings the app starts again, and fails again while the server is away.
                _phone.Do("home", "launch");
                // Waits for the failure screen again before the server is restored.
                _phone.WaitFor("TRY AGAIN");
                // The outage ends here, so only the retry tap can lead to the language screen.
                _phone.Control("control/outage");
                _phone.Do("tap \"TRY AGAIN\"");
                Assert.Contains("Choose your language", _phone.WaitFor("Choose your language"));
            });
            // Once the server is back the full first start runs and the main list shows its cards.
            Assert.Contains("Bonus card", Main());
        }

        [Fact]
        public void AFirstStartTheServerFailsOffersToSendTheLogsToCallAndToExit()
        {
            FirstStartFailing("error=internal-error", () =>
            {
                // A server error offers sending logs and EXIT, but no TRY AGAIN.
                var screen = _phone.WaitFor("SEND ERROR LOGS");
                Assert.Contains("\"EXIT\"", screen);
                Assert.DoesNotContain("TRY AGAIN", screen);
                Assert.Contains("act=android.intent.action.SEND typ=message/rfc822", _phone.IntentsOf("tap \"SEND ERROR LOGS\""));
                // The send intent carries the logs' recipient as its e-mail extra.
                Assert.Equal("crash-logs@vendor.example", _phone.Run(() => ActivityThread.OutgoingIntents.Last().GetStringExtra("android.intent.extra.EMAIL")));

                _phone.Do("home", "launch");
                _phone.WaitFor("SEND ERROR LOGS");
                // The first CALL opens a dialog with CANCEL; tapping CALL there sends the dial
                // intent.
                Assert.Contains("\"CANCEL\"", _phone.Do("tap CALL"));
                Assert.Contains("act=android.intent.action.DIAL dat=tel:", _phone.IntentsOf("tap CALL"));

                _phone.Do("home", "launch");
                _phone.WaitFor("SEND ERROR LOGS");
                // EXIT leaves no activity on screen; the outage is ended before the next launch.
                Assert.StartsWith("== (no activity)", _phone.Do("tap EXIT"));
                _phone.Control("control/outage");
                _phone.Do("launch");
            });
            Assert.Contains("Bonus card", Main());
        }

        [Fact]
        public void TheDebugScreenOfATestBuildSyncsSendsTheLogsAndChangesTheServer()
        {
            // The app started again in the Test build mode.
            Environment.SetEnvironmentVariable("LP_BUILD_MODE", "Test");
            try
            {
                // The app starts again with the variable set, and the Debug drawer item is then
                // expected.
                _phone.Run(() => _phone.Device.Restart());
                Main();
                Assert.StartsWith("== DebugActivity", Drawer("Debug"));
                // Counted before each tap, so each wait sees only the request the tap made.
                var syncs = _phone.ServerSays("/v2/sync ->");
                _phone.Do("tap Do sync");
                _phone.WaitUntil(() => _phone.ServerSays("/v2/sync ->") > syncs, "the sync went");
                var logs = _phone.ServerSays("/v2/log ->");
                _phone.Do("tap Send logs");
                _phone.WaitUntil(() => _phone.ServerSays("/v2/log ->") > logs, "the logs went");

                // The new server's address: the app forgets its client and data, and starts anew against it.
                var registered = _phone.ServerSays("registered client");
                var url = _phone.ServerUrl.Replace("127.0.0.1", "localhost") + "/IPLPhoneServer";
                _phone.Do("type debug_screen_server_url_input " + url, "tap Apply partner id and server");
                _phone.WaitFor("Please restart the application.");
                // OK and launch start the app anew against the new address.
                _phone.Do("tap OK", "launch");

                Assert.Contains("Bonus card", Main());
                // The app appends /PhoneServer to the address typed.
                Assert.Equal(url + "/PhoneServer", _phone.Run(() => LpBackend.Instance.ServerUrl));
                // Exactly one new registration: the app dropped its client and registered again.
                Assert.Equal(registered + 1, _phone.ServerSays("registered client"));
            }
            finally
            {
                // Clears the build mode and reinstalls even when the test fails, so later tests
                // start from a normal build with fresh data.
                Environment.SetEnvironmentVariable("LP_BUILD_MODE", null);
                _phone.Reinstall();
            }
        }
    }
}
