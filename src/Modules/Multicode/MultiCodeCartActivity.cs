/*
 * Shows the multicode cart as a list of the presents the backend reports for the multicode, with
 * decrease, increase and delete controls on each row and a bottom panel that shows the total
 * points price and acts as a continue action. CartAdapter2 builds its rows from
 * LpBackend.Instance.GetMulticodePresents and sends row clicks back to the backend. After each
 * change, the activity or the adapter runs the same check: a GetMulticodePresentsCount of zero
 * shows the empty message and hides the list and the panel, and any other count does the reverse.
 * The price text is then recomputed from GetMulticodePresentsPrice, so the panel follows the
 * backend's cart state.
 */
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
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Utils.i18n;
using Frontend;
using Frontend.Helpers;

namespace Modules.Multicode
{
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public partial class MulticodeCartActivity : BaseActivity
    {
        /// <summary>
        /// Created in OnCreate; OnContentUpdated and UpdateMulticodeCount call it, so they rely on
        /// OnCreate having run first.
        /// </summary>
        private CartAdapter2 _cardListAdapter;
        /// <summary>
        /// CartAdapter2.OnClick also reads this field and _bottomPanelView through the activity
        /// instance, which a nested class can do with private members.
        /// </summary>
        private View _noElementsView;
        private View _bottomPanelView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.MulticodeCartLayout);

            SupportActionBar.Title = I18N.MULTICODE_PRESENT_CART_HEADER;
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _showPointsAction = true;

            _bottomPanelView = FindViewById(Resource.Id.multicode_activity_bottom_panel);

            _noElementsView = FindViewById(Resource.Id.multicode_activity_text_nothing_to_show);
            // Starts hidden; the count checks in OnContentUpdated, UpdateMulticodeCount and the
            // adapter's OnClick decide later whether it shows.
            _noElementsView.Visibility = ViewStates.Gone;

            TextView noElementsViewImageView = FindViewById<TextView>(Resource.Id.multicode_payment_not_completed_icon_view);
            TextView noElementsViewMessageTextView = FindViewById<TextView>(Resource.Id.multicode_activity_nothing_to_show_text_view);

            noElementsViewMessageTextView.Text = I18N.MULTICODE_EMPTY_CART;

            // The label is a glyph from the icon font, so it only renders as an icon once the
            // typeface below is set.
            noElementsViewImageView.Text = "@";
            var iconTypeface = FontsLoader.LoadTypeface(this, FontsLoader.IconFontFilename);
            noElementsViewImageView.SetTypeface(iconTypeface, TypefaceStyle.Normal);

            ((Button)FindViewById(Resource.Id.multicode_activity_change_points_working_days_button)).Text = I18N.CONTINUE.ToUpper();
            // The continue button and the whole bottom panel run the same backend validation, so a
            // tap anywhere on the panel acts like continue.
            FindViewById(Resource.Id.multicode_activity_change_points_working_days_button).Click += (sender, args) =>
            {
                LpBackend.Instance.BonusCard.TeaspoonValidate();
            };

            var listView = FindViewById<RecyclerView>(Resource.Id.multicode_cart_list_view);
            // No pack id is passed. HasStableIds has to be set before the adapter is attached to
            // the RecyclerView, and it depends on GetItemId returning a distinct id for each row.
            _cardListAdapter = new CartAdapter2(null);
            _cardListAdapter.HasStableIds = true;

            // Tells RecyclerView that changes to the items do not alter the list view's own size,
            // so it can skip full layout passes.
            listView.HasFixedSize = true;

            var mLayoutManager = new LinearLayoutManager(this);
            listView.SetLayoutManager(mLayoutManager);
            listView.SetAdapter(_cardListAdapter);

