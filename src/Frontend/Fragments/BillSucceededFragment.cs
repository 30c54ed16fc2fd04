/*
 * Shows a one-button dialog with a header line and a value line given at creation. NewInstance
 * packs both strings into the fragment arguments, OnCreateView reads them back into two text
 * views, and ShowMessage attaches the fragment to the current activity's fragment manager.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using BackendLibrary.LogFolder;

namespace Frontend.Fragments {
	public class BillSucceededFragment : Android.Support.V4.App.DialogFragment {
		private string _textHeader;
		private string _textValue;

		/// <summary>
		/// The texts are kept in Arguments rather than in fields, so they survive when the system
		/// recreates the fragment.
		/// </summary>
		public static BillSucceededFragment NewInstance(string textHeader, string textValue) {
			var result = new BillSucceededFragment();
			var args = new Bundle();
			args.PutString("MESSAGE_TEXT", textHeader);
			args.PutString("MESSAGE_AMOUNT", textValue);
			result.Arguments = args;
			return result;
		}

		public override void OnCreate (Bundle savedInstanceState) {
			try {
				base.OnCreate(savedInstanceState);
				SetStyle(StyleNoTitle, 16973833);
			} catch (Exception e) {
				// If base setup throws, the error is logged and the dialog is cancelled, but only
				// if one already exists.
				LpLogger.LOG_W("Super error in OnCreate of SuperPointsDialogFragment ", e, null);
				if (Dialog != null) {
					Dialog.Cancel();
				}
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			try {
				var convertView = inflater.Inflate(Resource.Layout.bill_succeeded_fragment, null);
				var tvHead = convertView.FindViewById<TextView>(Resource.Id.message_number);
				var tvValue = convertView.FindViewById<TextView>(Resource.Id.message_coupon);
				convertView.FindViewById<Button>(Resource.Id.banner_button_ok).Click += (sender, e) => Dismiss();
				tvHead.Text = Arguments.GetString("MESSAGE_TEXT");
				tvValue.Text = Arguments.GetString("MESSAGE_AMOUNT");
				return convertView;
			} catch (System.Exception e) {
				LpLogger.LOG_E("Super error in OnCreateView of SuperPointsDialogFragment ", e, null);
				Dialog.Cancel();
				return null;
			}
		}

		public void ShowMessage() {
			// Does nothing when the shared context is not a FragmentActivity.
			var activity = LpFrontend.Context as FragmentActivity;
			if (activity != null) {
				var ft = activity.SupportFragmentManager.BeginTransaction();
				ft.SetCustomAnimations(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
				ft.Add(this, Class.Name);
				// CommitAllowingStateLoss does not throw when the activity has already saved its
				// state, but this add may then be lost on restore.
				ft.CommitAllowingStateLoss();
			}
		}
	}
}
