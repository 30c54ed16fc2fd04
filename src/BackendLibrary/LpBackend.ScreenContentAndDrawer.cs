/*
 * Builds the ordered lists of elements that the main screen, the menu category screen and a single
 * category's screen display, reading everything from the engine's model singleton. It also handles
 * navigation drawer clicks and decides which drawer entries appear, and exposes model and partner
 * values as read-through properties. Most list builders return an empty list when the model is
 * missing, while the drawer checks catch any exception and return false or null. Actions that need
 * the network show a loading indicator and then schedule a task on the engine. Gift certificates
 * follow a fixed order: image click, item click with an email prefill, then the buy button, which
 * stores a payment model on the engine that GetBankCardById later reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.PaymentProcessing;
using BackendLibrary.Backend.PaymentProcessing.PaymentIntent;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.SocialNetworks;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils;
using BackendLibrary.Utils.i18n;
using BackendLibrary.UtilsFolder;
using TorriDor.BackendLibrary.UserInterface;
using TorriDor.Utils.UserInterface;

namespace BackendLibrary
{
    public partial class LpBackend
    {
        /// <summary>
        /// Returns one category's screen in order: an optional category header, its description, a
        /// details button, then the category's cards. Example: the feature flag is off, the
        /// description is non-blank, there is no details button name and there are 3 cards, giving
        /// [category, text, card1, card2, card3] with 5 elements. Returns an empty list when the
        /// model or menu is missing or no category has the given id.
        /// </summary>
        public List<IMainScreenElement> GetMenuItemsCards(int categoryId)
        {
            if (Engine.Instance.Model == null || Engine.Instance.Model.Menu == null)
            {
                return new List<IMainScreenElement>();
            }

            // When several categories share an id, the first one in sorted order wins.
            var currentMenuCategory = Engine.Instance.Model.Menu.SortedCategories.FirstOrDefault(cat => cat.Id == categoryId);
            if (currentMenuCategory == null)
            {
                return new List<IMainScreenElement>();
            }

            var result = new List<IMainScreenElement>();

            // When this flag is active the category title is shown on the navigation bar instead,
            // so the category itself is not added as a header element.
            if (!IsFeatureActive("show-section-names-on-navigation-bar"))
            {
                result.Add(currentMenuCategory);
            }

            if (!string.IsNullOrWhiteSpace(currentMenuCategory.Description))
            {
                result.Add(new SimpleTextElement(currentMenuCategory.Description));
            }

            if (!string.IsNullOrWhiteSpace(Engine.Instance.Model.Menu.DetailsButtonName))
            {
                result.Add(
                    new ButtonTextElement(
                        Engine.Instance.Model.Menu.DetailsButtonName,
                        (sender, args) =>
                        {
                            // The name and text are read from the model when the button is
                            // clicked, not when the list is built, so the popup reflects the
                            // current menu; the OK callback does nothing.
                            ApplicationMessage.CreateHtmlMessage(
                                Engine.Instance.Model.Menu.DetailsButtonName,
                                Engine.Instance.Model.Menu.DetailsText,
                                I18N.OK,
                                () => { });
                        }));
            }

            result.AddRange(currentMenuCategory.Cards.Cast<IMainScreenElement>());

            return result;
        }

        /// <summary>
        /// Builds the category list screen: the menu itself as a header element, an optional screen
        /// text, then every sorted category. Returns an empty list when the model, menu or category
        /// list is missing.
        /// </summary>
        public List<IMainScreenElement> GetMenuCategoriesCards()
        {
            if (Engine.Instance.Model == null || Engine.Instance.Model.Menu == null || Engine.Instance.Model.Menu.SortedCategories == null)
            {
                return new List<IMainScreenElement>();
            }

            var currentSortedMenuCategories = Engine.Instance.Model.Menu.SortedCategories;

            var result = new List<IMainScreenElement>();

            // IsNullOrEmpty lets a header made only of spaces add the menu element, while the
            // screen text below is checked with IsNullOrWhiteSpace.
            if (!string.IsNullOrEmpty(Engine.Instance.Model.Menu.Header) && !IsFeatureActive("show-section-names-on-navigation-bar"))
            {
                result.Add(Engine.Instance.Model.Menu);
            }
            if (!string.IsNullOrWhiteSpace(Engine.Instance.Model.Menu.MenuScreenText))
            {
                result.Add(new SimpleTextElement(Engine.Instance.Model.Menu.MenuScreenText));
            }
            result.AddRange(currentSortedMenuCategories.Cast<IMainScreenElement>());
            return result;
        }

        /// <summary>
        /// The main screen always starts with the image element, then an optional feedback card,
        /// then each section. A ParentSection is followed by its first CardsCountToShow cards.
        /// Example: a ParentSection with 5 cards and a count of 3, plus one plain section, gives
        /// image, section, 3 cards, section = 6 elements.
        /// </summary>
        public List<IMainScreenElement> GetMainScreenCards()
        {
            if (Engine.Instance.Model == null || Engine.Instance.Model.SortedSections == null)
            {
                return new List<IMainScreenElement>();
            }

            // The loop runs over a copy, so changes to the model's section list while it runs do
            // not break enumeration.
            var sortedSections = new List<Section>(Engine.Instance.Model.SortedSections);
            var mainScreenElements = new List<IMainScreenElement>();

            mainScreenElements.Add(new MainScreenImageElement());

            if (Engine.Instance.Model.CurrentFeedbackMessage != null && Engine.Instance.Model.CurrentFeedbackMessage.NeedToShow())
            {
                mainScreenElements.Add(new FeedbackMessageCard(Engine.Instance.Model.CurrentFeedbackMessage.CurrentRating));
            }
            
            foreach (var section in sortedSections)
            {
                mainScreenElements.Add(section);
                if (section is ParentSection)
                {
                    // Take returns every card when the count exceeds the card total, and returns
                    // none for zero or a negative count.
                    mainScreenElements.AddRange(section.Cards.Take((section as ParentSection).CardsCountToShow).Cast<IMainScreenElement>());
                }
            }
            return mainScreenElements;
        }

        /// <summary>
        /// Returns the card's preview image once it is loaded, loading it from cache on a
        /// thread-pool task if needed. Returns null when the card does not exist or the image is
        /// still not loaded afterwards. Success is judged only by IsLoaded, because the task
        /// catches its own exceptions.
        /// </summary>
        public async Task<LPImage> LoadImageForMessage(int cardId)
        {
            var card = GetCard(cardId);
            if (card == null)
            {
                return null;
            }

            if (card.PreviewImage.IsLoaded())
            {
                return card.PreviewImage;
            }

            await System.Threading.Tasks.Task.Run(() => new LoadImagesFromCacheTask(card.PreviewImage).DoTaskAndCatchExceptions());

            return card.PreviewImage.IsLoaded() ? card.PreviewImage : null;
        }


        public void OnClickedSettingOnNavigationDrawer()
        {
            Frontend.ShowSettingsScreen();
        }

        /// <summary>
        /// The online support flow is used only when the feature is active and the network state is
        /// anything other than NoInternetConnection. Otherwise, or with the feature off, the local
        /// techsupport screen opens directly.
        /// </summary>
        public void OnClickedTechsupportOnNavigationDrawer()
        {
            if (IsFeatureActive("online-techsupport"))
            {
                if (Engine.NetworkState == NetworkState.NoInternetConnection)
                {
                    Frontend.ShowTechsupportScreen();
                }
                else
                {
                    Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                    Engine.ScheduleTaskImmediately(new OpenOnlineTechsupportTask());
                }
            }
            else
            {
                Frontend.ShowTechsupportScreen();
            }
        }

        /// <summary>
        /// The stored message's rating is updated before the form is built from its fields, then
        /// the form is queued in the message center. Nothing happens when there is no current
        /// feedback message.
        /// </summary>
        public void ShowFullFeedbackMessage(int currentRating)
        {
            if (Engine.Instance.Model.CurrentFeedbackMessage != null)
            {
                Engine.Instance.Model.CurrentFeedbackMessage.UpdateRating(currentRating);
                var currentFeedbackMessage = Engine.Instance.Model.CurrentFeedbackMessage;
                var feedbackForm = ServerMessage.CreateFeedbackForm(
                    currentFeedbackMessage.Type,
                    currentFeedbackMessage.Message,
                    0,
                    currentFeedbackMessage.Ccid,
                    currentFeedbackMessage.OrderId,
                    currentFeedbackMessage.LastSelectedOutletId,
                    -1,
                    true
                    );

                Engine.Instance.MessageCenter.AddMessage(feedbackForm);
            }
        }

        public bool NeedToShowNavigationDrawerSettings()
        {
            try
            {
                // The settings entry appears if any one of the settings screen's items would be
                // shown; any exception while checking hides the entry.
                return IsFeatureActive("show-pis-on-info-screen") || NeedToShowChangeCityButton || NeedToShowChangeLanguageButton || IsFeatureActive("restore-points-screen") || IsFeatureActive("unsubscribe-for-push-button") || NeedToShowEulaText(WhenShow.Default);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Matches OpenUrlCard items among the shown cards that have a non-blank SecureTokenType
        /// and at least one button whose ActionText contains "split" (a case-sensitive match).
        /// GetSplitOrderCard uses the same filter, so the two must stay in step for the drawer item
        /// to lead to a card. Any exception, such as a null ActionText, yields false.
        /// </summary>
        public bool NeedToShowNavigationDrawerSplitOrder()
        {
            try
            {
                return Engine.Instance.Model.ShownCards
                             .Where(card => card is OpenUrlCard && !string.IsNullOrWhiteSpace((card as OpenUrlCard).SecureTokenType))
                             .Where(card => (card as OpenUrlCard).Buttons.Any(item => item.ActionText.Contains("split")))
                             .Any();
            }
            catch
            {
                return false;
            }
        }

        public OpenUrlCard GetSplitOrderCard()
        {
            try
            {
                // Returns the first matching card, or null when none matches or the query throws.
                return Engine.Instance.Model.ShownCards
                             .Where(card => card is OpenUrlCard && !string.IsNullOrWhiteSpace((card as OpenUrlCard).SecureTokenType))
                             .Where(card => (card as OpenUrlCard).Buttons.Any(item => item.ActionText.Contains("split")))
                             .Select(card => card as OpenUrlCard)
                             .FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public bool NeedToShowNavigationDrawerShowMenu()
        {
            // Always false, so the show-menu drawer entry is hidden whatever GetShowMenuCard
            // finds.
            return false;
        }

        public ShowMenuCard GetShowMenuCard()
        {
            try
            {
                return Engine.Instance.Model.ShownCards
                             .Where(card => card is ShowMenuCard)
                             .Select(card => card as ShowMenuCard)
                             .FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public bool NeedToShowNavigationDrawerInviteFriend()
        {
            try
            {
                // Unlike the other drawer checks, this one searches AllCards rather than
                // ShownCards.
                return Engine.Instance.Model.AllCards.OfType<InviteFriendCard>().Any();
            }
            catch
            {
                return false;
            }
        }

        public void OnClickedDismissButtonOnFeedbackMessageCard()
        {
            // The feedback message is cleared before redrawing, so GetMainScreenCards no longer
            // adds the feedback card. The model is then saved so the dismissal persists.
            Engine.Instance.Model.CurrentFeedbackMessage = null;
            Frontend.UpdateMainScreen(false);
            Engine.ScheduleSaveModelImmediately();
        }

        /// <summary>
        /// Without a token type the offer URL opens directly; with one, a task opens it with a
        /// secure token while a loading indicator shows.
        /// </summary>
        public void OpenUrlFromOffer(Offer offer)
        {
            if (String.IsNullOrEmpty(offer.OpenUrlButtonOffer.SecureTokenType))
            {
                OpenUrl(offer.OpenUrlButtonOffer.ActionText, offer.OpenUrlButtonOffer.OpenInFullBrower);
            } else {
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new OpenUrlWithTokenTask(
                        offer.OpenUrlButtonOffer.SecureTokenType,
                        offer.OpenUrlButtonOffer.ActionText,
                        offer.OpenUrlButtonOffer.OpenInFullBrower)
                );
            }
        }

        /// <summary>
        /// A navigation entry is logged only while the analytics session is still open. Each
        /// message in the message center has IsShowing reset on every navigation, whether or not
        /// analytics ran.
        /// </summary>
        public void OnScreenNavigatedForGoogleAnalytics(int objectId = 0)
        {
            var currentScreenName = CurrentScreenType;

            if (Engine.Instance.Analytics != null && !Engine.Instance.Analytics.CurrentAnalyticsSession.IsEnded())
            {
                Engine.Instance.Analytics.CurrentAnalyticsSession.AddEntry(new AnalyticsFolder.NavigationEntry(currentScreenName.ToString(), objectId));
                Engine.Instance.Analytics.GoogleAnalytics.OnScreenNavigatedForGoogleAnalytics(currentScreenName.ToString());
            }

            if (Engine.Instance.MessageCenter != null)
            {
                foreach (var message in Engine.Instance.MessageCenter.Messages)
                {
                    message.IsShowing = false;
                }
            }

        }

        /// <summary>
        /// Static, so one value is shared by every instance; the gift certificate handlers set it
        /// to the id of the item just opened.
        /// </summary>
        public static int LastObjectId { get; set; }

        public void SetConnectionType(NetworkState state)
        {
            Engine.SetConnectionType(state);
        }

        public void OnLikeFacebookDetected()
        {
            // Runs only when a Facebook card is awaiting a like: records the like on the account,
            // then reports the exit from the follow screen with that like.
            if (CurrentLikedFacebookCard != null)
            {
                Like like = new Like(CurrentLikedFacebookCard.Id, CurrentLikedFacebookCard.GroupId, true, true);
                Instance.FacebookAccount.AddLike(like);
                Instance.OnExitFollowGroupFacebookScreen(CurrentLikedFacebookCard, like, true);
            }
        }

        public void OnNavigatedToDeliveryMenuScreen()
        {
            // The offline warning does not stop the working-hours check below; both messages can
            // appear.
            if (IsFeatureActive("delivery") && Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                Frontend.ShowPopup(I18N.WARNING_DELIVERY_UNVAILABLE_NO_INTERNET);
            }

            if (Engine.Instance.Model.Menu.DeliveryWorkingHours != null)
            {
                // The day and time come from the partner's clock, while the throttle below uses
                // UTC milliseconds.
                var currentPartnerTime = LpDateTime.PartnerNow;
                var currentDayOfWeekSchedule = currentPartnerTime.Date.DayOfWeek;
                var currentHourOfDaySchedule = currentPartnerTime.TimeOfDay;

                if (!DeliveryDay.IsDeliveryAvaliable(currentDayOfWeekSchedule, currentHourOfDaySchedule))
                {
                    // 108000000 ms is 30 hours, so the message appears at most once per 30 hours.
                    // Example: last shown at T, a visit at T+10h stays silent and a visit at T+31h
                    // shows it. The timestamp is stored before the message is created.
                    if (LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow) - LastDeliveryIsNotAvailableMessageTimestamp > 108000000/*avoid spam*/)
                    {
                        LastDeliveryIsNotAvailableMessageTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow);
                        ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryIsNotAvailable, Engine.Instance.Model.Menu.DeliveryWorkingHoursText, null);
                    }
                }
            }
        }

        public Analytics Analytics
            {
                // These properties read through to the engine singleton on each access, so they
                // always reflect the current model.
                get { return Engine.Instance.Analytics; }
            }

        public string DeviceToken
            {
                get { return Engine.Instance.Model.DeviceToken; }
            }

        public BonusCard BonusCard
            {
                get { return Engine.Instance.Model.BonusCard; }
            }

        public DiscountCard DiscountCard
            {
                get { return Engine.Instance.Model.DiscountCard; }
            }

        public PayWithPointsCard PayWithPointsCard
            {
                get { return Engine.Instance.Model.PayWithPointsCard; }
            }

        public string TextLeaveFeedbackAfterBonusCardValidation
            {
                get { return Engine.Instance.Model.PartnerInfo.TextLeaveFeedbackAfterBonusCardValidation; }
            }

        public FeedbackMessage CurrentFeedbackMessage
            {
                get { return Engine.Instance.Model.CurrentFeedbackMessage; }
            }

        public void AddSocialPost(SocialPost socialPost)
        {
            Engine.Instance.Model.UserSocialPosts.Add(socialPost);
        }


        public Present GetStartPresent()
        {
            // Yields null when there is no card with that id or the card is not a Present.
            return GetCard(Engine.Instance.Model.StartPresentId) as Present;
        }

        public void OnLocationDetectedInSmartSelectCityMessage(double latitude, double longitude, ApplicationMessage message)
        {
            // Districts and their polygons are tested in list order, and the first polygon
            // containing the point wins, so overlapping districts resolve to the earlier one. When
            // no polygon matches, the full district list is shown with a message.
            var frontendMessage = message.FrontendMessage as ISmartSelectCityMessage;

            foreach (var district in message.Districts)
            {
                foreach (var polygon in district.Polygons)
                {
                    if (frontendMessage.IsLocationInPolygon(polygon.DistrictPolygonPoints, latitude, longitude))
                    {
                        frontendMessage.UpdateAutoDetectionCityText(district.Name);
                        return;
                    }
                }
            }

            frontendMessage.ShowFullDistrictsList(I18N.CANNOT_AUTODETECT_CITY_SELECT_FROM_LIST);
        }

        #region GiftCertificates

        public void OnClickedGiftCertificateImage(GiftCertificateImage certificateImage)
        {
            // LastObjectId is set before the item screen opens.
            LastObjectId = certificateImage.Id;
            Frontend.ShowGiftCertificateItemScreen(certificateImage);
            Analytics.GoogleAnalytics.GIFT_CERTIFICATES_IMAGE_SELECT(certificateImage.Id.ToString());
        }

        public void OnClickedGiftCertificateItem(GiftCertificateItem giftCertificateItem, GiftCertificateImage certificateImage)
        {
            // Only NormalConnection passes; every other network state shows the internet-required
            // message and stops.
            if (Engine.NetworkState != NetworkState.NormalConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE, null);
                return;
            }

            var email = "";
            // The email field is prefilled from the first answered email question, or left as an
            // empty string when there is none.
            foreach (Question question in PersonalInfoQuestions.Where(question => question.Type == QuestionType.EditEmail && question.HasAnswer()))
            {
                email = question.EnteredAnswer.ToString();
                break;
            }

            LastObjectId = giftCertificateItem.Id;
            Frontend.ShowGiftCertificateFormScreen(giftCertificateItem, certificateImage, email);
            Analytics.GoogleAnalytics.GIFT_CERTIFICATES_ITEM_SELECT(giftCertificateItem.Id.ToString());
        }

        public void OnClickedBuyButtonOnGiftCertificateFormScreen(string email, GiftCertificateImage giftCertificateImage, GiftCertificateItem giftCertificateItem)
        {
            // The analytics event fires before validation, so clicks with an invalid email are
            // counted as well.
            Analytics.GoogleAnalytics.GIFT_CERTIFICATES_GO_TO_PAYMENT_CLICKED();

            // The blank check keeps Trim from running on null; only spaces are trimmed, not tabs
            // or newlines.
            if (!String.IsNullOrWhiteSpace(email))
            {
                email = email.Trim(' ');
            }

            // On an invalid email no payment model is created, and the frontend is told so it can
            // flag the field.
            if (!LpBackendUtils.IsEmailCorrect(email))
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO, null);
                Frontend.OnIncorrectEmailOnGiftCertificateFormScreen();
                return;
            }

            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);

            // Replaces any previous payment model on the engine; GetBankCardById later searches
            // this model's BankCards.
            Engine.Instance.PaymentProcessingModel = new PaymentProcessingModel(PaymentIntentTask.PaymentProcessType.BuyCertificate)
            {
                CertificateId = giftCertificateItem.Id,
                CertificateImageId = giftCertificateImage.Id,
                Amount = giftCertificateItem.Price,
                Email = email
            };

            Engine.ScheduleTaskImmediately(new Backend.PaymentProcessing.GetBoundBankCards.GetBoundBankCardsTask(PaymentIntentTask.PaymentProcessType.BuyCertificate));
        }

        public PaymentProcessingModel PaymentProcessingModel
        {
            get { return Engine.Instance.PaymentProcessingModel; }
        }

        /// <summary>
        /// Linear search that returns the first card with the given id, or null when none matches.
        /// </summary>
        public Backend.PaymentProcessing.Internal.BankCard GetBankCardById(int id)
        {
            foreach (var bankCard in Engine.Instance.PaymentProcessingModel.BankCards)
            {
                if (bankCard.BankCardId == id)
                {
                    return bankCard;
                }
            }

            return null;
        }

        #endregion

        public string TextToShowWithDigitalCode
        {
            get { return Engine.Instance.Model.PartnerInfo.TextToShowWithDigitalCode; }
        }

        public string DigitalCodeValidationHintText
        {
            get { return Engine.Instance.Model.PartnerInfo.DigitalCodeValidationHintText; }
        }

        public ExternalSmsValidationSettings ExternalSmsValidationSettings
        {
            get { return Engine.Instance.Model.PartnerInfo.ExternalIntegration.ExternalSmsValidationSettings; }
        }

        public ExternalRegistrationSettings ExternalRegistrationSettings
        {
            get { return Engine.Instance.Model.PartnerInfo.ExternalIntegration.ExternalRegistrationSettings; }
        }

        public Backend.ModelFolder.Billing.Billing Billing
        {
            get { return Engine.Instance.Billing; }
        }

        public LPImage PartnerImage
        {
            // Returns the image only if partner info, the image and its loaded data all exist;
            // unlike LoadImageForMessage it never starts a load.
            get
            {
                if (Engine.Instance.Model.PartnerInfo == null || Engine.Instance.Model.PartnerInfo.InfoScreenImage == null)
                {
                    return null;
                }
                if (!Engine.Instance.Model.PartnerInfo.InfoScreenImage.IsLoaded())
                {
                    return null;
                }
                return Engine.Instance.Model.PartnerInfo.InfoScreenImage;
            }
        }

        public string InstagramAccessToken
        {
            get { return Engine.Instance.Model.InstagramAccessToken; }
        }
    }
}
