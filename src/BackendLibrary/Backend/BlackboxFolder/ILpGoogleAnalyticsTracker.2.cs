/*
 * Sends events, values and page views to Google Analytics. Each method has a variant that also
 * takes a trackingAccount, and SendEvent defaults label to an empty string and param to 0.
 */
namespace BackendLibrary.Backend.BlackboxFolder
{
    /// <summary>
    /// Интерфейс трекера GoogleAnalytics.
    /// </summary>
    public interface ILpGoogleAnalyticsTracker
    {
        void SendEvent(string key, string value, string label = "", int param = 0);

        void SendEventForPartnerId(string key, string value, string trackingAccount, string label = "", int param = 0);

        void SetValue(int type, string value);

        void SetValueForPartnerId(int type, string value, string trackingAccount);

        void TrackPage(string screen);

        void TrackPageForPartnerId(string screen, string trackingAccount);
    }
}
