/*
 * A ViewPager that ignores touch input, so pages change only when code selects them, not by
 * swiping.
 */
using System;

using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Runtime;

namespace Frontend.Customviews
{
    public class NonScrollableViewPager : ViewPager
    {
        protected NonScrollableViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public NonScrollableViewPager(Context context) : base(context)
        {
        }

        public NonScrollableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Returning false never takes touch events away from child views, so the pages can still
        /// receive taps.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Never allow swiping to switch between pages
            return false;
        }

        /// <summary>
        /// Returning false also means the pager does not consume touches that reach it.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Never allow swiping to switch between pages
            return false;
        }
    }
}
