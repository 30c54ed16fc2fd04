/*
 * Shows the delivery cart as a list of menu cards with plus, minus and delete buttons, along with
 * the shared cart bar, which places the order when tapped on this screen. The activity builds a
 * RecyclerView around the nested adapter. The adapter reads its rows from
 * LpBackend.Instance.MenuCartItems and writes quantity changes straight back through
 * ApplyItemCountToCart. When content is updated, the activity refreshes the bar text and asks the
 * adapter to update. After a button tap the adapter itself toggles the activity's empty-cart icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Helpers;

namespace Frontend.Activities.Delivery
{
	[Activity(
        Theme = "@style/SyveTorTheme",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait,
        ParentActivity = typeof(ItemActivity))]
    [MetaData ("android.support.PARENT_ACTIVITY", Value = "frontend.activities.ItemActivity")]
    public partial class CartActivity : BaseDelivery
	{
        /// <summary>
        /// Empty-cart glyph. It starts hidden, and the adapter's click handler toggles it through
        /// the tapped view's context.
        /// </summary>
        private TextView _noItemsIcon;
        private CartAdapter2 _cardListAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView (Resource.Layout.activity_delivery_cart);
            SupportActionBar.Title = I18N.CART_HEADER;
            SupportActionBar.SetDisplayHomeAsUpEnabled (true);
            // _showPointsAction is inherited, and this screen turns it off.
            _showPointsAction = false;

            _noItemsIcon = FindViewById<TextView>(Resource.Id.cart_empty_list_icon);
            var lpTypeface = FontsLoader.LoadTypeface (this, "icon_fonts.ttf");
            _noItemsIcon.SetTypeface (lpTypeface, TypefaceStyle.Normal);

            _noItemsIcon.Text = "o";
            _noItemsIcon.Visibility = ViewStates.Gone;

            var list = FindViewById<RecyclerView>(Resource.Id.cart_recycler);
            // The null pack id is passed unchanged to the base adapter.
            _cardListAdapter = new CartAdapter2(null);
            // Stable ids rely on GetItemId returning a distinct value for each cart row.
            _cardListAdapter.HasStableIds = true;
            list.HasFixedSize = true;

            var layoutManager = new LinearLayoutManager(this);
            list.SetLayoutManager(layoutManager);
            list.SetAdapter(_cardListAdapter);

            // Must come after SetContentView, since InitCartBar finds the bar in this layout.
            InitCartBar ();
        }

        protected override void OnContentUpdated (Bundle param = null)
        {
            base.OnContentUpdated (param);
            // Both the bar text and the list are refreshed whenever content is updated.
            UpdateCartBar ();
            _cardListAdapter.Update (-1);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        partial class CartAdapter2 : UniversalRecyclerAdapter2<MenuCard>
        {
            /// <summary>
            /// Registers a single row type, the grid item layout, keyed by its view id.
            /// </summary>
            public CartAdapter2(object elementsPackId)
                : base(new Dictionary<int, int> { { Resource.Id.fragment_menu_item2_grid, Resource.Layout.fragment_menu_item2_grid } },
                       elementsPackId)
            {
            }

            /// <summary>
            /// The item id is 1 + DataItem.Id * 10, so a card with Id 7 gets 71. Rows of any other
            /// type, and positions outside _items, get -1.
            /// </summary>
            public override long GetItemId(int position)
            {
                try{
                    var item = _items [position];
                    if (item.ItemType == Resource.Id.fragment_menu_item2_grid)
                        return 1 + item.DataItem.Id * 10;
                }
                catch(ArgumentOutOfRangeException e){
                    return -1;
                }
                return -1;
            }

            /// <summary>
            /// One row per cart item, all of the grid type, in the backend's order. An empty cart
            /// gives an empty list.
            /// </summary>
            protected override IList<AdapterItem> GetAdapterItemList() {
                var itemList = new List<AdapterItem>();

                foreach (var o in LpBackend.Instance.MenuCartItems) 
                    itemList.Add(new AdapterItem(o, Resource.Id.fragment_menu_item2_grid));

                return itemList;
            }

            /// <summary>
            /// Binds one cart row: image, text, price, count and the three action buttons, each
            /// tagged with the card's Id for OnClick.
            /// </summary>
            protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, MenuCard dataItem) {
                if (itemType == Resource.Id.fragment_menu_item2_grid) {
                    var image = viewHolder.FindViewById<ImageView>(Resource.Id.menu_item_image);
                    var text = viewHolder.FindViewById<TextView>(Resource.Id.menu_item_text);
                    var price = viewHolder.FindViewById<TextView>(Resource.Id.menu_item_price);
                    var ordersCount = viewHolder.FindViewById<TextView>(Resource.Id.menu_item_orders_count);

                    var plus = viewHolder.FindViewById<TextView>(Resource.Id.menu_item_action_icon_plus);
                    var minus = viewHolder.FindViewById<TextView>(Resource.Id.menu_item_action_icon_minus);

                    var deleteContainer = viewHolder.FindViewById<TextView>(Resource.Id.menu_item_action_icon_delete);

                    var lpTypeface = FontsLoader.LoadTypeface (deleteContainer.Context, "icon_fonts.ttf");
                    deleteContainer.SetTypeface (lpTypeface, TypefaceStyle.Normal);
                    deleteContainer.Text = "l";

                    //seting up picture
                    if (dataItem.PreviewImage.IsLoaded()) {

                        // The Id-and-Version string is passed along with the image, so a new
                        // Version of the same card yields a different value.
                        this.LoadImageAsynchronously (
                            image, 
                            dataItem.Id, 
                            viewHolder, 
                            dataItem.PreviewImage.Image, 
                            dataItem.Id + " " + dataItem.Version, 
                            0,
                            0
                        );

                        image.Visibility = ViewStates.Visible;
                    }else {
                        // Invisible rather than Gone keeps the row's space reserved when the image
                        // is not loaded.
                        image.Visibility = ViewStates.Invisible;
                    }

                    // In list view mode the image is removed from the layout, whether or not it
                    // loaded.
                    if(LpBackend.Instance.Menu.MenuViewType == BackendLibrary.Backend.ModelFolder.Menu.ViewType.ListView)
                        image.Visibility = ViewStates.Gone;

                    // Blank preview text leaves the view's current text in place.
                    if(!string.IsNullOrWhiteSpace(dataItem.PreviewText))
                        text.Text = dataItem.PreviewText;

                    bool isSellout = false;
                    // Only the price text is used here; the sellout flag is discarded.
                    price.Text = dataItem.GetPriceTextToShow(out isSellout);

                    ordersCount.Text = dataItem.OrderCount.ToString();

                    // The card Id is stored under the delete container key on all three buttons,
                    // and OnClick reads it back from there.
                    plus.SetTag (Resource.Id.menu_item_delete_container, dataItem.Id);
                    minus.SetTag (Resource.Id.menu_item_delete_container, dataItem.Id);
                    deleteContainer.SetTag (Resource.Id.menu_item_delete_container, dataItem.Id);

                    plus.SetOnClickListener (this);
                    minus.SetOnClickListener (this);
                    deleteContainer.SetOnClickListener (this);
                }
            }

            /// <summary>
            /// Looks up the tapped card through its Id tag, changes its count in the backend cart
            /// and redraws the list.
            /// </summary>
            public override void OnClick(View v) {
                var tag = (int) v.GetTag (Resource.Id.menu_item_delete_container);
                var menuCard = FindDataItemById (tag);

                // After a tap, the empty-cart icon is shown exactly when the backend cart has no
                // items, using the CartActivity that owns the view.
                switch (v.Id) {
                    case Resource.Id.menu_item_action_icon_delete:
                        LpBackend.Instance.ApplyItemCountToCart (menuCard.Id, 0);
                        // Deleting removes a row, so the item list is rebuilt before notifying;
                        // plus and minus only change counts and keep the existing rows.
                        _items = GetAdapterItemList ();
                        NotifyDataSetChanged ();
                        break;

                    case Resource.Id.menu_item_action_icon_plus:
                        var itemCount = menuCard.OrderCount;
                        // Counts are capped at 99. At the cap the method returns early and skips
                        // the empty-icon update.
                        if (itemCount == 99)
                            return;

                        LpBackend.Instance.ApplyItemCountToCart (menuCard.Id, itemCount + 1);
                        NotifyDataSetChanged ();
                        break;

                    case Resource.Id.menu_item_action_icon_minus:
                        var itemCount2 = menuCard.OrderCount;
                        // A count of 1 is not lowered, so the last unit can only be removed
                        // through delete.
                        if (itemCount2 != 1) 
                            LpBackend.Instance.ApplyItemCountToCart (menuCard.Id, itemCount2 - 1);
                        
                        NotifyDataSetChanged ();
                        break;
                }

                ((v.Context as CartActivity)._noItemsIcon).Visibility = LpBackend.Instance.MenuCartItems.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
            }

            /// <summary>
            /// Returns the first card in _items with a matching Id, or null when none matches.
            /// </summary>
            private MenuCard FindDataItemById(int dataItemId) {
                return _items
                    .Where(adapterItem => adapterItem.DataItem != null && adapterItem.DataItem.Id == dataItemId)
                    .Select(adapterItem => adapterItem.DataItem)
                    .FirstOrDefault();
            }
        }

    }
}
