/*
 * Gives each adapter position its span count by view type: category, category-checkbox and tag
 * items take one span and every other item takes two, matching the span-index 0 and 1 margins the
 * item decorator sets for those same items.
 */
using Android.Support.V7.Widget;
using Android.Util;

namespace Frontend.Helpers
{
    public class ApplicationCardsSpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        private ApplicationCardsAdapter _adapter;

        public ApplicationCardsSpanSizeLookup(ApplicationCardsAdapter adapter)
        {
            _adapter = adapter;
        }

        public override int GetSpanSize(int position)
        {
            if (_adapter.GetItemViewType(position) == Resource.Id.byCategoriesItem ||
                _adapter.GetItemViewType(position) == Resource.Id.categoryCheckBox ||
                _adapter.GetItemViewType(position) == Resource.Id.byTagItem)
            {
                return 1;
            }

            return 2;
        }
    }
}
