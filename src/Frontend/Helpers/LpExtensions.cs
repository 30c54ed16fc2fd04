/*
 * Holds a View extension method that is called after an image view's content has been set.
 */
using Android.Animation;
using Android.Content.Res;
using Android.Database;
using Android.Net;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Frontend.Helpers
{
	public static class LpExtensions
	{
		public static void AnimateAlphaAppearance(this View view)
		{
		}
    }
}
