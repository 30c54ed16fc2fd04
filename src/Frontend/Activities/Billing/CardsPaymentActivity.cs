/*
 * Shows the saved bank cards as a vertical list ending in an "Other card" row, and pays with the
 * card the user tapped. The adapter reads the cards from the engine's payment model twice: once to
 * build its rows and again to find a tapped card by id. A tapped card is stored on the activity
 * through SelectedCard. The pay button reads that card and sends it, with the amount from the
 * launching intent, to the backend. Until a card has been tapped, pressing pay does nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content.PM;

using Android.Support.V7.GridLayout.Widget;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Util;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Helpers;
using BackendLibrary.Backend.ModelFolder;
using Frontend.Fragments;

using Java.Lang;

namespace Frontend.Activities.Billing
{
	[Activity (Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]			
	public partial class CardsPaymentActivity : BaseActivity
	{
		/// <summary>
		/// Insets card rows by 8dp on the left, right and bottom so they are spaced apart, and
		/// gives every other row no inset.
		/// </summary>
		public class PaymentCardsItemDecorator : RecyclerView.ItemDecoration
		{
			private int _padding;

			public PaymentCardsItemDecorator (Context context)
			{
				// Converts 8 dp to pixels using the screen density; at density 2.0 this gives 16
				// px.
				_padding = (int) TypedValue.ApplyDimension (ComplexUnitType.Dip, 8, context.Resources.DisplayMetrics);
			}

			public override void GetItemOffsets (Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
			{
				// The check uses the item view's own id, so a row whose view id is not cardItem,
				// such as the add-card row, is drawn flush.
				if (view.Id == Resource.Id.cardItem)
				{
					outRect.Set (_padding, 0, _padding, _padding);
				}
				else
				{
					outRect.Set (0, 0, 0, 0);				
				}
			}
		}

		private partial class PaymentCardsAdapter : UniversalRecyclerAdapter2<BankCard>
		{
			/// <summary>
			/// Reference back to the host, so a tap can store the chosen card on the activity.
			/// </summary>
			private CardsPaymentActivity _paymentActivity;

			/// <summary>
			/// Each entry maps an item type id to the layout inflated for rows of that type; the
			/// same ids are used as the type of each AdapterItem.
			/// </summary>
			public PaymentCardsAdapter (CardsPaymentActivity paymentActivity)
				: base (new Dictionary<int, int>
				{
					{ Resource.Id.cardItem, Resource.Layout.cards_list_card_item },
					{ Resource.Id.add_card_item, Resource.Layout.cards_list_add_card_item }
				})
			{
				_paymentActivity = paymentActivity;
			}

			protected override IList<AdapterItem> GetAdapterItemList ()
			{
				// Adds one row per card in model order, then one add-card row with null data, so
				// the list is never empty; two cards give three rows.
				var itemsList = new List<AdapterItem> ();
				foreach (var bankCard in BackendLibrary.Backend.EngineFolder.Engine.Instance.PaymentProcessingModel.BankCards)
				{
					itemsList.Add (new AdapterItem (bankCard, Resource.Id.cardItem));
				}
				itemsList.Add (new AdapterItem (null, Resource.Id.add_card_item));	
				return itemsList;
			}

			protected override void ProceedWithItem (AdapterViewHolder viewHolder, int itemType, BankCard dataItem)
			{
				if (itemType == Resource.Id.cardItem)
				{
					// The card mask is shown as the row title, and the icon is a glyph drawn with
					// the bundled icon font.
					viewHolder.FindViewById<TextView> (Resource.Id.title).Text = dataItem.CardMask;
					TextView iconView = viewHolder.FindViewById<TextView> (Resource.Id.icon);
					iconView.SetTypeface (FontsLoader.LoadTypeface (iconView.Context, "icon_fonts.ttf"), TypefaceStyle.Normal);
					iconView.Text = "l";

					// Stays -1 when the mask is not recognised as Visa, MasterCard or Maestro.
					int cardTypeDrawableId = -1;
					switch (LpBackendUtils.GetCardType(dataItem.CardMask)) {
					case LpBackendUtils.CardType.Visa:
						cardTypeDrawableId = Resource.Drawable.ic_visa;
						break;
					case LpBackendUtils.CardType.MasterCard:
						cardTypeDrawableId = Resource.Drawable.ic_mastercard;
						break;
					case LpBackendUtils.CardType.Maestro:
						cardTypeDrawableId = Resource.Drawable.ic_maestro;
						break;
					}
					viewHolder.FindViewById<ImageView> (Resource.Id.card_type_icon).SetImageResource(cardTypeDrawableId);

					// The card id is stored as a tag on the row root so that OnClick can find the
					// card again; both are set on every bind because RecyclerView reuses view
					// holders.
					viewHolder.FindViewById<View> (Resource.Id.layout_root).SetOnClickListener (this);
					viewHolder.FindViewById<View> (Resource.Id.layout_root).SetTag (Resource.String.TagCardItemId, dataItem.BankCardId);
				}
				if (itemType == Resource.Id.add_card_item)
				{
					viewHolder.FindViewById<TextView> (Resource.Id.add_card_text).Text = "Other card";
					viewHolder.FindViewById<TextView> (Resource.Id.add_card_text).SetOnClickListener (this);
				}
			}

			public override void OnClick (View v)
			{
				// Only taps on a card row's root are handled here.
				switch (v.Id)
				{
				case Resource.Id.layout_root:
					// The id is read back through its string form and matched against the current
					// model; if no card matches, SelectedCard becomes null and the pay button
					// stays idle.
					int cardId = Convert.ToInt32 (v.GetTag (Resource.String.TagCardItemId).ToString());
					_paymentActivity.SelectedCard = BackendLibrary.Backend.EngineFolder.Engine.Instance.PaymentProcessingModel.BankCards.FirstOrDefault (bankCard => bankCard.BankCardId == cardId);

					break;
				}
			}
		}

		private BackendLibrary.Backend.PaymentProcessing.Internal.BankCard _selectedCard;
		List<BackendLibrary.Backend.PaymentProcessing.Internal.BankCard> _bankCards;

		public BackendLibrary.Backend.PaymentProcessing.Internal.BankCard SelectedCard {
			get {
				return _selectedCard;
			}
			set {
				_selectedCard = value;			
			}
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.cards_list_screen_layout);

			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			_showPointsAction = false;
			// The title is singular only when exactly one card is stored.
			SupportActionBar.Title = BackendLibrary.Backend.EngineFolder.Engine.Instance.PaymentProcessingModel.BankCards.Count == 1 ? I18N.YOUR_BANK_CARD : I18N.SELECT_BANK_CARD;
			// Falls back to 0.0 when the caller passed no amount.
			double amount = Intent.GetDoubleExtra ("SUM_INPUT_AMOUNT", 0.0);

			var sumInput = FindViewById<StyledEditText> (Resource.Id.sum_input_label);
			// Uses default double formatting followed by the currency string; for example, 150.5
			// becomes "150.5" with the currency appended.
			sumInput.Text = amount + BackendLibrary.LpBackend.Instance.CurrencyString;
			sumInput.SetLpSumInputStyle ();

			var recyclerView = FindViewById<RecyclerView> (Resource.Id.cardsRecyclerView);
			var adapter = new PaymentCardsAdapter (this);
			var layoutManager = new LinearLayoutManager (this);
			recyclerView.SetLayoutManager (layoutManager);
			recyclerView.AddItemDecoration (new PaymentCardsItemDecorator(this));
			// The decoration must be added for card rows to get their spacing; without it, rows
			// touch.
			recyclerView.SetAdapter (adapter);		

			NavigationButtons = FindViewById<NavigationButtonsView> (Resource.Id.navigation_buttons_view);
			// The amount captured in OnCreate is the one sent; the tap is ignored while no card is
			// selected.
			NavigationButtons.SetOneLongAccentButton (BackendLibrary.Utils.i18n.I18N.PAY.ToUpper(), delegate {
				if (_selectedCard != null)
					BackendLibrary.LpBackend.Instance.OnSelectBankCardForPayment (_selectedCard, amount);
			});
		}
	}
}
