/*
 * Decodes an image from a byte array at a reduced size on a background task and, when done, puts
 * the bitmap into the shared cache and onto the target ImageView. The view is held weakly and
 * should carry an AsyncDrawable pointing back to the task that serves it; OnPostExecute checks
 * that pointer so only the latest request for a view takes effect. Execute starts the work, and
 * Cancel marks its result to be dropped.
 */
using System;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace Frontend.Helpers
{
    public class BitmapWorkerTask
    {
        private WeakReference<ImageView> _imageViewReference;
        private byte[] _imageBytes;
        private FastBitmapCache fastBitmapCache;
        private Java.Lang.String cacheBitmapId;
        private Task<Bitmap> _task;

        private int _desiredWidth;
        private int _desiredHeight;

        public bool IsCancelled { get; set; }


        public BitmapWorkerTask(ImageView imageView, byte[] imageBytes, FastBitmapCache fastBitmapCache, Java.Lang.String cacheBitmapId,
                                int desiredWidth, int desiredHeight)
        {
            _imageViewReference = new WeakReference<ImageView>(imageView);
            _imageBytes = imageBytes;
            this.fastBitmapCache = fastBitmapCache;
            this.cacheBitmapId = cacheBitmapId;
            _desiredWidth = desiredWidth;
            _desiredHeight = desiredHeight;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or see decoding errors, and control
        /// returns to them at the first await.
        /// </summary>
        public async void Execute()
        {
            _task = LoadScaledDownBitmapForDisplayAsync();
            var result = await _task;
            OnPostExecute(result);
        }

        public async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync()
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            BitmapFactory.Options options = new BitmapFactory.Options();
            // With InJustDecodeBounds set, the decoder only fills OutWidth and OutHeight and
            // returns no bitmap, so the first call just measures the image.
            options.InJustDecodeBounds = true;
            await BitmapFactory.DecodeByteArrayAsync(_imageBytes, 0, _imageBytes.Length, options);

            // Calculate inSampleSize
            options.InSampleSize = LpFrontend.CalculateInSampleSize(options, _desiredWidth, _desiredHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            // The real decode is subsampled by InSampleSize: a value of 4 gives a quarter of the
            // width and height and a sixteenth of the pixels.
            return await BitmapFactory.DecodeByteArrayAsync(_imageBytes, 0, _imageBytes.Length, options);
        }

        protected void OnPostExecute(Bitmap bitmap)
        {
            // Cancelling does not stop the decode; the finished bitmap is dropped here and handled
            // like a failed one.
            if(IsCancelled)
            {
                bitmap = null;
            }
            if(_imageViewReference == null)
                return;
            ImageView imageView;
            _imageViewReference.TryGetTarget(out imageView);
            if(imageView == null)
                return;

            if (bitmap != null)
            {
                BitmapWorkerTask bitmapWorkerTask = GetBitmapWorkerTask(imageView);
                // A recycled view may by now belong to a newer task; only the task its
                // AsyncDrawable still references may cache and show the result.
                if (this == bitmapWorkerTask)
                {
                    fastBitmapCache.Put(cacheBitmapId, bitmap);
                    imageView.SetImageBitmap(bitmap);
                }
            }
            else if (this == GetBitmapWorkerTask(imageView))
            {
                // Clears the view after a failed or cancelled load, again only if this task is
                // still the current one.
                imageView.SetImageDrawable(null);
            }
        }

        private static BitmapWorkerTask GetBitmapWorkerTask(ImageView imageView)
        {
            if (imageView != null)
            {
                AsyncDrawable asyncDrawable = imageView.Drawable as AsyncDrawable;
                if (asyncDrawable != null)
                {
                    return asyncDrawable.BitmapWorkerTask;
                }
            }
            return null;
        }

        public byte[] ImageBytes
        {
            get
            { 
                return _imageBytes;
            }
            set
            {
                _imageBytes = value;
            }
        }

		/// <summary>
		/// Only sets the flag; a task that has already completed is also disposed.
		/// </summary>
		public void Cancel(bool cancel)
		{
			IsCancelled = cancel;
			if (_task != null && _task.IsCompleted)
				_task.Dispose();
		}
    }
}
