/*
 * Applies a custom asset font to a text view created from a layout, using the same styledInput
 * flags and stFont attribute of the StyledTextView styleable as StyledEditText, without the input
 * modes.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Frontend.Helpers;
using Java.Lang;

namespace Frontend.Customviews
{
	class StyledTextView : Android.Support.V7.Widget.AppCompatTextView
	{
		protected StyledTextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public StyledTextView(Context context) : base(context)
		{
		    Init(null);
		}

	    public StyledTextView(Context context, IAttributeSet attrs) : base(context, attrs)
	    {
	        
	        Init(attrs);
	    }

	    public StyledTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(attrs);
        }

	    private void Init(IAttributeSet attrs)
	    {
	        // Views created in code keep the default typeface.
	        if (attrs == null)
	            return;

	        int style;
	        string font;

	        try
	        {
	            var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.StyledTextView);
	            style = a.GetInt(Resource.Styleable.StyledTextView_styledInput, 0);
	            font = a.GetString(Resource.Styleable.StyledTextView_stFont);
                a.Recycle();
	        }
	        catch (NullPointerException)
	        {
	            // A NullPointerException from the Java side leaves the default typeface in place.
	            return;
	        }

            var fontType = FontType.GetByMarkupRepresentation(font);
	        // Bits 0x1 and 0x2 of styledInput choose the two style variants of the asset file
	        // name.
	        var flieName = fontType.GetAssetsFileName((style & 0x1) == 0x1, (style & 0x2) == 0x2);

            Typeface fontFace = FontsLoader.LoadTypeface(Context, flieName);

            SetTypeface(fontFace, TypefaceStyle.Normal); // If you need intalic or bold just add another attr.
        }
	}
}
