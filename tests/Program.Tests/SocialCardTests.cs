/*
 * Drives the phone app through its social-network reward cards end to end. Each test starts at the
 * main screen, opens a card through OpenCard and plays out that network's flow with Phone
 * commands: taps, simulated page navigations and control calls that set the network's membership
 * answer. It then checks the reward message and waits in AssertServerGot until the server log
 * shows the synced like. All tests share one Phone through the "phone" collection, so each ends
 * with BackToMainScreen to leave the app where the next test expects it.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    // Jobs: the "Follow us" cards that send the user to a social network (a Facebook like, a VKontakte group, an
    // Instagram page, a TripAdvisor review); the next sync carries the like and the server rewards it.
    [Collection("phone")]
    public class SocialCardTests
    {
        /// <summary>
        /// The phone fixture shared by every test in the "phone" collection, so app state carries
        /// over from one test to the next.
        /// </summary>
        readonly Phone _phone;

        public SocialCardTests(Phone phone) { _phone = phone; }

        // From the main screen: the "Follow us" section, then its card with that text.
        string OpenCard(string text)
        {
            var screen = _phone.Do("tap child");
            // The section screen lists its cards as "[n] text", and the regex captures that index.
            // For example, "[3] Like us on Facebook" gives 3, and "item recyclerView 3" opens that
            // card.
            return _phone.Do("item recyclerView " + Regex.Match(screen, @"\[(\d+)\] " + text).Groups[1].Value);
        }

        // The server got the sync with the like (it prints each like it rewards).
        void AssertServerGot(string like)
        {
            // Syncing happens in the background, so this polls the log rather than checking it
            // once; the second argument is the failure message.
            _phone.WaitUntil(() => _phone.ServerLog.Contains(": like " + like), "no like " + like);
        }

        void BackToMainScreen()
        {
            // Presses back at most four times and stops as soon as the main screen shows, so a
            // screen that never leaves cannot loop forever.
            for (var i = 0; i < 4 && !_phone.Screen.StartsWith("== MainScreenActivity"); i++) _phone.Do("back");
        }

        [Fact]
        public void LikingThePartnerOnFacebookHidesTheCardAndSyncsTheLike()
        {
            _phone.Main();
            Assert.Contains("== LikeFacebookActivity", OpenCard("Like us on Facebook"));

            Assert.Contains("Thank you! You got 10 points.", _phone.Do("tap login_button"));
            AssertServerGot("fb 501");
            _phone.Do("tap OK");
            Assert.DoesNotContain("Like us on Facebook", _phone.Do("back"));
            BackToMainScreen();
        }

        [Fact]
        public void JoiningThePartnersVkGroupIsCheckedAndSynced()
        {
            _phone.Main();
            Assert.Contains("https://oauth.vk.com/authorize", OpenCard("Join us on VK"));
            // Navigating to the redirect page with the token in its fragment completes the VK
            // sign-in, after which the app shows the group page.
            Assert.Contains("http://m.vk.com/dkcoffee", _phone.Do("navigate https://oauth.vk.com/blank.html#access_token=vk-token&user_id=42"));
            // Waits until the signed-in profile has reached the backend singleton, so sign-in is
            // complete before membership is checked.
            _phone.WaitUntil(() => BackendLibrary.LpBackend.Instance.VkontakteAccount.BirthDate == "12.3.1990", "the signed-in user's profile");

            // Makes the network report the user as a group member; going back then runs the
            // membership check that grants the points.
            _phone.Control("control/social?network=vk&group=dkcoffee&member=true");
            Assert.Contains("Thank you! You got 10 points.", _phone.Do("back"));
            AssertServerGot("vk 502");
            _phone.Do("tap OK");
            BackToMainScreen();
        }

        [Fact]
        public void FollowingThePartnerOnInstagramIsCheckedAndSynced()
        {
            _phone.Main();
            Assert.Contains("https://www.instagram.com/oauth/authorize", OpenCard("Follow us on Instagram"));
            Assert.Contains("https://www.instagram.com/dkcoffee", _phone.Do("navigate http://partner-app.example/facebook_auth#access_token=ig-token"));

            _phone.Control("control/social?network=instagram&group=dkcoffee&member=true");
            Assert.Contains("Thank you! You got 10 points.", _phone.Do("back"));
            AssertServerGot("instagram 503");
            _phone.Do("tap OK");
            BackToMainScreen();
        }

        [Fact]
        public void ASubmittedTripadvisorReviewIsSyncedAndAnUnsubmittedOneIsNot()
        {
            _phone.Main();
            Assert.Contains("https://tripadvisor.com/dkcoffee", OpenCard("Review us on TripAdvisor"));

            Assert.DoesNotContain("Thank you for your review!", _phone.Do("navigate https://tripadvisor.com/dkcoffee/write <form class=\"review\">Your review</form>"));
            // Only a page with the submitted-review marker grants points; the plain form page
            // above does not.
            Assert.Contains("Thank you for your review! You got 20 points.", _phone.Do("navigate https://tripadvisor.com/dkcoffee/thanks <div class=\"writeReviewSubmitted\">Thank you</div>"));
            _phone.Do("tap OK");
            AssertServerGot("tripadvisor 504");
            BackToMainScreen();
        }
    }
}
