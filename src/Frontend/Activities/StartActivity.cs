/*
 * Launcher activity that shows a loading screen and dispatches application start, exit or restart
 * according to boolean flags in its intent. The flags are handled in OnStart and removed after
 * use, so a later OnStart without a flag falls through to closing the application and finishing,
 * unless the minimize dialog is showing. Leaving the activity, pressing Back, or finding the main
 * screen already active all go through OnBackPressed, which tells the backend the application
 * closed. Backend progress reaches the progress bar through OnProgressBarUpdated.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Utils;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Geofence.Plugin.Service;
using Android.Gms.Common;
using BackendLibrary.LogFolder;
using Log = Android.Util.Log;
using Frontend;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme.Launcher",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class StartActivity : BaseActivity
    {
        ProgressBar _progressBar;

        protected override void OnCreate(Bundle sis)
        {
            base.OnCreate(sis);

            // Registered as the frontend context before anything else, so backend callbacks made
            // during start have an activity to work with.
            LpFrontend.Context = this;

            LpFrontend.CurrentScreenType = ApplicationScreenType.LoadingScreen;

            SetContentView(Resource.Layout.LoadingView);

            // Keeps the screen on while loading so the device does not sleep in the middle of
            // startup.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn);

            SupportActionBar.Hide();
            _progressBar = (ProgressBar) FindViewById(Resource.Id.LoadingViewProgressBar);

        }

        protected override void OnStart()
        {
            LpFrontend.LogTasksAndBackStackStatistics(this, "OnStart()");
            Log.Error("[IPL]", "StartActivity - OnStart()");

            base.OnStart();

            try
            {
                if (Intent.GetBooleanExtra("FLAG_START_APPLICATION", false))
                {
                    // A still-running engine is closed first so that OnApplicationStarted begins
                    // from a fresh state.
                    if (LpBackend.IsEngineRunning())
                    {
                        Log.Error("[IPL]", "Ololo Engine still running!");
                        LpBackend.Instance.OnApplicationClosed();
                    }
                    Log.Error("[IPL]", "FlagStartApplication ");

                    // The flag is removed so that a later OnStart on the same intent does not
                    // repeat startup; the next OnStart then reaches the closing branch unless
                    // another flag is set.
                    Intent.RemoveExtra("FLAG_START_APPLICATION");

                    CancellUnwatchedNotifications();

                    LpBackend.Instance.OnApplicationStarted();

                    // Geofencing needs Google Play Services; without them, startup goes on and
                    // only a warning is logged.
                    if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) == ConnectionResult.Success)
                    {
                        LpApplication.UpdateGeofenceZonesAndInitGeofencing();
                    }
                    else
                    {
                        LpLogger.LOG_W("Can't init or update geofence zones, because Google Play Services are not available.");
                    }
                }
                else if (Intent.GetBooleanExtra("FLAG_EXIT_APPLICATION", false))
                {
                    Log.Error("[IPL]", "FlagExitApplication ");

                    Intent.RemoveExtra("FLAG_EXIT_APPLICATION");
                    LpBackend.Instance.OnApplicationClosed();
                    Finish();
                }
                else if (Intent.GetBooleanExtra("FLAG_RESTART_APPLICATION", false))
                {
                    Log.Error("[IPL]", "FlagRestartApplication ");

                    Intent.RemoveExtra("FLAG_RESTART_APPLICATION");

                    CancellUnwatchedNotifications();
                }
                else if (PreventQuitingOnMinimazeDailogIsShowingNow)
                {
                    Log.Error("[IPL]", "PreventQuitingOnMinimazeDailogIsShowingNow ");
                }
                else
                {
                    LpBackend.Instance.OnApplicationClosed();

                    Finish();
                }
            }
            catch (Exception e)
            {
                // Any failure during dispatch is passed to the application's exception handler
                // instead of crashing the launcher.
                LpUnhandledExceptionHandler.StartLpUnhandledExceptionHandler(null, e.Source, e.ToString());
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Returning false means the options menu is never shown on the loading screen.
            return false;
        }

        /// <summary>
        /// Left empty so that the base class sets up no navigation on this screen.
        /// </summary>
        protected override void InitNavigation()
        {
        }

        protected override void OnResume()
        {
            string activityName = typeof (MainScreenActivity).Name;
            // The activity name is compared as the lower-cased namespace plus the class name, for
            // example "frontend.activities.MainScreenActivity". When the main screen is already
            // active, this launcher closes itself through the Back path.
            if ((typeof (MainScreenActivity).Namespace.ToLower() + "." + activityName).Equals(LpFrontend.ActiveActivity))
            {
                OnBackPressed();
            }
            base.OnResume();
        }

        protected override void OnProgressBarUpdated(int progressValue)
        {
            // Guards against progress updates that arrive before the progress bar has been found.
            if (_progressBar != null)
            {
                
                _progressBar.Progress = progressValue;
            }
        }

        public override void OnBackPressed()
        {
            // Back is ignored while the minimize dialog is shown; otherwise the backend is told
            // the application closed before the activity finishes.
            if (!PreventQuitingOnMinimazeDailogIsShowingNow)
            {
                LpBackend.Instance.OnApplicationClosed();
                base.OnBackPressed();
            }
        }

        protected override void OnUserLeaveHint()
        {
            // Pressing Home or otherwise leaving the app is treated as Back, so the application is
            // closed unless the dialog is showing.
            OnBackPressed();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
        }
    }
}
