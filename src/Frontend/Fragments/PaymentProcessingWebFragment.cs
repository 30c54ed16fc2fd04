/*
 * Shows a full-screen dialog that renders payment HTML in a WebView and closes when the backend
 * accepts a finished page. NewInstance stores the HTML and the remember-card flag in the
 * arguments, and OnCreate reads them back. OnCreateView builds the toolbar and the WebView, and
 * OnStart loads the page. After each page finishes loading, MyWebViewClient hides the progress bar
 * and asks the backend about the URL; the toolbar back button dismisses the dialog.
 */
using System;
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using BackendLibrary;
using Frontend.Fragments;
using Fragment = Android.Support.V4.App.DialogFragment;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;
using LayoutInflater = Android.Views.LayoutInflater;
using Android.Support.V7.Widget;
using Android.Graphics;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;
using PorterDuff = Android.Graphics.PorterDuff;

namespace Frontend.Fragments
{
    public class PaymentProcessingWebFragment : Fragment
    {
        string _html;
        bool _needToRememberCard;

        WebView _webView;
        MyWebViewClient _webViewClient;

        public static PaymentProcessingWebFragment NewInstance(string html, bool needToRememberCard)
        {
            var frag = new PaymentProcessingWebFragment();
            var bundle = new Bundle();
            bundle.PutString("PAGE_CONTENT", html);
            bundle.PutBoolean("NEED_TO_REMEMBER_CARD", needToRememberCard);
            frag.Arguments = bundle;
            return frag;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Uses a black theme with no title bar in place of the floating dialog style.
            SetStyle(StyleNormal, Android.Resource.Style.ThemeBlackNoTitleBar);
            _html = Arguments.GetString("PAGE_CONTENT");
            _needToRememberCard = Arguments.GetBoolean("NEED_TO_REMEMBER_CARD");
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var contentView = inflater.Inflate(Resource.Layout.dialog_with_web_page, null);
            var toolbar = contentView.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            var backButton = Resources.GetDrawable(Resource.Drawable.ic_back_normal);
            Drawable tintedForward = backButton;
            // tintedForward refers to the same drawable as backButton, so the red filter applies
            // to the icon set on the toolbar.
            tintedForward.SetColorFilter(Resources.GetColor(Resource.Color.supper_red), PorterDuff.Mode.SrcIn);
            toolbar.NavigationIcon = backButton;
            toolbar.SetNavigationOnClickListener(
                new WebViewDialognavigationOnClickListener(Dialog));

            _webView = contentView.FindViewById<WebView>(Resource.Id.dialog_with_web_page_web_view);
            // JavaScript is enabled so that scripts in the supplied HTML can run.
            _webView.Settings.JavaScriptEnabled = true;
            _webViewClient = new MyWebViewClient(_needToRememberCard, this, contentView);
            _webView.SetWebViewClient(_webViewClient);
            // The transparent window background leaves only the inflated layout visible.
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

            return contentView;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Caching is turned off and the cache is cleared before every load. Because this runs
            // in OnStart, the page reloads each time the fragment starts again.
            _webView.Settings.SetAppCacheEnabled(false);
            _webView.Settings.CacheMode = CacheModes.NoCache;
            _webView.ClearCache(true);
            // The HTML is loaded as UTF-8 with an empty base URL and an empty history URL.
            _webView.LoadDataWithBaseURL("", _html, "text/html", "UTF-8", "");
        }

        public class WebViewDialognavigationOnClickListener : Object, View.IOnClickListener
        {
            private Dialog dialog;

            public WebViewDialognavigationOnClickListener(Dialog dialog)
            {
                this.dialog = dialog;
            }

            public void OnClick(View v)
            {
                dialog.Dismiss();
            }
        }
        
        public class MyWebViewClient : WebViewClient
        {
            private readonly bool _needToRememberCard;
            private readonly PaymentProcessingWebFragment _dialog;
            private readonly View _view;

            public MyWebViewClient(bool needToRememberCard, PaymentProcessingWebFragment dialog, View view)
            {
                _needToRememberCard = needToRememberCard;
                _dialog = dialog;
                _view = view;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                _view.FindViewById<ProgressBar>(Resource.Id.dialog_with_web_page_progress_bar).Visibility =
                    Android.Views.ViewStates.Gone;
                // The backend receives every finished URL together with the remember-card flag. A
                // true result closes the dialog; false leaves it open for the next page.
                if (LpBackend.Instance.OnNavigationEventAtPaymentProcessingWebPage(url, _needToRememberCard))
                {
                    _dialog.Dismiss();
                }
            }
        }
    }
}
