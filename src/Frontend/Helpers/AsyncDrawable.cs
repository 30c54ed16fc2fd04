/*
 * Placeholder drawable that remembers which BitmapWorkerTask is loading the image for its
 * ImageView. The reference is weak, so the getter returns null once that task has been collected,
 * and a finishing task compares itself with it.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;

namespace Frontend.Helpers
{
    class AsyncDrawable : ColorDrawable
    {
        private WeakReference<BitmapWorkerTask> _bitmapWorkerTaskReference;

        public AsyncDrawable(Color placeholderColor, BitmapWorkerTask bitmapWorkerTask)
        {
            _bitmapWorkerTaskReference = new WeakReference<BitmapWorkerTask>(bitmapWorkerTask);
        }

        public BitmapWorkerTask BitmapWorkerTask
        {
            get
            {
                BitmapWorkerTask result;
                _bitmapWorkerTaskReference.TryGetTarget(out result);
                return result;
            }
        }
    }
}
