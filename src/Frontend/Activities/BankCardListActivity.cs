/*
 * Shows the user's saved bank cards in a two-column grid headed by a full-width title row, and
 * lets a card be deleted through the backend. The adapter rebuilds its rows from the backend's
 * payment model whenever the activity starts or receives a content update. Each card row carries
 * its card id as a view tag, and taps use that id to find the card again.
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
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Helpers;
using Java.Lang;
using BankCard = BackendLibrary.Backend.PaymentProcessing.Internal.BankCard;
using ISpanned = Android.Text.ISpanned;
using ArgumentOutOfRangeException = System.ArgumentOutOfRangeException;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
    public partial class BankCardListActivity : BaseActivity
    {
        /// <summary>
        /// Gives the first adapter position, the title row, both grid columns; every card row takes
        /// one column.
        /// </summary>
        class MySpanLookup : GridLayoutManager.SpanSizeLookup
        {
            public override int GetSpanSize(int position)
            {
                if (position == 0)
                {
                    return 2;
                }
               
                return 1;
            }
        }
        

        /// <summary>
        /// Recycler view laid out as a two-column grid, with the title row spanning both columns.
        /// </summary>
        RecyclerView _bankCardList;

        BackCardListAdapter2 _bankCardListAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.PaymentProcessingActivity);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = I18N.PAYMENT; 
            _showPointsAction = false;

            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.NavigationButtons);
            _bankCardList = FindViewById<RecyclerView>(Resource.Id.BankCardList);

            _bankCardListAdapter = new BackCardListAdapter2(null);
            // Stable ids come from the adapter's GetItemId override.
            _bankCardListAdapter.HasStableIds = true;

            _bankCardList.HasFixedSize = true;
            var gridLayoutManager = new GridLayoutManager(this, 2);
            gridLayoutManager.SetSpanSizeLookup(new MySpanLookup());
            _bankCardList.SetLayoutManager(gridLayoutManager);
            _bankCardList.SetAdapter(_bankCardListAdapter);
        }

        /// <summary>
        /// Refreshing on each start shows cards that were added or removed while the screen was
        /// hidden.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            _bankCardListAdapter.Update();
        }

        /// <summary>
        /// Rebuilds the rows when the backend signals that content has changed.
        /// </summary>
        protected override void OnContentUpdated(Bundle param = null)
        {
            _bankCardListAdapter.Update();
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    Finish();
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        #region Adapter

        partial class BackCardListAdapter2 : UniversalRecyclerAdapter2<BankCard>
        {
            int _cardWidth;
            int _cardHeight;

            /// <summary>
            /// A card takes one column of the 2-column grid: half the padded screen width, at the
            /// height of the preview icon proportion.
            /// </summary>
            public BackCardListAdapter2(object elementsPackId)
                : base(new Dictionary<int, int>
                {
                    { Resource.Layout.PaymentProcessingBusinessCardTitleList, Resource.Layout.PaymentProcessingBusinessCardTitleList },
                    { Resource.Layout.PaymentProcessingBankCardItemList, Resource.Layout.PaymentProcessingBankCardItemList }
                }, elementsPackId)
            {
                // Each card is sized at half of the preview icon's width and height, to fit one
                // column of the grid.
                var previewIconSize = LpBackend.Instance.PlatformConfiguration.GetPreviewIconSize();
                _cardWidth = previewIconSize.Width / 2;
                _cardHeight = previewIconSize.Height / 2;
            }

            /// <summary>
            /// Gives the title row id 1 and each card row 2 plus ten times its card id, so card 7
            /// gets 72. A position outside the item list gives -1.
            /// </summary>
            public override long GetItemId(int position)
            {
                try
                {
                    var adapterItem = _items[position];

                    // Card row ids always end in the digit 2, so a card id can never produce the
                    // title's id of 1.
                    if (adapterItem.ItemType == Resource.Layout.PaymentProcessingBusinessCardTitleList)
                    {
                        return 1;
                    }

                    if (adapterItem.ItemType == Resource.Layout.PaymentProcessingBankCardItemList)
                    {
                        return 2 + adapterItem.DataItem.BankCardId * 10;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {

                }

                return -1;
            }

            /// <summary>
            /// The title row is placed first, which matches the span lookup's full-width position
            /// 0, and is followed by one row per backend card in the model's order.
            /// </summary>
            protected override IList<AdapterItem> GetAdapterItemList()
            {
                var list = new List<AdapterItem>();

                list.Add(new AdapterItem(null, Resource.Layout.PaymentProcessingBusinessCardTitleList));

                foreach (var card in LpBackend.Instance.PaymentProcessingModel.BankCards)
                {
                    list.Add(new AdapterItem(card, Resource.Layout.PaymentProcessingBankCardItemList));
                }

                return list;
            }

            /// <summary>
            /// Binds a row by its layout type: the title row gets localized text, and a card row
            /// gets its size, masked number, card brand image, delete glyph and click handling.
            /// </summary>
            protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, BankCard dataItem)
            {
                if (itemType == Resource.Layout.PaymentProcessingBusinessCardTitleList)
                {
                    (viewHolder.ItemView as TextView).Text = I18N.CHOOSE_CREDIT_CARD_FOR_PAYMENT;
                }

                if (itemType == Resource.Layout.PaymentProcessingBankCardItemList)
                {
                    var cardHolder = viewHolder.FindViewById<View>(Resource.Id.CardHolder);
                    // The card holder's layout params are expected to be FrameLayout params. Any
                    // other type makes this cast throw.
                    var clp = (ViewGroup.LayoutParams)(FrameLayout.LayoutParams)cardHolder.LayoutParameters;
                    clp.Width = _cardWidth;
                    clp.Height = _cardHeight;

                    var cardMaskText = viewHolder.FindViewById<TextView>(Resource.Id.PANText);
                    var trashIcon = viewHolder.FindViewById<TextView>(Resource.Id.DeleteCardButton);
                    var cardType = viewHolder.FindViewById<ImageView>(Resource.Id.BankCardTypeImage);

                    cardMaskText.Text = dataItem.CardMask;
                    trashIcon.SetTypeface(
                        FontsLoader.LoadTypeface(trashIcon.Context, "icon_fonts.ttf"), TypefaceStyle.Normal);
                    // The glyph is drawn with the icon font loaded just above.
                    trashIcon.Text = "l";

                    // The brand image is chosen from the masked number. A brand other than Visa,
                    // MasterCard or Maestro leaves the image as it was.
                    switch (LpBackendUtils.GetCardType(dataItem.CardMask))
                    {
                        case LpBackendUtils.CardType.Visa:
                            cardType.SetImageResource(Resource.Drawable.ic_visa_nobkg);
                            break;
                        case LpBackendUtils.CardType.MasterCard:
                            cardType.SetImageResource(Resource.Drawable.ic_mastercard_fade_nobkg);
                            break;
                        case LpBackendUtils.CardType.Maestro:
                            cardType.SetImageResource(Resource.Drawable.ic_maestro_nobkg);
                            break;
                        default:
                    break;
                    }

                    // The card id is stored on both views so that OnClick can map a tapped view
                    // back to its card.
                    trashIcon.SetTag(Resource.Id.CardTag, dataItem.BankCardId);
                    cardHolder.SetTag(Resource.Id.CardTag, dataItem.BankCardId);

                    trashIcon.SetOnClickListener(this);
                    cardHolder.SetOnClickListener(this);
                }
            }

            /// <summary>
            /// Looks up the tapped card by the id stored in the view's tag. A tap on the card body
            /// does nothing, and a tap on the delete glyph asks the backend to delete that card.
            /// </summary>
            public override void OnClick(View v)
            {
                var cardTag = (int)v.GetTag(Resource.Id.CardTag);
                var card = FindDataItemById(cardTag);
                switch (v.Id)
                {
                    case Resource.Id.CardHolder:

                        break;

                    case Resource.Id.DeleteCardButton:
                        LpBackend.Instance.OnClickedDeleteBankCardButton(card);
                        break;

                }
            }

            /// <summary>
            /// Searches the current rows for the card with the given id, skipping the title row,
            /// whose data is null. It returns the first match, or null when no row matches.
            /// </summary>
            private BankCard FindDataItemById(int dataItemId )
            {
                return
                    _items.Where(adapterItem => adapterItem.DataItem != null && adapterItem.DataItem.BankCardId == dataItemId)
                        .Select(adapterItem => adapterItem.DataItem)
                        .FirstOrDefault();
            }
        }

        #endregion
    }
}
