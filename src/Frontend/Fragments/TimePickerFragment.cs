/*
 * Builds a 24-hour time picker dialog preset to an hour and minute. The chosen time goes straight
 * to the hosting activity, which must implement the time-set listener.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text.Format;
using Android.Views;
using Android.Widget;


namespace Frontend.Fragments {
	public class TimePickerFragment : Android.Support.V4.App.DialogFragment {
		/// <summary>
		/// Both values default to zero, so the picker opens at 00:00 unless told otherwise.
		/// </summary>
		public static TimePickerFragment NewInstance(int initialHour = 0, int initialMinutes = 0) {
			var result = new TimePickerFragment();
			var args = new Bundle();
			args.PutInt("TIME_DIALOG_HOUR", initialHour);
			args.PutInt("TIME_DIALOG_MINUTE", initialMinutes);
			result.Arguments = args;
			return result;
		}

		public override void OnCreate (Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
		}

		public override Dialog OnCreateDialog(Bundle p0) {
			// When the activity does not implement the listener, no dialog is built and null is
			// returned.
			if(Activity is TimePickerDialog.IOnTimeSetListener) {
				var dialog = new TimePickerDialog(
					Activity,
					Resource.Style.PickersDialogTheme,
					Activity as TimePickerDialog.IOnTimeSetListener,
	                Arguments.GetInt("TIME_DIALOG_HOUR"),
					Arguments.GetInt("TIME_DIALOG_MINUTE"),
					true);

				// Below API level 21 the dialog window background is made transparent.
				if ((int)Build.VERSION.SdkInt < 21) {
					dialog.Window.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent));
				}

				return dialog;
			}
			return null;
		}
	}
}
