/*
 * Shows a full-screen translucent overlay for the digital QR code button hint, with an optional
 * header and a blinking "press to continue" label. Tapping the free space or the close area tells
 * the backend that the hint was closed and then dismisses the overlay. ShowFragment turns off
 * cancelling and adds the fragment to the activity held in LpFrontend.Context, so only those taps
 * close it. Failures while showing are logged, not thrown.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Text;
using Android.Text.Style;
using Android.Text.Method;
using Android.Widget;
using Android.Content.PM;
using Android.Views.Animations;

using BackendLibrary;
using BackendLibrary.Utils.i18n;
using Frontend.Helpers;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;

namespace Frontend.Fragments
{
	public class DigitalCodeHintFragment : DialogFragment
	{
		private int _type;

		public static DigitalCodeHintFragment NewInstance(int type)
		{
			var hintScreen = new DigitalCodeHintFragment ();
			var args = new Bundle ();
			args.PutInt ("HINT_TYPE", type);
			hintScreen.Arguments = args;

			return hintScreen;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// Stored from the arguments; the content below always uses the QR code button hint.
			_type = Arguments.GetInt ("HINT_TYPE");
			// No title and a translucent full-screen theme, so the screen behind stays visible
			// around the hint content.
			SetStyle(DialogFragment.StyleNoTitle, Android.Resource.Style.ThemeTranslucentNoTitleBar);
		}


		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			ViewGroup view = (ViewGroup)inflater.Inflate(Resource.Layout.digital_code_hint_fragment_layout,null);

			var hint = Hint.GetHintByType (HintType.DigitalQrCodeButtonHint);

			var headerTextView = view.FindViewById<TextView> (Resource.Id.above_text_view);

			// The top band is sized to the action bar height; the host activity must be a
			// BaseActivity for this cast to succeed.
			view.FindViewById<View> (Resource.Id.above_layout).LayoutParameters.Height = ((BaseActivity)Activity).GetActionBarHeight ();

			// If the hint or its header is missing, the header view is set to Gone, so it takes no
			// space.
			if (hint != null && hint.Header != null)
			{
				headerTextView.Visibility = ViewStates.Visible;
				headerTextView.Text = hint.Header;
			}
			else
			{
				headerTextView.Visibility = ViewStates.Gone;
			}

			var click_to_continue = view.FindViewById<TextView> (Resource.Id.click_to_continue);
			click_to_continue.Text = I18N.PRESS_TO_CONTINUE;
			Animation showHideAlphaAnimation = AnimationUtils.LoadAnimation (LpFrontend.Context, Resource.Animation.alpha_animation_show_hide_virtual_card);
			// Clearing first restarts the pulse from the beginning each time the view is created.
			click_to_continue.ClearAnimation();
			click_to_continue.StartAnimation(showHideAlphaAnimation);

			view.FindViewById (Resource.Id.free_space_view).Click += OnClickOnFreeSpace;
			view.FindViewById (Resource.Id.closeLayout).Click += OnClickOnFreeSpace;

			return view;
		}

		private void OnClickOnFreeSpace(object sender, EventArgs eventArgs)
		{
			// The backend is notified before the dialog is dismissed.
			LpBackend.Instance.OnDigitalQrCodeHintClosed();
			Dismiss ();
		}

		public void ShowFragment ()
		{
			try
			{
				// Turning off cancelling means the back key and outside touches do not dismiss the
				// hint; only the tap handlers do.
				Cancelable = false;
				// If the current context is not a FragmentActivity, nothing is shown and no error
				// is logged.
				FragmentActivity activity = LpFrontend.Context as FragmentActivity;
				if (activity != null)
				{
					FragmentTransaction transaction = activity.SupportFragmentManager.BeginTransaction ();
					transaction.Add (this, Class.Name);
					// Commits even if the activity has already saved its state; any exception is
					// logged under the class's simple name.
					transaction.CommitAllowingStateLoss ();
				}
			}
			catch (Exception e)
			{
				LpLogger.LOG_E ("Cant show " + Class.SimpleName, e);
			}
		}
	}
}
