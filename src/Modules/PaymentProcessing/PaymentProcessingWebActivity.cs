/*
 * Shows a payment page in a WebView and closes itself once the backend decides that a navigation
 * ends the payment. OnCreate reads the page URL, the HTML and the remember-card flag from the
 * Intent, turns off caching, and loads the URL if one is given or the HTML otherwise.
 * MyWebViewClient reports each finished page URL together with the flag to LpBackend, and finishes
 * the activity when that call returns true.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Frontend;
using BackendLibrary;
using Android.Webkit;
using BackendLibrary.Utils.i18n;

namespace Modules.PaymentProcessing
{
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class PaymentProcessingWebActivity : BaseActivity
    {
        private string _url;
        private string _html;
        private bool _needToRememberCard;

        private WebView _webView;
        private MyWebViewClient _webViewClient;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.WebViewLayout);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            SupportActionBar.Title = I18N.PAYMENT;

            _showPointsAction = false;

            _html = Intent.GetStringExtra("PAGE_CONTENT");
            _url = Intent.GetStringExtra("PAGE_URL");
            // The remember-card flag defaults to true when the extra is absent.
            _needToRememberCard = Intent.GetBooleanExtra("NEED_TO_REMEMBER_CARD", true);

            _webView = FindViewById<WebView>(Resource.Id.webView_WebView);

            _webView.Settings.JavaScriptEnabled = true;
            _webViewClient = new MyWebViewClient(_needToRememberCard, this);
            _webView.SetWebViewClient(_webViewClient);

            // The cache is turned off and cleared, so pages are fetched fresh instead of coming
            // from earlier loads.
            _webView.Settings.SetAppCacheEnabled(false);
            _webView.Settings.CacheMode = CacheModes.NoCache;
            _webView.ClearCache(true);

            // A blank or missing URL falls back to the HTML, which is loaded with an empty base
            // URL as UTF-8 text.
            if (string.IsNullOrWhiteSpace(_url))
            {
                _webView.LoadDataWithBaseURL("", _html, "text/html", "UTF-8", "");
            }
            else
            {
                _webView.LoadUrl(_url);
            }
        }

        private class MyWebViewClient : WebViewClient
        {
            private bool _needToRememberCard;
            private PaymentProcessingWebActivity _dialog;

            readonly View _view;

            public MyWebViewClient(bool needToRememberCard, PaymentProcessingWebActivity dialog)
            {
                _needToRememberCard = needToRememberCard;

                _dialog = dialog;
            }

            /// <summary>
            /// Runs after each page finishes loading, and a true result from the backend closes the
            /// activity.
            /// </summary>
            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);

                if (LpBackend.Instance.OnNavigationEventAtPaymentProcessingWebPage(
                        url,
                        _needToRememberCard))
                {
                    _dialog.Finish();
                }
            }
        }
    }
}
