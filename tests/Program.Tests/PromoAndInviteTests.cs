using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using Xunit;

namespace Program.Tests
{
    // Jobs: invite a friend (the code, its QR, SMS, a wall post; the friend's bonus and the inviter's reward),
    // enter a promo code on the first start, the welcome slideshow.
    [Collection("phone")]
    public class PromoAndInviteTests
    {
        readonly Phone _phone;

        public PromoAndInviteTests(Phone phone) { _phone = phone; }

        // The invite screen with the user's code (from the main screen's card).
        string InviteScreen()
        {
            var index = Regex.Match(_phone.Main(), @"\[(\d+)\] Invite a friend\b").Groups[1].Value;
            Assert.StartsWith("== InviteFriendDescriptionActivity", _phone.Do("item MainScreenList " + index));
            return _phone.Do("tap btn_invite_friends");
        }

        static string Code(string screen) { return Regex.Match(screen, @"TextViewPromoCodeValue  TextView  (\d+)").Groups[1].Value; }

        // A new install's first start up to the promo-code question (the language and city pickers answered).
        string FirstStart()
        {
            // A reinstall starts a new process: the app's process-wide promo-code flag starts unset.
            _phone.Run(() => Engine.DoNotAskUserAboutPromoCodeAnymore = false);
            _phone.Reinstall();
            _phone.WaitFor("Choose your language");
            _phone.Do("item dialogFragmentChoiceListView 1", "tap CONTINUE");
            _phone.WaitFor("Choose your city");
            _phone.Do("item dialogFragmentChoiceListView 1", "tap CONTINUE");
            return _phone.WaitFor("promo code?");
        }

        // The install in use: its home folder and the files of its isolated storage.
        Tuple<string, Dictionary<string, byte[]>> Installed()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                return Tuple.Create(Environment.GetEnvironmentVariable("HOME"), store.GetFileNames("*").ToDictionary(name => name, name =>
                {
                    using (var file = store.OpenFile(name, FileMode.Open)) using (var bytes = new MemoryStream()) { file.CopyTo(bytes); return bytes.ToArray(); }
                }));
        }

        // Puts that install back in place of the one in use and starts it again, as the user opens it.
        void Reopen(Tuple<string, Dictionary<string, byte[]>> install)
        {
            _phone.Run(() =>
            {
                foreach (var activity in ActivityThread.Activities.Reverse().ToList()) activity.Finish();
                ActivityThread.RunUntilIdle();
                ActivityThread.Reset();
                // The install in use stops its engine first (the app's own exit), so it writes no file over the
                // restored ones.
                BackendLibrary.LpBackend.Instance.OnApplicationClosed();
                System.Threading.Thread.Sleep(1000);
                Environment.SetEnvironmentVariable("HOME", install.Item1);
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    foreach (var name in store.GetFileNames("*")) store.DeleteFile(name);
                    foreach (var file in install.Item2) using (var stream = store.CreateFile(file.Key)) stream.Write(file.Value, 0, file.Value.Length);
                }
                _phone.Device.Start();
            });
        }

        [Fact]
        public void InviteScreenShowsTheCodeWithItsQrAndSharesItBySmsAndOnTheWall()
        {
            var screen = InviteScreen();
            var code = Code(screen);

            Assert.StartsWith("== InviteFriendPromoCodeActivity", screen);
            Assert.Contains("generate-invite-friend-promo-code -> 200", _phone.ServerLog);
            Assert.Matches(@"^\d{6}$", code);
            Assert.Equal("https://dk-coffee.example/app", _phone.QrCode("QrCodeImageView"));

            _phone.Do("tap Y");
            var sms = _phone.Run(() => ActivityThread.OutgoingIntents.Last());
            Assert.Equal("sms:", sms.Data.ToString());
            Assert.Equal("Join DK Coffee with my promo code " + code, sms.GetStringExtra("sms_body"));

            // VKontakte: its sign-in page (unless signed in already), then the post on the user's wall.
            screen = _phone.Do("tap T");
            if (screen.Contains("webViewDialogFragment_webView"))
                screen = _phone.Do("navigate https://oauth.vk.com/blank.html#access_token=vk-token&user_id=42");
            Assert.Contains("dialogFragmentInviteShareEditText  EditText  Join DK Coffee with my promo code " + code + "!", screen);
            var posts = _phone.ServerSays("vk wall post: ");
            _phone.Do("tap POST");
            Assert.Contains("Invite friend message posted ok", _phone.WaitFor("posted ok"));
            Assert.Equal(posts + 1, _phone.ServerSays("vk wall post: Join DK Coffee with my promo code " + code + "! https://dk-coffee.example/app?from=app"));
            _phone.Do("tap OK");
        }

        [Fact]
        public void FriendEntersTheInviteCodeOnFirstStartSeesTheSlideshowAndTheInviterGetsTheReward()
        {
            var code = Code(InviteScreen());
            var inviterPoints = _phone.Points;
            var inviter = _phone.Run(() => Installed());
            _phone.Control("control/data?element=enter-promo-code&attribute=enabled&value=true");
            _phone.Control("control/feature?name=welcome-screen-slideshow&on=true");
            try
            {
                // The friend: a new install asks for a promo code after its first load.
                Assert.Contains("Do you have a promo code?", FirstStart());
                var checks = _phone.ServerSays("check-promo-code -> ");
                Assert.Contains("Wrong code", _phone.Do("tap ENTER PROMO CODE", "tap OK"));
                Assert.Equal(checks, _phone.ServerSays("check-promo-code -> "));
                _phone.Do("tap TRY AGAIN", "type dialogFragmentEdittextEditText 9999", "tap ENTER PROMO CODE");
                Assert.Contains("There is no such promo code. Check it and try again.", _phone.WaitFor("no such promo code"));
                var friendPoints = _phone.Points;
                _phone.Do("tap TRY AGAIN", "type dialogFragmentEdittextEditText " + code, "tap ENTER PROMO CODE");

                // Accepted: the friend's bonus comes with the sync, and the slideshow follows, Next on its last page.
                var screen = _phone.WaitFor("== SlideshowActivity");
                Assert.Contains("promo code " + code + " accepted", _phone.ServerLog);
                _phone.WaitUntil(() => LpBackend.Instance.Points == friendPoints + 30, "the friend got the partner's bonus");
                Assert.Contains("NEXT  (disabled)", screen);
                screen = _phone.Do("swipe slideshow_pager", "swipe slideshow_pager", "swipe slideshow_pager", "swipe slideshow_pager");
                Assert.Contains("NEXT  (disabled)", screen);
                screen = _phone.Do("swipe slideshow_pager");
                Assert.DoesNotContain("NEXT  (disabled)", screen);
                Assert.Contains("== MainScreenActivity", _phone.Do("tap NEXT"));

                // Another friend without a code: the slideshow again, and Back there closes the app.
                Assert.Contains("Do you have a promo code?", FirstStart());
                Assert.StartsWith("== SlideshowActivity", _phone.Do("tap NO PROMO CODE"));
                Assert.StartsWith("== (no activity)", _phone.Do("back"));
            }
            finally
            {
                _phone.Control("control/data?element=enter-promo-code&attribute=enabled&value=false");
                _phone.Control("control/feature?name=welcome-screen-slideshow&on=false");
                Reopen(inviter);
            }

            // The inviter's next sync brings the reward, and says so.
            _phone.WaitUntil(() => LpBackend.Instance.Points == inviterPoints + 50, "the inviter got the partner's reward");
            Assert.Contains("Your friend joined with your promo code. You got 50 points.", _phone.WaitFor("Your friend joined"));
            _phone.Home();
        }
    }
}
