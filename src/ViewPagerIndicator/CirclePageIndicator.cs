using Android.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace ViewPagerIndicator {
	/// <summary>
	/// One dot per page of the bound ViewPager, the current page's dot filled. Without snap the
	/// current page already moves while a page is dragged past half; with snap only once it is
	/// selected. Page events are forwarded to the listener given through SetOnPageChangeListener.
	/// </summary>
	public class CirclePageIndicator : View, PageIndicator {
		ViewPager _viewPager;
		ViewPager.IOnPageChangeListener _listener;
		int _currentPage;
		bool _snap;

		public CirclePageIndicator(Context context) : base(context) {
		}

		public CirclePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs) {
		}

		public void SetSnap(bool snap) {
			_snap = snap;
		}

		public void SetViewPager(ViewPager view) {
			if (_viewPager == view) {
				return;
			}
			_viewPager = view;
			_viewPager.AddOnPageChangeListener(this);
			_currentPage = _viewPager.CurrentItem;
		}

		public void SetViewPager(ViewPager view, int initialPosition) {
			SetViewPager(view);
			SetCurrentItem(initialPosition);
		}

		public void SetCurrentItem(int item) {
			_viewPager.CurrentItem = item;
			_currentPage = item;
		}

		public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener) {
			_listener = listener;
		}

		public void NotifyDataSetChanged() {
			_currentPage = _viewPager.CurrentItem;
		}

		public void OnPageScrollStateChanged(int state) {
			if (_listener != null) {
				_listener.OnPageScrollStateChanged(state);
			}
		}

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) {
			if (!_snap) {
				_currentPage = positionOffset > 0.5f ? position + 1 : position;
			}
			if (_listener != null) {
				_listener.OnPageScrolled(position, positionOffset, positionOffsetPixels);
			}
		}

		public void OnPageSelected(int position) {
			_currentPage = position;
			if (_listener != null) {
				_listener.OnPageSelected(position);
			}
		}
	}
}
