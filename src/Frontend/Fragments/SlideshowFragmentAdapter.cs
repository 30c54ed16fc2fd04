using Android.Support.V4.App;
using Android.Widget;
namespace Frontend.Fragments
{
    /// <summary>
    /// Класс - адаптер для ViewPager.
    /// </summary>
    public class SlideshowFragmentAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Pages are created by FragmentPagerAdapter through GetItem. Each call also updates the
        /// shared bottom button, so the button's state depends on which page index the pager last
        /// instantiated.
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
            // With _count = 6 the button is enabled only when page 5 (the last) is created; pages
            // 0 to 4 disable it.
            _bottomButton.Enabled = position >= _count - 1;
            return new SlideshowFragment(position);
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
