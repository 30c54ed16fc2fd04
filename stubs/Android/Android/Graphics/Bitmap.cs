// Stand-in for Android (Android.Graphics.Bitmap and BitmapFactory): a bitmap is its size and its pixels
// (ARGB ints). Compress writes a real PNG; BitmapFactory reads the size of PNG, JPEG and GIF data and the
// pixels of plain 8-bit PNGs (the kind Compress writes), so what the app draws can be read back.
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Android.Content.Res;

namespace Android.Graphics
{
    public sealed partial class Bitmap : Java.Lang.Object
    {
        readonly int[] _pixels;

        Bitmap(int width, int height, Config config, int[] pixels)
        {
            Width = width;
            Height = height;
            BitmapConfig = config;
            _pixels = pixels ?? new int[width * height];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        internal Config BitmapConfig { get; private set; }
        public bool IsRecycled { get; private set; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new Java.Lang.RuntimeException("IllegalArgumentException: width and height must be > 0");
            return new Bitmap(width, height, config, null);
        }

        internal static Bitmap Create(int width, int height, int[] pixels) { return new Bitmap(width, height, Config.Argb8888, pixels); }

        /// <summary>
        /// Only sets the flag, so the pixels stay readable and writable. Android frees them, and
        /// GetPixel, SetPixel or Compress on a recycled bitmap then throws IllegalStateException.
        /// </summary>
        public void Recycle() { IsRecycled = true; }

        public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (int row = 0; row < height; row++)
                for (int col = 0; col < width; col++)
                    SetPixel(x + col, y + row, pixels[offset + row * stride + col]);
        }

        /// <summary>
        /// There is no range check here. Android throws IllegalArgumentException for a point
        /// outside the bitmap; here an x past the row end writes into the next row, and only a
        /// point beyond the whole array throws. Android keeps Rgb565 colours in 5, 6 and 5 bits and
        /// Argb4444 in 4 bits per channel, but here every config keeps full 8-bit channels, and
        /// Rgb565 only forces alpha to 255.
        /// </summary>
        public void SetPixel(int x, int y, int color)
        {
            // An Rgb565 bitmap has no alpha: its pixels are opaque.
            _pixels[y * Width + x] = BitmapConfig == Config.Rgb565 ? color | unchecked((int)0xff000000) : color;
        }

        public int GetPixel(int x, int y) { return BitmapConfig == Config.Rgb565 ? _pixels[y * Width + x] | unchecked((int)0xff000000) : _pixels[y * Width + x]; }

        // Writes the bitmap as a PNG (8-bit RGBA); other formats are not encoded.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // JPEG and WEBP give false here, while Android encodes both and uses quality as their
            // compression level.
            if (format != CompressFormat.Png) return false;
            var raw = new byte[Height * (1 + Width * 4)];
            int i = 0;
            for (int y = 0; y < Height; y++)
            {
                raw[i++] = 0;
                for (int x = 0; x < Width; x++)
                {
                    int c = GetPixel(x, y);
                    raw[i++] = (byte)(c >> 16); raw[i++] = (byte)(c >> 8); raw[i++] = (byte)c; raw[i++] = (byte)(c >> 24);
                }
            }
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            var ihdr = new byte[13];
            Png.PutInt(ihdr, 0, Width); Png.PutInt(ihdr, 4, Height);
            ihdr[8] = 8; ihdr[9] = 6;
            stream.Write(Png.Signature, 0, Png.Signature.Length);
            Png.WriteChunk(stream, "IHDR", ihdr);
            Png.WriteChunk(stream, "IDAT", idat.ToArray());
            Png.WriteChunk(stream, "IEND", new byte[0]);
            stream.Flush();
            return true;
        }

