// Stand-in for Android (Android.Widget layouts: FrameLayout, LinearLayout, RelativeLayout, ScrollView and
// their layout params): view groups that hold their children and the numbers they were given; no layout
// pass runs.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Each layout stores the orientation, gravity and rules it is given and creates its own
    /// LayoutParams type, which Accepts checks for.
    /// </summary>
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignParentLeft = 9, AlignParentTop = 10,
        AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15,
    }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) { return new LayoutParams(width, height); }
        internal override bool Accepts(ViewGroup.LayoutParams p) { return p is LayoutParams; }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public partial class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected LinearLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal override void ReadAttributes(IAttributeSet attrs)
        {
            base.ReadAttributes(attrs);
            if (Attr(attrs, "orientation") == "vertical") Orientation = Orientation.Vertical;
        }

        public Orientation Orientation { get; set; }

        internal override void ContentSize(out int width, out int height)
        {
            ChildrenSize(Orientation == Orientation.Horizontal, Orientation == Orientation.Vertical, out width, out height);
        }
        public GravityFlags Gravity { get; private set; }
        public void SetGravity(GravityFlags gravity) { Gravity = gravity; }

        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) { return new LayoutParams(width, height); }
        internal override bool Accepts(ViewGroup.LayoutParams p) { return p is LayoutParams; }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public GravityFlags Gravity { get; set; }
            public float Weight { get; set; }
        }
    }

    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected RelativeLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public GravityFlags Gravity { get; private set; }
        public void SetGravity(GravityFlags gravity) { Gravity = gravity; }

        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) { return new LayoutParams(width, height); }
        internal override bool Accepts(ViewGroup.LayoutParams p) { return p is LayoutParams; }

        public new partial class LayoutParams : MarginLayoutParams
        {
            /// <summary>
            /// This array has 16 slots, whereas Android's rules array has one for each of its 22
            /// verbs.
            /// </summary>
            readonly int[] _rules = new int[16];

            public LayoutParams(int width, int height) : base(width, height) { }

            // A rule with no anchor is on (-1, Android's TRUE) or off (0).
            public void AddRule(LayoutRules verb) { _rules[(int)verb] = -1; }
            public void AddRule(LayoutRules verb, int anchor) { _rules[(int)verb] = anchor; }
            public int[] GetRules() { return (int[])_rules.Clone(); }
        }
    }

    public partial class ScrollView : FrameLayout
    {
        /// <summary>
        /// Like FrameLayout, this class accepts any number of children, whereas Android's
        /// ScrollView throws IllegalStateException when a second direct child is added.
        /// </summary>
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ScrollView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
