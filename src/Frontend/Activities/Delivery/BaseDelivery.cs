/*
 * Base class for delivery screens that manages a cart bar at the bottom of the layout. InitCartBar
 * must run after the subclass has set its content view, because it looks up the bar and its
 * children there. Until then _cartBar stays null, and the Show, Update and Hide methods leave it
 * alone. Initialization leaves the bar inert. ShowCartBar and HideCartBar switch the bar and its
 * labels between enabled and disabled, and both first refresh the price text from the backend. On
 * resume the backend is asked to show the delivery cart if needed.
 */
using System;
using Android.App;
using BackendLibrary;
using Android.Graphics;
using Android.Views;
using Android.OS;
using Android.Content.PM;
using Android.Widget;
using Frontend.Helpers;

namespace Frontend.Activities.Delivery {
    [Activity (
        ScreenOrientation = ScreenOrientation.Portrait,
        Theme = "@style/SyveTorTheme")]
    public class BaseDelivery : BaseActivity {
        /// <summary>
        /// Null until InitCartBar runs, which is why every other method checks it first.
        /// </summary>
        private ViewGroup _cartBar;

        public void InitCartBar (){
            _cartBar = FindViewById<ViewGroup> (Resource.Id.cart_bar);

            // With the delivery feature off, the bar is hidden and gets no handler or text. The
            // field is still assigned, so later Show and Hide calls still toggle its enabled state
            // while it stays gone.
            if(!LpBackend.Instance.IsFeatureActive ("delivery")){
                _cartBar.Visibility = ViewStates.Gone;
                return;
            }

            _cartBar.Visibility = ViewStates.Visible;

            FindViewById<TextView> (Resource.Id.cart_bar_checkout_button).Text = BackendLibrary.Utils.i18n.I18N.CHECKOUT.ToUpper ();

            var lpTypeface = FontsLoader.LoadTypeface (this, "icon_fonts.ttf");
            FindViewById<TextView> (Resource.Id.divider_2_icon).SetTypeface (lpTypeface, TypefaceStyle.Normal);
            // The glyph depends on the menu's icon type: one glyph for Instruments, another for
            // every other type.
            FindViewById<TextView> (Resource.Id.divider_2_icon).Text =
                LpBackend.Instance.Menu.Icon == BackendLibrary.Backend.ModelFolder.Menu.IconType.Instruments ?
                        "8"
                        : "P";

            // On the cart screen itself a tap places the order; on every other delivery screen it
            // goes to the cart screen.
            if(this is Frontend.Activities.Delivery.CartActivity)
                _cartBar.Click += (sender, args) => LpBackend.Instance.OnClickedOrderButtonOnDeliveryCartScreen ();
            else
                _cartBar.Click += (sender, args) => LpBackend.Instance.OnClickedGoToCartScreen ();

            // The bar starts inert, and only ShowCartBar makes it clickable and enables its
            // labels.
            FindViewById<TextView>(Resource.Id.cart_bar_price_text).Enabled = false;
            FindViewById<TextView>(Resource.Id.divider_2_icon).Enabled = false;
            FindViewById<TextView>(Resource.Id.cart_bar_checkout_button).Enabled = false;
            _cartBar.Clickable = false;
        }

        public void ShowCartBar (){
            UpdateCartBar ();

            if(_cartBar != null) {
                _cartBar.Clickable = true;
                FindViewById<TextView>(Resource.Id.cart_bar_price_text).Enabled = true;
                FindViewById<TextView>(Resource.Id.divider_2_icon).Enabled = true;
                FindViewById<TextView>(Resource.Id.cart_bar_checkout_button).Enabled = true;
            }
        }
        public void UpdateCartBar (){
            if(_cartBar != null)
                _cartBar
                    .FindViewById<TextView>(Resource.Id.cart_bar_price_text).Text = 
                    BackendLibrary.LpBackend.Instance.DeliveryCartPanelText;
        }

        public void HideCartBar (){
            UpdateCartBar ();

            if(_cartBar != null) {
                _cartBar.Clickable = false;
                FindViewById<TextView>(Resource.Id.cart_bar_price_text).Enabled = false;
                FindViewById<TextView>(Resource.Id.divider_2_icon).Enabled = false;
                FindViewById<TextView>(Resource.Id.cart_bar_checkout_button).Enabled = false;
            }
        }
			
			
        protected override void OnResume ()
        {
            base.OnResume ();
            // Lets the backend decide on each resume whether the delivery cart should be shown.
            BackendLibrary.LpBackend.Instance.ShowDeliveryCartIfNeeded ();
        }

        public void ShowDeliveryAddToCartControl(){
            // Only ItemActivity has this control, so on any other delivery screen the call does
            // nothing.
            if (this is ItemActivity)
                (this as ItemActivity).ShowDeliveryAddToCartControl ();
        }
            
        public void ShowDeliveryAddRemoveControl(){
            if (this is ItemActivity)
                (this as ItemActivity).ShowDeliveryAddRemoveControl ();
        }
    }
}
