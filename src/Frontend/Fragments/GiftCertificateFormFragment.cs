/*
 * Shows the last step of buying a gift certificate: the chosen certificate's name, price and
 * image, an email field, and a continue button. The selections and any remembered email live on
 * the hosting GiftCertificateActivity. The fragment casts Activity to that type throughout and
 * reads it on every resume and every email edit. The continue button passes the email and both
 * selections to the backend.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Customviews;
using static Frontend.Helpers.Consts;
using Fragment = Android.Support.V4.App.Fragment;

namespace Frontend.Fragments
{
    public class GiftCertificateFormFragment : Fragment
    {
        private TextView _giftName;
        private TextView _giftPrice;
        private ImageView _certificateImage;
        private EditText _userEmailInput;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_gift_certificate_form, container, false);
            var header = rootView.FindViewById<TextView>(Resource.Id.gift_certificate_done_header);
            _certificateImage = rootView.FindViewById<ImageView>(Resource.Id.gift_image_preview);
            var forPresentHeader = rootView.FindViewById<TextView>(Resource.Id.for_present);
            _giftName = rootView.FindViewById<TextView>(Resource.Id.gift_name);
            var giftPriceHeader = rootView.FindViewById<TextView>(Resource.Id.gift_price_header);
            _giftPrice = rootView.FindViewById<TextView>(Resource.Id.gift_price);
            var yourEmailText = rootView.FindViewById<TextView>(Resource.Id.your_email);
            var emailHint = rootView.FindViewById<TextView>(Resource.Id.text_email_hint);
            _userEmailInput = rootView.FindViewById<EditText>(Resource.Id.your_email_input);
            var confirmButton = rootView.FindViewById<NavigationButtonsView>(Resource.Id.gift_buttons);

            rootView.FindViewById<TextView>(Resource.Id.fragment_header).Text = I18N.CONFIRM_GIFT_CERTIFICATE_PAYMENT;
            header.Text = I18N.YOUR_GIFT_CERTIFICATE_IS_DONE;
            forPresentHeader.Text = I18N.GIFT_CERTIFICATE_PRESENT_HEADER;
            giftPriceHeader.Text = I18N.GIFT_CERTIFICATE_PRICE_HEADER;
            yourEmailText.Text = I18N.GIFT_CERTIFICATE_ENTER_YOUR_EMAIL;
            emailHint.Text = I18N.GIFT_CERTIFICATE_ENTER_YOUR_EMAIL_HINT;
            // The email input type brings up the email keyboard without limiting what can be
            // typed.
            _userEmailInput.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
            _userEmailInput.Hint = I18N.GIFT_CERTIFICATE_YOUR_EMAIL_PLACEHOLDER;

            // The button turns on only when the email has non-whitespace text and both a
            // certificate and an image are selected; an email of only spaces keeps it off.
            _userEmailInput.TextChanged += (sender, args) =>
            {
                var selectedGiftCertificate = ((GiftCertificateActivity) Activity).SelectedCertificateGift;
                var selectedGiftImage = ((GiftCertificateActivity) Activity).SelectedCertificateImage;
                confirmButton.OneLongButtonEnabled = !string.IsNullOrWhiteSpace(_userEmailInput.Text) &&
                                                     selectedGiftCertificate != null &&
                                                     selectedGiftImage != null;
            };
            // The button view starts disabled before any email is typed.
            confirmButton.Enabled = false;
            confirmButton.SetOneLongAccentButton(I18N.CONTINUE_PAYMENT_PROCESS.ToUpper(), (sender, args) =>
            {
                var selectedCertificateItem = ((GiftCertificateActivity) Activity).SelectedCertificateGift;
                var selectedCertificateImage = ((GiftCertificateActivity) Activity).SelectedCertificateImage;
                // The values are read at click time, so the latest selections and email are sent.
                LpBackend.Instance.OnClickedBuyButtonOnGiftCertificateFormScreen(_userEmailInput.Text,
                    selectedCertificateImage, selectedCertificateItem);
            });
            return rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The selections are read again on every resume, so choices made on the other steps
            // appear when the user returns. A null selection leaves the previous text or image in
            // place.
            var selectedCertificateItem = ((GiftCertificateActivity) Activity).SelectedCertificateGift;
            if (selectedCertificateItem != null)
            {
                _giftName.Text = selectedCertificateItem.Name;
                _giftPrice.Text = selectedCertificateItem.GetPriceToShow();
            }

            var selectedCertificateImage = ((GiftCertificateActivity) Activity).SelectedCertificateImage;
            if (selectedCertificateImage != null)
            {
                ((GiftCertificateActivity) Activity).LoadImage(_certificateImage,
                    selectedCertificateImage.PreviewImage.Image, ImageTypesToLoad.ImageView);
            }

            // Setting the text fires TextChanged, which checks the button state again; the cursor
            // is then moved to the end of the restored email.
            if (!string.IsNullOrEmpty(((GiftCertificateActivity) Activity).SelectedEmail))
            {
                _userEmailInput.Text = ((GiftCertificateActivity) Activity).SelectedEmail;
                _userEmailInput.SetSelection(_userEmailInput.Text.Length);
            }
        }
    }
}
