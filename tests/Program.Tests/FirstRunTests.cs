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
        }
    }
}
