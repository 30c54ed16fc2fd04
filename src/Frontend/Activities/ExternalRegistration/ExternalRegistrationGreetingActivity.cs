/*
 * First step of external registration: collects a phone number and, when the settings ask for it,
 * acceptance of a EULA. All labels come from LpBackend.Instance.ExternalRegistrationSettings. If
 * reading them throws or yields null, the activity finishes at once. The continue button passes
 * the phone text and the checkbox state to the backend. Errors for the phone come back through
 * OnEditTextError and are cleared again by typing in the field or by resuming the screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Customviews;
using Android.Support.Design.Widget;

namespace Frontend.Activities.ExternalRegistration
{
	[Activity(
        Theme = "@style/SyveTorTheme.Greeting", 
        LaunchMode = LaunchMode.SingleTop, 
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustPan |
			SoftInput.StateHidden)]
    public class ExternalRegistrationGreetingActivity : BaseActivity
    {
        /// <summary>
        /// Assigned before the settings check, so it is set even when OnCreate finishes early.
        /// </summary>
        private TextInputLayout _phoneInputWrapper;
        protected override void OnCreate(Bundle bundle)
		{
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_external_registration_greeting);

            _showPointsAction = false;

            _phoneInputWrapper = FindViewById<TextInputLayout>(Resource.Id.external_greeting_phone_wrapper);

            ExternalRegistrationSettings restoSettings = null;
            // Any exception while reading the settings is treated the same as missing settings.
            try {
                restoSettings = LpBackend.Instance.ExternalRegistrationSettings;
            }catch(Exception e) { }

            if (restoSettings == null) {
                Finish ();
                return;
            }

            FindViewById<TextView>(Resource.Id.external_greeting_header).Text = restoSettings.Header;
            _phoneInputWrapper.SetHint (restoSettings.YourPhoneText);
            FindViewById<TextView>(Resource.Id.external_greeting_enter_phone_label).Text = restoSettings.EnterPhoneText;
            FindViewById<TextView>(Resource.Id.external_greeting_eula_acceptence_label).Text = restoSettings.CheckboxText;

            StyledEditText phoneInput = FindViewById<StyledEditText> (Resource.Id.external_greeting_phone_ET);
            phoneInput.SetLpPhoneStyle ();

            var eulaXmlView = FindViewById<TextView>(Resource.Id.external_greeting_eula_acceptence_link);
            eulaXmlView.Text = "";
            // The EULA text is HTML. The html wrapper tags are removed before parsing, and
            // LinkMovementMethod makes its links tappable.
            eulaXmlView.Append (Html.FromHtml(restoSettings.EulaLink.Replace("<html>", "").Replace("</html>", "")));
            eulaXmlView.SetLinkTextColor(Resources.GetColor (Resource.Color.greeting_button));
            eulaXmlView.MovementMethod = LinkMovementMethod.Instance;

            // Without checkbox text the whole acceptance row is hidden.
            FindViewById<ViewGroup>(Resource.Id.external_greeting_eula_acceptence_container).Visibility = string.IsNullOrWhiteSpace(restoSettings.CheckboxText) ? ViewStates.Gone : ViewStates.Visible;

            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.navigation_buttons_container);
            NavigationButtons.SetOneLongAccentButton (I18N.CONTINUE, (sender, args) => {
                LpBackend.Instance.OnClickedNextButtonOnExternalRegistrationStartScreen(
                    phoneInput.Text, 
                    FindViewById<CheckBox>(Resource.Id.external_greeting_eula_acceptence_checkbox).Checked);
            });

            // Any edit clears the phone error shown earlier.
            phoneInput.TextChanged += (sender, args) => _phoneInputWrapper.SetErrorEnabled(false);
        }

        protected override void OnResume ()
        {
            base.OnResume ();

            if(_phoneInputWrapper != null)
                _phoneInputWrapper.SetErrorEnabled(false);
        }

        protected override void OnEditTextError(string error, TextFieldErrorType type)
        {
            // Only the phone error of this start screen is shown; other error types are ignored
            // here.
            if (type == TextFieldErrorType.ExternalRegistrationStartScreenPhoneError) {
                _phoneInputWrapper.SetErrorEnabled (true);
                _phoneInputWrapper.SetError (error);
            }
        }
    }
}
