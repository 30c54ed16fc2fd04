/*
 * Second step of external registration: shows the phone number from the MESSAGE_PHONE intent extra
 * in a field that can't be edited by keyboard, and collects a name and surname. Like the greeting
 * screen, it finishes at once when the registration settings can't be read; otherwise it labels
 * its fields from them. The continue button sends all three values to the backend. The backend
 * reports per-field errors back through OnEditTextError. Editing a field or resuming the screen
 * clears that field's error, and the home button closes the screen.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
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
    public class ExternalRegistrationRegisterActivity : BaseActivity
    {
        /// <summary>
        /// All three wrappers are assigned before the settings check, so they are set even when
        /// OnCreate finishes early.
        /// </summary>
        private TextInputLayout _phoneInputWrapper;
        private TextInputLayout _nameInputWrapper;
        private TextInputLayout _surnameInputWrapper;
        protected override void OnCreate(Bundle bundle)
		{
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_external_registration_register);

            SupportActionBar.SetDisplayHomeAsUpEnabled (true);
            _showPointsAction = false;

            _phoneInputWrapper = FindViewById<TextInputLayout>(Resource.Id.external_greeting_phone_wrapper);
            _nameInputWrapper = FindViewById<TextInputLayout>(Resource.Id.external_register_name_wrapper);
            _surnameInputWrapper = FindViewById<TextInputLayout>(Resource.Id.external_register_surname_wrapper);

            ExternalRegistrationSettings restoSettings = null;
            // An exception while reading the settings counts as missing settings.
            try {
                restoSettings = LpBackend.Instance.ExternalRegistrationSettings;
            }catch(Exception e) { }

            if (restoSettings == null) {
                Finish ();
                return;
            }

            FindViewById<TextView>(Resource.Id.external_register_header).Text = restoSettings.Header;
            FindViewById<TextView>(Resource.Id.external_register_fill_form_label).Text = restoSettings.EnterRegistrationDataText;

            _phoneInputWrapper.SetHint (restoSettings.YourPhoneText);
            // Removing the key listener blocks keyboard edits, so the phone from the previous
            // screen is shown as it is.
            FindViewById<EditText> (Resource.Id.external_greeting_phone_ET).KeyListener = null;
            _nameInputWrapper.SetHint (restoSettings.YourNameText);
            _surnameInputWrapper.SetHint (restoSettings.YourSurnameText);

            StyledEditText phoneInput = FindViewById<StyledEditText> (Resource.Id.external_greeting_phone_ET);
            // A missing MESSAGE_PHONE extra gives null text.
            phoneInput.Text = Intent.GetStringExtra("MESSAGE_PHONE");
            phoneInput.SetLpPhoneStyle ();

            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.navigation_buttons_container);
            // The phone field's current text is sent, together with the name and surname as typed.
            NavigationButtons.SetOneLongAccentButton (I18N.CONTINUE, (sender, args) => {
                LpBackend.Instance.OnClickedNextButtonOnExternalRegistrationFormScreen(
                    phoneInput.Text, 
                    FindViewById<EditText>(Resource.Id.external_register_name_ET).Text, 
                    FindViewById<EditText>(Resource.Id.external_register_surname_ET).Text);
            });

            // Each field clears only its own error as soon as it is edited.
            phoneInput.TextChanged += (sender, args) => _phoneInputWrapper.SetErrorEnabled(false);
            FindViewById<EditText> (Resource.Id.external_register_name_ET).TextChanged += (sender, args) => _nameInputWrapper.SetErrorEnabled(false);
            FindViewById<EditText> (Resource.Id.external_register_surname_ET).TextChanged += (sender, args) => _surnameInputWrapper.SetErrorEnabled(false);
        }

        protected override void OnResume ()
        {
            base.OnResume ();

            // Each wrapper is checked for null before its error is cleared.
            if(_phoneInputWrapper != null)
                _phoneInputWrapper.SetErrorEnabled(false);

            if(_nameInputWrapper != null)
                _nameInputWrapper.SetErrorEnabled(false);

            if(_surnameInputWrapper != null)
                _surnameInputWrapper.SetErrorEnabled(false);
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            var id = item.ItemId;
            if (id == Android.Resource.Id.Home) {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected (item);
        }

        protected override void OnEditTextError(string error, TextFieldErrorType type)
        {
            // Sends each backend error type to the matching field; error types from other screens
            // are ignored.
            switch (type) {
            case TextFieldErrorType.ExternalRegistrationFormScreenNameError:
                _nameInputWrapper.SetErrorEnabled (true);
                _nameInputWrapper.SetError (error);
                break;
            case TextFieldErrorType.ExternalRegistrationFormScreenSurnameError:
                _surnameInputWrapper.SetErrorEnabled (true);
                _surnameInputWrapper.SetError (error);
                break;
            case TextFieldErrorType.ExternalRegistrationFormScreenPhoneError:
                _phoneInputWrapper.SetErrorEnabled (true);
                _phoneInputWrapper.SetError (error);
                break;
            }
        }
    }
}
