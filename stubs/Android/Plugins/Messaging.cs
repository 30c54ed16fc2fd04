// Stand-in for the Messaging plugin (Lotz.Xam.Messaging): an e-mail leaves the app as an ACTION_SEND intent that
// the device records.
using System;
using Android.Content;
using Lotz.Xam.Messaging.Abstractions;

namespace Lotz.Xam.Messaging.Abstractions
{
    public partial interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(string to, string subject, string message);
    }
}

namespace Lotz.Xam.Messaging
{
    public static partial class MessagingPlugin
    {
        public static IEmailTask EmailMessenger { get; } = new EmailMessageTask();

        sealed class EmailMessageTask : IEmailTask
        {
            public bool CanSendEmail { get { return true; } }

            public void SendEmail(string to, string subject, string message)
            {
                var intent = new Intent(Intent.ActionSend);
                intent.SetType("message/rfc822");
                intent.PutExtra("android.intent.extra.EMAIL", to);
                intent.PutExtra("android.intent.extra.SUBJECT", subject);
                intent.PutExtra(Intent.ExtraText, message);
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
        }
    }
}
