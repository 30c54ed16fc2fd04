/*
 * Builds the settings screen that shows the user's public ID and a set of optional action rows:
 * recover account, change city, change language, edit profile and push subscription. Each row is
 * shown or hidden by a backend feature flag or a backend property. A visible row gets a localized
 * title, an icon-font glyph and a click handler, and every handler only forwards the action to the
 * LpBackend singleton. The rows are wired once in OnCreate, so a flag that changes later has no
 * effect until the activity is created again.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Utils;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Helpers;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Telephony;
using Java.Lang;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ParentActivity = typeof (MainScreenActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.MainScreenActivity")]
    public class SettingsActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Must come before any FindViewById call, because every lookup below resolves against
            // this layout.
            SetContentView(Resource.Layout.InfoView);
            SupportActionBar.Title = I18N.NAVIGATION_SETTINGS;
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            ((TextView) FindViewById(Resource.Id.VersionTitle)).Text =
                I18N.INFO_SCREEN_YOUR_ID;

            ((TextView) FindViewById(Resource.Id.Version)).Text =
                LpBackend.Instance.PublicId.ToString();


            //  recover account

            LinearLayout recoverAccountButton = (LinearLayout) FindViewById(Resource.Id.RecoverAccountButtonContainer);
            // The "image" views are TextViews because the icon is drawn as a glyph from a custom
            // icon font rather than as a bitmap.
            TextView imageSettings = ((TextView) FindViewById(Resource.Id.RecoverAccountImage));
            TextView titleSettings = ((TextView) FindViewById(Resource.Id.RecoverAccountTitle));

            // The description view is toggled together with the container in both branches, so a
            // hidden row leaves no stray text behind.
            if (LpBackend.Instance.IsFeatureActive("restore-points-screen"))
            {
                recoverAccountButton.Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.RecoverAccountDescription).Visibility = ViewStates.Visible;

                titleSettings.Text =
                    I18N.MOVE_POINTS_FROM_OLD_PHONE_BUTTON;
                recoverAccountButton.Click +=
                    (sender, args) => LpBackend.Instance.OnClickedRecoverAccountOnInfoScreen();

                // The typeface has to be set before the glyph text, otherwise the character shows
                // as an ordinary letter in the default font.
                Typeface iconFonts = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
                imageSettings.SetTypeface(iconFonts, TypefaceStyle.Normal);
                imageSettings.Text = "b";
            }
            else
            {
                recoverAccountButton.Visibility = ViewStates.Gone;
                FindViewById(Resource.Id.RecoverAccountDescription).Visibility = ViewStates.Gone;
            }

            // change of city

            LinearLayout changeCityButton = (LinearLayout) FindViewById(Resource.Id.ChangeCityButtonContainer);
            TextView imageChangeOfCity = ((TextView) FindViewById(Resource.Id.ChangeCityImage));
            TextView titleChangeOfCity = ((TextView) FindViewById(Resource.Id.ChangeCityTitle));

            // Unlike the recover and profile rows, this row is controlled by a backend property
            // rather than a named feature flag.
            if (LpBackend.Instance.NeedToShowChangeCityButton)
            {
                changeCityButton.Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.ChangeCityDescription).Visibility = ViewStates.Visible;
                titleChangeOfCity.Text =
                    I18N.CHANGE_CITY;
                changeCityButton.Click += (sender, args) => LpBackend.Instance.OnClickedChangeCityOnInfoScreen();

                Typeface iconFonts = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");

                imageChangeOfCity.SetTypeface(iconFonts, TypefaceStyle.Normal);
                imageChangeOfCity.Text = "c";
            }
            else
            {
                changeCityButton.Visibility = ViewStates.Gone;
                FindViewById(Resource.Id.ChangeCityDescription).Visibility = ViewStates.Gone;
            }

            // change language 
            LinearLayout changeLangButton =
                (LinearLayout) FindViewById(Resource.Id.ChangedLanguageContainerButtonContainer);
            TextView imageLang = ((TextView) FindViewById(Resource.Id.ChangeLanguageImage));
            TextView titleLang = ((TextView) FindViewById(Resource.Id.ChangeLanguageTitle));

            // Same pattern as the city row: the visibility comes from a backend property, and the
            // click is forwarded to the backend.
            if (LpBackend.Instance.NeedToShowChangeLanguageButton)
            {
                changeLangButton.Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.ChangedLanguageDescription).Visibility = ViewStates.Visible;
                titleLang.Text =
                    I18N.CHANGE_LANGUAGE;
                changeLangButton.Click +=
                    (sender, args) => LpBackend.Instance.OnClickedChangeLanguageOnInfoScreen();

                Typeface iconFonts = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");

                imageLang.SetTypeface(iconFonts, TypefaceStyle.Normal);
                imageLang.Text = "d";
            }
            else
            {
                changeLangButton.Visibility = ViewStates.Gone;
                FindViewById(Resource.Id.ChangedLanguageDescription).Visibility = ViewStates.Gone;
            }


            //  change pi
            LinearLayout changePiButton =
                (LinearLayout) FindViewById(Resource.Id.ChangePersonalInfoButtonContainer);
            TextView imagePi = ((TextView) FindViewById(Resource.Id.ChangePersonalInfoImage));
            TextView titlePi = ((TextView) FindViewById(Resource.Id.ChangePersonalInfoTitle));

            // Hidden unless the feature flag is active; the click only notifies the backend and
            // opens nothing here.
            if (LpBackend.Instance.IsFeatureActive("show-pis-on-info-screen"))
            {
                changePiButton.Visibility = ViewStates.Visible;
                FindViewById(Resource.Id.ChangePersonalInfoDescription).Visibility = ViewStates.Visible;
                titlePi.Text =
                    I18N.EDIT_PROFILE;
                changePiButton.Click +=
                    (sender, args) => LpBackend.Instance.OnClickedChangePersonalInfoOnInfoScreen();

                Typeface iconFonts = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");

                imagePi.SetTypeface(iconFonts, TypefaceStyle.Normal);
                imagePi.Text = "e";
            }
            else
            {
                changePiButton.Visibility = ViewStates.Gone;
                FindViewById(Resource.Id.ChangePersonalInfoDescription).Visibility = ViewStates.Gone;
            }

            LinearLayout buttonContainer =
                (LinearLayout) FindViewById(Resource.Id.ChangePushSubscriptionContainerButtonContainer);
            TextView changePushSubscriptionTitle = ((TextView) FindViewById(Resource.Id.ChangePushSubscriptionTitle));

            TextView changePushSubscriptionDescription =
                ((TextView) FindViewById(Resource.Id.ChangePushSubscriptionDescription));
            CheckBox subscribePushCheckbox = ((CheckBox) FindViewById(Resource.Id.SubscribePushCheckbox));

            // The push row has no icon; its description text is set here instead of coming from
            // the layout.
            if (LpBackend.Instance.IsFeatureActive("unsubscribe-for-push-button"))
            {
                buttonContainer.Visibility = ViewStates.Visible;
                changePushSubscriptionTitle.Text =
                    I18N.WISH_TO_SUBSCRIBE_TO_PUSH;
                changePushSubscriptionDescription.Text =
                    I18N.WISH_TO_SUBSCRIBE_TO_PUSH_DESCRIPTION;

                // The initial checked state is set before the CheckedChange handler is attached,
                // so loading the current subscription state does not send a subscription change to
                // the backend.
                subscribePushCheckbox.Checked = LpBackend.Instance.IsSubscribedToPush;

                // The handler reads the checkbox after the change, so the backend receives the new
                // state (true means subscribe).
                subscribePushCheckbox.CheckedChange +=
                    (sender, args) =>
                        LpBackend.Instance.OnClickedChangePushSubscriptionStatusButtonOnInfoScreen(
                            subscribePushCheckbox.Checked);
            }
            else
            {
                buttonContainer.Visibility = ViewStates.Gone;
            }

            // elflow
            LinearLayout openELflowButton =
                (LinearLayout) FindViewById(Resource.Id.ELflowButtonContainer);
            
            // This container is hidden on every path, with no condition checked.
            openELflowButton.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Shows HTML text in a TextView, tinted with the view's current text color and with
        /// clickable links.
        /// </summary>
        private void LoadHtmlToTextView(string text, TextView textView)
        {
            // Masking with 0xFFFFFF drops the alpha byte so that %06X gives exactly six hex
            // digits; for example, a color of 0xFF336699 becomes 0x336699, which is written as
            // "#336699".
            var htmlData =
                "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\"\n   \"http://www.w3.org/TR/html4/strict.dtd\"><html><head></head><body><font color='" +
                Java.Lang.String.Format("#%06X", new Java.Lang.Object[] {0xFFFFFF & textView.CurrentTextColor}) +
                "'>" + text + "</font></body></html>";

            // The text is cleared and then appended, so the view holds only the parsed Spanned
            // result and nothing from before.
            textView.Text = "";
            textView.Append(Html.FromHtml(htmlData));
            textView.LinksClickable = true;
            // LinkMovementMethod is required for taps on anchors to be handled; setting
            // LinksClickable alone does not route the clicks.
            textView.MovementMethod = LinkMovementMethod.Instance;
        }
    }
}
