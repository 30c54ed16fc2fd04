/*
 * Hosts a web view in a dialog that runs social sign-in, post, like, follow and review flows, or
 * shows a page. Factory methods pack an ActionType and its data into arguments; OnCreate reads
 * them back, OnCreateView builds a matching MyWebViewClient, and OnStart loads the first page.
 * After each page load the client reads a token or code from the address, then closes the dialog
 * and notifies the backend, or loads the target page once. Interfaces registered as HTMLOUT
 * receive page HTML. On dismissal, client flags choose the follow-up check.
 */
#region Using Directives

using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using ModelFolder.Cards.Coupons;
using BackendLibrary.SocialNetworks;
using BackendLibrary.SocialNetworks.Facebook;
using BackendLibrary.SocialNetworks.Odnoklassniki;
using static BackendLibrary.SocialNetworks.SocialAccount;
using BackendLibrary.SocialNetworks.Vkontakte;

using Frontend;

using TorriDor.Modules.SocialNetworks.Instagram;
#endregion

namespace Frontend.Fragments {
    /// <summary>
    /// этот класс предназначен для того, чтобы создать и разместить Dialog (webView), который будет иметьтол же размер, что DialocFragment на экране.
    /// </summary>
    public class WebViewDialogFragment : Android.Support.V4.App.DialogFragment {
        /// <summary>
        /// Handles the toolbar navigation button: it steps back through the web view history while
        /// there is any, and dismisses the dialog once the first page is reached.
        /// </summary>
        public class WebViewDialognavigationOnClickListener : Java.Lang.Object, View.IOnClickListener {

            private WebViewDialogFragment _fragment;

            public WebViewDialognavigationOnClickListener(WebViewDialogFragment fragment) {
                _fragment = fragment;
            }

            public void OnClick(View v) {
	            if (_fragment._webView.CanGoBack()) {
		            _fragment._webView.GoBack();
	            }
	            else {
		            _fragment.Dismiss();
	            }
            }
        }

        /// <summary>
        /// Reacts to every finished page according to the action type. The _flagCheck fields record
        /// that the target page was loaded after sign-in, so that it loads only once and so that
        /// OnDismiss knows which check to run.
        /// </summary>
        public class MyWebViewClient : WebViewClient {
            private ActionType _actionType;
            private string _message;
            private string _url;
            private View _view;
            private Dialog _dialog;
            private int _cardId;

            private bool _flagCheckFacebookLike;
            private bool _flagCheckFollowInstagram;
            private bool _flagCheckVkontakteLike;
            private bool _flagCheckTripAdvisorPost;

            public MyWebViewClient(ActionType actionType, string message, string url, View view, Dialog dialog, int cardID) {
                _actionType = actionType;
                _message = message;
                _url = url;
                _view = view;
                _dialog = dialog;
                _cardId = cardID;
            }

