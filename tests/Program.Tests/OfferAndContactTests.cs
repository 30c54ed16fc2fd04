/*
 * Opens cards from the main screen of the shared phone and checks where each one leads: the screen
 * shown, the texts and images loaded from the server, and the intents recorded when a tap leaves
 * the app. Card returns home and builds the tap command from the card's index on the fresh main
 * screen, so tests can open a card or pass the command to IntentsOf. Tests that leave a web view
 * or a dialog open close it afterwards, so the next test starts from a clean screen.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Widget;
using Xunit;

namespace Program.Tests
{
    // Jobs: an offer (its screen, its call and its link), the make-call and open-URL cards, the partner's outlets
    // on the map, and the About screen: what leaves the app is an intent to the dialer or the browser, or a web view.
    [Collection("phone")]
    public class OfferAndContactTests
    {
        readonly Phone _phone;

        public OfferAndContactTests(Phone phone) { _phone = phone; }

        // Back on the main screen: the command that taps the card with that text.
        string Card(string text)
        {
            var screen = _phone.Main();
            // The title must fill the rest of the line or be followed by " |", so a card whose
            // title only starts with the text does not match; Multiline lets $ match at each line
            // end.
            return "item MainScreenList " + Regex.Match(screen, @"\[(\d+)\] " + Regex.Escape(text) + @"( \||\r?$)", RegexOptions.Multiline).Groups[1].Value;
        }

        string OpenCard(string text) { return _phone.Do(Card(text)); }

        [Fact]
        public void AnOfferShowsTheServersTextsAndImageAndItsCallButtonDials()
        {
            var screen = OpenCard("Autumn menu");

            Assert.StartsWith("== CardActivity", screen);
            Assert.Contains("card_title_label  TextView  Autumn menu", screen);
            Assert.Contains("Pumpkin latte is back", screen);
            // The image arrives after the screen is shown, so the test waits for it instead of
            // reading it from the screen text.
            _phone.WaitUntil(() => ((ImageView)_phone.Device.Find("navigation_card_back_image")).Drawable != null, "the offer's image");
            Assert.Contains("btnRight  Button  BOOK A TABLE", screen);
            Assert.Contains("act=android.intent.action.DIAL dat=tel:+74950000001", _phone.IntentsOf("tap btnRight"));
        }

        [Fact]
        public void AnOffersPersonalLinkOpensWithATokenFromTheServer()
        {
            Assert.Contains("btnRight  Button  OPEN THE CLUB", OpenCard("Coffee club"));

            _phone.Do("tap btnRight");
            var screen = _phone.WaitFor("webViewDialogFragment_webView");

            Assert.Contains("get-personal-url-token -> 200", _phone.ServerLog);
            // The link must end in a token of exactly 32 lowercase hex digits; the log line above
            // shows the app asked the server for it.
            Assert.Matches(@"webViewDialogFragment_webView  WebView  https://club\.dk-coffee\.example/\?token=[0-9a-f]{32}\r?\n", screen);
            _phone.Do("back");
        }

        [Fact]
        public void AMakeCallCardDialsItsOnlyNumberOrListsSeveralToChooseFrom()
        {
            // A card with one number dials straight from the main screen; the next card, with
            // several numbers, opens a list instead.
            Assert.Contains("dat=tel:+74950000010", _phone.IntentsOf(Card("Delivery hotline")));

            var screen = OpenCard("Call us");
            Assert.StartsWith("== MultiBrandListActivity", screen);
            Assert.Contains("multibrand_action  TextView  +74950000003", screen);
            Assert.Contains("act=android.intent.action.DIAL dat=tel:+74950000001", _phone.IntentsOf("tap Riverside"));
        }

        [Fact]
        public void AnOpenUrlCardWithSeveralLinksListsThemAndOpensTheChosenOne()
        {
            var screen = OpenCard("Read about coffee");

            Assert.StartsWith("== MultiBrandListActivity", screen);
            Assert.Contains("multibrand_preview  TextView  Our blog", screen);
            Assert.Contains("act=android.intent.action.VIEW cat=[android.intent.category.BROWSABLE] dat=https://dk-coffee.example/roastery", _phone.IntentsOf("tap Our roastery"));
        }

        [Fact]
        public void ReachingATriggerCardsPageIsSyncedAndRewardedByTheServer()
        {
            Assert.Contains("webViewDialogFragment_webView  WebView  https://dk-coffee.example", OpenCard("Our site"));

            // Navigating the web view to the trigger page makes the app report it, and the reward
            // text comes back from the server.
            _phone.Do("navigate https://dk-coffee.example/thanks");

            Assert.Contains("You got 5 points. Thank you!", _phone.WaitFor("You got 5 points"));
            _phone.Do("back");
        }

        [Fact]
        public void TheMapShowsOneMarkerPerOutletAndAnOutletsPhoneAndDirections()
        {
            var screen = OpenCard("Our coffee houses");

            Assert.StartsWith("== MapWithMarkersActivity", screen);
            // Exactly one marker per outlet, in this order; a duplicate or a missing outlet fails
            // the comparison.
            Assert.Equal(new[] { "DK Coffee Riverside", "DK Coffee Market" }, Regex.Matches(screen, @"^marker (.*?)\r?$", RegexOptions.Multiline).Select(m => m.Groups[1].Value));
            screen = _phone.Do("marker DK Coffee Market");
            Assert.Contains("address1  TextView  3 Market Square", screen);
            Assert.Contains("dat=tel:+74950000002", _phone.IntentsOf("tap +7 495 000-00-02"));

            // Directions need the phone's location: without a fix the app says so.
            Assert.Contains("Cant determine location check settings", _phone.Do("tap btnRight"));
            _phone.Do("tap OK");
            // Once the phone has a fix, the directions link uses it as the start (saddr) and the
            // outlet's coordinates as the destination (daddr).
            Assert.Contains("dat=http://maps.google.com/maps?saddr=55.75,37.6&daddr=55.76,37.63", _phone.IntentsOf("location 55.75 37.6", "tap btnRight", "location"));
        }

        [Fact]
        public void AboutUsShowsThePartnerAndCallsAndOpensItsLinks()
        {
            _phone.Main();
            // "tap up" opens the drawer, and its second entry (index 1) is the About screen.
            var screen = _phone.Do("tap up", "item left_drawer 1");

            Assert.StartsWith("== InfoScreenActivity", screen);
            Assert.Contains("tv_get_app_name  TextView  DK Coffee", screen);
            _phone.WaitUntil(() => ((ImageView)_phone.Device.Find("partner_logo")).Drawable != null, "the partner's logo");
            Assert.Contains("dat=tel:+74950000001", _phone.IntentsOf("tap +7 495 000-00-01"));
            Assert.Contains("dat=https://dk-coffee.example", _phone.IntentsOf("tap dk-coffee.example"));
            Assert.Contains("dat=https://facebook.com/dkcoffee", _phone.IntentsOf("tap DK Coffee on Facebook"));
        }
    }
}
