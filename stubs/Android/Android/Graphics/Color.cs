// Stand-in for Android (Android.Graphics.Color): an ARGB colour value, as Xamarin's struct.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public partial struct Color : IEquatable<Color>
    {
        readonly int _argb;

        public Color(int argb) { _argb = argb; }
        public Color(byte r, byte g, byte b) : this(r, g, b, (byte)255) { }
        public Color(byte r, byte g, byte b, byte a) { _argb = (a << 24) | (r << 16) | (g << 8) | b; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { _argb = ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff); }

        public byte A { get { return (byte)(_argb >> 24); } }
        public byte R { get { return (byte)(_argb >> 16); } }
        public byte G { get { return (byte)(_argb >> 8); } }
        public byte B { get { return (byte)_argb; } }

        public int ToArgb() { return _argb; }

        public static Color Argb(int alpha, int red, int green, int blue) { return new Color(red, green, blue, alpha); }
        public static Color Rgb(int red, int green, int blue) { return new Color(red, green, blue); }

        // "#RRGGBB" or "#AARRGGBB" (Android's parseColor; also the short "#RGB"/"#ARGB" that resource files allow).
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red" or "gray", which Android's parseColor accepts, throw
            // here; only the hex forms parse.
            if (colorString == null || !colorString.StartsWith("#"))
                throw new Java.Lang.RuntimeException("IllegalArgumentException: Unknown color " + colorString);
            var hex = colorString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var full = "";
                foreach (var c in hex) full += new string(c, 2);
                hex = full;
            }
            uint value;
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                throw new Java.Lang.RuntimeException("IllegalArgumentException: Unknown color " + colorString);
            if (hex.Length == 6) value |= 0xff000000;
            return new Color(unchecked((int)value));
        }

        public static Color Black { get { return new Color(unchecked((int)0xff000000)); } }
        public static Color White { get { return new Color(unchecked((int)0xffffffff)); } }
        public static Color Gray { get { return new Color(unchecked((int)0xff888888)); } }
        public static Color Red { get { return new Color(unchecked((int)0xffff0000)); } }
        public static Color Transparent { get { return new Color(0); } }

        public static implicit operator int(Color color) { return color._argb; }
        public static bool operator ==(Color left, Color right) { return left._argb == right._argb; }
        public static bool operator !=(Color left, Color right) { return left._argb != right._argb; }
        public bool Equals(Color other) { return _argb == other._argb; }
        public override bool Equals(object obj) { return obj is Color && Equals((Color)obj); }
        public override int GetHashCode() { return _argb; }
        public override string ToString() { return "#" + _argb.ToString("X8"); }
    }
}
