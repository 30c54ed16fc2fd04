/*
 * Shows a full-screen translucent overlay explaining points for one present. It shows the user's
 * point balance, the present's price, and the hint's first and second texts above and below. The
 * present is looked up from the HINT_PRESENT_ID value in the nested bundle. Tapping the free
 * space, the close area or the price area reports the present id to the backend and dismisses the
 * overlay. ShowFragment adds it non-cancelable to the current activity, like the other hint
 * overlays.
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

using BackendLibrary.Backend.ModelFolder.Cards.Coupons;


namespace Frontend.Fragments
{
	public class PresentScreenHintFragment : DialogFragment
	{
		private Bundle _hintViewBundle;
		private int _type;
		/// <summary>
		/// Set in OnCreateView and read again by the tap handler to report the present id.
		/// </summary>
		private Present _present;

		public static PresentScreenHintFragment NewInstance(int type, Bundle bundle = null)
		{
			var hintScreen = new PresentScreenHintFragment ();
			var args = new Bundle ();
			args.PutBundle ("FIRST_VIEW_HINT_Y", bundle);
			args.PutInt ("HINT_TYPE", type);
			hintScreen.Arguments = args;

			return hintScreen;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// This nested bundle must be supplied and must hold HINT_PRESENT_ID; OnCreateView
			// reads the id from it.
			_hintViewBundle = Arguments.GetBundle ("FIRST_VIEW_HINT_Y");
			_type = Arguments.GetInt ("HINT_TYPE");
			SetStyle(DialogFragment.StyleNoTitle, Android.Resource.Style.ThemeTranslucentNoTitleBar);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			ViewGroup view = (ViewGroup)inflater.Inflate(Resource.Layout.get_points_hint_fragment_layout,null);

			var hint = Hint.GetHintByType (HintType.PresentScreenPoints);

			var aboveTextView = view.FindViewById<TextView> (Resource.Id.above_text_view);
			var belowView = view.FindViewById<TextView> (Resource.Id.below_text_view);

			// The card with this id must be a Present, because both the price text and the tap
			// handler use it.
			_present = LpBackend.Instance.GetCard (_hintViewBundle.GetInt ("HINT_PRESENT_ID")) as Present;

			var userPoints = view.FindViewById<TextView> (Resource.Id.user_points_text_view);
			// The user's current point balance is shown as plain integer text.
			userPoints.Text = BackendLibrary.LpBackend.Instance.Points.ToString ();

			bool showPlusEarnPoints;
			var pointsPrice = view.FindViewById<TextView>(Resource.Id.points_price_text_view);
			pointsPrice.Text = _present.GetPriceTextToShow (out showPlusEarnPoints);

			// Invisible keeps the row's space, so the layout does not shift when a text is
			// missing.
			if (hint.Text1 != null)
			{
				aboveTextView.Visibility = ViewStates.Visible;
				aboveTextView.Text = hint.Text1.Value;
			}
			else
			{
				aboveTextView.Visibility = ViewStates.Invisible;
			}

			if (hint.Text2 != null)
			{
				belowView.Visibility = ViewStates.Visible;
				belowView.Text = hint.Text2.Value;
		
			}
			else
			{
				belowView.Visibility = ViewStates.Invisible;
			}

			var click_to_continue = view.FindViewById<TextView>(Resource.Id.click_to_continue);
			click_to_continue.Text = I18N.PRESS_TO_CONTINUE;
			Animation showHideAlphaAnimation = AnimationUtils.LoadAnimation (LpFrontend.Context, Resource.Animation.alpha_animation_show_hide_virtual_card);
			click_to_continue.ClearAnimation();
			click_to_continue.StartAnimation(showHideAlphaAnimation);

			view.FindViewById (Resource.Id.free_space_view).Click += OnClickOnFreeSpace;
			view.FindViewById (Resource.Id.closeLayout).Click += OnClickOnFreeSpace;


			// Tapping the price area also closes the hint, like the free space and the close area.
			view.FindViewById (Resource.Id.points_price_layout).Click += OnClickOnFreeSpace;

			return view;
		}

		private void OnClickOnFreeSpace(object sender, EventArgs eventArgs)
		{
			// Reports which present's points hint was closed, then dismisses.
			LpBackend.Instance.OnClickNextButtonOnPointsHintOnPresentScreen(_present.Id);
			Dismiss();
		}

		public void ShowFragment ()
		{
			try
			{
				// The back key and outside touches are turned off, so only the tap handlers close
				// the overlay; failures while adding are logged.
				Cancelable = false;
				FragmentActivity activity = LpFrontend.Context as FragmentActivity;
				if (activity != null)
				{
					FragmentTransaction transaction = activity.SupportFragmentManager.BeginTransaction ();
					transaction.Add (this, Class.Name);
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
