/*
 * Shows every card of one section in a two-column RecyclerView, with the section chosen by the id
 * in the launching intent. OnCreate looks the section up, builds a FullSectionAdapter keyed by
 * that id, sets up the grid and the view pool, and pre-creates view holders for the first cards so
 * the first layout can reuse them. OnStart and content-update notifications both end in the
 * adapter's Update, which reloads the cards through GetAdapterItemList. That method also records
 * which card ids were loaded, and OnContentUpdated reads that set to skip refreshes for cards this
 * screen does not show.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Frontend.Helpers;
using Android.Support.V7.Widget;
using Android.OS;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Content.Res;
using Android.Views.Animations;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait,
        ParentActivity = typeof(MainScreenActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.MainScreenActivity")]

    public class FullSectionActivity : BaseActivity
    {
        private Section _section;

        private RecyclerView _sectionContainer;

        private FullSectionAdapter _fullSectionAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.FullSection);
            
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // A missing extra yields -1, which is passed to GetSection unchanged.
            int sectionId = Intent.GetIntExtra(Consts.SectionId, -1);
            _section = LpBackend.Instance.GetSection(sectionId);

            // The flag is false only when an offer section exists and has this section's id. In
            // every other case, including when there is no offer section, it is true.
            if(LpBackend.Instance.OfferSection != null && _section.Id == LpBackend.Instance.OfferSection.Id)
            {
                _showPointsAction = false;
            }
            else
            {
                _showPointsAction = true;
            }

            // Without this feature the action bar keeps its default title.
            if(LpBackend.Instance.IsFeatureActive("show-section-names-on-navigation-bar"))
            {
                SupportActionBar.Title = _section.HeaderText;
            }
            
            var layout = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            
            _fullSectionAdapter = new FullSectionAdapter(_section.Id);
            // Stable ids let the RecyclerView match items by id across Update calls instead of by
            // position.
            _fullSectionAdapter.HasStableIds = true;

            layout.HasFixedSize = true;
            // The pool caps are keyed by layout resource ids, so the adapter's view types are
            // those ids. Spare holders beyond 1 image-container card or 20 simple cards are
            // dropped rather than pooled.
            layout.GetRecycledViewPool().SetMaxRecycledViews(Resource.Layout.ImageContainerCard, 1);
            layout.GetRecycledViewPool().SetMaxRecycledViews(Resource.Layout.SimpleCard, 20);
            // Two spans per row; the span lookup, given the adapter, decides how many of the two
            // spans each item takes.
            var recyclerLayoutManager = new GridLayoutManager(this, 2);
            recyclerLayoutManager.SetSpanSizeLookup(new ApplicationCardsSpanSizeLookup(_fullSectionAdapter));
            layout.SetLayoutManager(recyclerLayoutManager);
            layout.AddItemDecoration(new ApplicationCardsItemDecorator(this));
            layout.SetAdapter(_fullSectionAdapter);

            // Warms the view pool: one holder is created for each of at most the first 8 cards,
            // using the type each card has on the main screen, and put into the pool before the
            // adapter binds anything. Types the adapter maps to -1 get no holder.
            var elements = LpBackend.Instance.GetFullSectionScreenCards(_section.Id).Take(8);

            foreach (var element in elements)
            {
                RecyclerView.ViewHolder viewHolder = null;
                int viewId = _fullSectionAdapter.GetViewIdByMainScreenElementType(element.GetScreenCardType(ApplicationScreenType.MainScreen));

                if (viewId != -1)
                {
                    viewHolder = _fullSectionAdapter.CreateViewHolder(layout, viewId);
                    layout.GetRecycledViewPool().PutRecycledView(viewHolder);
                }
            }

            // A null cast result means the drawable is not a bitmap. In that case, or when its
            // bitmap is 2 px tall or less, the plain status-bar colour is used instead of the
            // stretched pattern.
            BitmapDrawable bg = Resources.GetDrawable(Resource.Drawable.default_background_pattern) as BitmapDrawable;

            if(bg != null && bg.Bitmap.Height > 2)
            {
                layout.SetBackgroundResource(Resource.Drawable.default_background_pattern_stretched);
            }
            else
            {
                layout.SetBackgroundResource(Resource.Color.StatusBarColor);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The adapter is refreshed on every start, so the card list is reloaded each time the
            // screen becomes visible.
            base.OnContentUpdated(null);
            _fullSectionAdapter.Update();   
        }

        protected override void OnContentUpdated(Bundle bundle)
        {
            base.OnContentUpdated(null);      
            // Only update types 102 and 103 trigger a reload; a null bundle, or one without an
            // update type, leaves -1 and returns at once.
            int updateType = -1;
            if (bundle != null && bundle.ContainsKey(Consts.UpdateType))
                updateType = bundle.GetInt(Consts.UpdateType);

            if (updateType != 102 && updateType != 103)
                return;
            // When the bundle names a card, the reload happens only if that card is in the last
            // loaded set; a bundle with no card id always reloads.
            if (bundle != null && (bundle.ContainsKey(Consts.CardId) && !_fullSectionAdapter.LoadedCardIds.Contains(bundle.GetInt(Consts.CardId))))
                return; // card was not loaded, no need to reload content

            _fullSectionAdapter.Update();
        }

        /// <summary>
        /// Adapter for this screen: binds simple cards and section headers, loads its items from
        /// the backend for the section id given as ElementsPackId, and handles card taps.
        /// </summary>
        public class FullSectionAdapter : ApplicationCardsAdapter
        {
            /// <summary>
            /// Ids of the cards in the latest item list; replaced on each load and empty until the
            /// first one.
            /// </summary>
            private HashSet<int> _loadedCardIds;

            public FullSectionAdapter(object elementsPackId = null) : base(elementsPackId)
            {
                _loadedCardIds = new HashSet<int>();
            }

            public override ApplicationScreenType GetScreenType()
            {
                return ApplicationScreenType.FullSectionScreen;
            }

            public override void ProceedWithSimpleCardElement(AdapterViewHolder viewHolder, IMainScreenElement element)
            {
                View view = viewHolder.FindViewById<View>(Resource.Id.root);
                if (element is Card card)
                {
                    // The card id is stored as a view tag so OnClick can tell which card was
                    // tapped; the adapter itself is the click listener.
                    PopulateCardContent(viewHolder, card, SectionRowWidth, CardImageHeight);
                    view.SetTag(Resource.Id.card_id, card.Id);
                    view.SetOnClickListener(this);
                }
            }

            public override void ProceedWithSectionHeaderElement(AdapterViewHolder viewHolder, IMainScreenElement element)
            {
                BackendLibrary.Backend.ModelFolder.AbstractSection section = element as BackendLibrary.Backend.ModelFolder.AbstractSection;
                viewHolder.FindViewById<TextView>(Resource.Id.tv_section_header).Text = section.HeaderText;
                Button sectionMoreButton = viewHolder.FindViewById<Button>(Resource.Id.btn_section_more);
                // The header's more button is always hidden on this screen.
                sectionMoreButton.Visibility = ViewStates.Gone;
            }

            protected override IList<AdapterItem> GetAdapterItemList()
            {
                // ElementsPackId must be the int section id passed to the constructor; the default
                // null would fail this cast.
                List<IMainScreenElement> cardsForSection = LpBackend.Instance.GetFullSectionScreenCards((int)ElementsPackId);
                // Assigning a new set leaves any set returned earlier by LoadedCardIds as it was.
                _loadedCardIds = new HashSet<int>();
                // Only elements that are AbstractCard are recorded, so headers and other elements
                // never count as loaded.
                foreach (AbstractCard card in cardsForSection.OfType<AbstractCard>())
                {
                    _loadedCardIds.Add(card.Id);
                }

                return ConvertToAdapterItems(cardsForSection);
            }

            public override void OnClick(View v)
            {
                if (v.Id == Resource.Id.root)
                {
                    // Reads back the id tagged in ProceedWithSimpleCardElement; taps on views
                    // other than the card root are ignored.
                    LpBackend.Instance.OnClickedCardOnMainScreen(Convert.ToInt32(v.GetTag(Resource.Id.card_id).ToString()));
                }
            }

            /// <summary>
            /// Returns the live set, which OnContentUpdated checks before deciding whether to
            /// reload.
            /// </summary>
            public HashSet<int> LoadedCardIds
            {
                get { return _loadedCardIds; }
            }
        }
    }
}
