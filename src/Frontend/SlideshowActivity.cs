/*
 * Shows the intro slideshow: a pager of fragments with a circle indicator and a single Next button
 * that asks the backend to move on from the loading screen. The button starts disabled and is
 * passed to the fragment adapter.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Fragments;
using Frontend.Helpers;
using System;
using System.IO;
using ViewPagerIndicator;
using Environment = System.Environment;
using Exception = System.Exception;
using File = Java.IO.File;

namespace Frontend
{
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class SlideshowActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);


            // Registers this activity as the current frontend context before any view setup.
            LpFrontend.Context = this;

            SetContentView(Resource.Layout.activity_slideshow);

            SupportActionBar.Hide();

            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.navigationButtons);

            NavigationButtons.SetOneLongAccentButton(I18N.NEXT, (e, a) =>
            {
                LpBackend.Instance.NavigateFromLoadingScreen();
            });

            // The button stays disabled until something else enables it; the adapter holds a
            // reference to it.
            NavigationButtons.SingleNaviButton.Enabled = false;

            var fragmentAdapter = new SlideshowFragmentAdapter(SupportFragmentManager, NavigationButtons.SingleNaviButton);
            var pager = FindViewById<ViewPager>(Resource.Id.slideshow_pager);
            pager.Adapter = fragmentAdapter;
            var indicator = FindViewById<CirclePageIndicator>(Resource.Id.indicator);
            indicator.SetViewPager(pager);
            // Snap makes the indicator jump between pages instead of following the scroll.
            indicator.SetSnap(true);
        }

        public override void OnBackPressed()
        {
            // Back exits the frontend instead of closing just this activity.
            LpFrontend.Exit();
        }
    }
}
