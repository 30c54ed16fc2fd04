/*
 * Turns a list of main screen elements into RecyclerView items, using one layout resource id per
 * element as both the view type and the layout to inflate. ConvertToAdapterItems asks each element
 * for its card type on the subclass's screen type and pairs it with a layout. GetItemId derives an
 * id from that layout and the element's Id. OnCreateViewHolder inflates the layout and resizes a
 * few inner views using sizes worked out once in the constructor. ProceedWithItem then sends
 * binding to one virtual hook per layout for subclasses to override, and the Populate helpers fill
 * card and section holders, hiding each optional view before deciding whether to show it.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Billing;
using static BackendLibrary.Backend.ModelFolder.MenuItem;
using BackendLibrary.UserInterface;
using Frontend.Helpers;
using Utils.Customdrawables;

namespace Frontend.Helpers
{
    /// <summary>
    /// Subclasses supply the screen type and override the binding hooks; the sizes set in the
    /// constructor are read by every later OnCreateViewHolder call and by subclasses through the
    /// protected fields.
    /// </summary>
    public abstract class ApplicationCardsAdapter : UniversalRecyclerAdapter2<IMainScreenElement>
    {
        /// <summary>
        /// Full preview width in pixels; special cards take a third of it as their height.
        /// </summary>
        protected int SectionWideRowWidth;
        /// <summary>
        /// Height in pixels given to the main stripe of simple, wide and delivery image cards;
        /// always equal to CardImageHeight.
        /// </summary>
        protected int SectionHeight;
        /// <summary>
        /// Half the preview width, rounded down by integer division.
        /// </summary>
        protected int SectionRowWidth;
        /// <summary>
        /// Half the preview icon height, rounded down.
        /// </summary>
        protected int CardImageHeight;

        /// <summary>
        /// Each view type is the layout it inflates. The sizes follow the preview icon size: the
        /// padded screen width for wide rows, half of it for a grid column, and a 2:3 image height.
        /// </summary>
        protected ApplicationCardsAdapter(object elementsPackId = null)
            : base(new Dictionary<int, int>
            {
                { Resource.Layout.Main_Screen_Image_Element, Resource.Layout.Main_Screen_Image_Element },
                { Resource.Layout.Main_Screen_Feedback_Element, Resource.Layout.Main_Screen_Feedback_Element },
                { Resource.Layout.Main_Screen_Card_Special_Element, Resource.Layout.Main_Screen_Card_Special_Element },
                { Resource.Layout.Main_Screen_Card_Big_Header_Element, Resource.Layout.Main_Screen_Card_Big_Header_Element },
                { Resource.Layout.Main_Screen_Card_Simple_Wide_Element, Resource.Layout.Main_Screen_Card_Simple_Wide_Element },
                { Resource.Layout.Main_Screen_Card_Simple_Element, Resource.Layout.Main_Screen_Card_Simple_Element },
                { Resource.Layout.Main_Screen_Section_Child_Holder, Resource.Layout.Main_Screen_Section_Child_Holder },
                { Resource.Layout.Main_Screen_Section_Child_Wide_Holder, Resource.Layout.Main_Screen_Section_Child_Wide_Holder },
                { Resource.Layout.Main_Screen_Text_Element, Resource.Layout.Main_Screen_Text_Element },
                { Resource.Layout.Main_Screen_Bill_Element, Resource.Layout.Main_Screen_Bill_Element },
                { Resource.Layout.Main_Screen_Delivery_Card_Image_Element, Resource.Layout.Main_Screen_Delivery_Card_Image_Element },
                { Resource.Layout.Main_Screen_Delivery_Card_Text_Element, Resource.Layout.Main_Screen_Delivery_Card_Text_Element },
                { Resource.Layout.Main_Screen_Button_Text_Element, Resource.Layout.Main_Screen_Button_Text_Element }
            }, elementsPackId)
        {
            // Example: a preview size of 1001 by 601 gives a wide row width of 1001, a row width
            // of 500, and a card image and section height of 300, because integer division drops
            // the remainders. The size is read only here, so a later change in platform
            // configuration does not reach an adapter that already exists.
            var previewIconSize = LpBackend.Instance.PlatformConfiguration.GetPreviewIconSize();
            SectionWideRowWidth = previewIconSize.Width;
            SectionRowWidth = previewIconSize.Width / 2;
            CardImageHeight = previewIconSize.Height / 2;
            SectionHeight = CardImageHeight;
        }

        /// <summary>
        /// Passed to every element in ConvertToAdapterItems, so the same element can map to a
        /// different layout on a different screen.
        /// </summary>
        public abstract BackendLibrary.ApplicationScreenType GetScreenType();

        /// <summary>
        /// The id is a per-layout code from 1 to 13 plus the model Id times 100, so one model shown
        /// under two layouts gets two ids: card Id 7 gives 705 as a wide card and 706 as a simple
        /// card. Image, feedback, text and button elements return a fixed code with no model Id, so
        /// all elements of one such type share an id.
        /// </summary>
        public override long GetItemId(int position)
        {
            // A position past the end of _items is caught and falls through to -1, as does any
            // layout not listed in the switch.
            try
            {
                AdapterItem adapterItem = _items[position];
                switch (adapterItem.ItemType)
                {
                    case Resource.Layout.Main_Screen_Image_Element:
                        return 1;
                    case Resource.Layout.Main_Screen_Feedback_Element:
                        return 2;
                    case Resource.Layout.Main_Screen_Card_Special_Element:
                        // The cast expects an AbstractCard, which holds when the layout was chosen
                        // from the element's own card type in ConvertToAdapterItems.
                        return 3 + ((AbstractCard) adapterItem.DataItem).Id*100;
                    case Resource.Layout.Main_Screen_Card_Big_Header_Element:
                        return 4 + ((AbstractSection) adapterItem.DataItem).Id*100;
                    case Resource.Layout.Main_Screen_Card_Simple_Wide_Element:
                        return 5 + ((AbstractCard) adapterItem.DataItem).Id*100;
                    case Resource.Layout.Main_Screen_Card_Simple_Element:
                        return 6 + ((AbstractCard) adapterItem.DataItem).Id*100;
                    case Resource.Layout.Main_Screen_Section_Child_Holder:
                        return 7 + ((AbstractSection) adapterItem.DataItem).Id*100;
                    case Resource.Layout.Main_Screen_Text_Element:
                        return 8;
                    case Resource.Layout.Main_Screen_Bill_Element:
                        return 9 + ((Bill) adapterItem.DataItem).Id*100;
                    case Resource.Layout.Main_Screen_Delivery_Card_Image_Element:
                        return 10 + ((AbstractCard) adapterItem.DataItem).Id*100;
                    case Resource.Layout.Main_Screen_Section_Child_Wide_Holder:
                        return 11 + ((AbstractSection) adapterItem.DataItem).Id*100;
                    case Resource.Layout.Main_Screen_Delivery_Card_Text_Element:
                        return 12 + ((AbstractCard) adapterItem.DataItem).Id*100;
                    case Resource.Layout.Main_Screen_Button_Text_Element:
                        return 13;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            return -1;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Logs each inflation under a fixed tag, so the log shows how often new holders are
            // created.
            Android.Util.Log.Debug("[SZ]", $"OnCreateViewHolder {viewType}");

            // ItemViewTypes maps each layout id to itself, so the view type is the layout to
            // inflate. Passing false for attachToRoot leaves the RecyclerView to attach the item
            // view.
            AdapterViewHolder holder = new AdapterViewHolder(LayoutInflater.From(parent.Context).Inflate(ItemViewTypes[viewType], parent, false));
            switch (viewType)
            {
                // The banner is as wide as the screen and a quarter of that tall: a 1080 px wide
                // screen gives 270 px.
                case Resource.Layout.Main_Screen_Image_Element:
                {
                    View innerView = holder.FindViewById<ImageView>(Resource.Id.MainScreenImageElementImageView);
                    int screenWidth = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx();
                    innerView.LayoutParameters.Height = (int)(screenWidth / 4.0);
                    innerView.LayoutParameters.Width = screenWidth;
                }
                    break;
                case Resource.Layout.Main_Screen_Card_Special_Element:
                {
                    // Special cards are a third of the wide row width tall; a width of 1000 gives
                    // 333.
                    View innerView = holder.FindViewById<ViewGroup>(Resource.Id.MainScreenCardSpecialItemHolder);
                    innerView.LayoutParameters.Height = SectionWideRowWidth / 3;
                }
                    break;
                // For both child section holders no size is changed; only the expand/collapse
                // button and the header text are looked up.
                case Resource.Layout.Main_Screen_Section_Child_Holder:
                {
                    holder.FindViewById<ImageView>(Resource.Id.MainScreenSectionChildHolderExpandCollapseButton);
                    holder.FindViewById<TextView>(Resource.Id.MainScreenSectionChildHolderHeaderText);
                }
                    break;
                case Resource.Layout.Main_Screen_Section_Child_Wide_Holder:
                {
                    holder.FindViewById<ImageView>(Resource.Id.MainScreenSectionChildHolderExpandCollapseButton);
                    holder.FindViewById<TextView>(Resource.Id.MainScreenSectionChildHolderHeaderText);
                }
                    break;
                // Delivery text cards keep their layout's own size; the checkbox, text and price
                // views are looked up without any resizing.
                case Resource.Layout.Main_Screen_Delivery_Card_Text_Element:
                {
                    holder.FindViewById<AppCompatCheckBox>(Resource.Id.MainDeliveryCardCheckbox);
                    holder.FindViewById<TextView>(Resource.Id.MainScreenCardText);
                    holder.FindViewById<TextView>(Resource.Id.MainScreenCardPrice);
                }
                    break;
            }
            // The three image card layouts share the main stripe sizing and the same set of text
            // view lookups, so a new image card layout must be added to this condition as well.
            if (viewType == Resource.Layout.Main_Screen_Card_Simple_Wide_Element ||
                viewType == Resource.Layout.Main_Screen_Card_Simple_Element ||
                viewType == Resource.Layout.Main_Screen_Delivery_Card_Image_Element)
            {
                View innerView = holder.FindViewById<View>(Resource.Id.MainScreenCardMainStripe);
                innerView.LayoutParameters.Height = SectionHeight;
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardText);
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardPrice);
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardPriceActual);
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardOfferAnnotation);
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardOfferValueActual);
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardOfferValidTillAnnotation);
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardOfferValue);
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardPresentValidTillAnnotation);
            }
            // This block runs after the shared one, so for delivery image cards its height
            // replaces SectionHeight. At a density of 3, the extra 32 dp is 96 px, which turns 300
            // into 396.
            if (viewType == Resource.Layout.Main_Screen_Delivery_Card_Image_Element)
            {
                View innerView = holder.FindViewById<View>(Resource.Id.MainScreenCardMainStripe);
                innerView.LayoutParameters.Height = (int)(SectionHeight + TypedValue.ApplyDimension(ComplexUnitType.Dip, 32, innerView.Context.Resources.DisplayMetrics));
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardText);
                holder.FindViewById<TextView>(Resource.Id.MainScreenCardPrice);
            }
            return holder;
        }
        
        /// <summary>
        /// The result keeps the input order and length, one adapter item per element; an empty list
        /// gives an empty list, and a null list throws on the foreach.
        /// </summary>
        protected IList<UniversalRecyclerAdapter2<IMainScreenElement>.AdapterItem> ConvertToAdapterItems(
            IList<IMainScreenElement> dataItems)
        {
            List<AdapterItem> retVal = new List<AdapterItem>();
            foreach (IMainScreenElement dataItem in dataItems)
            {
                // The card type depends on the subclass's screen type, so the same element can
                // render differently on each screen.
                switch (dataItem.GetScreenCardType(GetScreenType()))
                {
                    // The default shares the image case, so a card type not listed renders as an
                    // image element instead of being dropped.
                    case MainScreenElementType.ImageElement:
                    default:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Image_Element));
                        break;
                    case MainScreenElementType.FeedbackElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Feedback_Element));
                        break;
                    case MainScreenElementType.SpecialCardElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Card_Special_Element));
                        break;
                    case MainScreenElementType.SectionHeaderElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Card_Big_Header_Element));
                        break;
                    case MainScreenElementType.WideCardElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Card_Simple_Wide_Element));
                        break;
                    case MainScreenElementType.SimpleCardElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Card_Simple_Element));
                        break;
                    case MainScreenElementType.ChildSectionElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Section_Child_Holder));
                        break;
                    case MainScreenElementType.ChildSectionWideElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Section_Child_Wide_Holder));
                        break;
                    case MainScreenElementType.TextElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Text_Element));
                        break;
                    case MainScreenElementType.BillCardElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Bill_Element));
                        break;
                    case MainScreenElementType.DeliveryImageCard:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Delivery_Card_Image_Element));
                        break;
                    case MainScreenElementType.DeliveryTextCard:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Delivery_Card_Text_Element));
                        break;
                    case MainScreenElementType.ButtonTextElement:
                        retVal.Add(new AdapterItem(dataItem, Resource.Layout.Main_Screen_Button_Text_Element));
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Uses the same mapping as ConvertToAdapterItems, but a type not listed returns -1 instead
        /// of the image layout, so a caller has to check for -1 before using the result as a view
        /// type.
        /// </summary>
        public int GetViewIdByMainScreenElementType(MainScreenElementType elementType)
        {
            int retVal = -1;
            switch (elementType)
            {
                case MainScreenElementType.ImageElement:
                    retVal = Resource.Layout.Main_Screen_Image_Element;
                    break;
                case MainScreenElementType.FeedbackElement:
                    retVal = Resource.Layout.Main_Screen_Feedback_Element;
                    break;
                case MainScreenElementType.SectionHeaderElement:
                    retVal = Resource.Layout.Main_Screen_Card_Big_Header_Element;
                    break;
                case MainScreenElementType.ChildSectionElement:
                    retVal = Resource.Layout.Main_Screen_Section_Child_Holder;
                    break;
                case MainScreenElementType.ChildSectionWideElement:
                    retVal = Resource.Layout.Main_Screen_Section_Child_Wide_Holder;
                    break;
                case MainScreenElementType.SpecialCardElement:
                    retVal = Resource.Layout.Main_Screen_Card_Special_Element;
                    break;
                case MainScreenElementType.WideCardElement:
                    retVal = Resource.Layout.Main_Screen_Card_Simple_Wide_Element;
                    break;
                case MainScreenElementType.SimpleCardElement:
                    retVal = Resource.Layout.Main_Screen_Card_Simple_Element;
                    break;
                case MainScreenElementType.TextElement:
                    retVal = Resource.Layout.Main_Screen_Text_Element;
                    break;
                case MainScreenElementType.BillCardElement:
                    retVal = Resource.Layout.Main_Screen_Bill_Element;
                    break;
                case MainScreenElementType.DeliveryImageCard:
                    retVal = Resource.Layout.Main_Screen_Delivery_Card_Image_Element;
                    break;
                case MainScreenElementType.DeliveryTextCard:
                    retVal = Resource.Layout.Main_Screen_Delivery_Card_Text_Element;
                    break;
                case MainScreenElementType.ButtonTextElement:
                    retVal = Resource.Layout.Main_Screen_Button_Text_Element;
                    break;
            }
            return retVal;
        }
        
        /// <summary>
        /// Receives the layout id chosen in ConvertToAdapterItems; a layout not listed here binds
        /// nothing.
        /// </summary>
        protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, IMainScreenElement dataItem)
        {
            switch (itemType)
            {
                case Resource.Layout.Main_Screen_Image_Element:
                    ProceedWithImageElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Feedback_Element:
                    ProceedWithFeedbackElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Card_Special_Element:
                    ProceedWithSpecialCardElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Card_Big_Header_Element:
                    ProceedWithSectionHeaderElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Card_Simple_Wide_Element:
                    ProceedWithWideCardElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Card_Simple_Element:
                    ProceedWithSimpleCardElement(viewHolder, dataItem);
                    break;
                // Both child section layouts bind through one hook, so an override has to handle
                // either layout.
                case Resource.Layout.Main_Screen_Section_Child_Holder:
                    ProceedWithChildSectionElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Section_Child_Wide_Holder:
                    ProceedWithChildSectionElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Text_Element:
                    ProceedWithTextElement(viewHolder, dataItem);
                    break;
                // Bill items bind through ProceedWithCardTextElement; there is no separate hook
                // for bills.
                case Resource.Layout.Main_Screen_Bill_Element:
                    ProceedWithCardTextElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Delivery_Card_Image_Element:
                    ProceedWithDeliveryCardImageElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Delivery_Card_Text_Element:
                    ProceedWithDeliveryCardTextElement(viewHolder, dataItem);
                    break;
                case Resource.Layout.Main_Screen_Button_Text_Element:
                    ProceedWithButtonTextElement(viewHolder, dataItem);
                    break;
            }
        }

        /// <summary>
        /// These hooks do nothing by default. A subclass overrides only the layouts its screen
        /// shows, and any layout it leaves alone stays as inflated.
        /// </summary>
        public virtual void ProceedWithButtonTextElement(AdapterViewHolder viewHolder, IMainScreenElement dataItem)
        {

        }

        public virtual void ProceedWithImageElement(AdapterViewHolder viewHolder, IMainScreenElement dataItem)
        {
            
        }

        public virtual void ProceedWithFeedbackElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
        }

        public virtual void ProceedWithSpecialCardElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
            
        }

        public virtual void ProceedWithSectionHeaderElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
            
        }

        public virtual void ProceedWithWideCardElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
            
        }

        public virtual void ProceedWithSimpleCardElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
            
        }

        public virtual void ProceedWithChildSectionElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
        }

        /// <summary>
        /// An element that is not a SimpleTextElement shows an empty string, so a reused holder
        /// never keeps the text of an earlier element.
        /// </summary>
        public virtual void ProceedWithTextElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
            SimpleTextElement textElement = element as SimpleTextElement;
            viewHolder.FindViewById<TextView>(Resource.Id.MainScreenText).Text = textElement == null ? "" : textElement.Text;
        }

        public virtual void ProceedWithCardTextElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {

        }

        public virtual void ProceedWithElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {

        }

        public virtual void ProceedWithDeliveryCardImageElement(AdapterViewHolder viewHolder, IMainScreenElement element)
        {
            
        }

        public virtual void ProceedWithDeliveryCardTextElement(AdapterViewHolder viewHolder, IMainScreenElement dataItem)
        {

        }

        /// <summary>
        /// Each optional view is hidden before its condition is checked, so a holder reused for
        /// another card does not keep the price, offer or date labels of the card bound before it.
        /// </summary>
        protected async void PopulateCardContent(AdapterViewHolder cardViewHolder, AbstractCard card, int desiredCardWidth, int desiredCardHeight)
        {
            cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardText).Text = card.PreviewText;

            TextView priceValue = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardPrice);
            TextView priceValueActual = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardPriceActual);
            priceValue.Visibility = ViewStates.Gone;
            priceValueActual.Visibility = ViewStates.Gone;
            // A present's price needs non-blank text, the hide_points_everywhere feature switched
            // off, and PriceVisible set; if any one is missing, both price views stay hidden.
            if (card is BackendLibrary.Backend.ModelFolder.Cards.Coupons.Present)
            {
                bool isActualLp;
                String priceTextToShow = ((BackendLibrary.Backend.ModelFolder.Cards.Coupons.Present)card).GetPriceTextToShow(out isActualLp);
                if (!string.IsNullOrWhiteSpace(priceTextToShow) 
                    && !LpBackend.Instance.IsFeatureActive("hide_points_everywhere")
                    && ((BackendLibrary.Backend.ModelFolder.Cards.Coupons.Present)card).PriceVisible)
                {
                    priceValue.Visibility = ViewStates.Visible;
                    priceValueActual.Visibility = ViewStates.Visible;
                    priceValue.Text = priceTextToShow;
                    // The second view shows a marker letter only when GetPriceTextToShow reports
                    // the price as actual. Otherwise it is emptied, so a reused holder drops the
                    // marker.
                    priceValueActual.Text = isActualLp ? "A" : "";
                }
            }

            View orderCountHolder = cardViewHolder.FindViewById<View>(Resource.Id.MainScreenCardOrderCountHolder);
            TextView orderCountValue = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardOrderCount);
            // For menu cards, the order count badge shows only when the count is above zero. Text
            // size is 20 sp up to 99 and 18 sp from 100, so 120 is drawn smaller than 99.
            if (card is MenuCard)
            {
                int orderCount = ((MenuCard)card).OrderCount;
                orderCountHolder.Visibility = orderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
                orderCountValue.Text = orderCount.ToString();
                orderCountValue.SetTextSize(ComplexUnitType.Sp, orderCount > 99 ? 18 : 20);
                // Unlike a present, a menu card's price shows whenever PriceVisible is set,
                // without the blank-text or feature checks.
                if (((MenuCard)card).PriceVisible)
                {
                    bool isActual;
                    String menuPriceText = ((MenuCard)card).GetPriceTextToShow(out isActual);
                    priceValue.Visibility = ViewStates.Visible;
                    priceValueActual.Visibility = ViewStates.Visible;
                    priceValue.Text = menuPriceText;
                    priceValueActual.Text = isActual ? "A" : "";
                }
            }

            TextView offerAnnotation = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardOfferAnnotation);
            TextView offerValue = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardOfferValue);
            TextView offerValueActual = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardOfferValueActual);
            TextView offerValidTillAnnotation = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardOfferValidTillAnnotation);
            TextView presentValidTillAnnotation = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardPresentValidTillAnnotation);
            offerAnnotation.Visibility = ViewStates.Gone;
            offerValue.Visibility = ViewStates.Gone;
            offerValueActual.Visibility = ViewStates.Gone;
            offerValidTillAnnotation.Visibility = ViewStates.Gone;
            // The four offer views are shown together only when NeedToShowActualPeriodLabel
            // returns true. The labels and glyphs are written either way, so otherwise they are
            // filled but hidden.
            if (card is BackendLibrary.Backend.ModelFolder.Cards.Coupons.Offer)
            {
                string offerLabel = "";
                string offerDateLabel = "";
                bool actual;
                if (((BackendLibrary.Backend.ModelFolder.Cards.Coupons.Offer)card).NeedToShowActualPeriodLabel(true, out offerLabel, out offerDateLabel, out actual))
                {
                    offerAnnotation.Visibility = ViewStates.Visible;
                    offerValue.Visibility = ViewStates.Visible;
                    offerValueActual.Visibility = ViewStates.Visible;
                    offerValidTillAnnotation.Visibility = ViewStates.Visible;
                }
                offerAnnotation.Text = offerLabel.ToUpper();
                offerValidTillAnnotation.Text = offerDateLabel;

                // Both offer views draw glyphs from the icon font, so their text is a glyph code
                // rather than readable letters.
                Android.Graphics.Typeface iconsFontTypeface = FontsLoader.LoadTypeface(offerValue.Context, "icon_fonts.ttf");
                offerValue.SetTypeface(iconsFontTypeface, TypefaceStyle.Normal);
                offerValue.Text = "I";
                offerValueActual.SetTypeface(iconsFontTypeface, TypefaceStyle.Normal);
                offerValueActual.Text = "O";
            }

            // The present validity label is reset on its own and shown only when
            // NeedToShowActualPeriodLabel returns true; its text is upper-cased either way.
            presentValidTillAnnotation.Visibility = ViewStates.Gone;
            if (card is BackendLibrary.Backend.ModelFolder.Cards.Coupons.Present)
            {
                string theText = "";
                presentValidTillAnnotation.Visibility = ((BackendLibrary.Backend.ModelFolder.Cards.Coupons.Present)card).NeedToShowActualPeriodLabel(true, out theText) ? ViewStates.Visible : ViewStates.Gone;
                presentValidTillAnnotation.Text = theText.ToUpper();
            }

            // Layouts without a cover image skip loading. The key string joins id, version and a
            // trailing 1: card 42 at version 3 gives "42 3 1", so a new version gives a different
            // key.
            ImageView coverImage = cardViewHolder.FindViewById<ImageView>(Resource.Id.MainScreenCardImage);
            if (coverImage != null)
            {
                LoadImageAsynchronously(coverImage, card.Id, cardViewHolder, card.PreviewImage.Image, $"{card.Id} {card.Version} 1", desiredCardWidth, desiredCardHeight);
            }
        }

        /// <summary>
        /// Fills a menu card holder with its text, an optional coloured tag, the order count, the
        /// price and a row of badge circles, then starts the cover image load.
        /// </summary>
        protected async void PopulateMenuCardContent(AdapterViewHolder cardViewHolder, MenuCard card, int desiredCardWidth, int desiredCardHeight)
        {
            cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardText).Text = card.PreviewText;

            TextView tag = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardTag);
            // A null or empty tag hides the view; the text is still assigned.
            tag.Visibility = string.IsNullOrEmpty(card.Tag) ? ViewStates.Gone : ViewStates.Visible;
            tag.Text = card.Tag;
            // TagColor is read as red, green and blue at indices 0 to 2; when it is null, no
            // background colour is set here.
            if (card.TagColor != null)
            {
                tag.SetBackgroundColor(new Color(card.TagColor[0], card.TagColor[1], card.TagColor[2]));
            }
            
            TextView offerValueActual = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardPrice);
            View orderCountHolder = cardViewHolder.FindViewById<View>(Resource.Id.MainScreenCardOrderCountHolder);
            TextView orderCountValue = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardOrderCount);
            
            if (card != null)
            {
                // These sizes are smaller than in PopulateCardContent: 16 sp up to 99 orders and
                // 13 sp from 100.
                int orderCount = card.OrderCount;
                orderCountHolder.Visibility = orderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
                orderCountValue.Text = orderCount.ToString();
                orderCountValue.SetTextSize(ComplexUnitType.Sp, orderCount > 99 ? 13 : 16);
                offerValueActual.Visibility = ViewStates.Gone;
                // The price view is hidden first and shown again only when PriceVisible is set.
                if (card.PriceVisible)
                {
                    bool isActualLp;
                    String priceTextToShow = card.GetPriceTextToShow(out isActualLp);
                    offerValueActual.Visibility = ViewStates.Visible;
                    offerValueActual.Text = priceTextToShow;
                }
            }

            ViewGroup badgeHolder = cardViewHolder.FindViewById<ViewGroup>(Resource.Id.MainScreenCardBadgeHolder);
            Typeface iconsFontTypeface = FontsLoader.LoadTypeface(badgeHolder.Context, "icon_fonts.ttf");
            // Clearing the holder first stops badges from an earlier bound card from piling up
            // when the holder is reused.
            badgeHolder.RemoveAllViews();
            foreach (BadgeType badge in card.BageTypes)
            {
                Color color = new Color();
                String text = null;
                // The three hot levels share one red and differ only in glyph, and vegan is green.
                // A badge type not listed gets a default Color and null text.
                switch (badge)
                {
                    case BadgeType.Hot1:
                        color = Color.Argb(255, 225, 65, 65);
                        text = @"5";
                        break;
                    case BadgeType.Hot2:
                        color = Color.Argb(255, 225, 65, 65);
                        text = @"6";
                        break;
                    case BadgeType.Hot3:
                        color = Color.Argb(255, 225, 65, 65);
                        text = @"7";
                        break;
                    case BadgeType.Vegan:
                        color = Color.Argb(255, 105, 165, 79);
                        text = @"4";
                        break;
                }
                TextView textView = new TextView(badgeHolder.Context);
                textView.SetTypeface(iconsFontTypeface, TypefaceStyle.Normal);
                textView.Text = text;
                textView.SetTextColor(Color.White);
                textView.SetTextSize(ComplexUnitType.Sp, 24);
                textView.SetBackgroundDrawable(new ColorCircleDrawable(color));
                // Converts 4 dp to pixels for the current density and applies it to the left,
                // right and bottom, with no top padding.
                int padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, badgeHolder.Context.Resources.DisplayMetrics);
                textView.SetPadding(padding, 0, padding, padding);
                badgeHolder.AddView(textView);
            }

            ImageView coverImage = cardViewHolder.FindViewById<ImageView>(Resource.Id.MainScreenCardImage);
            if (coverImage != null)
            {
                LoadImageAsynchronously(coverImage, card.Id, cardViewHolder, card.PreviewImage.Image, $"{card.Id} {card.Version} 1", desiredCardWidth, desiredCardHeight);
            }
        }

        /// <summary>
        /// Binds a section into the same card layouts, with header text instead of preview text and
        /// the tag and price always hidden.
        /// </summary>
        protected async void PopulateCardContent(AdapterViewHolder cardViewHolder, AbstractSection section, int desiredCardWidth, int desiredCardHeight)
        {
            cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardText).Text = section.HeaderText;

            cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardTag).Visibility = ViewStates.Gone;
            TextView priceValue = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardPrice);
            TextView priceValueActual = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardPriceActual);
            View orderCountHolder = cardViewHolder.FindViewById<View>(Resource.Id.MainScreenCardOrderCountHolder);
            TextView orderCountValue = cardViewHolder.FindViewById<TextView>(Resource.Id.MainScreenCardOrderCount);
            priceValue.Visibility = ViewStates.Gone;
            priceValueActual.Visibility = ViewStates.Gone;
            // Only menu categories show a count, taken from GetOrderCount and sized like the card
            // count, at 20 sp up to 99 and 18 sp from 100.
            if (section is MenuCategory)
            {
                int orderCount = ((MenuCategory)section).GetOrderCount();
                orderCountHolder.Visibility = orderCount > 0 ? ViewStates.Visible : ViewStates.Gone;
                orderCountValue.Text = orderCount.ToString();
                orderCountValue.SetTextSize(ComplexUnitType.Sp, orderCount > 99 ? 18 : 20);
            }

            ImageView coverImage = cardViewHolder.FindViewById<ImageView>(Resource.Id.MainScreenCardImage);
            if (coverImage != null)
            {
                // Builds the same key form as for cards from the section's id and version, and
                // loads its header image.
                LoadImageAsynchronously(coverImage, section.Id, cardViewHolder, section.HeaderImage.Image, $"{section.Id} {section.Version} 1", desiredCardWidth, desiredCardHeight);
            }
        }
    }
}
