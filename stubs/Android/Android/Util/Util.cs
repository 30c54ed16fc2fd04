// Stand-in for Android (Android.Util): the log (written to standard error), display metrics and dimension units.
using System;

namespace Android.Util
{
    public static partial class Log
    {
        private static int Write(string level, string tag, string msg)
        {
            string line = level + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            // Returns the formatted line's character count; Android's Log methods return the
            // number of bytes written.
            return line.Length;
        }

        public static int Verbose(string tag, string msg) { return Write("V", tag, msg); }
        public static int Debug(string tag, string msg) { return Write("D", tag, msg); }
        public static int Info(string tag, string msg) { return Write("I", tag, msg); }
        public static int Warn(string tag, string msg) { return Write("W", tag, msg); }
        public static int Error(string tag, string msg) { return Write("E", tag, msg); }
    }

    public partial class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public partial class TypedValue : Java.Lang.Object
    {
        private static readonly float[] RadixMults = { 1.0f / (1 << 8), 1.0f / (1 << 15), 1.0f / (1 << 23), 1.0f / (1L << 31) };

        // A dimension in the packed form of the resource tables: mantissa, radix and unit.
        public int Data { get; set; }

        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            // A zero ScaledDensity falls back to Density here; Android does not substitute Density
            // for it.
            float scaled = metrics.ScaledDensity != 0 ? metrics.ScaledDensity : metrics.Density;
            switch (unit)
            {
                case ComplexUnitType.Px: return value;
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * scaled;
                // Pt, In and Mm use Density times 160 as the dots per inch; Android uses the
                // metrics' xdpi.
                case ComplexUnitType.Pt: return value * metrics.Density * 160f * (1.0f / 72);
                case ComplexUnitType.In: return value * metrics.Density * 160f;
                case ComplexUnitType.Mm: return value * metrics.Density * 160f * (1.0f / 25.4f);
                default: return 0;
            }
        }

        public static float ComplexToFloat(int complex)
        {
            return (complex & (0xffffff << 8)) * RadixMults[(complex >> 4) & 3];
        }

        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics)
        {
            float value = ComplexToFloat(data);
            float f = ApplyDimension((ComplexUnitType)(data & 0xf), value, metrics);
            int res = (int)(f >= 0 ? f + 0.5f : f - 0.5f);
            if (res != 0) return res;
            if (value == 0) return 0;
            return value > 0 ? 1 : -1;
        }

        // The packed form of a dimension (value with 7 fraction bits, and the unit), for attributes the
        // resources resolve (Theme.ResolveAttribute).
        internal static int ComplexFromDimension(float value, ComplexUnitType unit)
        {
            int mantissa = (int)Math.Round(value * 128) & 0xffffff;
            return (mantissa << 8) | (1 << 4) | (int)unit;
        }
    }

    public partial interface IPrinter
    {
        void Println(string x);
    }

    public partial class AndroidException : Java.Lang.Exception
    {
        public AndroidException() { }
        public AndroidException(string message) : base(message) { }
    }
}
