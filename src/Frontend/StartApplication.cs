using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using BackendLibrary;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.LogFolder;
using Frontend.Activities;

namespace Frontend
{
    [Activity(Label = "Partner", Theme = "@style/SyveTorTheme.Launcher", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryLauncher, Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "syvetor", DataHost = "com.syvetor.partner.briralio")]
    public class StartApplication : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            LpFrontend.Context = this;

            LpFrontend.CurrentScreenType = ApplicationScreenType.LoadingScreen;

            SetContentView(Resource.Layout.loading_screen);

            LpLogger.LOG_I(LpFrontend.GetTextForLoggingTasks(this, "OnCreate"));
            Android.Util.Log.Error("[IPL]", LpFrontend.GetTextForLoggingTasks(this, "OnCreate"));
        }

        protected override void OnResume()
        {
            base.OnResume();

            var intent = new Intent(this, typeof(StartActivity));
            intent.PutExtra("FLAG_START_APPLICATION", true);

#if !DEBUG
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledExceptionRaiser;
#endif

            StartActivity(intent);
        }

        private void AndroidEnvironmentOnUnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs raiseThrowableEventArgs)
        {
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironmentOnUnhandledExceptionRaiser;

            LpUnhandledExceptionHandler.StartLpUnhandledExceptionHandler(sender, raiseThrowableEventArgs.Exception.Source,
                                                                            raiseThrowableEventArgs.Exception.ToString());
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            LpLogger.LOG_I(LpFrontend.GetTextForLoggingTasks(this, "OnNewIntent"));
            Android.Util.Log.Error("[IPL]", LpFrontend.GetTextForLoggingTasks(this, "OnNewIntent"));
        }
    }
}
