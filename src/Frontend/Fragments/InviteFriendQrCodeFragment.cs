/*
 * Shows a title, a main text and a QR code image, all read from the bundle passed to NewInstance.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Frontend.Helpers;
using Android.Content.PM;
using Frontend.Customviews;

namespace Frontend.Fragments
{
	public class InviteFriendQrCodeFragment : global::Android.Support.V4.App.Fragment
	{
		public InviteFriendQrCodeFragment ()
		{
		}

		public static InviteFriendQrCodeFragment NewInstance (Bundle dataBundle)
		{
			// The given bundle becomes the arguments as-is, so it must hold the title text, main
			// text and QR_CODE keys read below.
			var frag = new InviteFriendQrCodeFragment { Arguments = dataBundle };
			return frag;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Passing false leaves attaching the view to the fragment manager.
			View rootView = inflater.Inflate (Resource.Layout.friend_invitation_qr_code_fragment_layout, container, false);

			rootView.FindViewById<TextView> (Resource.Id.main_text_header).Text = Arguments.GetString ("VALIDATION_SCREEN_TITLE_TEXT");			
			rootView.FindViewById<TextView> (Resource.Id.main_text_view).Text = Arguments.GetString ("VALIDATION_SCREEN_MAIN_TEXT");
			((BaseActivity)Activity).LoadImage (rootView.FindViewById<ImageView> (Resource.Id.image_view), Arguments.GetByteArray ("QR_CODE"), Consts.ImageTypesToLoad.QRcode);

			return rootView;
		}
	}
}
