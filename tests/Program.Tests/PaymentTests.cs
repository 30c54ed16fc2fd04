/*
 * Drives the app's payment screens through the shared Phone fixture, reading each screen as text
 * and counting lines in the server log to tell whether a request went out. Every test reaches its
 * start screen through Main and Open, which first answer the main screen's dialogs, and the
 * donation tests all go through Donate to the payment start screen. Counts are taken before an
 * action and compared after, because the phone and its log are shared by the whole collection and
 * already hold earlier tests' lines. WhileGatewayPays switches the server's card gateway to
 * charging for one block and always switches it back.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    // Jobs: buy a gift certificate, pay by bank card (new or saved, with its CVV), delete a saved card, pay a bill,
    // donate for a purpose.
    [Collection("phone")]
    public class PaymentTests
    {
        /// <summary>
        /// The fixture shared by the collection; its screen, saved cards and server log carry over
        /// from one test to the next.
        /// </summary>
        readonly Phone _phone;

        public PaymentTests(Phone phone) { _phone = phone; }

        /// <summary>
        /// Counts the server log's matches for the regex pattern. The log only grows, so tests
        /// compare a count taken before an action with one taken after, never with a fixed number.
        /// </summary>
        int ServerSays(string pattern) { return Regex.Matches(_phone.ServerLog, pattern).Count; }

        // The main screen with the hints and points messages on it answered.
        string Main()
        {
            var screen = _phone.Home();
            // At most five dialogs are answered, so a dialog that keeps coming back ends the loop
            // instead of hanging it. A points dialog is dismissed by tapping its value, and any
            // other dialog by CONTINUE.
            for (var i = 0; i < 5 && screen.Contains("-- dialog"); i++)
                screen = _phone.Do(screen.Contains("dialogFragmentSharePointsValue") ? "tap dialogFragmentSharePointsValue" : "tap CONTINUE");
            return screen;
        }

        // Taps the main screen's card with this title.
        string Open(string title)
        {
            // Reads the list index from a screen line such as "[3] Gift certificates". The title
            // is escaped and must end at a word boundary. With no matching card the index is empty
            // and the item command gets no number.
            var index = Regex.Match(Main(), @"\[(\d+)\] " + Regex.Escape(title) + @"\b").Groups[1].Value;
            return _phone.Do("item MainScreenList " + index);
        }

        // The donation card: the second purpose, then the payment start screen.
        string Donate()
        {
            Assert.Contains("Choose what to support", Open("Support the animal shelter"));
            // The second item of the choice list is the purpose, and NEXT leads on to the payment
            // start screen.
            return _phone.Do("item dialogFragmentChoiceListView 2", "tap NEXT");
        }

        // From the payment start screen without saved cards: a new card, then Pay.
        string PayWithNewCard(string pan, bool remember)
        {
            // Expiry and CVV are the same in every test; only the card number differs.
            var screen = _phone.Do("tap use_other_card_container", "type PANText " + pan, "type ActualityPeriod 12/30", "type CVV 123");
            // The save switch is tapped only when the card is not to be kept, so it starts
            // switched on.
            if (!remember) screen = _phone.Do("tap SaveCardForNextTime");
            // The card form must still be showing before Pay, so a form that moved on early fails
            // here and not at Pay.
            Assert.StartsWith("== BankCardInputInformationActivity", screen);
            return _phone.Do("tap btnOneContinueButton");
        }

        // Runs the work with the card gateway charging its orders, and sets it back to unpaid after.
        void WhileGatewayPays(Action work)
        {
            // The gateway mode is server state shared by all tests; finally sets it back to unpaid
            // even when the work throws, since the bill test expects no charge.
            _phone.Control("control/best2pay?paid=true");
            try { work(); }
            finally { _phone.Control("control/best2pay?paid=false"); }
        }

        [Fact]
        public void GiftCertificateFormRefusesABadEmailAndBuyOpensThePaymentStart()
        {
            // Taken before anything is opened, so the +1 at the end counts only the saved-cards
            // request made on reaching the payment start.
            var cardsAsked = ServerSays("get-bound-bank-cards");
            Assert.Contains("Select gift image", Open("Gift certificates"));
            Assert.Contains("1000 RUB | Breakfast for two", _phone.Do("item items_list 1"));
            // Item 0 is the 500 RUB certificate; an address without a domain must be refused with
            // the app's message.
            var screen = _phone.Do("item items_list 0", "type your_email_input anna@", "tap btnOneContinueButton");
            Assert.Contains("gift_name  TextView  500 RUB", screen);
            Assert.Contains("Please fill in the fields correctly.", screen);

            // OK closes the error dialog before the corrected address is typed.
            screen = _phone.Do("tap OK", "type your_email_input anna@example.com", "tap btnOneContinueButton");

            Assert.StartsWith("== PaymentStartActivity", screen);
            Assert.Contains("payment_amount_input  EditText  500.00", screen);
            Assert.Contains("payment_description_input  TextView  500 RUB", screen);
            Assert.Equal(cardsAsked + 1, ServerSays("get-bound-bank-cards"));
        }

        [Fact]
        public void DonationWithANewCardIsPaidWhenTheGatewayCharges()
        {
            var screen = Donate();
            Assert.StartsWith("== PaymentStartActivity", screen);
            Assert.Contains("payment_amount_input  EditText  300.00", screen);
            Assert.Contains("payment_description_input  TextView  Support the animal shelter", screen);
            // The succeeded-payment count before paying; exactly one more must appear.
            var paid = ServerSays(@"payment \d+ succeeded");

            WhileGatewayPays(() =>
            {
                screen = PayWithNewCard("4111111111111111", false);
                Assert.Contains("fragment_payment_status_message_text_view  TextView  Payment succeeded.", screen);
                Assert.Equal(paid + 1, ServerSays(@"payment \d+ succeeded"));
                // The server's line carries the purpose type and the sum as sent, with a dot and
                // no spaces.
                Assert.Contains("(DONATION) 300.00", _phone.ServerLog);
            });
            // Outside the gateway block: the status screen's continue button leads back to the
            // main screen.
            Assert.StartsWith("== MainScreenActivity", _phone.Do("tap btnOneContinueButton"));
        }

        [Fact]
        public void BillIsPaidThroughTheGatewaysPageWhileTheGatewayHasNotCharged()
        {
            var screen = Open("Pay your bills");
            Assert.StartsWith("== BillsListActivity", screen);
            Assert.Contains("Flat 12, River Street | 1 520.40 RUB", screen);
            Assert.Contains("billNumber  TextView  4401 22", _phone.Do("item billsList 1"));
            screen = _phone.Do("tap btnOneContinueButton");
            Assert.StartsWith("== PaymentStartActivity", screen);
            Assert.Contains("payment_amount_input  EditText  1 520.40", screen);
            var paid = ServerSays(@"payment \d+ succeeded");

            // Here the gateway has not charged, so the app shows the gateway's own web page
            // instead of a status, and no success line is added.
            screen = PayWithNewCard("4111111111111111", false);

            Assert.StartsWith("== PaymentProcessingWebActivity", screen);
            // The sum shown as "1 520.40" reaches the server without the group space.
            Assert.Contains("(PUBLIC_UTILITIES) 1520.40", _phone.ServerLog);
            Assert.Equal(paid, ServerSays(@"payment \d+ succeeded"));
        }

        [Fact]
        public void ARememberedCardIsOfferedNextTimeAndCanBeDeleted()
        {
            // The first donation keeps the card; it must succeed for the card to be saved.
            WhileGatewayPays(() =>
            {
                Donate();
                Assert.Contains("Payment succeeded.", PayWithNewCard("4111111111111111", true));
                _phone.Do("tap btnOneContinueButton");
            });
            // On the next visit the saved card is shown by its mask: the first six and the last
            // four digits.
            var screen = Donate();
            Assert.Contains("card_mask  TextView  411111******1111", screen);

            Assert.Contains("Delete this bank card", _phone.Do("tap delete_card"));
            screen = _phone.Do("tap YES");

            // Deleting goes to the server's forget-bank-card call, and afterwards only the
            // new-card choice is left.
            Assert.Contains("POST /PaymentProcessing/API/1.0/forget-bank-card", _phone.ServerLog);
            Assert.DoesNotContain("card_mask", screen);
            Assert.Contains("use_other_card_title  TextView  Use other credit card", screen);
        }

        [Fact]
        public void ASavedCardThatNeeds3DSAsksForItsCvvBeforePaying()
        {
            WhileGatewayPays(() =>
            {
                Donate();
                // A card number other than the previous test's, so its mask tells this card apart
                // from any left over.
                Assert.Contains("Payment succeeded.", PayWithNewCard("5555555555554444", true));
                var paid = ServerSays(@"payment \d+ succeeded");
                _phone.Do("tap btnOneContinueButton");
                var screen = Donate();
                Assert.Contains("card_mask  TextView  555555******4444", screen);

                // Paying with the saved card first asks for its CVV in a dialog, before any
                // charge.
                Assert.Contains("Enter the CVV of card 555555******4444", _phone.Do("tap btnOneContinueButton"));
                screen = _phone.Do("type dialogFragmentEdittextEditText 123", "tap CONTINUE");

                Assert.Contains("Payment succeeded.", screen);
                Assert.Equal(paid + 1, ServerSays(@"payment \d+ succeeded"));
                _phone.Do("tap btnOneContinueButton");
            });
            // The card goes, so other tests meet no saved card.
            Donate();
            // Delete asks for confirmation, and YES removes the card.
            _phone.Do("tap delete_card", "tap YES");
        }

        [Fact]
        public void AZeroSumIsRefusedWithTheAppsMessage()
        {
            // payment-intent lines count the requests that start a payment; an unchanged count
            // shows the app refused the sum before calling the server.
            var intents = ServerSays("payment-intent");
            Donate();

            var screen = _phone.Do("type payment_amount_input 0", "tap btnOneContinueButton");

            Assert.Contains("Payment sum incorrect", screen);
            Assert.Equal(intents, ServerSays("payment-intent"));
            _phone.Do("tap OK");
        }

        [Fact]
        public void ACardNumberFailingTheCheckDigitIsNotSent()
        {
            var intents = ServerSays("payment-intent");
            Donate();

            // The test card number with its last digit changed, which fails the Luhn check digit,
            // so the form stays and nothing is sent.
            var screen = PayWithNewCard("4111111111111112", false);

            Assert.StartsWith("== BankCardInputInformationActivity", screen);
            Assert.Contains("Credit card incorrect checksum", screen);
            Assert.Equal(intents, ServerSays("payment-intent"));
        }
    }
}
