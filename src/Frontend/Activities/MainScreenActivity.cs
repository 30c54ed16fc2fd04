/*
 * Hosts the app's main screen: a two-column RecyclerView of cards inside a navigation drawer,
 * filled from the backend. OnCreate configures the list, caps the recycled-view pool for each card
 * layout, and pre-creates view holders for up to the first 30 cards so that early scrolling reuses
 * them. OnStart handles the entry type passed by the previous screen and refreshes the adapter.
 * OnResume restarts the engine if it is not running; otherwise it registers for push messages and
 * notifies the backend. OnContentUpdated refreshes the list, optionally targeting one card, when a
 * matching update arrives.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Net;
using Android.Util;
using Android.Views;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.UserInterface;
using PushSharp.Client;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Frontend.Helpers;
using ZendaRia.Frontend.Helpers;
using Java.Lang;
using Exception = Java.Lang.Exception;

using Android.Gms.Common;
using BackendLibrary.Utils.i18n;
using Fragment = Android.App.Fragment;
using Android.Support.V7.Widget;

using Environment = Android.OS.Environment;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using Context = Android.Content.Context;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait, Exported = true)]
    public class MainScreenActivity : BaseActivity
    {
        MainScreenAdapter _mainScreenListAdapter;
        TextView _pointsAmount;
        RecyclerView _mainScreenList;
        private Bitmap _bonuscardViewBitmap;
        private int _bonuscardViewPosition;

        private DrawerLayout _mDrawerLayout;
        private ActionBarDrawerToggle _mDrawerToggle;
        
        /// <summary>
        /// Read from the "SCREEN_ENTRING_TYPE" extra in OnStart and reset to Default there after
        /// use.
        /// </summary>
        EntringType _entringType = EntringType.Default;

        /// <summary>
        /// Passed between screens as the integer value of that extra.
        /// </summary>
        public enum EntringType
        {
            Default,
            FromSpecialCardValidationScreen,
            FromCardValidationScreen
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Android.Util.Log.Error("[IPL]", "Continue executing OnCreate()");
            SetContentView(Resource.Layout.MainScreen);
            _showPointsAction = true;

            _mainScreenList = FindViewById<RecyclerView>(Resource.Id.MainScreenList);
            _mainScreenListAdapter = new MainScreenAdapter();
            // Stable ids let the RecyclerView match items across adapter updates.
            _mainScreenListAdapter.HasStableIds = true;

            // Tells the RecyclerView that its own size does not depend on the adapter contents, so
            // content changes do not relayout the list view itself.
            _mainScreenList.HasFixedSize = true;

            // Sets a limit for each view type on how many recycled holders the pool keeps; extra
            // holders beyond that limit are discarded. For example, at most one stamp widget is
            // kept but up to 30 bonus cards. These limits also cap how many pre-created holders
            // from the loop below survive.
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.PointsWidgetStampLayoutCardId, 1);
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.PointsWidgetBarCodeLayoutCardId, 1);
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.PointsWidgetFramedStampCardCodeLayoutCardId, 10);
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.PointsWidgetNiceStampCardCodeLayoutCardId, 4);
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.PointsWidgetStampCardCodeLayoutCardId, 10);
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.DiscountCardId, 16);
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.LikeFacebookCardId, 30);
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.BonusCardId, 30);
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.PhotoCardId, 30);
            _mainScreenList.GetRecycledViewPool().SetMaxRecycledViews(FrontendAppCompat.SocialPhotoCardId, 1);

            _mainScreenList.SetAdapter(_mainScreenListAdapter);
            // Two spans per row. The lookup built from the adapter decides how many spans each
            // card takes.
            var gridLayoutManager = new MyGridLayoutManager(this, 2);
            gridLayoutManager.SetSpanSizeLookup(new ApplicationCardsSpanSizeLookup(_mainScreenListAdapter));
            _mainScreenList.SetLayoutManager(gridLayoutManager);

            _mainScreenList.AddItemDecoration(new ApplicationCardsItemDecorator(this));

            _mDrawerLayout = FindViewById<DrawerLayout> (Resource.Id.drawer_layout);
            // The open and close descriptions use the same string resource.
            _mDrawerToggle = new ActionBarDrawerToggle(this, _mDrawerLayout, Resource.String.openDrawer, Resource.String.openDrawer);
            _mDrawerLayout.SetDrawerListener(_mDrawerToggle);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.Title = LpBackend.Instance.ApplicationName;
            var logoDrawable = (Resources.GetDrawable(Resource.Drawable.cropped_appicon)) as BitmapDrawable;
            // The main background drawable is used only when the cropped app icon loads as a
            // bitmap taller than 2 pixels. Otherwise the list uses the drawer background colour.
            if (logoDrawable != null && logoDrawable.Bitmap.Height > 2)
            {
                _mainScreenList.SetBackgroundResource(Resource.Drawable.BackgroundMain);
            }
            else
            {
                _mainScreenList.SetBackgroundResource(Resource.Color.DrawerBackground);
            }
            // Pre-creates holders for up to the first 30 cards, so the pool already contains views
            // when the list first lays out.
            var elementsForPrecaching = LpBackend.Instance.GetMainScreenCards().Take(30);

            // Used heap in kilobytes before pre-creation. It is compared with the value after the
            // loop to log how much memory the holders took.
            var startMemory =  (int)((Runtime.GetRuntime().TotalMemory() - Runtime.GetRuntime().FreeMemory()) / 1024);

            foreach (IMainScreenElement element in elementsForPrecaching)
            {
                RecyclerView.ViewHolder _viewHolder = null;
                int viewId = _mainScreenListAdapter.GetViewIdByMainScreenElementType(element.GetScreenCardType(ApplicationScreenType.MainScreen));
                // Card types without a matching layout return -1 and are skipped.
                if (viewId != -1)
                {
                    _viewHolder = _mainScreenListAdapter.CreateViewHolder(_mainScreenList, viewId);
                    _mainScreenList.GetRecycledViewPool().PutRecycledView(_viewHolder);
                }
            }

            var endMemory =  (int)((Runtime.GetRuntime().TotalMemory() - Runtime.GetRuntime().FreeMemory()) / 1024);
            Android.Util.Log.Debug("[XX]", (endMemory - startMemory) + " kb of ram used, and for all " + endMemory);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            Android.Util.Log.Error("[IPL]", "Continue executing OnPostCreate()");
            // Syncs the drawer indicator with the drawer's open state after the activity has
            // restored it.
            _mDrawerToggle.SyncState();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            _mDrawerToggle.OnConfigurationChanged(newConfig);
        }

        public override bool OnOptionsItemSelected (Android.Views.IMenuItem item) {

            // The drawer toggle handles the Home button first, opening or closing the drawer.
            if (_mDrawerToggle.OnOptionsItemSelected(item))
            {
                return true;
            }
            return base.OnOptionsItemSelected (item);
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            base.OnNewIntent(intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            Android.Util.Log.Error("[IPL]", "Continue executing OnPostCreate()");
            // The entry type comes from the activity's intent; a missing extra means Default.
            _entringType = (EntringType)Intent.GetIntExtra("SCREEN_ENTRING_TYPE", (int)EntringType.Default);
            switch (_entringType)
            {
                case EntringType.FromSpecialCardValidationScreen:
                    {
                        // Only a return from the special card validation screen notifies the
                        // backend. The other validation screen is treated the same as Default.
                        LpBackend.Instance.OnExitFromBonusCardValidationScreen();
                        break;
                    }
                case EntringType.FromCardValidationScreen:
                    {
                        break;
                    }
            }
            _entringType = EntringType.Default;
            // Refreshes the list on every start, with -1 passed as the position.
            _mainScreenListAdapter.Update(-1);
        }

        /// <summary>
        /// Acts only on update types 102 and 103. Any other value, a null bundle, or a bundle
        /// without "UPDATE_TYPE" returns at once, so the call from OnResume with null returns
        /// immediately. If the bundle names a card the adapter has not loaded, nothing is
        /// refreshed. For type 103, the position is the index of the main screen card whose Id
        /// matches, or -1 if none does. For example, a 103 update for the card at index 4 passes 4
        /// to Update.
        /// </summary>
        protected override void OnContentUpdated (Bundle bundle)
        {
            // The base handler always receives null rather than the bundle passed in.
            base.OnContentUpdated (null);
            int updateType = -1;
            if (bundle != null && bundle.ContainsKey("UPDATE_TYPE"))
            {
                updateType = bundle.GetInt("UPDATE_TYPE");
            }

            if (updateType != 102 && updateType != 103)
            {
                return;
            }
            // When the key is absent, Bundle.GetInt returns 0, and the check below lets the update
            // through because the key is missing.
            int cardId = bundle.GetInt("CARD_ID");
            if (bundle != null && bundle.ContainsKey("CARD_ID") &&
                !_mainScreenListAdapter.LoadedCardIds.Contains(cardId))
            {
                return;
            }
                
            int scrollToPosition = -1;
            if (updateType == 103)
            {
                scrollToPosition =
                    LpBackend.Instance.GetMainScreenCards()
                        .FindIndex(element => element is AbstractCard && (element as AbstractCard).Id == cardId);
            }
            _mainScreenListAdapter.Update(scrollToPosition);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Without a running engine, the activity finishes and restarts the engine, returning
            // before any of the backend calls below.
            if (!Engine.IsRunning())
            {
                Finish();
                Engine.Instance.Restart();
                return;
            }
            GCMRegisterIfNeeded();
            GetKeyHash();
            LpFrontend.CurrentScreenType = ApplicationScreenType.MainScreen;
            LpBackend.Instance.OnMainScreenOpened();
            SupportActionBar.Title = LpBackend.Instance.ApplicationName;
            OnContentUpdated (null);
            LpFrontend.DumpMemory();
        }

        public void ScrollToTop()
        {
            _mainScreenList.ScrollToPosition(0);
        }

        /// <summary>
        /// Registers for push messages only after every check passes. It skips one fixed device id,
        /// requires the Google services framework package and available Google Play services, and
        /// stops if the device or manifest check throws. With no stored registration id, it
        /// subscribes using the sender ids. With an id but no device token in the backend, it
        /// passes the id to the backend as the token. Registration errors are logged, not rethrown.
        /// </summary>
        public void GCMRegisterIfNeeded()
        {
            // Returns early for this one device id value, so no push registration is attempted for
            // it.
            if (LpBackend.Instance.PlatformConfiguration.DeviceId.Equals("000000000000000"))
            {
                return;
            }
            try
            {
                if (!IsPackageInstalled("com.google.android.gsf") ||
                    GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) != ConnectionResult.Success)
                {
                    LpLogger.LOG_W("Google Play Services are not installed on device. Push service will not work.");
                    return;
                }
                //check if device is compatible via device and application AndroidManifest.xml configuration
                PushClient.CheckDevice(this);
                PushClient.CheckManifest(this);
            }
            catch (Java.Lang.Exception e)
            {
                LpLogger.LOG_W ("Got an error trying to check weither is device compatible with GCM Service. " + e);
                return;
            }
            string regId = PushClient.GetRegistrationId(this);

            if (string.IsNullOrEmpty(regId))
            {
                try
                {
                    //subscribe to GCM service
                    PushClient.Register(this, PushHandlerBroadcastReceiver.SENDER_IDS);
                }
                catch (Java.Lang.Exception e)
                {
                    LpLogger.LOG_W("Can't subscribe to push service because of error: " + e.ToString());
                }
            }
            else if (string.IsNullOrEmpty(LpBackend.Instance.DeviceToken))
            {
                LpBackend.Instance.SetDeviceToken(regId); 
            }
        }

        /// <summary>
        /// Grid layout manager that turns off predictive item animations. The IntPtr constructor is
        /// the one Xamarin uses to wrap an existing Java instance.
        /// </summary>
        class MyGridLayoutManager : GridLayoutManager
        {
            protected MyGridLayoutManager(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public MyGridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, spanCount, orientation, reverseLayout)
            {
            }

            public MyGridLayoutManager(Context context, int spanCount) : base(context, spanCount)
            {
            }

            public MyGridLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
            {
            }

            /// <summary>
            /// Returning false makes the RecyclerView skip the pre-layout pass used for predictive
            /// animations.
            /// </summary>
            public override bool SupportsPredictiveItemAnimations()
            {
                return false;
            }
        }
    }
}
