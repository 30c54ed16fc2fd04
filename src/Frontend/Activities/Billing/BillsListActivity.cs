/*
 * Shows the bills in two swipeable tabs, all bills and unpaid bills. Both tabs are
 * BillListFragment instances, told apart only by the "IS_ALL_BILLS" boolean argument. A private
 * FragmentPagerAdapter holds the fragments and their tab titles, and the TabLayout is bound to the
 * ViewPager so tabs and pages stay in step.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Utils;
using BackendLibrary.Utils.i18n;
using Frontend;
using Frontend.Activities;
using Frontend.Helpers;
using Modules.Billing;
using System;
using System.Collections.Generic;
using TabLayout = Android.Support.Design.Widget.TabLayout;

namespace Frontend.Activities.Billing
{
	[Activity (Theme = "@style/SyveTorTheme.CardScreen", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait)]
	public class BillsListActivity : BaseActivity
	{
		/// <summary>
		/// View pager adapter class used to display viewPager views
		/// </summary>
		private class ViewPagerAdapter : FragmentPagerAdapter
		{
			/// <summary>
			/// Fragments and titles are parallel lists: index i of each belongs to page i, and
			/// AddFragment keeps them aligned by always appending to both.
			/// </summary>
			List<Android.Support.V4.App.Fragment> mFragmentList = new List<Android.Support.V4.App.Fragment>();
			List<string> mFragmentTitleList = new List<string>();

			/// <summary>
			/// Constructor form the Xamarin runtime uses to wrap an existing Java-side instance.
			/// </summary>
			public ViewPagerAdapter (IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) { }
			public ViewPagerAdapter (Android.Support.V4.App.FragmentManager fm) : base(fm) { }

			public void AddFragment (Android.Support.V4.App.Fragment fragment, string title)
			{
				mFragmentList.Add (fragment);
				mFragmentTitleList.Add (title);
			}

			public override Java.Lang.ICharSequence GetPageTitleFormatted (int position)
			{
				// Reads the title at the same index as the fragment returned by GetItem.
				return new Java.Lang.String (mFragmentTitleList [position]);
			}

			public override int Count
			{
				get { return mFragmentList.Count; }
			}

			public override Android.Support.V4.App.Fragment GetItem (int position)
			{
				return mFragmentList [position];
			}
		}

		private ViewPager _viewPager;
		private TabLayout _tabLayout;

		protected override void OnCreate (Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.BillsScreen);

			// The layout toolbar becomes the support action bar on every API level except
			// JellyBean and JellyBeanMr1.
			if (Build.VERSION.SdkInt != Android.OS.BuildVersionCodes.JellyBeanMr1 && Build.VERSION.SdkInt != Android.OS.BuildVersionCodes.JellyBean) {
				var toolbar = FindViewById <Android.Support.V7.Widget.Toolbar> (Resource.Id.toolbar);
				SetSupportActionBar (toolbar);
			}
			// An empty title is used when no billing data is loaded yet.
			SupportActionBar.Title = LpBackend.Instance.Billing == null ? "": LpBackend.Instance.Billing.Header;
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);

			_viewPager = FindViewById <ViewPager> (Resource.Id.billsViewPager);
			ViewPagerAdapter adapter = new ViewPagerAdapter (this.SupportFragmentManager);

			BillListFragment fragmentAllBills = new BillListFragment ();
			fragmentAllBills.Arguments = new Bundle ();
			// true selects the all-bills list; the fragment below gets false for unpaid only.
			fragmentAllBills.Arguments.PutBoolean ("IS_ALL_BILLS", true);

			BillListFragment fragmentUnpaidBills = new BillListFragment ();
			fragmentUnpaidBills.Arguments = new Bundle ();
			fragmentUnpaidBills.Arguments.PutBoolean ("IS_ALL_BILLS", false);	

			// Insertion order fixes the tab positions: 0 is all bills, 1 is unpaid bills.
			adapter.AddFragment (fragmentAllBills, I18N.ALL_BILLS_HEADER);
			adapter.AddFragment (fragmentUnpaidBills, I18N.UNPAID_BILLS_HEADER);
			_viewPager.Adapter = adapter;

			_tabLayout = FindViewById<TabLayout> (Resource.Id.tabs);
			// The tabs are created from the adapter's Count and page titles.
			_tabLayout.SetupWithViewPager (_viewPager);

			// Selecting a tab moves the pager to that position with a smooth scroll.
			_tabLayout.TabSelected += (sender, args) => {
				_viewPager.SetCurrentItem (_tabLayout.SelectedTabPosition, true);
			};
		}

		/// <summary>
		/// Adds nothing beyond the base behaviour.
		/// </summary>
		protected override void OnStart ()
		{
			base.OnStart ();
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			var id = item.ItemId;

			// The up arrow finishes this activity.
			if (id == Android.Resource.Id.Home) {
				Finish ();
				return true;
			}
			return base.OnOptionsItemSelected (item);
		}
	}
}
