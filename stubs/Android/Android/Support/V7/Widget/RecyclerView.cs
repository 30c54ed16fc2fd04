// Stand-in for the Android Support library v7 (Android.Support.V7.Widget.RecyclerView and its layout managers): a
// list that, once it has an adapter and a layout manager, builds one item view per adapter position (view type,
// OnCreateViewHolder, OnBindViewHolder) and holds them as its children, in order. The build runs on the next turn
// of the main looper after a change (adapter set, notified), as a layout pass would; holders of the same view type
// are bound again rather than made anew, and the recycled view pool is drawn from first.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Support.V7.Widget
{
    using View = Android.Views.View;
    using ViewGroup = Android.Views.ViewGroup;

    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;

        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private RecycledViewPool _pool;
        private Adapter _adapter;
        private LayoutManager _layout;
        private bool _layoutPosted;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool HasFixedSize { get; set; }

        // The position the list was last told to scroll to (nothing scrolls).
        internal int ScrollPosition { get; private set; }

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null) _adapter.Recycler = null;
            foreach (var holder in _holders) RemoveView(holder.ItemView);
            _holders.Clear();
            _adapter = adapter;
            if (_adapter != null) _adapter.Recycler = this;
            PostLayout();
        }

        public Adapter GetAdapter() { return _adapter; }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            PostLayout();
        }

        public LayoutManager GetLayoutManager() { return _layout; }

        public void AddItemDecoration(ItemDecoration decor)
        {
            _decorations.Add(decor);
            PostLayout();
        }

        public RecycledViewPool GetRecycledViewPool() { return _pool ?? (_pool = new RecycledViewPool()); }

        public void ScrollToPosition(int position) { ScrollPosition = position; }

        public int GetChildAdapterPosition(View child)
        {
            foreach (var holder in _holders)
                if (holder.ItemView == child) return holder.AdapterPosition;
            return NoPosition;
        }

        internal void PostLayout()
        {
            if (_layoutPosted) return;
            _layoutPosted = true;
            Post(() =>
            {
                _layoutPosted = false;
                LayoutItems();
            });
        }

        // One holder per position: a holder of the wanted view type kept from the last pass, or one from the pool,
        // or a new one; each is bound to its position and its item view put at that place among the children.
        private void LayoutItems()
        {
            if (_adapter == null || _layout == null) return;
            var scrap = new List<ViewHolder>(_holders);
            foreach (var holder in _holders) RemoveView(holder.ItemView);
            _holders.Clear();
            int count = _adapter.ItemCount;
            for (int position = 0; position < count; position++)
            {
                int viewType = _adapter.GetItemViewType(position);
                var holder = scrap.Find(h => h.ItemViewType == viewType);
                if (holder != null) scrap.Remove(holder);
                else holder = GetRecycledViewPool().GetRecycledView(viewType) ?? _adapter.CreateViewHolder(this, viewType);
                holder.Position = position;
                _adapter.OnBindViewHolder(holder, position);
                _holders.Add(holder);
                AddView(holder.ItemView);
            }
            foreach (var holder in scrap) GetRecycledViewPool().PutRecycledView(holder);
            var state = new State();
            foreach (var decor in _decorations)
                foreach (var holder in _holders)
                    decor.GetItemOffsets(new Android.Graphics.Rect(), holder.ItemView, this, state);
        }

        public abstract partial class Adapter : Java.Lang.Object
        {
            internal RecyclerView Recycler;

            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            public virtual int GetItemViewType(int position) { return 0; }

            public virtual long GetItemId(int position) { return -1; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                holder.ItemViewType = viewType;
                return holder;
            }

            public void NotifyDataSetChanged() { if (Recycler != null) Recycler.PostLayout(); }

            /// <summary>
            /// This rebuilds and rebinds every item, the same as NotifyDataSetChanged. The library
            /// instead shifts the later items and animates the removal.
            /// </summary>
            public void NotifyItemRemoved(int position) { if (Recycler != null) Recycler.PostLayout(); }
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            internal int Position = NoPosition;

            public ViewHolder(View itemView) { ItemView = itemView; }
            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; set; }

            public int ItemViewType { get; internal set; }

            public int AdapterPosition { get { return Position; } }

            public int LayoutPosition { get { return Position; } }
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }
            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        }

        public abstract partial class ItemDecoration : Java.Lang.Object
        {
            protected ItemDecoration() { }
            protected ItemDecoration(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            /// <summary>
            /// The stub leaves outRect as it is, where the library's default sets it to zero
            /// offsets on every side.
            /// </summary>
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state) { }
        }

        public partial class State : Java.Lang.Object
        {
        }

        // Holders put aside, by view type, up to the number set for that type (5 unless set).
        public partial class RecycledViewPool : Java.Lang.Object
        {
            private readonly Dictionary<int, List<ViewHolder>> _scrap = new Dictionary<int, List<ViewHolder>>();
            private readonly Dictionary<int, int> _max = new Dictionary<int, int>();

            public void SetMaxRecycledViews(int viewType, int max)
            {
                _max[viewType] = max;
                var list = Scrap(viewType);
                while (list.Count > max) list.RemoveAt(list.Count - 1);
            }

            public void PutRecycledView(ViewHolder scrap)
            {
                var list = Scrap(scrap.ItemViewType);
                int max;
                if (!_max.TryGetValue(scrap.ItemViewType, out max)) max = 5;
                if (list.Count >= max) return;
                scrap.Position = NoPosition;
                list.Add(scrap);
            }

            internal ViewHolder GetRecycledView(int viewType)
            {
                var list = Scrap(viewType);
                if (list.Count == 0) return null;
                var holder = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
                return holder;
            }

            private List<ViewHolder> Scrap(int viewType)
            {
                List<ViewHolder> list;
                if (!_scrap.TryGetValue(viewType, out list)) _scrap[viewType] = list = new List<ViewHolder>();
                return list;
            }
        }
    }

    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) : this(context, 1, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }
        protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal int Orientation { get; private set; }
        internal bool ReverseLayout { get; private set; }
    }

    public partial class GridLayoutManager : LinearLayoutManager
    {
        private SpanSizeLookup _spanSizeLookup = new DefaultSpanSizeLookup();

        public GridLayoutManager(Context context, int spanCount) : this(context, spanCount, 1, false) { }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }
        /// <summary>
        /// The attributes are ignored and the span count is always 1 here, where the library reads
        /// the span count and orientation from the attributes.
        /// </summary>
        public GridLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, 1) { }
        protected GridLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int SpanCount { get; set; }

        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) { _spanSizeLookup = spanSizeLookup ?? new DefaultSpanSizeLookup(); }

        public SpanSizeLookup GetSpanSizeLookup() { return _spanSizeLookup; }

        /// <summary>
        /// This always returns false here. The library's GridLayoutManager returns true when no
        /// saved state or span count change is pending.
        /// </summary>
        public virtual bool SupportsPredictiveItemAnimations() { return false; }

        public abstract partial class SpanSizeLookup : Java.Lang.Object
        {
            protected SpanSizeLookup() { }
            protected SpanSizeLookup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int GetSpanSize(int position);

            // The column the item at this position starts in: items fill each row left to right, and an item
            // that does not fit in what is left of a row starts the next one.
            public virtual int GetSpanIndex(int position, int spanCount)
            {
                int span = 0;
                for (int i = 0; i <= position; i++)
                {
                    int size = GetSpanSize(i);
                    if (span + size > spanCount) span = 0;
                    if (i == position) return span;
                    span += size;
                    if (span == spanCount) span = 0;
                }
                return span;
            }
        }

        private sealed class DefaultSpanSizeLookup : SpanSizeLookup
        {
            public override int GetSpanSize(int position) { return 1; }
        }
    }
}
