/*
 * Covers personal information and forms: the profile filled in from Settings, a form card on the
 * main screen, SMS phone confirmation the partner can require, and recovering an old account's
 * points by e-mail. Answers are typed by setting the input of the form row whose question text
 * matches, inside Run on the device. Restart ends and starts the app with its files kept, and Sync
 * forces a sync and then waits for a condition on the app's model. Server switches set for one
 * test are reset in finally, and names and addresses get a random suffix so lines from earlier
 * runs cannot match.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Utils.i18n;
using Xunit;

namespace Program.Tests
{
    // Jobs: personal info (the form at the next start, and Settings -> Edit profile), a form card, phone confirmation
    // by SMS where the partner requires it, and moving the points of an old account to this phone.
    [Collection("phone")]
    public class ProfileAndFormTests
    {
        readonly Phone _phone;

        public ProfileAndFormTests(Phone phone) { _phone = phone; }

        /// <summary>
        /// The app's own message for incomplete answers, read in its current language so the
        /// assertions do not rest on a fixed text.
        /// </summary>
        string Correct { get { return _phone.Run(() => I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO); } }

        /// <summary>
        /// Adds the first six hex digits of a new GUID, for example "Anna" becomes "Anna" plus six
        /// such digits, so repeated runs on the shared server give different names and addresses.
        /// </summary>
        static string Unique(string text) { return text + Guid.NewGuid().ToString("N").Substring(0, 6); }

        // The next start of the app (its process gone, its files kept), run until it is past the loading screen.
        string Restart()
        {
            return _phone.Run(() =>
            {
                _phone.Device.Restart();
                // Waits only until the loading screen is gone; what follows may be the main screen
                // or a dialog shown at start.
                _phone.Device.WaitFor(() => !_phone.Device.Screen().StartsWith("== StartActivity"));
                return _phone.Device.Screen();
            });
        }

        // Syncs until the app has taken the partner's change.
        void Sync(Func<bool> taken)
        {
            // The sync is scheduled on the device side, and the wait then polls the given
            // condition.
            _phone.Run(() => Engine.ScheduleSyncImmediately());
            _phone.WaitUntil(taken, "the app took the partner's change");
        }

        // Types the answer to the form's question.
        void Answer(string question, string text)
        {
            _phone.Run(() =>
            {
                var container = (ViewGroup)_phone.Device.Find("question_container");
                // Finds the row by its exact question text; First throws when no row has it, so a
                // renamed question fails the test here.
                var row = Enumerable.Range(0, container.ChildCount).Select(container.GetChildAt)
                    .First(child => ((TextView)child.FindViewById(Frontend.Resource.Id.question_text)).Text == question);
                ((TextView)row.FindViewById(Frontend.Resource.Id.question_input)).Text = text;
            });
        }

        string Settings(string button)
        {
            _phone.Main();
            // Opens the drawer with up and picks its fourth item, then taps the named button on
            // that page.
            _phone.Do("tap up", "item left_drawer 3");
            return _phone.Do("tap " + button);
        }

        // Fills in the profile from Settings and saves it; returns the screen after Save.
        string SaveProfile(string name, string email = null)
        {
            Assert.StartsWith("== FormActivity", Settings("ChangePersonalInfoButtonContainer"));
            Answer("Name", name);
            Answer("Phone", "+79161230000");
            if (email != null) Answer("E-mail", email);
            // Counted before Save, so the wait below sees this save's request and not an earlier
            // one.
            var sent = _phone.ServerSays("/send-user-data ");
            var screen = _phone.Do("tap btnOneContinueButton");
            _phone.WaitUntil(() => _phone.ServerSays("/send-user-data ") > sent, "the answers went to the server");
            return screen;
        }

        [Fact]
        public void ProfileAnswersReachTheServerAndComeBackAtTheNextStart()
        {
            _phone.Main();
            Assert.StartsWith("== FormActivity", Settings("ChangePersonalInfoButtonContainer"));
            // An empty name is refused with the app's message before anything is sent.
            Answer("Name", "");
            Assert.Contains(Correct, _phone.Do("tap btnOneContinueButton"));
            _phone.Do("tap OK");

            var name = Unique("Anna");
            Assert.StartsWith("== MainScreenActivity", SaveProfile(name));
            // The phone forgets the name; the next start's sync brings it back from the server.
            var syncs = _phone.ServerSays("/sync ");
            _phone.Run(() =>
            {
                // Clears only the phone's copy of the answer and saves the model, so a name seen
                // after the restart can only have come from the server.
                LpBackend.Instance.GetPersonalInfoQuestions(WhenShow.Default).First(q => q.Text == "Name").EnteredAnswer = null;
                Engine.ScheduleSaveModelImmediately();
            });
            Restart();
            // The restart's own sync is awaited before the profile is opened again.
            _phone.WaitUntil(() => _phone.ServerSays("/sync ") > syncs, "the next start syncs");
            Assert.Contains("StyledEditText  " + name, Settings("ChangePersonalInfoButtonContainer"));
        }

        [Fact]
        public void AFormCardSendsItsAnswersAndShowsTheServersMessage()
        {
            // The card is found by its title in the main list's lines.
            var index = Regex.Match(_phone.Main(), @"\[(\d+)\] Work with us\b").Groups[1].Value;
            Assert.Contains("Become a barista", _phone.Do("item MainScreenList " + index));
            Assert.Contains(Correct, _phone.Do("tap btnOneContinueButton"));
            _phone.Do("tap OK");

            // Counted before sending, so exactly one new submission of form 412 must follow.
            var forms = _phone.ServerSays(": form 412 submitted");
            Answer("Your name", "Ivan");
            Answer("Your phone", "+79161234567");
            _phone.Do("tap btnOneContinueButton");
            var screen = _phone.WaitFor("Thank you! Your answers have been sent.");
            // The whole screen is the failure message, so a missing text shows what was on screen
            // instead.
            Assert.True(screen.Contains("Thank you! Your answers have been sent."), screen);
            Assert.Equal(forms + 1, _phone.ServerSays(": form 412 submitted"));
            Assert.StartsWith("== MainScreenActivity", _phone.Do("tap OK"));
        }

        // Enters the phone on the phone dialog and waits for the code the server "sends"; returns the code dialog.
        string GetCode(string phone)
        {
            // The server logs each code it would send, so a higher count shows a new code went out
            // for this number.
            var sms = _phone.ServerSays("SMS to " + phone);
            _phone.Do("type input " + phone, "tap CONTINUE");
            _phone.WaitUntil(() => _phone.ServerSays("SMS to " + phone) > sms, "the server sent a code");
            return _phone.WaitFor("Enter the code from the SMS");
        }

        [Fact]
        public void WhereThePartnerRequiresItThePhoneIsConfirmedWithTheSmsCode()
        {
            _phone.Main();
            _phone.Control("control/data?element=phone-confirmation&attribute=required&value=true");
            try
            {
                Sync(() => Engine.Instance.Model.PhoneConfirmation.IsRequired);
                var screen = Restart();
                Assert.Contains("Confirm your phone to keep your points safe.", screen);
                // A random tail from 1000000 to 9999998 keeps this number's SMS lines apart from
                // earlier runs.
                var phone = "+7916" + new Random().Next(1000000, 9999999);
                Assert.Contains("Enter the code from the SMS", GetCode(phone));
                // The wrong code is made to differ from the real one: 2222 when the code is 1111,
                // otherwise 1111.
                _phone.Do("type input " + (_phone.LastCode(phone) == "1111" ? "2222" : "1111"), "tap CONTINUE");
                var wrong = _phone.Run(() => I18N.WRONG_CODE);
                Assert.Contains(wrong, _phone.WaitFor(wrong));
                // Back on the phone dialog: a new code, and this time the right one.
                _phone.Do("tap " + _phone.Run(() => I18N.RETRY_ENTER_CODE));
                GetCode(phone);
                _phone.Do("type input " + _phone.LastCode(phone), "tap CONTINUE");
                // No dialog may remain on the main screen once the phone is confirmed.
                var main = _phone.WaitFor("MainScreenList");
                Assert.StartsWith("== MainScreenActivity", main);
                Assert.DoesNotContain("-- dialog", main);
                Assert.True(_phone.Run(() => Engine.Instance.Model.PhoneConfirmation.IsConfirmed));
            }
            finally
            {
                // Switched off on the server and synced even when the test fails, so later starts
                // do not ask for the phone.
                _phone.Control("control/data?element=phone-confirmation&attribute=required&value=false");
                _phone.Main();
                Sync(() => !Engine.Instance.Model.PhoneConfirmation.IsRequired);
            }
        }

        [Fact]
        public void RestoringByEmailMovesTheOldAccountsPointsHere()
        {
            var main = _phone.Main();
            // The account needs points to move; with none, one 4000 purchase at the cash desk is
            // made.
            if (_phone.Points == 0)
            {
                var index = Regex.Match(main, @"\[(\d+)\] Bonus card\b").Groups[1].Value;
                _phone.Do("item MainScreenList " + index);
                var screen = _phone.Do("tap btn4", "tap btn0", "tap btn0", "tap btn0", "tap btnOneContinueButton");
                if (screen.Contains("click_to_continue")) _phone.Do("tap click_to_continue");
                _phone.Do("tap btnOneContinueButton");
                _phone.WaitUntil(() => LpBackend.Instance.Points > 0, "the purchase brought points");
            }
            var old = _phone.Points;
            var email = Unique("anna") + "@example.com";
            // The e-mail saved in the profile is the one recovery looks up.
            SaveProfile(Unique("Anna"), email);

            // A reinstall wipes the app's data, giving a new client with no points.
            _phone.Reinstall();
            _phone.Main();
            Assert.Equal(0, _phone.Points);
            Settings("RecoverAccountButtonContainer");
            _phone.Do("type input " + email, "tap CONTINUE");
            var message = _phone.WaitFor("points have been moved to this phone.");
            // The message names the old account's total, which must equal the points counted
            // before the reinstall.
            Assert.Contains(old + " points have been moved to this phone.", message);
            // The new total comes with the next sync, as the app comes back to the front.
            _phone.Do("tap OK", "home", "launch");
            _phone.WaitUntil(() => LpBackend.Instance.Points == old, "the moved points are on this phone");
        }
    }
}