            public override void OnPageFinished(WebView view, string url) {
                base.OnPageFinished(view, url);

                // Sync writes the session cookies to storage, so a sign-in carries over to later
                // loads.
                CookieSyncManager.Instance.Sync();
                // A page with this title ends the flow at once by closing the dialog, before any
                // action handling runs.
                if (view.Title == "403 Forbidden") {
                    _dialog.Dismiss();
                    return;
                }
                switch (_actionType) {
                    case ActionType.VkPost:
                        Auth_navigatedVk(view.Url);
                        break;
                    case ActionType.FbPost:
                        Auth_navigatedFb(view.Url);
                        break;
                    case ActionType.TwPost:
                        _view.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).Visibility = ViewStates.Gone;
                        Auth_navigatedTw(view);
                        break;
                    case ActionType.OkPost:
                        Auth_navigatedOk(view);
                        break;
                    case ActionType.TripAdvPost:
                        OnTripAdvisorPageLoaded(view);
                        _view.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).Visibility = ViewStates.Gone;
                        break;
                    case ActionType.FbLike:
                        Auth_navigatedFbLike(view);
                        break;
                    case ActionType.FollowInstagram:
                        Auth_navigatedInstagram(view);
                        break;
                    case ActionType.VkLike:
                        Auth_navigatedVkLike(view);
                        break;
                    case ActionType.ShowUrl:
                        // For a trigger card, two separate checks can fire: a regex over the page
                        // HTML, and a substring test of the current address against
                        // TriggerNavigatingUrl. Either one dismisses the dialog and reports the
                        // card as triggered.
                        var card = LpBackend.Instance.GetCard(_cardId);
                        if (card is OpenUrlCard && (card as OpenUrlCard).IsTriggerCard()) {
                            var openUrlCard = card as OpenUrlCard;
                            if (!string.IsNullOrWhiteSpace(openUrlCard.TriggerHtmlRegex)) {
                                // The original address, not the current one, is downloaded again
                                // separately, so the regex runs on a fresh copy of the first page.
                                OnTriggeredOpenUrlCardPageLoaded(view.OriginalUrl, openUrlCard);
                            }
                            if (!string.IsNullOrWhiteSpace(openUrlCard.TriggerNavigatingUrl) && view.Url.Contains(openUrlCard.TriggerNavigatingUrl)) {
                                _dialog.Dismiss();
                                LpBackend.Instance.OnOpenUrlCardTriggered(openUrlCard.Id);
                            }
                        }
                        _view.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).Visibility = ViewStates.Gone;
                        break;
                    case ActionType.ActionFinished:
                        break;
                }
                return;
            }

            /// <summary>
            /// Returning true stops the WebView from loading the address, returning false lets it
            /// load, and the base class decides everything else.
            /// </summary>
            public override bool ShouldOverrideUrlLoading(WebView view, string url) {
                if (url == "http://google.com")
                    return false;
                if (url.StartsWith("tel:")) {
                    // The prefix is four characters long, so "tel:123" dials "123".
                    LpBackend.Instance.Frontend.MakeCall(url.Substring(4));
                    return true;
                }
                // Any address containing this host fragment is swallowed and never loaded.
                if (url.Contains("m.odnoklassniki")) {
                    return true;
                }
                return base.ShouldOverrideUrlLoading(view, url);
            }

            /// <summary>
            /// Each page load tries to read a VK token from the current address. Once the user is
            /// logged in, the target page is loaded the first time only; the flag makes later loads
            /// return early instead of reloading in a loop.
            /// </summary>
            private void Auth_navigatedVkLike(WebView webView) {
                _view.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).Visibility = ViewStates.Gone;
                VkontakteAuth.GetAccessToken(webView.Url);
                if (LpBackend.Instance.IsLoggedIn(SocialNetworkType.Vkontakte)) {
	                if (_flagCheckVkontakteLike) {
		                return;
	                }
	                OnRecievedAccessTokenLikeVk(webView);
                }
            }

            /// <summary>
            /// Loads the target page and marks it done. OnStart also calls this directly when the
            /// user is already signed in, which skips the sign-in page.
            /// </summary>
            public void OnRecievedAccessTokenLikeVk(WebView webView) {
                webView.LoadUrl(_url);
                _flagCheckVkontakteLike = true;
            }

            /// <summary>
            /// When the address yields a login, the dialog closes and the backend receives the card
            /// id. Otherwise the sign-in page is revealed by showing the view and hiding the
            /// progress bar.
            /// </summary>
            private void Auth_navigatedVk(string url) {
                VkontakteAuth.GetAccessToken(url); 
                if (LpBackend.Instance.IsLoggedIn(SocialNetworkType.Vkontakte)) {
                    _dialog.Dismiss();
                    LpBackend.Instance.OnClickedSocialNetworkButtonOnInviteFriendScreen(SocialNetworkType.Vkontakte, _cardId);
                }
                else {
                    _view.Visibility = ViewStates.Visible;
                    _view.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).Visibility = ViewStates.Gone;
                }
            }

            /// <summary>
            /// Follows the same pattern as the VK like flow, using Facebook tokens.
            /// </summary>
            private void Auth_navigatedFbLike(WebView webView) {
	            _view.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).Visibility = ViewStates.Gone;
                FacebookAuth.GetAccessToken(webView.Url);
	            if (LpBackend.Instance.IsLoggedIn(SocialNetworkType.Facebook)) {
		            if (_flagCheckFacebookLike) {
			            return;
		            }
		            OnRecievedAccessTokenLikeFb(webView);
	            }
            }

            /// <summary>
            /// Login here is judged by a non-empty Instagram token in the backend, not by
            /// IsLoggedIn.
            /// </summary>
            private void Auth_navigatedInstagram(WebView webView) {
	            _view.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).Visibility = ViewStates.Gone;
	            InstagramUtils.GetAccessToken(webView.Url);
	            if (!string.IsNullOrEmpty(LpBackend.Instance.InstagramAccessToken)) {
		            if (_flagCheckFollowInstagram) {
			            return;
		            }
		            OnRecievedAccessTokenInstagram(webView);
	            }
            }

            public void OnRecievedAccessTokenInstagram(WebView webView) {
                webView.LoadUrl(_url);
                _flagCheckFollowInstagram = true;
            }

            public void OnRecievedAccessTokenLikeFb(WebView webView) {
                webView.LoadUrl(_url);
                _flagCheckFacebookLike = true;
            }

            private void Auth_navigatedFb(string url) {
                FacebookAuth.GetAccessToken(url);
                if (LpBackend.Instance.IsLoggedIn(SocialNetworkType.Facebook)) {
                    _dialog.Dismiss();
                    LpBackend.Instance.OnClickedSocialNetworkButtonOnInviteFriendScreen(SocialNetworkType.Facebook, _cardId);
                }
                else {
                    _view.Visibility = ViewStates.Visible;
                    _view.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).Visibility = ViewStates.Gone;
                }
            }

            /// <summary>
            /// If the address carries a code, the dialog closes and the code is passed on together
            /// with the card. Otherwise the page is shown, unless GetCodeOK is already set, in
            /// which case nothing changes.
            /// </summary>
            private void Auth_navigatedOk(WebView webView) {
                var url = webView.Url;
                var socialMessage = new SocialMessage(_message, _url);
                var card = LpBackend.Instance.GetCard(_cardId) as InviteFriendCard;
                if (OdnoklassnikiAuth.ContainsCode(url)) {
                    _dialog.Dismiss();
                    OdnoklassnikiAuth.GetCode(url, card);
                }
                else {
                    if (!OdnoklassnikiAuth.GetCodeOK) {
                        _view.Visibility = ViewStates.Visible;
                        _view.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).Visibility = ViewStates.Gone;
                        return;
                    }
                }
            }
		
            /// <summary>
            /// Once the address holds an access token, nothing is injected. Before that, every
            /// page's HTML is pushed to the println method of the HTMLOUT interface.
            /// </summary>
            private void Auth_navigatedTw(WebView webView) {
                if (webView.Url.Contains("access_token")) {
                    return;
                }
                webView.LoadUrl("javascript:window.HTMLOUT.println('<head>'+document.getElementsByTagName('html')[0].innerHTML+'</head>');");
            }
            /// <summary>
            /// Sends the loaded page's HTML to the HTMLOUT object, which OnStart registers as a
            /// TripAdvisorJavaScriptInterface for this action.
            /// </summary>
            public void OnTripAdvisorPageLoaded(WebView webView) {
                webView.LoadUrl("javascript:window.HTMLOUT.println('<head>'+document.getElementsByTagName('html')[0].innerHTML+'</head>');");
            }
            	
            /// <summary>
            /// Because this method is async void, a failed download is caught and silently ends the
            /// check. The dialog may also be dismissed some time after the page load that started
            /// it.
            /// </summary>
            public async void OnTriggeredOpenUrlCardPageLoaded(string url, OpenUrlCard card) {
                var client = new WebClient();
                string htmlPage;
                try {
                    htmlPage = await client.DownloadStringTaskAsync(url);
                }
                catch (Exception) {
                    return;
                }
                // TriggerHtmlRegex is a .NET regular expression, matched anywhere in the page.
                if (Regex.IsMatch(htmlPage, card.TriggerHtmlRegex)) {
                    _dialog.Dismiss();
                    LpBackend.Instance.OnOpenUrlCardTriggered(card.Id);
                }
            }

            /// <summary>
            /// OnDismiss reads this flag to choose the follow-up check.
            /// </summary>
            public bool FlagCheckFacebookLike {
                get {
                    return _flagCheckFacebookLike;
                }
            }

            public bool FlagCheckVkontakteLike {
                get {
                    return _flagCheckVkontakteLike;
                }
            }

            public bool FlagCheckInstagram {
                get {
                    return _flagCheckFollowInstagram;
                }
            }

            /// <summary>
            /// Unlike the other flags, this one can also be set from outside.
            /// </summary>
            public bool FlagCheckTripAdvisorPost {
                get {
                    return _flagCheckTripAdvisorPost;
                }
                set {
                    _flagCheckTripAdvisorPost = value;
                }
            }
        }

        /// <summary>
        /// These fields are filled from the arguments in OnCreate. _webView and _webViewClient are
        /// set in OnCreateView and then used by OnStart and OnDismiss.
        /// </summary>
        private ActionType _actionType;

        private string _url;
        private string _message;
        private string _groupId;
        private int _cardId;

        private WebView _webView;
        private MyWebViewClient _webViewClient;

        /// <summary>
        /// When true, dismissing the dialog schedules an immediate sync.
        /// </summary>
        private bool _isSecured;

        /// <summary>
        /// The action is stored in the arguments as its int value, so the order of these members
        /// fixes the numbers passed from NewInstance to OnCreate.
        /// </summary>
        public enum ActionType {
            VkPost,
            FbPost,
            TwPost,
            OkPost,
            TripAdvPost,
            FbLike,
            VkLike,
            ShowUrl,
            ActionFinished,
            FollowInstagram
        }

        /// <summary>
        /// Only the action and the card id are stored, so OnCreate reads the address, message and
        /// group id as null and IsSecured as false.
        /// </summary>
        public static WebViewDialogFragment NewInstance(ActionType type, InviteFriendCard card) {
            var result = new WebViewDialogFragment();
            var args = new Bundle();
            args.PutInt("DIALOG_ID_BUTTON", (int)type);
            args.PutInt("CARD_ID", card.Id);
            result.Arguments = args;
            return result;
        }

        /// <summary>
        /// The group id is stored as empty and no card id is stored, so OnCreate reads card id 0.
        /// </summary>
        public static WebViewDialogFragment NewInstance(ActionType type, string url, string message, bool isSecured) {
            var result = new WebViewDialogFragment();
            var args = new Bundle();		
            args.PutInt("DIALOG_ID_BUTTON", (int)type);
            args.PutString("SOCIAL_POST_URL", url);
            args.PutString("SOCIAL_POST_MESSAGE", message);
            args.PutString("SOCIAL_POST_GROUP_ID", "");
            args.PutBoolean("IS_SECURED", isSecured);
            result.Arguments = args;
            return result;
        }

        public static WebViewDialogFragment NewInstance(ActionType type, string url, int cardID) {
            var result = new WebViewDialogFragment();
            var args = new Bundle();
            args.PutInt("DIALOG_ID_BUTTON", (int)type);
            args.PutString("SOCIAL_POST_URL", url);
            args.PutInt("CARD_ID", cardID);
            result.Arguments = args;
            return result;
        }

        /// <summary>
        /// The group id passed here is the one OnDismiss hands to the like checks.
        /// </summary>
        public static WebViewDialogFragment NewInstance(ActionType type, string url, string message, string groupId, int cardId) {
            var result = new WebViewDialogFragment();
            var args = new Bundle();
            args.PutInt("DIALOG_ID_BUTTON", (int)type);
            args.PutString("SOCIAL_POST_URL", url);
            args.PutString("SOCIAL_POST_MESSAGE", message);
            args.PutString("SOCIAL_POST_GROUP_ID".ToString(), groupId);
            args.PutInt("CARD_ID", cardId);
            result.Arguments = args;
            return result;
        }

        public override void OnCreate (Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            SetStyle(StyleNoFrame, Resource.Style.ModalTheme);

            // Missing keys read as 0, null or false, which are the Bundle defaults.
            _actionType = (ActionType)Arguments.GetInt("DIALOG_ID_BUTTON");
            _url = Arguments.GetString("SOCIAL_POST_URL");
            _message = Arguments.GetString("SOCIAL_POST_MESSAGE");
            _groupId = Arguments.GetString("SOCIAL_POST_GROUP_ID");
            _cardId = Arguments.GetInt("CARD_ID");
            _isSecured = Arguments.GetBoolean("IS_SECURED");
        }

        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            var convertView = inflater.Inflate(Resource.Layout.web_view_dialog_fragment, null);
            var toolbar = convertView.FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.webViewDialogFragment_toolbar);
            var progressView = convertView.FindViewById<ProgressBar>(Resource.Id.webViewDialogFragment_progressView).LayoutParameters;

            // The back arrow is tinted with the progress colour before it is set on the toolbar.
            var drawable =  Resources.GetDrawable(Resource.Drawable.abc_ic_ab_back_mtrl_am_alpha);
            drawable.SetColorFilter(Resources.GetColor(Resource.Color.progressBurgundy), PorterDuff.Mode.SrcIn);
            toolbar.NavigationIcon = drawable;
            toolbar.SetNavigationOnClickListener(new WebViewDialognavigationOnClickListener(this));

            _webView = convertView.FindViewById<WebView>(Resource.Id.webViewDialogFragment_webView);
            _webView.Settings.JavaScriptEnabled = true;
 
            var card = LpBackend.Instance.GetCard(_cardId);
            switch (_actionType) {
                case ActionType.VkPost:
                case ActionType.FbPost:
                case ActionType.OkPost:
                    // The post actions need the card for _cardId to be an InviteFriendCard. VK,
                    // Facebook and OK posts all use the VK wall text, Twitter uses its own, and
                    // all of them use the card's LpLink as the target address.
                    _webViewClient = new MyWebViewClient(_actionType, (card as InviteFriendCard).GetWallText(SocialNetworkType.Vkontakte), (card as InviteFriendCard).LpLink, convertView, Dialog, _cardId);
                    break;
                case ActionType.TwPost:
                    _webViewClient = new MyWebViewClient(_actionType, (card as InviteFriendCard).GetWallText(SocialNetworkType.Twitter), (card as InviteFriendCard).LpLink, convertView, Dialog, _cardId);
                    break;
                case ActionType.TripAdvPost:
                case ActionType.FbLike:
                case ActionType.VkLike:
                case ActionType.ShowUrl:
                case ActionType.FollowInstagram:
                    // The remaining actions use the message and address taken from the arguments.
                    _webViewClient = new MyWebViewClient(_actionType, _message, _url, convertView, Dialog, _cardId);
                    break;
            }
            _webView.SetWebViewClient(_webViewClient);
            // The dialog window's own background is cleared, so only the inflated layout is drawn.
            Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            return convertView;
        }

        public override void OnStart() {
            base.OnStart();
            // A web view that already has an address is not reloaded, so returning to the dialog
            // keeps the current page and the sign-in progress.
            if (!string.IsNullOrEmpty(_webView.Url)) {
                return;
            }

            var card = LpBackend.Instance.GetCard(_cardId);
            switch (_actionType) {
                case ActionType.VkPost:
                    _webView.LoadUrl(VkontakteAuth.AuthorizeUri());
                    break;
                case ActionType.FbPost:
                    // JavaScript is switched off for the Facebook sign-in page only.
                    _webView.Settings.JavaScriptEnabled = false;
                    _webView.LoadUrl(FacebookAuth.AuthorizeUri());
                    break;

                case ActionType.TwPost:
                    // For Twitter, only the HTMLOUT interface is registered here.
                    var javaScriptInterface = new TwitterJavaScriptInterface(card as InviteFriendCard, Dialog, View);
                    _webView.AddJavascriptInterface(javaScriptInterface, "HTMLOUT");
                    break;
                case ActionType.OkPost:
                    _webView.Settings.JavaScriptEnabled = true;
                    _webView.LoadUrl(OdnoklassnikiAuth.AuthorizeUri);                  
                    break;
                case ActionType.TripAdvPost:
                    var lrt = LpBackend.Instance.GetCard(_cardId) as AddReviewTripadvisorCard;
                    // The interface is registered before LoadUrl because an object added with
                    // AddJavascriptInterface becomes visible to scripts only from the next page
                    // load on.
                    _webView.AddJavascriptInterface(new TripAdvisorJavaScriptInterface(lrt), "HTMLOUT");
                    _webView.LoadUrl(_url);
                    break;
                case ActionType.FbLike:
                    // Users who are already signed in skip the sign-in page and go straight to the
                    // target page, which also sets the flag read on dismissal.
                    if (LpBackend.Instance.IsLoggedIn(SocialNetworkType.Facebook)) {
                        _webViewClient.OnRecievedAccessTokenLikeFb(_webView);
                    }
                    else {
                        _webView.LoadUrl(FacebookAuth.AuthorizeUri());
                    }
                    break;
                case ActionType.FollowInstagram:
                    if (!string.IsNullOrEmpty(LpBackend.Instance.InstagramAccessToken)) {
                        _webViewClient.OnRecievedAccessTokenInstagram(_webView);
                    }
                    else {
                        _webView.LoadUrl(InstagramUtils.AuthorizeUri());
                    }
                    break;
                case ActionType.VkLike:
                    if (LpBackend.Instance.IsLoggedIn(SocialNetworkType.Vkontakte)) {
                        _webViewClient.OnRecievedAccessTokenLikeVk(_webView);
                    }
                    else {
                        _webView.LoadUrl(VkontakteAuth.AuthorizeUri());
                    }
                    break;
                case ActionType.ShowUrl:
                    if (card is OpenUrlCard && (card as OpenUrlCard).IsTriggerCard()) {
                        // As above, the trigger interface must be added before the page loads so
                        // that the page's scripts can reach it.
                        _webView.AddJavascriptInterface(new OpenUrlTriggerInterface(Dialog, card as OpenUrlCard), "HTMLOUT");
                    } 
                    _webView.LoadUrl(_url);
                    _webView.Settings.BuiltInZoomControls = true;
                    _webView.Settings.JavaScriptEnabled = true;
                    _webView.Settings.DomStorageEnabled = true;
                    _webView.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.NarrowColumns);
                    break;
                case ActionType.ActionFinished:
                    break;
                default:
                    // Any value outside the enum ends here with an exception.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void OnDismiss(IDialogInterface p0) {
            base.OnDismiss(p0);

            if (_isSecured) {
                Engine.ScheduleSyncImmediately();
            }

            // Only one follow-up check runs, in the order Facebook, VK, Instagram. Each one first
            // switches the current screen to the main screen.
            if (_webViewClient.FlagCheckFacebookLike) {
                LpFrontend.CurrentScreenType = ApplicationScreenType.MainScreen;
                FacebookLike.CheckUserJoinedFacebook(_groupId, _message, _cardId, LpBackend.Instance.FacebookAccount, true);
            }
            else {
                if (_webViewClient.FlagCheckVkontakteLike) {
                    LpFrontend.CurrentScreenType = ApplicationScreenType.MainScreen;
                    VkontakteLike.CheckUserJoinedVkontakte(_groupId, _message, _cardId, LpBackend.Instance.VkontakteAccount, true);
                }
                else {
                    if (_webViewClient.FlagCheckInstagram) {
                        LpFrontend.CurrentScreenType = ApplicationScreenType.MainScreen;
                        var card = LpBackend.Instance.GetCard(_cardId) as FollowInstagramCard;
                        InstagramUtils.CheckFollow(card);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Receives page HTML from injected script and passes it, with the card id, to the backend's
    /// review handler.
    /// </summary>
    public class TripAdvisorJavaScriptInterface : Java.Lang.Object, Android.Util.IPrinter {
        private AddReviewTripadvisorCard _lrt;


        public TripAdvisorJavaScriptInterface(AddReviewTripadvisorCard lrt) {
            this._lrt = lrt;
        }

        /// <summary>
        /// JavascriptInterface makes this method callable from page scripts. It runs on a WebView
        /// background thread, not on the UI thread.
        /// </summary>
        [JavascriptInterface]
        public void Println(string html) {
            LpBackend.Instance.OnHtmlLoadedOnAddReviewTripadvisorScreen(html, _lrt.Id);
        }
    }

    /// <summary>
    /// Dismisses the dialog and reports the card as triggered when the page HTML pushed from script
    /// matches the card's TriggerHtmlRegex.
    /// </summary>
    public class OpenUrlTriggerInterface : Java.Lang.Object, Android.Util.IPrinter {
        private readonly Android.App.Dialog _dialog;
        private OpenUrlCard _card;

        public OpenUrlTriggerInterface(Android.App.Dialog dialog, OpenUrlCard card) {
            _dialog = dialog;
            _card = card;
        }

        [JavascriptInterface]
        public void Println(string html) {
            if (Regex.IsMatch(html, _card.TriggerHtmlRegex)) {
                _dialog.Dismiss();
                LpBackend.Instance.OnOpenUrlCardTriggered(_card.Id);
            }
        }
    }
 
    /// <summary>
    /// Registered as HTMLOUT for Twitter posting; it holds the card, dialog and view passed in from
    /// OnStart.
    /// </summary>
    public class TwitterJavaScriptInterface : Java.Lang.Object, Android.Util.IPrinter {
        public string Html;

        private string _message;
        private string _url;
        private Dialog _dialog;
        private View _view;
        private InviteFriendCard _card;

        public TwitterJavaScriptInterface(InviteFriendCard card, Dialog dialog, View view) {
            _card = card;
            _dialog = dialog;
            _view = view;
        }

        [JavascriptInterface]
        public void Println(string html) {
            // Null or empty HTML is ignored.
            if (string.IsNullOrEmpty(html)) {
                return;
            }
        }
    }
}
