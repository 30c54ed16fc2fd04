/*
 * Confirms a phone number with an SMS code during external registration, using the phone from the
 * MESSAGE_PHONE intent extra. OnCreate labels the screen from ExternalSmsValidationSettings and
 * finishes when they can't be read. It also wires a retry button, a tech-support call link and a
 * continue button that sends the phone and code to the backend. RestartTimer is called at the end
 * of OnCreate and is public for other callers. It disables retry and counts down the configured
 * timeout; when the countdown ends, retry is enabled and the timer row is shown. Backend errors
 * for the code come back through OnEditTextError.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Customviews;
using Frontend.Helpers;
using Object = Java.Lang.Object;

namespace Frontend.Activities.SmsAuthorization {
    [Activity(
        Theme = "@style/SyveTorTheme.Greeting",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustPan |
                              SoftInput.StateHidden)]
    public class SmsAuthorizationActivity : BaseActivity {
        /// <summary>
        /// Clickable span that asks the backend to call tech support when its text is tapped.
        /// </summary>
        internal class CallTsSpan : ClickableSpan {
            public override void OnClick (View widget){
                LpBackend.Instance.MakeCallToTechsupport ();
            }
        }

        private Button _retryButton;
        private TextView _timeText;
        private TextInputLayout _codeInputWrapper;
        private EditText _codeInput;

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate (bundle);
            SetContentView (Resource.Layout.activity_external_sms_authorization);

            SupportActionBar.SetDisplayHomeAsUpEnabled (true);
            _showPointsAction = false;

            _codeInputWrapper = FindViewById<TextInputLayout>(Resource.Id.sms_authorization_code_wrapper);
            _timeText = FindViewById<TextView>(Resource.Id.sms_authorization_timer_textview);
            _retryButton = FindViewById<Button>(Resource.Id.sms_authorization_retry_sms_request_button);

            ExternalSmsValidationSettings externalSmsValidationSettings = null;

            // Any exception while reading the settings is handled like missing settings.
            try {
                externalSmsValidationSettings = LpBackend.Instance.ExternalSmsValidationSettings;
            }catch(Exception e) { }

            if (externalSmsValidationSettings == null) {
                Finish ();
                return;
            }

            FindViewById<TextView>(Resource.Id.sms_authorization_header).Text = externalSmsValidationSettings.Header;
            // SmsInformationText is used as a format string, with the phone as argument {0}.
            FindViewById<TextView>(Resource.Id.sms_authorization_info).Text =
                string.Format (
                    externalSmsValidationSettings.SmsInformationText,
                    Intent.GetStringExtra ("MESSAGE_PHONE"));

            _codeInputWrapper.SetHint (externalSmsValidationSettings.SmsEnterCodePlaceholderText);
            _codeInput = FindViewById<EditText>(Resource.Id.sms_authorization_refer_by_phone_code);

            var lpTypeface = FontsLoader.LoadTypeface (this, "icon_fonts.ttf");
            FindViewById<TextView> (Resource.Id.timer_icon).SetTypeface (lpTypeface, TypefaceStyle.Normal);
            FindViewById<TextView> (Resource.Id.timer_icon).Text = "w";

            // The timer row starts hidden and becomes visible only when a countdown finishes.
            FindViewById<View> (Resource.Id.sms_authorization_timer_container).Visibility = ViewStates.Gone;

            FindViewById<TextView>(Resource.Id.sms_not_recieved_panel_label).Text = externalSmsValidationSettings.SmsNotRecievedText;

            var tsCall = new SpannableString(I18N.CALL_TO_TECHSUPPORT);
            // The span covers the whole tech-support text, so a tap anywhere on it triggers the
            // call.
            tsCall.SetSpan(new CallTsSpan(), 0, I18N.CALL_TO_TECHSUPPORT.Length, SpanTypes.Composing);

            var xmlTs = FindViewById<TextView>(Resource.Id.sms_not_recieved_panel_call_techsupport);
            xmlTs.Text = "";
            xmlTs.Append(tsCall);
            xmlTs.MovementMethod = LinkMovementMethod.Instance;
            xmlTs.SetLinkTextColor(Resources.GetColor (Resource.Color.accent));

            _retryButton.Text = externalSmsValidationSettings.SmsRetryButtonText.ToUpper();
            // Requests another SMS for the same phone. RestartTimer keeps the button disabled
            // until its countdown completes.
            _retryButton.Click += (sender, args) => {
                LpBackend.Instance.OnClickedRequestSmsOnExternalSmsConfirmationScreen (Intent.GetStringExtra ("MESSAGE_PHONE"));
            };

            NavigationButtons = FindViewById<NavigationButtonsView> (Resource.Id.navigation_buttons_container);
            NavigationButtons.SetOneLongAccentButton (I18N.CONTINUE, (sender, args) => {
                LpBackend.Instance.OnClickedNextButtonOnExternalSmsConfirmationScreen (
                    Intent.GetStringExtra ("MESSAGE_PHONE"), 
                    _codeInput.Text);
            });
            RestartTimer ();
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        public void RestartTimer(){
            // Wrapped in RunOnUiThread because it changes views, which lets it be called from any
            // thread.
            RunOnUiThread (() => {
                _retryButton.Enabled = false;

                ExternalSmsValidationSettings externalSmsValidationSettings = null;
                try {
                    externalSmsValidationSettings = LpBackend.Instance.ExternalSmsValidationSettings;
                }catch(Exception e) { }

                // Without settings the retry button stays disabled and no countdown starts.
                if (externalSmsValidationSettings == null)
                    return;

                var initialTimeoutSeconds = externalSmsValidationSettings.RetrySmsRequestTimeoutSeconds;
                _timeText.Text = LpBackend.Instance.GetSmsAuthorizationTimerText (initialTimeoutSeconds);
                // Counts down the timeout in milliseconds with one-second ticks; a 60-second
                // timeout gives 60000 ms.
                new AndroidCountDownTimer (
                    initialTimeoutSeconds*1000,
                    1000,
                    () => {
                        // Only the end of the countdown enables retry and shows the zero-second
                        // timer text.
                        _retryButton.Enabled = true;
                        _timeText.Text = LpBackend.Instance.GetSmsAuthorizationTimerText (0);

                        FindViewById<View> (Resource.Id.sms_authorization_timer_container).Visibility =
                            ViewStates.Visible;
                    },
                    remained => {
                        // Remaining milliseconds are cut to whole seconds, so 59999 ms shows as
                        // 59.
                        _timeText.Text = LpBackend.Instance.GetSmsAuthorizationTimerText ((int)(remained/1000));
                    })
                    .Start ();
            });
        }

        protected override void OnEditTextError (string error, TextFieldErrorType type){
            // Only the SMS code error type is shown; other types are ignored.
            if (type == TextFieldErrorType.ExternalRegistrationFormSmsCodeError) {
                _codeInputWrapper.SetErrorEnabled (true);
                _codeInputWrapper.SetError (error);
            }
        }
    }
}
