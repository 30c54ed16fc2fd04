/*
 * Exercises presents bought with loyalty points: earning points at the simulated cash desk,
 * redeeming a present, being refused one, several presents in one multicode, and the rate-the-app
 * question after a redemption. Points are read both through the Phone fixture and from LpBackend
 * inside the app, and server log counts are taken before each action because the log holds earlier
 * tests' lines. A server feature switched on for one test is switched off again in finally, and
 * each switch is followed by Sync, which forces a sync and waits until the app reports the new
 * state.
 */
using System;
using System.Text.RegularExpressions;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using Xunit;

namespace Program.Tests
{
    // Jobs: redeem a present for points, several presents in one multicode, the rate-the-app question after a present.
    [Collection("phone")]
    public class PresentTests
    {
        readonly Phone _phone;

        public PresentTests(Phone phone) { _phone = phone; }

        // Taps the main screen's card with this title.
        string Open(string title)
        {
            // Uses the fixture's own Main to clear the main screen's dialogs, then reads the
            // card's index from its "[n] title" line.
            var index = Regex.Match(_phone.Main(), @"\[(\d+)\] " + Regex.Escape(title) + @"\b").Groups[1].Value;
            return _phone.Do("item MainScreenList " + index);
        }

        // Buys for 4000 with the bonus card at the cash desk until the points cover the price.
        void EarnPoints(int price)
        {
            // Loops instead of buying once, since one purchase may bring fewer points than the
            // price; when the points already cover it nothing is bought.
            while (_phone.Points < price)
            {
                var before = _phone.Points;
                Open("Bonus card");
                // Keys in 4000 on the keypad and confirms the purchase.
                var screen = _phone.Do("tap btn4", "tap btn0", "tap btn0", "tap btn0", "tap btnOneContinueButton");
                // The click_to_continue step shows only on some runs, so it is tapped only when
                // present.
                if (screen.Contains("click_to_continue")) _phone.Do("tap click_to_continue");
                _phone.Do("tap btnOneContinueButton");
                // Waits for the backend's points to rise above before; without the wait the loop
                // would read the old total and buy again.
                _phone.WaitUntil(() => LpBackend.Instance.Points > before, "the purchase brought points");
            }
            // Leaves the phone on the main screen with its dialogs answered.
            _phone.Main();
        }

        [Fact]
        public void RedeemingAPresentShowsItsCodeTakesItsPointsAndTheSyncCarriesTheUse()
        {
            EarnPoints(50);
            var before = _phone.Points;
            // Counted before redeeming; the server names the Croissant's use as present 202.
            var uses = _phone.ServerSays("present 202 accepted");

            Open("Croissant");
            Assert.Contains("Get this present for 50 points?", _phone.Do("tap btnRight"));
            var screen = _phone.Do("tap CONTINUE");

            Assert.StartsWith("== CardValidationActivity", screen);
            Assert.Contains("preview_text_view  TextView  Croissant", screen);
            Assert.Contains("qrcode_container", screen);
            Assert.Equal(before - 50, _phone.Points);
            _phone.WaitUntil(() => _phone.ServerSays("present 202 accepted") > uses, "the sync carried the use");
            // Takes the points the server reports in its latest line for this present: RightToLeft
            // finds the last match, and Multiline lets $ end that line.
            var server = int.Parse(Regex.Match(_phone.ServerLog, @"present 202 accepted, points (\d+)\s*$", RegexOptions.Multiline | RegexOptions.RightToLeft).Groups[1].Value);
            // The app's total must come to the server's after the sync, not only to its own
            // deduction.
            _phone.WaitUntil(() => LpBackend.Instance.Points == server, "the app's points agree with the server's");
            Assert.Contains("Confirm close validation screen", _phone.Do("tap btnRight"));
            Assert.StartsWith("== MainScreenActivity", _phone.Do("tap OK"));
        }

        [Fact]
        public void TooFewPointsForAPresentGetTheAppsMessageAndNothingIsTaken()
        {
            _phone.Main();
            var before = _phone.Points;
            var uses = _phone.ServerSays("present 203");
            // The test relies on having fewer points than the present costs, and checks that
            // rather than spending points.
            Assert.True(before < 100000, "fewer points than the coffee machine costs");

            Open("Coffee machine");
            var screen = _phone.Do("tap btnRight");

            Assert.Contains("Not enough points. This present costs 100000 points.", screen);
            Assert.StartsWith("== CardActivity", _phone.Do("tap OK"));
            Assert.Equal(before, _phone.Points);
            // Counting "present 203" without "accepted" catches any server line about this
            // present, so a refused request sent anyway would also show.
            Assert.Equal(uses, _phone.ServerSays("present 203"));
            _phone.Do("back");
        }

