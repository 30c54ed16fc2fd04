/*
 * Walks the ordering flow on the shared phone using both the printed screen and the live view
 * tree. Pick finds an item's index in the screen text. Row and Texts search a container's children
 * for the one that shows a text, and TapIn and Answer act on a view inside that row through Run.
 * Menu empties the cart before each test, and Hours taps away the working-hours notice, which
 * appears only at some times of day. Orders counts the server's order lines before a test orders,
 * so ServerOrder can return the line of exactly this test's order.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Utils.i18n;
using Xunit;

namespace Program.Tests
{
    // Job: order from the menu (categories, items, the cart, the delivery or pick-up form, the order sent and accepted),
    // and its hand-off to card payment.
    [Collection("phone")]
    public class MenuOrderTests
    {
        readonly Phone _phone;

        public MenuOrderTests(Phone phone) { _phone = phone; }

        // Taps the item of the list that shows this text.
        string Pick(string screen, string list, string text)
        {
            // The text must be a whole cell. After the bracketed index, other cells ending in "| "
            // may come first, and the text must be followed by " |" or the line end, so "Espresso"
            // would not match a longer name starting with it.
            var index = Regex.Match(screen, @"\[(\d+)\] (?:[^\n]*\| )?" + Regex.Escape(text) + @"( \||\r?\n)").Groups[1].Value;
            return _phone.Do("item " + list + " " + index);
        }

        // The row of the container (a list, a form) that shows this text.
        static View Row(View view, string text)
        {
            var group = (ViewGroup)view;
            for (var i = 0; i < group.ChildCount; i++)
                if (Texts(group.GetChildAt(i)).Contains(text)) return group.GetChildAt(i);
            throw new ArgumentException("No row " + text);
        }

        static string[] Texts(View view)
        {
            var group = view as ViewGroup;
            var texts = Enumerable.Range(0, group == null ? 0 : group.ChildCount).SelectMany(i => Texts(group.GetChildAt(i)));
            // Depth-first: a TextView's own text comes before the texts below it, and views that
            // are not TextViews add none of their own.
            return (view is TextView ? new[] { ((TextView)view).Text } : new string[0]).Concat(texts).ToArray();
        }

        // Taps the view with this id in the row of the container that shows the text.
        string TapIn(string container, string text, int id)
        {
            return _phone.Run(() =>
            {
                // The id is looked up inside the matching row only, not as the first view with
                // that id on the screen.
                Row(_phone.Device.Find(container), text).FindViewById(id).PerformClick();
                // Settles before reading the screen, so the returned screen shows what the click
                // caused.
                _phone.Device.Settle();
                return _phone.Device.Screen();
            });
        }

        // Types the answer to the form's question (the field takes the focus, as under a user's finger).
        void Answer(string question, string text)
        {
            _phone.Run(() =>
            {
                var input = (TextView)Row(_phone.Device.Find("question_container"), question).FindViewById(Frontend.Resource.Id.question_input);
                // Focus is taken before the text is set, in the order a tap and then typing would
                // give.
                input.RequestFocus();
                input.Text = text;
            });
        }

        // Outside the partner's working hours the app says so; past that word.
        string Hours(string screen)
        {
            // Tapping OK dismisses the notice and returns the screen behind it; any other screen
            // passes through unchanged.
            return screen.Contains("Every day 9:00-21:00") ? _phone.Do("tap OK") : screen;
        }

        // The menu, with an empty cart.
        string Menu()
        {
            var main = _phone.Main();
            // Empties the cart through the engine, so items left by an earlier test cannot change
            // the totals checked here.
            _phone.Run(() => Engine.Instance.Model.Menu.SetDeliveryCartEmpty());
            return Hours(Pick(main, "MainScreenList", "Order to go"));
        }

        /// <summary>
        /// Counts every ": order N" line the server has printed so far; a test takes this count
        /// before it orders.
        /// </summary>
        int Orders { get { return Regex.Matches(_phone.ServerLog, @": order \d+").Count; } }

        // What the server printed of the order it took after the given count of orders.
        string ServerOrder(int before)
        {
            _phone.Run(() => _phone.Device.WaitFor(() => Orders > before, 5));
            // Skips the lines counted before: with 3 orders before, the fourth order line is
            // returned.
            return Regex.Matches(_phone.ServerLog, @": order \d+ .*").Cast<Match>().Skip(before).First().Value;
        }

        [Fact]
        public void AnOrderForDeliveryGoesFromTheCartThroughTheFormToTheServerAndEmptiesTheCart()
        {
            var orders = Orders;
            var screen = Menu();
            Assert.Contains("sync-menu", _phone.ServerLog);
            Assert.StartsWith("== DeliveryMenuActivity", screen);

            screen = Pick(Pick(screen, "recycler_view", "Coffee"), "recycler_view", "Cappuccino");
            Assert.StartsWith("== ItemActivity", screen);
            // One add and two increases give 3 cappuccinos; at 540 RUB that is 180 each.
            screen = _phone.Do("tap delivery_add_to_cart", "tap item_amount_increase", "tap item_amount_increase");
            Assert.Contains("item_amount_number  TextView  3", screen);
            Assert.Contains("cart_bar_price_text  TextView  540 RUB", screen);
            Pick(_phone.Do("back"), "recycler_view", "Espresso");
            screen = _phone.Do("tap delivery_add_to_cart", "tap cart_bar");
            Assert.StartsWith("== CartActivity", screen);
            // Adding one espresso brings the cart to 660, so the espresso costs 120; deleting it
            // brings the cart back to 540.
            Assert.Contains("cart_bar_price_text  TextView  660 RUB", screen);
            screen = TapIn("cart_recycler", "Espresso", Frontend.Resource.Id.menu_item_action_icon_delete);
            Assert.DoesNotContain("Espresso", screen);
            Assert.Contains("cart_bar_price_text  TextView  540 RUB", screen);

            Hours(_phone.Do("tap cart_bar"));
            // Choice 1 is delivery here, as "(delivery, ...)" in the server's line confirms; the
            // pick-up test chooses 2.
            screen = _phone.Do("item dialogFragmentChoiceListView 1", "tap OK");
            Assert.StartsWith("== FormActivity", screen);
            var correct = _phone.Run(() => I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
            // Continuing with the form still empty must be refused. The expected text is read from
            // I18N, so the check holds in the app's language.
            Assert.Contains(correct, _phone.Do("tap btnOneContinueButton"));
            _phone.Do("tap OK");
            Answer("Address", "12 Lenina St, flat 3");
            Answer("Phone", "+79161234567");
            screen = _phone.Do("tap btnOneContinueButton", "item dialogFragmentChoiceListView 2", "tap NEXT");
            // 540 for the cart plus 200 for delivery gives 740.
            Assert.Contains("Delivery costs 200 RUB. Order total 740 RUB.", screen);
            _phone.Do("tap OK");
            screen = _phone.WaitFor("has been accepted", 10);
            var order = ServerOrder(orders);
            Assert.Contains("(delivery, cache-courier) 740.00 RUB", order);
            // The number the app shows must be the first number in the server's order line.
            Assert.Contains("Your order No. " + Regex.Match(order, @"\d+").Value + " has been accepted.", screen);
            Assert.StartsWith("== MainScreenActivity", _phone.Do("tap OK"));
            // An accepted order leaves the backend's cart empty.
            Assert.Empty(_phone.Run(() => LpBackend.Instance.MenuCartItems));
        }

        [Fact]
        public void APickUpOrderReachesTheMinimalSumAndHandsOnToCardPaymentWithTheOrderTotal()
        {
            var orders = Orders;
            Pick(Pick(Menu(), "recycler_view", "Bakery"), "recycler_view", "Cheesecake");
            // The first cart_bar tap opens the cart and the second tries to go on to the form.
            var screen = Hours(_phone.Do("tap delivery_add_to_cart", "tap cart_bar", "tap cart_bar"));
            // One cheesecake is below the minimum, so the notice appears instead of the form.
            Assert.Contains("The minimal delivery order is 500 RUB.", screen);
            screen = _phone.Do("tap OK", "tap menu_item_action_icon_plus");
            // One more cheesecake brings the cart to exactly 500, so a cheesecake costs 250 and
            // the minimum is met at equality.
            Assert.Contains("cart_bar_price_text  TextView  500 RUB", screen);
            Hours(_phone.Do("tap cart_bar"));
            _phone.Do("item dialogFragmentChoiceListView 2", "tap OK");
            Answer("Name", "Anna");
            Answer("Phone", "+79161234567");
            // The pick-up time field opens a time picker instead of taking typed text.
            Assert.Contains("TimePickerDialog", TapIn("question_container", "Pick-up time", Frontend.Resource.Id.question_input));
            _phone.Do("type time 18:30", "tap positive");
            // Payment choice 1 is the in-app bank card here, so after confirming, the app moves on
            // to the payment screen filled in with the order total.
            screen = _phone.Do("tap btnOneContinueButton", "item dialogFragmentChoiceListView 1", "tap NEXT");
            Assert.Contains("Order total 500 RUB. Confirm the order?", screen);
            _phone.Do("tap OK");
            screen = _phone.WaitFor("== PaymentStartActivity", 10);
            Assert.StartsWith("== PaymentStartActivity", screen);
            Assert.Contains("payment_amount_input  EditText  500.00", screen);
            var order = ServerOrder(orders);
            Assert.Contains("(pickup, bank-card-app) 500.00 RUB", order);
            // The time picked in the dialog has to reach the server with the order.
            Assert.Contains("18:30", order);
        }
    }
}
