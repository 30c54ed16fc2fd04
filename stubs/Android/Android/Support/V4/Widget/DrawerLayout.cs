// Stand-in for the Android Support library v4 (Android.Support.V4.Widget.DrawerLayout): a view group whose first
// child is the content and whose other children are drawers at an edge (their layout_gravity). It keeps which
// drawers are open (a closed drawer is not shown) and tells its listener and DrawerOpened handlers when one opens
// or closes; nothing slides.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;
    using ViewGroup = Android.Views.ViewGroup;

    public partial class DrawerLayout : ViewGroup
    {
        public const int LockModeLockedClosed = 1;
        // The name the app uses for the locked-closed mode.
        public const int LockModeClosed = LockModeLockedClosed;

        private readonly HashSet<int> _open = new HashSet<int>();
        private readonly Dictionary<int, int> _lockModes = new Dictionary<int, int>();
        private IDrawerListener _listener;

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public partial interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
        }

        public partial class DrawerOpenedEventArgs : EventArgs
        {
            public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; }
            public View DrawerView { get; private set; }
        }

        public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public int Gravity { get; set; }
        }

        internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) { return new LayoutParams(width, height); }

        public void SetDrawerListener(IDrawerListener listener) { _listener = listener; }

        // The lock mode only holds back the user's swipes, which the device does not make; it is kept.
        public void SetDrawerLockMode(int lockMode, int edgeGravity) { _lockModes[Edge(edgeGravity)] = lockMode; }

        public void OpenDrawer(int gravity) { SetOpen(Edge(gravity), true); }
        public void OpenDrawer(View drawerView) { SetOpen(EdgeOf(drawerView), true); }
        public void CloseDrawer(int gravity) { SetOpen(Edge(gravity), false); }
        public void CloseDrawer(View drawerView) { SetOpen(EdgeOf(drawerView), false); }
        public bool IsDrawerOpen(int drawerGravity) { return _open.Contains(Edge(drawerGravity)); }

        // Left and right edges; start and end are left and right (left-to-right text).
        private static int Edge(int gravity) { return gravity & 7; }

        private static int EdgeOf(View drawerView)
        {
            var lp = drawerView.LayoutParameters as LayoutParams;
            return lp == null ? 0 : Edge(lp.Gravity);
        }

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            int edge = EdgeOf(child);
            if (edge != 0 && !_open.Contains(edge)) child.Visibility = Android.Views.ViewStates.Invisible;
        }

        private View FindDrawer(int edge)
        {
            for (int i = 0; i < ChildCount; i++)
                if (EdgeOf(GetChildAt(i)) == edge) return GetChildAt(i);
            return null;
        }

        private void SetOpen(int edge, bool open)
        {
            if (open ? !_open.Add(edge) : !_open.Remove(edge)) return;
            var drawer = edge == 0 ? null : FindDrawer(edge);
            if (drawer != null) drawer.Visibility = open ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
            if (open)
            {
                if (_listener != null) _listener.OnDrawerOpened(drawer);
                DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawer));
            }
            else if (_listener != null)
            {
                _listener.OnDrawerClosed(drawer);
            }
        }
    }
}
