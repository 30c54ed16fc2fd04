/*
 * Shows the items of one delivery menu category as a two-column card grid and lets the user change
 * each item's cart count in place. OnCreate reads the category id from the launching intent and
 * finishes at once when no category matches it. Otherwise it wires a RecyclerView to a
 * DeliveryCategoryAdapter that pulls its cards from the backend for that same id, and it pre-fills
 * the recycled view pool. The adapter binds text cards with a checkbox and minus/plus buttons;
 * their handlers find the card id and sibling views through view tags, push the new count to the
 * backend cart and update the labels directly. OnStart and some content-update notifications
 * refresh the cart bar and the adapter.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Frontend.Activities.Delivery
{
    /// <summary>
    /// SingleTop delivers a new intent to the existing instance when this screen is already on top,
    /// instead of stacking a second one; the parent activity and the matching metadata give the Up
    /// button its target.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        ParentActivity = typeof(DeliveryMenuActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.DeliveryMenuActivity" )]
    /// <summary>
    /// Represents the category screen for the delivery mode.
    /// </summary>
    public class CategoryActivity : BaseDelivery
    { 
        /// <summary>
        /// Created in OnCreate only after the category lookup succeeds; OnStart and
        /// OnContentUpdated use it without a null check.
        /// </summary>
        private DeliveryCategoryAdapter _adapter;
        /// <summary>
        /// Resolved from the intent id; here it serves as the gate that ends the screen when lookup
        /// fails, and as the source of the bar title.
        /// </summary>
        private BackendLibrary.Backend.ModelFolder.MenuCategory _category;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.screen_content);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _showPointsAction = false;

            // A missing extra yields -1; the lookup result, not this id, decides whether the
            // screen continues.
            int categoryId = Intent.GetIntExtra("DELIVERY_CATEGORY_ID", -1);
            _category = BackendLibrary.Backend.ModelFolder.MenuCategory.FindCategoryById(categoryId);

            if(_category == null)
            {
                // Finish and return go together: without the return, the code below would read the
                // null category and build an adapter for an id with no category.
                Finish();
                return;
            }

            // The action bar shows the category header only when the backend reports this feature
            // switch as active; otherwise the theme's default title stays.
            if(BackendLibrary.LpBackend.Instance.IsFeatureActive("show-section-names-on-navigation-bar")){
                SupportActionBar.Title = _category.HeaderText;
            }

            Android.Support.V7.Widget.RecyclerView rv = FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recycler_view);

            // The adapter keeps the category id as its ElementsPackId and casts it back to int in
            // GetAdapterItemList, so the boxed value here must be an int.
            _adapter = new DeliveryCategoryAdapter(categoryId);
            // Stable ids let the RecyclerView match items across updates; they come from the base
            // adapter's GetItemId, because this adapter does not override it.
            _adapter.HasStableIds = true;

            //we set this flag to improve card removal animations performance
            rv.HasFixedSize = true;

            //set maximum items in recycler pools
            rv.GetRecycledViewPool().SetMaxRecycledViews(Resource.Id.card_section, 1);
            // Pool limits are keyed by view type, and in this adapter family the view types are
            // resource ids. At most one recycled section header and twenty simple cards are kept.
            rv.GetRecycledViewPool().SetMaxRecycledViews(Resource.Id.card_delivery_simple, 20);

            // Two spans per row; the span lookup asks the adapter how many columns each item
            // takes, so an item can fill one or both.
            Android.Support.V7.Widget.GridLayoutManager lm = new Android.Support.V7.Widget.GridLayoutManager(this, 2);
            lm.SetSpanSizeLookup(new Helpers.ApplicationCardsSpanSizeLookup(_adapter));
            rv.SetLayoutManager(lm);

            rv.AddItemDecoration(new Frontend.Helpers.ApplicationCardsItemDecorator(this));
            rv.SetAdapter(_adapter);

            //pre-create view holders for the cards of this category
            foreach (BackendLibrary.UserInterface.IMainScreenElement element in BackendLibrary.LpBackend.Instance.GetMenuItemsCards(categoryId))
            {
                // Each backend element is mapped to a view type for this screen; -1 means the
                // adapter has no layout for it, so that element gets no pre-created holder.
                int viewType = _adapter.GetViewIdByMainScreenElementType(element.GetScreenCardType(BackendLibrary.ApplicationScreenType.DeliveryCategoryScreen));
                if (viewType != -1)
                {
                    // Holders are built up front and placed in the shared pool so the first binds
                    // do not have to inflate them; the pool limits set above cap how many of each
                    // type are kept.
                    Android.Support.V7.Widget.RecyclerView.ViewHolder holder = _adapter.CreateViewHolder(rv, viewType);
                    rv.GetRecycledViewPool().PutRecycledView(holder);
                }
            }

            InitCartBar();

            var bgDrawable = Resources.GetDrawable(Resource.Drawable.bg_buttons) as Android.Graphics.Drawables.BitmapDrawable;
            // The tiled navbar background is used only when the button background is a bitmap
            // taller than 2 pixels; any other drawable, or a null cast result, falls back to the
            // plain navbar color.
            if(bgDrawable!=null && bgDrawable.Bitmap.Height > 2)
                FindViewById<ViewGroup>(Resource.Id.nav_bar).SetBackgroundResource(Resource.Drawable.bg_navbar_repeat);
            else
                FindViewById<ViewGroup>(Resource.Id.nav_bar).SetBackgroundResource(Resource.Color.navbar);

            // When the backend reports only one menu category, this screen also reports the
            // navigation event that DeliveryMenuActivity sends unconditionally from its own
            // OnCreate.
            if (BackendLibrary.LpBackend.Instance.IsOneMenuCategory())
                BackendLibrary.LpBackend.Instance.OnNavigatedToDeliveryMenuScreen();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Runs on every start, so cart counts changed while the screen was hidden show up; -1
            // is the Update argument here and in the content-update handler.
            UpdateCartBar();
            _adapter.Update(-1);
        }

        protected override void OnContentUpdated(Bundle bundle)
        {
            // The data set is redrawn on every content update, whatever its type; only the listed
            // update types also refresh the cart bar and call Update.
            _adapter.NotifyDataSetChanged();
            // A null bundle, or one without UPDATE_TYPE, leaves -1, which matches no case below.
            int updateType = -1;
            if(bundle!=null && bundle.ContainsKey("UPDATE_TYPE")){
                updateType = bundle.GetInt("UPDATE_TYPE");    
            }

            switch(updateType){
                case 102:
                case 108:
                    UpdateCartBar();
                    _adapter.Update(-1);
                    break;
            }
        }

        /// <summary>
        /// Binds the cards of one category. Card ids and related views are stored as tags on the
        /// bound views, so the shared handlers find their card and sibling views without per-row
        /// state. Each bind rewrites these tags because RecyclerView reuses holders.
        /// </summary>
        private class DeliveryCategoryAdapter : Frontend.Helpers.ApplicationCardsAdapter
        { 
            /// <summary>
            /// Keys for View.SetTag(int, object), which Android requires to be resource ids; the
            /// handlers read back with the same keys what the bind methods stored.
            /// </summary>
            private const int TAG_KEY_CARD_ID = 2131099732;
            private const int TAG_KEY_CLICKED_ITEM_ID = 2131099736;
            private const int TAG_KEY_INDICATOR_CONTAINER = 2131099738;
            private const int TAG_KEY_VALUE_LABEL = 2131099739;
            private const int TAG_KEY_CHECKBOX = 2131099740;

            /// <summary>
            /// elementsPackId carries the category id and must be a boxed int, since
            /// GetAdapterItemList casts it to int.
            /// </summary>
            public DeliveryCategoryAdapter(object elementsPackId = null) : base(elementsPackId)
            {
                
            }

            protected override System.Collections.Generic.IList<Helpers.UniversalRecyclerAdapter2<BackendLibrary.UserInterface.IMainScreenElement>.AdapterItem> GetAdapterItemList()
            {
                // Reads the current backend card list for the category on each call, using the id
                // held in ElementsPackId.
                return ConvertToAdapterItems(BackendLibrary.LpBackend.Instance.GetMenuItemsCards((int)ElementsPackId));
            }

            public override BackendLibrary.ApplicationScreenType GetScreenType()
            {
                // Matches the screen type used in CategoryActivity.OnCreate to choose view types
                // for the pre-created holders, so both pick the same layouts.
                return BackendLibrary.ApplicationScreenType.DeliveryCategoryScreen;
            }

            public override void ProceedWithSectionHeaderElement(Frontend.Helpers.UniversalRecyclerAdapter2<BackendLibrary.UserInterface.IMainScreenElement>.AdapterViewHolder viewHolder, BackendLibrary.UserInterface.IMainScreenElement element)
            {
                Button redeemAllButton = viewHolder.FindViewById<Button>(Resource.Id.redeem_all_button);
                // Section headers on this screen never show the redeem-all button; it is hidden on
                // every bind because a reused holder may carry another state.
                redeemAllButton.Visibility = ViewStates.Gone;

                // Header elements here are expected to be MenuCategory instances; the as-cast
                // gives null for any other type.
                string header = (element as BackendLibrary.Backend.ModelFolder.MenuCategory).HeaderText;
                TextView headerLabel = viewHolder.FindViewById<TextView>(Resource.Id.header_label);
                headerLabel.Text = header;
            }

            public override void ProceedWithSimpleCardElement(Frontend.Helpers.UniversalRecyclerAdapter2<BackendLibrary.UserInterface.IMainScreenElement>.AdapterViewHolder viewHolder, BackendLibrary.UserInterface.IMainScreenElement element)
            {
                View sectionView = viewHolder.FindViewById<View>(Resource.Id.element_content);

                BackendLibrary.Backend.ModelFolder.MenuCard card = (element as BackendLibrary.Backend.ModelFolder.MenuCard);
                // The base adapter fills the shared card content at the row width and image height
                // it supplies; only the click wiring is specific to this screen.
                this.PopulateCardContent(viewHolder, card, SectionRowWidth, CardImageHeight);

                //bind click event
                sectionView.SetTag(TAG_KEY_CLICKED_ITEM_ID, card.Id);
                // The adapter itself is the listener; OnClick reads the card id back from
                // TAG_KEY_CLICKED_ITEM_ID.
                sectionView.SetOnClickListener(this);
            }

            public override void ProceedWithDeliveryCardImageElement(Frontend.Helpers.UniversalRecyclerAdapter2<BackendLibrary.UserInterface.IMainScreenElement>.AdapterViewHolder viewHolder, BackendLibrary.UserInterface.IMainScreenElement element)
            {
                View sectionView = viewHolder.FindViewById<View>(Resource.Id.element_content);

                BackendLibrary.Backend.ModelFolder.MenuCard card = (element as BackendLibrary.Backend.ModelFolder.MenuCard);
                // Same as the simple card, but filled through the base adapter's menu-card
                // populator.
                this.PopulateMenuCardContent(viewHolder, card, SectionRowWidth, CardImageHeight);

                //bind click event
                sectionView.SetTag(TAG_KEY_CLICKED_ITEM_ID, card.Id);
                sectionView.SetOnClickListener(this);

            }

            public override void ProceedWithButtonTextElement(Frontend.Helpers.UniversalRecyclerAdapter2<BackendLibrary.UserInterface.IMainScreenElement>.AdapterViewHolder viewHolder, BackendLibrary.UserInterface.IMainScreenElement element)
            {
                View sectionView = viewHolder.FindViewById<View>(Resource.Id.element_content);

                // Removing and then adding the element's Action leaves exactly one subscription of
                // that handler, even when the same holder is bound again to the same element.
                TorriDor.Utils.UserInterface.ButtonTextElement buttonTextElement = (element as TorriDor.Utils.UserInterface.ButtonTextElement);
                TextView valueView = viewHolder.FindViewById<TextView>(Resource.Id.callback_text_btn);
                // This is the view with id nav_bar inside the card holder, not the activity's
                // navigation bar.
                View redeemButton = viewHolder.FindViewById<View>(Resource.Id.nav_bar);
                valueView.Text = buttonTextElement.Text;
                redeemButton.Click -= buttonTextElement.Action;
                redeemButton.Click += buttonTextElement.Action;
            }

            /// <summary>
            /// Text cards carry inline ordering controls: the checkbox switches between zero and
            /// one, the minus and plus buttons step the count, and the counter row is visible only
            /// while the count is above zero.
            /// </summary>
            public override void ProceedWithDeliveryCardTextElement(Frontend.Helpers.UniversalRecyclerAdapter2<BackendLibrary.UserInterface.IMainScreenElement>.AdapterViewHolder viewHolder, BackendLibrary.UserInterface.IMainScreenElement element)
            {
                View sectionView = viewHolder.FindViewById<View>(Resource.Id.element_content);
                BackendLibrary.Backend.ModelFolder.MenuCard card = (element as BackendLibrary.Backend.ModelFolder.MenuCard);

                Android.Support.V7.Widget.AppCompatCheckBox cb = viewHolder.FindViewById<Android.Support.V7.Widget.AppCompatCheckBox>(Resource.Id.item_checkbox);
                TextView textView = viewHolder.FindViewById<TextView>(Resource.Id.item_name_label);
                TextView priceLable = viewHolder.FindViewById<TextView>(Resource.Id.item_price_label);

                LinearLayout ll = viewHolder.FindViewById<LinearLayout>(Resource.Id.indicator_container);
                TextView remBtn = viewHolder.FindViewById<TextView>(Resource.Id.rem_btn);
                TextView cntLabel = viewHolder.FindViewById<TextView>(Resource.Id.value_label);
                TextView plsBtn = viewHolder.FindViewById<TextView>(Resource.Id.pls_btn);

                //Fill RecyclerView elements with data
                textView.Text = card.PreviewText;

                bool startFromFromLabel;
                // The price text is always computed but shown only when the card allows it;
                // Invisible rather than Gone keeps the label's layout space.
                string priceToShow = card.GetPriceTextToShow(out startFromFromLabel);
                if (card.PriceVisible)
                {
                   priceLable.Text = priceToShow;
                   priceLable.Visibility = ViewStates.Visible;
                }
                else{
                   priceLable.Visibility = ViewStates.Invisible;
                }

                // The bound state comes from the backend count. For example, OrderCount 3 shows
                // the counter row with "3" and a checked box, while 0 hides the row, sets "0" and
                // unchecks.
                int orderCount = card.OrderCount;
                ll.Visibility = (orderCount>0)?  ViewStates.Visible : ViewStates.Invisible;
                cntLabel.Text = orderCount.ToString();
                cb.Checked = orderCount > 0;

                //Bind events
                cb.SetTag(TAG_KEY_CARD_ID, card.Id); //Used for programmatically check and UnCheck option
                // Each control gets the card id plus the sibling views its handler changes; the
                // plus button only updates the label, so it gets no indicator or checkbox tag.
                cb.SetTag(TAG_KEY_INDICATOR_CONTAINER, ll);
                cb.SetTag(TAG_KEY_VALUE_LABEL, cntLabel);
                // The handler is attached to Click, not to the checked-change event, so setting
                // Checked above does not write to the cart. Removing before adding keeps a single
                // subscription on reused holders.
                cb.Click -= this.CheckboxOnCheckedChange;
                cb.Click += this.CheckboxOnCheckedChange;

                remBtn.SetTag(TAG_KEY_CARD_ID, card.Id);
                remBtn.SetTag(TAG_KEY_VALUE_LABEL, cntLabel);
                remBtn.SetTag(TAG_KEY_INDICATOR_CONTAINER, ll);
                remBtn.SetTag(TAG_KEY_CHECKBOX, cb);
                // Minus also needs the checkbox, because going from 1 to 0 unchecks it.
                remBtn.Click -= this.MinusButtonOnClick;
                remBtn.Click += this.MinusButtonOnClick;

                plsBtn.SetTag(TAG_KEY_CARD_ID, card.Id);
                plsBtn.SetTag(TAG_KEY_VALUE_LABEL, cntLabel);
                plsBtn.Click -= this.PlusButtonOnClick;
                plsBtn.Click += this.PlusButtonOnClick;

                sectionView.SetTag(TAG_KEY_CARD_ID, card.Id);
                sectionView.SetTag(TAG_KEY_CHECKBOX, cb);
                sectionView.SetTag(TAG_KEY_VALUE_LABEL, cntLabel);
                sectionView.SetTag(TAG_KEY_INDICATOR_CONTAINER, ll);
            }

            private void CardViewOnClick(object sender, EventArgs eventArgs)
            {
                int tag = (int) (sender as View).GetTag(TAG_KEY_CARD_ID);
                BackendLibrary.Backend.ModelFolder.MenuCard card = BackendLibrary.LpBackend.Instance.GetMenuItem(tag);

                TextView valueView = (sender as View).GetTag(TAG_KEY_VALUE_LABEL) as TextView;
                LinearLayout ll = (sender as View).GetTag(TAG_KEY_INDICATOR_CONTAINER) as LinearLayout;
                Android.Support.V7.Widget.AppCompatCheckBox checkbox = (sender as View).GetTag(TAG_KEY_CHECKBOX) as Android.Support.V7.Widget.AppCompatCheckBox;
                if (!checkbox.Checked)
                {
                    if (card.OrderCount > 0) return;

                    valueView.Text = (1).ToString();
                    BackendLibrary.LpBackend.Instance.ApplyItemCountToCart(card.Id, 1);

                    ll.Visibility = ViewStates.Visible;
                    checkbox.Checked = true;
                }
                else
                {
                    if (card.OrderCount <= 0) return;

                    ll.Visibility = ViewStates.Invisible;
                    BackendLibrary.LpBackend.Instance.ApplyItemCountToCart(card.Id, 0);
                    checkbox.Checked = false;
                }
            }

            /// <summary>
            /// Reads the count from the label text, not from the backend. A label of 1 hides the
            /// row, unchecks the box and sets the cart count to 0; a label of 3 becomes 2 and 2 is
            /// sent; 0 or less changes nothing.
            /// </summary>
            private void MinusButtonOnClick(object sender, EventArgs eventArgs)
            {
                int tag = (int)(sender as View).GetTag(TAG_KEY_CARD_ID);
                BackendLibrary.Backend.ModelFolder.MenuCard card = BackendLibrary.LpBackend.Instance.GetMenuItem(tag);
                TextView valueView = (sender as View).GetTag(TAG_KEY_VALUE_LABEL) as TextView;
                LinearLayout ll = (sender as View).GetTag(TAG_KEY_INDICATOR_CONTAINER) as LinearLayout;
                Android.Support.V7.Widget.AppCompatCheckBox checkbox = (sender as View).GetTag(TAG_KEY_CHECKBOX) as Android.Support.V7.Widget.AppCompatCheckBox;

                if (Convert.ToInt32(valueView.Text) == 1)
                {
                    ll.Visibility = ViewStates.Invisible;
                    checkbox.Checked = false;
                    BackendLibrary.LpBackend.Instance.ApplyItemCountToCart(card.Id, 0);
                }
                else if(Convert.ToInt32(valueView.Text) > 1)
                {
                    valueView.Text = (Convert.ToInt32(valueView.Text)-1).ToString();
                    // The cart gets the label's new value, so the label and the cart stay equal.
                    BackendLibrary.LpBackend.Instance.ApplyItemCountToCart(card.Id, Convert.ToInt32(valueView.Text));
                }
            }

            private void PlusButtonOnClick(object sender, EventArgs eventArgs)
            {
                int tag = (int)(sender as View).GetTag(TAG_KEY_CARD_ID);
                BackendLibrary.Backend.ModelFolder.MenuCard card = BackendLibrary.LpBackend.Instance.GetMenuItem(tag);
                TextView valueView = (sender as View).GetTag(TAG_KEY_VALUE_LABEL)as TextView;

                // Plus caps the count at 99: a label of 98 becomes 99 and is sent, while a label
                // of 99 stays as it is.
                if (Convert.ToInt32(valueView.Text) < 99)
                {
                    valueView.Text = (Convert.ToInt32(valueView.Text) + 1).ToString();
                    BackendLibrary.LpBackend.Instance.ApplyItemCountToCart(card.Id, Convert.ToInt32(valueView.Text));
                }
            }

            /// <summary>
            /// Runs on click after the checkbox has already toggled itself, so Checked is the new
            /// state. Checking when the backend count is already above zero, or unchecking when it
            /// is zero, returns without touching the cart.
            /// </summary>
            private void CheckboxOnCheckedChange(object sender, EventArgs checkedChangeEventArgs)
            {
                int tag = (int)(sender as View).GetTag(TAG_KEY_CARD_ID);
                BackendLibrary.Backend.ModelFolder.MenuCard card = BackendLibrary.LpBackend.Instance.GetMenuItem(tag);
                int countBeforeChange = card.OrderCount;

                LinearLayout ll = (sender as View).GetTag(TAG_KEY_INDICATOR_CONTAINER) as LinearLayout;
                TextView valueView = (sender as View).GetTag(TAG_KEY_VALUE_LABEL) as TextView;
                if ((sender as Android.Widget.CheckBox).Checked)
                {
                    if (countBeforeChange > 0)
                        return;
                    // Checking starts the count at 1, on the label and in the cart.
                    valueView.Text = (1).ToString();
                    BackendLibrary.LpBackend.Instance.ApplyItemCountToCart(card.Id, 1);
                    ll.Visibility = ViewStates.Visible;
                }
                else
                {
                    if (countBeforeChange <= 0)
                        return;
                    ll.Visibility = ViewStates.Invisible;
                    // Unchecking sends 0 to the cart; the label keeps its old text while the row
                    // is hidden and is reset to 1 on the next check.
                    BackendLibrary.LpBackend.Instance.ApplyItemCountToCart(card.Id, 0);
                }
            }

            /// <summary>
            /// Only card bodies react: the id stored under TAG_KEY_CLICKED_ITEM_ID is converted
            /// through its string form and passed to the backend's item-click handler for this
            /// screen.
            /// </summary>
            public override void OnClick(View v)
            {
                switch(v.Id){
                    case Resource.Id.element_content:
                        BackendLibrary.LpBackend.Instance.OnClickedMenuItemOnDeliveryCategoryScreen(Convert.ToInt32(v.GetTag(TAG_KEY_CLICKED_ITEM_ID).ToString()));
                        break;
                    case Resource.Id.indicator_container:
                        //Do nothing
                        break;
                }
            }
        }
    }
}
