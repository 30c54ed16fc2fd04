/*
 * Fills the main screen's list for the card adapter base: a feedback prompt, special, wide and
 * simple cards, section headers and child sections, each bound by its own ProceedWith override.
 * The elements come from the backend singleton whenever the item list is rebuilt, and the ids of
 * the card elements are kept in a set. Binding stores the card or section id as a tag on the
 * clickable view and registers the adapter as its listener; OnClick reads that tag back and tells
 * the backend which card or section was tapped. Images go through the inherited asynchronous
 * loader, with keys built from id and version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.UserInterface;
using Android.Support.Design.Widget;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using TorriDor.BackendLibrary.UserInterface;
using Backend = BackendLibrary.Backend;

namespace Frontend.Helpers
{
	public class MainScreenAdapter : ApplicationCardsAdapter
	{
        private int _feedbackPoints;

		/// <summary>
		/// Ids of the cards in the latest element list. GetAdapterItemList replaces the set on each
		/// reload rather than clearing it, so a reference taken earlier from LoadedCardIds keeps
		/// the old ids.
		/// </summary>
		private HashSet<int> _loadedCardIds;

		public MainScreenAdapter() : base(null)
		{
			_loadedCardIds = new HashSet<int>();
		}

		public override ApplicationScreenType GetScreenType()
		{
			return ApplicationScreenType.MainScreen;
		}

		protected override IList<AdapterItem> GetAdapterItemList()
		{
			// Fetches the elements afresh from the backend each time; only card elements
			// contribute ids, and sections and messages are skipped.
			List<IMainScreenElement> elements = LpBackend.Instance.GetMainScreenCards();
			_loadedCardIds = new HashSet<int>();
			foreach (Backend.ModelFolder.AbstractCard card in elements.OfType<Backend.ModelFolder.AbstractCard>())
			{
				_loadedCardIds.Add(card.Id);
			}
			return ConvertToAdapterItems(elements);
		}

		public override void ProceedWithImageElement(AdapterViewHolder viewHolder, 
		                                             IMainScreenElement dataItem)
		{
		}

		public override void ProceedWithFeedbackElement(AdapterViewHolder viewHolder, 
		                                                IMainScreenElement element)
		{
			// Any other element type is logged as an error and the row is left unbound.
			var feedbackMessage = element as FeedbackMessageCard;

		    if(feedbackMessage == null)
		    {
                LpLogger.LOG_E("ProceedWithFeedbackMessage - element is not FeedbackMessage. element=" + element
		                , null, null);
		        return;
		    }

            var messageTextView = viewHolder.FindViewById<TextView>(Resource.Id.feedback_message);
			messageTextView.Text = feedbackMessage.MessageText;

            TextView notThisTime = viewHolder.FindViewById<TextView>(Resource.Id.not_this_time);
			notThisTime.Text = I18N.LEAVE_FEEDBACK_NOT_THIS_TIME.ToUpper();
			// Removing before adding keeps a recycled view from collecting one handler per bind,
			// which would send the dismissal several times.
			notThisTime.Click -= OnNotThisTimeClick;
			notThisTime.Click += OnNotThisTimeClick;

			CustomRatingLayout rating = viewHolder.FindViewById<CustomRatingLayout>(Resource.Id.smileBar);
		    // The rating handler is attached only once per layout; it opens the full feedback form
		    // with the chosen rating and then resets the bar to zero.
		    if (!rating.isRatingChangeHandlerSet())
		    {
			    rating.RatingBarChange += (sender, args) =>
			    {
				    LpBackend.Instance.ShowFullFeedbackMessage(rating.Rating);
				    rating.Rating = 0;
			    };
		    }
		}

		private void OnNotThisTimeClick(object sender, EventArgs args)
		{
			LpBackend.Instance.OnClickedDismissButtonOnFeedbackMessageCard();
			// Notifies the list that the item at position 1 is gone, which presumes the feedback
			// card sits there.
			NotifyItemRemoved(1);
		}

		public override void ProceedWithSpecialCardElement(AdapterViewHolder viewHolder, 
		                                                   IMainScreenElement element)
		{
			Backend.ModelFolder.AbstractCard card = element as Backend.ModelFolder.AbstractCard;

            TextView previewText = viewHolder.FindViewById<TextView>(Resource.Id.preview);
			previewText.Text = card.PreviewText;

			View mainView = viewHolder.FindViewById<View>(Resource.Id.main_container);
			// OnClick reads this card id back from the tag to tell the backend which card was
			// tapped.
			mainView.SetTag(Resource.String.listCardTag, card.Id);
			mainView.SetOnClickListener(this);

			ImageView image = viewHolder.FindViewById<ImageView>(Resource.Id.image);
			if (image != null)
			{
				// The cache key joins id, version and a trailing 1, so a new card version misses
				// the cache and this image stays apart from child-section images keyed with 2. It
				// is decoded for half by a third of the wide row: a 900-pixel row asks for 450 by
				// 300.
				LoadImageAsynchronously(image, card.Id, viewHolder,
										card.PreviewImage.Image,
										card.Id + " " + card.Version + " " + 1, 
										SectionWideRowWidth / 2,
										SectionWideRowWidth / 3);
			}

			// The gift counter shows only when the feature is on, at least one multicode present
			// exists and the card is a BonusCard. Otherwise the container is hidden so a recycled
			// row keeps no old count. The typeface is taken from the present icon view's context.
			if (LpBackend.Instance.IsFeatureActive("teaspoon-integration") && 
			    LpBackend.Instance.GetMulticodePresentsCount() > 0 &&
			    card is BonusCard)
			{
				viewHolder.FindViewById<View>(Resource.Id.default_present_container).Visibility = ViewStates.Visible;
				viewHolder.FindViewById<TextView>(Resource.Id.default_present_text).Text = LpBackend.Instance.GetMulticodePresentsCount().ToString();
				var presentImage = viewHolder.FindViewById<TextView>(Resource.Id.default_present_image);
				Typeface font = FontsLoader.LoadTypeface(presentImage.Context, "icon_fonts.ttf");
				presentImage.SetTypeface(font, TypefaceStyle.Normal);
                presentImage.Text = "@";
			}
			else
			{
				viewHolder.FindViewById<View>(Resource.Id.default_present_container).Visibility = ViewStates.Gone;
			}
		}

        public override void ProceedWithSectionHeaderElement(AdapterViewHolder viewHolder,
                                                             IMainScreenElement element)
        {
            Backend.ModelFolder.AbstractSection section = element as Backend.ModelFolder.AbstractSection;

            TextView header = viewHolder.FindViewById<TextView>(Resource.Id.header);
            header.Text = section.HeaderText;

            // Only parent sections show a More button; other sections just get their header text.
            if (!(section is Backend.ModelFolder.ParentSection))
            {
                return;
            }

			// The number of cards shown inline is capped by CardsCountToShow, but a parent with
			// child sections counts all its cards as shown, which hides the button. Example: 10
			// cards, a limit of 4 and no child sections give 4, and since 10 > 4 the button is
			// visible.
			int cardCountToShow = Math.Min(section.Cards.Count, (section as Backend.ModelFolder.ParentSection).CardsCountToShow);
			if ((section as Backend.ModelFolder.ParentSection).ChildSections.Count > 0)
			{
				cardCountToShow = section.Cards.Count;
			}
			Button button = viewHolder.FindViewById<Button>(Resource.Id.more);
            button.Visibility = section.Cards.Count > cardCountToShow ? ViewStates.Visible : ViewStates.Gone;
            button.Text = I18N.MAIN_SCREEN_MORE_BUTTON.ToUpper();
            // The section id tagged here is passed on when the button is clicked.
            button.SetTag(Resource.String.listCardTag, section.Id);
            button.SetOnClickListener(this);
        }

        public override void ProceedWithWideCardElement(AdapterViewHolder viewHolder, 
        		                                        IMainScreenElement element)
        {
			Backend.ModelFolder.AbstractCard card = element as Backend.ModelFolder.AbstractCard;

			View mainView = viewHolder.FindViewById<View>(Resource.Id.main_container_big);
		    mainView.SetTag(Resource.String.listCardTag, card.Id);
			mainView.SetOnClickListener(this);

			// Wide cards use the full wide-row width for their image.
			PopulateCardContent(viewHolder, card, SectionWideRowWidth, CardImageHeight);
        }

        public override void ProceedWithSimpleCardElement(AdapterViewHolder viewHolder, 
        		                                          IMainScreenElement element)
        {
            View mainView = viewHolder.FindViewById<View>(Resource.Id.main_container_big);

			// For elements that are not cards, the row's content, tag and listener stay as the
			// previous binding set them.
			if (element is Backend.ModelFolder.AbstractCard)
			{
				Backend.ModelFolder.AbstractCard card = element as Backend.ModelFolder.AbstractCard;

	            PopulateCardContent(viewHolder, card, SectionRowWidth, CardImageHeight);

                mainView.SetTag(Resource.String.listCardTag, card.Id);
                mainView.SetOnClickListener(this);
			}
        }

        public override void ProceedWithChildSectionElement(AdapterViewHolder viewHolder, 
        		                                            IMainScreenElement element)
        {
			Backend.ModelFolder.ChildSection childSection = element as Backend.ModelFolder.ChildSection;

            View child = viewHolder.FindViewById<View>(Resource.Id.child);
			child.SetTag(Resource.String.listCardTag, childSection.Id);
			child.SetOnClickListener(this);

            TextView childName = viewHolder.FindViewById<TextView>(Resource.Id.childName);
            childName.Text = string.IsNullOrWhiteSpace(childSection.HeaderText) ? "" : childSection.HeaderText;

			ImageView image = viewHolder.FindViewById<ImageView>(Resource.Id.childImage);
			// Uses the same resource id as childName, so the view holder's cache returns the same
			// TextView.
			TextView childHeader = viewHolder.FindViewById<TextView>(Resource.Id.childName);
		    childHeader.Visibility = ViewStates.Visible;
            image.SetBackgroundColor(Color.Transparent);
		    // The image replaces the text only when the section asks for it and its image is
		    // already loaded; the header text is then emptied, but the header view stays visible
		    // for its background colour.
		    if (childSection.NeedToShowImage && childSection.HeaderImage.IsLoaded())
		    {
                image.Visibility = ViewStates.Visible;
                childHeader.Text = "";
                // No desired size is passed, so the loader gets 0 by 0; the key suffix 2 separates
                // these images from special-card images.
                LoadImageAsynchronously(image, childSection.Id, viewHolder,
                                        childSection.HeaderImage.Image,
                                        childSection.Id + " " + childSection.Version + " " + 2);
		    }
		    else
		    {
                childHeader.Text = string.IsNullOrWhiteSpace(childSection.HeaderText) ? "" : childSection.HeaderText;
                image.Visibility = ViewStates.Gone;
		    }

            // Colours come as red, green and blue components in the first three array slots;
            // without them the header falls back to the app's resource colours.
            if (childSection.BackgroundColor != null)
            {
                childHeader.SetBackgroundColor(new Color(childSection.BackgroundColor[0], childSection.BackgroundColor[1], childSection.BackgroundColor[2]));
            }
            else
            {
	            childHeader.SetBackgroundColor(childHeader.Context.Resources.GetColor(Resource.Color.theSameAsApplicationBackground));
            }

            if (childSection.TextColor != null)
            {
                childHeader.SetTextColor(new Color(childSection.TextColor[0], childSection.TextColor[1], childSection.TextColor[2]));
            }
            else
            {
	            childHeader.SetTextColor(childHeader.Context.Resources.GetColor(Resource.Color.cardSectionSummaryTextColor));
            }
        }

        public override void OnClick(View v)
        {
            // Tags hold the boxed id, which is turned back into an int through its string form.
            // Card containers open the card, while child rows and More buttons open the section.
            switch (v.Id)
            {
                case Resource.Id.main_container_big:
                    LpBackend.Instance.OnClickedCardOnMainScreen(Convert.ToInt32((v.GetTag(Resource.String.listCardTag)).ToString()));
                    break;
                case Resource.Id.child:
                    LpBackend.Instance.OnClickedMoreButtonOnMainScreenSectionAndroid(Convert.ToInt32((v.GetTag(Resource.String.listCardTag)).ToString()));
                    break;
                case Resource.Id.more:
                    LpBackend.Instance.OnClickedMoreButtonOnMainScreenSectionAndroid(Convert.ToInt32((v.GetTag(Resource.String.listCardTag)).ToString()));
                    break;
                case Resource.Id.main_container:
                    LpBackend.Instance.OnClickedCardOnMainScreen(Convert.ToInt32((v.GetTag(Resource.String.listCardTag)).ToString()));
                    break;
            }
        }

        /// <summary>
        /// Each reload swaps in a new set, so read this after the list has been refreshed.
        /// </summary>
        public HashSet<int> LoadedCardIds
		{
			get
			{
				return _loadedCardIds;
			}
		}
	}
}
