/*
 * Contract for reporting analytics. It covers events with a category, an action, an optional label
 * and a numeric value, custom-dimension values keyed by an index, and screen views. Each kind has
 * a variant that sends to a caller-supplied tracking account.
 */
namespace BackendLibrary.Backend.BlackboxFolder
{
    public interface ILpGoogleAnalyticsTracker
    {
        // Api: https://developers.google.com/analytics/devguides/collection/android/v4/events
        void SendEvent(string key, string value, string label = "", int param = 0);

        /// <summary>
        /// The trackingAccount argument chooses the account that receives the hit.
        /// </summary>
        void SendEventForPartnerId(string key, string value, string trackingAccount, string label = "", int param = 0);

        // Api: https://developers.google.com/analytics/devguides/collection/android/v4/customdimsmets
        void SetValue(int type, string value);

        void SetValueForPartnerId(int type, string value, string trackingAccount);

        // Api: https://developers.google.com/analytics/devguides/collection/android/v4/screens
        void TrackPage(string screen);

        void TrackPageForPartnerId(string screen, string trackingAccount);
    }
}
