using System;

using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Graphics;
using Android.Util;
using Frontend.Helpers;

namespace Frontend.Customviews
{
    /// <summary>
    /// This class is intended to be used instead of <see cref="CheckedTextView"/> class directly.
    /// It provides styling functionality by XML attributes described for every created instance.
    /// Custom appearance of every instance is managed through two attributes:
    /// fontType - mark up string representation of one of the values defined in <see cref="FontType"/>
    /// fontStyle - a flag defining font style (bold, italic, strikethrough).
    /// The possible values are defined in this class and could be combined through binary OR operation.
    /// In case if fontType or fontStyle is missing, the default values will be used - ListingMain with no font style applied.
    /// Default left padding is defined for the widget (space between checkbox and text).
    /// </summary>
    internal class StyledCheckedTextView : AppCompatCheckedTextView
    {
        protected StyledCheckedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public StyledCheckedTextView(Context context) : base(context)
        {
            Init(null);
        }

        public StyledCheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public StyledCheckedTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(attrs);
        }

        private void Init(IAttributeSet attrs)
        {
            // With no attributes, neither the font nor the checkbox padding below is applied.
            if (attrs == null)
            {
                return;
            }

            int fontStyle;
            string fontType;
            try
            {
                // Same styleable and index order as StyledTextView: index 0 is fontStyle and index
                // 1 is fontType.
                global::Android.Content.Res.TypedArray a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.StyledTextView);
                fontStyle = a.GetInt(0, 0);
                fontType = a.GetString(1);
                a.Recycle();
            }
            catch (Java.Lang.NullPointerException)
            {
                // This means that some non-existing resource was requested
                // Skip the styling
                return;
            }

            // Converted from dp to pixels for the current screen density. For example, at density
            // 2.0 this gives 36 px on the left and 20 px on the right.
            int leftPadding = (int)Android.Util.TypedValue.ApplyDimension(ComplexUnitType.Dip, 18, Resources.DisplayMetrics);
            int rightPadding = (int)Android.Util.TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, Resources.DisplayMetrics);

            // Top and bottom padding are forced to 0, replacing any vertical padding from the
            // layout.
            SetPadding(leftPadding, 0, rightPadding, 0);

            // Bit 1 and bit 2 of fontStyle become the two flags used to choose the font file.
            string fontName = FontType.GetByMarkupRepresentation(fontType)
                                           .GetAssetsFileName((fontStyle & 1) == 1, (fontStyle & 2) == 2);
            Typeface typeface = FontsLoader.LoadTypeface(Context, fontName);
            SetTypeface(typeface, TypefaceStyle.Normal);
        }
    }
}
