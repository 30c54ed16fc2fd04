// Stand-in for the Android Support library v4 (Android.Support.V4.App.NotificationCompat, NotificationManagerCompat,
// TaskStackBuilder): a builder that makes the platform Notification (texts in its extras, icon, content intent),
// posted through the platform NotificationManager, and a task stack of an activity's parents and the activity.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Support.V4.App
{
    public partial class NotificationCompat : Java.Lang.Object
    {
        public const string ExtraBigText = "android.bigText";
        public const string ExtraSummaryText = "android.summaryText";

        public abstract partial class Style : Java.Lang.Object
        {
            internal abstract void Apply(Bundle extras);
        }

        public partial class BigTextStyle : Style
        {
            private string _bigText;

            public BigTextStyle BigText(string cs) { _bigText = cs; return this; }

            internal override void Apply(Bundle extras) { extras.PutString(ExtraBigText, _bigText); }
        }

        public partial class BigPictureStyle : Style
        {
            private string _summaryText;

            // The picture shown when the notification is expanded (not drawn).
            internal Android.Graphics.Bitmap Picture { get; private set; }

            public BigPictureStyle BigPicture(Android.Graphics.Bitmap b) { Picture = b; return this; }

            public BigPictureStyle SetSummaryText(string cs) { _summaryText = cs; return this; }

            /// <summary>
            /// Only the summary goes into the extras; Android also stores the picture there
            /// (android.picture).
            /// </summary>
            internal override void Apply(Bundle extras) { extras.PutString(ExtraSummaryText, _summaryText); }
        }

        public partial class Builder : Java.Lang.Object
        {
            private string _title, _text;
            private int _smallIcon;
            private PendingIntent _contentIntent;
            private Style _style;

            public Builder(Context context) { }

            // What the status bar would show beside the texts (kept, not drawn).
            internal bool AutoCancel { get; private set; }
            internal int Color { get; private set; }
            internal Android.Graphics.Bitmap LargeIcon { get; private set; }
            internal Android.Net.Uri Sound { get; private set; }

            public Builder SetContentTitle(string title) { _title = title; return this; }
            public Builder SetContentText(string text) { _text = text; return this; }
            public Builder SetSmallIcon(int icon) { _smallIcon = icon; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _contentIntent = intent; return this; }
            public Builder SetStyle(Style style) { _style = style; return this; }
            public Builder SetAutoCancel(bool autoCancel) { AutoCancel = autoCancel; return this; }
            public Builder SetColor(int argb) { Color = argb; return this; }
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) { LargeIcon = icon; return this; }
            public Builder SetSound(Android.Net.Uri sound) { Sound = sound; return this; }

            public Notification Build()
            {
                // AutoCancel, Color, LargeIcon and Sound stay on the builder; Android puts them on
                // the notification as the auto-cancel flag, color, large icon and sound.
                var notification = new Notification { Icon = _smallIcon, ContentIntent = _contentIntent };
                notification.Extras.PutString(Notification.ExtraTitle, _title);
                notification.Extras.PutString(Notification.ExtraText, _text);
                if (_style != null) _style.Apply(notification.Extras);
                return notification;
            }
        }
    }

    public sealed partial class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly NotificationManager _manager;

        private NotificationManagerCompat(NotificationManager manager) { _manager = manager; }

        public static NotificationManagerCompat From(Context context)
        {
            return new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));
        }

        public void Notify(int id, Notification notification) { _manager.Notify(id, notification); }
    }

    public sealed partial class TaskStackBuilder : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly List<Intent> _intents = new List<Intent>();

        private TaskStackBuilder(Context context) { _context = context; }

        public static TaskStackBuilder Create(Context context) { return new TaskStackBuilder(context); }

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            _intents.Add(nextIntent);
            return this;
        }

        // The activity's declared parent (ParentActivity, or the android.support.PARENT_ACTIVITY meta-data), its
        // parent's, and so on, put below whatever comes next.
        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass)
        {
            int at = _intents.Count;
            var type = sourceActivityClass.Type;
            while ((type = ParentOf(type)) != null)
                _intents.Insert(at, new Intent(_context, type));
            return this;
        }

        private Type ParentOf(Type activity)
        {
            foreach (ActivityAttribute a in activity.GetCustomAttributes(typeof(ActivityAttribute), false))
                if (a.ParentActivity != null) return a.ParentActivity;
            foreach (MetaDataAttribute m in activity.GetCustomAttributes(typeof(MetaDataAttribute), false))
                if (m.Name == "android.support.PARENT_ACTIVITY")
                    return new Intent().SetComponent(new ComponentName(_context.PackageName, m.Value)).ComponentType;
            return null;
        }

        public PendingIntent GetPendingIntent(int requestCode, int flags)
        {
            // Android throws when no intents were added and marks the first intent to start a new,
            // cleared task; this stub does neither.
            return PendingIntent.GetActivities(_context, requestCode, _intents.ToArray(), (PendingIntentFlags)flags);
        }
    }
}
