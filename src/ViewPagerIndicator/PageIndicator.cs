using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang.Reflect;
using Color = Android.Graphics.Color;

namespace ViewPagerIndicator {
	/// <summary>
	/// Extends the ViewPager page-change listener, so implementers must also handle the scroll,
	/// page-selected and scroll-state callbacks. Events are forwarded to the listener given through
	/// SetOnPageChangeListener.
	/// </summary>
	public interface PageIndicator : ViewPager.IOnPageChangeListener {

		/**
	     * Bind the indicator to a ViewPager.
	     *
	     * @param view
	     */
		void SetViewPager(ViewPager view);

		/**
	     * Bind the indicator to a ViewPager.
	     *
	     * @param view
	     * @param initialPosition
	     */
		void SetViewPager(ViewPager view, int initialPosition);

		/**
	     * <p>
	     * Set the current page of both the ViewPager and indicator.
	     * </p>
	     *
	     * @param item
	     */
		void SetCurrentItem(int item);

		/**
	     * Set a page change listener which will receive forwarded events.
	     *
	     * @param listener
	     */
		void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);

		/**
	     * Notify the indicator that the fragment list has changed.
	     */
		void NotifyDataSetChanged();
	}


}
