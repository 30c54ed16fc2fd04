using System;

using Android.Content;
using Android.Util;
using Android.Runtime;
using Android.Graphics;
using Android.Views;

namespace Frontend.Customviews
{
    // Custom View class for drawing background around points card icon
    internal class PointsBackground : View
    {
        private Paint mPaint;
        private Path mPath;

        protected PointsBackground(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init ();
        }

        public PointsBackground(Context context) : base(context)
        {
            Init ();
        }

        public PointsBackground(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init ();
        }

        public PointsBackground(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init ();
        }

        private void Init() {
            mPaint = new Paint ();
            mPaint.SetStyle (Paint.Style.Fill);
            mPath = new Path ();
        }

        /// <summary>
        /// Fills a shield shape: straight sides with a point at the bottom centre.
        /// </summary>
        protected override void OnDraw(Canvas canvas) {
            base.OnDraw (canvas);

            mPaint.Color = Context.Resources.GetColor (Resource.Color.lp_color_main);
            mPaint.StrokeWidth = 0;

            // The path is reset and rebuilt on every draw.
            mPath.Reset ();
            mPath.MoveTo (0, 0);
            // A quarter of the width is cut off at the bottom, unless Height is no larger than
            // that, in which case a plain rectangle is drawn. For example, width 100 and Height
            // 200 give side lines ending at y = 175 and a point at (50, 200).
            int chamferHeight = this.Height <= this.Width / 4 ? 0 : this.Width / 4;
            int rightDiagonalMinusY = this.Height - chamferHeight;
            mPath.LineTo (0, rightDiagonalMinusY);
            mPath.LineTo(Width / 2, Height);
            mPath.LineTo(Width, rightDiagonalMinusY);
            mPath.LineTo (Width, 0);
            mPath.LineTo (0, 0);
            canvas.DrawPath (mPath, mPaint);
        }
    }
}
