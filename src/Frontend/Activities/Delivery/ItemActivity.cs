/*
 * Shows one delivery menu item, picked by the "DELIVERY_MENU_ITEM_ID" intent extra: its image,
 * header, HTML description, tag, badge icons, price and cart controls. OnCreate finds the views
 * once and stores them in fields; OnStart refreshes the ordered count, the price and which cart
 * control is visible; OnContentUpdated refreshes the same data after backend content changes.
 * Amount changes go through LpBackend.ApplyItemCountToCart, while the on-screen count is set
 * locally and re-read from the item's OrderCount on the next start.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Utils.i18n;
using Frontend;
using Frontend.Customviews;
using Frontend.Helpers;
using System;
using Utils.Customdrawables;

namespace Frontend.Activities.Delivery
{
	[Activity (Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait, ParentActivity = typeof (CategoryActivity))]
	[MetaData (
        "android.support.PARENT_ACTIVITY",
        Value = "frontend.activities.CategoryActivity")]
	public class ItemActivity : BaseDelivery
	{
		/// <summary>
		/// Replaced in OnContentUpdated when an update arrives for this item's id.
		/// </summary>
		private MenuCard _menuItem;

		private ImageView _itemImage;

		private TextView _increaseAmount;

		private TextView _decreaseAmount;

		private TextView _amount;

		private TextView _itemPrice;

		private LinearLayout _itemsControlContainer;

		private TextView _itemsAddToCartContainer;

		protected override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.ItemScreen);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			_showPointsAction = false;

			// A missing extra becomes -1; if no item is found, the activity closes before any view
			// is touched.
			var menuItemId = Intent.GetIntExtra ("DELIVERY_MENU_ITEM_ID", -1);
			_menuItem = LpBackend.Instance.GetMenuItem (menuItemId);
			if (_menuItem == null) {
				Finish ();
				return;
			}
			_itemPrice  = FindViewById<TextView> (Resource.Id.item_price);
			_itemsControlContainer  = FindViewById<LinearLayout> (Resource.Id.delivery_item_controls_container);
			_increaseAmount = FindViewById<TextView> (Resource.Id.item_amount_increase);
			_increaseAmount.Click += OnIncreaseAmount;
			_decreaseAmount = FindViewById<TextView> (Resource.Id.item_amount_decrease);
			_decreaseAmount.Click += OnDecreaseAmount;
			_amount = FindViewById<TextView> (Resource.Id.item_amount_number);
			// The count shown is the item's current OrderCount in the cart.
			_amount.Text = _menuItem.OrderCount.ToString ();
			_itemsAddToCartContainer = FindViewById<TextView> (Resource.Id.delivery_add_to_cart);
			_itemsAddToCartContainer.Text = I18N.MENU_ITEM_ADD_TO_CART.ToUpper ();
			_itemsAddToCartContainer.Click += (object sender, System.EventArgs args) => {
				LpBackend.Instance.OnClickedAddToCartButtonOnMenuItemScreen (_menuItem);
			};
			_itemImage = FindViewById<ImageView> (Resource.Id.item_top_image_area);
			// The image spans the screen width at a 3:2 ratio, e.g. 1080 px wide gives (2/3)*1080
			// = 720 px high.
			int displayWidth = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx ();
			_itemImage.LayoutParameters.Width = displayWidth;
			_itemImage.LayoutParameters.Height = (int)((2.0f / 3) * displayWidth);

			FindViewById<TextView> (Resource.Id.item_header).Text = _menuItem.PreviewText;
			var itemDescription = FindViewById<TextView> (Resource.Id.item_description);
			itemDescription.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
			LoadHtmlToTextView (_menuItem.Description, itemDescription);

			// The big image is drawn only if it is already loaded; otherwise OnContentUpdated
			// draws it when an update for this item arrives.
			if (_menuItem.BigImage.IsLoaded ()) {
				LoadLPImage (_itemImage, _menuItem.BigImage, Consts.ImageTypesToLoad.ImageView);
			}
			InitCartBar ();
			LpBackend.Instance.ShowDeliveryCartIfNeeded ();
			var tag = FindViewById<TextView> (Resource.Id.itemTags);
			// The tag chip is hidden when the tag is null or empty.
			tag.Visibility = string.IsNullOrEmpty (_menuItem.Tag) ? ViewStates.Gone : ViewStates.Visible;
			tag.Text = _menuItem.Tag;

			if (_menuItem.TagColor != null) {
				// TagColor is read as three components, passed in order as red, green and blue.
				tag.SetBackgroundColor (new Color (_menuItem.TagColor [0], _menuItem.TagColor [1], _menuItem.TagColor [2]));
			}

			var badgeIconsContainer = FindViewById<ViewGroup> (Resource.Id.itemBadgeIconsContainer);
			var typeface = FontsLoader.LoadTypeface (this, "icon_fonts.ttf");
			// Clearing first stops badges from being added twice.
			badgeIconsContainer.RemoveAllViews ();
			// Each badge type becomes a circular TextView drawn with the icon font; the text picks
			// the glyph. A type not listed keeps the default Color and null text.
			foreach (var type in _menuItem.BageTypes) {
				var color = new Color ();
				string text = null;
				switch (type) {
				case MenuItem.BadgeType.Hot1:
					color = Color.Argb (255, 225, 65, 65);
					text = "5";
					break;
				case MenuItem.BadgeType.Hot2:
					color = Color.Argb (255, 225, 65, 65);
					text = "6";
					break;
				case MenuItem.BadgeType.Hot3:
					color = Color.Argb (255, 225, 65, 65);
					text = "7";
					break;
				case MenuItem.BadgeType.Vegan:
					color = Color.Argb (255, 105, 165, 79);
					text = "4";
					break;
				}
				TextView badgeIcon = new TextView (badgeIconsContainer.Context);
				badgeIcon.SetTypeface (typeface, TypefaceStyle.Normal);
				badgeIcon.Text = text;
				badgeIcon.SetTextColor (Color.White);
				badgeIcon.SetTextSize (Android.Util.ComplexUnitType.Dip, 24);
				badgeIcon.SetBackgroundDrawable (new ColorCircleDrawable (color));
				// 4 dp is converted to pixels with the screen density, e.g. density 2.0 gives 8 px
				// of padding.
				int padding = (int)Android.Util.TypedValue.ApplyDimension (Android.Util.ComplexUnitType.Dip, 4, badgeIconsContainer.Context.Resources.DisplayMetrics);
				badgeIcon.SetPadding (padding, 0, padding, padding);
				badgeIconsContainer.AddView (badgeIcon);
			}
		}

		/// <summary>
		/// Wraps the text in an HTML body whose font style carries the DarkText color, converts it
		/// with Html.FromHtml and puts the result in the view with clickable links.
		/// </summary>
		private void LoadHtmlToTextView(string text, TextView textView)
		{
			var secondaryColor = Resources.GetColor (Resource.Color.DarkText);
			string coloredText =
				"<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\"\n   \"http://www.w3.org/TR/html4/strict.dtd\"><html><head></head>" +
				"<body><font style='color: rgba(" + secondaryColor.R + "," + secondaryColor.G + "," + secondaryColor.B + "," + secondaryColor.A + ")''>" + text + "</font></body></html>";
			// Clearing before Append makes the call replace the previous text instead of adding to
			// it.
			textView.Text = "";
			textView.Append (Android.Text.Html.FromHtml (coloredText));
			textView.LinksClickable = true;
			textView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
		}

		protected override void OnStart ()
		{
			base.OnStart ();
	
			// The count and price are refreshed on every start.
			_amount.Text = _menuItem.OrderCount.ToString ();
			UpdatePriceContainer ();
			// This runs after UpdatePriceContainer, so when the price is visible,
			// PriceWithCurrency overwrites the text that method set.
			if (_menuItem.PriceVisible) {
				_itemPrice.Text = _menuItem.PriceWithCurrency;
				FindViewById (Resource.Id.item_price_root).Visibility = ViewStates.Visible;
			} else {
				FindViewById (Resource.Id.item_price_root).Visibility = ViewStates.Gone;
			}

			//Lock delivery if needed
			if (LpBackend.Instance.IsFeatureActive ("delivery")) {
				FindViewById <View> (Resource.Id.delivery_controls_container).Visibility = ViewStates.Visible;
				if (_menuItem.OrderCount > 0) {
					ShowDeliveryAddRemoveControl ();
				} else {
					ShowDeliveryAddToCartControl ();
				}
			} else {
				FindViewById <View> (Resource.Id.delivery_controls_container).Visibility = ViewStates.Gone;
			}
		}

		public void ShowDeliveryAddToCartControl ()
		{
			_itemsAddToCartContainer.Visibility = ViewStates.Visible;
			_itemsControlContainer.Visibility = ViewStates.Gone;
		}

		public void ShowDeliveryAddRemoveControl ()
		{
			_itemsAddToCartContainer.Visibility = ViewStates.Gone;
			_itemsControlContainer.Visibility = ViewStates.Visible;
			_amount.Text = _menuItem.OrderCount.ToString ();
		}

		private void OnIncreaseAmount (object sender, System.EventArgs eventArgs)
		{
			// The count stops at 99; e.g. at 98 one tap applies 99, and further taps do nothing.
			if (_menuItem.OrderCount == 99) {
				return;
			}
			// The new count is computed from OrderCount and sent to the backend, and the label
			// shows that value directly.
			int amount = _menuItem.OrderCount + 1;
			LpBackend.Instance.ApplyItemCountToCart (_menuItem.Id, amount);
			_amount.Text = amount.ToString ();

			UpdateCartBar ();
		}

		private void OnDecreaseAmount(object sender, System.EventArgs eventArgs)
		{
			// The count never goes below 0 through this button; at 1 a tap applies 0.
			if (_menuItem.OrderCount == 0) {
				return;
			}
			int amount = _menuItem.OrderCount - 1;
			LpBackend.Instance.ApplyItemCountToCart (_menuItem.Id, amount);
			_amount.Text = amount.ToString ();

			UpdateCartBar ();
		}

		private void UpdatePriceContainer()
		{
			bool priceWasHidden;
			// Null or empty text hides the price with Invisible, so its layout space is kept.
			var priceToShow = _menuItem.GetPriceTextToShow (out priceWasHidden); 
			if(string.IsNullOrEmpty(priceToShow))
			{
				_itemPrice.Visibility = ViewStates.Invisible;
				return;
			}

			_itemPrice.Text = priceToShow;
			_itemPrice.Visibility = ViewStates.Visible;
		}

		protected override void OnContentUpdated (Bundle bundle = null)
		{
			// The image is reloaded only if it is loaded, the bundle is present and its CARD_ID
			// equals this item's id; the item is re-fetched first so the newest image is used.
			if (_menuItem.BigImage.IsLoaded () && bundle != null && bundle.GetInt ("CARD_ID") == _menuItem.Id) {
				_menuItem = LpBackend.Instance.GetMenuItem (_menuItem.Id);
				LoadLPImage (_itemImage, _menuItem.BigImage, Consts.ImageTypesToLoad.ImageView);
			}
			UpdateCartBar ();
			FindViewById<TextView> (Resource.Id.item_header).Text = _menuItem.PreviewText;

			// ?? "" keeps a null price from reaching the view.
			_itemPrice.Text = _menuItem.PriceWithCurrency ?? "";
			_itemPrice.Visibility = _menuItem.PriceVisible? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

			LoadHtmlToTextView (_menuItem.Description, FindViewById<TextView> (Resource.Id.item_description));

			// Runs last, so its visibility decision replaces the one set just above whenever
			// GetPriceTextToShow returns empty text.
			UpdatePriceContainer ();
		}

	}
}