        [Fact]
        public void MulticodeRedeemsTheChosenPresentsWithTheBonusCardInOneCode()
        {
            EarnPoints(50);
            _phone.Control("control/feature?name=teaspoon-integration&on=true");
            try
            {
                // Synced before the counts so the app already has the feature when the card opens.
                Sync(true);
                var before = _phone.Points;
                var presents = _phone.ServerSays("present 202 accepted");
                var bonus = _phone.ServerSays("bonuscard 101 accepted");

                Open("Croissant");
                Assert.Contains("lp_count_part  TextView  1", _phone.Do("tap btnRight"));
                // Decreasing a count of 1 must not bring up the multicode entry.
                Assert.DoesNotContain("card_multi_use_info_content", _phone.Do("tap lp_count_decrease"));
                Assert.Contains("Presents count in multicode order: 1", _phone.Do("tap btnRight"));
                var screen = _phone.Do("tap card_multi_use_info_content");
                Assert.StartsWith("== MulticodeCartActivity", screen);
                Assert.Contains("[0] Croissant", screen);
                Assert.Contains("Multicode points wiil be spent: 50", screen);

                screen = _phone.Do("tap multicode_activity_change_points_working_days_button");
                Assert.StartsWith("== SpecialCardValidationActivity", screen);
                Assert.Equal(before - 50, _phone.Points);
                // One multicode must give the server a line for the present and one for the bonus
                // card.
                _phone.WaitUntil(() => _phone.ServerSays("present 202 accepted") > presents && _phone.ServerSays("bonuscard 101 accepted") > bonus, "the sync carried each use");
                if (screen.Contains("click_to_continue")) _phone.Do("tap click_to_continue");
                _phone.Do("tap btnOneContinueButton");
                Assert.StartsWith("== MainScreenActivity", _phone.Do("tap OK"));
            }
            finally
            {
                // The feature goes off and the app is synced to it even when an assertion above
                // fails, so later tests see the app without it.
                _phone.Control("control/feature?name=teaspoon-integration&on=false");
                Sync(false);
            }
        }

        [Fact]
        public void AfterAPresentTheAppAsksToRateItAndAgreeOpensTheStore()
        {
            EarnPoints(50);
            // Installed two hours ago: the question waits an hour after the install.
            _phone.Run(() => Engine.Instance.Model.FirstInstallTimestamp -= 2 * 60 * 60 * 1000);
            // Counted before the present, so the later wait sees this answer only.
            var answers = _phone.ServerSays("rate the app in the market: agree");
            var storeIntents = StoreIntents();

            Open("Croissant");
            // Confirms the present, then closes the validation screen and its confirmation, which
            // brings back the main screen where the question appears.
            _phone.Do("tap btnRight", "tap CONTINUE", "tap btnRight", "tap OK");
            var screen = _phone.WaitFor("Please leave comment in app store");

            Assert.StartsWith("== MainScreenActivity", screen);
            Assert.Contains("Please leave comment in app store", screen);
            // The button is tapped by its text.
            _phone.Do("tap Leave comment in app store");
            Assert.Equal(storeIntents + 1, StoreIntents());
            _phone.WaitUntil(() => _phone.ServerSays("rate the app in the market: agree") > answers, "the sync carried the answer");
        }

        int StoreIntents()
        {
            // Counts the store-page intents written to the device output, read on the device side
            // through Run. Multiline makes ^ match at each line start, so every intent line counts
            // once.
            return Regex.Matches(_phone.Run(() => _phone.Output.ToString()), @"^intent: .*play\.google\.com/store/apps/details\?id=com\.syvetor\.partner\.briralio", RegexOptions.Multiline).Count;
        }

        // The app syncs (as on its return to the front) until it has the feature on or off.
        void Sync(bool teaspoon)
        {
            // The sync is scheduled inside Run, on the device side, and the wait then polls the
            // backend's feature flag.
            _phone.Run(() => Engine.ScheduleSyncImmediately());
            _phone.WaitUntil(() => LpBackend.Instance.IsFeatureActive("teaspoon-integration") == teaspoon, "the app took the partner's feature");
        }
    }
}
