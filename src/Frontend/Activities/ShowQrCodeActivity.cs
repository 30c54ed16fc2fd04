/*
 * Hosts the invite-friend QR code fragment and builds it from this activity's intent extras. It
 * also shows a single Done button that finishes the activity.
 */
using Android.App;
using Android.OS;
using BackendLibrary.Utils.i18n;
using Frontend.Fragments;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ShowQrCodeActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.ShowQrCodeView);
            var mainPageFragment = InviteFriendQrCodeFragment.NewInstance(Intent.Extras);

            var fragmentTransaction = SupportFragmentManager.BeginTransaction();
            fragmentTransaction.Add(Resource.Id.QrCodeFragment, mainPageFragment);
            // CommitAllowingStateLoss lets the transaction go through even if the activity state
            // has already been saved, with the risk that the fragment is not restored afterwards.
            fragmentTransaction.CommitAllowingStateLoss();
            
            NavigationButtons.SetOneLongAccentButton(I18N.DONE, (sender, args) => Finish());
        }
    }
}
