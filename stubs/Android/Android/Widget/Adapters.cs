// Stand-in for Android (Android.Widget adapters and adapter views: BaseAdapter, ArrayAdapter(<T>),
// AdapterView, AbsListView, ListView, Spinner): the view asks its adapter for the count and one view per
// item and keeps those views as its children, so they can be found and tapped; a change the adapter
// announces refills it.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Setting an adapter through Watch subscribes the view to the adapter's Changed event and
    /// refills at once, and every later NotifyDataSetChanged refills again, while taps come through
    /// PerformItemClick, where list views update the checked position and spinners update the
    /// selection before listeners run.
    /// </summary>
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }

    public partial interface IAdapter
    {
        int Count { get; }
        bool HasStableIds { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public partial interface IListAdapter : IAdapter { }

    public partial interface ISpinnerAdapter : IAdapter { }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract int Count { get; }
        public virtual bool HasStableIds { get { return false; } }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        // The adapter views showing this adapter refill themselves.
        internal event Action Changed;
        /// <summary>
        /// Here Changed fires synchronously, so the watching views rebuild every child before this
        /// call returns, whereas Android only marks its adapter views for rebuilding on the next
        /// layout pass.
        /// </summary>
        public virtual void NotifyDataSetChanged() { Changed?.Invoke(); }
    }

    // Shows each item's text (its ToString) in a TextView of the given layout.
    public partial class ArrayAdapter : BaseAdapter
    {
        readonly int _resource;
        readonly int _fieldId;
        IList _objects;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<object>()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<object>()) { }
        public ArrayAdapter(Context context, int resource, IList objects) : this(context, resource, 0, objects) { }
        public ArrayAdapter(Context context, int resource, Java.Lang.Object[] objects) : this(context, resource, 0, (IList)objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, Java.Lang.Object[] objects) : this(context, resource, textViewResourceId, (IList)objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects)
        {
            Context = context;
            _resource = resource;
            _fieldId = textViewResourceId;
            _objects = objects ?? new List<object>();
        }
        protected ArrayAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { _objects = new List<object>(); }

        public Context Context { get; private set; }

        public override int Count { get { return _objects.Count; } }
        public override long GetItemId(int position) { return position; }

        // An item that is no Java object comes back boxed in one (a string as a Java string).
        public override Java.Lang.Object GetItem(int position) { return ToJava(_objects[position]); }
        internal object RawItem(int position) { return _objects[position]; }

        internal static Java.Lang.Object ToJava(object item)
        {
            if (item == null) return null;
            var j = item as Java.Lang.Object;
            if (j != null) return j;
            var s = item as string;
            if (s != null) return s;
            return new Java.Lang.Wrapper<object>(item);
        }

        internal void AddItem(object item)
        {
            if (_objects.IsFixedSize) throw new Java.Lang.RuntimeException("UnsupportedOperationException: the adapter's array is fixed");
            _objects.Add(item);
            NotifyDataSetChanged();
        }

        public void Clear()
        {
            if (_objects.IsFixedSize) throw new Java.Lang.RuntimeException("UnsupportedOperationException: the adapter's array is fixed");
            _objects.Clear();
            NotifyDataSetChanged();
        }

        internal int DropDownViewResource { get; private set; }
        public void SetDropDownViewResource(int resource) { DropDownViewResource = resource; }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(_resource, parent, false);
            TextView text;
            try
            {
                // When the given ID is not found, FindViewById yields null here and the following
                // text assignment fails with NullReferenceException, whereas Android's
                // ArrayAdapter throws a RuntimeException saying the view ID was not found.
                text = _fieldId == 0 ? (TextView)view : (TextView)view.FindViewById(_fieldId);
            }
            catch (InvalidCastException)
            {
                throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            }
            var item = _objects[position];
            text.Text = item == null ? "null" : item.ToString();
            return view;
        }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource, 0, new List<T>()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId, new List<T>()) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, 0, (IList)objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, T[] objects) : base(context, resource, textViewResourceId, (IList)objects) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, 0, AsList(objects)) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId, AsList(objects)) { }
        protected ArrayAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        // The adapter works on the caller's list, as Android's does.
        static IList AsList(IList<T> objects) { return objects as IList ?? new List<T>(objects); }

        public new T GetItem(int position) { return (T)RawItem(position); }
        public void Add(T @object) { AddItem(@object); }
    }

    public abstract partial class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AdapterView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        internal abstract IAdapter RawAdapter { get; }

        // Positions count the header views first (ListView), then the adapter's items.
        internal virtual int HeaderCount { get { return 0; } }

        public virtual Java.Lang.Object GetItemAtPosition(int position)
        {
            var adapter = RawAdapter;
            return adapter == null || position < 0 || position >= adapter.Count ? null : adapter.GetItem(position);
        }

        public Java.Lang.Object SelectedItem { get { return SelectedItemPosition < 0 ? null : GetItemAtPosition(SelectedItemPosition); } }
        public virtual int SelectedItemPosition { get { return -1; } }

        // A tap on the item at `position`: listeners hear of it.
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        // Fills the view: one child per item, from the adapter, reusing the old child at the same
        // position as the view to convert.
        internal void Refill()
        {
            // Every item gets a view here and is kept as a child, whereas Android's list views
            // only create and recycle the views of rows on screen.
            var old = new List<View>();
            for (int i = 0; i < ChildCount; i++) old.Add(GetChildAt(i));
            RemoveAllViews();
            var headers = Headers();
            foreach (var h in headers) AddView(h);
            var adapter = RawAdapter;
            int count = adapter == null ? 0 : adapter.Count;
            for (int position = 0; position < count; position++)
            {
                int at = headers.Count + position;
                var convert = at < old.Count && !headers.Contains(old[at]) && !Footers().Contains(old[at]) ? old[at] : null;
                var child = adapter.GetView(position, convert, this);
                if (child.Parent != null) ((ViewGroup)child.Parent).RemoveView(child);
                AddView(child);
            }
            foreach (var f in Footers()) AddView(f);
            OnRefilled();
        }

        internal virtual List<View> Headers() { return new List<View>(); }
        internal virtual List<View> Footers() { return new List<View>(); }
        internal virtual void OnRefilled() { }

        internal void Watch(IAdapter oldAdapter, IAdapter newAdapter)
        {
            var o = oldAdapter as BaseAdapter;
            if (o != null) o.Changed -= Refill;
            var n = newAdapter as BaseAdapter;
            if (n != null) n.Changed += Refill;
            Refill();
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent; View = view; Position = position; Id = id;
            }
            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }
    }

    public abstract partial class AbsListView : AdapterView
    {
        int _checkedPosition = -1;

        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsListView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) { return new LayoutParams(width, height); }
        internal override bool Accepts(ViewGroup.LayoutParams p) { return p is LayoutParams; }

        internal override void ReadAttributes(IAttributeSet attrs)
        {
            base.ReadAttributes(attrs);
            var mode = Attr(attrs, "choiceMode");
            if (mode == "singleChoice") ChoiceMode = ChoiceMode.Single;
            else if (mode == "multipleChoice") ChoiceMode = ChoiceMode.Multiple;
        }

        public ChoiceMode ChoiceMode { get; set; }
        public int CheckedItemPosition { get { return ChoiceMode == ChoiceMode.Single ? _checkedPosition : -1; } }
        public bool IsItemChecked(int position) { return ChoiceMode != ChoiceMode.None && position == _checkedPosition; }

        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.None) return;
            // Only one checked position is kept, even in Multiple mode, so checking a second row
            // unchecks the first, whereas Android keeps a checked state for each row in
            // multiple-choice mode.
            if (value) _checkedPosition = position;
            else if (_checkedPosition == position) _checkedPosition = -1;
            OnRefilled();
        }

        public void ClearChoices() { _checkedPosition = -1; OnRefilled(); }

        // Checkable rows show the checked position.
        internal override void OnRefilled()
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var checkable = GetChildAt(i) as ICheckable;
                if (checkable != null) checkable.Checked = ChoiceMode != ChoiceMode.None && i == _checkedPosition;
            }
        }

        public override bool PerformItemClick(View view, int position, long id)
        {
            // In Multiple mode a tap changes no checked state here, whereas Android toggles the
            // tapped row's checked state.
            if (ChoiceMode == ChoiceMode.Single) SetItemChecked(position, true);
            return base.PerformItemClick(view, position, id);
        }

        public new partial class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public partial class ListView : AbsListView
    {
        IListAdapter _adapter;
        readonly List<Tuple<View, Java.Lang.Object, bool>> _headers = new List<Tuple<View, Java.Lang.Object, bool>>();
        readonly List<Tuple<View, Java.Lang.Object, bool>> _footers = new List<Tuple<View, Java.Lang.Object, bool>>();

        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ListView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public IListAdapter Adapter
        {
            // This always gives the adapter that was set, whereas Android's ListView gives a
            // wrapping adapter that includes the header and footer rows once any have been added.
            get { return _adapter; }
            set { var old = _adapter; _adapter = value; Watch(old, value); }
        }
        public void SetAdapter(IListAdapter adapter) { Adapter = adapter; }

        internal override IAdapter RawAdapter { get { return _adapter; } }
        internal override int HeaderCount { get { return _headers.Count; } }

        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable) { _headers.Add(Tuple.Create(v, data, isSelectable)); Refill(); }
        public void AddFooterView(View v, Java.Lang.Object data, bool isSelectable) { _footers.Add(Tuple.Create(v, data, isSelectable)); Refill(); }

        // Whether the row at the position takes a tap: a header or footer only when added as selectable.
        internal bool IsEnabled(int position)
        {
            int count = _adapter == null ? 0 : _adapter.Count;
            if (position < _headers.Count) return _headers[position].Item3;
            position -= _headers.Count + count;
            return position < 0 || _footers[position].Item3;
        }
        internal override List<View> Headers() { return _headers.ConvertAll(h => h.Item1); }
        internal override List<View> Footers() { return _footers.ConvertAll(f => f.Item1); }

        // Header views come first, then the adapter's items, then the footer views.
        public override Java.Lang.Object GetItemAtPosition(int position)
        {
            if (position < _headers.Count) return position < 0 ? null : _headers[position].Item2;
            int count = _adapter == null ? 0 : _adapter.Count;
            position -= _headers.Count;
            if (position < count) return _adapter.GetItem(position);
            position -= count;
            return position < _footers.Count ? _footers[position].Item2 : null;
        }
    }

    public partial class Spinner : AdapterView
    {
        ISpinnerAdapter _adapter;
        int _selected = -1;

        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Spinner(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public ISpinnerAdapter Adapter
        {
            get { return _adapter; }
            set
            {
                var old = _adapter;
                _adapter = value;
                _selected = value != null && value.Count > 0 ? 0 : -1;
                Watch(old, value);
            }
        }

        internal override IAdapter RawAdapter { get { return _adapter; } }

        public override int SelectedItemPosition { get { return _selected; } }
        public void SetSelection(int position)
        {
            if (_adapter != null && position >= 0 && position < _adapter.Count) _selected = position;
        }

        // Choosing an item from the spinner's list selects it.
        public override bool PerformItemClick(View view, int position, long id)
        {
            // Spinner listeners may subscribe to ItemClick here and be called, whereas Android's
            // Spinner throws a RuntimeException as soon as an item-click listener is set.
            SetSelection(position);
            return base.PerformItemClick(view, position, id);
        }
    }
}
