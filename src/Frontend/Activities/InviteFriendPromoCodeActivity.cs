/*
 * Shows the user's invite-friend promo code with a QR code for the card's link, then builds rows
 * of share buttons: one per social network the card allows, an optional SMS button and a final
 * continue button. OnCreate loads the card named by the "CARD_ID" extra, fills in the texts and
 * the QR image, and calls FilterSocialNetworks to turn the card's network list into
 * SocialNetworkRepresentation entries. Each entry is inflated into a button whose click handler
 * reports the chosen network and the card id to the backend. The continue button and OnBackPressed
 * switch between the promo code panel and the share icons panel. ButtonPulseAnimation keeps
 * pulsing one randomly chosen button at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils.QRCode;
using BackendLibrary.Utils.i18n;
using Frontend.Helpers;
using static Frontend.Helpers.Consts;
using static BackendLibrary.SocialNetworks.SocialAccount;
using Xamarin.Facebook;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTask, 
        ScreenOrientation = ScreenOrientation.Portrait, ParentActivity = typeof(InviteFriendDescriptionActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.InviteFriendDescriptionActivity")]
    public class InviteFriendPromoCodeActivity : BaseActivity
    {
        /// <summary>
        /// Share targets in display order, rebuilt by FilterSocialNetworks. The continue entry is
        /// always appended last, so the list is never empty once OnCreate has run.
        /// </summary>
        List<SocialNetworkRepresentation> _availableNetworks;
        InviteFriendCard _card;
        /// <summary>
        /// Buttons created in OnCreate, one per entry of _availableNetworks. GetRandomView picks
        /// the next button to pulse from this list.
        /// </summary>
        List<View> _viewsToAnimate;
        /// <summary>
        /// Facebook SDK callback manager. OnActivityResult passes every activity result to it, so
        /// Facebook flows started from a button can complete.
        /// </summary>
        ICallbackManager _callbackManager;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.InviteFriendPromocode);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = I18N.NAVIGATION_SHARE_WITH_FRIEND;
            _callbackManager = CallbackManagerFactory.Create();
            // The activity starts on the promo code panel with the share icons panel hidden. The
            // continue button and OnBackPressed swap these two panels.
            FindViewById<ViewGroup>(Resource.Id.linearLayoutShareIcons).Visibility = ViewStates.Gone;
            FindViewById<LinearLayout>(Resource.Id.LayoutYourPromocode).Visibility = ViewStates.Visible;
            // A missing extra gives -1. The lookup result is cast with as, so a card of any other
            // type yields null.
            int cardId = Intent.GetIntExtra("CARD_ID", -1);
            _card = LpBackend.Instance.GetCard(cardId) as InviteFriendCard;
            FindViewById<TextView>(Resource.Id.LabelViewPromoCode).Text = I18N.YOUR_PROMOCODE;
            FindViewById<TextView>(Resource.Id.TextViewPromoCodeValue).Text = LpBackend.Instance.InviteFriendPromoCode;
            // A code shorter than six characters, such as a five-character code, gets its text
            // size set in pixels from the ContinueRouteFontSize dimension. Codes of six or more
            // characters keep the size from the layout.
            if (LpBackend.Instance.InviteFriendPromoCode.Length < 6)
            {
                FindViewById<TextView>(Resource.Id.TextViewPromoCodeValue).SetTextSize(ComplexUnitType.Px,
                    Resources.GetDimensionPixelSize(FrontendAppCompat.ContinueRouteFontSize));
            }
            FindViewById<TextView>(Resource.Id.lablelSocialNetworkRepostDesc).Text = I18N.SHARE_YOUR_PROMOCODE;
            ImageView qrImageView = FindViewById<ImageView>(Resource.Id.QrCodeImageView);

            // The card's QR link is encoded to a bit matrix, converted to image bytes, and loaded
            // into the QR image view.
            byte[] imageBytes = LpFrontend.ConvertBitMatrixToByteArray(QRCodeGenerator.GenerateQrCodeBits(_card.QrCodeLink));
            LoadImage(qrImageView, imageBytes, ImageTypesToLoad.QRcode);

            // This must run before the loop below, which reads _availableNetworks.
            FilterSocialNetworks(_card);
            _viewsToAnimate = new List<View>();

            var topLayout = FindViewById<LinearLayout>(Resource.Id.linearLayoutSocialTop);
            var bottomLayout = FindViewById<LinearLayout>(Resource.Id.linearLayoutSocialBottom);
            Typeface typeface = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
            // Both rows start hidden, and a row is made visible only when a button is placed in
            // it, so an unused bottom row stays gone.
            topLayout.Visibility = ViewStates.Gone;
            bottomLayout.Visibility = ViewStates.Gone;

            for (var i = 0; i < _availableNetworks.Count; i++)
            {

                // The first three buttons go to the top row and the rest to the bottom row. With
                // exactly four buttons, all four stay on top. So 5 buttons give 3 + 2, 4 give 4 +
                // 0, and 6 give 3 + 3.
                var layout = i < 3 ? topLayout : bottomLayout;
                if (_availableNetworks.Count == 4)
                {
                    layout = i < 4 ? topLayout : bottomLayout;
                }
                layout.Visibility = ViewStates.Visible;
                SocialNetworkRepresentation representation = _availableNetworks[i];
                // The view is inflated with attachToRoot false, so it takes the row's layout
                // parameters without being attached. It is added to the row explicitly at the end
                // of the iteration.
                var viewForAdd = (LinearLayout)LayoutInflater.From(this).Inflate(Resource.Layout.SocialNetworkItem, layout, false);

                Button net = viewForAdd.FindViewById<Button>(Resource.Id.Button_SocialNetwork);
                net.Click += representation.OnClickHandler;
                // The label is a single glyph drawn with the icon font loaded above, so the symbol
                // string selects an icon.
                net.Text = representation.Symbol;
                net.SetTypeface(typeface, TypefaceStyle.Normal);

                // API 16 and above set the Background property. Older versions fall back to the
                // deprecated SetBackgroundDrawable, with the deprecation warnings suppressed
                // around that call.
                if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.JellyBean)
                {
                    net.Background = ContextCompat.GetDrawable(this, representation.Background);
                }
                else
                {
#pragma warning disable 612, 618
                    net.SetBackgroundDrawable(ContextCompat.GetDrawable(this, representation.Background));
#pragma warning restore 612, 618
                }
                
                _viewsToAnimate.Add(net);
                layout.AddView(viewForAdd);
            }
            // Starts the endless pulse on a random button, so _viewsToAnimate must already be
            // filled.
            ButtonPulseAnimation();
        }

        /// <summary>
        /// Rebuilds _availableNetworks from card.NetworkList in list order. Each of the four
        /// handled network types gets a glyph, a background drawable and a click handler that
        /// reports the network and the card id to the backend. Other network types add nothing, and
        /// a duplicate in the card's list produces a duplicate button. An SMS entry follows only
        /// when the device can handle it, and the continue entry is always appended last.
        /// </summary>
        void FilterSocialNetworks(InviteFriendCard card)
        {
            _availableNetworks = new List<SocialNetworkRepresentation>();
            foreach (SocialNetworkType networkType in card.NetworkList)
            {
                switch (networkType)
                {
                    case SocialNetworkType.Facebook:
                        {
                            _availableNetworks.Add(new SocialNetworkRepresentation("U", (sender, args) =>
                            {
                                LpBackend.Instance.OnClickedSocialNetworkButtonOnInviteFriendScreen(
                                    SocialNetworkType.Facebook, card.Id);
                            }, Resource.Drawable.facebook));
                            break;
                        }
                    case SocialNetworkType.Vkontakte:
                        {
                            _availableNetworks.Add(new SocialNetworkRepresentation("T", (sender, args) =>
                            {
                                LpBackend.Instance.OnClickedSocialNetworkButtonOnInviteFriendScreen(
                                    SocialNetworkType.Vkontakte, card.Id);
                            }, Resource.Drawable.vkontakte));
                            break;
                        }
                    case SocialNetworkType.Odnoklassniki:
                        {
                            _availableNetworks.Add(new SocialNetworkRepresentation("a", (sender, args) =>
                            {
                                LpBackend.Instance.OnClickedSocialNetworkButtonOnInviteFriendScreen(
                                    SocialNetworkType.Odnoklassniki, card.Id);
                            }, Resource.Drawable.odnoklassniki));
                            break;
                        }
                    case SocialNetworkType.Twitter:
                        {
                            _availableNetworks.Add(new SocialNetworkRepresentation("X", (sender, args) =>
                            {
                                LpBackend.Instance.OnClickedSocialNetworkButtonOnInviteFriendScreen(
                                    SocialNetworkType.Twitter, card.Id);
                            }, Resource.Drawable.twitter));
                            break;
                        }
                }
            }

            // Checks for an SMS app by asking the package manager whether any activity resolves a
            // view intent on an sms: URI. If none does, the SMS button is left out.
            Intent intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse("sms: "));
            intent.PutExtra ("sms_body", "");
            if (PackageManager.QueryIntentActivities(intent, 0).Count > 0)
            {
                _availableNetworks.Add(new SocialNetworkRepresentation("Y", (sender, args) =>
                {
                    LpBackend.Instance.OnClickedSendSmsOnInviteFriendScreen(card.Id);
                }, Resource.Drawable.sms));
            }

            // The continue entry does not call the backend. It hides the share text and the promo
            // code panel and shows the share icons panel; OnBackPressed undoes this.
            _availableNetworks.Add(new SocialNetworkRepresentation("Z", (sender, args) =>
            {
                FindViewById(Resource.Id.ShareTextView).Visibility = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.LayoutYourPromocode).Visibility = ViewStates.Gone;
                FindViewById<ViewGroup>(Resource.Id.linearLayoutShareIcons).Visibility = ViewStates.Visible;
            }, Resource.Drawable.continue_button));
        }

        /// <summary>
        /// While the share icons panel is visible, Back returns to the promo code panel instead of
        /// leaving. Only from the promo code panel does Back reach the base behaviour.
        /// </summary>
        public override void OnBackPressed()
        {
            if (FindViewById<ViewGroup>(Resource.Id.linearLayoutShareIcons).Visibility == ViewStates.Visible)
            {
                FindViewById(Resource.Id.ShareTextView).Visibility = ViewStates.Visible;
                FindViewById<ViewGroup>(Resource.Id.linearLayoutShareIcons).Visibility = ViewStates.Gone;
                FindViewById<LinearLayout>(Resource.Id.LayoutYourPromocode).Visibility = ViewStates.Visible;
            }
            else{
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Chains five animations through AnimationEnd handlers. The button scales to 106 % in 100
        /// ms, back to 100 % in 100 ms, to 108 % in 100 ms, and back in 200 ms, followed by a 2000
        /// ms animation that acts as a pause. When the pause ends, a new random button is chosen
        /// and the chain restarts, so each cycle lasts 2.5 seconds and the loop never stops on its
        /// own. All scaling is about the view's centre.
        /// </summary>
        void ButtonPulseAnimation()
        {
            // Every handler below captures this variable, and it is reassigned only when a cycle
            // ends, so one button is animated for the whole cycle.
            View view = GetRandomView();
            var scaleUpAnimation = new ScaleAnimation(1, (float)1.06, 1, (float)1.06, Dimension.RelativeToSelf, (float)0.5, Dimension.RelativeToSelf, (float)0.5)
            {
                Duration = 100,
                FillAfter = true
            };

            var scaleDownSmallAnimation = new ScaleAnimation((float)1.06, 1, (float)1.06, 1, Dimension.RelativeToSelf, (float)0.5, Dimension.RelativeToSelf, (float)0.5)
            {
                Duration = 100,
                FillAfter = true
            };

            var scaleUpAnimation1 = new ScaleAnimation(1, (float)1.08, 1, (float)1.08, Dimension.RelativeToSelf, (float)0.5, Dimension.RelativeToSelf, (float)0.5)
            {
                Duration = 100,
                FillAfter = true
            };

            var scaleDownSmallAnimation2 = new ScaleAnimation((float)1.08, 1, (float)1.08, 1, Dimension.RelativeToSelf, (float)0.5, Dimension.RelativeToSelf, (float)0.5)
            {
                Duration = 200,
                FillAfter = true
            };


            // This animation scales from 1 to 1, so nothing visibly changes. It only spaces the
            // pulses 2 seconds apart.
            var scaleUpSmallAnimation = new ScaleAnimation(1, 1, 1, 1, Dimension.RelativeToSelf, (float)0.5, Dimension.RelativeToSelf, (float)0.5)
            {
                Duration = 2000,
                FillAfter = true
            };

            scaleUpAnimation.AnimationEnd += delegate
            {
                view.StartAnimation(scaleDownSmallAnimation);
            };
            scaleDownSmallAnimation.AnimationEnd += delegate
            {
                view.StartAnimation(scaleUpAnimation1);
            };
            scaleUpAnimation1.AnimationEnd += delegate
            {
                view.StartAnimation(scaleDownSmallAnimation2);
            };
            scaleDownSmallAnimation2.AnimationEnd += delegate
            {
                view.StartAnimation(scaleUpSmallAnimation);
            };

            scaleUpSmallAnimation.AnimationEnd += delegate
            {
                // Stops the pause animation on the current view before the next chosen button
                // starts the cycle.
                scaleUpSmallAnimation.Cancel();
                view = GetRandomView();
                view.StartAnimation(scaleUpAnimation);
            };

            view.StartAnimation(scaleUpAnimation);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            _callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }

        /// <summary>
        /// Returns a randomly chosen button. Next's upper bound is exclusive, so indices run from 0
        /// to Count - 1, and the same button can be picked twice in a row. A new Random is created
        /// on each call.
        /// </summary>
        private View GetRandomView()
        {
            int randomIndex = new Random().Next(0, _viewsToAnimate.Count);
            return _viewsToAnimate[randomIndex];
        }

        /// <summary>
        /// Immutable description of one share button: the glyph text drawn with the icon font, the
        /// click handler attached in OnCreate, and the drawable resource id used as the button's
        /// background.
        /// </summary>
        public class SocialNetworkRepresentation
        {
            readonly string _symbol;
            readonly EventHandler _onClickHandler;
            readonly int _background;

            public SocialNetworkRepresentation(string symbol, EventHandler onClickHandler, int background)
            {
                _symbol = symbol;
                _onClickHandler = onClickHandler;
                _background = background;
            }

            public string Symbol
            {
                get { return _symbol; }
            }

            public EventHandler OnClickHandler
            {
                get { return _onClickHandler; }
            }

            public int Background
            {
                get { return _background; }
            }
        }
    }
}