            // The variable is reused for a second font: the points icon view gets button_font and
            // the uppercased continue label.
            iconTypeface = FontsLoader.LoadTypeface(this, "button_font.ttf");
            FindViewById<TextView>(Resource.Id.multicode_cart_points_will_be_spent_icon_text_view).SetTypeface(iconTypeface, TypefaceStyle.Normal);
            FindViewById<TextView>(Resource.Id.multicode_cart_points_will_be_spent_icon_text_view).Text = I18N.CONTINUE.ToUpper();
            // Initial price text; every later cart change writes it again.
            FindViewById<TextView>(Resource.Id.multicode_cart_points_will_be_spent_text_view).Text = I18N.MULTICODE_POINTS_WIIL_BE_SPENT(LpBackend.Instance.GetMulticodePresentsPrice());

            _bottomPanelView.Click += (sender, args) =>
            {
                LpBackend.Instance.BonusCard.TeaspoonValidate();
            };
        }

        /// <summary>
        /// Refreshes the rows, then sets visibility from the backend count. For example, a count of
        /// 0 shows only the empty message, and a count of 3 shows the list and the bottom panel.
        /// </summary>
        protected override void OnContentUpdated(Bundle param = null)
        {
            base.OnContentUpdated(param);

            _cardListAdapter.Update(-1);
            if (LpBackend.Instance.GetMulticodePresentsCount() == 0)
            {
                _noElementsView.Visibility = ViewStates.Visible;
                _bottomPanelView.Visibility = ViewStates.Gone;
                FindViewById(Resource.Id.multicode_cart_list_view).Visibility = ViewStates.Gone;
            }
            else
            {
                _noElementsView.Visibility = ViewStates.Gone;
                _bottomPanelView.Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.multicode_cart_list_view).Visibility = ViewStates.Visible;
            }

            FindViewById<TextView>(Resource.Id.multicode_cart_points_will_be_spent_text_view).Text = I18N.MULTICODE_POINTS_WIIL_BE_SPENT(LpBackend.Instance.GetMulticodePresentsPrice());
        }

        /// <summary>
        /// Runs the same refresh as OnContentUpdated. The present argument is not read, because
        /// only the backend's current cart state drives the result.
        /// </summary>
        public void UpdateMulticodeCount(Present present)
        {
            _cardListAdapter.Update(-1);
            if (LpBackend.Instance.GetMulticodePresentsCount() == 0)
            {
                _noElementsView.Visibility = ViewStates.Visible;
                _bottomPanelView.Visibility = ViewStates.Gone;
                FindViewById(Resource.Id.multicode_cart_list_view).Visibility = ViewStates.Gone;
            }
            else
            {
                _noElementsView.Visibility = ViewStates.Gone;
                _bottomPanelView.Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.multicode_cart_list_view).Visibility = ViewStates.Visible;
            }

            FindViewById<TextView>(Resource.Id.multicode_cart_points_will_be_spent_text_view).Text = I18N.MULTICODE_POINTS_WIIL_BE_SPENT(LpBackend.Instance.GetMulticodePresentsPrice());
        }

        private partial class CartAdapter2 : UniversalRecyclerAdapter2<Present>
        {
            /// <summary>
            /// Registers one item type whose view type and layout are both
            /// MulticodeCartItemViewLayout, and passes the pack id to the base adapter.
            /// </summary>
            public CartAdapter2(object elementsPackId)
                : base(new Dictionary<int, int> { { Resource.Layout.MulticodeCartItemViewLayout, Resource.Layout.MulticodeCartItemViewLayout } },
                       elementsPackId)
            {
            }

            /// <summary>
            /// Stable id formula: for Id 7 the result is 1 + 7 * 10 = 71. An item of any other type
            /// gives -1.
            /// </summary>
            public override long GetItemId(int position)
            {
                try
                {
                    AdapterItem adapterItem = _items[position];
                    if (adapterItem.ItemType == Resource.Layout.MulticodeCartItemViewLayout)
                    {
                        return 1 + adapterItem.DataItem.Id * 10;
                    }
                }
                catch (System.ArgumentOutOfRangeException)
                {
                    // An index outside the current _items list maps to -1 instead of throwing.
                    return -1;
                }

                return -1;
            }

            /// <summary>
            /// Each backend present becomes one row of the single cart item type. The list is built
            /// from the backend on every call, so it follows the backend's current presents.
            /// </summary>
            protected override IList<AdapterItem> GetAdapterItemList()
            {
                return LpBackend.Instance.GetMulticodePresents().Select(dataItem =>
                {
                    return new AdapterItem(dataItem, Resource.Layout.MulticodeCartItemViewLayout);
                }).ToList();
            }

            protected override void ProceedWithItem(UniversalRecyclerAdapter2<Present>.AdapterViewHolder viewHolder, int itemType, Present dataItem)
            {
                if (itemType == Resource.Layout.MulticodeCartItemViewLayout)
                {
                    var imageView = viewHolder.FindViewById<ImageView>(Resource.Id.multicode_cart_item_view_image_image_view);
                    var titleView = viewHolder.FindViewById<TextView>(Resource.Id.multicode_cart_item_view_title_text_view);
                    var pricesView = viewHolder.FindViewById<TextView>(Resource.Id.multicode_cart_item_view_price_text_view);
                    var multicodeCountView = viewHolder.FindViewById<TextView>(Resource.Id.multicode_cart_item_view_multicode_count_text_view);
                    var discountView = viewHolder.FindViewById<TextView>(Resource.Id.multicode_cart_item_view_decrease_count_icon_text_view);
                    var countView = viewHolder.FindViewById<TextView>(Resource.Id.multicode_cart_item_view_add_count_icon_text_view);
                    var deleteView = viewHolder.FindViewById<TextView>(Resource.Id.multicode_cart_item_view_delete_icon_text_view);

                    // The delete label is an icon-font glyph, so its typeface is set on every
                    // bind.
                    var iconTypeface = FontsLoader.LoadTypeface(deleteView.Context, FontsLoader.IconFontFilename);
                    deleteView.SetTypeface(iconTypeface, TypefaceStyle.Normal);
                    deleteView.Text = "l";

                    // The image loads only when the preview is already loaded. Otherwise the view
                    // is Invisible rather than Gone, so the row keeps its layout space.
                    if (dataItem.PreviewImage.IsLoaded())
                    {
                        // The last argument joins Id and Version with a space; for example, Id 12
                        // and version 3 give "12 3".
                        LoadImageAsynchronously(imageView, dataItem.Id, viewHolder, dataItem.PreviewImage.Image, "" + dataItem.Id + " " + dataItem.Version);
                        imageView.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        imageView.Visibility = ViewStates.Invisible;
                    }

                    // Blank or whitespace preview text is not written, and the title keeps
                    // whatever text it had.
                    if (!string.IsNullOrWhiteSpace(dataItem.PreviewText))
                    {
                        titleView.Text = dataItem.PreviewText;
                    }

                    bool needsToDisplayActionIcon;
                    pricesView.Text = dataItem.GetPriceTextToShow(out needsToDisplayActionIcon);

                    multicodeCountView.Text = "" + dataItem.MulticodeCount;

                    // The coin price block shows only when the hide_points_everywhere feature is
                    // off and the present's price is visible; if either condition fails, it is
                    // hidden.
                    if (!LpBackend.Instance.IsFeatureActive("hide_points_everywhere") && dataItem.PriceVisible)
                    {
                        viewHolder.FindViewById(Resource.Id.card_sale_layout).Visibility = ViewStates.Visible;

                        var typeface = FontsLoader.LoadTypeface(pricesView.Context, "coin_font.ttf");
                        viewHolder.FindViewById<TextView>(Resource.Id.multicode_cart_item_view_coins_buy_icon_text_view).SetTypeface(typeface, TypefaceStyle.Normal);

                        viewHolder.FindViewById<TextView>(Resource.Id.multicode_cart_item_view_coins_buy_icon_text_view).Text = "A";
                    }
                    else
                    {
                        viewHolder.FindViewById(Resource.Id.card_sale_layout).Visibility = ViewStates.Gone;
                    }

                    // All three controls store the present Id under the same tag key, so OnClick
                    // reads it with one key whichever control was tapped.
                    discountView.SetTag(Resource.Id.multicode_cart_item_view_add_count_icon_text_view, dataItem.Id);
                    countView.SetTag(Resource.Id.multicode_cart_item_view_add_count_icon_text_view, dataItem.Id);
                    deleteView.SetTag(Resource.Id.multicode_cart_item_view_add_count_icon_text_view, dataItem.Id);

                    // The adapter handles all three clicks itself, and OnClick tells them apart by
                    // view Id.
                    discountView.SetOnClickListener(this);
                    countView.SetOnClickListener(this);
                    deleteView.SetOnClickListener(this);
                }
            }

            /// <summary>
            /// Changes the cart for one tapped control, then repeats the activity's empty-state and
            /// price refresh so the screen follows the change.
            /// </summary>
            public override void OnClick(View v)
            {
                // Unboxes the Id stored in ProceedWithItem, so the tag must hold an int.
                int dataItemId = (int)v.GetTag(Resource.Id.multicode_cart_item_view_add_count_icon_text_view);

                var clickedPresent = FindDataItemById(dataItemId);
                switch (v.Id)
                {
                    // Delete sets the count to zero directly on the present, then rebuilds _items
                    // from the backend before notifying the adapter.
                    case Resource.Id.multicode_cart_item_view_delete_icon_text_view:
                        clickedPresent.MulticodeCount = 0;
                        _items = GetAdapterItemList();
                        NotifyDataSetChanged();
                        break;
                    // Increase and decrease go through the backend and only notify the adapter,
                    // keeping the current _items list.
                    case Resource.Id.multicode_cart_item_view_add_count_icon_text_view:
                        LpBackend.Instance.OnClickedAddPresentInMulticode(clickedPresent);
                        NotifyDataSetChanged();
                        break;
                    case Resource.Id.multicode_cart_item_view_decrease_count_icon_text_view:

                        LpBackend.Instance.OnClickedRemovePresentInMulticode(clickedPresent);
                        NotifyDataSetChanged();
                        break;
                }

                // Assumes the clicked view's Context is the MulticodeCartActivity. The two
                // branches match OnContentUpdated.
                if (LpBackend.Instance.GetMulticodePresentsCount() == 0)
                {
                    (v.Context as MulticodeCartActivity)._noElementsView.Visibility = ViewStates.Visible;
                    (v.Context as MulticodeCartActivity)._bottomPanelView.Visibility = ViewStates.Gone;
                    (v.Context as MulticodeCartActivity).FindViewById(Resource.Id.multicode_cart_list_view).Visibility = ViewStates.Gone;
                }
                else
                {
                    (v.Context as MulticodeCartActivity)._noElementsView.Visibility = ViewStates.Gone;
                    (v.Context as MulticodeCartActivity)._bottomPanelView.Visibility = ViewStates.Visible;
                    (v.Context as MulticodeCartActivity).FindViewById(Resource.Id.multicode_cart_list_view).Visibility = ViewStates.Visible;
                }

                (v.Context as MulticodeCartActivity).FindViewById<TextView>(Resource.Id.multicode_cart_points_will_be_spent_text_view).Text = I18N.MULTICODE_POINTS_WIIL_BE_SPENT(LpBackend.Instance.GetMulticodePresentsPrice());
            }

            /// <summary>
            /// Searches the rows currently held and skips rows without data. Returns the first
            /// present with a matching Id, or null when none matches.
            /// </summary>
            private Present FindDataItemById(int dataItemId)
            {
                return _items.Where((adapterItem) => adapterItem.DataItem != null && adapterItem.DataItem.Id == dataItemId).Select(adapterItem => adapterItem.DataItem).FirstOrDefault();
            }
        }
    }
}
