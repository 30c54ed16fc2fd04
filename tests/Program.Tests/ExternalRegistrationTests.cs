using System.Linq;
using System.Text.RegularExpressions;
using Android.Widget;
using Xunit;

namespace Program.Tests
{
    // Job: where the partner's CRM must know the user (external integration required), the first start goes through
    // the greeting screen, the registration form for a new phone and the SMS code before the main screen.
    [Collection("phone")]
    public class ExternalRegistrationTests
    {
        const string Sms = "external-integration/external-sms-validation-settings/";
        readonly Phone _phone;

        public ExternalRegistrationTests(Phone phone) { _phone = phone; }

        int Requests(string type) { return _phone.ServerSays("/" + type + " "); }

        // Backspace, as a user presses it, until the phone field holds only its prefix.
        void ErasePhone()
        {
            _phone.Run(() =>
            {
                var field = (TextView)_phone.Device.Find("external_greeting_phone_ET");
                while (field.Text.Length > 3) field.Text = field.Text.Substring(0, field.Text.Length - 1);
            });
        }

        [Fact]
        public void ANewPhoneRegistersAndLogsInWithTheSmsCode()
        {
            _phone.Home();
            _phone.Control("control/data?element=external-integration&attribute=required&value=true");
            _phone.Control("control/data?element=" + Sms + "retry-sms-request-timeout&attribute=value&value=2");
            try
            {
                _phone.Reinstall();
                _phone.WaitFor("Choose your language");
                _phone.Do("item dialogFragmentChoiceListView 1", "tap CONTINUE");
                _phone.WaitFor("Choose your city");
                _phone.Do("item dialogFragmentChoiceListView 1", "tap CONTINUE");
                _phone.WaitFor("== ExternalRegistrationGreetingActivity");

                _phone.Do("keys external_greeting_phone_ET 999000000");
                Assert.Contains("external_greeting_phone_wrapper  TextInputLayout  Please fill in all fields", _phone.Do("tap btnOneContinueButton"));

                // A club member's phone: straight to the SMS code.
                _phone.Do("keys external_greeting_phone_ET 1");
                Assert.StartsWith("== SmsAuthorizationActivity", _phone.Do("tap btnOneContinueButton"));
                Assert.StartsWith("== ExternalRegistrationGreetingActivity", _phone.Do("back"));

                // "I am already a club member" with a phone the CRM doesn't know: the partner's message and its call button.
                ErasePhone();
                _phone.Do("keys external_greeting_phone_ET 9990000066", "tap external_greeting_eula_acceptence_checkbox");
                Assert.Contains("We could not find a club member with this phone.", _phone.Do("tap btnOneContinueButton"));
                Assert.Contains("dat=tel:+74950000000", _phone.IntentsOf("tap \"CALL US\"", "tap external_greeting_eula_acceptence_checkbox"));

                // A new phone: the form, then the CRM registers it and sends the code.
                ErasePhone();
                _phone.Do("keys external_greeting_phone_ET 9990000077");
                var screen = _phone.Do("tap btnOneContinueButton");
                Assert.StartsWith("== ExternalRegistrationRegisterActivity", screen);
                Assert.Contains("external_greeting_phone_ET  StyledEditText  +7 (999) 000-00-77", screen);
                _phone.Do("keys external_register_name_ET Ivan", "keys external_register_surname_ET Petrov");
                Assert.StartsWith("== SmsAuthorizationActivity", _phone.Do("tap btnOneContinueButton"));
                Assert.Contains("CRM: new client Ivan Petrov, +79990000077", _phone.ServerLog);

                var wrong = _phone.LastCode("+79990000077") == "1111" ? "2222" : "1111";
                _phone.Do("keys sms_authorization_refer_by_phone_code " + wrong);
                Assert.Contains("Wrong code", _phone.Do("tap btnOneContinueButton"));
                _phone.Do("tap OK");

                // Resend: once the timer is out the button sends a new code and the timer starts again.
                _phone.WaitFor("SEND AGAIN\n");
                var requests = Requests("sms-code-request");
                _phone.Run(() => _phone.Device.Find("sms_authorization_retry_sms_request_button").PerformClick());
                Assert.Contains("SEND AGAIN  (disabled)", _phone.WaitFor("SEND AGAIN  (disabled)"));
                Assert.Equal(requests + 1, Requests("sms-code-request"));

                _phone.Do("type sms_authorization_refer_by_phone_code " + _phone.LastCode("+79990000077"));
                var syncs = Requests("sync");
                _phone.Do("tap btnOneContinueButton");
                Assert.Contains("== MainScreenActivity", _phone.WaitFor("MainScreenList"));
                Assert.Contains("authorized as +79990000077", _phone.ServerLog);
                Assert.True(Requests("sync") > syncs, "no sync after the SMS code");
            }
            finally
            {
                _phone.Control("control/data?element=external-integration&attribute=required&value=false");
                _phone.Control("control/data?element=" + Sms + "retry-sms-request-timeout&attribute=value&value=60");
                _phone.Reinstall();
            }
        }
    }
}
