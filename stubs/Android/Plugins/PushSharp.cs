// Stand-in for PushSharp's Android client (PushSharp.Client): GCM registration and push delivery. As on a phone,
// GCM's broadcasts (REGISTRATION, RECEIVE) go to the app's receiver, which hands them to its service; the device
// gives out a generated registration id and hands in push messages as JSON objects.
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.OS;

namespace PushSharp.Client
{
    public static partial class PushClient
    {
        internal const string ActionRegistration = "com.google.android.c2dm.intent.REGISTRATION";
        internal const string ActionReceive = "com.google.android.c2dm.intent.RECEIVE";
        internal const string ExtraRegistrationId = "registration_id";

        static string _registrationId;

        // The device has Google services framework, so GCM is there.
        public static void CheckDevice(Context context) { }

        // The app must declare a receiver for GCM's messages.
        public static void CheckManifest(Context context)
        {
            var receiver = ActivityThread.AppAssembly == null ? null : ActivityThread.AppAssembly.GetTypes().FirstOrDefault(t =>
                typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions != null && f.Actions.Contains(ActionReceive)));
            if (receiver == null)
                throw new Java.Lang.IllegalStateException("No receiver for " + ActionReceive + " is declared");
        }

        public static string GetRegistrationId(Context context) { return _registrationId ?? ""; }

        // GCM answers with a REGISTRATION broadcast carrying the new registration id.
        public static void Register(Context context, params string[] senderIds)
        {
            var intent = new Intent(ActionRegistration);
            intent.PutExtra(ExtraRegistrationId, "gcm-" + Guid.NewGuid().ToString("N"));
            ActivityThread.Post(() =>
            {
                _registrationId = intent.GetStringExtra(ExtraRegistrationId);
                ActivityThread.SendBroadcast(intent);
            });
        }

        // Device: a push message arrives. Each member of the JSON object becomes a string extra of GCM's RECEIVE
        // broadcast, which the app's receiver hands to its service's OnMessage on the main looper.
        public static void ReceiveMessage(string json)
        {
            var intent = new Intent(ActionReceive);
            using (var document = JsonDocument.Parse(json))
            {
                foreach (var member in document.RootElement.EnumerateObject())
                {
                    var value = member.Value.ValueKind == JsonValueKind.String ? member.Value.GetString() : member.Value.GetRawText();
                    intent.PutExtra(member.Name, value);
                }
            }
            ActivityThread.SendBroadcast(intent);
        }
    }

    public abstract partial class PushHandlerBroadcastReceiverBase<TService> : BroadcastReceiver
        where TService : PushHandlerServiceBase
    {
        // Hands GCM's broadcast to a new instance of the app's service.
        public override void OnReceive(Context context, Intent intent)
        {
            var service = (PushHandlerServiceBase)Activator.CreateInstance(typeof(TService));
            service.HandleIntent(context, intent);
        }
    }

    public abstract partial class PushHandlerServiceBase : IntentService
    {
        protected PushHandlerServiceBase(params string[] senderIds) { SenderIds = senderIds; }

        public string[] SenderIds { get; private set; }

        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnError(Context context, string errorId);

        // True: GCM retries later.
        protected virtual bool OnRecoverableError(Context context, string errorId) { return true; }

        protected override void OnHandleIntent(Intent intent) { HandleIntent(this, intent); }

        internal void HandleIntent(Context context, Intent intent)
        {
            if (intent.Action == PushClient.ActionRegistration)
            {
                OnRegistered(context, intent.GetStringExtra(PushClient.ExtraRegistrationId));
            }
            else if (intent.Action == PushClient.ActionReceive)
            {
                OnMessage(context, intent);
            }
        }
    }
}
