// Stand-in for Android (Android.Widget: ImageView, ProgressBar, DatePicker, TimePicker, Toast): views that
// hold what they were given (the last image, the progress, the date); a shown toast is recorded for the
// device to print.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ImageView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal override void ContentSize(out int width, out int height)
        {
            base.ContentSize(out width, out height);
            // Only a BitmapDrawable with a bitmap adds its pixel size. Android's ImageView
            // measures any drawable by its intrinsic size.
            var bitmap = Drawable as BitmapDrawable;
            if (bitmap != null && bitmap.Bitmap != null) { width += bitmap.Bitmap.Width; height += bitmap.Bitmap.Height; }
        }

        // The image shown: the last drawable, bitmap or resource set.
        public Drawable Drawable { get; private set; }

        public virtual void SetImageDrawable(Drawable drawable) { Drawable = drawable; }
        public virtual void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new BitmapDrawable(bm); }
        public virtual void SetImageResource(int resId) { Drawable = resId == 0 ? null : Resources.GetDrawable(resId); }

        /// <summary>
        /// Stored only: nothing is drawn, and the scale type does not change the measured size.
        /// </summary>
        internal ScaleType ImageScaleType { get; private set; } = ScaleType.FitCenter;
        public void SetScaleType(ScaleType scaleType) { ImageScaleType = scaleType; }

        public enum ScaleType { Matrix = 0, FitXy = 1, FitStart = 2, FitCenter = 3, FitEnd = 4, Center = 5, CenterCrop = 6, CenterInside = 7 }
    }

    public partial class ProgressBar : View
    {
        int _progress;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ProgressBar(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal override void ReadAttributes(IAttributeSet attrs)
        {
            base.ReadAttributes(attrs);
            var max = Attr(attrs, "max");
            if (max != null) Max = int.Parse(max);
            var progress = Attr(attrs, "progress");
            if (progress != null) Progress = int.Parse(progress);
            Indeterminate = Attr(attrs, "indeterminate") == "true";
        }

        /// <summary>
        /// Lowering Max leaves a larger Progress as it was, whereas Android's setMax pulls the
        /// progress down to the new max.
        /// </summary>
        public int Max { get; set; } = 100;
        public int Progress
        {
            get { return _progress; }
            set { _progress = Math.Max(0, Math.Min(value, Max)); }
        }
        public bool Indeterminate { get; set; }
    }

    public partial class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { var now = DateTime.Now; UpdateDate(now.Year, now.Month - 1, now.Day); }
        public DatePicker(Context context, IAttributeSet attrs) : this(context) { }

        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }

        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
    }

    public partial class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { var now = DateTime.Now; Hour = now.Hour; Minute = now.Minute; }
        public TimePicker(Context context, IAttributeSet attrs) : this(context) { }

        public int Hour { get; set; }
        public int Minute { get; set; }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public partial class Toast : Java.Lang.Object
    {
        // The text of every toast shown, in order (the device prints and clears them).
        public static readonly List<string> Shown = new List<string>();

        Toast(Context context, string text) { Context = context; Text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(context, text) { Duration = duration };
        }

        internal Context Context { get; private set; }
        internal string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public GravityFlags Gravity { get; private set; }
        public int XOffset { get; private set; }
        public int YOffset { get; private set; }

        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { Gravity = gravity; XOffset = xOffset; YOffset = yOffset; }

        public void Show() { lock (Shown) Shown.Add(Text); }
    }
}
