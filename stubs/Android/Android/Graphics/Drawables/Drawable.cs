// Stand-in for Android (Android.Graphics.Drawables): drawables hold what they are (a colour, a bitmap),
// their bounds, alpha and colour filter; nothing is painted.
using System;
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable : Java.Lang.Object
    {
        protected Drawable() { }
        protected Drawable(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract void Draw(Canvas canvas);
        public abstract void SetAlpha(int alpha);
        public abstract void SetColorFilter(ColorFilter colorFilter);
        public abstract int Opacity { get; }

        // Tints the drawable: the colour and mode are held.
        internal Color? FilterColor { get; private set; }
        internal PorterDuff.Mode FilterMode { get; private set; }
        /// <summary>
        /// Only records the colour and mode. Android turns them into a colour filter and passes it
        /// to the abstract SetColorFilter, which is never called here.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { FilterColor = color; FilterMode = mode; }

        public Rect Bounds { get; private set; } = new Rect();
        public void SetBounds(int left, int top, int right, int bottom)
        {
            Bounds = new Rect(left, top, right, bottom);
            OnBoundsChange(Bounds);
        }
        protected virtual void OnBoundsChange(Rect bounds) { }

        internal ICallback Callback { get; private set; }
        public void SetCallback(ICallback cb) { Callback = cb; }

        public partial interface ICallback { }
    }

    public partial class ColorDrawable : Drawable
    {
        int _alpha = 255;

        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; set; }
        public override void Draw(Canvas canvas) { }
        /// <summary>
        /// Android scales Color's alpha by this value; here Color keeps its own alpha and only
        /// Opacity reads it.
        /// </summary>
        public override void SetAlpha(int alpha) { _alpha = alpha; }
        public override void SetColorFilter(ColorFilter colorFilter) { }
        public override int Opacity { get { return Color.A == 255 && _alpha == 255 ? -1 : Color.A == 0 ? -2 : -3; } }
    }

    public partial class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; private set; }
        internal int Alpha { get; private set; } = 255;
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) { Alpha = alpha; }
        public override void SetColorFilter(ColorFilter colorFilter) { }
        public override int Opacity { get { return -3; } }
    }

    // A drawable described by an XML file (a shape, a selector): it paints nothing here.
    internal sealed class XmlDrawable : Drawable
    {
        public XmlDrawable(string name) { Name = name; }
        public string Name { get; private set; }
        public override void Draw(Canvas canvas) { }
        public override void SetAlpha(int alpha) { }
        public override void SetColorFilter(ColorFilter colorFilter) { }
        public override int Opacity { get { return -3; } }
    }
}
