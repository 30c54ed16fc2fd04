// Stand-in for the Android Support library v7 (Android.Support.V7.Widget): the AppCompat widgets (the framework
// widgets they tint), Toolbar (title, navigation icon and its click), SearchView (an edit field whose text changes
// are raised as QueryTextChange) and ShareActionProvider (holds the intent it shares).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Support.V7.Widget
{
    using View = Android.Views.View;
    using ViewGroup = Android.Views.ViewGroup;

    public partial class AppCompatTextView : Android.Widget.TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class AppCompatEditText : Android.Widget.EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class AppCompatCheckBox : Android.Widget.CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatCheckBox(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class AppCompatCheckedTextView : Android.Widget.CheckedTextView
    {
        public AppCompatCheckedTextView(Context context) : base(context) { }
        public AppCompatCheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatCheckedTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AppCompatCheckedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public partial class Toolbar : ViewGroup
    {
        private View.IOnClickListener _navigationListener;

        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public partial class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View v) { View = v; }
            public View View { get; private set; }
        }

        public event EventHandler<NavigationClickEventArgs> NavigationClick;

        public string Title { get; set; }

        public Android.Graphics.Drawables.Drawable NavigationIcon { get; set; }

        internal Android.Graphics.Color TitleTextColor { get; private set; }

        public void SetTitleTextColor(Android.Graphics.Color color) { TitleTextColor = color; }

        public void SetNavigationOnClickListener(View.IOnClickListener listener) { _navigationListener = listener; }

        // A tap on the navigation button (the device's way to press "up" in a toolbar).
        internal void PerformNavigationClick()
        {
            // The listener is given the toolbar itself, where the library passes the navigation
            // button view.
            if (_navigationListener != null) _navigationListener.OnClick(this);
            NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));
        }
    }

    public partial class SearchView : Android.Widget.LinearLayout
    {
        private readonly Android.Widget.EditText _query;

        public SearchView(Context context) : this(context, null) { }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _query = new Android.Widget.EditText(context);
            _query.TextChanged += (sender, e) => QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, _query.Text));
            AddView(_query);
        }
        protected SearchView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public partial class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; private set; }
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        /// <summary>
        /// Iconified is only stored, and the edit field stays shown either way. In the library an
        /// iconified search view collapses to its icon.
        /// </summary>
        public bool Iconified { get; set; }

        public int MaxWidth { get; set; }

        public string QueryHint
        {
            get { return _query.Hint; }
            set { _query.Hint = value; }
        }
    }

    public partial class ShareActionProvider : Android.Support.V4.View.ActionProvider
    {
        public ShareActionProvider(Context context) : base(context) { }
        protected ShareActionProvider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // The intent a share target would be started with.
        internal Intent ShareIntent { get; private set; }

        public void SetShareIntent(Intent shareIntent) { ShareIntent = shareIntent; }
    }
}
