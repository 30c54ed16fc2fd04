/*
 * Runs a three-page gift certificate purchase flow in a view pager: image choice, item choice,
 * then the form. The PageType ordinals double as pager positions, so the adapter, the screen-type
 * mapping and back navigation all depend on that enum order. The chosen image, gift and email are
 * kept on the activity as public properties, so they persist while pages are created and
 * destroyed. Back and Up step the pager back one page before leaving. A new intent can jump to a
 * page by ordinal and can replace the stored email. Content updates are forwarded to the images
 * page through a weak reference.
 */
#region Using Statements
using System;
using Android.OS;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4;
using Android.Support.V4.App;
using Android.Support.V4.View;
using BackendLibrary;
using Frontend.Customviews;
using Frontend.Fragments;
using Frontend.Helpers;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;

#endregion

namespace Frontend.Activities
{
    /// <summary>
    /// SingleTop means a relaunch while this activity is already on top is delivered to OnNewIntent
    /// rather than creating a second instance.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class GiftCertificateActivity : BaseActivity
    {
        #region Public Enums
        /// <summary>
        /// Values must stay consecutive from zero in flow order, because pager positions are cast
        /// to and from this enum and back navigation subtracts one.
        /// </summary>
        public enum PageType
        {
            ImagesScreen,
            ItemScreen,
            FormScreen
        }
        #endregion

        #region Private Attributes

        private GiftCertificateImage _selectedCertificateImage;
        private GiftCertificateItem _selectedCertificateGift;
        private string _selectedEmail;

        private ViewPager _viewPager;
        private CertificatePurchasePagerAdapter _certificatePurchasePagerAdapter;

        /// <summary>
        /// Held weakly so that this registration does not keep an images fragment alive after the
        /// pager releases it.
        /// </summary>
        WeakReference<GiftCertificateImagesFragment> _fragmentReference;

        #endregion

        #region Lifecycle Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.gift_certificate_layout);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = I18N.PRESENT_TO_FRIEND;

            _showPointsAction = false;

            _certificatePurchasePagerAdapter = new CertificatePurchasePagerAdapter (this.SupportFragmentManager);
            _viewPager = FindViewById<ViewPager>(Resource.Id.gift_certificate_view_pager);
            _viewPager.Adapter = _certificatePurchasePagerAdapter;

			// The background depends on the delimiter asset. A bitmap taller than 2 px, for
			// example 3 px, gives the padded top-menu background. A bitmap of 2 px or less, or a
			// drawable that is not a BitmapDrawable (the cast then yields null), gives transparent
			// white.
			var backgroundInnerDrawable = this.Resources.GetDrawable (Resource.Drawable.profile_delimiter_line) as BitmapDrawable;
			if (backgroundInnerDrawable != null &&
			    backgroundInnerDrawable.Bitmap.Height > 2) {
				FindViewById<ViewGroup> (Resource.Id.gift_certificate_holder).SetBackgroundResource(Resource.Drawable.topmenu_4_padding);
			} else {
				FindViewById<ViewGroup> (Resource.Id.gift_certificate_holder).SetBackgroundResource(Resource.Color.LpTransparentWhite);
			}
        }

