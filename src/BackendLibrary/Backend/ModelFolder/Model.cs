/*
 * Holds the persisted state of the client app: device and account identifiers, an encrypted points
 * balance, partner questions, sections, shown and hidden cards, the bonus, discount and
 * pay-with-points cards, pending validations and many hint and sync flags. Most members that read
 * or change the shared collections take the single static Lock. Several of them (AllShownCards,
 * ApplyEnteredAnswers and the Move methods) read Engine.Instance.Model rather than the instance
 * they are called on, so they assume this object is the engine's current model. SectionsToView
 * drives the main screen: SortSections rebuilds each section's cards from AllShownCards, attaches
 * child sections to parents, ranks the offers section through SmartCardsInSectionSort, drops empty
 * sections in FilterSections and publishes a flattened SortedSections list. Card edits go through
 * Add, Update, Remove and Move helpers, which keep one entry per card id and delete cached images
 * when a card leaves a list or its version changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Newtonsoft.Json;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.SocialNetworks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.CacheFolder;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.PaymentProcessing;
using static BackendLibrary.Backend.PaymentProcessing.PaymentProcessingModel;

namespace BackendLibrary.Backend.ModelFolder
{
    // The KnownType list names the concrete card, section, interval and message subclasses, so
    // that the DataContract serializer can handle members declared as base types, such as the card
    // and section lists, when they hold subclass instances.
    [DataContract]
    [KnownType(typeof(UpdateInfo))]
    [KnownType(typeof(GiftCertificateImage))]
    [KnownType(typeof(GiftCertificateItem))]
    [KnownType(typeof(PeriodInterval))]
    [KnownType(typeof(DaysOfWeekInterval))]
    [KnownType(typeof(Present))]
    [KnownType(typeof(PartnerContact))]
    [KnownType(typeof(Offer))]
    [KnownType(typeof(TorriDor.ModelFolder.Cards.Coupons.MakePaymentCard))]
    [KnownType(typeof(City))]
    [KnownType(typeof(District))]
    [KnownType(typeof(InviteFriendCard))]
    [KnownType(typeof(BonusCard))]
    [KnownType(typeof(MakeCallCard))]
    [KnownType(typeof(OpenUrlCard))]
    [KnownType(typeof(FollowGroupFacebookCard))]
    [KnownType(typeof(FollowGroupVkontakteCard))]
    [KnownType(typeof(AddReviewTripadvisorCard))]
    [KnownType(typeof(EnterPromoCodeCard))]
    [KnownType(typeof(DiscountCard))]
    [KnownType(typeof(PayWithPointsCard))]
    [KnownType(typeof(Pending))]
    [KnownType(typeof(Section))]
    [KnownType(typeof(AbstractSection))]
    [KnownType(typeof(AbstractCard))]
    [KnownType(typeof(BackendLibrary.Backend.ModelFolder.Cards.Card))]
    [KnownType(typeof(Section))]
    [KnownType(typeof(MenuCategory))]
    [KnownType(typeof(ParentSection))]
    [KnownType(typeof(ChildSection))]
    [KnownType(typeof(PosOnMapCard))]
    [KnownType(typeof(Message))]
    [KnownType(typeof(ServerMessage))]
    [KnownType(typeof(ShowMenuCard))]
    [KnownType(typeof(ShowGiftCertificatesCard))]
    [KnownType(typeof(Menu))]
    [KnownType(typeof(PayBySmsCard))]
    [KnownType(typeof(ShowQRCodeCard))]
    [KnownType(typeof(InviteFriendPromoCode))]
    [KnownType(typeof(ShowFeedbackFormCard))]
    [KnownType(typeof(global::ModelFolder.Cards.Coupons.FollowInstagramCard))]
    [KnownType(typeof(FormCard))]
    [KnownType(typeof(BillPaymentCard))]
    [KnownType(typeof(LogLevel))]
    [Serializable]
    public class Model
    {
        #region Members

        [DataMember]
        public long FirstInstallTimestamp { get; set; }

        [DataMember]
        public long LastSyncTimestampServer { get; set; }

        [DataMember]
        public DateTime LastSyncTimestamp { get; set; }

        // Marked NonSerialized, so it is not written out with the rest of the model.
        [NonSerialized]
        public BackendLibrary.Backend.ModelFolder.Cards.PurchaseAmount PurchaseAmount;

        // Holds the result of the last SortSections pass and is not persisted. It is null until
        // SortSections has run once; read it through SectionsToView, which re-sorts first.
        [NonSerialized]
        internal List<Section> SortedSections;

        [DataMember]
        public long TimeDiffClientServer { get; set; }

        [DataMember]
        public bool WasDigitalCodeHintShown { get; set; }

        [DataMember]
        public long HintBonusCardOnMainScreenShownTimestamp { get; set; }

        [DataMember]
        public long HintGetPresentComixShownTimestamp { get; set; }

        [DataMember]
        public long HintUseBonusCardComixShownTimestamp { get; set; }

        [DataMember]
        public long BonusCardValidationScreenShownTimestamp { get; set; }

        [DataMember]
        public int PublicId { get; set; }

        [DataMember]
        public long TextsVersion { get; set; }

        [DataMember]
        public long GeofenceVersion { get; set; }

        // A public field with an initializer rather than a property, so new instances start at 1
        // instead of 0.
        [DataMember]
        public long GiftCertificateVersion = 1;

        [DataMember]
        public string DeviceToken { get; set; }

        [DataMember]
        public string DeviceIdKeychain { get; set; }

        [DataMember]
        public string DeviceIdSdAndroid { get; set; }

        [DataMember]
        public string ClientId { get; set; }

        [DataMember]
        public int WindowsPhoneFixedSectionId { get; set; }

        [DataMember]
        public LogLevel LogLevel { get; set; }

        // Holds the points balance in encrypted string form; read and write it only through
        // GetPointsAmount and SetPointsAmount.
        [DataMember]
        public string SecurePointsAmount { get; set; }

        public int GetPointsAmount()
        {
            // A model that never had its balance set reads as 0 points. The constructor calls
            // SetPointsAmount(0), so a freshly built model already holds an encrypted zero here.
            if (null != SecurePointsAmount)
            {
                return Utils.Crypto.LpDecryptInt(SecurePointsAmount);
            }
            return 0;
        }

        public void SetPointsAmount(int value)
        {
            // Decrypts the stored value for the comparison and again for the log line, so an
            // unchanged balance writes no log entry but is still re-encrypted and stored.
            if (value != GetPointsAmount())
            {
                LpLogger.LOG_I("Balance was changed from: " + GetPointsAmount() + " to: " + value);
            }
            SecurePointsAmount = Utils.Crypto.LpEncryptInt(value);
        }

        [DataMember]
        public bool IsFirstLaunchFromServer { get; set; }

        // Card id looked up by GetStartPresent across shown and hidden cards; the constructor sets
        // it to 0.
        [DataMember]
        public int StartPresentId { get; set; }

        // Supplies the personal-info questions and the weights that SmartCardsInSectionSort uses
        // to rank cards.
        [DataMember]
        public PartnerInfo PartnerInfo { get; set; }

        // AllShownCards appends this card, DiscountCard and PayWithPointsCard to ShownCards, so
        // these three appear in sections without being stored in ShownCards. Replace them through
        // the Set methods, which handle versions and images.
        [DataMember]
        public BonusCard BonusCard { get; set; }

        [DataMember]
        public DiscountCard DiscountCard { get; set; }

        [DataMember]
        public PayWithPointsCard PayWithPointsCard { get; set; }

        // Raw section list from the server; SortSections fills each section's Cards and builds
        // SortedSections from it.
        [DataMember]
        public List<Section> Sections { get; set; }

		[DataMember]
        public List<Card> HiddenCards { get; set; }
        
		[DataMember]
		public List<Card> ShownCards { get; set; }

        // Feature flags checked by exact string match in IsFeatureActive; for example
        // "disable-offers-smart-sort" turns off ranking of the offers section.
        [DataMember]
        public List<string> Features { get; set; }

        [DataMember]
        public List<Balance> Balances { get; set; }

        [DataMember]
        public List<ServerMessage> Messages { get; set; }

        [DataMember]
        public List<District> Districts { get; set; }

        [DataMember]
        public List<City> Cities { get; set; }

        [DataMember]
        public List<Language> Languages { get; set; }

        // Validation uses that are waiting for a server answer. ApplyPendingResponses removes them
        // and RemoveUsedInPendingsValidationCodes filters loyalty card validation codes against
        // them.
        [DataMember]
        public List<Pending> Pendings { get; set; }

        [DataMember]
        public List<FeedbackRecord> FeedbackRecords { get; set; }

        [DataMember]
        public string CantUseStartPresentReason { get; set; }

        [DataMember]
        public bool CanUseStartPresentNow { get; set; }

        [DataMember]
        public RateAppOnMarketAnswerType RateAppOnMarketAnswer { get; set; }

        [DataMember]
        public bool AskToLeaveMarketFeedback { get; set; }

        [DataMember]
        public bool SubscriptionToPush { get; set; }

        [DataMember]
        public bool IsSubscriptionToPushChanged { get; set; }

        [DataMember]
        public bool HasUnsentPersonalInfo { get; set; }

        [DataMember]
        public bool PromoCodeEnabled { get; set; }

        [DataMember]
        public bool AppleSubscriptionToPushStatus { get; set; }

        // Sentinel for EnteredPromoCode. Because of it, a promo code equal to -1 cannot be told
        // apart from "none entered".
        public const int NoPromoCodeEnteredYet = -1;
        [DataMember]
        public int EnteredPromoCode { get; set; }

        [DataMember]
        public InviteFriendPromoCode InviteFriendPromoCode { get; set; }

        [DataMember]
        public string TextToEnterPromoCode { get; set; }

        [DataMember]
        public string TextToAskPromoCode { get; set; }

        [DataMember]
        public bool NeedToAskFeedbackAfterBonuscardValidation { get; set; }

        [DataMember]
        public bool DoNotAskUserAboutPromoCodeAnymore { get; set; }

        [DataMember]
        public bool UserValidatedPresent { get; set; }

        [DataMember]
        public bool UserValidatedBonusCard { get; set; }

        [DataMember]
        public SocialAccount VkontakteAccount { get; set; }

        [DataMember]
        public SocialAccount FacebookAccount { get; set; }

        [DataMember]
        public SocialAccount TwitterAccount { get; set; }

        [DataMember]
        public string InstagramAccessToken { get; set; }

        [DataMember]
        public List<Like> InstagramLikes { get; set; }

        [DataMember]
        public SocialAccount OdnoklassnikiAccount { get; set; }

        [DataMember]
        public List<SocialPost> UserSocialPosts { get; set; }

        [DataMember]
        public Like UserLikeTripadvisor { get; set; }

        [DataMember]
        public bool MultiLanguage { get; set; }

        [DataMember]
        public bool MultiCity { get; set; }

        [DataMember]
        public string TextToAskCity { get; set; }

        [DataMember]
        public string TextToAskLanguage { get; set; }

        [DataMember]
        public bool IsEulaChecked { get; set; }

        [DataMember]
        public int SelectedLanguageId { get; set; }

        [DataMember]
        public int SelectedCityId { get; set; }

        // Id of the parent section whose cards get the smart ranking in SortSections; -1 from the
        // constructor means no section matches until the server sets it.
        [DataMember]
        public int OffersSectionId { get; set; }

        [DataMember]
        public int PresentsSecionId { get; set; }

        [DataMember]
        public List<ImageServer> ImageServers { get; set; }

        [DataMember]
        public List<GiftCertificateImage> GiftCertificateImages { get; set; }

        [DataMember]
        public List<GiftCertificateItem> GiftCertificateItems { get; set; }

        [DataMember]
        public bool HintBurgerKingHintOnMainScreenShown { get; set; }

        [DataMember] 
        public Gate PPServerGate { get; set; }

        [DataMember]
        public PhoneConfirmation PhoneConfirmation { get; set; }

        [DataMember]
        public string PPServerAddress { get; set; }

        [DataMember]
        public bool NeedToSendUserDataInSync { get; set; }

        [DataMember]
        public bool NeedToSendUserDataOnPisServer { get; set; }

        [DataMember]
        public string UserDataServerAddress { get; set; }

        [DataMember]
        public long UserDataLastEditTimestamp { get; set; }

        [DataMember]
        public FeedbackMessage CurrentFeedbackMessage { get; set; }

        // Built once per instance from I18N defaults and excluded from serialization.
        [NonSerialized]
        public readonly Phone DefaultTechSupportPhone = new Phone(I18N.DEFAULT_TECH_SUPPORT_PHONE_TO_CALL, I18N.DEFAULT_TECH_SUPPORT_PHONE_TO_SHOW);

        // GetCard falls back to this menu when a card id is not found among the shown and hidden
        // cards.
        [DataMember]
        public Menu Menu { get; set; }

        [DataMember]
        public long LastRateOnMarketAskTimestamp { get; set; }

        [DataMember]
        public int OpenUrlTriggerCardId { get; set; }

        [DataMember]
        public UpdateInfo SavedForceUpdateInfo { get; set; }

        #endregion Members

        // Static, so one lock is shared by every Model instance. Monitor locks are re-entrant,
        // which is why nested calls such as SectionsToView into SortSections into AllShownCards
        // and FilterSections can each lock again on the same thread without deadlocking.
        public static readonly object Lock = new object();

        // Sets defaults for a brand new install: empty strings, empty lists and -1 sentinels for
        // the promo code and section ids. It also sets the static LpLogger.MinLevelToServer, so
        // creating any Model changes logging globally.
        public Model()
        {
            PublicId = 0;
            TextToAskPromoCode = "";
            TextToEnterPromoCode = "";
            DeviceToken = "";
            ClientId = "";
            LastRateOnMarketAskTimestamp = 0;
            // Goes through the setter so SecurePointsAmount holds an encrypted zero instead of
            // null.
            SetPointsAmount(0);

            StartPresentId = 0;
            CurrentFeedbackMessage = null;

            LogLevel = BackendLibrary.LogFolder.LogLevel.Info;
            LpLogger.MinLevelToServer = 2;

            AppleSubscriptionToPushStatus = true;
            HasUnsentPersonalInfo = false;
            IsSubscriptionToPushChanged = false;
            SubscriptionToPush = true;

            RateAppOnMarketAnswer = RateAppOnMarketAnswerType.Later;
            AskToLeaveMarketFeedback = false;

            DoNotAskUserAboutPromoCodeAnymore = false;

            HiddenCards = new List<Card>();
            ShownCards = new List<Card>();
            Pendings = new List<Pending>();

            Features = new List<string>();
            Balances = new List<Balance>();
            Messages = new List<ServerMessage>();
            Sections = new List<Section>();
            FeedbackRecords = new List<FeedbackRecord>();
            ImageServers = new List<ImageServer>();

            PromoCodeEnabled = false;
            EnteredPromoCode = NoPromoCodeEnteredYet;
            UserValidatedBonusCard = false;
            UserValidatedPresent = false;
            OffersSectionId = -1;
            PresentsSecionId = -1;

            InviteFriendPromoCode = null;

            // No Odnoklassniki account is created here, so OdnoklassnikiAccount stays null on a
            // new model while the other three social accounts are non-null.
            TwitterAccount = new SocialAccount(SocialAccount.SocialNetworkType.Twitter);
            VkontakteAccount = new SocialAccount(SocialAccount.SocialNetworkType.Vkontakte);
            FacebookAccount = new SocialAccount(SocialAccount.SocialNetworkType.Facebook);
            InstagramLikes = new List<Like>();
            UserSocialPosts = new List<SocialPost>();
            GiftCertificateImages = new List<GiftCertificateImage>();
            GiftCertificateItems = new List<GiftCertificateItem>();

            OpenUrlTriggerCardId = 0;

            NeedToSendUserDataInSync = false;
            NeedToSendUserDataOnPisServer = false;
        }

        // A freshly constructed model fails this check, because ClientId is "" and PublicId is 0.
        // It passes only after both have been filled, with a non-empty id and a positive public
        // id.
        public static bool IsModelCorrect(Model model)
        {
            if (model == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(model.ClientId))
            {
                return false;
            }
            if (model.PublicId <= 0)
            {
                return false;
            }
            return true;
        }

        // Case-sensitive exact match against the server-provided feature strings; it throws if
        // Features has been set to null.
        public bool IsFeatureActive(string feature)
        {
            return Features.Contains(feature);
        }

        public bool ShouldAskLanguage()
        {
            return MultiLanguage;
        }
        public bool ShouldAskCity()
        {
            return MultiCity;
        }

        // Returns true when every non-null question that is required and not of type TextOnly has
        // an answer. A missing PartnerInfo is handled as a corrupt state: cached files are
        // deleted, a wipe-and-restart message is raised and false is returned. An empty or null
        // question list counts as fully answered.
        public bool AllPersonalInfoEntered()
        {
            lock (Lock)
            {
                if (PartnerInfo == null)
                {
                    LpLogger.LOG_E("No PartnerInfo in model while entering personal info");
                    FailEventsHandler.DeleteFilesInCache(true, false, false, false, false, false, false);
                    FailEventsHandler.OnWipeWithRestartMessage();
                    return false;
                }
                if (PartnerInfo.Questions == null || PartnerInfo.Questions.Count == 0)
                {
                    LpLogger.LOG_W("No questions at PartnerInfo Questions");
                    return true;
                }
                return !PartnerInfo.Questions.Any(question => question != null && question.Required && question.EnteredAnswer == null &&
                                                              (question.Type != QuestionType.TextOnly));
            }
        }

        // Static, and it always writes to Engine.Instance.Model, whatever instance is at hand.
        // Each question's answer is cleared first, so a question with no matching entry ends up
        // with no answer instead of keeping its old one.
        public static void ApplyEnteredAnswers(List<EnteredAnswer> enteredAnswers)
        {
            lock (Lock)
            {
                if (Engine.Instance.Model.PartnerInfo == null || Engine.Instance.Model.PartnerInfo.Questions == null ||
                    Engine.Instance.Model.PartnerInfo.Questions.Count == 0)
                {
                    LpLogger.LOG_W("No questions to apply answers");
                    return;
                }
                foreach (Question question in Engine.Instance.Model.PartnerInfo.Questions)
                {
                    if (question == null) continue;
                    question.EnteredAnswer = null;
                    // If several entries share a QuestionId, only the first one is kept because of
                    // the break. A null enteredAnswers list makes Where throw once any question is
                    // visited.
                    foreach (EnteredAnswer enteredAnswer in enteredAnswers.Where(enteredAnswer => enteredAnswer.QuestionId == question.Id))
                    {
                        question.EnteredAnswer = enteredAnswer;
                        break;
                    }
                }
            }
        }

        // Same matching as ApplyEnteredAnswers, but applied to a caller-supplied question list.
        // Null questions are not skipped here, and a null entry would throw.
        public static void ApplyDeliveryEnteredAnswers(List<EnteredAnswer> enteredAnswers, List<Question> questions)
        {
            lock (Lock)
            {
                foreach (Question question in questions)
                {
                    question.EnteredAnswer = null;
                    foreach (EnteredAnswer enteredAnswer in enteredAnswers.Where(enteredAnswer => enteredAnswer.QuestionId == question.Id))
                    {
                        question.EnteredAnswer = enteredAnswer;
                        break;
                    }
                }
            }
        }

        // Rebuilds the main-screen structure from scratch on every call, so each section's Cards
        // list always reflects the current AllShownCards. Hidden cards never appear. Sections that
        // are neither ParentSection nor ChildSection get their Cards filled but are left out of
        // SortedSections.
        public void SortSections()
        {
            lock (Lock)
            {
                // Null sections would otherwise throw when their Cards are reset below.
                Sections.RemoveAll(section => (section == null));

                foreach (Section section in Sections)
                {
                    // Replaces the list rather than clearing it, so any caller still holding the
                    // old Cards list keeps the previous contents.
                    section.Cards = new List<AbstractCard>();
                    foreach (Card card in AllShownCards.Where(card => card.SectionId == section.Id))
                    {
                        // The SdkInt checks use Android API levels: maps cards are skipped below
                        // level 8, and Facebook group cards below level 9. Maps cards are also
                        // skipped on BlackBerry.
                        if (card is PosOnMapCard && (long) Android.OS.Build.VERSION.SdkInt < 8)
                        {
                            LpLogger.LOG_W("Android doesn't support maps on versions lower than Froyo (2.2).");
                        }
                        else if (card is FollowGroupFacebookCard && (long) Android.OS.Build.VERSION.SdkInt < 9)
                        {
                            LpLogger.LOG_W("Android doesn't support LikeFacebook on versions lower than Froyo (2.3).");
                        }
                        else if (card is PosOnMapCard && LpBackend.Instance.IsBlackBerry())
                        {
                            LpLogger.LOG_W("Blackberry doesn't support google maps");
                        }
                        else if (card is Present)
                        {
                            // A present without a connected balance is added once. A present with
                            // a balance is added once per available unit: AvailableCount 3 puts
                            // the same card object in the section three times, and 0 or less
                            // leaves it out.
                            if ((card as Present).GetConnectedBalance() == null)
                            {
                                section.Cards.Add(card);
                            }
                            else
                            {
                                if (card is Present && (card as Present).AvailableCount >= 1)
                                {
                                    for (int i = 0; i < (card as Present).AvailableCount; i++)
                                    {
                                        section.Cards.Add(card);
                                    }
                                }
                            }
                        }
                        else
                        {
                            section.Cards.Add(card);
                        }
                    }
                    // This priority order matters later: SmartCardsInSectionSort adds index ×
                    // PriorityWeight, so a card's position here feeds its main-screen rank.
                    section.Cards.Sort(AbstractCard.PriorityComparator);
                }

                // Children are attached only to parent sections, and a child is kept only if it
                // received cards above. Each parent rebuilds its ChildSections list, so a child
                // never remains from an earlier pass.
                var parentSections = new List<ParentSection>();
                foreach (ParentSection parentSection in Sections.OfType<ParentSection>())
                {
                    parentSection.ChildSections = new List<ChildSection>();
                    foreach (ChildSection childSection in Sections.OfType<ChildSection>())
                    {
                        if (childSection.ParentId == parentSection.Id && childSection.Cards.Count != 0)
                        {
                            parentSection.ChildSections.Add(childSection);
                        }
                    }
                    parentSection.ChildSections.Sort(AbstractSection.PriorityComparator);

                    // Smart ranking runs only for the parent whose Id equals OffersSectionId, and
                    // only while the feature flag is absent. It runs before CardsCountToShow is
                    // assigned below, so the ranking reads the value that field held when it was
                    // called.
                    if (parentSection.Id == OffersSectionId && IsFeatureActive("disable-offers-smart-sort") == false)
                    {
                        SmartCardsInSectionSort(parentSection);
                    }

                    parentSections.Add(parentSection);
                }

                parentSections.Sort(AbstractSection.PriorityComparator);

                // Removes empty children and parents that have neither children nor cards, so only
                // non-empty sections are flattened below.
                FilterSections(parentSections);


                // The list is flattened as each parent followed directly by its children. Sections
                // that are neither ParentSection nor ChildSection are never included. It is filled
                // before it is published, since the main thread reads SortedSections.
                var sortedSections = new List<Section>();
                foreach (ParentSection parentSection in parentSections)
                {
                    // A parent with children shows all of its own cards; a parent without children
                    // shows the count the server asked for.
                    if (parentSection.ChildSections.Count > 0)
                    {
                        parentSection.CardsCountToShow = parentSection.Cards.Count;
                    }
                    else
                    {
                        parentSection.CardsCountToShow = parentSection.ServerCardsCountToShow;
                    }

                    sortedSections.Add(parentSection);
                    sortedSections.AddRange(parentSection.ChildSections.Cast<Section>());
                }
                SortedSections = sortedSections;

                // Scheduled on every sort, so each read of SectionsToView also queues the
                // main-screen image load.
                Engine.ScheduleLoadMainScreenImages();
            }
        }

        // Ranks the cards of one parent section and re-sorts them by MainScreenComparator. It then
        // counts how often each coupon near the top was shown, at most once per time window. Any
        // exception is logged and swallowed; if it happens before the sort, the section keeps its
        // priority order from SortSections.
        public void SmartCardsInSectionSort(ParentSection section)
        {
            try
            {
                for (int i = 0; i < section.Cards.Count; i++)
                {
                    AbstractCard card = section.Cards[i];
                    if (card is Card)
                    {
                        // The rank is reset on each pass, so scores never build up across calls;
                        // only the Coupon fields updated at the end carry state forward.
                        card.MainScreenRank = 0;

                        if (card is Offer)
                        {
                            Offer offer = (card as Offer);
                            int oneDayInMillis = 259200000;
                            if (offer.ExpirationTimestamp != 0 && offer.ExpirationTimestamp< LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) + oneDayInMillis)
                            {
                                // Offers whose non-zero expiration falls before now plus the
                                // oneDayInMillis window gain the expiration weight. An
                                // ExpirationTimestamp of 0 is treated as never expiring.
                                card.MainScreenRank += PartnerInfo.ExpirationTimestampIsComingWeight;
                            }
                            if (offer.CallButtonOffer != null || offer.CallButtonOffer != null)
                            {
                                card.MainScreenRank += PartnerInfo.HavingCtaButtonWeight;
                            }
                        }

                        if (card is Coupon)
                        {
                            Coupon coupon = (card as Coupon);
                            if (coupon.WasUsedInMessageWithCard)
                            {
                                card.MainScreenRank += PartnerInfo.CardWasUsedInMessageWeight;
                            }

                            int oneHourInMillis = 1800000;
                            // If the counter was already bumped within the current window, the
                            // rank uses counter - 1, so repeated sorts in that window do not count
                            // the same showing twice. Example: counter 5, bumped recently, weight
                            // 10, gives 4 × 10 = 40.
                            int shownCounter = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) > coupon.ShownOnMainScreenCounterLastIncrementTimestamp + oneHourInMillis
                                                    ? coupon.ShownOnMainScreenCounter : coupon.ShownOnMainScreenCounter - 1;
                            card.MainScreenRank += shownCounter * PartnerInfo.ShownOnMainScreenCounterWeight;


                            if (coupon.WasOpened)
                            {
                                card.MainScreenRank += PartnerInfo.WasOpenedWeight;
                            }

                            // Only coupons whose ActualPeriod is a PeriodInterval get time-based
                            // weight; other period kinds, such as days-of-week intervals, get none
                            // here.
                            if (coupon.ActualPeriod is PeriodInterval)
                            {
                                PeriodInterval currentPeriodInterval = (coupon.ActualPeriod as PeriodInterval);
                                long currentTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
                                int twoDaysInMillis = 172800000;
                                long boundary = currentPeriodInterval.BeginTimestamp - twoDaysInMillis;
                                // During the 48 hours (172800000 ms) before the period begins, the
                                // coupon gets 30% of ActivityTimeIsComingWeight plus up to 70%
                                // more, in proportion to how close the start is. Example: weight
                                // 100, 12 hours before start, ratio (48-12)/48 = 0.75, giving 30 +
                                // (int)52.5 = 82.
                                if (boundary < currentTimestamp && currentTimestamp < currentPeriodInterval.BeginTimestamp)
                                {
                                    double timeLeftRatio = (double) (currentTimestamp - boundary) / twoDaysInMillis;
                                    card.MainScreenRank += (int) (0.3 *  PartnerInfo.ActivityTimeIsComingWeight);
                                    card.MainScreenRank += (int) (timeLeftRatio * 0.7 *  PartnerInfo.ActivityTimeIsComingWeight);
                                }
                                // Both bounds are strict, so a timestamp exactly at BeginTimestamp
                                // gets neither the coming nor the now weight.
                                if (currentPeriodInterval.BeginTimestamp < currentTimestamp && currentTimestamp < currentPeriodInterval.EndTimestamp)
                                {
                                    card.MainScreenRank += PartnerInfo.ActivityTimeIsNowWeight;
                                }
                            }
                        }

                        // i is the card's index after the priority sort in SortSections. With
                        // PriorityWeight 10, the third card (i = 2) gains 20.
                        card.MainScreenRank += i * PartnerInfo.PriorityWeight;
                    }
                }

                section.Cards.Sort(AbstractCard.MainScreenComparator);
                
                // Without children, only the first CardsCountToShow cards count as shown on the
                // main screen; with children, every card in the parent counts.
                int itemsCountOnMainScreen = Math.Min(section.CardsCountToShow, section.Cards.Count);

                if (section.ChildSections.Count > 0)
                {
                    itemsCountOnMainScreen = section.Cards.Count;
                }

                for (int i = 0; i < itemsCountOnMainScreen; i++)
                {
                    AbstractCard card = section.Cards[i];
                    if (card is Coupon)
                    {
                        var coupon = (card as Coupon);
                        int oneHourInMillis = 1800000;
                        // Each shown coupon is incremented at most once per window, and every
                        // increment requests an immediate save of the model, so the counters
                        // persist.
                        if (LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) > coupon.ShownOnMainScreenCounterLastIncrementTimestamp + oneHourInMillis)
                        {
                            coupon.ShownOnMainScreenCounter++;
                            coupon.ShownOnMainScreenCounterLastIncrementTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
                            Engine.ScheduleSaveModelImmediately();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Exception in SmartCardsInSectionSort", e);
            }
        }

        // Each read re-sorts all sections under the lock and returns the new list. Reading it
        // repeatedly repeats the whole ranking and image scheduling.
        public List<Section> SectionsToView
        {
            get
            {
                lock (Lock)
                {
					SortSections();
                    return SortedSections;
                }
            }
        }

        private static void FilterSections(List<ParentSection> parentSections)
        {
            lock (Lock)
            {
                try
                {
                    // Both loops run backwards, so removing an item does not shift the indices
                    // still to be visited.
                    for (int i = (parentSections.Count - 1); i >= 0; i--)
                    {
                        ParentSection parentSection = parentSections[i];
                        for (int j = (parentSection.ChildSections.Count - 1); j >= 0; j--)
                        {
                            ChildSection childSection = parentSection.ChildSections[j];
                            if (childSection.Cards.Count == 0)
                            {
                                parentSection.ChildSections.Remove(childSection);
                            }
                        }
                        // A parent is dropped only when, after child filtering, it has no children
                        // and no cards of its own.
                        if (parentSection.ChildSections.Count == 0 && parentSection.Cards.Count == 0)
                        {
                            parentSections.Remove(parentSection);
                        }
                    }
                }
                catch (Exception e)
                {
                    LpLogger.LOG_W("Cant filter empty sections", e);
                }
            }
        }

        // Reports emptiness by the same rule FilterSections applies: a parent is empty only with
        // no children and no cards, and any other section is empty when it has no cards.
        private static bool SectionsFilterCondition(Section section)
        {
            return section is ParentSection
                ? (section as ParentSection).ChildSections.Count == 0 && section.Cards.Count == 0
                : section.Cards.Count == 0;
        }

        // Sorts PartnerInfo.Questions in place and returns that same list rather than a copy, so
        // the stored question order changes. Combobox questions also have their Answers sorted in
        // place. If PartnerInfo or its questions are missing, an empty new list is returned.
        public List<Question> GetSortedPersonalInfoQuestions()
        {
            List<Question> retwal = new List<Question>();
            if (PartnerInfo == null || PartnerInfo.Questions == null)
            {
                LpLogger.LOG_W("Empty partner info or questions list");
                return retwal;
            }

            retwal = PartnerInfo.Questions;
            retwal.Sort(Question.PriorityComparator);

            foreach (Question question in retwal)
            {
                if (question.Type == QuestionType.Combobox)
                {
                    question.Answers.Sort(Question.PriorityComparator);
                }
            }
            return retwal;
        }

        // Builds a fresh list: shown cards together with the bonus, discount and pay-with-points
        // cards, followed by HiddenCards. Nulls are removed only from the shown part, and changing
        // the returned list does not affect the model.
        public List<Card> AllCards
        {
            get
            {
                lock (Lock)
                {
                    List<Card> allCards = AllShownCards;
                    allCards.AddRange(HiddenCards);
                    return allCards;
                }
            }
        }

        // Reads Engine.Instance.Model, not this instance, and copies ShownCards with ToList, so
        // callers may modify the result freely. The three loyalty cards are appended when present
        // and every null is removed.
        public List<Card> AllShownCards
        {
            get
            {
                lock (Lock)
                {
                    var shownCards = Engine.Instance.Model.ShownCards.ToList();
                    if (Engine.Instance.Model.BonusCard != null)
                    {
                        shownCards.Add(Engine.Instance.Model.BonusCard);
                    }
                    if (Engine.Instance.Model.DiscountCard != null)
                    {
                        shownCards.Add(Engine.Instance.Model.DiscountCard);
                    }
                    if (Engine.Instance.Model.PayWithPointsCard != null)
                    {
                        shownCards.Add(Engine.Instance.Model.PayWithPointsCard);
                    }
                    shownCards.RemoveAll(card => (card == null));
                    return shownCards;
                }
            }
        }

		public Card GetCardFromHidden(int cardIdToGet)
        {
            return GetCardFromList(HiddenCards, cardIdToGet);
        }

		public Card GetCardFromShown(int cardIdToGet)
        {
            return GetCardFromList(ShownCards, cardIdToGet);
        }

        // Looks in shown, loyalty and hidden cards first. Only if nothing matches does it try the
        // menu, where only Present or Offer menu items return their Coupon; other menu item types
        // give null.
        public Card GetCard(int cardId)
        {
            Card card = GetCardFromList(AllCards, cardId);
            if (card == null && Menu != null)
            {
                MenuCard menuCard = Menu.FindMenuItemById(cardId);
                if (menuCard != null)
                {
                    if (menuCard.MenuCardType == MenuCardType.Present || menuCard.MenuCardType == MenuCardType.Offer)
                    {
                        card = menuCard.Coupon;
                    }
                }
            }
            return card;
        }

        public Card GetStartPresent()
        {
            return GetCardFromList(AllCards, StartPresentId);
        }

        // Returns the first card whose Id matches, or null when none does; duplicates beyond the
        // first are never returned.
        private Card GetCardFromList(List<Card> cards, int cardId)
        {
            lock (Lock)
            {
                return cards.FirstOrDefault(card => card.Id == cardId);
            }
        }

		public void AddCardToShown(Card card)
        {
            AddCardToList(ShownCards, card);
        }

		public void AddCardToHidden(Card card)
        {
            AddCardToList(HiddenCards, card);
        }

        // Refuses a card already contained in the list or a null card; it only logs an error and
        // does not throw, so callers get no signal that nothing was added.
        private static void AddCardToList(List<Card> cards, Card card)
        {
            lock (Lock)
            {
                if (cards.Contains(card))
                {
					LpLogger.LOG_E("Cant add card in the model! Card with card id = " + card.Id + " already exists.");
                    return;
                }
                if (card == null)
                {
                    LpLogger.LOG_E("Cant add NULL card");
                    return;
                }
                cards.Add(card);
            }
        }

		public void UpdateCardInHidden(Card card)
        {
            UpdateCardInList(HiddenCards, card);
        }

		public void UpdateCardInShown(Card card)
        {
            UpdateCardInList(ShownCards, card);
        }

        // Replaces the stored card that has the same Id with the new object. Cached images are
        // deleted only when the Version differs, so an update with the same version keeps the
        // image cache.
        private static void UpdateCardInList(List<Card> cards, Card newCard)
        {
            lock (Lock)
            {
                foreach (Card oldCard in cards.Where(card => card.Id == newCard.Id))
                {
					LpLogger.LOG_I("Updating card: " + oldCard.Id);
                    if (oldCard.Version != newCard.Version)
                    {
                        ImagesCache.DeleteImage(oldCard.BigImage);
                        ImagesCache.DeleteImage(oldCard.PreviewImage);
                    }
                    // Returning right after Remove and Add keeps the foreach from continuing over
                    // the changed list, which would throw. Only the first card with that id is
                    // replaced.
                    cards.Remove(oldCard);
                    cards.Add(newCard);
                    return;
                }
				// Unlike add and remove, a missing id is an error here and throws instead of
				// logging.
				throw new Exception("Cant update card in the model! No card with card id = " + newCard.Id);
            }
        }

		public void RemoveCardFromHidden(int cardIdToRemove)
        {
            RemoveCardFromList(HiddenCards, cardIdToRemove);
        }

		 public void RemoveCardFromShown(int cardIdToRemove)
        {
            RemoveCardFromList(ShownCards, cardIdToRemove);
        }

		// Removes only the first card with that id and deletes its big and preview images from the
		// cache. The return after Remove stops the enumeration before the changed list is iterated
		// again.
		private static void RemoveCardFromList(List<Card> cards, int cardIdToRemove)
        {
            lock (Lock)
            {
                foreach (Card card in cards.Where(card => card.Id == cardIdToRemove))
                {
                    ImagesCache.DeleteImage(card.BigImage);
                    ImagesCache.DeleteImage(card.PreviewImage);
                    cards.Remove(card);
                    return;
                }
                LpLogger.LOG_E("Cant remove card from model! No card with card id = " + cardIdToRemove);
            }
        }

		 // Moves the engine's instance of the card, found by GetCard, rather than the passed
		 // object. For presents, the passed card's ValidationInfo is copied onto it first. Removal
		 // goes through RemoveCardFromList, so the card's cached images are deleted as part of the
		 // move.
		 public void MoveCardFromHiddenToShown(Card card)
        {
            lock (Lock)
            {
                var cardFromHidden = GetCardFromHidden(card.Id);
                var cardFromEngine = Engine.Instance.Model.GetCard(card.Id);
                if (cardFromHidden == null)
                {
                    LpLogger.LOG_E("Cant find hidden card in the model! No card with card id = " + card.Id);
                    return;
                }
                RemoveCardFromHidden(card.Id);
                if (cardFromEngine is Present)
                {
                    (cardFromEngine as Present).ValidationInfo = (card as Present).ValidationInfo;
                }
                AddCardToShown(cardFromEngine);
            }
        }
        

		// Mirror of MoveCardFromHiddenToShown: the engine's instance is moved from ShownCards to
		// HiddenCards, its present ValidationInfo is taken from the argument and its cached images
		// are deleted on removal.
		public void MoveCardFromShownToHidden(Card card)
        {
            lock (Lock)
            {
                var cardFromShown = GetCardFromShown(card.Id);
                var cardFromEngine = Engine.Instance.Model.GetCard(card.Id);
                if (cardFromShown == null)
                {
                    LpLogger.LOG_E("Cant find shown card in the model! No card with card id = " + card.Id);
                    return;
                }
                RemoveCardFromShown(card.Id);
                if (cardFromEngine is Present)
                {
                    (cardFromEngine as Present).ValidationInfo = (card as Present).ValidationInfo;
                }
                AddCardToHidden(cardFromEngine);
            }
        }


        // Returns true when the stored bonus card changed: it was set from null, replaced by a
        // different version or cleared to null. With the same version, only its ValidationInfos
        // are refreshed and filtered against pendings, and false is returned. Example: stored
        // version 3, incoming 4: old preview deleted, new preview load scheduled, card replaced,
        // true.
        public bool SetBonusCard(BonusCard bonusCard)
        {
            lock (Lock)
            {
                if (BonusCard == null && bonusCard == null)
                {
                    return false;
                }
                if (BonusCard == null)
                {
                    BonusCard = bonusCard;
                    return true;
                }
                if (bonusCard != null)
                {
                    if (bonusCard.Version == BonusCard.Version)
                    {
                        BonusCard.ValidationInfos = bonusCard.ValidationInfos;
                        RemoveUsedInPendingsValidationCodes(BonusCard);
                        return false;
                    }
                    ImagesCache.DeleteImage(BonusCard.PreviewImage);
                    Engine.ScheduleHighPriorityLoadLpImage(bonusCard.PreviewImage);
                }
                // Reached with a null argument when a card is stored, which clears it; in that
                // case no image is deleted.
                BonusCard = bonusCard;
                return true;
            }
        }

        // Same version rules as SetBonusCard, applied to DiscountCard.
        public bool SetDiscountCard(DiscountCard discountCard)
        {
            lock (Lock)
            {
                if (DiscountCard == null && discountCard == null)
                {
                    return false;
                }
                if (DiscountCard == null)
                {
                    DiscountCard = discountCard;
                    return true;
                }
                if (discountCard != null)
                {
                    if (discountCard.Version == DiscountCard.Version)
                    {
                        DiscountCard.ValidationInfos = discountCard.ValidationInfos;
                        RemoveUsedInPendingsValidationCodes(DiscountCard);
                        return false;
                    }
                    ImagesCache.DeleteImage(DiscountCard.PreviewImage);
                    Engine.ScheduleHighPriorityLoadLpImage(discountCard.PreviewImage);
                }
                DiscountCard = discountCard;
                return true;
            }
        }

        // Same version rules as SetBonusCard, applied to PayWithPointsCard.
        public bool SetPayWithPointsCard(PayWithPointsCard payWithPointsCard)
        {
            lock (Lock)
            {
                if (PayWithPointsCard == null && payWithPointsCard == null)
                {
                    return false;
                }
                if (PayWithPointsCard == null)
                {
                    PayWithPointsCard = payWithPointsCard;
                    return true;
                }
                if (payWithPointsCard != null)
                {
                    if (payWithPointsCard.Version == PayWithPointsCard.Version)
                    {
                        PayWithPointsCard.ValidationInfos = payWithPointsCard.ValidationInfos;
                        RemoveUsedInPendingsValidationCodes(PayWithPointsCard);
                        return false;
                    }
                    ImagesCache.DeleteImage(PayWithPointsCard.PreviewImage);
                    Engine.ScheduleHighPriorityLoadLpImage(payWithPointsCard.PreviewImage);
                }
                PayWithPointsCard = payWithPointsCard;
                return true;
            }
        }

        // Unlike the card helpers, this throws on a section already in the list or on null instead
        // of only logging.
        public void AddSection(Section section)
        {
            lock (Lock)
            {
                if (Sections.Contains(section))
                {
					throw new Exception("Can't add section to the model! " + section + " already exists.");
                }
                if (section == null)
                {
                    throw new Exception("Can't add NULL section");
                }
                Sections.Add(section);
            }
        }

        // Removing by id first lets the replacement object be added without the duplicate check
        // failing. If no section has that id, this simply adds it. The old section's header image
        // is deleted even when the new one uses the same image.
        public void UpdateSection(Section sectionToUpdate)
        {
            RemoveSection(sectionToUpdate.Id);
            AddSection(sectionToUpdate);
        }

        // Removes only the first section with the id, deletes its header image, and does nothing
        // when the id is absent. The return right after Remove keeps the enumeration valid.
        public void RemoveSection(int sectionIdToDelete)
        {
            lock (Lock)
            {
                foreach (Section section in Sections.Where(section => section.Id == sectionIdToDelete))
                {
                    ImagesCache.DeleteImage(section.HeaderImage);
                    Sections.Remove(section);
                    return;
                }
            }
        }

        public bool HasPromoCode()
        {
            return EnteredPromoCode != NoPromoCodeEnteredYet;
        }

        public void ClearPromoCode()
        {
            EnteredPromoCode = NoPromoCodeEnteredYet;
        }

        // A pending entry is matched on both card id and the client timestamp of its use. For each
        // response at most one pending is removed, and the break stops iteration of the list just
        // changed. Responses with no match are ignored.
        public void ApplyPendingResponses(List<PendingResponse> pendingResponses)
        {
            lock (Lock)
            {
                foreach (PendingResponse pendingResponse in pendingResponses)
                {
                    foreach (
						Pending pendingToDelete in
							Pendings.Where(
								pending => pending.CardId == pendingResponse.CardId && pending.UseTimestamp == pendingResponse.ClientTimeStamp))
                    {
                        Pendings.Remove(pendingToDelete);
                        break;
                    }
                }
            }
        }

        // Drops validation codes that are already consumed by a waiting pending, so the card does
        // not offer them again. The loop walks a copy of ValidationInfos, which allows removing
        // from the original during iteration.
        public void RemoveUsedInPendingsValidationCodes(LoyaltyCard loyaltyCard)
        {
            lock (Lock)
            {
                var pendings = new List<Pending>(Pendings);
			    foreach (ValidationInformation validationInformation in new List<ValidationInformation>(loyaltyCard.ValidationInfos))
                {
                    if (pendings.Any(pending => validationInformation.Equals(pending.ValidationInfo)))
                    {
                        loyaltyCard.ValidationInfos.Remove(validationInformation);
                    }
                }
            }
        }

        // Builds a multi-line diagnostic dump under the lock: corrected server time, persistence
        // settings, device account names, social login state and ids, ClientId and the decrypted
        // points balance.
        public override string ToString()
        {
            lock (Lock)
            {
                var stringBuilder = new StringBuilder();

                stringBuilder.AppendLine("======================= CURRENT MODEL =======================");
                stringBuilder.AppendLine("CorrectedCurrentTimestamp: " + LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow));
                stringBuilder.AppendLine("==================== PERSISTENCE FIELDS ====================");
                stringBuilder.AppendLine(" - PartnerId: " + Engine.Instance.PersistenceFields.PartnerId);
                stringBuilder.AppendLine(" - Server: " + Engine.Instance.PersistenceFields.ServerUrl);
                stringBuilder.AppendLine(" - Build: " + LpBackend.Instance.PlatformConfiguration.BuildVersion);
                stringBuilder.AppendLine(" - ApplicationVersion: " + LpBackend.Instance.PlatformConfiguration.ApplicationVersion);
                stringBuilder.AppendLine("==================== ANDROID FIELDS ====================");
                // Any failure reading Android accounts, for example without a context or
                // permission, is swallowed, so that section of the dump is just left empty.
                try
                {
                    var accounts = Android.Accounts.AccountManager.Get(global::Frontend.LpFrontend.Context).GetAccounts();
                    foreach (Android.Accounts.Account account in accounts)
                    {
                        stringBuilder.AppendLine(" - " + account.Type + ": " + account.Name);
                    }
                }
                catch (Exception)
                {
                    // Ignored.
                }


                stringBuilder.AppendLine("==================== MODEL FIELDS ====================");
                stringBuilder.AppendLine(" - PublicId: " + PublicId);
                stringBuilder.AppendLine(" - IsLoggedIn (Facebook): " + LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Facebook));
                if (LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Facebook))
                {
                    stringBuilder.AppendLine(" - Facebook account id: " + FacebookAccount.Id);

                }
                stringBuilder.AppendLine(" - IsLoggedIn (Vkontakte): " + LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Vkontakte));
                if (LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Vkontakte))
                {
                    stringBuilder.AppendLine(" - Vkontakte account id: " + VkontakteAccount.Id);
                }
                stringBuilder.AppendLine(" - IsLoggedIn (Twitter): " + LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Twitter));
                if (LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Twitter))
                {
                    stringBuilder.AppendLine(" - Twitter account id: " + TwitterAccount.Id);
                }
                stringBuilder.AppendLine(" - IsLoggedIn (Odnoklassniki): " + LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Odnoklassniki));
                
                stringBuilder.AppendLine(" - ClientId: " + ClientId);
                stringBuilder.AppendLine(" - PointsAmount: " + GetPointsAmount());
                stringBuilder.AppendLine("===================== END MODEL =====================");
                return stringBuilder.ToString();
            }
        }

        [DataMember]
        public string TimeZoneOffset { get; set; }

        [DataMember]
        public int LastOutletId { get; set; }

        // Parses offsets written like "UTC+03:00": "UTC" and "+" are stripped, leaving "03:00",
        // which gives (3 × 60 + 0) × 60 × 1000 = 10800000 ms. A null offset gives 0. A value
        // without a colon has no split[1] and throws IndexOutOfRangeException, and non-numeric
        // parts make Convert.ToInt32 throw FormatException.
        public long GetTimeZoneOffsetMillis()
        {
            if (TimeZoneOffset == null)
            {
                return 0;
            }
            string[] split = TimeZoneOffset.Replace("UTC", "").Replace("+", "").Split(':');
            int hours = Convert.ToInt32(split[0]);
            int minutes = Convert.ToInt32(split[1]);

            return ((hours * 60) + minutes) * 60 * 1000;
        }


        // Exactly one of the two flags ends up true. A blank or whitespace UserDataServerAddress
        // sends user data with sync; any other address sends it to that separate server instead.
        public void SetCorrectUserDataFlags()
        {
            if (string.IsNullOrWhiteSpace(UserDataServerAddress))
            {
                NeedToSendUserDataOnPisServer = false;
                NeedToSendUserDataInSync = true;
            }
            else
            {
                NeedToSendUserDataOnPisServer = true;
                NeedToSendUserDataInSync = false;
            }
        }
    }
}
