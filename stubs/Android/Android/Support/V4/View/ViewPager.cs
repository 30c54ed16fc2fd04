// Stand-in for the Android Support library v4 (Android.Support.V4.View.ViewPager and PagerAdapter): a pager holds
// the current page and one page on each side of it, made by the adapter (InstantiateItem) and let go when they fall
// out of that range (DestroyItem). Changing the current item raises PageSelected and the page change listeners.
// Pages are made on the next turn of the main looper after the adapter is set, as a layout pass would.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Support.V4.View
{
    using View = Android.Views.View;
    using ViewGroup = Android.Views.ViewGroup;

    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        internal ViewPager Pager;

        public PagerAdapter() { }
        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // The stub throws the .NET NotSupportedException here, where the library throws Java's
            // UnsupportedOperationException, so code that catches the Java type will not see it.
            throw new NotSupportedException("Required method InstantiateItem was not overridden");
        }

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            throw new NotSupportedException("Required method DestroyItem was not overridden");
        }

        public abstract bool IsViewFromObject(View view, Java.Lang.Object objectValue);

        // The pager tells which page it shows now, each time it has laid out its pages.
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object objectValue) { }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) { return null; }

        internal string GetPageTitle(int position)
        {
            var title = GetPageTitleFormatted(position);
            return title == null ? null : title.ToString();
        }

        public virtual void NotifyDataSetChanged()
        {
            if (Pager != null) Pager.DataSetChanged();
        }

        /// <summary>
        /// StartUpdate and FinishUpdate are internal here, so an app's adapter cannot override them
        /// as it can in the library, where they are public; the pager still calls these empty
        /// bodies around each batch of page changes.
        /// </summary>
        internal virtual void StartUpdate(ViewGroup container) { }
        internal virtual void FinishUpdate(ViewGroup container) { }
    }

    public partial class ViewPager : ViewGroup
    {
        private sealed class Page
        {
            public int Position;
            public Java.Lang.Object Object;
        }

        private readonly List<Page> _pages = new List<Page>();
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private PagerAdapter _adapter;
        private int _currentItem;
        private bool _laidOut;
        private bool _layoutPosted;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public partial interface IOnPageChangeListener
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
            void OnPageScrollStateChanged(int state);
        }

        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; private set; }
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public int PageMargin { get; set; }

        public PagerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                if (_adapter != null)
                {
                    _adapter.StartUpdate(this);
                    foreach (var page in _pages) _adapter.DestroyItem(this, page.Position, page.Object);
                    _adapter.FinishUpdate(this);
                    _pages.Clear();
                    _adapter.Pager = null;
                }
                _adapter = value;
                _currentItem = 0;
                _laidOut = false;
                if (_adapter == null) return;
                _adapter.Pager = this;
                RequestPopulate();
            }
        }

        public int CurrentItem
        {
            get { return _currentItem; }
            set { SetCurrentItem(value, true); }
        }

        // Scrolling is not animated: the page changes at once.
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count <= 0) return;
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            if (item == _currentItem && _pages.Count != 0) return;
            bool selected = item != _currentItem;
            _currentItem = item;
            if (_laidOut) Populate();
            if (!selected) return;
            // Only OnPageSelected is called. OnPageScrolled and OnPageScrollStateChanged are never
            // called in this stub, while the library also reports the jump to the new page through
            // them.
            foreach (var listener in new List<IOnPageChangeListener>(_listeners)) listener.OnPageSelected(item);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) { _listeners.Add(listener); }

        // The page the pager shows, among the pages it holds (the device prints that one).
        public bool IsCurrentPage(View child)
        {
            foreach (var page in _pages)
                if (page.Position == _currentItem && _adapter.IsViewFromObject(child, page.Object)) return true;
            return false;
        }

        internal void DataSetChanged()
        {
            if (!_laidOut) return;
            if (_currentItem >= _adapter.Count) _currentItem = Math.Max(0, _adapter.Count - 1);
            Populate();
        }

        private void RequestPopulate()
        {
            if (_layoutPosted) return;
            _layoutPosted = true;
            Post(() =>
            {
                _layoutPosted = false;
                if (_adapter == null) return;
                _laidOut = true;
                Populate();
            });
        }

        // Keeps the current page and its neighbours, in that order, and lets the others go.
        private void Populate()
        {
            _adapter.StartUpdate(this);
            int count = _adapter.Count;
            foreach (var page in new List<Page>(_pages))
            {
                if (page.Position >= _currentItem - 1 && page.Position <= _currentItem + 1 && page.Position < count) continue;
                _pages.Remove(page);
                _adapter.DestroyItem(this, page.Position, page.Object);
            }
            foreach (int position in new[] { _currentItem, _currentItem - 1, _currentItem + 1 })
            {
                if (position < 0 || position >= count || _pages.Exists(p => p.Position == position)) continue;
                _pages.Add(new Page { Position = position, Object = _adapter.InstantiateItem(this, position) });
            }
            var current = _pages.Find(p => p.Position == _currentItem);
            if (current != null) _adapter.SetPrimaryItem(this, _currentItem, current.Object);
            _adapter.FinishUpdate(this);
        }
    }

    public partial class ActionProvider : Java.Lang.Object
    {
        public ActionProvider(Context context) { Context = context; }
        protected ActionProvider(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal Context Context { get; private set; }
    }

    public static partial class GravityCompat
    {
        public const int Start = 8388611;
        public const int End = 8388613;
    }

    // The action provider or action view a menu item declares (app:actionProviderClass, app:actionViewClass); the
    // menu inflater sets them.
    public static partial class MenuItemCompat
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.IMenuItem, ActionProvider> _providers =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.IMenuItem, ActionProvider>();
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.IMenuItem, View> _views =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Android.Views.IMenuItem, View>();

        public static ActionProvider GetActionProvider(Android.Views.IMenuItem item)
        {
            ActionProvider provider;
            return item != null && _providers.TryGetValue(item, out provider) ? provider : null;
        }

        public static View GetActionView(Android.Views.IMenuItem item)
        {
            View view;
            return item != null && _views.TryGetValue(item, out view) ? view : null;
        }

        internal static void SetActionProvider(Android.Views.IMenuItem item, ActionProvider provider)
        {
            _providers.AddOrUpdate(item, provider);
        }

        internal static void SetActionView(Android.Views.IMenuItem item, View view)
        {
            _views.AddOrUpdate(item, view);
        }
    }

    public static partial class ViewCompat
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, Android.Content.Res.ColorStateList> _tints =
            new System.Runtime.CompilerServices.ConditionalWeakTable<View, Android.Content.Res.ColorStateList>();

        // The tint is kept with the view; nothing is drawn.
        public static void SetBackgroundTintList(View view, Android.Content.Res.ColorStateList tint)
        {
            _tints.AddOrUpdate(view, tint);
        }
    }
}
