// Stand-in for the Android Support library v4 (Android.Support.V4.App.FragmentPagerAdapter and
// FragmentStatePagerAdapter): ViewPager pages that are fragments, added to the fragment manager with the pager as
// their container. A FragmentPagerAdapter keeps a page's fragment when the page goes away (detached, found again by
// its tag); a FragmentStatePagerAdapter removes it and asks GetItem again.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;
    using ViewGroup = Android.Views.ViewGroup;

    public abstract partial class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private readonly FragmentManager _manager;
        private FragmentTransaction _transaction;

        public FragmentPagerAdapter(FragmentManager fm) { _manager = fm; }
        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (_transaction == null) _transaction = _manager.BeginTransaction();
            // Android names the tag android:switcher: followed by the pager id and
            // GetItemId(position), so code that looks a page up by that tag finds nothing here.
            string tag = "pager:" + container.Id + ":" + position;
            var fragment = _manager.FindFragmentByTag(tag);
            if (fragment != null)
            {
                _transaction.Attach(fragment);
            }
            else
            {
                fragment = GetItem(position);
                _transaction.Add(container.Id, fragment, tag);
            }
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            if (_transaction == null) _transaction = _manager.BeginTransaction();
            _transaction.Detach((Fragment)objectValue);
        }

        internal override void FinishUpdate(ViewGroup container)
        {
            if (_transaction == null) return;
            var transaction = _transaction;
            _transaction = null;
            transaction.CommitNow();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
        {
            return ((Fragment)objectValue).View == view;
        }
    }

    public abstract partial class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        private readonly FragmentManager _manager;
        private readonly Dictionary<int, Fragment> _fragments = new Dictionary<int, Fragment>();
        private FragmentTransaction _transaction;

        public FragmentStatePagerAdapter(FragmentManager fm) { _manager = fm; }
        protected FragmentStatePagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            Fragment fragment;
            if (_fragments.TryGetValue(position, out fragment)) return fragment;
            if (_transaction == null) _transaction = _manager.BeginTransaction();
            fragment = GetItem(position);
            _fragments[position] = fragment;
            _transaction.Add(container.Id, fragment);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            if (_transaction == null) _transaction = _manager.BeginTransaction();
            _fragments.Remove(position);
            // Android saves the removed page's state and hands it to the fragment GetItem returns
            // for that position next time; here the new fragment starts fresh.
            _transaction.Remove((Fragment)objectValue);
        }

        internal override void FinishUpdate(ViewGroup container)
        {
            if (_transaction == null) return;
            var transaction = _transaction;
            _transaction = null;
            transaction.CommitNow();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
        {
            return ((Fragment)objectValue).View == view;
        }
    }
}
