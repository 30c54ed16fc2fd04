using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    // Jobs: the bonus card (points for a purchase), the discount card, paying with points, the QR-code card.
    [Collection("phone")]
    public class LoyaltyCardTests
    {
        readonly Phone _phone;

        public LoyaltyCardTests(Phone phone) { _phone = phone; }

        // The main screen, with what came up over it closed as a user closes it: the first start's hints (the bonus
        // card, the first present), the server's points messages, messages with OK.
        string Home()
        {
            var screen = _phone.Home();
            for (var i = 0; i < 3 && screen.Contains("-- dialog"); i++)
                screen = _phone.Do(screen.Contains("dialogFragmentSharePointsViewGroup") ? "tap dialogFragmentSharePointsViewGroup"
                    : screen.Contains("\"OK\"") ? "tap OK" : "tap CONTINUE");
            return screen;
        }

        [Fact]
        public void BonusCardShowsTheCodeForTheSumAndTheServerCreditsItsPoints()
        {
            var before = Points(Home());
            var accepted = _phone.ServerSays("bonuscard 101 accepted");
            OpenCard("Bonus card");
            _phone.Do("tap btn1", "tap btn5", "tap btn0", "tap NEXT");

            var screen = _phone.WaitFor("== SpecialCardValidationActivity");
            Assert.Contains("title  Show this code at the cash desk", screen);
            Assert.Contains("ValidationMessage  TextView  150 RUB", screen);
            Assert.StartsWith("DK4", _phone.QrCode("QrCodeImage"));

            _phone.Do("tap AutoModeSwitcher");
            screen = _phone.WaitFor("DigitalCodeShow  TextView  Your code");
            Assert.Matches(@"DigitalCode  TextView  \d{6}\n", screen);
            Assert.Contains("v2/get-digital-code-for-qrcode -> 200", _phone.ServerLog);

            // 5% of 150 RUB, credited by the server when the next sync carries the use.
            _phone.Do("tap DONE");
            screen = _phone.WaitFor("textViewPoints  TextView  " + (before + 7) + "\n");
            Assert.Equal(before + 7, Points(screen));
            Assert.Equal(accepted + 1, _phone.ServerSays("bonuscard 101 accepted"));
            DismissPointsMessage();
        }

        [Fact]
        public void BonusCardAsksForASumFirst()
        {
            Home();
            OpenCard("Bonus card");

            var screen = _phone.Do("tap NEXT");
            Assert.Contains("The sum must be from 1 to 10000.", screen);
            Assert.DoesNotContain("SpecialCardValidationActivity", screen);
            _phone.Do("tap OK", "back");
        }

        [Fact]
        public void DiscountCardShowsItsDiscountAndSyncsTheUse()
        {
            Home();
            var accepted = _phone.ServerSays("discountcard 102 accepted");
            OpenCard("Discount card 10%");

            var screen = _phone.WaitFor("== SpecialCardValidationActivity");
            Assert.Contains("title  10% off your order", screen);
            Assert.StartsWith("DK4", _phone.QrCode("QrCodeImage"));

            _phone.Do("tap DONE");
            Assert.Contains("== MainScreenActivity", _phone.WaitFor("MainScreenList"));
            _phone.WaitUntil(() => _phone.ServerSays("discountcard 102 accepted") > accepted, "the server accepted the discount card", 30);
        }

        [Fact]
        public void PayingWithPointsTakesThemAtOnceAndTheServerAgrees()
        {
            var before = OpenPayWithPointsSumInput();

            var screen = _phone.Do("tap btn1", "tap NEXT");
            Assert.Contains("for 1 points?", screen);
            _phone.Do("tap CONTINUE");
            screen = _phone.WaitFor("== CardValidationActivity");
            Assert.Contains("preview_text_view  TextView  Pay with points", screen);
            Assert.StartsWith("DK4", _phone.QrCode("qrcode_container"));

            _phone.Do("tap DONE");
            Assert.Equal(before - 1, Points(_phone.WaitFor("MainScreenList")));
            _phone.WaitUntil(() => _phone.ServerLog.Contains("pay-with-points-card 103 accepted, points " + (before - 1) + "\n"), "the server accepted the points card", 30);
        }

        [Fact]
        public void PayingMorePointsThanTheClientHasIsRefused()
        {
            var points = OpenPayWithPointsSumInput();

            var screen = _phone.Do((points + 1).ToString().Select(digit => "tap btn" + digit).Concat(new[] { "tap NEXT" }).ToArray());
            Assert.Contains("Not enouth points to pay", screen);
            Assert.DoesNotContain("CONTINUE", screen);
            _phone.Do("tap OK", "back", "back");
        }

        [Fact]
        public void QrCodeCardShowsItsCodeAndSyncsOnDone()
        {
            Home();
            OpenCard("Wi-Fi");

            var screen = _phone.WaitFor("== CardValidationActivity");
            Assert.Contains("preview_text_view  TextView  Wi-Fi", screen);
            Assert.Equal("WIFI:S:DK-Coffee;T:WPA;P:coffee2024;;", _phone.QrCode("qrcode_container"));

            var syncs = _phone.ServerSays("v2/sync -> 200");
            _phone.Do("tap DONE");
            Assert.Contains("== MainScreenActivity", _phone.WaitFor("MainScreenList"));
            _phone.WaitUntil(() => _phone.ServerSays("v2/sync -> 200") > syncs, "the app synced", 30);
        }

        // Taps the card with this text in the main screen's list.
        void OpenCard(string text)
        {
            var index = Regex.Match(_phone.Screen, @"\n  \[(\d+)\] " + Regex.Escape(text) + "\n").Groups[1].Value;
            _phone.Do("item MainScreenList " + index);
        }

        // From the main screen to the sum to pay with points (earning points first where the client has none, as the
        // card takes no taps then); returns the client's points.
        int OpenPayWithPointsSumInput()
        {
            var points = Points(Home());
            if (points < 1) points = EarnPoints(points);
            OpenCard("Pay with points");
            _phone.WaitFor("== CardActivity");
            _phone.Do("tap PAY");
            _phone.WaitFor("== SumInputActivity");
            return points;
        }

        // The client's points as the action bar shows them.
        static int Points(string screen)
        {
            return int.Parse(Regex.Match(screen, @"textViewPoints  TextView  (\d+)").Groups[1].Value);
        }

        // A purchase of 200 RUB with the bonus card: 10 points, once the server has them.
        int EarnPoints(int before)
        {
            OpenCard("Bonus card");
            _phone.Do("tap btn2", "tap btn0", "tap btn0", "tap NEXT");
            if (_phone.WaitFor("== SpecialCardValidationActivity").Contains("click_to_continue")) _phone.Do("tap click_to_continue");
            _phone.Do("tap DONE");
            _phone.WaitFor("textViewPoints  TextView  " + (before + 10) + "\n");
            DismissPointsMessage();
            return before + 10;
        }

        // The server's "you got points" message, where it came up over the main screen.
        void DismissPointsMessage()
        {
            if (_phone.Screen.Contains("dialogFragmentSharePointsViewGroup")) _phone.Do("tap dialogFragmentSharePointsViewGroup");
        }
    }
}
