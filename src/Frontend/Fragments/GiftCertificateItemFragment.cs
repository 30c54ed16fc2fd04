/*
 * Lists the available gift certificates in a vertical RecyclerView with name, description and
 * price, and records the one the user taps. The rows come from the backend's GiftCertificateItems.
 * A tap stores the certificate on the hosting GiftCertificateActivity and passes it to the backend
 * along with the image chosen earlier on that activity.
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
    public partial class GiftCertificateItemFragment : Fragment
    {
        private RecyclerView _certificateGiftsList;
        private CertificateGiftsAdapter2 _certificateGiftsAdapter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_gift_certificate_items, container, false);
            var header = rootView.FindViewById<TextView>(Resource.Id.fragment_header);
            header.Text = I18N.SELECT_GIFT_CERTIFICATE;

            _certificateGiftsList = rootView.FindViewById<RecyclerView>(Resource.Id.items_list);
            // The cast requires GiftCertificateActivity to host the fragment.
            _certificateGiftsAdapter = new CertificateGiftsAdapter2((GiftCertificateActivity) Activity);
            // GetItemId supplies the stable ids, so rows keep their identity across updates.
            _certificateGiftsAdapter.HasStableIds = true;
            _certificateGiftsList.HasFixedSize = true;

            var layoutManager = new LinearLayoutManager(Activity);
            _certificateGiftsList.SetLayoutManager(layoutManager);
            _certificateGiftsList.SetAdapter(_certificateGiftsAdapter);

            return rootView;
        }

        public partial class CertificateGiftsAdapter2 : UniversalRecyclerAdapter2<GiftCertificateItem>
        {
            /// <summary>
            /// Held weakly so the adapter does not keep the activity alive; taps are ignored once
            /// the activity has been collected.
            /// </summary>
            private WeakReference<GiftCertificateActivity> _activityRef;

            public CertificateGiftsAdapter2(GiftCertificateActivity activity)
                : base(new Dictionary<int, int> { { Resource.Id.card_wrapper, Resource.Layout.gift_certificate_gift_list_item } })
            {
                _activityRef = new WeakReference<GiftCertificateActivity>(activity);
            }


            /// <summary>
            /// A certificate with Id 3 gets 1 + 3 * 10 = 31. A position out of range, or a row of
            /// another type, gives -1.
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
            /// Builds one card_wrapper row per backend certificate, in backend order.
            /// </summary>
            protected override IList<AdapterItem> GetAdapterItemList()
            {
                var items = new List<AdapterItem>();

                foreach (var item in LpBackend.Instance.GiftCertificateItems)
                {
                    items.Add(new AdapterItem(item, Resource.Id.card_wrapper));
                }

                return items;
            }

            protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType,
                GiftCertificateItem dataItem)
            {
                // Rows of any other type are left untouched.
                if (itemType != Resource.Id.card_wrapper)
                    return;
                var rootView = viewHolder.FindViewById<View>(Resource.Id.item_layout);
                var giftCertificateName = viewHolder.FindViewById<TextView>(Resource.Id.gift_certificate_name);
                var giftCertificateIngredients = viewHolder.FindViewById<TextView>(Resource.Id.gift_certificate_ingredients);
                var giftCertificatePrice = viewHolder.FindViewById<TextView>(Resource.Id.gift_price);
                // The whole row is the click target and carries the certificate id in its tag for
                // OnClick.
                rootView.SetOnClickListener(this);
                rootView.SetTag(Resource.Id.tag_view_id, dataItem.Id);
                giftCertificateName.Text = dataItem.Name;
                giftCertificateIngredients.Text = dataItem.Description;
                giftCertificatePrice.Text = dataItem.GetPriceToShow();
            }

            public override void OnClick(View v)
            {
                // Only taps on the row layout set up in ProceedWithItem are handled.
                if (v.Id == Resource.Id.item_layout)
                {
                    // The id is looked up in the current backend list; a missing id gives null as
                    // the selected certificate.
                    var selectedItem = LpBackend.Instance.GiftCertificateItems.FirstOrDefault(item => item.Id == (int) v.GetTag(Resource.Id.tag_view_id));
                    GiftCertificateActivity activity = null;
                    _activityRef.TryGetTarget(out activity);
                    if (activity != null)
                    {
                        activity.SelectedCertificateGift = selectedItem;

                        // The image selection can still be null here if no image has been chosen
                        // yet; it is passed as it stands.
                        LpBackend.Instance.OnClickedGiftCertificateItem(activity.SelectedCertificateGift, activity.SelectedCertificateImage);
                    }
                }
            }
        }
    }
}
