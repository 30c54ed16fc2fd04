/*
 * Shows the user's bills in a RecyclerView, either all bills or only unpaid ones, chosen by the
 * IS_ALL_BILLS fragment argument. The fragment builds a BillsListAdapter, which pulls card
 * elements from LpBackend, converts them to adapter items and binds section headers and bill cards
 * to their views. A tap on a bill card reaches the adapter's OnClick, a tap on its pay button
 * reaches PayButtonOnClick; both read the bill id stored as a view tag and pass it back to
 * LpBackend. UpdateList refreshes by installing a newly built adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.UserInterface;
using Frontend;
using Frontend.Helpers;
using BackendLibrary.Utils.i18n;
using Exception = System.Exception;

namespace Modules.Billing
{
	public class BillListFragment : Fragment
	{
		private BillsListAdapter _billsListAdapter;
		private bool isAllBillsView;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View layout = inflater.Inflate(Resource.Layout.Billing_bill_list_layout, container, false);

			// Defaults to the all-bills view when the argument is missing; Arguments itself must
			// be set.
			isAllBillsView = Arguments.GetBoolean("IS_ALL_BILLS", true);
			RecyclerView listView = layout.FindViewById<RecyclerView>(Resource.Id.billsList);
			_billsListAdapter = new BillsListAdapter(isAllBillsView) {HasStableIds = true};
			listView.HasFixedSize = true;
			var mLayoutManager = new LinearLayoutManager(layout.Context);
			listView.SetLayoutManager(mLayoutManager);
			listView.AddItemDecoration(new ApplicationCardsItemDecorator(layout.Context));
			listView.SetAdapter(_billsListAdapter);
			
			layout.FindViewById<TextView>(Resource.Id.no_bills_text_holder).Text=I18N.NO_UNPAID_BILLS;
			// The empty-state image is a character drawn with the icon font loaded from
			// icon_fonts.ttf.
			Typeface typeface = FontsLoader.LoadTypeface(Activity, "icon_fonts.ttf");
			layout.FindViewById<TextView>(Resource.Id.no_geofence_image).SetTypeface(typeface, TypefaceStyle.Normal);
			layout.FindViewById<TextView>(Resource.Id.no_geofence_image).Text = "2";

			// Items are loaded before the visibility choice below, which asks the backend for
			// unpaid bills a second time.
			_billsListAdapter.Update();
			// In the all-bills view the list stays visible even when it has no items; only the
			// unpaid view switches to the empty-state text.
			if (isAllBillsView)
			{
				listView.Visibility = ViewStates.Visible;
				layout.FindViewById(Resource.Id.error_view).Visibility = ViewStates.Gone;
			}
			else
			{
				if (LpBackend.Instance.GetUnpaidBillCards().Count > 0)
				{
					listView.Visibility = ViewStates.Visible;
					layout.FindViewById(Resource.Id.error_view).Visibility = ViewStates.Gone;
				}
				else
				{
					listView.Visibility = ViewStates.Gone;
					layout.FindViewById(Resource.Id.error_view).Visibility = ViewStates.Visible;
				}
			}
			return layout;
		}
		
		public void UpdateList()
		{
			// Does nothing before OnCreateView has created the first adapter.
			if (_billsListAdapter != null)
			{
				// A new adapter is built and loaded rather than reloading the old one; if the
				// fragment has no view, it is loaded but never attached.
				_billsListAdapter = new BillsListAdapter(isAllBillsView) {HasStableIds = true};
				_billsListAdapter.Update();
				View?.FindViewById<RecyclerView>(Resource.Id.billsList)?.SetAdapter(_billsListAdapter);
			}
		}

		private class BillsListAdapter : ApplicationCardsAdapter
		{
			private readonly bool _isAllBillsView;

			public BillsListAdapter(bool isAllBillsView, object elementsPackId = null) : base(elementsPackId)
			{
				_isAllBillsView = isAllBillsView;
			}

			public override ApplicationScreenType GetScreenType()
			{
				return ApplicationScreenType.BillingsListScreen;
			}

			public override void ProceedWithSectionHeaderElement(AdapterViewHolder viewHolder, IMainScreenElement element)
			{
				// Elements that are not sections are left unbound.
				var header = element as AbstractSection;

				if (header == null)
				{
					return;
				}

				viewHolder.FindViewById<TextView>(Resource.Id.cardTextView).Text = header.HeaderText;
				viewHolder.FindViewById<Button>(Resource.Id.cardButton).Visibility = ViewStates.Gone;
			}

			public override void ProceedWithCardTextElement(AdapterViewHolder viewHolder, IMainScreenElement element)
			{
				var bill = element as Bill;

				if (bill == null)
				{
					return;
				}

				// The card content uses the adapter itself as click listener, with the bill id as
				// tag, so taps arrive in OnClick below.
				viewHolder.FindViewById(Resource.Id.billListItemContent).SetOnClickListener(this);
				viewHolder.FindViewById(Resource.Id.billListItemContent).SetTag(Resource.Id.cardOnClickTag, bill.Id);

				viewHolder.FindViewById<TextView>(Resource.Id.billListItemHeader).Text = bill.Name;

				// The description appears only when it is not blank and full detalization is not
				// available; otherwise the view is hidden so a recycled row shows no stale text.
				if (!string.IsNullOrWhiteSpace(bill.Description) && !bill.IsFullDetalizationAvailable())
				{
					viewHolder.FindViewById<TextView>(Resource.Id.cardDescription).Visibility = ViewStates.Visible;
					viewHolder.FindViewById<TextView>(Resource.Id.cardDescription).Text = bill.Description;
				}
				else
				{
					viewHolder.FindViewById<TextView>(Resource.Id.cardDescription).Visibility = ViewStates.Gone;
				}

				viewHolder.FindViewById<TextView>(Resource.Id.billListPaymentSum).Text = bill.GetFormattedTotalPaymentPriceVisible();
				viewHolder.FindViewById<TextView>(Resource.Id.pay_button_validtext).Text = I18N.PAY.ToUpper();
				// The sum is red when the bill needs to be paid and green otherwise.
				viewHolder.FindViewById<TextView>(Resource.Id.billListPaymentSum).SetTextColor(bill.NeedToPay() ? Color.Rgb(235, 90, 90) : Color.Rgb(70, 164, 107));

				// Exactly one of the active pay button and the disabled container is visible.
				if (bill.PaymentButtonEnabled)
				{
					viewHolder.FindViewById(Resource.Id.billListPaydisabledbuttonContainer).Visibility =
						ViewStates.Gone;
					viewHolder.FindViewById(Resource.Id.pay_button).Visibility = ViewStates.Visible;
				}
				else
				{
					viewHolder.FindViewById(Resource.Id.billListPaydisabledbuttonContainer).Visibility = ViewStates.Visible;
					viewHolder.FindViewById(Resource.Id.pay_button).Visibility = ViewStates.Gone;
				}

				viewHolder.FindViewById(Resource.Id.pay_button).SetTag(Resource.Id.cardOnClickTag, bill.Id);
				// Removing before adding keeps a recycled view holder from collecting one handler
				// per bind, which would pay the same bill several times per tap.
				viewHolder.FindViewById(Resource.Id.pay_button).Click -= PayButtonOnClick;
				viewHolder.FindViewById(Resource.Id.pay_button).Click += PayButtonOnClick;
			}

			private void PayButtonOnClick(object sender, EventArgs eventArgs)
			{
				int id = Convert.ToInt32((sender as View).GetTag(Resource.Id.cardOnClickTag));
				// If no bill has the tagged id, null is passed on to the backend.
				Bill bill = LpBackend.Instance.Billing.Bills.FirstOrDefault(bill1 => bill1.Id == id);
				LpBackend.Instance.OnClickedPayButtonOnBillScreen(bill);
			}

			protected override IList<AdapterItem> GetAdapterItemList()
			{
				List<IMainScreenElement> card;

				try
				{
					if (_isAllBillsView)
					{
						card = LpBackend.Instance.GetAllBillCards();
					}
					else
					{
						card = LpBackend.Instance.GetUnpaidBillCards();
					}
				}
				catch (NullReferenceException)
				{
					// A null reference during loading gives an empty list instead of a crash, so
					// the view shows no items.
					card = new List<IMainScreenElement>();
				}

				return ConvertToAdapterItems(card);
			}

			public override void OnClick(View v)
			{
				// Only taps on bill card content are handled; other views passed to OnClick are
				// ignored.
				if (v.Id == Resource.Id.billListItemContent)
				{
					LpBackend.Instance.OnClickedBillOnBillingsListScreen(
						Convert.ToInt32(v.GetTag(Resource.Id.cardOnClickTag).ToString()));
				}
			}
		}
	}
}
