#region Using Directives
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Diagnostics;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net.Http;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Support.V4.Util;


using BackendLibrary;
using BackendLibrary.LogFolder;
using Log = Android.Util.Log;
using BackendLibrary.Utils;

using Frontend.Activities;
using Frontend.Customviews;
using Frontend.Fragments;

using Path = System.IO.Path;
#endregion

namespace Frontend.Helpers
{
    /// <summary>
    /// LRU cache of decoded bitmaps keyed by image id. Capacity is in kilobytes because SizeOf
    /// reports bitmaps in KB.
    /// </summary>
    public class FastBitmapCache : Android.Support.V4.Util.LruCache
    {
        private Dictionary<int, Bitmap> _templatesForInBitmap;

        public FastBitmapCache(int size)
            : base(size)
        {
            _templatesForInBitmap = new Dictionary<int, Bitmap>();
            Log.Debug("[SZ]","FastBitmapCahe of size " + size + "kb created");
        }


        //Задаем размер картинок внутри кэша.
        //По умолчанию задается размер: количество картинок.
        protected override int SizeOf(Java.Lang.Object key, Java.Lang.Object value)
        {
            // Assumes 4 bytes per pixel, so a 1080x1920 bitmap counts as 1080*1920*4/1024 = 8100
            // KB. Non-bitmap values fall back to the base count of one per entry.
            if (value is Bitmap)
                return (value as Bitmap).Height * (value as Bitmap).Width * 4 / 1024;
            else
                return base.SizeOf(key, value);
        }

        /// <summary>
        /// The cache key is the id alone, so a bitmap decoded at one size is reused by later calls
        /// that ask for another size. Returns true on every path that doesn't throw.
        /// </summary>
        public async Task<bool> LoadBitmap(string bitmapId,
            ImageView imageView, byte[] imageBytes,
            int desiredWidth, int desiredHeight, CancellationToken ct)
        {
            var cacheBitmapId = new Java.Lang.String(bitmapId);

            // With no bytes the view is cleared, even if a bitmap for this id is cached.
            if (imageBytes == null)
            {
                imageView.SetImageDrawable(null);
                imageView.AnimateAlphaAppearance();
                return true;
            }

            var bitmap = (Bitmap)this.Get(cacheBitmapId);
            if (bitmap == null)
            {
                //Если битмап не найден делаем новый
                var bitmapFromInBitmapJob = LoadScaledDownBitmapForDisplayAsync(imageBytes, desiredWidth, desiredHeight);

                Bitmap b;
                // A failed decode is not cached, so the next call for the same id tries again.
                if ((b = await bitmapFromInBitmapJob) == null)
                {
                    LpLogger.LOG_W("Can't create image bitmap for bitmapId " + bitmapId);
                    imageView.SetImageDrawable(null);
                    imageView.AnimateAlphaAppearance();
                    return true;
                }
                
                //Кладем в кэш только новосозданный битмап.

                Put(cacheBitmapId, b);

                // The bitmap is cached before the cancellation check, so a cancelled load still
                // fills the cache. The check only stops a cancelled request from replacing the
                // view's image.
                ct.ThrowIfCancellationRequested();
                imageView.SetImageBitmap(b);
                imageView.AnimateAlphaAppearance();
                return true;
            }

            ct.ThrowIfCancellationRequested();
            imageView.SetImageBitmap(bitmap);
            imageView.AnimateAlphaAppearance();
            return true;
        }

        //Загружает и сжимает картинку в памяти до нужных размеров
        public async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync(byte[] imageBytes, int desiredWidth, int desiredHeight)
        {
            try
            {
                // If either desired dimension is 0, the image is decoded at full size.
                var options = new BitmapFactory.Options();

                //Сжимаем
                // Calculate inSampleSize
                if ((desiredHeight != 0) && (desiredWidth != 0))
                {
                    // Decode with inJustDecodeBounds=true to check dimensions
                    options.InJustDecodeBounds = true;
                    // This first pass only fills OutWidth and OutHeight and allocates no pixel
                    // memory.
                    await BitmapFactory.DecodeByteArrayAsync(imageBytes, 0, (int) imageBytes.Length, options);
                    options.InSampleSize = CalculateInSampleSize(options, desiredWidth, desiredHeight);
                }
                
                // Decode bitmap with inSampleSize set
                options.InJustDecodeBounds = false;
                return await BitmapFactory.DecodeByteArrayAsync(imageBytes, 0, (int)imageBytes.Length, options);

            }
            catch (Exception exc)
            {
                // Any failure, including null bytes, is logged and turned into a null result.
                LpLogger.LOG_W("Error in LoadScaledDownBitmapForDisplayAsync", exc);
                return null;
            }
        }

        //Рассчитывает коэффициент сжатия так, чтобы размеры картинки не стали меньше reqWidth, reqHeight
        protected int CalculateInSampleSize(BitmapFactory.Options options,
            int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            var height = options.OutHeight;
            var width = options.OutWidth;
            var inSampleSize = 1;

            // An image already within the requested size is decoded as is and never scaled up.
            if (height <= reqHeight && width <= reqWidth)
                return inSampleSize;
          

            // Calculate ratios of height and width to requested height and width
            var halfHeight = height / 2;
            // Example: a 2000x1500 image with 400x300 requested has halves of 1000x750. The factor
            // goes 1, 2, 4 and stops because 1000/4 = 250 is not above 400, so the decoded image
            // is 500x375.
            var halfWidth = width / 2;

            // Calculate the largest inSampleSize value that is a power of 2 and keeps both
            // height and width larger than the requested height and width.
            while ((halfHeight / inSampleSize) > reqHeight
                && (halfWidth / inSampleSize) > reqWidth)
            {
                // The factor stays a power of two, and both sides end up at least as large as
                // requested.
                inSampleSize *= 2;
            }

            return inSampleSize;
        }
    }
    

}
