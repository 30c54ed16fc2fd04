// Stand-in for the Android Design support library (Android.Support.Design.Widget): TabLayout, one tab per page of
// the ViewPager it is set up with (titles from the pager's adapter; tapping a tab selects it and raises TabSelected,
// and a page change selects its tab), and TextInputLayout, which holds its hint and shows its error in a text view.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Support.Design.Widget
{
    using View = Android.Views.View;
    using ViewPager = Android.Support.V4.View.ViewPager;

    public partial class TabLayout : Android.Widget.FrameLayout, ViewPager.IOnPageChangeListener
    {
        private readonly List<Tab> _tabs = new List<Tab>();
        private ViewPager _viewPager;
        private int _selected = -1;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected TabLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public sealed partial class Tab : Java.Lang.Object
        {
            internal Tab(int position, string text) { Position = position; Text = text; }
            public int Position { get; private set; }
            public string Text { get; private set; }
        }

        public partial class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; private set; }
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public int SelectedTabPosition { get { return _selected; } }

        // One tab (a text view with the page title, selected when tapped) per page; the pager's page is selected.
        public void SetupWithViewPager(ViewPager viewPager)
        {
            _viewPager = viewPager;
            _tabs.Clear();
            _selected = -1;
            RemoveAllViews();
            var adapter = viewPager.Adapter;
            for (int i = 0; adapter != null && i < adapter.Count; i++)
            {
                var tab = new Tab(i, adapter.GetPageTitle(i));
                _tabs.Add(tab);
                var view = new Android.Widget.TextView(Context) { Text = tab.Text };
                view.Click += (sender, e) => SelectTab(tab);
                AddView(view);
            }
            viewPager.AddOnPageChangeListener(this);
            if (_tabs.Count > 0) SelectTab(_tabs[Math.Min(viewPager.CurrentItem, _tabs.Count - 1)]);
        }

        private void SelectTab(Tab tab)
        {
            if (tab.Position == _selected) return;
            _selected = tab.Position;
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            if (_viewPager != null) _viewPager.CurrentItem = tab.Position;
        }

        void ViewPager.IOnPageChangeListener.OnPageSelected(int position)
        {
            if (position < _tabs.Count) SelectTab(_tabs[position]);
        }

        void ViewPager.IOnPageChangeListener.OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
        void ViewPager.IOnPageChangeListener.OnPageScrollStateChanged(int state) { }
    }

    public partial class TextInputLayout : Android.Widget.LinearLayout
    {
        private Android.Widget.TextView _errorView;

        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal string Hint { get; private set; }

        public void SetHint(string hint) { Hint = hint; }

        public void SetErrorEnabled(bool enabled)
        {
            if (enabled == (_errorView != null)) return;
            if (enabled)
            {
                _errorView = new Android.Widget.TextView(Context);
                AddView(_errorView);
            }
            else
            {
                RemoveView(_errorView);
                _errorView = null;
            }
        }

        // A non-empty error turns the error on; an empty one clears the text.
        public void SetError(string error)
        {
            if (!string.IsNullOrEmpty(error)) SetErrorEnabled(true);
            if (_errorView == null) return;
            _errorView.Text = error;
            _errorView.Visibility = string.IsNullOrEmpty(error) ? Android.Views.ViewStates.Gone : Android.Views.ViewStates.Visible;
        }
    }
}
