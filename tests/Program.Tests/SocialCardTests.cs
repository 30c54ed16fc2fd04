using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    // Jobs: the "Follow us" cards that send the user to a social network (Facebook like, VKontakte group,
    // Instagram page, TripAdvisor review) and reward the like the next sync carries.
    [Collection("phone")]
    public class SocialCardTests
    {
        readonly Phone _phone;

        public SocialCardTests(Phone phone)
        {
            _phone = phone;
            // The networks' APIs the app checks a join with: the replacement server answers them.
            Environment.SetEnvironmentVariable("LP_VK_API_URL", phone.ServerUrl + "/vk/");
            Environment.SetEnvironmentVariable("LP_INSTAGRAM_API_URL", phone.ServerUrl + "/instagram/");
        }

        // From the main screen: the "Follow us" section, then its card with that text.
        string OpenCard(string text)
        {
            var screen = _phone.Do("tap child");
            T("25 var screen = _phone.Do('tap ch");
            return _phone.Do("item recyclerView " + Regex.Match(screen, @"\[(\d+)\] " + text).Groups[1].Value);
        }

        static System.Diagnostics.Stopwatch W = System.Diagnostics.Stopwatch.StartNew();
        static void T(string what) { System.IO.File.AppendAllText("/tmp/sc-times.txt", W.Elapsed.TotalSeconds.ToString("F1") + " " + what + "\n"); }
        void WaitForServer(string text)
        {
            Assert.True(_phone.Run(() => _phone.Device.WaitFor(() => _phone.ServerLog.Contains(text))), "server: " + text);
            T("34 Assert.True(_phone.Run(() => _");
        }

        [Fact]
        public void LikingThePartnerOnFacebookHidesTheCardAndRewardsTheLike()
        {
            _phone.Home();
            T("41 _phone.Home();");
            Assert.Contains("== LikeFacebookActivity", OpenCard("Like us on Facebook"));
            T("43 Assert.Contains('== LikeFacebo");

            Assert.Contains("Thank you! You got 10 points.", _phone.Do("tap login_button"));
            T("46 Assert.Contains('Thank you! Yo");
            WaitForServer(": like fb 501");
            T("48 WaitForServer(': like fb 501')");
            _phone.Do("tap OK");
            T("50 _phone.Do('tap OK');");
            _phone.WaitFor("You got 10 points. Thank you!");
            T("52 _phone.WaitFor('You got 10 poi");
            Assert.DoesNotContain("Like us on Facebook", _phone.Do("back", "back"));
            T("54 Assert.DoesNotContain('Like us");
        }

        [Fact]
        public void JoiningThePartnersVkGroupIsCheckedAndRewarded()
        {
            _phone.Home();
            T("61 _phone.Home();");
            Assert.Contains("https://oauth.vk.com/authorize", OpenCard("Join us on VK"));
            T("63 Assert.Contains('https://oauth");
            Assert.Contains("http://m.vk.com/dkcoffee", _phone.Do("navigate https://oauth.vk.com/blank.html#access_token=vk-token&user_id=42"));
            T("65 Assert.Contains('http://m.vk.c");

            _phone.Control("control/social?network=vk&group=dkcoffee&member=true");
            T("68 _phone.Control('control/social");
            Assert.Contains("Thank you! You got 10 points.", _phone.Do("back"));
            T("70 Assert.Contains('Thank you! Yo");
            WaitForServer(": like vk 502");
            T("72 WaitForServer(': like vk 502')");
            _phone.Do("tap OK");
            T("74 _phone.Do('tap OK');");
            _phone.WaitFor("You got 10 points. Thank you!");
            T("76 _phone.WaitFor('You got 10 poi");
            _phone.Do("back");
            T("78 _phone.Do('back');");
        }

        [Fact]
        public void FollowingThePartnerOnInstagramIsCheckedAndRewarded()
        {
            _phone.Home();
            T("85 _phone.Home();");
            Assert.Contains("https://www.instagram.com/oauth/authorize", OpenCard("Follow us on Instagram"));
            T("87 Assert.Contains('https://www.i");
            Assert.Contains("https://www.instagram.com/dkcoffee", _phone.Do("navigate http://partner-app.example/facebook_auth#access_token=ig-token"));
            T("89 Assert.Contains('https://www.i");

            _phone.Control("control/social?network=instagram&group=dkcoffee&member=true");
            T("92 _phone.Control('control/social");
            Assert.Contains("Thank you! You got 10 points.", _phone.Do("back"));
            T("94 Assert.Contains('Thank you! Yo");
            WaitForServer(": like instagram 503");
            T("96 WaitForServer(': like instagra");
            _phone.Do("tap OK");
            T("98 _phone.Do('tap OK');");
            _phone.WaitFor("You got 10 points. Thank you!");
            T("100 _phone.WaitFor('You got 10 poi");
            _phone.Do("back");
            T("102 _phone.Do('back');");
        }

        [Fact]
        public void ASubmittedTripadvisorReviewIsRewardedAndAnUnsubmittedOneIsNot()
        {
            _phone.Home();
            T("109 _phone.Home();");
            Assert.Contains("https://tripadvisor.com/dkcoffee", OpenCard("Review us on TripAdvisor"));
            T("111 Assert.Contains('https://tripa");

            var screen = _phone.Do("navigate https://tripadvisor.com/dkcoffee/write <form class=\"reviewForm\">Your review</form>");
            T("114 var screen = _phone.Do('naviga");
            Assert.DoesNotContain("Thank you for your review!", screen);
            T("116 Assert.DoesNotContain('Thank y");
            screen = _phone.Do("navigate https://tripadvisor.com/dkcoffee/thanks <div class=\"writeReviewSubmitted\">Thank you</div>");
            T("118 screen = _phone.Do('navigate h");
            Assert.Contains("Thank you for your review! You got 20 points.", screen);
            T("120 Assert.Contains('Thank you for");
            _phone.Do("tap OK");
            T("122 _phone.Do('tap OK');");
            WaitForServer(": like tripadvisor 504");
            T("124 WaitForServer(': like tripadvi");
            _phone.Do("back");
            T("126 _phone.Do('back');");
        }
    }
}
