// Stand-in for the Android Support Custom Tabs library (Android.Support.CustomTabs): a custom tab is the browser's
// ACTION_VIEW intent, started like any other outgoing intent (the device records it).
using Android.Content;

namespace Android.Support.CustomTabs
{
    public sealed partial class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent(Intent intent) { IntentObject = intent; }

        public Intent IntentObject { get; private set; }

        public void LaunchUrl(Android.App.Activity context, Android.Net.Uri url)
        {
            IntentObject.SetData(url);
            context.StartActivity(IntentObject);
        }

        public sealed partial class Builder : Java.Lang.Object
        {
            private readonly Intent _intent = new Intent(Intent.ActionView);

            // The toolbar colour goes with the intent, as the browser reads it.
            public Builder SetToolbarColor(int color)
            {
                _intent.PutExtra("android.support.customtabs.extra.TOOLBAR_COLOR", color);
                return this;
            }

            public CustomTabsIntent Build() { return new CustomTabsIntent(_intent); }
        }
    }
}
