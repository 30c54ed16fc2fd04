// Stand-in for the Android Support library v4 (Android.Support.V4.App.FragmentActivity): an activity that hosts
// support fragments. Its lifecycle steps bring its fragments along: created with it, views made and pending
// transactions run when it starts, resumed after it resumes, and back down as it pauses, stops and is destroyed.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Support.V4.App
{
    public partial class FragmentActivity : Android.App.Activity
    {
        private FragmentManager _fragments;

        public FragmentActivity() { }
        public FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager
        {
            get { return _fragments ?? (_fragments = new FragmentManager(this)); }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.DispatchState(Fragment.Created);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
            SupportFragmentManager.ExecPendingActions();
            SupportFragmentManager.DispatchState(Fragment.Started);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            OnResumeFragments();
        }

        protected virtual void OnResumeFragments()
        {
            SupportFragmentManager.DispatchState(Fragment.Resumed);
            SupportFragmentManager.ExecPendingActions();
        }

        protected override void OnPause()
        {
            base.OnPause();
            SupportFragmentManager.DispatchState(Fragment.Started);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            SupportFragmentManager.DispatchSaveInstanceState();
        }

        protected override void OnStop()
        {
            base.OnStop();
            SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SupportFragmentManager.DispatchState(Fragment.Initializing);
        }
    }
}
