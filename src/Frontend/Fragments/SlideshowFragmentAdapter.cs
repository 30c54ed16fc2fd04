using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
namespace Frontend.Fragments
{
    /// <summary>
    /// Класс - адаптер для ViewPager.
    /// </summary>
    public class SlideshowFragmentAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Pages are created by FragmentPagerAdapter through GetItem. The shared bottom button is
        /// updated in SetPrimaryItem, so the button's state depends on which page index is currently
        /// shown.
        /// </summary>
        private readonly Button _bottomButton;
        private int _count;
        /// <summary>Конструктор.</summary>
        public SlideshowFragmentAdapter(FragmentManager fm, Button bottomButton) : base(fm)
        {
            _bottomButton = bottomButton;
            _count = 6;
        }
        /// <summary>
        /// Возвращает новый фрагмент для указанной позиции.
        /// </summary>
        /// <param name="position">Позиция.</param>
        /// <returns>Фрагмент.</returns>
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return new SlideshowFragment(position);
        }
        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            base.SetPrimaryItem(container, position, @object);
            // With _count = 6 the button is enabled only when page 5 (the last) is shown; pages
            // 0 to 4 disable it.
            _bottomButton.Enabled = position >= _count - 1;
        }
        /// <summary>
        /// Количество страниц.
        /// </summary>
        public override int Count
        {
            get
            {
                return _count;
            }
        }
    }
}
