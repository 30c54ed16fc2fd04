/*
 * Shows the tech support page: an icon glyph, the user's public ID, the build version and the last
 * sync timestamp, all read from LpBackend when the activity is created. One long accent button
 * asks the backend to place a call to tech support. The values are not refreshed while the page
 * stays open.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Fragments;
using Frontend.Helpers;
using Javax.Crypto;
using Android.Graphics;
using Android.Views;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ParentActivity = typeof (MainScreenActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.MainScreenActivity")]
    public class TechSupportActivity : BaseActivity
    {
        private TextView _profileIdentifierTitleTextView;
        private TextView _profileIdentifierTextTextView;
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.TechSupportPage);
            SupportActionBar.Title = I18N.NAVIGATION_TECHSUPPORT;
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // NavigationButtons is assigned from this layout before use, because the button setup
            // below relies on it.
            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.NavigationButtonsView);
            NavigationButtons.SetOneLongAccentButton(I18N.CALL_TO_TECHSUPPORT,
                                                     (sender, args) => LpBackend.Instance.MakeCallToTechsupport());

            var techSupportIcon = FindViewById<TextView>(Resource.Id.TechSupportIcon);
            // The typeface is loaded with the icon view's context and applied before the glyph
            // text is set, so the character renders as an icon.
            var iconFonts = FontsLoader.LoadTypeface(techSupportIcon.Context, "icon_fonts.ttf");
            techSupportIcon.SetTypeface(iconFonts, TypefaceStyle.Normal);
            techSupportIcon.Text = "f";

            FindViewById<TextView>(Resource.Id.TableLoginTitle).Text = I18N.INFO_SCREEN_YOUR_ID;
            FindViewById<TextView>(Resource.Id.TableLoginValue).Text = LpBackend.Instance.PublicId.ToString();

            FindViewById<TextView>(Resource.Id.TableProfileIdentifierCurrentVersioonTitle).Text = I18N.INFO_SCREEN_VERSION;
            FindViewById<TextView>(Resource.Id.TableProfileIdentifierCurrentVersioonValue).Text = LpBackend.Instance.PlatformConfiguration.BuildVersion.ToString();
            
            FindViewById<TextView>(Resource.Id.TableTimeTitle).Text = I18N.TECHSUPPORT_LAST_TIMESTAMP;
            // The timestamp is shown exactly as the backend formats it; it is read once, so a sync
            // made while the page is open is not reflected.
            FindViewById<TextView>(Resource.Id.TableTimeValue).Text = LpBackend.Instance.LastSyncTimestamp;
        }
    }
}