        /// <summary>
        /// Position 0 reports images and 1 reports item; any other position, including 2, reports
        /// the form screen.
        /// </summary>
        public override ApplicationScreenType GetCurrentScreenType()
        {
            if (_viewPager.CurrentItem == (int)PageType.ImagesScreen)
            {
                return ApplicationScreenType.GiftCertificateImagesScreen;
            }
            else if (_viewPager.CurrentItem == (int)PageType.ItemScreen)
            {
                return ApplicationScreenType.GiftCertificateItemScreen;
            }
            else
            {
                return ApplicationScreenType.GiftCertificateFormScreen;
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // The ordinal is read before the extras and defaults to -1 when absent; it is applied
            // after the email has been updated.
            int screenTypeOrdinal = intent.GetIntExtra("SCREEN_TYPE", -1);

            // The email is replaced only when the bundle exists and contains EMAIL; otherwise the
            // previously stored email is kept.
            if (intent.HasExtra("GIFT_CERTIFICATE_PARAMS"))
            {
                var paramBundle = intent.GetBundleExtra("GIFT_CERTIFICATE_PARAMS");
                if (paramBundle.ContainsKey("EMAIL"))
                {
                    _selectedEmail = paramBundle.GetString("EMAIL");
                }
            }
            
            // The ordinal selects the page directly; for example, 2 opens the form page.
            _viewPager.CurrentItem = screenTypeOrdinal;
        }

        /// <summary>
        /// Leaves the activity only when already on the first page; otherwise it moves back one
        /// page.
        /// </summary>
        public override void OnBackPressed()
        {
            if (NavigateViewPagerBack() == false)
            {
                base.OnBackPressed();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The Up button behaves like Back, but it calls Finish directly instead of the
                // base back handling.
                case Android.Resource.Id.Home:
                    if (NavigateViewPagerBack() == false)
                    {
                        Finish();
                    }
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Forwarded only while the images page is current and its fragment is still alive; if the
        /// target has been collected, the update is dropped.
        /// </summary>
        protected override void OnContentUpdated(Bundle bundle)
        {
            if (_viewPager.CurrentItem == (int)PageType.ImagesScreen && _fragmentReference != null)
            {
                GiftCertificateImagesFragment fragment;
                _fragmentReference.TryGetTarget(out fragment);
                if (fragment != null) {
                    fragment.OnContentUpdated ();
                }
            }
        }

        #endregion

        #region Public Properties
        
        public GiftCertificateImage SelectedCertificateImage
        {
            get { return _selectedCertificateImage; }
            set { _selectedCertificateImage = value; }
        }
        
        public GiftCertificateItem SelectedCertificateGift
        {
            get { return _selectedCertificateGift; }
            set { _selectedCertificateGift = value; }
        }

        public string SelectedEmail
        {
            get { return _selectedEmail; }
            set { _selectedEmail = value; }
        }

        #endregion
        #region Utility Methods

        /// <summary>
        /// Moves back one position and returns true, for example from form (2) to item (1). It
        /// returns false at images (0), which tells callers to leave the activity.
        /// </summary>
        private bool NavigateViewPagerBack()
        {
            if (_viewPager.CurrentItem != (int)PageType.ImagesScreen)
            {
                _viewPager.CurrentItem = _viewPager.CurrentItem - 1;
                return true;
            }
            return false;
        }

        public WeakReference<GiftCertificateImagesFragment> FragmentReference
        {
            get
            {
                return _fragmentReference;
            }

            set
            {
                _fragmentReference = value;
            }
        }

        #endregion

        #region Custom Classes

        /// <summary>
        /// Creates page fragments on demand from their position; a state adapter may destroy
        /// off-screen pages and recreate them later.
        /// </summary>
        class CertificatePurchasePagerAdapter : FragmentStatePagerAdapter
        {
            public CertificatePurchasePagerAdapter(Android.Support.V4.App.FragmentManager fm) : base(fm)
            {
            }

            public override int Count
            {
                get
                {
                    // Count follows the number of PageType values, currently 3, so a new page
                    // needs both an enum value and a GetItem case.
                    return Enum.GetValues (typeof(PageType)).Length;
                }
            }

            public override Android.Support.V4.App.Fragment GetItem(int position)
            {
                switch ((PageType)position)
                {
                    // Any position without a matching case also falls through to a fresh images
                    // fragment.
                    case PageType.ImagesScreen:
                    default:
                        return new GiftCertificateImagesFragment();
                    case PageType.ItemScreen:
                        return new GiftCertificateItemFragment();
                    case PageType.FormScreen:
                        return new GiftCertificateFormFragment();
                }
            }
        }
        #endregion
    }
}
