// Stand-in for Android (Android.Graphics: Canvas, Paint, Path, Rect, Point, Typeface, PorterDuff, ColorFilter):
// what the app draws with, holding its settings only; nothing is painted.
using System;
using System.Collections.Generic;
using Android.Content.Res;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags { AntiAlias = 1 }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public partial class Canvas : Java.Lang.Object
    {
        /// <summary>
        /// Any bitmap is taken, while Android throws IllegalStateException for an immutable one,
        /// such as BitmapFactory returns by default.
        /// </summary>
        public Canvas(Bitmap bitmap) { Bitmap = bitmap; }
        internal Bitmap Bitmap { get; private set; }

        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
        public void DrawColor(Color color) { }
        public void DrawPath(Path path, Paint paint) { }
    }

    public partial class ColorFilter : Java.Lang.Object { }

    public partial class Paint : Java.Lang.Object
    {
        public Paint() { }
        public Paint(PaintFlags flags) { Flags = flags; }

        public PaintFlags Flags { get; set; }
        public Color Color { get; set; } = Color.Black;
        public int Alpha
        {
            get { return Color.A; }
            set { Color = new Color(Color.R, Color.G, Color.B, value); }
        }
        public float StrokeWidth { get; set; }

        public void SetARGB(int a, int r, int g, int b) { Color = new Color(r, g, b, a); }

        internal ColorFilter ColorFilter { get; private set; }
        public ColorFilter SetColorFilter(ColorFilter filter) { ColorFilter = filter; return filter; }

        internal Style PaintStyle { get; private set; } = Style.Fill;
        public void SetStyle(Style style) { PaintStyle = style; }

        public enum Style { Fill = 0, Stroke = 1, FillAndStroke = 2 }
    }

    // The points of the lines drawn, in order.
    public partial class Path : Java.Lang.Object
    {
        internal readonly List<Tuple<float, float>> Points = new List<Tuple<float, float>>();

        public Path() { }
        /// <summary>
        /// A move is stored like a line point, so a path with several MoveTo calls reads as one
        /// connected run of points, where Android starts a new contour.
        /// </summary>
        public void MoveTo(float x, float y) { Points.Add(Tuple.Create(x, y)); }
        public void LineTo(float x, float y) { Points.Add(Tuple.Create(x, y)); }
        public void Reset() { Points.Clear(); }
    }

    public partial class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public partial class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Width() { return Right - Left; }
        public int Height() { return Bottom - Top; }
    }

    public partial class PorterDuff : Java.Lang.Object
    {
        public enum Mode { Clear = 0, Src = 1, Dst = 2, SrcOver = 3, DstOver = 4, SrcIn = 5, DstIn = 6, SrcOut = 7, DstOut = 8, SrcAtop = 9, DstAtop = 10, Xor = 11, Multiply = 14, Screen = 15 }
    }

    // A font: the asset file it was made from (none for the default).
    public partial class Typeface : Java.Lang.Object
    {
        Typeface(string assetPath) { AssetPath = assetPath; }
        internal string AssetPath { get; private set; }

        public static Typeface Default { get; } = new Typeface(null);

        // A font file missing from the assets is an error, as on Android.
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            if (!mgr.Exists(path)) throw new Java.Lang.RuntimeException("Font asset not found " + path);
            return new Typeface(path);
        }
    }
}
