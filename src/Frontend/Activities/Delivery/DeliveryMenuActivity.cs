/*
 * Shows the delivery menu as a two-column grid of category cards and passes a tapped category to
 * the backend. OnCreate builds the RecyclerView with a DeliveryAdapter that reads the category
 * cards from the backend, pre-creates holders for them, sets up the cart bar and the nav bar
 * background, and then reports the navigation to the backend. OnStart and some content-update
 * notifications refresh the cart bar and the adapter, and Up finishes the activity. The adapter
 * overrides GetItemId to give stable ids built from each item's view type and, for some types, the
 * section or card id.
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
    //Deliver InitialActivity
    [Activity(Theme = "@style/SyveTorTheme",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        ParentActivity = typeof(MainScreenActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.MainScreenActivity")]

    /// <summary>
    /// Represents the menu screen for the delivery mode.
    /// </summary>
    public class DeliveryMenuActivity : BaseDelivery
    { 
        private DeliveryAdapter _adapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.screen_content);

            // The bar title uses the menu-wide header, and only when the backend reports this
            // feature switch as active.
            if(BackendLibrary.LpBackend.Instance.IsFeatureActive("show-section-names-on-navigation-bar"))
                SupportActionBar.Title = BackendLibrary.LpBackend.Instance.Menu.Header;

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            _showPointsAction = false;

            Android.Support.V7.Widget.RecyclerView rv = FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.recycler_view);

            // Unlike the category screen, this adapter takes no pack id, because its items are the
            // full category list.
            _adapter = new DeliveryAdapter();
            // Stable ids here come from the GetItemId override below.
            _adapter.HasStableIds = true;

            //we set this flag to improve card removal animations performance
            rv.HasFixedSize = true;

            //set maximum items in recycler pools
            rv.GetRecycledViewPool().SetMaxRecycledViews(Resource.Id.card_section, 1);
            // At most one recycled section header and twenty simple cards are kept, keyed by view
            // type.
            rv.GetRecycledViewPool().SetMaxRecycledViews(Resource.Id.card_delivery_simple, 20);

            Android.Support.V7.Widget.GridLayoutManager lm = new Android.Support.V7.Widget.GridLayoutManager(this, 2);
            lm.SetSpanSizeLookup(new Helpers.ApplicationCardsSpanSizeLookup(_adapter));
            rv.SetLayoutManager(lm);

            rv.AddItemDecoration(new Frontend.Helpers.ApplicationCardsItemDecorator(this));
            rv.SetAdapter(_adapter);

            //pre-create view holders for the category cards
            foreach (BackendLibrary.UserInterface.IMainScreenElement element in BackendLibrary.LpBackend.Instance.GetMenuCategoriesCards())
            {
                // Uses DeliveryOrMenuScreen, the same type DeliveryAdapter.GetScreenType returns,
                // so the pre-created holders have the view types the adapter will request.
                int viewType = _adapter.GetViewIdByMainScreenElementType(element.GetScreenCardType(BackendLibrary.ApplicationScreenType.DeliveryOrMenuScreen));
                if (viewType != -1)
                {
                    Android.Support.V7.Widget.RecyclerView.ViewHolder holder = _adapter.CreateViewHolder(rv, viewType);
                    rv.GetRecycledViewPool().PutRecycledView(holder);
                }
            }

            InitCartBar();

            var bgDrawable = Resources.GetDrawable(Resource.Drawable.bg_buttons) as Android.Graphics.Drawables.BitmapDrawable;
            if(bgDrawable!=null && bgDrawable.Bitmap.Height > 2)
                FindViewById<ViewGroup>(Resource.Id.nav_bar).SetBackgroundResource(Resource.Drawable.bg_navbar_repeat);
            else
                FindViewById<ViewGroup>(Resource.Id.nav_bar).SetBackgroundResource(Resource.Color.navbar);

            // Reported on every create, whereas CategoryActivity reports it only when there is a
            // single category.
            BackendLibrary.LpBackend.Instance.OnNavigatedToDeliveryMenuScreen();
        }

        protected override void OnStart()
        {
            base.OnStart();
            UpdateCartBar();
            _adapter.Update(-1);
        }

        /// <summary>
        /// Unlike CategoryActivity, the data set is not redrawn for other update types; only the
        /// two listed ones refresh the cart bar and call Update.
        /// </summary>
        protected override void OnContentUpdated(Bundle bundle = null)
        {
            int updateType = -1;
            if (bundle != null && bundle.ContainsKey("UPDATE_TYPE"))
            {
                updateType = bundle.GetInt("UPDATE_TYPE");
            }
            switch (updateType)
            {
                case 102:
                case 107:
                    UpdateCartBar();
                    _adapter.Update(-1);
                    break;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Up finishes this screen, returning to whatever lies beneath it on the back stack
                // instead of launching the declared parent.
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        private class DeliveryAdapter : Frontend.Helpers.ApplicationCardsAdapter
        {
            private const int TAG_KEY_CLICKED_ITEM_ID = 2131099736;

            public DeliveryAdapter() : base(null)
            {
            }

            protected override System.Collections.Generic.IList<Helpers.UniversalRecyclerAdapter2<BackendLibrary.UserInterface.IMainScreenElement>.AdapterItem> GetAdapterItemList()
            {
                return ConvertToAdapterItems(BackendLibrary.LpBackend.Instance.GetMenuCategoriesCards());
            }

            public override BackendLibrary.ApplicationScreenType GetScreenType()
            {
                return BackendLibrary.ApplicationScreenType.DeliveryOrMenuScreen;
            }

            //In case all menu categories are empty then back-end will send empty list. In those scenarios Applications
            //By default will drive to start screen. Hence no need to handle this.

            public override long GetItemId(int position)
            {
                // Each id is a per-type code plus, for some types, the section or card id times
                // ten. For example, a simple card for id 4 gets 6 + 40 = 46, and the section card
                // with that id gets 3 + 40 = 43.
                try
                {
                    var item = _items[position];
                    switch (item.ItemType)
                    {
                        case Resource.Id.card_delivery_section:
                            return 1;
                        case Resource.Id.item_spacer:
                            return 2;
                        case Resource.Id.card_section:
                            // These item types are cast as AbstractSection; the
                            // card_delivery_image case below casts its item as AbstractCard
                            // instead.
                            return 3 + ((item.DataItem as BackendLibrary.Backend.ModelFolder.AbstractSection).Id * 10);
                        case Resource.Id.card_delivery_short_goto_button:
                            return 4;
                        case Resource.Id.card_deliver_now_heading:
                            return 5 + ((item.DataItem as BackendLibrary.Backend.ModelFolder.AbstractSection).Id * 10);
                        case Resource.Id.card_delivery_simple:
                            return 6 + ((item.DataItem as BackendLibrary.Backend.ModelFolder.AbstractSection).Id * 10);
                        case 2131362206:
                            return 7 + ((item.DataItem as BackendLibrary.Backend.ModelFolder.AbstractSection).Id * 10);
                        case Resource.Id.card_point_info:
                            return 8;
                        case 2131362338:
                            return 11 + ((item.DataItem as BackendLibrary.Backend.ModelFolder.AbstractSection).Id * 10);
                        case Resource.Id.card_delivery_image:
                            return 12 + ((item.DataItem as BackendLibrary.Backend.ModelFolder.AbstractCard).Id * 10);
                        case Resource.Id.card_deliver_now_open_cart:
                            return 13;
                    }
                }
                catch (ArgumentOutOfRangeException){}

                return -1;
            }

            public override void ProceedWithSectionHeaderElement(Frontend.Helpers.UniversalRecyclerAdapter2<BackendLibrary.UserInterface.IMainScreenElement>.AdapterViewHolder viewHolder, BackendLibrary.UserInterface.IMainScreenElement element)
            {
                Button redeemAllButton = viewHolder.FindViewById<Button>(Resource.Id.redeem_all_button);
                redeemAllButton.Visibility = ViewStates.Gone;

                // The header always shows the menu-wide header from the backend, not data from the
                // element.
                string header = BackendLibrary.LpBackend.Instance.Menu.Header;
                TextView headerLabel = viewHolder.FindViewById<TextView>(Resource.Id.header_label);
                headerLabel.Text = header;
            }

            public override void ProceedWithSimpleCardElement(Frontend.Helpers.UniversalRecyclerAdapter2<BackendLibrary.UserInterface.IMainScreenElement>.AdapterViewHolder viewHolder, BackendLibrary.UserInterface.IMainScreenElement element)
            {
                View sectionView = viewHolder.FindViewById<View>(Resource.Id.element_content);

                // Simple cards on this screen are categories, so the id stored for clicks is a
                // category id.
                BackendLibrary.Backend.ModelFolder.MenuCategory card = (element as BackendLibrary.Backend.ModelFolder.MenuCategory);
                this.PopulateCardContent(viewHolder, card, SectionRowWidth, CardImageHeight);

                //bind click event
                sectionView.SetTag(TAG_KEY_CLICKED_ITEM_ID, card.Id);
                sectionView.SetOnClickListener(this);
            }

            public override void OnClick(View v)
            {
                switch(v.Id){
                    case Resource.Id.element_content:
                        // The tag value is converted through its string form and passed to the
                        // backend's category-click handler.
                        BackendLibrary.LpBackend.Instance.OnClickedCategoryOnDeliveryMenuScreen(Convert.ToInt32(v.GetTag(TAG_KEY_CLICKED_ITEM_ID).ToString()));
                        break;
                }
            }
        }
    }
}
