// Stand-in for Android (Android.Views.View and ViewGroup): a plain tree of views, no drawing.
// A view holds its id, tags, visibility, enabled/focus state, layout params and sizes as numbers, and
// calls the app back for clicks, touches and focus changes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public partial interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;

        readonly Dictionary<int, Java.Lang.Object> _keyedTags = new Dictionary<int, Java.Lang.Object>();
        IOnClickListener _onClickListener;
        EventHandler _click;
        EventHandler<TouchEventArgs> _touch;
        int _left, _top, _right, _bottom, _measuredWidth, _measuredHeight;
        float _y;
        bool _enabled = true;
        ViewTreeObserver _viewTreeObserver;

        public View(Context context) { Context = context; Id = NoId; }
        // The attributes of a layout element are applied here, before the constructors of subclasses run.
        public View(Context context, IAttributeSet attrs) : this(context) { if (attrs != null) ReadAttributes(attrs); }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs, defStyleAttr) { }
        public View(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { Id = NoId; }

        public Context Context { get; private set; }
        public Resources Resources { get { return Context.Resources; } }

        // A layout element's android: attribute (a reference resolved to its value); null when not set.
        internal static string Attr(IAttributeSet attrs, string name)
        {
            var xml = attrs as XmlAttributeSet;
            var raw = xml != null ? xml.ValueOf(true, name) : attrs.GetAttributeValue(ResourceTable.AndroidNs.NamespaceName, name);
            return raw == null ? null : ResourceTable.Resolve(raw);
        }

        // What a layout element sets on the view; each view class adds its own attributes.
        internal virtual void ReadAttributes(IAttributeSet attrs)
        {
            // Padding, background, minimum sizes and the other View attributes Android reads from
            // a layout are not applied here.
            var xml = attrs as XmlAttributeSet;
            var id = xml != null ? xml.ValueOf(true, "id") : attrs.GetAttributeValue(ResourceTable.AndroidNs.NamespaceName, "id");
            if (id != null)
            {
                int value = ResourceTable.IdOfReference(id);
                if (value != 0) Id = value;
            }
            var visibility = Attr(attrs, "visibility");
            if (visibility != null) Visibility = ParseVisibility(visibility);
            var enabled = Attr(attrs, "enabled");
            if (enabled != null) Enabled = enabled != "false";
            var clickable = Attr(attrs, "clickable");
            if (clickable != null) Clickable = clickable != "false";
            var focusable = Attr(attrs, "focusable");
            if (focusable != null) Focusable = focusable != "false";
            var tag = Attr(attrs, "tag");
            if (tag != null) Tag = tag;
        }

        internal static ViewStates ParseVisibility(string value)
        {
            switch (value)
            {
                case "invisible": case "1": return ViewStates.Invisible;
                case "gone": case "2": return ViewStates.Gone;
                default: return ViewStates.Visible;
            }
        }

        public virtual int Id { get; set; }
        public virtual Java.Lang.Object Tag { get; set; }
        public virtual void SetTag(int key, Java.Lang.Object tag) { _keyedTags[key] = tag; }
        public virtual Java.Lang.Object GetTag(int key)
        {
            Java.Lang.Object tag;
            return _keyedTags.TryGetValue(key, out tag) ? tag : null;
        }

        public virtual ViewStates Visibility { get; set; }
        // Visible, and so are all its parents (as Android's isShown()).
        public bool IsShown
        {
            get
            {
                // A view whose chain of parents ends without a window still counts as shown here;
                // Android's isShown returns false for a view not attached to a window.
                for (View v = this; v != null; v = v.Parent as View)
                    if (v.Visibility != ViewStates.Visible) return false;
                return true;
            }
        }

        public virtual bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; RefreshDrawableState(); }
        }
        public virtual bool Clickable { get; set; }
        public virtual bool Focusable { get; set; }
        public virtual bool Selected { get; set; }
        public virtual int NextFocusForwardId { get; set; }

        public IViewParent Parent { get; internal set; }
        public View RootView
        {
            get
            {
                View v = this;
                while (v.Parent is View) v = (View)v.Parent;
                return v;
            }
        }

        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }

        // Sizes: no layout pass runs, so they are what Layout/Measure were last told.
        public int Left { get { return _left; } }
        public int Top { get { return _top; } }
        public int Right { get { return _right; } }
        public int Bottom { get { return _bottom; } }
        public int Width { get { return _right - _left; } }
        public int Height { get { return _bottom - _top; } }
        public int MeasuredWidth { get { return _measuredWidth; } }
        public int MeasuredHeight { get { return _measuredHeight; } }

        /// <summary>
        /// Y is reset to the new top, dropping any SetY offset; on Android Y is top plus
        /// translationY, so that offset outlives a layout.
        /// </summary>
        public void Layout(int l, int t, int r, int b) { _left = l; _top = t; _right = r; _bottom = b; _y = t; }

        // Measuring: an exact spec gives its size; otherwise the size the layout params name, or the view's
        // content size (a rough one: text at its text size, an image at its bitmap's size, a group around its
        // children), at most the spec's size when it sets a limit.
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var p = LayoutParameters;
            int contentWidth, contentHeight;
            ContentSize(out contentWidth, out contentHeight);
            _measuredWidth = MeasuredSize(widthMeasureSpec, p == null ? ViewGroup.LayoutParams.WrapContent : p.Width, contentWidth);
            _measuredHeight = MeasuredSize(heightMeasureSpec, p == null ? ViewGroup.LayoutParams.WrapContent : p.Height, contentHeight);
        }

        static int MeasuredSize(int spec, int wanted, int content)
        {
            var mode = MeasureSpec.GetMode(spec);
            int size = MeasureSpec.GetSize(spec);
            if (mode == MeasureSpecMode.Exactly) return size;
            int own = wanted >= 0 ? wanted : wanted == ViewGroup.LayoutParams.MatchParent && mode == MeasureSpecMode.AtMost ? size : content;
            return mode == MeasureSpecMode.AtMost ? Math.Min(own, size) : own;
        }

        // The size of what the view shows, padding included.
        internal virtual void ContentSize(out int width, out int height)
        {
            width = PaddingLeft + PaddingRight;
            height = PaddingTop + PaddingBottom;
        }

        public float GetY() { return _y; }
        public void SetY(float y) { _y = y; }

        public void GetHitRect(Rect outRect) { outRect.Set(_left, _top, _right, _bottom); }

        public TouchDelegate TouchDelegate { get; set; }

        public ViewTreeObserver ViewTreeObserver
        {
            // Each view lazily gets its own observer; an attached Android view returns the one all
            // views of its window share.
            get { return _viewTreeObserver ?? (_viewTreeObserver = new ViewTreeObserver()); }
        }

        // The window's token while the view is in a window's tree, otherwise null.
        public Android.OS.IBinder WindowToken
        {
            get
            {
                var decor = RootView as Window.DecorFrame;
                return decor == null ? null : decor.Window.Token;
            }
        }

        // Background

        public Drawable Background { get; set; }
        public void SetBackgroundDrawable(Drawable d) { Background = d; }
        public virtual void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
        public virtual void SetBackgroundResource(int resid) { Background = resid == 0 ? null : Resources.GetDrawable(resid); }
        public LayerType LayerType { get; private set; }
        public virtual void SetLayerType(LayerType layerType, Paint paint) { LayerType = layerType; }

        // Drawing: there are no pixels, so drawing only gives the view's OnDraw the canvas.

        public void Invalidate() { }
        public void RequestLayout() { }
        public void BuildDrawingCache() { }
        /// <summary>
        /// Only OnDraw runs; Android's draw also paints the background and has a group draw its
        /// children.
        /// </summary>
        public virtual void Draw(Canvas canvas) { OnDraw(canvas); }
        protected virtual void OnDraw(Canvas canvas) { }

        int[] _drawableState;
        public int[] GetDrawableState()
        {
            return _drawableState ?? (_drawableState = OnCreateDrawableState(0));
        }
        public void RefreshDrawableState() { _drawableState = null; }
        protected virtual int[] OnCreateDrawableState(int extraSpace)
        {
            var state = new List<int>();
            // Only enabled, selected and focused are reported; states such as pressed or
            // window-focused that Android also adds never appear.
            if (Enabled) state.Add(StateEnabled);
            if (Selected) state.Add(StateSelected);
            if (IsFocused) state.Add(StateFocused);
            var result = new int[state.Count + extraSpace];
            state.CopyTo(result);
            return result;
        }
        // Android's framework attribute ids for the states above.
        const int StateEnabled = 0x0101009e, StateFocused = 0x0101009c, StateSelected = 0x010100a1;

        protected static int[] MergeDrawableStates(int[] baseState, int[] additionalState)
        {
            int i = baseState.Length - 1;
            while (i >= 0 && baseState[i] == 0) i--;
            Array.Copy(additionalState, 0, baseState, i + 1, additionalState.Length);
            return baseState;
        }

        // Animation: runs on the main looper for its duration, then reports its end.

        public Animations.Animation Animation { get; private set; }
        public void StartAnimation(Animations.Animation animation)
        {
            Animation = animation;
            animation.Start(this);
        }
        public void ClearAnimation()
        {
            // Cancel keeps the end from being reported, whereas Android's clearAnimation reports
            // the end of a running animation to its listener.
            if (Animation != null) Animation.Cancel();
            Animation = null;
        }
        internal void ClearAnimationQuietly() { Animation = null; }
        public ViewPropertyAnimator Animate() { return new ViewPropertyAnimator(this); }

        // Posting to the main thread

        public bool Post(Action action) { return PostDelayed(action, 0); }
        public bool PostDelayed(Action action, long delayMillis)
        {
            // Posts to the main looper at once, even for a view in no window; Android holds such
            // actions until the view is attached.
            return new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(action, delayMillis);
        }

        // Finding views

        public View FindViewById(int id) { return id == NoId ? null : FindViewTraversal(id); }
        internal virtual View FindViewTraversal(int id) { return Id == id ? this : null; }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        // Focus

        public bool IsFocused { get; private set; }
        public bool RequestFocus()
        {
            // Focusable is not checked, so any shown, enabled view takes focus; Android's
            // requestFocus refuses a view that is not focusable.
            if (!IsShown || !Enabled) return false;
            if (IsFocused) return true;
            // Only one view of a tree holds focus.
            var old = FindFocused(RootView);
            if (old != null) old.SetFocused(false);
            SetFocused(true);
            return true;
        }
        public bool RequestFocusFromTouch() { return RequestFocus(); }
        public void ClearFocus() { if (IsFocused) SetFocused(false); }

        static View FindFocused(View v)
        {
            if (v.IsFocused) return v;
            var g = v as ViewGroup;
            if (g != null)
                for (int i = 0; i < g.ChildCount; i++)
                {
                    var f = FindFocused(g.GetChildAt(i));
                    if (f != null) return f;
                }
            return null;
        }

        void SetFocused(bool focused)
        {
            IsFocused = focused;
            RefreshDrawableState();
            FocusChange?.Invoke(this, new FocusChangeEventArgs(focused));
        }

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        // Clicks and touches

        public partial interface IOnClickListener
        {
            void OnClick(View v);
        }

        // The Click event and SetOnClickListener share the view's one click listener, as in Xamarin:
        // setting one replaces the other.
        sealed class ClickEventListener : Java.Lang.Object, IOnClickListener
        {
            public void OnClick(View v) { v._click?.Invoke(v, EventArgs.Empty); }
        }

        public event EventHandler Click
        {
            add
            {
                if (!(_onClickListener is ClickEventListener)) { _click = null; _onClickListener = new ClickEventListener(); }
                _click += value;
                Clickable = true;
            }
            remove { _click -= value; }
        }

        public void SetOnClickListener(IOnClickListener l)
        {
            _onClickListener = l;
            _click = null;
            if (l != null) Clickable = true;
        }

        public virtual bool PerformClick()
        {
            if (_onClickListener == null) return false;
            _onClickListener.OnClick(this);
            return true;
        }

        public event EventHandler<TouchEventArgs> Touch
        {
            add { _touch += value; }
            remove { _touch -= value; }
        }

        // Hands a touch to the Touch handlers, then to OnTouchEvent unless a handler took it.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // Touch handlers run even on a disabled view; Android calls the touch listener only
            // while the view is enabled.
            if (_touch != null)
            {
                var args = new TouchEventArgs(true, e);
                _touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled) return Clickable;
            // Any Up on a clickable view clicks, with no earlier press and no check that it lies
            // on the view, and TouchDelegate is never consulted. Android clicks only after a press
            // that stayed on the view, and it asks the touch delegate first.
            if (Clickable && e.Action == MotionEventActions.Up) PerformClick();
            return Clickable;
        }

        public partial class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
            public bool HasFocus { get; private set; }
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; private set; }
        }

        public static partial class MeasureSpec
        {
            const int ModeMask = 0x3 << 30;
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) { return (size & ~ModeMask) | ((int)mode & ModeMask); }
            public static MeasureSpecMode GetMode(int measureSpec) { return (MeasureSpecMode)(measureSpec & ModeMask); }
            public static int GetSize(int measureSpec) { return measureSpec & ~ModeMask; }
        }
    }

    public abstract partial class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public int ChildCount { get { return _children.Count; } }
        public View GetChildAt(int index) { return index >= 0 && index < _children.Count ? _children[index] : null; }
        public int IndexOfChild(View child) { return _children.IndexOf(child); }

        public virtual void AddView(View child) { AddView(child, -1); }
        public virtual void AddView(View child, int index) { AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams()); }
        public virtual void AddView(View child, LayoutParams @params) { AddView(child, -1, @params); }
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
            child.LayoutParameters = Accepts(@params) ? @params : Convert(@params);
            // An index past the end appends here; Android throws IndexOutOfBoundsException for an
            // index greater than the child count.
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            child.Parent = this;
            OnViewAdded(child);
        }

        public virtual void RemoveView(View view)
        {
            if (_children.Remove(view)) { view.Parent = null; OnViewRemoved(view); }
        }
        public virtual void RemoveAllViews()
        {
            foreach (var child in _children.ToArray()) RemoveView(child);
        }

        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var child in _children)
            {
                var v = child.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) { return false; }

        // Around its children (each measured with no limit, margins added): a frame holds them on top of
        // each other; a linear layout stacks them in a row or a column.
        internal override void ContentSize(out int width, out int height) { ChildrenSize(false, false, out width, out height); }

        internal void ChildrenSize(bool stackHorizontally, bool stackVertically, out int width, out int height)
        {
            base.ContentSize(out width, out height);
            int w = 0, h = 0;
            int unspecified = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            foreach (var child in _children)
            {
                if (child.Visibility == ViewStates.Gone) continue;
                child.Measure(unspecified, unspecified);
                var m = child.LayoutParameters as MarginLayoutParams;
                int cw = child.MeasuredWidth + (m == null ? 0 : m.LeftMargin + m.RightMargin);
                int ch = child.MeasuredHeight + (m == null ? 0 : m.TopMargin + m.BottomMargin);
                w = stackHorizontally ? w + cw : Math.Max(w, cw);
                h = stackVertically ? h + ch : Math.Max(h, ch);
            }
            width += w;
            height += h;
        }

        public bool ClipToPadding { get; private set; } = true;
        public virtual void SetClipToPadding(bool clipToPadding) { ClipToPadding = clipToPadding; }

        // Default layout params of a child added without any, and of a child a layout file names
        // with this group as its parent.
        protected virtual LayoutParams GenerateDefaultLayoutParams() { return NewLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); }
        internal virtual LayoutParams NewLayoutParams(int width, int height) { return new MarginLayoutParams(width, height); }

        // Params of another kind of group are turned into this group's kind (size and margins kept), as
        // Android's generateLayoutParams does when a child is added.
        internal virtual bool Accepts(LayoutParams p) { return p != null; }
        LayoutParams Convert(LayoutParams p)
        {
            if (p == null) return GenerateDefaultLayoutParams();
            var converted = NewLayoutParams(p.Width, p.Height);
            var from = p as MarginLayoutParams;
            var to = converted as MarginLayoutParams;
            if (from != null && to != null) to.SetMargins(from.LeftMargin, from.TopMargin, from.RightMargin, from.BottomMargin);
            return converted;
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                var m = source as MarginLayoutParams;
                if (m != null) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }
}
