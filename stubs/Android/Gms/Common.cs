// Stand-in for Google Play Services (Android.Gms.Common, Android.Gms.Common.Apis): the device's Play Services are
// always present; a client connects on the main looper and calls the app's callbacks.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Gms.Common
{
    public partial class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;

        public ConnectionResult(int statusCode) { ErrorCode = statusCode; }

        public int ErrorCode { get; private set; }

        // The device's Play Services never hand out a resolution.
        public bool HasResolution { get { return false; } }

        public void StartResolutionForResult(Activity activity, int requestCode)
        {
            // Without a resolution there is nothing to start, as on a phone.
        }
    }

    public partial class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) { return ConnectionResult.Success; }

        public bool IsUserResolvableError(int errorCode) { return errorCode != ConnectionResult.Success; }

        public Dialog GetErrorDialog(Activity activity, int errorCode, int requestCode)
        {
            return GooglePlayServicesUtil.GetErrorDialog(errorCode, activity, requestCode);
        }
    }

    public static partial class GooglePlayServicesUtil
    {
        // Play Services have no error dialog for Success; the device has no other status to show.
        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode)
        {
            return null;
        }
    }
}

namespace Android.Gms.Common.Apis
{
    public partial class Api : Java.Lang.Object
    {
        public Api(string name) { Name = name; }

        public string Name { get; private set; }
    }

    public partial interface IGoogleApiClientConnectionCallbacks
    {
        void OnConnected(Android.OS.Bundle connectionHint);
        void OnConnectionSuspended(int cause);
    }

    public partial interface IGoogleApiClientOnConnectionFailedListener
    {
        void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
    }

    public partial interface IGoogleApiClient
    {
        bool IsConnected { get; }
        bool IsConnecting { get; }
        void Connect();
        void Disconnect();
    }

    public partial class GoogleApiClientBuilder : Java.Lang.Object
    {
        readonly List<IGoogleApiClientConnectionCallbacks> _callbacks = new List<IGoogleApiClientConnectionCallbacks>();

        public GoogleApiClientBuilder(Context context) { }

        // Every API is there on the device, and a connection never fails.
        public GoogleApiClientBuilder AddApi(Api api) { return this; }

        public GoogleApiClientBuilder AddConnectionCallbacks(IGoogleApiClientConnectionCallbacks listener) { _callbacks.Add(listener); return this; }

        public GoogleApiClientBuilder AddOnConnectionFailedListener(IGoogleApiClientOnConnectionFailedListener listener) { return this; }

        public IGoogleApiClient Build() { return new GoogleApiClient(_callbacks); }
    }

    // The client Build() returns: Connect() reports OnConnected from the main looper.
    public partial class GoogleApiClient : Java.Lang.Object, IGoogleApiClient
    {
        readonly List<IGoogleApiClientConnectionCallbacks> _callbacks;

        internal GoogleApiClient(List<IGoogleApiClientConnectionCallbacks> callbacks) { _callbacks = callbacks; }

        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }

        public void Connect()
        {
            if (IsConnected || IsConnecting)
                return;
            IsConnecting = true;
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                if (!IsConnecting)
                    return;
                IsConnecting = false;
                IsConnected = true;
                foreach (var callback in _callbacks.ToArray())
                    callback.OnConnected(null);
            });
        }

        public void Disconnect()
        {
            IsConnecting = false;
            IsConnected = false;
        }
    }
}
