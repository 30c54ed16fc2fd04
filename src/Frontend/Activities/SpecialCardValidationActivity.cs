/*
 * Shows the validation screen for a discount card or a bonus card, choosing the card by the
 * VALIDATION_TYPE intent extra. The screen takes the QR image, the texts and the title from other
 * intent extras. A toolbar switcher asks the backend to toggle between the QR code and a digital
 * code, while the public Show…Container methods do the actual view swap. Lifecycle events (resume,
 * destroy, back, Done) are all reported to LpBackend with the chosen card. The _card field drives
 * the screen type, the menu and the exit handling.
 */
using System;
using Android.App;
using Android.OS;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Utils.i18n;
using Android.Widget;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using BackendLibrary.Utils;
using Frontend.Helpers;
using Android.Support.V4.App;
using Android.Views;
using Frontend.Customviews;
using System.Runtime;
using Android.Content;
using Android.Content.PM;
using ZXing.Common;
using ZXing.Mobile;
using Frontend.Fragments;
using System.Runtime.CompilerServices;
using ZXing;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class SpecialCardValidationActivity : BaseActivity
    {
        /// <summary>
        /// This stays null if VALIDATION_TYPE matches neither card constant; in that case the
        /// screen type is Default and the exit actions call nothing.
        /// </summary>
        Card _card;
        ImageView _qrCode;
        View _autoModeSwitcherContainer;
        /// <summary>
        /// Tracks which mode the switcher last asked for. It starts false, which matches the QR
        /// view set by ShowQrCodeContainer in OnCreate.
        /// </summary>
        bool _isInAutoMode;
        LinearLayout _digitalCodeContainer;
        ViewGroup _qrCodeContainer;
        TextView _autoModeSwitcher;
        TextView _digitalCode;
        TextView _digitalCodeText;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LoyaltyCardValidateQRView);

            // The extra is read with -1 as the default value, so a missing extra is handled like
            // an unknown type and leaves _card unset.
            if (Intent.GetIntExtra("VALIDATION_TYPE", -1) == Consts.ValidationCardType.DISCOUNT_CARD)
            {
                _card = LpBackend.Instance.DiscountCard;
            }

            if (Intent.GetIntExtra("VALIDATION_TYPE", -1) == Consts.ValidationCardType.BONUS_CARD)
            {
                _card = LpBackend.Instance.BonusCard;
            }

            _qrCode = FindViewById<ImageView>(Resource.Id.QrCodeImage);

            // The QR image arrives as a byte array in the intent; no code is generated on this
            // screen.
            LoadImage(_qrCode, Intent.GetByteArrayExtra("QR_CODE"), Frontend.Helpers.Consts.ImageTypesToLoad.QRcode);
            
            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.NavigationButtonsView);
            NavigationButtons.SetOneLongAccentButton(I18N.DONE, ButtonAction);

            _digitalCodeContainer = FindViewById<LinearLayout>(Resource.Id.DigitalCard);
            _qrCodeContainer = FindViewById<ViewGroup>(Resource.Id.QrCodeContainer);
            _digitalCode = FindViewById<TextView>(Resource.Id.DigitalCode);
            _digitalCodeText = FindViewById<TextView>(Resource.Id.DigitalCodeShow);
            ImageView zoom = FindViewById<ImageView>(Resource.Id.ZooomingImage);


            _isInAutoMode = false;
            // Inflated without a parent because it is only attached later as a menu item's action
            // view in OnCreateOptionsMenu.
            _autoModeSwitcherContainer = LayoutInflater.From(this).Inflate(Resource.Layout.AutoModeSwitcherTemp, null, false);
            _autoModeSwitcher = _autoModeSwitcherContainer.FindViewById<TextView>(Resource.Id.AutoModeSwitcher);
            _autoModeSwitcher.SetTypeface(FontsLoader.LoadTypeface(this, "icon_fonts.ttf"), Android.Graphics.TypefaceStyle.Normal);
            _autoModeSwitcher.SetTextColor(Resources.GetColor(Resource.Color.accentColor));
            // The handler only tells the backend which mode to show and flips the flag; the
            // containers themselves are changed by ShowQrCodeContainer and
            // ShowDigitalCodeContainer. With the flag false, the backend receives the
            // QR_CODE_STRING extra and the card as a LoyaltyCard, which is null if _card is not a
            // LoyaltyCard.
            _autoModeSwitcher.Click += (sender, args) =>
            {
                if (_isInAutoMode)
                {
                    LpBackend.Instance.OnClickedShowQrCodeButtonOnLoyaltyCardScreen();
                }
                else
                {
                    LpBackend.Instance.OnClickedShowDigitalCodeButtonOnLoyaltyCardScreen(Intent.GetStringExtra("QR_CODE_STRING"), _card as LoyaltyCard);
                }
                _isInAutoMode = !_isInAutoMode;
            };
            String summText = Intent.GetStringExtra("VALIDATION_SCREEN_SUMM_TEXT");
            String mainText = Intent.GetStringExtra("VALIDATION_SCREEN_MAIN_TEXT");
            String titleText = Intent.GetStringExtra("VALIDATION_SCREEN_TITLE_TEXT");

            SupportActionBar.Title = titleText;

            var tvSumm = FindViewById<TextView>(Resource.Id.TextViewForDiscountSumm);
            // The sum line appears only for a discount card with a non-empty main text.
            // ValidationMessage below shows the same text for any card type.
            if (_card is DiscountCard && !String.IsNullOrEmpty(mainText))
            {
                tvSumm.Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.TextViewForDiscountSumm).Text = mainText;
            }
            else
            {
                tvSumm.Visibility = ViewStates.Gone;
            }

            if (!String.IsNullOrEmpty(mainText))
            {
                FindViewById(Resource.Id.ValidationMessage).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.ValidationMessage).Text = mainText;
            }
            else
            {
                FindViewById(Resource.Id.ValidationMessage).Visibility = ViewStates.Gone;
            }

            // On small screens the image container is collapsed to zero height so the code and the
            // buttons still fit.
            if ((Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) == Android.Content.Res.ScreenLayout.SizeSmall)
            {
                FindViewById(Resource.Id.ImageContainer).LayoutParameters.Height = 0;
            }

            // Sets the initial QR state. It must run after _autoModeSwitcher and the containers
            // are assigned, because it writes to all of them.
            ShowQrCodeContainer();

            // The presents block needs both the feature flag and at least one present; tapping it
            // opens the drawer from the end edge.
            if (LpBackend.Instance.IsFeatureActive("teaspoon-integration") && LpBackend.Instance.GetMulticodePresentsCount() > 0)
            {
                FindViewById<TextView>(Resource.Id.DescriptionText).Text = I18N.TEASPOON_YOUR_PRESENTS;

                FindViewById(Resource.Id.YouJustGetPresentContainer).Click += (sender, args) =>
                {
                    FindViewById<DrawerLayout>(Resource.Id.Drawer).OpenDrawer(GravityCompat.End);
                };

                Typeface iconFonts = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
                FindViewById<TextView>(Resource.Id.YouJustGetPresentCardImage).SetTypeface(iconFonts, TypefaceStyle.Normal);
                FindViewById<TextView>(Resource.Id.YouJustGetPresentCardImage).Text = "r";

                FindViewById(Resource.Id.YouJustGetPresentContainer).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.YouJustGetPresentCardText).Text = I18N.PRESENTS_COUNT_IN_MULTICODE_ORDER(LpBackend.Instance.GetMulticodePresentsCount());
            }
            else
            {
                FindViewById(Resource.Id.YouJustGetPresentContainer).Visibility = ViewStates.Gone;
            }
        }

        public override ApplicationScreenType GetCurrentScreenType()
        {
            if (_card is BonusCard)
            {
                return ApplicationScreenType.BonusCardValidationScreen;
            }
            if (_card is DiscountCard)
            {
                return ApplicationScreenType.DiscountCardValidationScreen;
            }
            return ApplicationScreenType.Default;
        }

        /// <summary>
        /// Shows the QR container, hides the digital code and sets the switcher glyph for this
        /// mode.
        /// </summary>
        public void ShowQrCodeContainer()
        {
            _autoModeSwitcher.Text = "u";
            _digitalCodeContainer.Visibility = ViewStates.Gone;
            _qrCodeContainer.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Shows the digital code container with the given code and the backend's accompanying
        /// text, and hides the QR container.
        /// </summary>
        public void ShowDigitalCodeContainer(string code)
        {
            _autoModeSwitcher.Text = "Z";
            _digitalCodeContainer.Visibility = ViewStates.Visible;
            _qrCodeContainer.Visibility = ViewStates.Gone;
            _digitalCode.Text = code;
            _digitalCodeText.Text = LpBackend.Instance.TextToShowWithDigitalCode;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var result = base.OnCreateOptionsMenu(menu);

            // The switcher is attached only for bonus cards and only when the backend asks for it;
            // otherwise the menu item keeps the visibility it has from the menu resource.
            if (LpBackend.Instance.NeedToShowDigitalQrCodeButtonOnLoyaltyCardScreen() && _card is BonusCard)
            {
                menu.FindItem(Resource.Id.digitalAndQRcode).SetActionView(_autoModeSwitcherContainer);
                menu.FindItem(Resource.Id.digitalAndQRcode).SetVisible(true);
            }

            return result;
        }

        void ButtonAction(object sender, EventArgs eventArgs)
        {
            ExitFromValidationScreen();
        }

        /// <summary>
        /// Notifies the backend on every resume, not only the first, so returning to this screen
        /// reports it again.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            LpBackend.Instance.OnNavigatedToLoyaltyCardValidationScreen(_card);
        }

        void ExitFromValidationScreen()
        {
            if (_card is BonusCard)
            {
                LpBackend.Instance.OnClickedDoneButtonOnBonusCardValidationScreen();
            }
            if (_card is DiscountCard)
            {
                LpBackend.Instance.OnClickedDoneButtonOnDiscountCardValidationScreen();
            }
        }

        /// <summary>
        /// base.OnBackPressed is not called, so Back does not finish the activity here; it goes
        /// through the same backend Done handling as the button.
        /// </summary>
        public override void OnBackPressed()
        {
            ExitFromValidationScreen();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Reports the close after base teardown, passing the same card the screen was opened
            // with.
            LpBackend.Instance.OnValidationScreenClosed(_card);
        }
    }
}
