/*
 * Shows one full-screen, center-cropped image chosen by an index from 0 to 5. The index is kept
 * across recreation through the saved instance state. The view is built in code as a
 * RelativeLayout holding a single ImageView.
 */
using Android.Support.V4.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Frontend.Fragments
{
    internal class SlideshowFragment : Android.Support.V4.App.Fragment
    {
        int _index;

        /// <summary>
        /// Used when the platform recreates the fragment; _index then stays 0 unless OnCreateView
        /// finds a saved value.
        /// </summary>
        public SlideshowFragment()
        {
        }

        public SlideshowFragment(int index)
        {
            _index = index;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A saved index overrides the one from the constructor, so a recreated page shows the
            // same image instead of index 0's.
            if (savedInstanceState != null && savedInstanceState.ContainsKey("SLIDESHOW_FRAGMENT_ELEMENT_ID"))
            {
                _index = savedInstanceState.GetInt("SLIDESHOW_FRAGMENT_ELEMENT_ID");
            }

            RelativeLayout mainLayout = new RelativeLayout(Activity);
            mainLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            mainLayout.SetGravity(GravityFlags.Center);

            ImageView imageView = new ImageView(Activity);
            imageView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            imageView.SetScaleType(ImageView.ScaleType.CenterCrop);

            // An index outside 0 to 5 matches no case and leaves the ImageView without a drawable.
            switch (_index)
            {
                case 0: imageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.rnick));
                    break;
                case 1: imageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.salat));
                    break;
                case 2: imageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.shef));
                    break;
                case 3: imageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.restmeb));
                    break;
                case 4: imageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.teffi));
                    break;
                case 5: imageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.konditer));
                    break;
            }
            mainLayout.AddView(imageView);
            return mainLayout;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Written under the same key that OnCreateView checks when it restores.
            outState.PutInt("SLIDESHOW_FRAGMENT_ELEMENT_ID", _index);
        }
    }
}
