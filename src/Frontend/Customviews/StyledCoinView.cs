/*
 * A text view that shows the single character "A" from the coin icon font, colored with the
 * lp_sea_color resource.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Util;
using Frontend.Helpers;
using Android.Widget;

namespace Frontend.Customviews
{
    internal class StyledCoinView : TextView
    {
        public StyledCoinView(Context context) : base(context)
        {
            Init(context, null);
        }

        public StyledCoinView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public StyledCoinView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(context, attrs);
        }

        public StyledCoinView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(context, attrs);
        }

        private void Init(Context context, IAttributeSet attrs)
        {
            // The color is applied only when the resource lookup gives a non-default value;
            // otherwise the view keeps its theme or XML text color.
            if (context.Resources.GetColor(Resource.Color.lp_sea_color) != default(Color))
            {
                SetTextColor(context.Resources.GetColor(Resource.Color.lp_sea_color));
            }

            Typeface typeface = FontsLoader.LoadTypeface(context, "coin_font.ttf");
            SetTypeface(typeface, TypefaceStyle.Normal);
            // Setting Text here replaces any text given in XML, because Init runs after the base
            // constructor has applied the attributes.
            Text = "A";
        }
    }
}
