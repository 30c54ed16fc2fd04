/*
 * Shows the details of one bill, picked by the "ITEM_ID" intent extra, from the billing data held
 * by LpBackend. OnCreate fills the header, number, status and description, then either lists the
 * bill's detalization parts or shows its tariff information, depending on
 * IsFullDetalizationAvailable. A pay button is wired to the backend when the bill allows it. In
 * detalization mode a non-blank description is also raised as a popup.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.LogFolder;
using Frontend.Customviews;
using System.Linq;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Utils.i18n;

namespace Frontend.Activities.Billing
{
	[Activity (Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait)]
	public class BillActivity : BaseActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.BillScreen);
			_showPointsAction = false;
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			// With no billing data loaded the activity logs the requested id and closes; the
			// return stops the rest of OnCreate from reading the missing data.
			if (LpBackend.Instance.Billing == null) {
				LpLogger.LOG_E ("No bill exist for id " + Intent.GetIntExtra ("ITEM_ID", -1));
				Finish ();
				return;
			}
			SupportActionBar.Title = LpBackend.Instance.Billing == null ? "": LpBackend.Instance.Billing.Header;

			// A missing extra falls back to -1 before the lookup.
			Bill tappedBill = LpBackend.Instance.GetBillById (Intent.GetIntExtra ("ITEM_ID", -1));
			if (tappedBill.IsFullDetalizationAvailable ()) {
				// The title becomes the HeaderText of the category whose Id equals the bill's
				// SectionId; if no category matches, the null-conditional yields a null title.
				SupportActionBar.Title = LpBackend.Instance.Billing.BillCategories.FirstOrDefault (category => category.Id == tappedBill.SectionId)?.HeaderText;
			} else {
				SupportActionBar.Title = tappedBill.Name;
			}

			FindViewById<TextView> (Resource.Id.currentStatusHeader).Text = tappedBill.IsFullDetalizationAvailable () ? I18N.BILL_CURRENT_STATUS_HEADER_DETALIZATION : I18N.BILL_CURRENT_STATUS_HEADER_TARIFF;
			FindViewById<TextView> (Resource.Id.billNumber).Text = (tappedBill.BillNumberToShow);
			// In detalization mode the bill's Name fills this field and its Description goes to
			// the popup at the end; otherwise the Description is shown here.
			FindViewById<TextView> (Resource.Id.billDescription).Text = (tappedBill.IsFullDetalizationAvailable ()) ? tappedBill.Name : tappedBill.Description;
			FindViewById<TextView> (Resource.Id.billCurrentStatus).Text = (tappedBill.GetFormattedTotalPaymentPriceVisible ());
			// The status text takes one color when NeedToPay is true and another when it is false.
			FindViewById<TextView> (Resource.Id.billCurrentStatus).SetTextColor (tappedBill.NeedToPay () ? Color.Rgb (235, 90, 90) : Color.Rgb (70, 164, 107));

			//Bill with detalization case
			if (tappedBill.IsFullDetalizationAvailable ()) {
				//Show detalization bill interface
				FindViewById<View> (Resource.Id.detalization_info_container).Visibility = ViewStates.Visible;
				FindViewById<View> (Resource.Id.tariff_info_container).Visibility = ViewStates.Gone;
				FindViewById<TextView> (Resource.Id.detalizationRootHeader).Text = (tappedBill.CurrentBillText);
				FindViewById<TextView> (Resource.Id.detalizationRootValue).Text = (tappedBill.GetFormattedCurrentBillValue ());

				//...and put bill detalization to it
				ViewGroup detalizationContainer = FindViewById<ViewGroup> (Resource.Id.detalizationContainer);
				// Clearing first keeps rows from piling up if this container already holds
				// children.
				detalizationContainer.RemoveAllViews ();
				foreach (BillPart detalizationPart in tappedBill.Detalization) {
					// Inflating with attachToRoot false returns the row itself, so the
					// FindViewById calls below search this row, and AddView then attaches it once.
					ViewGroup inflatedViewportView = LayoutInflater.From (this).Inflate (Resource.Layout.BillDetalizationItemLayout, detalizationContainer, false) as ViewGroup;
					inflatedViewportView.FindViewById <TextView> (Resource.Id.detalizationHeader).Text = (detalizationPart.BillPartName);
					inflatedViewportView.FindViewById <TextView> (Resource.Id.detalizationValue).Text = (detalizationPart.GetFormattedBillPartValue ());
					detalizationContainer.AddView (inflatedViewportView);
				}
				//Show \ hide NeedToPay Cash info
				if (tappedBill.NeedToPay ()) {
					// The cash block is only made visible here, when payment is due.
					FindViewById<View> (Resource.Id.cash_payment_container).Visibility = ViewStates.Visible; 
					FindViewById<TextView> (Resource.Id.cashPaymentHeaderValue).Text = I18N.NEED_TO_PAY_HEADER;
					FindViewById<TextView> (Resource.Id.cashPaymentValue).Text = (tappedBill.GetFormattedTotalPaymentPrice ());
				}
			} else {
				// Tariff branch: the detalization block is hidden and the tariff fields are filled
				// from the bill's Tariff.
				FindViewById<View> (Resource.Id.detalization_info_container).Visibility = ViewStates.Gone;
				FindViewById<View> (Resource.Id.tariff_info_container).Visibility = ViewStates.Visible;
				// if there is no detalization info provided, show tariffication info instead
				FindViewById<TextView> (Resource.Id.tariffPaymentHeaderValue).Text =  I18N.TARIFF_PAYMENT_HEADER;
				FindViewById<TextView> (Resource.Id.tariffLabel).Text = (tappedBill.GetTariffStatusString ());
				FindViewById<TextView> (Resource.Id.tariffCurrentTarrifHeader).Text = (tappedBill.Tariff.CurrentTariffHeader);
				FindViewById<TextView> (Resource.Id.tariffChargePeriodHeader).Text = (tappedBill.Tariff.ChargePeriodHeader);
				FindViewById<TextView> (Resource.Id.tariffCurrentTarrif).Text = (tappedBill.Tariff.CurrentTariffName);
				FindViewById<TextView> (Resource.Id.tariffChargePeriod).Text = (tappedBill.Tariff.GetFormattedChargePeriodValue ());
			}

			NavigationButtons = FindViewById<NavigationButtonsView> (Resource.Id.navigationButtons);
			if (tappedBill.PaymentButtonEnabled) {
				// The lambda captures tappedBill, so a click reports this exact bill to the
				// backend.
				NavigationButtons.SetOneLongAccentButton (LpBackend.Instance.Billing.PaymentButtonName, (sender, args) => {
					LpBackend.Instance.OnClickedPayButtonOnBillScreen (tappedBill);
				});
			} else {
				NavigationButtons.Visibility = ViewStates.Gone;
			}

			// Only in detalization mode, since the tariff layout already shows the description in
			// billDescription.
			if (!string.IsNullOrWhiteSpace (tappedBill.Description) && tappedBill.IsFullDetalizationAvailable ()) {
				LpBackend.Instance.Frontend.ShowPopup (tappedBill.Description);
			}
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			var id = item.ItemId;

			// The Home (up) item closes this screen instead of going through the base handler.
			if (id == Android.Resource.Id.Home) {
				Finish ();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}
	}
}
