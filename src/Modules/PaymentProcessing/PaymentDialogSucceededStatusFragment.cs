/*
 * Shows a payment result as a frameless dialog with a status icon, a message and a single Done
 * button. NewInstance stores the message and the success flag in the fragment's Arguments, and
 * OnCreateView reads them to choose the icon glyph and the text. On Done, a success opens the main
 * screen before dismissing, while a failure only dismisses.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Utils.i18n;
using Frontend;
using Frontend.Helpers;
using Android.Graphics;
using Frontend.Customviews;

namespace Modules.PaymentProcessing
{
    public class PaymentDialogSucceededStatusFragment : Android.Support.V4.App.DialogFragment
    {
        /// <summary>
        /// Keeping the values in Arguments lets them survive fragment recreation. Cancelable is
        /// false, so back and outside taps do not close the dialog, and Done is the only way out.
        /// </summary>
        public static PaymentDialogSucceededStatusFragment NewInstance(string message, bool success)
        {
            PaymentDialogSucceededStatusFragment fragment = new PaymentDialogSucceededStatusFragment();
            Bundle args = new Bundle();
            args.PutString("MESSAGE_TEXT", message);
            args.PutBoolean("IS_SUCCEEDED", success);
            fragment.Arguments = args;
            fragment.Cancelable = false;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Uses no frame and a black no-title theme, so only the inflated layout is drawn.
            SetStyle(StyleNoFrame, Android.Resource.Style.ThemeBlackNoTitleBar);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.PaymentDialogSucceededStatusLayout, null) as ViewGroup;

            NavigationButtonsView navigationButtonsView = view.FindViewById<NavigationButtonsView>(Resource.Id.navigationButtonsView);

            TextView statusIconTextView = view.FindViewById<TextView>(Resource.Id.fragment_payment_status_icon_text_view);
            TextView titleTextView = view.FindViewById<TextView>(Resource.Id.fragment_payment_status_title_text_view);
            TextView messageTextView = view.FindViewById<TextView>(Resource.Id.fragment_payment_status_message_text_view);

            var iconTypeface = FontsLoader.LoadTypeface(Activity, FontsLoader.IconFontFilename);
            statusIconTextView.SetTypeface(iconTypeface, TypefaceStyle.Normal);

            // A missing IS_SUCCEEDED entry defaults to true and counts as success, both here and
            // in the Done handler.
            statusIconTextView.Text = Arguments.GetBoolean("IS_SUCCEEDED", true) ? "2" : "3";

            navigationButtonsView.SetOneLongAccentButton(I18N.DONE, (sender, args) =>
            {
                if (Arguments.GetBoolean("IS_SUCCEEDED", true))
                {
                    LpBackend.Instance.Frontend.ShowMainScreen();
                }

                Dismiss();
            });

            messageTextView.Text = Arguments.GetString("MESSAGE_TEXT");

            return view;
        }
    }
}
