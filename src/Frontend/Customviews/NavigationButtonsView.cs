/*
 * A bottom bar that inflates a layout holding a left button, a right button, a single wide button,
 * a card price with a coin, and an info button, so each screen can show the parts it needs. Init
 * starts with the price, coin and info parts hidden. SetButtons and its two shortcuts show the
 * left and right buttons and swap in new click handlers. They collapse the bar to zero height when
 * nothing in it is visible and restore the saved height later. SetOneLongAccentButton shows only
 * the single wide button instead.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Util;
using Android.Runtime;
using Android.Views;
using Frontend.Customviews;
using Frontend.Helpers;

namespace Frontend.Customviews
{
    public class NavigationButtonsView : RelativeLayout
    {
        protected Button LeftNaviButton;
        /// <summary>
        /// Handler last attached to the left button, kept so the next SetButtons call can detach
        /// it.
        /// </summary>
        protected EventHandler LeftButtonHandler;

        protected Button RightNaviButton;
        protected EventHandler RighButtonHandler;

        public TextView CardPrice;
        public TextView CardCoin;
        public ViewGroup PriceContainer;
        public ViewGroup InfoButtonContainer;
        public TextView InfoButton;

        public Button SingleNaviButton;

        /// <summary>
        /// Positive layout height saved before the bar collapses, used to restore it; 0 means no
        /// height has been saved yet.
        /// </summary>
        protected int OriginalHeight = 0;

        protected NavigationButtonsView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public NavigationButtonsView(Context context) : base(context)
        {
            Init(context);
        }

        public NavigationButtonsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context);
        }

        public NavigationButtonsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context);
        }

        private void Init(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);

            View view = inflater.Inflate(Resource.Layout.navigation_buttons_layout, this, true);

            LeftNaviButton = view.FindViewById<Button>(Resource.Id.btnLeft);
            RightNaviButton = view.FindViewById<Button>(Resource.Id.btnRight);
            CardPrice = view.FindViewById<TextView>(Resource.Id.tvCardPrice);
            CardCoin = view.FindViewById<TextView>(Resource.Id.tvCardCoin);
            SingleNaviButton = view.FindViewById<Button>(Resource.Id.btnOneContinueButton);
            InfoButton = view.FindViewById<TextView>(Resource.Id.info_button_text);
            PriceContainer = view.FindViewById<ViewGroup>(Resource.Id.price_card_container);
            InfoButtonContainer = view.FindViewById<ViewGroup>(Resource.Id.info_button_layout);

            CardPrice.Visibility = ViewStates.Gone;
            CardCoin.Visibility = ViewStates.Gone;
            InfoButtonContainer.Visibility = ViewStates.Gone;
            PriceContainer.Visibility = ViewStates.Gone;

            Typeface typeface = FontsLoader.LoadTypeface(context, "icon_fonts.ttf");
            InfoButton.SetTypeface(typeface, TypefaceStyle.Normal);
            InfoButton.Text = "r";
        }

        public void SetOneSimpleButton(string buttonName, EventHandler buttonAction)
        {
            // Only the left button is shown; the right one is hidden because its name defaults to
            // null.
            SetButtons(buttonName, buttonAction);
        }

        public void SetOneAccentButton(string buttonName, EventHandler buttonAction)
        {
            // Only the right button is shown, because a null left name hides the left button.
            SetButtons(null, null, buttonName, buttonAction);
        }

        public void SetButtons(string leftButtonName, EventHandler leftButtonAction, string rightButtonName = null, EventHandler rightButtonAction = null)
        {
            // The single wide button is hidden because this mode uses the left and right buttons.
            SingleNaviButton.Visibility = ViewStates.Gone;

            FindViewById<ViewGroup>(Resource.Id.buttons_container).Visibility = ViewStates.Visible;

            // Removing the stored handlers first keeps repeated calls from stacking several
            // actions on one button.
            LeftNaviButton.Click -= LeftButtonHandler;
            RightNaviButton.Click -= RighButtonHandler;

            // A null or empty name hides that button and leaves its previous handler detached.
            if (!string.IsNullOrEmpty(leftButtonName))
            {
                LeftNaviButton.Visibility = ViewStates.Visible;
                LeftNaviButton.Text = leftButtonName.ToUpper();
                LeftNaviButton.Click += leftButtonAction;
                LeftButtonHandler = leftButtonAction;
            }
            else
            { LeftNaviButton.Visibility = ViewStates.Gone; }

            if (!string.IsNullOrEmpty(rightButtonName))
            {
                RightNaviButton.Visibility = ViewStates.Visible;
                RightNaviButton.Text = rightButtonName.ToUpper();
                RightNaviButton.Click += rightButtonAction;
                RighButtonHandler = rightButtonAction;
            }
            else
            { RightNaviButton.Visibility = ViewStates.Gone; }

            // This assumes the view already has layout parameters, as it does when it sits inside
            // an inflated layout.
            var layoutParams = LayoutParameters;
            if (LeftNaviButton.Visibility == ViewStates.Gone
                && RightNaviButton.Visibility == ViewStates.Gone
                && InfoButtonContainer.Visibility == ViewStates.Gone
                && PriceContainer.Visibility == ViewStates.Gone)
            {
                // For example, a bar 120 px tall with nothing visible saves 120 and drops to 0. A
                // height of 0, or a negative size such as wrap content, is not saved.
                OriginalHeight = layoutParams.Height > 0 ? layoutParams.Height : OriginalHeight;
                layoutParams.Height = 0;
            }
            else
            {
                // Restores the saved height when there is one; otherwise the current value is
                // kept.
                layoutParams.Height = OriginalHeight > 0 ? OriginalHeight : layoutParams.Height;
            }

            // Assigning the parameters back makes the view apply the new height.
            LayoutParameters = layoutParams;
        }

        public void SetOneLongAccentButton(string buttonName, EventHandler buttonAction)
        {
            LeftNaviButton.Visibility = ViewStates.Gone;
            RightNaviButton.Visibility = ViewStates.Gone;
            // The price container is hidden here, while the info container keeps its current
            // visibility.
            FindViewById<ViewGroup>(Resource.Id.price_card_container).Visibility = ViewStates.Gone;
            FindViewById<ViewGroup>(Resource.Id.buttons_container).Visibility = ViewStates.Visible;

            SingleNaviButton.Visibility = ViewStates.Visible;

            SingleNaviButton.Text = buttonName.ToUpper();
            // This handler is not stored in LeftButtonHandler or RighButtonHandler, so SetButtons
            // does not detach it.
            SingleNaviButton.Click += buttonAction;
        }

        public void SetCardPrice(bool needToShowCoin, string priceText)
        {
            // Only the price and coin text views change; PriceContainer keeps its current
            // visibility.
            CardPrice.Visibility = ViewStates.Visible;
            CardPrice.Text = priceText;

            CardCoin.Visibility = needToShowCoin ? ViewStates.Visible : ViewStates.Gone;
        }

        public bool LeftButtonEnabled
        {
            get { return LeftNaviButton.Enabled; }
            set { LeftNaviButton.Enabled = value; }
        }

        public bool RightButtonEnabled
        {
            get { return RightNaviButton.Enabled; }
            set { RightNaviButton.Enabled = value; }
        }

        public bool OneLongButtonEnabled
        {
            get { return SingleNaviButton.Enabled; }
            set { SingleNaviButton.Enabled = value; }
        }
    }
}
