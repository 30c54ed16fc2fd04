/*
 * Builds a date picker dialog whose starting date comes from the fragment arguments, and sends the
 * chosen date to the host activity when that activity implements IOnDateSetListener. Samsung
 * devices on API 21 and 22 get the Holo light dialog theme instead of the app's own theme, and
 * devices below API 21 get a transparent window background.
 */
using System;
using System.Globalization;

using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BackendLibrary;

namespace Frontend.Fragments
{
	public class DatePickerFragment : Android.Support.V4.App.DialogFragment
	{
		/// <summary>
		/// Month is zero-based, as DatePickerDialog expects, so the defaults mean 1 January 1980.
		/// </summary>
		public static DatePickerFragment NewInstance (int initialYear = 1980, int initialMonth = 0, int initialDay = 1)
		{
			DatePickerFragment frag = new DatePickerFragment ();
			Bundle args = new Bundle ();
			args.PutInt ("DATE_DIALOG_YEAR", initialYear);
			args.PutInt ("DATE_DIALOG_MONTH", initialMonth);
			args.PutInt ("DATE_DIALOG_DAY", initialDay);
			frag.Arguments = args;
			return frag;
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		public override Dialog OnCreateDialog(Bundle p0)
		{
			// Samsung devices on API 21–22 get the platform Holo light dialog theme; all others
			// get the app theme.
			int datePickerTheme = IsBuggySamsungDevice() ? Android.Resource.Style.ThemeHoloLightDialog : Resource.Style.LpDatePickerDialogTheme;
			try
			{
				// A dialog is built only when the activity can receive the chosen date; otherwise
				// control reaches the final return null.
				if (Activity is DatePickerDialog.IOnDateSetListener)
				{
					var datePickerDialog = new DatePickerDialog (Activity, datePickerTheme, Activity as DatePickerDialog.IOnDateSetListener, Arguments.GetInt ("DATE_DIALOG_YEAR"), Arguments.GetInt ("DATE_DIALOG_MONTH"), Arguments.GetInt ("DATE_DIALOG_DAY"));
					// Below API 21 the window background is made transparent, so only the picker's
					// own drawing shows.
					if (((int)Android.OS.Build.VERSION.SdkInt) < 21)
					{
						datePickerDialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));
					}
					return datePickerDialog;
				}
			}
			catch (Exception)
			{
				// If building the dialog throws, it is rebuilt starting at 1 January 1980 with the
				// same theme and listener.
				var datePickerDialog = new DatePickerDialog (Activity, datePickerTheme, Activity as DatePickerDialog.IOnDateSetListener, 1980, 0, 1);
				if (((int)Android.OS.Build.VERSION.SdkInt) < 21)
				{
					datePickerDialog.Window.SetBackgroundDrawable (new ColorDrawable (Color.Transparent));
				}
				return datePickerDialog;
			}
			return null;
		}

		private bool IsBuggySamsungDevice()
		{
			// The manufacturer is lowercased with the invariant culture, so the match does not
			// depend on the device locale.
			return Android.OS.Build.Manufacturer.ToLower (CultureInfo.InvariantCulture) == "samsung" && ((int)Android.OS.Build.VERSION.SdkInt) >= 21 && ((int)Android.OS.Build.VERSION.SdkInt) <= 22;
		}
	}
}
