// Stand-in for the Android Support library v4 (Android.Support.V4.App): fragments, their manager and transactions.
// A fragment follows its host's state (the activity's, or its parent fragment's for a child manager): attached and
// created, its view made by OnCreateView and put into the container found by id, started, resumed, and back down.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;
    using ViewGroup = Android.Views.ViewGroup;
    using LayoutInflater = Android.Views.LayoutInflater;

    public partial class Fragment : Java.Lang.Object
    {
        // The states a fragment goes through, in order.
        internal const int Initializing = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;

        internal int State;
        internal int ContainerId;
        internal string Tag;
        internal bool Detached;
        internal FragmentManager Manager;
        private FragmentManager _childManager;

        public Fragment() { }
        public Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Bundle Arguments { get; set; }

        public FragmentActivity Activity { get; internal set; }

        public Android.Content.Context Context { get { return Activity; } }

        public View View { get; internal set; }

        /// <summary>
        /// Before attach or after detach this fails with a null reference; Android throws
        /// IllegalStateException saying the fragment is not attached.
        /// </summary>
        public Android.Content.Res.Resources Resources { get { return Activity.Resources; } }

        public FragmentManager ChildFragmentManager
        {
            get { return _childManager ?? (_childManager = new FragmentManager(this) { State = State }); }
        }

        internal FragmentManager ChildManagerOrNull { get { return _childManager; } }

        public virtual void OnAttach(Android.App.Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }

        // The inflater handed to OnCreateView (a DialogFragment makes its dialog here first).
        internal virtual LayoutInflater LayoutInflaterForView() { return LayoutInflater.From(Activity); }
    }

    public partial class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _host;
        private readonly Fragment _parent;
        private readonly List<Fragment> _fragments = new List<Fragment>();
        private readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
        private bool _posted;

        // The state the fragments are brought to: the host activity's or the parent fragment's.
        internal int State;

        internal FragmentManager(FragmentActivity host) { _host = host; }
        internal FragmentManager(Fragment parent) { _parent = parent; }

        private FragmentActivity Host { get { return _host ?? _parent.Activity; } }

        public IList<Fragment> Fragments { get { return new List<Fragment>(_fragments); } }

        public FragmentTransaction BeginTransaction() { return new FragmentTransaction(this); }

        public Fragment FindFragmentByTag(string tag)
        {
            for (int i = _fragments.Count - 1; i >= 0; i--)
                if (tag != null && _fragments[i].Tag == tag) return _fragments[i];
            return null;
        }

        // A commit runs on the main looper, or earlier when the host starts or resumes.
        internal void Enqueue(FragmentTransaction transaction)
        {
            lock (_pending)
            {
                _pending.Add(transaction);
                if (_posted) return;
                _posted = true;
            }
            new Handler(Looper.MainLooper).Post(ExecPendingActions);
        }

        internal void ExecPendingActions()
        {
            while (true)
            {
                FragmentTransaction transaction;
                lock (_pending)
                {
                    _posted = false;
                    if (_pending.Count == 0) return;
                    transaction = _pending[0];
                    _pending.RemoveAt(0);
                }
                transaction.Run();
            }
        }

        internal void AddFragment(Fragment fragment, int containerViewId, string tag)
        {
            fragment.ContainerId = containerViewId;
            if (tag != null) fragment.Tag = tag;
            fragment.Manager = this;
            fragment.Detached = false;
            // Android throws when the fragment is already added; here it would be listed and moved
            // through its states twice.
            _fragments.Add(fragment);
            MoveToState(fragment, State);
        }

        internal void RemoveFragment(Fragment fragment)
        {
            if (!_fragments.Remove(fragment)) return;
            MoveToState(fragment, Fragment.Initializing);
            fragment.Manager = null;
        }

        // A detached fragment keeps its place and tag but loses its view; attached again, it makes a new one.
        internal void DetachFragment(Fragment fragment)
        {
            fragment.Detached = true;
            MoveToState(fragment, Math.Min(State, Fragment.Created));
        }

        internal void AttachFragment(Fragment fragment)
        {
            fragment.Detached = false;
            MoveToState(fragment, State);
        }

        internal void DispatchState(int state)
        {
            State = state;
            foreach (var fragment in new List<Fragment>(_fragments))
                MoveToState(fragment, fragment.Detached ? Math.Min(state, Fragment.Created) : state);
        }

        internal void DispatchSaveInstanceState()
        {
            foreach (var fragment in new List<Fragment>(_fragments))
            {
                if (fragment.State < Fragment.Created) continue;
                // The bundle is dropped after the call, and every create and view step below gets
                // null, so nothing a fragment saves comes back; Android hands the saved state to
                // OnCreate, OnCreateView and the rest when the fragment is recreated.
                fragment.OnSaveInstanceState(new Bundle());
                if (fragment.ChildManagerOrNull != null) fragment.ChildManagerOrNull.DispatchSaveInstanceState();
            }
        }

        private void MoveToState(Fragment f, int target)
        {
            if (f.State == Fragment.Initializing && target >= Fragment.Created)
            {
                f.Activity = Host;
                // Overrides that skip the base call pass here; Android throws
                // SuperNotCalledException for them.
                f.OnAttach(f.Activity);
                f.OnCreate(null);
                f.State = Fragment.Created;
                DispatchChild(f, Fragment.Created);
            }
            if (f.State == Fragment.Created && target >= Fragment.ActivityCreated)
            {
                var container = f.ContainerId != 0 ? FindContainer(f.ContainerId) : null;
                f.View = f.OnCreateView(f.LayoutInflaterForView(), container, null);
                if (f.View != null)
                {
                    if (container != null) container.AddView(f.View);
                    f.OnViewCreated(f.View, null);
                }
                f.OnActivityCreated(null);
                f.State = Fragment.ActivityCreated;
                DispatchChild(f, Fragment.ActivityCreated);
            }
            if (f.State == Fragment.ActivityCreated && target >= Fragment.Started)
            {
                f.OnStart();
                f.State = Fragment.Started;
                DispatchChild(f, Fragment.Started);
            }
            if (f.State == Fragment.Started && target >= Fragment.Resumed)
            {
                f.OnResume();
                f.State = Fragment.Resumed;
                DispatchChild(f, Fragment.Resumed);
            }

            if (f.State == Fragment.Resumed && target < Fragment.Resumed)
            {
                DispatchChild(f, Fragment.Started);
                f.OnPause();
                f.State = Fragment.Started;
            }
            if (f.State == Fragment.Started && target < Fragment.Started)
            {
                DispatchChild(f, Fragment.ActivityCreated);
                f.OnStop();
                f.State = Fragment.ActivityCreated;
            }
            if (f.State == Fragment.ActivityCreated && target < Fragment.ActivityCreated)
            {
                DispatchChild(f, Fragment.Created);
                f.OnDestroyView();
                var parent = f.View == null ? null : f.View.Parent as ViewGroup;
                if (parent != null) parent.RemoveView(f.View);
                f.View = null;
                f.State = Fragment.Created;
            }
            if (f.State == Fragment.Created && target < Fragment.Created)
            {
                DispatchChild(f, Fragment.Initializing);
                f.OnDestroy();
                f.OnDetach();
                f.Activity = null;
                f.State = Fragment.Initializing;
            }
        }

        private static void DispatchChild(Fragment f, int state)
        {
            if (f.ChildManagerOrNull != null) f.ChildManagerOrNull.DispatchState(state);
        }

        private ViewGroup FindContainer(int id)
        {
            var container = _parent != null
                ? (_parent.View == null ? null : _parent.View.FindViewById(id))
                : _host.FindViewById(id);
            if (container == null)
                throw new ArgumentException("No view found for id " + id + " for fragment");
            return (ViewGroup)container;
        }
    }

    public partial class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action> _ops = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Add(Fragment fragment, string tag) { return Add(0, fragment, tag); }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) { return Add(containerViewId, fragment, null); }

        internal FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(() => _manager.AddFragment(fragment, containerViewId, tag));
            return this;
        }

        internal FragmentTransaction Remove(Fragment fragment) { _ops.Add(() => _manager.RemoveFragment(fragment)); return this; }
        internal FragmentTransaction Detach(Fragment fragment) { _ops.Add(() => _manager.DetachFragment(fragment)); return this; }
        internal FragmentTransaction Attach(Fragment fragment) { _ops.Add(() => _manager.AttachFragment(fragment)); return this; }

        // No animations are played.
        public FragmentTransaction SetCustomAnimations(int enter, int exit) { return this; }

        // -1: the transaction is not on the back stack.
        public int Commit() { _manager.Enqueue(this); return -1; }

        /// <summary>
        /// Android throws from Commit once the host's state is saved; this stub has no such check,
        /// so both commits act the same.
        /// </summary>
        public int CommitAllowingStateLoss() { return Commit(); }

        internal void CommitNow() { Run(); }

        internal void Run()
        {
            foreach (var op in _ops) op();
            _ops.Clear();
        }
    }
}