        public enum Config { Alpha8 = 1, Rgb565 = 3, Argb4444 = 4, Argb8888 = 5 }
        public enum CompressFormat { Jpeg = 0, Png = 1, Webp = 2 }
    }

    public static partial class BitmapFactory
    {
        public partial class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public Bitmap.Config InPreferredConfig { get; set; } = Bitmap.Config.Argb8888;
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) { return DecodeByteArray(data, offset, length, null); }

        // Null when the data is no image it knows (or only the bounds were asked for).
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            int width, height;
            int[] pixels;
            // Only PNG, GIF and JPEG are recognised. Other formats that Android decodes, such as
            // WEBP and BMP, give null here.
            if (!Png.Decode(data, offset, length, out width, out height, out pixels) && !OtherSize(data, offset, length, out width, out height))
            {
                if (opts != null) { opts.OutWidth = -1; opts.OutHeight = -1; }
                return null;
            }
            // Any sample size of 2 or more divides the size as given, but Android rounds it down
            // to a power of two. A sample of 3 on a 300-pixel-wide image gives 100 here, where
            // Android would use 2 and give 150.
            int sample = opts == null || opts.InSampleSize < 1 ? 1 : opts.InSampleSize;
            int w = Math.Max(1, width / sample), h = Math.Max(1, height / sample);
            if (opts != null) { opts.OutWidth = w; opts.OutHeight = h; }
            if (opts != null && opts.InJustDecodeBounds) return null;
            var result = new int[w * h];
            // Pixels are read only from 8-bit non-interlaced PNGs. A JPEG, a GIF or any other PNG
            // gives a bitmap of the right size whose pixels are all 0 (transparent black), where
            // Android would decode the image.
            if (pixels != null)
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        result[y * w + x] = pixels[y * sample * width + x * sample];
            return Bitmap.Create(w, h, result);
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts)
        {
            return Task.Run(() => DecodeByteArray(data, offset, length, opts));
        }

        // The image file of a drawable resource; null when there is none or it is no image.
        public static Bitmap DecodeResource(Resources res, int id)
        {
            var bytes = res.ReadImage(id);
            // The bitmap keeps the file's size here, while Android by default scales a drawable
            // resource to the screen density.
            return bytes == null ? null : DecodeByteArray(bytes, 0, bytes.Length);
        }

        // The size of JPEG and GIF data.
        static bool OtherSize(byte[] d, int offset, int length, out int width, out int height)
        {
            width = height = 0;
            int end = offset + length;
            if (length > 10 && d[offset] == 'G' && d[offset + 1] == 'I' && d[offset + 2] == 'F')
            {
                width = d[offset + 6] | d[offset + 7] << 8;
                height = d[offset + 8] | d[offset + 9] << 8;
                return true;
            }
            if (length > 4 && d[offset] == 0xFF && d[offset + 1] == 0xD8)
            {
                int i = offset + 2;
                while (i + 9 < end && d[i] == 0xFF)
                {
                    int marker = d[i + 1];
                    int size = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = d[i + 5] << 8 | d[i + 6];
                        width = d[i + 7] << 8 | d[i + 8];
                        return true;
                    }
                    i += 2 + size;
                }
            }
            return false;
        }
    }

    // PNG chunks; pixels of non-interlaced 8-bit grey, RGB, palette, grey+alpha and RGBA images.
    internal static class Png
    {
        public static readonly byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        static readonly uint[] CrcTable = MakeCrcTable();

        static uint[] MakeCrcTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        public static void PutInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static int GetInt(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        public static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = CrcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (var b in data) crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            var tail = new byte[4];
            PutInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
        }

        // False when the data is no PNG; pixels null when the PNG is of a kind not read here.
        public static bool Decode(byte[] d, int offset, int length, out int width, out int height, out int[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (length < 24) return false;
            for (int i = 0; i < 8; i++) if (d[offset + i] != Signature[i]) return false;
            width = GetInt(d, offset + 16);
            height = GetInt(d, offset + 20);
            int depth = d[offset + 24], type = d[offset + 25], interlace = d[offset + 28];
            if (depth != 8 || interlace != 0) return true;
            byte[] palette = null, alpha = null;
            var idat = new MemoryStream();
            int at = offset + 8, end = offset + length;
            while (at + 8 <= end)
            {
                int size = GetInt(d, at);
                string kind = System.Text.Encoding.ASCII.GetString(d, at + 4, 4);
                if (at + 12 + size > end) break;
                if (kind == "PLTE") { palette = new byte[size]; Array.Copy(d, at + 8, palette, 0, size); }
                else if (kind == "tRNS") { alpha = new byte[size]; Array.Copy(d, at + 8, alpha, 0, size); }
                else if (kind == "IDAT") idat.Write(d, at + 8, size);
                else if (kind == "IEND") break;
                at += 12 + size;
            }
            int channels = type == 0 ? 1 : type == 2 ? 3 : type == 3 ? 1 : type == 4 ? 2 : type == 6 ? 4 : 0;
            if (channels == 0 || (type == 3 && palette == null)) return true;
            int stride = width * channels;
            var raw = new byte[height * (stride + 1)];
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                int read = 0, n;
                while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) read += n;
            }
            var prev = new byte[stride];
            var cur = new byte[stride];
            pixels = new int[width * height];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= channels ? cur[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
                    int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
                    cur[i] = (byte)(cur[i] + add);
                }
                for (int x = 0; x < width; x++)
                {
                    int p = x * channels, r, g, bl, al = 255;
                    switch (type)
                    {
                        case 0: r = g = bl = cur[p]; break;
                        case 4: r = g = bl = cur[p]; al = cur[p + 1]; break;
                        case 3:
                            int idx = cur[p];
                            r = palette[idx * 3]; g = palette[idx * 3 + 1]; bl = palette[idx * 3 + 2];
                            if (alpha != null && idx < alpha.Length) al = alpha[idx];
                            break;
                        case 2: r = cur[p]; g = cur[p + 1]; bl = cur[p + 2]; break;
                        default: r = cur[p]; g = cur[p + 1]; bl = cur[p + 2]; al = cur[p + 3]; break;
                    }
                    pixels[y * width + x] = al << 24 | r << 16 | g << 8 | bl;
                }
                var t = prev; prev = cur; cur = t;
            }
            return true;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
