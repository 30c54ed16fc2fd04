using Android.Widget;
using BackendLibrary.Backend.EngineFolder;
using Xunit;

namespace Program.Tests
{
    // Job: the first start, from the launcher to the main screen (language, then city, then the partner's cards).
    [Collection("phone")]
    public class FirstRunTests
    {
        readonly Phone _phone;

        public FirstRunTests(Phone phone) { _phone = phone; }

        [Fact]
        public void FirstStartReachesTheMainScreenWithThePartnersCards()
        {
            var screen = _phone.Home();

            Assert.Contains("== MainScreenActivity", screen);
            Assert.Contains("Bonus card", screen);
            Assert.Contains("Welcome coffee", screen);
            Assert.Contains("register", _phone.ServerLog);

            // The next start, with the partner's servers out of reach: the loading screen's and the main screen's
            // images come from the app's cache.
            _phone.Outage("drop=true", () =>
            {
                _phone.Run(() => _phone.Device.Restart());
                _phone.WaitUntil(() => Engine.Instance.Model.BonusCard.PreviewImage.IsLoaded() && Engine.Instance.Model.PartnerInfo.InfoScreenImage.IsLoaded()
                    && (Android.App.ActivityThread.TopActivity?.FindViewById(Frontend.Resource.Id.MainScreenCardImage) as ImageView)?.Drawable != null, "the images from the cache");
                // The app's checks end in its message before the servers come back.
                _phone.WaitFor("No internet connection");
                _phone.Do("tap OK");
            });
        }
    }
}
