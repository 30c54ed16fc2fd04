/*
 * Draws a filled, anti-aliased circle that fits the drawable's bounds. OnBoundsChange caches the
 * width and height, and Draw centers the circle in that size with a radius of half the shorter
 * side.
 */
using System;

using Android.Graphics;
using Android.Graphics.Drawables;
using BackendLibrary.Backend.Blackbox;

namespace Utils.Customdrawables
{
  class AdaptiveCircleDrawable : Drawable
  {
	private Paint _mPaint = new Paint( PaintFlags.AntiAlias );
    private int _width;
    private int _height;

	public override void Draw(Canvas canvas)
	{
      // Integer division applies here: bounds of 101x60 give center (50, 30) and radius 30. Before
      // any bounds are set, all three values are 0.
      canvas.DrawCircle( _width / 2, _height / 2, Math.Min( _width / 2, _height / 2 ), _mPaint );
	}

	public override void SetAlpha(int alpha)
	{
	  _mPaint.Alpha = alpha;
	}

	public override void SetColorFilter(ColorFilter cf)
	{
	  _mPaint.SetColorFilter(cf);
	}

	public override int Opacity { get { return 0; } }

    protected override void OnBoundsChange( Rect bounds )
    {
      base.OnBoundsChange( bounds );
      _width = bounds.Width();
      _height = bounds.Height();
    }

    protected Paint MPaint { get { return _mPaint; } }
  }
}
