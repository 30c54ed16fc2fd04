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
    /// This class is intended to be used instead of <see cref="Button"/> class directly.
    /// It provides styling functionality by XML attributes described for every created instance.
    /// Custom appearance of every instance is managed through two attributes:
    /// fontType - one of the values defined in <see cref="Frontend.Helpers.FontType"/>
    /// fontStyle - a flag defining font style (bold, italic). The possible values are defined in this class and could be combined through binary OR operation.
    /// In case if fontType or fontStyle is missing, the default values will be used - ListingMain with no font style applied.
    /// This widget can be used with usual styling like buttons, it has no default styles.
    /// </summary>
    internal class StyledButton : AppCompatButton
    {
        protected StyledButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public StyledButton(Context context) : base(context)
        {
            Init(null);
        }

        public StyledButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public StyledButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(attrs);
        }

        private void Init(IAttributeSet attrs)
        {
            // Instances created from code keep the default typeface, because no font file is
            // loaded without attributes.
            if (attrs == null)
            {
                return;
            }

            int fontStyle;
            string fontType;
            try
            {
                // Reads the StyledTextView styleable. Index 0 is fontStyle and index 1 is
                // fontType, so they depend on the attribute order there.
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

            // Bit 1 and bit 2 of fontStyle are passed as separate flags. For example, a value of 3
            // sets both. The style is chosen through the font file.
            string fonName = FontType.GetByMarkupRepresentation(fontType)
                                           .GetAssetsFileName((fontStyle & 1) == 1, (fontStyle & 2) == 2);
            Typeface typeface = FontsLoader.LoadTypeface(Context, fonName);
            // Normal is passed because the style is already chosen through the font file.
            SetTypeface(typeface, TypefaceStyle.Normal);
        }
    }
}
