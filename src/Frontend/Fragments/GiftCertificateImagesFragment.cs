/*
 * Lists the available gift certificate designs in a vertical RecyclerView and records the one the
 * user taps. The adapter builds its rows from the backend's GiftCertificateImages and loads each
 * preview at the platform preview icon size. On a tap it stores the choice on the hosting
 * GiftCertificateActivity and notifies the backend. When attached, the fragment registers itself
 * with the activity through a weak reference, so the activity can call OnContentUpdated to refresh
 * the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Helpers;
using Fragment = Android.Support.V4.App.Fragment;

namespace Frontend.Fragments
{
    public partial class GiftCertificateImagesFragment : Fragment
    {
        private RecyclerView _certificatesList;
        private CertificateImagesAdapter2 _certificateImagesAdapter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_gift_certificate_images, container, false);
            var header = rootView.FindViewById<TextView>(Resource.Id.fragment_header);
            header.Text = I18N.SELECT_GIFT_IMAGE;

            _certificatesList = rootView.FindViewById<RecyclerView>(Resource.Id.items_list);
            _certificateImagesAdapter = new CertificateImagesAdapter2((GiftCertificateActivity) Activity);
            // GetItemId supplies the stable ids, so the RecyclerView can match rows across
            // updates.
            _certificateImagesAdapter.HasStableIds = true;
            _certificatesList.HasFixedSize = true;

            var layoutManager = new LinearLayoutManager(Activity);
            _certificatesList.SetLayoutManager(layoutManager);
            _certificatesList.SetAdapter(_certificateImagesAdapter);

            return rootView;
        }

        public void OnContentUpdated()
        {
            // This works only after OnCreateView has created the adapter.
            _certificateImagesAdapter.Update(-1);
        }

        public override void OnAttach(Android.App.Activity activity)
        {
            base.OnAttach(activity);
            (activity as GiftCertificateActivity).FragmentReference = new WeakReference<GiftCertificateImagesFragment>(this);
        }

        public partial class CertificateImagesAdapter2 : UniversalRecyclerAdapter2<GiftCertificateImage>
        {
            /// <summary>
            /// Held weakly so the adapter does not keep the activity alive; taps are ignored once
            /// the activity is gone.
            /// </summary>
            private WeakReference<GiftCertificateActivity> _activityRef;
            private int _certificateImageHeight;
            private int _certificateImageWidth;

            /// <summary>
            /// Each certificate design is shown at the preview icon size.
            /// </summary>
            public CertificateImagesAdapter2(GiftCertificateActivity activity)
                : base(new Dictionary<int, int> { { Resource.Id.card_wrapper, Resource.Layout.gift_certificate_image_list_item } })
            {
                _activityRef = new WeakReference<GiftCertificateActivity>(activity);
                var previewIconSize = LpBackend.Instance.PlatformConfiguration.GetPreviewIconSize();
                _certificateImageWidth = previewIconSize.Width;
                _certificateImageHeight = previewIconSize.Height;
            }

            /// <summary>
            /// The id is 1 + Id * 10, so an image with Id 7 gets 71. A position outside the list,
            /// or a row of another type, gets -1 instead of throwing.
            /// </summary>
            public override long GetItemId(int position)
            {
                try
                {
                    var item = _items[position];
                    if (item.ItemType == Resource.Id.card_wrapper)
                        return 1 + item.DataItem.Id*10;
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                return -1;
            }

            /// <summary>
            /// Builds one row per backend image in backend order, each of the card_wrapper type
            /// that the constructor maps to the list item layout.
            /// </summary>
            protected override IList<AdapterItem> GetAdapterItemList()
            {
                var items = new List<AdapterItem>();

                foreach (var item in LpBackend.Instance.GiftCertificateImages)
                {
                    items.Add(new AdapterItem(item, Resource.Id.card_wrapper));
                }

                return items;
            }

            protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, GiftCertificateImage dataItem)
            {
                if (itemType != Resource.Id.card_wrapper)
                    return;
                var giftCertificateImageView = viewHolder.FindViewById<ImageView>(Resource.Id.gift_image_preview);
                // The image id is stored in the view's tag so OnClick can tell which design was
                // tapped.
                giftCertificateImageView.SetTag(Resource.Id.tag_view_id, dataItem.Id);
                giftCertificateImageView.SetOnClickListener(this);
                giftCertificateImageView.LayoutParameters.Height = _certificateImageHeight;
                giftCertificateImageView.LayoutParameters.Width = _certificateImageWidth;
                // The id is passed both as a number and as a string, together with the preview
                // image and the target size.
                LoadImageAsynchronously(giftCertificateImageView, dataItem.Id, viewHolder,
                    dataItem.PreviewImage.Image, dataItem.Id + "",
                    _certificateImageWidth, _certificateImageHeight);
            }

            public override void OnClick(View v)
            {
                if (v.Id == Resource.Id.gift_image_preview)
                {
                    // The tapped design is looked up again in the backend list by its tagged id;
                    // if the id is no longer there, null is stored as the selection.
                    var selectedImage = LpBackend.Instance.GiftCertificateImages.FirstOrDefault(item => item.Id == (int) v.GetTag(Resource.Id.tag_view_id));
                    GiftCertificateActivity activity = null;
                    _activityRef.TryGetTarget(out activity);
                    if (activity != null)
                    {
                        activity.SelectedCertificateImage = selectedImage;

                        LpBackend.Instance.OnClickedGiftCertificateImage(selectedImage);
                    }
                }
            }
        }
    }
}
