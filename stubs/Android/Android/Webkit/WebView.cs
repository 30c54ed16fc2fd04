// Stand-in for Android (Android.Webkit): a web view that fetches and shows nothing. It records what it was
// told to load (a URL, or HTML data), keeps its history, its settings and the JavaScript interfaces the
// app gives it, and calls the app's WebViewClient back as a page loads: OnPageFinished after a load, and
// ShouldOverrideUrlLoading when the page itself navigates (the device's Navigate).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public enum CacheModes { Default = -1, Normal = 0, CacheElseNetwork = 1, NoCache = 2, CacheOnly = 3 }

    // Marks a method of a JavaScript interface that the page's scripts may call.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed partial class JavascriptInterfaceAttribute : Attribute { }

    public partial class WebSettings : Java.Lang.Object
    {
        internal WebSettings() { }

        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DomStorageEnabled { get; set; }
        public CacheModes CacheMode { get; set; } = CacheModes.Default;

        internal bool AppCacheEnabled { get; private set; }
        internal LayoutAlgorithm Algorithm { get; private set; } = LayoutAlgorithm.Normal;
        internal RenderPriority Priority { get; private set; } = RenderPriority.Normal;
        public void SetAppCacheEnabled(bool flag) { AppCacheEnabled = flag; }
        public void SetLayoutAlgorithm(LayoutAlgorithm l) { Algorithm = l; }
        public void SetRenderPriority(RenderPriority priority) { Priority = priority; }

        public enum LayoutAlgorithm { Normal = 0, SingleColumn = 1, NarrowColumns = 2 }
        public enum RenderPriority { Normal = 0, High = 1, Low = 2 }
    }

    public partial class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        protected WebViewClient(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public partial class WebView : ViewGroup
    {
        readonly List<string> _history = new List<string>();
        WebViewClient _client;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected WebView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }
        public string OriginalUrl { get; private set; }
        public string Title { get; private set; }

        // The page's HTML (of the last LoadDataWithBaseURL, or as the device tells it), and the javascript: URLs run, in order.
        internal string Data { get; private set; }
        internal readonly List<string> Scripts = new List<string>();

        // The objects the page's script reaches by name.
        internal readonly Dictionary<string, Java.Lang.Object> JavascriptInterfaces = new Dictionary<string, Java.Lang.Object>();

        public void SetWebViewClient(WebViewClient client) { _client = client; }
        internal WebViewClient Client { get { return _client; } }

        public void AddJavascriptInterface(Java.Lang.Object @object, string name) { JavascriptInterfaces[name] = @object; }

        public void LoadUrl(string url)
        {
            if (url != null && url.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
            {
                Scripts.Add(url);
                // A script that hands the page's document to an object of the app (window.NAME.println(...)) gets it.
                foreach (var pair in JavascriptInterfaces)
                    if (Data != null && url.Contains("window." + pair.Key + ".println(") && pair.Value is IPrinter printer) printer.Println(Data);
                return;
            }
            Data = null;
            Title = null;
            Show(url, url);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Data = data;
            var title = Regex.Match(data ?? "", @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Title = title.Success ? System.Net.WebUtility.HtmlDecode(title.Groups[1].Value.Trim()) : null;
            Show(string.IsNullOrEmpty(baseUrl) ? "about:blank" : baseUrl, string.IsNullOrEmpty(historyUrl) ? "about:blank" : historyUrl);
        }

        void Show(string url, string historyEntry)
        {
            Url = url;
            OriginalUrl = url;
            _history.Add(historyEntry);
            Post(() => { if (_client != null && Url == url) _client.OnPageFinished(this, url); });
        }

        // Device: the page navigates to `url` (a link tapped, a redirect): the client may take it over; if not, it
        // loads, with `html` as the new page's document when the device is told it.
        public void Navigate(string url, string html = null)
        {
            if (_client != null && _client.ShouldOverrideUrlLoading(this, url)) return;
            LoadUrl(url);
            Data = html;
        }

        public bool CanGoBack() { return _history.Count > 1; }

        public void GoBack()
        {
            if (!CanGoBack()) return;
            _history.RemoveAt(_history.Count - 1);
            var url = _history[_history.Count - 1];
            _history.RemoveAt(_history.Count - 1);
            LoadUrl(url);
        }

        public void ClearCache(bool includeDiskFiles) { }
    }

    public sealed partial class CookieSyncManager : Java.Lang.Object
    {
        static readonly CookieSyncManager _instance = new CookieSyncManager();
        CookieSyncManager() { }
        public static CookieSyncManager Instance { get { return _instance; } }
        public void Sync() { }
    }
}
