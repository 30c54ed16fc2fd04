using System;
using Android.App;
using Android.Content;
using Android.Support.CustomTabs;

namespace Frontend
{
    /// <summary>
    /// Helper that opens a URL in a Chrome Custom Tab when possible,
    /// with a fallback to opening it another way.
    /// </summary>
    public class CustomTabActivityHelper : ICustomTabActivityHelper
    {
        /**
  * Opens the URL on a Custom Tab if possible. Otherwise fallsback to opening it on a WebView.
  *
  * @param activity The host activity.
  * @param uri the Uri to be opened.
  * @param color the toolbar color of the Custom Tab.
  * @param fallback a CustomTabFallback to be used if Custom Tabs is not available.
  */
        public void OpenCustomTab(Activity activity, Android.Net.Uri uri, int color, ICustomTabFallback fallback = null)
        {
            // Any failure while building or launching the tab drops to the catch below, which uses
            // the fallback.
            try
            {
                var apiCompare = (int)Android.OS.Build.VERSION.SdkInt;
                // Custom Tabs are used only from API 21 up. Older devices go straight to the
                // fallback.
                if (apiCompare >= 21)
                {
                    if (PackageName == null)
                    {
                        // With a null fallback nothing opens and no error is raised.
                        if (fallback != null)
                            fallback.OpenUri(activity, uri);
                    }
                    else
                    {

                        var builder = new CustomTabsIntent.Builder();
                        builder.SetToolbarColor(color);
                        var customTabsIntent = builder.Build();
                        customTabsIntent.IntentObject.SetPackage(PackageName);
                        // NoHistory keeps the tab out of the back stack once the user leaves it.
                        customTabsIntent.IntentObject.AddFlags(ActivityFlags.NoHistory);
                        customTabsIntent.LaunchUrl(activity, uri);
                    }
                }
                else
                {
                    fallback?.OpenUri(activity, uri);
                }
            }
            catch (Exception)
            {
                fallback?.OpenUri(activity, uri);
            }
        }

        public string PackageName { get; private set; }
    }

    /// <summary>
    /// Placeholders for the custom-tab helper's contracts; nothing in the app uses the helper.
    /// </summary>
    public interface ICustomTabActivityHelper
    {
    }

    public interface ICustomTabFallback
    {
        void OpenUri(Activity activity, Android.Net.Uri uri);
    }
}
