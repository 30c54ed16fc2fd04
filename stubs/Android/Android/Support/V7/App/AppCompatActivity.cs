// Stand-in for the Android Support library v7 (Android.Support.V7.App): AppCompatActivity with its support action
// bar (the title, the home-as-up and icon settings, shown or hidden; a Toolbar set as the action bar shows the
// title), and ActionBarDrawerToggle, which opens and closes the start drawer when the home item is selected.
using System;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Widget;

namespace Android.Support.V7.App
{
    using View = Android.Views.View;

    public partial class AppCompatActivity : FragmentActivity
    {
        private ActionBar _supportActionBar;

        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar
        {
            get { return _supportActionBar ?? (_supportActionBar = new ActionBar(null)); }
        }

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            var bar = new ActionBar(toolbar);
            if (_supportActionBar != null && _supportActionBar.Title != null) bar.Title = _supportActionBar.Title;
            _supportActionBar = bar;
        }
    }

    public partial class ActionBar : Java.Lang.Object
    {
        private readonly Android.Support.V7.Widget.Toolbar _toolbar;
        private string _title;

        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            _toolbar = toolbar;
            IsShowing = true;
        }

        public string Title
        {
            get { return _toolbar != null ? _toolbar.Title : _title; }
            set { if (_toolbar != null) _toolbar.Title = value; else _title = value; }
        }

        public bool IsShowing { get; private set; }

        // Whether the home item shows as "up", and is enabled; the icon beside the title.
        internal bool DisplayHomeAsUp { get; private set; }
        internal bool HomeButtonEnabled { get; private set; }
        internal Android.Graphics.Drawables.Drawable Icon { get; private set; }

        public void Hide()
        {
            IsShowing = false;
            if (_toolbar != null) _toolbar.Visibility = Android.Views.ViewStates.Gone;
        }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { DisplayHomeAsUp = showHomeAsUp; }

        public void SetHomeButtonEnabled(bool enabled) { HomeButtonEnabled = enabled; }

        public void SetIcon(Android.Graphics.Drawables.Drawable icon) { Icon = icon; }
    }

    public partial class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener
    {
        private readonly DrawerLayout _drawerLayout;

        public ActionBarDrawerToggle(Android.App.Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _drawerLayout = drawerLayout;
        }

        // The indicator follows the drawer; nothing is drawn.
        public void SyncState() { }

        public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { SyncState(); }

        public bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            if (item == null || item.ItemId != Android.Resource.Id.Home) return false;
            if (_drawerLayout.IsDrawerOpen(Android.Support.V4.View.GravityCompat.Start))
                _drawerLayout.CloseDrawer(Android.Support.V4.View.GravityCompat.Start);
            else
                _drawerLayout.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);
            return true;
        }

        public void OnDrawerOpened(View drawerView) { }
        public void OnDrawerClosed(View drawerView) { }
    }
}
