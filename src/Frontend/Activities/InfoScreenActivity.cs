/*
 * Builds the about screen from backend partner data: app name, partner logo, an optional map
 * entry, social contact buttons, phone and website buttons, and two optional HTML texts. Each of
 * these buttons is the same inflated layout with an icon-font glyph and a title, and its click
 * hands off to the backend's Frontend or to OpenUrl. The HTML texts go through LoadWebView, which
 * wraps them in a styled page. It also installs a WebViewClient that routes every link away from
 * the WebView and turns tel: links into calls.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Frontend.Helpers;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Cards;
using Android.Webkit;
using BackendLibrary.Utils.i18n;
using System;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait, ParentActivity = typeof(MainScreenActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.MainScreenActivity")]
    public class InfoScreenActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.InfoScreen);

            FindViewById<TextView>(Resource.Id.tv_get_app_name).Text = LpBackend.Instance.ApplicationName;

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = I18N.NAVIGATION_ABOUT_US;

            TextView tvPosOnMapText = FindViewById<TextView>(Resource.Id.tv_find_on_map);
            ViewGroup posOnMapContainer = FindViewById<ViewGroup>(Resource.Id.ll_find_on_map_container);
            // The logo is loaded only when the backend has a partner image; the view is sized
            // further down either way.
            if (LpBackend.Instance.PartnerImage != null)
            {
                ImageView logoImage = FindViewById<ImageView>(Resource.Id.partner_logo);
                LoadLPImage(logoImage, LpBackend.Instance.PartnerImage, Frontend.Helpers.Consts.ImageTypesToLoad.ImageView);
            }
            // The separator and the map container are shown or hidden together. The click opens
            // the map screen for the same card whose preview text labels it.
            if (LpBackend.Instance.PosOnMapCard != null)
            {
                FindViewById(Resource.Id.ll_find_on_map_container_separator).Visibility = ViewStates.Visible;
                posOnMapContainer.Visibility = ViewStates.Visible;
                tvPosOnMapText.Text = LpBackend.Instance.PosOnMapCard.PreviewText.ToUpper();
                posOnMapContainer.Click += (object sender, EventArgs args) =>
                {
                    LpBackend.Instance.Frontend.ShowPosOnMapCardScreen(LpBackend.Instance.PosOnMapCard);
                };
            }
            else {
                posOnMapContainer.Visibility = ViewStates.Gone;
                FindViewById(Resource.Id.ll_find_on_map_container_separator).Visibility = ViewStates.Gone;
            }

            TextView partnerInfoLogoIcon = FindViewById<TextView>(Resource.Id.partnerInfoLogoIcon);
            // The text is a glyph in icon_fonts.ttf, so it only renders as intended with that
            // typeface set first.
            partnerInfoLogoIcon.SetTypeface(FontsLoader.LoadTypeface(this, "icon_fonts.ttf"), TypefaceStyle.Normal);
            partnerInfoLogoIcon.Text = "c";

            ImageView imgPartnerInfo = FindViewById<ImageView>(Resource.Id.partner_logo);
            // The logo takes the full screen width, with its height scaled by 359/796. For
            // example, a 796 px wide screen gives 359 px, and a 1080 px screen gives (int)487.08 =
            // 487 px.
            imgPartnerInfo.LayoutParameters.Width = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx();
            imgPartnerInfo.LayoutParameters.Height = (int)(LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx() * 359f / 796f);

            ViewGroup socialButtonsContainer = FindViewById<ViewGroup>(Resource.Id.ll_social_buttons_container);
            // With no contacts the container is hidden; otherwise one button per contact is
            // appended in list order.
            if (LpBackend.Instance.PartnerContacts.Count > 0)
            {
                foreach (PartnerContact contact in LpBackend.Instance.PartnerContacts)
                {
                    SetInfoScreenSocialButton(contact, socialButtonsContainer);
                }
            }
            else
            {
                socialButtonsContainer.Visibility = ViewStates.Gone;
            }

            Phone phone = LpBackend.Instance.PartnerPhone;
            Site site = LpBackend.Instance.PartnerSite;
            ViewGroup communicationWebsite = FindViewById<ViewGroup>(Resource.Id.ll_div_communication_site);

            // Phone and site buttons are added only when present, phone first, into the same
            // container. Each click lambda captures its local phone or site object.
            if (phone != null)
            {
                View callView = LayoutInflater.From(this).Inflate(Resource.Layout.InfoScreenOverviewPageButton, communicationWebsite, false);
                callView.Click += (object sender, EventArgs args) =>
                {
                    // The dialled number is PhoneToCall, which may differ from the PhoneToShow
                    // label.
                    LpBackend.Instance.Frontend.MakeCall(phone.PhoneToCall);
                };
                TextView contactCallIcon = callView.FindViewById<TextView>(Resource.Id.overviewPageButtonImageText);
                contactCallIcon.SetTypeface(FontsLoader.LoadTypeface(this, "icon_fonts.ttf"), TypefaceStyle.Normal);
                TextView overviewPageButtonTitle = callView.FindViewById<TextView>(Resource.Id.overviewPageButtonTitle);
                overviewPageButtonTitle.Text = phone.PhoneToShow;
                contactCallIcon.Text = "J";
                communicationWebsite.AddView(callView);
            }

            if (site != null)
            {
                View siteView = LayoutInflater.From(this).Inflate(Resource.Layout.InfoScreenOverviewPageButton, communicationWebsite, false);
                siteView.Click += (object sender, EventArgs args) =>
                {
                    LpBackend.Instance.OpenUrl(site.Url, true, false, null);
                };
                TextView contactSiteIcon = siteView.FindViewById<TextView>(Resource.Id.overviewPageButtonImageText);
                contactSiteIcon.SetTypeface(FontsLoader.LoadTypeface(this, "icon_fonts.ttf"), TypefaceStyle.Normal);
                TextView overviewPageButtonTitle = siteView.FindViewById<TextView>(Resource.Id.overviewPageButtonTitle);
                overviewPageButtonTitle.Text = site.TextToShow;
                contactSiteIcon.Text = "W";
                communicationWebsite.AddView(siteView);
            }

            WebView aboutPartner = FindViewById<WebView>(Resource.Id.web_view_about_partner);
            // Text that is empty after trimming hides the partner web view.
            if (!String.IsNullOrWhiteSpace(LpBackend.Instance.TextAboutPartner.Trim()))
            {
                aboutPartner.Visibility = ViewStates.Visible;
                LoadWebView(aboutPartner, LpBackend.Instance.TextAboutPartner);
            }
            else
            {
                aboutPartner.Visibility = ViewStates.Gone;  
            }

            TextView aboutAppTitle = FindViewById<TextView>(Resource.Id.tv_get_about_app_header);
            WebView aboutApp = FindViewById<WebView>(Resource.Id.web_view_about_app);

            // When there is no about-app text, its header and web view are hidden and OnCreate
            // ends here; otherwise both are shown and filled.
            if (String.IsNullOrEmpty(LpBackend.Instance.TextAboutApp))
            {
                aboutAppTitle.Visibility = ViewStates.Gone;
                aboutApp.Visibility = ViewStates.Gone;
                return;
            }
            aboutAppTitle.Visibility = ViewStates.Visible;
            aboutApp.Visibility = ViewStates.Visible;
            aboutAppTitle.Text = I18N.INFO_SCREEN_ABOUT_APP;
            LoadWebView(aboutApp, LpBackend.Instance.TextAboutApp);
        }

        /// <summary>
        /// Wraps raw text in a strict HTML 4.01 page with fixed font settings and the colour from
        /// InfoScreenWebViewTextColor, then hands it to LoadHtmlToWebView. The text is inserted as
        /// markup, so any HTML it holds is rendered.
        /// </summary>
        private void LoadWebView(WebView webView, string text)
        {
            // The colour's R, G, B and A components are written into the CSS rgba() value in that
            // order.
            var color = Resources.GetColor(Resource.Color.InfoScreenWebViewTextColor);
            var html = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\"\n   \"http://www.w3.org/TR/html4/strict.dtd\"><html><head></head><body><font style='font-size: 10pt;font-family: Roboto;line-height: 1.6; color: rgba(" + color.R + "," + color.G + "," + color.B + "," + color.A + ")'><p>" + text + "</p></font></body></html>";
            // The client is set before the page loads, so link taps in the loaded text reach it.
            webView.SetWebViewClient(new OpenLinksInExternalBrowserWebClient());
            LoadHtmlToWebView(html, webView);
        }

        /// <summary>
        /// Appends one button for a contact; its click opens the contact URL together with its
        /// GroupId. A null contact instead hides the whole container, including buttons appended by
        /// earlier calls.
        /// </summary>
        private void SetInfoScreenSocialButton(PartnerContact contact, ViewGroup rootView)
        {
            if (contact != null)
            {
                View contactView = LayoutInflater.From(this).Inflate(Resource.Layout.InfoScreenOverviewPageButton, rootView, false);
                contactView.Click += (object sender, EventArgs args) =>
                {
                    LpBackend.Instance.OpenUrl(contact.Url, true, false, contact.GroupId);
                };
                TextView contactIcon = contactView.FindViewById<TextView>(Resource.Id.overviewPageButtonImageText);
                contactIcon.SetTypeface(FontsLoader.LoadTypeface(this, "icon_fonts.ttf"), TypefaceStyle.Normal);
                TextView overviewPageButtonTitle = contactView.FindViewById<TextView>(Resource.Id.overviewPageButtonTitle);
                overviewPageButtonTitle.Text = contact.TextToShow;
                // Each listed contact type sets its glyph; Default, and any type not listed, keeps
                // the icon text from the layout.
                switch (contact.Type)
                {
                    case ContactType.Twitter:
                        contactIcon.Text = "X";
                        break;
                    case ContactType.Facebook:
                        contactIcon.Text = "U";
                        break;
                    case ContactType.Vkontakte:
                        contactIcon.Text = "T";
                        break;
                    case ContactType.Instagram:
                        contactIcon.Text = "V";
                        break;
                    case ContactType.Odnoklassniki:
                        contactIcon.Text = "a";
                        break;
                    case ContactType.Foursquare:
                        contactIcon.Text = "m";
                        break;
                    case ContactType.Tripadvisor:
                        contactIcon.Text = "n";
                        break;
                    case ContactType.Default:
                        break;
                }
                rootView.AddView(contactView);
            }
            else
            {
                rootView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Intercepts every link in the web views: returning true stops the WebView from loading
        /// the link itself.
        /// </summary>
        class OpenLinksInExternalBrowserWebClient : WebViewClient
        {
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // tel: links are dialled with the four-character prefix removed, so tel:123 calls
                // 123; every other URL goes to OpenUrl.
                if (url.StartsWith("tel:"))
                {
                    LpBackend.Instance.Frontend.MakeCall(url.Substring(4));
                    return true;
                }
                LpBackend.Instance.OpenUrl(url, true, false, null);
                return true;
            }
        }
    }
}
