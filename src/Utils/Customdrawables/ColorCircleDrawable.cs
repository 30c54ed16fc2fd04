/*
 * A circle drawable filled with one color; both constructors copy the color's alpha, red, green
 * and blue into the inherited MPaint.
 */
using System.Drawing;

namespace Utils.Customdrawables
{
    class ColorCircleDrawable : AdaptiveCircleDrawable
    {
        public ColorCircleDrawable(Color color)
        {
            MPaint.SetARGB(color.A, color.R, color.G, color.B);
        }

        public ColorCircleDrawable(Android.Graphics.Color color)
        {
            MPaint.SetARGB(color.A, color.R, color.G, color.B);
        }
    }
}
