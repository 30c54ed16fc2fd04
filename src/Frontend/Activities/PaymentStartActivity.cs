/*
 * Shows a payment screen where the user enters or confirms an amount and picks one of the saved
 * bank cards, or chooses to pay with another card, before the backend singleton continues the
 * payment. OnCreate fills the amount from the AMOUNT extra, builds a paged card carousel and wires
 * the continue button. The amount field reformats itself on every edit through
 * AmountInputOnTextChanged. OnContentUpdated rebuilds the carousel from the backend's current card
 * list. The nested CardsPagerAdapter draws each card page and sends delete and use-other-card taps
 * back to the backend.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Helpers;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Frontend.Activities
{
    [Activity(
        Theme = "@style/SyveTorTheme",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class PaymentStartActivity : BaseActivity
    {
        private EditText _amountInput;
        private TextView _currencyLabel;
        /// <summary>
        /// Each time the amount field is shrunk, the handler pushes onto this stack the field's
        /// length minus one.
        /// </summary>
        private Stack<int> _sizes;
        private ViewPager _viewPager;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _sizes = new Stack<int>();

            SetContentView (Resource.Layout.PaymentsStartActivity);
            SupportActionBar.SetDisplayHomeAsUpEnabled (true);
            SupportActionBar.Title = I18N.PAYMENT;

            _showPointsAction = false;

            NavigationButtons = FindViewById<NavigationButtonsView> (Resource.Id.navigationButtons);

            _amountInput = FindViewById<EditText>(Resource.Id.payment_amount_input);
            // The AMOUNT extra defaults to 0 when absent and is passed through the backend
            // formatter, so the field starts in the same format the text-change handler produces.
            var sum = LpBackend.Instance.FormatInputSumForPayment(Intent.GetDoubleExtra("AMOUNT", 0));
            _amountInput.Text = sum;
            var description = FindViewById<TextView>(Resource.Id.payment_description_input);
            description.Text = Intent.GetStringExtra("DESCRIPTION");

            _currencyLabel = FindViewById<TextView>(Resource.Id.payment_currency_input);
            _currencyLabel.Text = LpBackend.Instance.CurrencyString;
            // Tapping the currency label toggles the soft keyboard, so the user can bring up input
            // from either part of the amount row.
            _currencyLabel.Click += (sender, args) =>
            {
                (GetSystemService(InputMethodService) as Android.Views.InputMethods.InputMethodManager).ToggleSoftInput(Android.Views.InputMethods.ShowFlags.Forced, Android.Views.InputMethods.HideSoftInputFlags.None);             
            };
            var isSumEditable = Intent.GetBooleanExtra("IS_SUM_EDITABLE", true);
            var underline = FindViewById<View> (Resource.Id.payment_amount_underline);
            if (isSumEditable)
            {
                Window.SetSoftInputMode (SoftInput.StateVisible);
                underline.Visibility = ViewStates.Visible;
            } 
            else
            {
                // Clearing the key listener stops keyboard editing of the amount, while the field
                // stays visible. Hiding the underline marks the amount as read-only.
                _amountInput.KeyListener = null;
                underline.Visibility = ViewStates.Gone;
            }

            // The 14-character limit counts the formatted text, separators included, not only the
            // digits.
            _amountInput.SetFilters (new [] {new InputFilterLengthFilter (14)});

            _viewPager = FindViewById<ViewPager>(Resource.Id.payment_cards_pager);

            // The saved cards are copied into a new list so that appending the placeholder does
            // not change the model's own BankCards list.
            var cards = LpBackend.Instance.PaymentProcessingModel == null
                ? new List<BankCard>()
                : new List<BankCard>(LpBackend.Instance.PaymentProcessingModel.BankCards);
            // The trailing entry has a null card mask, which the adapter draws as the
            // use-another-card page. It always stays last, so pager positions 0..n-1 match
            // BankCards indexes.
            cards.Add(new BankCard(-1, null, null, false, false));

            _viewPager.Adapter = new CardsPagerAdapter(this, cards);

            // The horizontal padding centres one card in the screen. For example, with a screen
            // width of 1080 px and a card width of 900 px, the padding is 90 px on each side. The
            // vertical padding centres the card inside 160 dp the same way.
            var margin = (LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx() - Resources.GetDimensionPixelSize(Resource.Dimension.payment_cards_width)) / 2;
            var verticalMargin = (int) (TypedValue.ApplyDimension(ComplexUnitType.Dip, 160, Resources.DisplayMetrics) - Resources.GetDimensionPixelSize(Resource.Dimension.payment_cards_height)) / 2;

            _viewPager.SetPadding (margin, verticalMargin, margin, verticalMargin);
            // Turning off clipping lets neighbouring cards draw inside the padding, so the edges
            // of the adjacent pages peek in beside the centred card.
            _viewPager.SetClipToPadding (false);
            _viewPager.PageMargin = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, Resources.DisplayMetrics);

            NavigationButtons.SetOneLongAccentButton (I18N.CONTINUE, (sender, args) => {
                // Only digits are kept, so "1 234,50" becomes "123450". The backend then turns
                // this digit string into the numeric sum.
                var sumString = _amountInput.Text.ToCharArray ().Where (sym => char.IsDigit (sym)).Aggregate ("", (current, sym) => current + sym);
                var sum1 = LpBackend.Instance.GetSumFromDigitsString (sumString);
                // With no saved cards, the carousel holds only the placeholder, so Continue goes
                // straight to the other-card flow.
                if (LpBackend.Instance.PaymentProcessingModel == null ||
                    LpBackend.Instance.PaymentProcessingModel.BankCards == null ||
                    LpBackend.Instance.PaymentProcessingModel.BankCards.Count == 0)
                {
                    LpBackend.Instance.OnClickedUseOtherBankCardForPayment(sum1);
                    return;
                }
                // CurrentItem indexes BankCards directly, because saved cards come first and in
                // the same order.
                var card = LpBackend.Instance.PaymentProcessingModel.BankCards [_viewPager.CurrentItem];
                LpBackend.Instance.OnSelectBankCardForPayment(card, sum1);
            });

            _viewPager.PageSelected += (sender, args) => 
            {
                // Continue is disabled on the last page, the placeholder, which has its own click
                // handler for the other-card path.
                NavigationButtons.SingleNaviButton.Enabled = args.Position != _viewPager.Adapter.Count - 1;
            };

            // A count of 1 means the list holds only the placeholder, so the saved-cards header is
            // hidden.
            FindViewById (Resource.Id.payment_cards_header).Visibility = cards.Count == 1 ? ViewStates.Gone : ViewStates.Visible;

            // The handler is attached only after the initial text is set, so the prefilled amount
            // is not reformatted a second time.
            _amountInput.TextChanged += AmountInputOnTextChanged;
            _amountInput.SetSelection (_amountInput.Text.Length);
            // The commission row is filled once here from the starting amount. Later edits update
            // the final amount in AmountInputOnTextChanged.
            if (LpBackend.Instance.PaymentProcessingModel != null && LpBackend.Instance.PaymentProcessingModel.NeedToShowComission ()) {
                FindViewById (Resource.Id.payment_comission_container).Visibility = ViewStates.Visible;
                FindViewById<TextView> (Resource.Id.payment_comission_label).Text = I18N.COMMISSION_VALUE;
                FindViewById<TextView> (Resource.Id.payment_final_amount_label).Text = I18N.COMMISSION_FINAL_AMOUNT;
                FindViewById<TextView> (Resource.Id.payment_comission).Text = LpBackend.Instance.PaymentProcessingModel.Commission.ToString(CultureInfo.InvariantCulture) + "%";
                var sumString = _amountInput.Text.ToCharArray ().Where (sym => char.IsDigit (sym)).Aggregate ("", (current, sym) => current + sym);
                var sum1 = LpBackend.Instance.GetSumFromDigitsString (sumString);
                FindViewById<TextView> (Resource.Id.payment_final_amount).Text = LpBackend.Instance.PaymentProcessingModel.GetFormattedSumWithCommission (sum1);

            } else {
                FindViewById (Resource.Id.payment_comission_container).Visibility = ViewStates.Gone;
            }
        }

        private void AmountInputOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // The handler detaches itself while it rewrites Text. Otherwise, setting Text would
            // raise TextChanged again and re-enter this method.
            _amountInput.TextChanged -= AmountInputOnTextChanged;
            var sumString = _amountInput.Text.ToCharArray().Where(sym => char.IsDigit(sym)).Aggregate("", (current, sym) => current + sym);
            var sum = LpBackend.Instance.GetSumFromDigitsString(sumString);
            // The field is rebuilt from its digits on every keystroke, and the cursor is moved to
            // the end because replacing Text resets the selection.
            _amountInput.Text = LpBackend.Instance.FormatInputSumForPayment(sum);
            _amountInput.SetSelection(_amountInput.Text.Length);

            var screenWidth = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx();
            var sumMargins = TypedValue.ApplyDimension(ComplexUnitType.Dip, 32, Resources.DisplayMetrics);
            var textSizeChange = TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Resources.DisplayMetrics);

            FindViewById<TextView> (Resource.Id.payment_final_amount).Text = LpBackend.Instance.PaymentProcessingModel.GetFormattedSumWithCommission (sum);

            // When the amount, the currency label and 32 dp of margins together exceed the screen
            // width, the font shrinks by 8 dp worth of pixels. Each overflowing edit shrinks it
            // again.
            if (_amountInput.Width + _currencyLabel.Width + sumMargins > screenWidth)
            {
                var oldSize = _amountInput.TextSize;
                _amountInput.SetTextSize(ComplexUnitType.Px, oldSize - textSizeChange);
                _sizes.Push(_amountInput.Length() - 1);
            }

            // The handler is re-attached at the end so the next user edit is processed.
            _amountInput.TextChanged += AmountInputOnTextChanged;
        }            

        protected override void OnContentUpdated(Bundle param = null)
        {
            try
            {
                base.OnContentUpdated(param);
                // Both branches replace the adapter rather than updating it, so the pager rebuilds
                // all pages from the current card list. The placeholder is always appended as the
                // last page.
                if (LpBackend.Instance.PaymentProcessingModel == null || LpBackend.Instance.PaymentProcessingModel.BankCards == null || LpBackend.Instance.PaymentProcessingModel.BankCards.Count == 0)
				{
                    FindViewById(Resource.Id.payment_cards_header).Visibility = ViewStates.Gone;
                    _viewPager.Adapter = new CardsPagerAdapter(this, new List<BankCard> { new BankCard(-1, null, null, false, false) });
                }
				else
				{
                    var cards = new List<BankCard>(LpBackend.Instance.PaymentProcessingModel.BankCards);
                    cards.Add(new BankCard(-1, null, null, false, false));
                    FindViewById(Resource.Id.payment_cards_header).Visibility = ViewStates.Visible;
                    _viewPager.Adapter = new CardsPagerAdapter(this, cards);
                }
            }
            catch (Java.Lang.Exception e)
            {
                // Only Java exceptions are caught and logged as warnings. Other exceptions
                // propagate.
                LpLogger.LOG_W("Can't update bank cards", e);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The action bar's up arrow closes this screen instead of navigating to a parent
                // activity.
                case Android.Resource.Id.Home:
                    {
                        Finish();
                        return true;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Acts as the click listener for the views it inflates, telling them apart by view id in
        /// OnClick.
        /// </summary>
        private class CardsPagerAdapter : PagerAdapter, View.IOnClickListener
        {
            private readonly Context _mContext;
            private List<BankCard> _items;

            public CardsPagerAdapter(Context mContext, List<BankCard> items)
            {
                _mContext = mContext;
                _items = items;
            }

            public void UpdateList(List<BankCard> items)
            {
                _items = items;
                NotifyDataSetChanged ();
            }

            public override Object InstantiateItem(ViewGroup container, int position)
            {
                // The page is inflated without attaching it, then added to the container
                // explicitly before being returned as the page key.
                var view = (ViewGroup) LayoutInflater.From (_mContext).Inflate (Resource.Layout.PaymentCard, container, false);
                var iconV = view.FindViewById<ImageView> (Resource.Id.card_vendor_logo);
                var cardMaskV = view.FindViewById<TextView> (Resource.Id.card_mask);
                var deleteV = view.FindViewById<TextView> (Resource.Id.delete_card);
                var useOther = view.FindViewById<LinearLayout> (Resource.Id.use_other_card_container);
                // The delete and use-card glyphs are single characters drawn with this icon
                // typeface.
                var fontToUse = FontsLoader.LoadTypeface (_mContext, "icon_fonts.ttf");

                // A null CardMask selects the use-another-card layout. Any other value shows the
                // card logo, the mask and a delete button.
                if (_items [position].CardMask == null) {
                    useOther.Visibility = ViewStates.Visible;
                    iconV.Visibility = ViewStates.Gone;
                    deleteV.Visibility = ViewStates.Gone;
                    cardMaskV.Visibility = ViewStates.Gone;
                    var use = view.FindViewById<TextView> (Resource.Id.use_card);
                    use.SetTypeface (fontToUse, TypefaceStyle.Normal);
                    use.Text = "y";
                    view.FindViewById<TextView> (Resource.Id.use_other_card_title).Text = I18N.USE_OTHER_CREDIT_CARD;
                    useOther.SetOnClickListener (this);
                } else {
                    useOther.Visibility = ViewStates.Gone;
                    iconV.Visibility = ViewStates.Visible;
                    deleteV.Visibility = ViewStates.Visible;
                    cardMaskV.Visibility = ViewStates.Visible;
                    // Only Visa, MasterCard and Maestro set a logo. Any other type leaves the
                    // image view as the layout inflated it.
                    switch (LpBackendUtils.GetCardType (_items[position].CardMask)) {
                    case LpBackendUtils.CardType.Visa:
                        iconV.SetImageResource (Resource.Drawable.visa_horizontal);
                        break;
                    case LpBackendUtils.CardType.MasterCard:
                        iconV.SetImageResource (Resource.Drawable.mc_constrast);
                        break;
                    case LpBackendUtils.CardType.Maestro:
                        iconV.SetImageResource (Resource.Drawable.mas_smallest);
                        break;
                    }
                    cardMaskV.Text = _items[position].CardMask;
                    deleteV.SetTypeface (fontToUse, TypefaceStyle.Normal);
                    deleteV.Text = "z";
                    deleteV.SetOnClickListener (this);
                    // The card id is stored as a tag so that OnClick can find the matching card
                    // without knowing the page position.
                    deleteV.SetTag (Resource.Id.card_button_bankcard_id, _items [position].BankCardId);
                }
                container.AddView(view);
                return view;
            }

            public override void DestroyItem(ViewGroup container, int position, Object view)
            {
                container.RemoveView((View)view);
            }

            public override int Count => _items.Count;

            #region implemented abstract members of PagerAdapter

            /// <summary>
            /// InstantiateItem returns the view itself, so reference equality identifies a page.
            /// </summary>
            public override bool IsViewFromObject(View view, Object objectValue)
            {
                return view == objectValue;
            }

            #endregion

            /// <summary>
            /// Every page gets an empty title.
            /// </summary>
            public override ICharSequence GetPageTitleFormatted (int position)
            {
                return new Java.Lang.String ("");
            }

            public void OnClick (View v)
            {
                switch (v.Id) {
                case Resource.Id.delete_card:
                    // The tagged id is matched against the backend's current cards. If no card has
                    // that id, FirstOrDefault gives null, which is passed on as is.
                    var card = LpBackend.Instance.PaymentProcessingModel.BankCards.FirstOrDefault (c => c.BankCardId == (int)v.GetTag (Resource.Id.card_button_bankcard_id));
                    LpBackend.Instance.OnClickedDeleteBankCardButton(card);
                    break;
                case Resource.Id.use_other_card_container:
                    // The context is cast to the activity to read its amount field. The nested
                    // class can access the private member, and the digits are extracted the same
                    // way as in OnCreate.
                    var act = _mContext as PaymentStartActivity;
                    var sumString = act._amountInput.Text.ToCharArray().Where(sym => char.IsDigit(sym)).Aggregate("", (current, sym) => current + sym);
                    var sum = LpBackend.Instance.GetSumFromDigitsString(sumString);
                    LpBackend.Instance.OnClickedUseOtherBankCardForPayment(sum);
                    break;
                }
            }
        }
    }
}
