using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Utils.i18n;
using Xunit;

namespace Program.Tests
{
    // Job: order from the menu: categories, items, the cart, the delivery form, the order sent and accepted.
    [Collection("phone")]
    public class MenuOrderTests
    {
        readonly Phone _phone;
        static System.Diagnostics.Stopwatch _sw = System.Diagnostics.Stopwatch.StartNew();
        static void T(string what) { System.IO.File.AppendAllText("/tmp/menu-times.txt", _sw.ElapsedMilliseconds + " " + what + "\n"); }

        public MenuOrderTests(Phone phone) { _phone = phone; }

        // Taps the item of the list that shows this text.
        string Pick(string screen, string list, string text)
        {
            T("891");
            var index = Regex.Match(screen, @"\[(\d+)\] (?:[^\n]*\| )?" + Regex.Escape(text) + @"( \||\r?\n)").Groups[1].Value;
            return _phone.Do("item " + list + " " + index);
        }

        // The row of the container (a list, a form) that shows this text.
        static View Row(View view, string text)
        {
            T("223");
            var group = (ViewGroup)view;
            for (var i = 0; i < group.ChildCount; i++)
                if (Texts(group.GetChildAt(i)).Contains(text)) return group.GetChildAt(i);
            throw new ArgumentException("No row " + text);
        }

        static string[] Texts(View view)
        {
            T("531");
            var group = view as ViewGroup;
            T("574");
            var texts = Enumerable.Range(0, group == null ? 0 : group.ChildCount).SelectMany(i => Texts(group.GetChildAt(i)));
            return (view is TextView ? new[] { ((TextView)view).Text } : new string[0]).Concat(texts).ToArray();
        }

        // Taps the view with this id in the row of the container that shows the text.
        string TapIn(string container, string text, int id)
        {
            return _phone.Run(() =>
            {
                Row(_phone.Device.Find(container), text).FindViewById(id).PerformClick();
                _phone.Device.Settle();
                return _phone.Device.Screen();
            });
        }

        // Types the answer to the form's question.
        void Answer(string question, string text)
        {
            _phone.Run(() => ((TextView)Row(_phone.Device.Find("question_container"), question).FindViewById(Frontend.Resource.Id.question_input)).Text = text);
        }

        // The menu, with an empty cart (outside the partner's working hours the app first says so).
        string Menu()
        {
            T("653");
            var main = _phone.Home();
            _phone.Run(() => Engine.Instance.Model.Menu.SetDeliveryCartEmpty());
            T("772");
            var screen = Pick(main, "MainScreenList", "Order to go");
            return screen.Contains("Every day 9:00-21:00") ? _phone.Do("tap OK") : screen;
        }

        int Orders { get { return Regex.Matches(_phone.ServerLog, @": order \d+").Count; } }

        // What the server printed of the order it took after the given count of orders.
        string ServerOrder(int before)
        {
            _phone.Run(() => _phone.Device.WaitFor(() => Orders > before, 5));
            return Regex.Matches(_phone.ServerLog, @": order \d+ .*").Cast<Match>().Skip(before).First().Value;
        }

        [Fact]
        public void AnOrderForDeliveryGoesFromTheCartThroughTheFormToTheServerAndEmptiesTheCart()
        {
            T("501");
            var orders = Orders;
            T("534");
            var screen = Menu();
            T("567");
            Assert.Contains("sync-menu", _phone.ServerLog);
            T("627");
            Assert.StartsWith("== DeliveryMenuActivity", screen);

            T("693");

            screen = Pick(Pick(screen, "recycler_view", "Coffee"), "recycler_view", "Cappuccino");
            T("793");
            Assert.StartsWith("== ItemActivity", screen);
            T("851");
            screen = _phone.Do("tap delivery_add_to_cart", "tap item_amount_increase", "tap item_amount_increase");
            T("967");
            Assert.Contains("item_amount_number  TextView  3", screen);
            T("39");
            Assert.Contains("cart_bar_price_text  TextView  540 RUB", screen);
            T("118");
            Pick(_phone.Do("back"), "recycler_view", "Espresso");
            T("184");
            screen = _phone.Do("tap delivery_add_to_cart", "tap cart_bar");
            T("260");
            Assert.StartsWith("== CartActivity", screen);
            T("318");
            Assert.Contains("cart_bar_price_text  TextView  660 RUB", screen);
            T("397");
            screen = TapIn("cart_recycler", "Espresso", Frontend.Resource.Id.menu_item_action_icon_delete);
            T("505");
            Assert.DoesNotContain("Espresso", screen);
            T("560");
            Assert.Contains("cart_bar_price_text  TextView  540 RUB", screen);

            T("639");

            screen = _phone.Do("tap cart_bar", "item dialogFragmentChoiceListView 1", "tap OK");
            T("737");
            Assert.StartsWith("== FormActivity", screen);
            T("795");
            var correct = _phone.Run(() => I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
            T("885");
            Assert.Contains(correct, _phone.Do("tap btnOneContinueButton"));
            T("962");
            _phone.Do("tap OK");
            T("995");
            Answer("Address", "12 Lenina St, flat 3");
            T("50");
            Answer("Phone", "+79161234567");
            T("95");
            screen = _phone.Do("tap btnOneContinueButton", "item dialogFragmentChoiceListView 2", "tap NEXT");
            T("206");
            Assert.Contains("Delivery costs 200 RUB. Order total 740 RUB.", screen);
            T("291");
            _phone.Do("tap OK");
            T("324");
            screen = _phone.WaitFor("has been accepted", 10);
            T("386");
            var order = ServerOrder(orders);
            T("431");
            Assert.Contains("(delivery, cache-courier) 740.00 RUB", order);
            T("507");
            Assert.Contains("Your order No. " + Regex.Match(order, @"\d+").Value + " has been accepted.", screen);
            T("622");
            Assert.StartsWith("== MainScreenActivity", _phone.Do("tap OK"));
            T("699");
            Assert.Empty(_phone.Run(() => LpBackend.Instance.MenuCartItems));
        }

        [Fact]
        public void APickUpOrderPaidByCardHandsOnToThePaymentStartScreenWithTheOrderTotal()
        {
            T("905");
            var orders = Orders;
            T("938");
            Pick(Pick(Menu(), "recycler_view", "Bakery"), "recycler_view", "Cheesecake");
            T("28");
            _phone.Do("tap delivery_add_to_cart", "tap item_amount_increase", "tap cart_bar", "tap cart_bar", "item dialogFragmentChoiceListView 2", "tap OK");
            T("188");
            Answer("Name", "Anna");
            T("224");
            Answer("Phone", "+79161234567");
            T("269");
            var screen = _phone.Do("tap btnOneContinueButton", "item dialogFragmentChoiceListView 1", "tap NEXT");
            T("384");
            Assert.Contains("Order total 500 RUB. Confirm the order?", screen);
            T("464");
            _phone.Do("tap OK");
            T("497");
            screen = _phone.WaitFor("== PaymentStartActivity", 10);
            T("565");
            Assert.StartsWith("== PaymentStartActivity", screen);
            T("631");
            Assert.Contains("payment_amount_input  EditText  500.00", screen);
            T("710");
            Assert.Contains("(pickup, bank-card-app) 500.00 RUB", ServerOrder(orders));
        }
    }
}
