/*
 * Sets the spacing around each item of the card list from the item view's resource id. Half-width
 * grid items get column-aware margins, full-width cards are inset on both sides, the feedback card
 * only gets space below, and everything else gets none.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;

namespace Frontend.Helpers
{
    public class ApplicationCardsItemDecorator : RecyclerView.ItemDecoration
    {
        private int _padding;


        public ApplicationCardsItemDecorator(Context context)
        {
            // Eight density-independent pixels converted to device pixels; at a density of 2.0
            // this is 16.
            _padding = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, context.Resources.DisplayMetrics);
        }


        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            if (view.Id == Resource.Id.byCategoriesItem || view.Id == Resource.Id.byTagItem || view.Id == Resource.Id.categoryCheckBox)
            {
                int position = parent.GetChildAdapterPosition(view);
                var layoutManager = parent.GetLayoutManager() as GridLayoutManager;
                int spanIndex = layoutManager.GetSpanSizeLookup().GetSpanIndex(position, layoutManager.SpanCount);
                // The left column gets padding on both sides and the right column only on the
                // right, so the gutter between columns is one padding wide, like the outer edges.
                // Any other span index leaves outRect as it was passed in.
                if (spanIndex == 0)
                {
                    outRect.Set(_padding, 0, _padding, _padding);
                }
                if (spanIndex == 1)
                {
                    outRect.Set(0, 0, _padding, _padding);
                }
            }
            else if (view.Id == Resource.Id.point ||
                     view.Id == Resource.Id.simpleCard ||
                     view.Id == Resource.Id.searchControlView ||
                     view.Id == Resource.Id.popular ||
                     view.Id == Resource.Id.wideCard ||
                     view.Id == Resource.Id.special)
            {
                outRect.Set(_padding, 0, _padding, _padding);
            }
            else if (view.Id == Resource.Id.feedbackCard)
            {
                outRect.Set(0, 0, 0, _padding);
            }
            else
            {
                outRect.Set(0, 0, 0, 0);
            }
        }
    }
}
