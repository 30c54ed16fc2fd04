/*
 * Turns the server's XML reply to a sync request into typed fields that callers read once Parse
 * has run. Parse walks the root element in a fixed order. It sets flags, ids and timestamps
 * directly and hands sub-trees to private helpers that build messages, loyalty cards, sections and
 * coupon cards. Several helpers also reach into Engine.Instance.Model while parsing: likes are
 * removed from the social accounts, and removed or moved cards and sections are looked up among
 * existing model objects instead of being built anew. Most helpers catch and log their own errors,
 * so one bad card, section or loyalty card is dropped while the rest of the reply still parses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;
using static BackendLibrary.SocialNetworks.SocialAccount;
using TorriDor.ModelFolder.Cards.Coupons;
using ModelFolder.Cards.Coupons;
using Engine = BackendLibrary.Backend.EngineFolder.Engine;
using Section = BackendLibrary.Backend.ModelFolder.Section;
using BackendLibrary.Backend.ModelFolder.Internal;

namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Every property and field keeps its default value until Parse fills it, so a caller must
	/// invoke Parse before reading anything from this object.
	/// </summary>
	public class SyncResponse : Response
	{

		#region Constructors

		/// <summary>
		/// The raw reply text goes straight to the base Response and nothing is parsed here, so
		/// construction alone leaves every property unset.
		/// </summary>
		public SyncResponse(string response)
			: base(response)
		{
		}

		#endregion

        #region Properties
        /// <summary>
        /// Флаги устанавливаются до события получения ответа
        /// Для того чтобы сервер мог передать в одном запросе и кэшировать и актуализировать
        /// </summary>
        public Wipe Wipe;
        public long CurrentServerTimestamp { get; set; } // время на сервере в сек
        public int PointsAmount { get; set; }//кол-во очков
        public bool SubscriptionToPush { get; set; }

        /// <summary>
        /// Ends up Info unless the first logs element in the reply names debug, warn or error.
        /// </summary>
        public LogLevel LogLevel { get; set; }
        /// <summary>
        /// Null unless the reply has an update element that carries a type attribute.
        /// </summary>
        public UpdateInfo UpdateInfo { get; set; }

        /// <summary>
        /// PPServer and PPServerGate both come from the payment-processing-server element, and
        /// UserDataServerAddress comes from user-data-server; each falls back to an empty string,
        /// not null, when its element is missing.
        /// </summary>
        public string PPServer;
		public string PPServerGate;
		public string UserDataServerAddress;

        /// <summary>
        /// Stays 0 when the reply has no birthday-present element.
        /// </summary>
        public int BirthdayPresentId { get; set; }
        public int StartPresentId { get; set; } // Id подарка для подарка Новичку

	    /// <summary>
	    /// Read only when the start-present element has a can-use-now attribute. The reason text is
	    /// filled only when that attribute is false, so it stays null in every other case.
	    /// </summary>
	    public bool CanUseStartPresentNow { get; set; }
	    public string CantUseStartPresentReason { get; set; }

        public bool AskToLeaveMarketFeedback { get; set; } // Flag id need to ask user leave market feedback

        /// <summary>
        /// The add and update lists are built from the XML. The remove and from-hidden-to-shown
        /// lists hold cards fetched from the current model by id, so they refer to objects the
        /// model already owns.
        /// </summary>
        public List<Card> HiddenAddCards { get; set; }
        public List<Card> HiddenRemoveCards { get; set; }
        public List<Card> HiddenUpdateCards { get; set; }
        public List<Card> FromHiddenToShownCards { get; set; }

        /// <summary>
        /// Filled the same way as the hidden lists, from the shown branch of the coupons element,
        /// with from-shown-to-hidden as the move list.
        /// </summary>
        public List<Card> ShownAddCards { get; set; }
        public List<Card> ShownRemoveCards { get; set; }
        public List<Card> ShownUpdateCards { get; set; }
        public List<Card> FromShownToHiddenCards { get; set; }
    
        /// <summary>
        /// Left null when the reply has no features element. Balances, by contrast, is always set
        /// to a list, which may be empty.
        /// </summary>
        public List<string> Features { get; set; }
        public List<Balance> Balances { get; set; }

        public BonusCard BonusCard { get; set; } // Может быть Null
        public DiscountCard DiscountCard { get; set; }
        public PayWithPointsCard PayWithPointsCard { get; set; }

        public List<PendingResponse> PendingResponses { get; set; } // Может быть Null

	    public List<ServerMessage> Messages { get; set; } // Может быть Null

		/// <summary>
		/// Parse always sets this to a list. A parse error inside the personal info yields an empty
		/// list rather than null.
		/// </summary>
		public List<EnteredAnswer> EnteredAnswers { get; set; }

        public bool PromoCodeEnabled { get; set; }
        public string TextToAskPromoCode { get; set; }
        public string TextDoYouHavePromoCode { get; set; }

	    public bool UserValidatedPresent { get; set; } //Ответ на вопрос: "Waiter validated present"
		public bool UserValidatedBonusCard { get; set; } //Ответ на вопрос: "Waiter validated bonus-card"

		/// <summary>
		/// Read from the sections element without a presence check; the offers and presents ids
		/// beside it are optional and stay 0 when absent.
		/// </summary>
		public int WindowsPhoneFixedSectionId { get; set; }
        /// <summary>
        /// Sections to add and update are built from the XML. Sections to remove are resolved
        /// through Section.GetSectionById from their ids alone.
        /// </summary>
        public List<Section> SectionsToAdd { get; set; }
        public List<Section> SectionsToRemove { get; set; }
        public List<Section> SectionsToUpdate { get; set; }

	    /// <summary>
	    /// Each of these flags is true only when the matching marker element exists in the reply;
	    /// the element's content is not read.
	    /// </summary>
	    public bool NeedToUpdateTexts { get; set; }
        public bool NeedToUpdatePartnerInfo { get; set; }
        public bool NeedToUpdateMenu { get; set; }
        public bool NeedToUpdateGiftCertificates { get; set; }

		public InviteFriendPromoCode InviteFriendPromoCode { get; set; }
		public PhoneConfirmation PhoneConfirmation { get; set; }

        public int LastOutletId { get; set; } // если -1, то ответ не содержит элемента
        /// <summary>
        /// Stays 0 when the attribute is absent. ParseSections also compares parent section ids
        /// against it to pick a default card count, so it must be set before sections are parsed.
        /// </summary>
        public int OffersSectionId { get; set; }
        public int PresentsSecionId { get; set; }

        public List<ImageServer> ImageServers { get; set; }

        /// <summary>
        /// Taken from the last-edit-timestamp attribute of the same current-personal-info element
        /// whose entered answers fill EnteredAnswers.
        /// </summary>
        public long UserDataLastEditTimestamp { get; set; }
        public bool NeedToUpdateGeozones { get; set; }
        /// <summary>
        /// Holds the offset attribute of time-zone-info as text, or the literal "UTC+03:00" when
        /// that element is missing.
        /// </summary>
        public string TimeZoneOffset { get; set; }
        #endregion
        #region Overrides
        /// <summary>
        /// Order matters here. OffersSectionId is read before ParseSections runs because parent
        /// sections use it for their default card count. ParseLikes changes the model as soon as it
        /// is reached, so an exception later in Parse leaves those removals in place. Elements such
        /// as points, start-present, current-personal-info, sections and coupons are read without a
        /// Contains check, unlike the optional elements guarded below. Conversions in this method
        /// itself are not caught, so a malformed value there stops Parse.
        /// </summary>
        public override void Parse()
		{
			// Convert.ToInt64 throws on text that is not a whole number, and nothing in Parse
			// catches it.
			CurrentServerTimestamp = Convert.ToInt64(RootElement.GetAttributeValue("current-server-timestamp"));
			
            ProtocolVersion = RootElement.GetAttributeValue("protocol-version");
			
            // Reads the amount attribute of the points element; no presence check is made first.
            PointsAmount = Convert.ToInt32(RootElement.GetElement("points").GetAttributeValue("amount"));// количество очков
			
            NeedToUpdateTexts = RootElement.Contains("update-texts-i18n");
            NeedToUpdatePartnerInfo = RootElement.Contains("update-partner-info");
            NeedToUpdateMenu = RootElement.Contains("update-menu"); // объект меню
            NeedToUpdateGiftCertificates = RootElement.Contains("update-gift-certificates");
		    NeedToUpdateGeozones = RootElement.Contains("update-geofences");

            // The start-present-id attribute is always read, while can-use-now is optional and
            // checked before use.
            var startPresentElement = RootElement.GetElement("start-present");
            StartPresentId = Convert.ToInt32(startPresentElement.GetAttributeValue("start-present-id"));
            if(startPresentElement.Attribute("can-use-now") != null)
            {
                CanUseStartPresentNow = Convert.ToBoolean(startPresentElement.GetAttributeValue("can-use-now"));
                if(!CanUseStartPresentNow)
                {
                    // The reason is the start-present element's own text content, not an
                    // attribute.
                    CantUseStartPresentReason = startPresentElement.Value;
                }
            }
			
			// The -1 is set before the check, so a missing last-sales-outlet element and one
			// without an id attribute both leave -1. For example, an element with id="12" gives
			// 12, and an element with no id gives -1.
			LastOutletId = -1; // default
            if(RootElement.Contains("last-sales-outlet"))
            {
                var sales = RootElement.GetElement("last-sales-outlet");
                var id = sales.Attribute("id");
                if(id != null)
                {
                    LastOutletId = Convert.ToInt32(id.Value);
                }
            }
				
		    var birthday = RootElement.GetElement("birthday-present");
            if(birthday != null)
            {
                // Only reached when birthday-present exists; otherwise the id keeps its default of
                // 0.
                BirthdayPresentId = Convert.ToInt32(birthday.GetAttributeValue("birthday-present-id"));
            }
			
            //Get invite friend promocode
            if (RootElement.Contains("invite-friend-promo-code"))
            {
				// The code and its expiration both come from the same invite-friend-promo-code
				// element; the code is parsed as an int and the expiration as a long timestamp.
				int code = Convert.ToInt32(RootElement.GetElement("invite-friend-promo-code").GetAttributeValue("code"));
				long expirationTs = Convert.ToInt64(RootElement.GetElement("invite-friend-promo-code").GetAttributeValue("expiration-timestamp"));
                InviteFriendPromoCode = new InviteFriendPromoCode(code, expirationTs);
            }
			
            //Social networks
            if (RootElement.Contains("social-networks-likes"))
            {
                // Likes listed here are removed from the model's social accounts right away, not
                // stored on this response.
                ParseLikes();
            }

			// Parse wipe enums
			if(RootElement.Contains("wipe"))
			{
				// Each wipe type found is OR-ed into the Wipe flags. The flags start from the
				// enum's default value, so unknown types leave them unchanged.
				ParseWipeElement();
			}

            // Features
            if (RootElement.Contains("features"))
            {
                // One string per feature, taken from its name attribute and kept in XML order.
                Features = ParseFeatures();
            }

            // Balances
            Balances = new List<Balance>();
            if (RootElement.Contains("balances"))
            {
                ParseBalances();
            }

			// Check phone
			if(RootElement.Contains("phone-confirmation"))
			{
				// The whole phone-confirmation element is handed to the shared XElementExtentions
				// helper.
				PhoneConfirmation = XElementExtentions.ParsePhoneConfirmation(RootElement.GetElement("phone-confirmation"));
			}

			// Customer on push subscription
			if(RootElement.Contains("subscription-to-push"))
			{
				// This flag and the three below use GetAttributeValueTag for their values. Each
				// one keeps its default of false when its tag is absent.
				SubscriptionToPush = Convert.ToBoolean(RootElement.GetAttributeValueTag("subscription-to-push"));
			}

			// Ask to leave market feedback
			if(RootElement.Contains("show-leave-comment-in-app-store-messagebox"))
			{
				AskToLeaveMarketFeedback = Convert.ToBoolean(RootElement.GetAttributeValueTag("show-leave-comment-in-app-store-messagebox"));
			}

			// Validated present
			if(RootElement.Contains("user-validated-present"))
			{
				UserValidatedPresent = Convert.ToBoolean(RootElement.GetAttributeValueTag("user-validated-present"));
			}

			// Validated bonus-card
			if(RootElement.Contains("user-validated-bonuscard"))
			{
				UserValidatedBonusCard = Convert.ToBoolean(RootElement.GetAttributeValueTag("user-validated-bonuscard"));
			}

            // Enter promo code
            if (RootElement.Contains("enter-promo-code"))
            {
                // The enabled attribute and both prompt texts come from the same element. The
                // texts are read as CDATA children.
                var element = RootElement.GetElement("enter-promo-code");
                PromoCodeEnabled = Convert.ToBoolean(element.GetAttributeValue("enabled"));
                TextToAskPromoCode = element.GetCData("text-to-ask-promo-code");
                TextDoYouHavePromoCode = element.GetCData("text-do-you-have-promo-code");
            }
            else
            {
                // Set explicitly so the flag is false whenever the reply carries no
                // enter-promo-code element.
                PromoCodeEnabled = false;
            }
			
		    // The current-personal-info element is read twice: its timestamp here, and its
		    // entered-answer children in ParsePersonalInfoElement.
		    UserDataLastEditTimestamp = Convert.ToInt64(RootElement.GetElement("current-personal-info")
		                                                           .GetAttributeValue("last-edit-timestamp"));
		    EnteredAnswers = ParsePersonalInfoElement();
			
			UpdateInfo = ParsePoliteUpdateElement();
			
            // ParseUses returns null on any error, including an unknown use type. This property
            // can therefore be null even when a uses element was sent.
            PendingResponses = ParseUses();
			
		    if (RootElement.Contains("bonuscard"))
		    {
		        // The as cast yields null both when ParseLoyaltyCard fails and returns null and
		        // when it builds some other card type. The same holds for the two cards below.
		        BonusCard = ParseLoyaltyCard("bonuscard") as BonusCard;
		    }
			
		    if (RootElement.Contains("discountcard"))
		    {
		        DiscountCard = ParseLoyaltyCard("discountcard") as DiscountCard;
		    }
			
		    if (RootElement.Contains("pay-with-points-card"))
		    {
		        PayWithPointsCard = ParseLoyaltyCard("pay-with-points-card") as PayWithPointsCard;
		    }
			
		    // The sections element and its wp-fixed-section-id are required. The offers and
		    // presents ids are optional and must be read before ParseSections runs.
		    var sectionsElement = RootElement.GetElement("sections");
		    WindowsPhoneFixedSectionId = Convert.ToInt32(sectionsElement.GetAttributeValue("wp-fixed-section-id"));
            if (sectionsElement.Attribute("offers-section-id") != null)
            {
                OffersSectionId = Convert.ToInt32(sectionsElement.GetAttributeValue("offers-section-id"));
            }
            if (sectionsElement.Attribute("presents-section-id") != null)
            {
                PresentsSecionId = Convert.ToInt32(sectionsElement.GetAttributeValue("presents-section-id"));
            }
			
            // Add and update entries are fully parsed. Remove entries are matched by id to
            // existing sections.
            SectionsToAdd = ParseSections(sectionsElement.GetElementsList("add", "section"));
            SectionsToUpdate = ParseSections(sectionsElement.GetElementsList("update", "section"));
            SectionsToRemove = ParseSectionsRemove(sectionsElement.GetElementsList("remove", "section"));

            // Coupons are split into hidden and shown branches, and each branch has its own add,
            // update, remove and move lists.
            var hiddenCardsElement = RootElement.GetElement("coupons").GetElement("hidden");
            HiddenAddCards = ParseCards(hiddenCardsElement.GetElementsList("add", "coupon"));
            HiddenUpdateCards = ParseCards(hiddenCardsElement.GetElementsList("update", "coupon"));
            HiddenRemoveCards = ParseCardsRemove(hiddenCardsElement.GetElementsList("remove", "coupon"));
            FromHiddenToShownCards = ParseCardsFromTo(hiddenCardsElement.GetElementsList("from-hidden-to-shown", "coupon"));

            var shownCardsElement = RootElement.GetElement("coupons").GetElement("shown");
            ShownAddCards = ParseCards(shownCardsElement.GetElementsList("add", "coupon"));
            ShownUpdateCards = ParseCards(shownCardsElement.GetElementsList("update", "coupon"));
            ShownRemoveCards = ParseCardsRemove(shownCardsElement.GetElementsList("remove", "coupon"));
            FromShownToHiddenCards = ParseCardsFromTo(shownCardsElement.GetElementsList("from-shown-to-hidden", "coupon"));

            // Image servers are parsed without a catch, so a bad priority value stops Parse.
            ImageServers = ParseImageServers();
			
		    // Both payment values need the payment-processing-server element; each falls back to
		    // an empty string on its own when the element is missing.
		    PPServer = RootElement.Contains("payment-processing-server") ? RootElement.Element("payment-processing-server").GetAttributeValue("url") : "";
		    PPServerGate = RootElement.Contains("payment-processing-server") ? RootElement.Element("payment-processing-server").GetAttributeValue("payment-gateway") : "";
		    UserDataServerAddress = RootElement.Contains("user-data-server") ? RootElement.Element("user-data-server").GetAttributeValue("url") : "";

		    // A missing time-zone-info element gives the fixed fallback text rather than null.
		    TimeZoneOffset = RootElement.Contains("time-zone-info") ? RootElement.Element("time-zone-info").GetAttributeValue("offset") : "UTC+03:00";

		    LogLevel = ParseLogLevelElement();
			
		    // Messages are parsed last. Feedback forms inside them take LastOutletId from the
		    // existing model, not from the LastOutletId this reply just set.
		    Messages = ParseMessages();
		}

	    /// <summary>
	    /// Builds one ImageServer for each image-server element from its url and integer priority.
	    /// Order follows the XML, and no sorting is done here.
	    /// </summary>
	    private List<ImageServer> ParseImageServers()
	    {
		    return RootElement.GetElementsList("image-servers", "image-server")
		                      .Select(element => new ImageServer(element.GetAttributeValue("url"),
		                                                         Convert.ToInt32(element.GetAttributeValue("priority"))))
		                      .ToList();
	    }

	    /// <summary>
	    /// Returns an empty list, not null, when the reply has no messages element. Each message's
	    /// type attribute selects a ServerMessage factory, and unknown types are logged and
	    /// skipped.
	    /// </summary>
	    private List<ServerMessage> ParseMessages()
	    {
	        var messagesList = new List<ServerMessage>();
	        if (RootElement.Contains("messages"))
	        {
	            var messagesListElements = RootElement.GetElementsList("messages", "message");
	            foreach (var messagesElement in messagesListElements)
	            {
	                ServerMessage message;
	                var type = messagesElement.GetAttributeValue("type");
	                // A missing expiration-timestamp leaves 0.
	                var expirationTS = (long)0;
	                if(messagesElement.Attribute("expiration-timestamp") != null)
	                {
	                    expirationTS = Convert.ToInt64(messagesElement.GetAttributeValue("expiration-timestamp"));
	                }
	                switch (type)
	                {
	                    // Text messages take their body from the element's text content; the extra
	                    // data comes from attributes.
	                    case "text-plain":
	                        var textPlain = messagesElement.Value;
	                        message = ServerMessage.CreateTextOnly(textPlain, expirationTS, -1);
	                        break;
	                    case "text-with-points":
	                        var textWithPoints = messagesElement.Value;
	                        var points = Convert.ToInt32(messagesElement.GetAttributeValue("points"));
	                        var pointsString = messagesElement.GetAttributeValue("points-string");
	                        message = ServerMessage.CreateTextWithPoints(textWithPoints, points, pointsString, expirationTS, -1);
	                        break;
	                    case "text-with-card":
	                        var textWithCard = messagesElement.Value;
	                        var cardId = Convert.ToInt32(messagesElement.GetAttributeValue("card-id"));
	                        // Result blocks until the asynchronous factory has built the card
	                        // message, so ParseMessages waits here.
	                        message = ServerMessage.CreateTextWithCard(textWithCard, cardId, expirationTS, -1).Result;
	                        break;
	                    case "text-with-url":
	                        var textWithUrl = messagesElement.Value;
	                        var url = messagesElement.GetAttributeValue("url");
	                        // Button text is null when the attribute is absent, so the factory
	                        // receives no custom caption.
	                        var buttonText = messagesElement.Attribute("button-text") != null ? messagesElement.GetAttributeValue("button-text") : null;
	                        message = ServerMessage.CreateOpenUrl(textWithUrl, url, buttonText, expirationTS, -1);
	                        break;
	                    case "text-with-phone-number":
	                        var textWithPhoneNumber = messagesElement.Value;
	                        var phoneNumber = messagesElement.GetAttributeValue("phone");
	                        message = ServerMessage.CreateMakeCall(textWithPhoneNumber, phoneNumber, expirationTS, -1);
	                        break;
	                    case "points-only":
	                        var currentPoints = Convert.ToInt32(messagesElement.GetAttributeValue("points"));
	                        var pointsStrings = messagesElement.GetAttributeValue("points-string");
	                        message = ServerMessage.CreatePointsOnly(currentPoints, pointsStrings, expirationTS, -1);
	                        // Only this message type has its VisualType changed after it is
	                        // created.
	                        message.VisualType = MessageVisualType.BadgePoints;
	                        break;
	                    case "feedback-form":
	                        // For a feedback form, the element's text is the launch source. When
	                        // that text is blank, the form uses the Default type and the partner's
	                        // stored feedback prompt from the model.
	                        var launchSources = messagesElement.Value;
	                        // The client coupon id and order id each fall back to 0 when absent.
	                        var clientCouponId =
	                            messagesElement.GetAttributeValue("client-coupon-id") != null
	                                ? Convert.ToInt32(messagesElement.GetAttributeValue("client-coupon-id"))
	                                : 0;
	                        var orderId = messagesElement.GetAttributeValue("order-id") != null
	                            ? Convert.ToInt32(messagesElement.GetAttributeValue("order-id"))
	                            : 0;

	                        if (String.IsNullOrWhiteSpace(launchSources))
	                        {
	                            message = ServerMessage.CreateFeedbackForm(FeedbackType.Default,
	                                                                        Engine.Instance.Model
	                                                                              .PartnerInfo.TextLeaveFeedbackAfterBonusCardValidation,
	                                                                        expirationTS,
	                                                                        clientCouponId ,
	                                                                        orderId,
	                                                                        Engine.Instance.Model.LastOutletId,-1,false);
	                        }
	                        else
	                        {
	                            // The feedback-type attribute is read only when launch text is
	                            // present; ParseFeedbackType maps it.
	                            var feedbackType = ParseFeedbackType(messagesElement.GetAttributeValue("feedback-type"));
	                            message = ServerMessage.CreateFeedbackForm(feedbackType, launchSources, expirationTS, clientCouponId ,orderId, Engine.Instance.Model.LastOutletId,-1,false);
	                        }

	                        // Нельзя добавить больше одной фидбечной формы с одним и тем же тегом
	                        if (messagesList.Any(serverMessage => serverMessage.FeedbackType == message.FeedbackType))
	                        {
	                            // Continue skips the Add below, so the first form for each
	                            // FeedbackType wins. For example, two forms that both resolve to
	                            // Default keep only the first one.
	                            continue;
	                        }
	                        break;
	                    default:
	                        // Continue also skips the null check and Add, so unsupported types
	                        // never reach the list.
	                        LpLogger.LOG_W("Unsupported message type: " + type);
	                        continue;
	                }

	                // Messages that get past the switch are added only when the factory returned a
	                // non-null object.
	                if (message != null)
	                {
	                    messagesList.Add(message);
	                }
	            }
	        }
	        return messagesList;
	    }

		/// <summary>
		/// Collects the name attribute of each feature child of the features element.
		/// </summary>
		private List<string> ParseFeatures()
		{
			return RootElement.GetElementsList("features", "feature")
							  .Select(featureElement => featureElement.GetAttributeValue("name"))
							  .ToList();
		}

		/// <summary>
		/// Each balance needs id, type and value attributes. Id and value must be integers. A
		/// missing attribute throws on .Value, and a non-integer throws in Convert. No catch here,
		/// so either error propagates into Parse.
		/// </summary>
		private void ParseBalances()
		{
			Balances = new List<Balance>();
			var datumElements = RootElement.GetElementsList("balances", "balance");
			foreach (var datumElement in datumElements)
			{
			    var id = datumElement.Attribute("id").Value;
				var dType = datumElement.Attribute("type").Value;
				var dValue = datumElement.Attribute("value").Value;
				Balances.Add(new Balance(Convert.ToInt32(id), Convert.ToInt32(dValue), dType));
			}
		}

		/// <summary>
		/// Each like names a network and a card id. The vk and fb branches remove the account's
		/// like found for that card. The instagram branch removes every like with that card id. The
		/// tripadvisor branch clears the stored like whatever the card id. Network names must match
		/// exactly, and others are ignored. An exception stops the remaining likes and is only
		/// logged.
		/// </summary>
		private void ParseLikes()
		{
			try
			{
				var likes = RootElement.GetElementsList("social-networks-likes", "like");
				foreach (var like in likes)
				{
					var networks = like.GetAttributeValue("network");
					var cardId = Convert.ToInt32(like.GetAttributeValue("card-id"));
					
                    if (networks == "vk")
                    {
						var existing = Engine.Instance.Model.VkontakteAccount.FindLikeByCardId(cardId);
						Engine.Instance.Model.VkontakteAccount.Likes.Remove(existing);
					}
					
                    if (networks == "fb")
                    {
						var existing = Engine.Instance.Model.FacebookAccount.FindLikeByCardId(cardId);
						Engine.Instance.Model.FacebookAccount.Likes.Remove(existing);
					}
					
                    if (networks == "instagram")
                    {
						// RemoveAll drops every Instagram like for the card, so duplicates for the
						// same card all go at once.
						Engine.Instance.Model.InstagramLikes.RemoveAll(like1 => like1.CardId == cardId);
					}
					
                    if (networks == "tripadvisor")
		            {
						// The tripadvisor like is a single value, so it is cleared without using
						// the card id.
						Engine.Instance.Model.UserLikeTripadvisor = null;
					}
				}
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant parse likes element", ex);
			}
		}

		/// <summary>
		/// Descendants finds wipe elements at any depth. For example, wipe-model plus wipe-logs
		/// sets Wipe to Model | Logs. Unknown types are logged and skipped.
		/// </summary>
		private void ParseWipeElement()
		{
			var wipe = from wip in RootElement.Descendants("wipe")
					   select wip.GetAttributeValue("type");

			var wipeOptions = wipe.ToList();
			foreach (var wipeAction in wipeOptions)
			{
				switch (wipeAction)
				{
					case "wipe-model":
						Wipe |= EngineFolder.Wipe.Model;
						break;
					case "wipe-cards-images":
						Wipe |= EngineFolder.Wipe.CardsImages;
						break;
					case "wipe-sections-images":
						Wipe |= EngineFolder.Wipe.SectionsImages;
						break;
					case "wipe-logs":
						Wipe |= EngineFolder.Wipe.Logs;
						break;
					case "wipe-all":
						Wipe |= EngineFolder.Wipe.All;
						break;
                    case "wipe-keychain":
					        Wipe |= EngineFolder.Wipe.Keychain;
					    break;
					default:
						LpLogger.LOG_W("Unknown wipe type: " + wipeAction);
						break;
				}
			}
		}

		/// <summary>
		/// Only the first logs element anywhere in the tree counts, because every switch branch
		/// returns. An unknown level, or no logs element at all, gives Info.
		/// </summary>
		private LogLevel ParseLogLevelElement()
		{
			var logsLevel = from log in RootElement.Descendants("logs")
							select log.GetAttributeValue("level");
			foreach (var logLevel in logsLevel)
			{
				switch (logLevel)
				{
					case "debug":
						return LogLevel.Debug;
					case "info":
						return LogLevel.Info;
					case "warn":
						return LogLevel.Warn;
					case "error":
						return LogLevel.Error;
					default:
						return LogLevel.Info;
				}
			}

			return LogLevel.Info;
		}

		/// <summary>
		/// Only entered-answer elements that have an answer child become EnteredAnswer objects; the
		/// others are skipped. Any exception discards the answers gathered so far and returns an
		/// empty list.
		/// </summary>
		private List<EnteredAnswer> ParsePersonalInfoElement()
		{
			try
			{
				var enteredAnswersList = new List<EnteredAnswer>();

				var personalInfoListElements = RootElement.GetElementsList("current-personal-info", "entered-answer");
				foreach (var personalInfoElement in personalInfoListElements)
				{
					if (personalInfoElement.Contains("answer"))
					{
						var questionId = Convert.ToInt32(personalInfoElement.GetAttributeValue("question-id"));
						var answer = personalInfoElement.GetCData("answer");

						// The type attribute goes through ParseQuestionType before the answer is
						// built with EnteredAnswer.ValueOf.
						var questionType = ParseQuestionType(personalInfoElement.GetAttributeValue("type"));

						enteredAnswersList.Add(EnteredAnswer.ValueOf(answer, questionType, questionId));
					}
				}
				return enteredAnswersList;
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant parse personal info element", ex);
				return new List<EnteredAnswer>();
			}
		}

		/// <summary>
		/// Returns null unless an update element with a type attribute exists. The value of that
		/// type attribute is not inspected, and the result is always a Polite update.
		/// </summary>
		private UpdateInfo ParsePoliteUpdateElement()
		{
			if (!RootElement.Contains("update") || RootElement.GetElement("update").Attribute("type") == null)
				return null;

			var updateElement = RootElement.GetElement("update");

			return new UpdateInfo(UpdateType.Polite,
								  updateElement.GetAttributeValue("version"),
								  Convert.ToInt32(updateElement.GetAttributeValue("build")),
								  updateElement.GetAttributeValue("url"));
		}

		/// <summary>
		/// The value argument is both the child element's name and the switch key. Attributes
		/// shared by all three cards are read first. Any exception, from int.Parse or a missing
		/// child, is logged and turns into a null result.
		/// </summary>
		private LoyaltyCard ParseLoyaltyCard(string value)
		{
			try
			{
				var cardElement = RootElement.GetElement(value);
				var cardId = int.Parse(cardElement.GetAttributeValue("card-id"));
				var cardVersion = long.Parse(cardElement.GetAttributeValue("version"));
				var sectionId = int.Parse(cardElement.GetAttributeValue("section-id"));
				var priority = Convert.ToInt32(cardElement.GetAttributeValueTag("priority"));
				var previewText = cardElement.GetCData("previewtext");
				var imageUrlPart = cardElement.GetAttributeValue("image-url-part");
				LoyaltyCard card = null;

				// A value outside the three cases leaves card null. The validation codes below are
				// then still parsed but never attached.
				switch (value)
				{
					case "bonuscard":
						var shortDescriptionFull = cardElement.GetCData("text-to-show-on-validation-screen");
						var minPurchase = Convert.ToInt32(cardElement.GetElement("purchase").GetAttributeValue("min"));
						var maxPurchase = Convert.ToInt32(cardElement.GetElement("purchase").GetAttributeValue("max"));
						var multiplier = Convert.ToInt32(cardElement.GetAttributeValueTag("multiplier"));
						card = new BonusCard(cardId, cardVersion, previewText, shortDescriptionFull, minPurchase, maxPurchase, multiplier, sectionId, priority, imageUrlPart);
						break;

					case "discountcard":
						var shortDescriptionFull1 = cardElement.GetCData("text-to-show-on-validation-screen");
						var discountPercent = Convert.ToInt32(cardElement.GetElement("discount").GetAttributeValue("percent"));
						card = new DiscountCard(cardId, cardVersion, previewText, shortDescriptionFull1, discountPercent, sectionId, priority, imageUrlPart);
						break;

					case "pay-with-points-card":
						var minPurchase1 = Convert.ToInt32(cardElement.GetElement("purchase").GetAttributeValue("min"));
						var maxPurchase1 = Convert.ToInt32(cardElement.GetElement("purchase").GetAttributeValue("max"));
						var multiplier1 = Convert.ToInt32(cardElement.GetAttributeValueTag("multiplier"));
						var shortTitle = cardElement.GetCData("short-title");
						var description = cardElement.GetCData("description");
						var sumEnterText = cardElement.GetCData("sum-enter-text");
						var qrCodeScreenText = cardElement.GetCData("qr-code-screen-text");
						// The rate uses InvariantCulture, so "0.5" parses as one half whatever the
						// device locale.
						var rate = float.Parse(cardElement.GetCData("points-to-amount-conversion-rate"), CultureInfo.InvariantCulture);
						// Unlike the other two loyalty cards, this one is built with null for its
						// short description.
						card = new PayWithPointsCard(cardId, cardVersion, previewText, null, sectionId, priority, minPurchase1, maxPurchase1, multiplier1,
													 shortTitle, description, sumEnterText, qrCodeScreenText, rate, imageUrlPart);
						break;
				}

				// Each validation element becomes ValidationInformation from its client coupon id,
				// generation timestamp and server id, and is then attached to the card.
				foreach (var validationElement in cardElement.GetElementsList("validation-codes", "validation"))
				{
					var info = new ValidationInformation(Convert.ToInt32(validationElement.GetAttributeValue("client-coupon-id")),
														 Convert.ToInt64(validationElement.GetAttributeValue("generation-timestamp")),
														 Convert.ToInt32(validationElement.GetAttributeValue("server-id")));
					if (card != null)
					{
						card.AddValidationInfo(info);
					}
				}

				return card;
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Error during parse response for: " + value, ex);
				return null;
			}
		}

		/// <summary>
		/// Each use element is mapped to a PendingType from its type attribute. An unknown type
		/// throws, and the catch returns null for the whole list rather than skipping the one
		/// entry.
		/// </summary>
		private List<PendingResponse> ParseUses()
		{
			try
			{
				var listPending = new List<PendingResponse>();
				var pendingEelements = RootElement.GetElementsList("uses", "use");
				foreach (var pendingElement in pendingEelements)
				{
					PendingType type;
					switch (pendingElement.GetAttributeValue("type"))
					{
						case "present":
							type = PendingType.Present;
							break;
						case "bonuscard":
							type = PendingType.BonusCard;
							break;
						case "discountcard":
							type = PendingType.DiscountCard;
							break;
						case "pay-with-points-card":
							type = PendingType.PayWithPointsCard;
							break;
						default:
							throw new Exception("Unknown pending type");
					}

					var cardId = Convert.ToInt32(pendingElement.GetAttributeValue("card-id"));
					var isAccepted = Convert.ToBoolean(pendingElement.GetAttributeValue("accepted"));
					var clientTimestamp = Convert.ToInt64(pendingElement.GetAttributeValue("client-timestamp"));
					// The error cause is optional and stays null when absent.
					var errorCause = pendingElement.Contains("error-cause") ? pendingElement.GetCData("error-cause") : null;
					listPending.Add(new PendingResponse(type, cardId, isAccepted, clientTimestamp, errorCause));
				}
				return listPending;
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant parse pendings element", ex);
				return null;
			}
		}

		/// <summary>
		/// Each section element becomes a ParentSection when its type is "parent" and a
		/// ChildSection for any other type. Errors inside one section are logged and that section
		/// is dropped. The id, though, is read before the try, so a bad id propagates out to Parse.
		/// </summary>
		private List<Section> ParseSections(IEnumerable<XElement> sectionElements)
		{
			var listSection = new List<Section>();
			foreach (var sectionElement in sectionElements)
			{
				var sectionId = Convert.ToInt32(sectionElement.GetAttributeValue("id"));
				try
				{
					var sectionVersion = Convert.ToInt64(sectionElement.GetAttributeValue("version"));
					var priority = Convert.ToInt32(sectionElement.GetAttributeValue("priority"));
					var sectionDescription = sectionElement.Contains("description") ? sectionElement.GetCData("description") : "";
					// 0 marks a parent and 1 a child. Any type text other than "parent" counts as
					// a child.
					var sectionType = sectionElement.GetAttributeValue("type") == "parent" ? 0 : 1;
					var title = sectionElement.Value;
					if (sectionType == 1) // child section
					{
						var parentSectionId = Convert.ToInt32(sectionElement.GetAttributeValue("parent-section-id"));

						// The image flag defaults to false. The image URL part is read only when
						// the flag is true and stays empty otherwise.
						var needToLoadImage = false;
						if (sectionElement.Attribute("need-to-load-image") != null)
						{
							needToLoadImage = Convert.ToBoolean(sectionElement.GetAttributeValue("need-to-load-image"));
						}

						var imageUrlPart = "";
						if (needToLoadImage)
						{
							imageUrlPart = sectionElement.GetAttributeValue("image-url-part");
						}

						var childSection = new ChildSection(sectionId, priority, title, parentSectionId, sectionVersion, sectionDescription, needToLoadImage, imageUrlPart);
						listSection.Add(childSection);

						// Both colours are converted with the base Response's StringToByteArray,
						// and each is set only when its attribute exists.
						if (sectionElement.Attribute("background-color") != null)
						{
							var byteArray = Response.StringToByteArray(sectionElement.GetAttributeValue("background-color"));
							childSection.BackgroundColor = byteArray;
						}
						if (sectionElement.Attribute("text-color") != null)
						{
							var byteArray = Response.StringToByteArray(sectionElement.GetAttributeValue("text-color"));
							childSection.TextColor = byteArray;
						}

						if (sectionElement.Attribute("wide") != null)
						{
							childSection.IsWide = Convert.ToBoolean(sectionElement.GetAttributeValue("wide"));
						}
					}
					else // parent section
					{
						// An explicit main-screen-cards-max-count wins. Otherwise the offers
						// section defaults to 4 and every other parent to 2. For example, with
						// offers-section-id 7, parent section 7 without the attribute gets 4, and
						// parent section 3 gets 2.
						var count = 2;
						if (sectionElement.Attribute("main-screen-cards-max-count") != null)
						{
							count = Convert.ToInt32(sectionElement.GetAttributeValue("main-screen-cards-max-count"));
						}
						else
						{
							count = sectionId == OffersSectionId ? 4 : 2;
						}
						
						listSection.Add(new ParentSection(sectionId, priority, title, sectionVersion, sectionDescription, count));
					}
				}
				catch (Exception ex)
				{
					LpLogger.LOG_E("Cant parse section: " + sectionId, ex);
				}
			}
			return listSection;
		}

		/// <summary>
		/// Only the id attribute is read. Each id is turned into a section by
		/// Section.GetSectionById, and XML order is kept.
		/// </summary>
		private List<Section> ParseSectionsRemove(IEnumerable<XElement> sectionElements)
		{
			return sectionElements.Select(element => Convert.ToInt32(element.GetAttributeValue("id"))).Select(Section.GetSectionById).ToList();
		}

		/// <summary>
		/// The type attribute selects which card class to build. As in ParseSections, an error
		/// inside one card is logged and that card is dropped. The card id is read before the try,
		/// so a bad id propagates out.
		/// </summary>
		private List<Card> ParseCards(IEnumerable<XElement> cardElements)
		{
			var listCard = new List<Card>();
			foreach (var cardElement in cardElements)
			{
				var cardId = Convert.ToInt32(cardElement.GetAttributeValue("card-id"));
				try
				{
					var cardVersion = long.Parse(cardElement.GetAttributeValue("version"));
					var sectionId = Convert.ToInt32(cardElement.GetAttributeValue("section-id"));
					var imageUrlPart = cardElement.GetAttributeValue("image-url-part");
					var priority = Convert.ToInt32(cardElement.GetAttributeValueTag("priority"));
					var previewText = cardElement.GetCData("previewtext");
					// Short and full descriptions fall back to empty strings; previewtext is read
					// without a presence check.
					var shortDescription = cardElement.Contains("short-description") ? cardElement.GetCData("short-description") : "";
					var shortDescriptionFull = cardElement.Contains("offer-details") ? cardElement.GetCData("offer-details") : "";
					// An absent expiration timestamp gives 0.
					var expirationTimestamp = cardElement.Attribute("expiration-timestamp") != null ? Convert.ToInt64(cardElement.GetAttributeValue("expiration-timestamp")) : 0;
					var cardType = cardElement.GetAttributeValue("type");

					switch (cardType)
					{
						case "present":
							// Validation info starts as all zeros. The inner catch keeps those
							// zeros if any of the three attributes is missing or malformed, so the
							// present itself still gets built.
							var info = new ValidationInformation(0, 0, 0);

							if (cardElement.Attribute("client-coupon-id") != null)
							{
								try
								{
									var clientCouponId = Convert.ToInt32(cardElement.GetAttributeValue("client-coupon-id"));
									var generationTimestamp = Convert.ToInt64(cardElement.GetAttributeValue("generation-timestamp"));

									var serverId = Convert.ToInt32(cardElement.GetAttributeValue("server-id"));
									info = new ValidationInformation(clientCouponId, generationTimestamp, serverId);
								}
								catch
								{
								}
							}

							// The coupon-price element is required. Its visible flag defaults to
							// true when the attribute is missing.
							var couponPrice = cardElement.GetElement("coupon-price");
							var price = Convert.ToInt32(couponPrice.GetAttributeValue("value"));
							//если атрибут отсутствует, то дефолтное значение visible = true
							var visible = couponPrice.Attribute("visible") == null ||
										  Convert.ToBoolean(couponPrice.GetAttributeValue("visible"));

							// The timer flag depends only on the element being present, not on its
							// content.
							var showTimerOnValidationScreen = cardElement.Contains("show-timer-on-validation-screen");

							var customTextPrice = cardElement.Contains("custom-text-price") ? cardElement.GetCData("custom-text-price") : "";
							// The digital validation code element supplies two values: its tag
							// value as the code text and its qrcode-string attribute. Both are
							// empty strings when the element is absent.
							var digitalValidationCodeString = cardElement.Contains("digital-validation-code")
																  ? cardElement.GetAttributeValueTag("digital-validation-code")
																  : "";

							var digitalValidationCodeQrCodeString = cardElement.Contains("digital-validation-code")
																		? cardElement.GetElement("digital-validation-code")
																					 .GetAttributeValue("qrcode-string")
																		: "";

							// The generator index comes from the balance-id attribute and is -1
							// when that attribute is absent.
							var validationCodeGeneratorIndex = cardElement.Attribute("balance-id") != null
																   ? Convert.ToInt32(cardElement.GetAttributeValue("balance-id"))
																   : -1;
							// A present moves to hidden after use by default. Only an explicit
							// false in move-to-hidden-after-use keeps it shown.
							var moveToHidden = !cardElement.Contains("move-to-hidden-after-use") || Convert.ToBoolean(cardElement.GetAttributeValueTag("move-to-hidden-after-use"));

							var couponPresent = new Present(cardId, cardVersion, previewText, shortDescription, shortDescriptionFull, priority,
															info, price, sectionId, expirationTimestamp,
															moveToHidden,
															customTextPrice, digitalValidationCodeString, digitalValidationCodeQrCodeString, imageUrlPart,
															showTimerOnValidationScreen, validationCodeGeneratorIndex, visible);

							// The present is added before its period and use conditions are set.
							// Later assignments still reach it because the list holds the same
							// object.
							listCard.Add(couponPresent);

							// Only an actual period of type "interval" produces a PeriodInterval,
							// built from begin and end timestamps; any other type sets no
							// ActualPeriod.
							if (cardElement.Contains("actual-period"))
							{
								var actualPeriod = cardElement.GetElement("actual-period");
								if (actualPeriod.GetAttributeValue("type") == "interval")
								{
									long beginTimestamp = Convert.ToInt64(actualPeriod.GetElement("interval").GetAttributeValue("begin-timestamp"));
									long endTimestamp = Convert.ToInt64(actualPeriod.GetElement("interval").GetAttributeValue("end-timestamp"));
									couponPresent.ActualPeriod = new PeriodInterval(beginTimestamp, endTimestamp);
								}
								else
								{
									foreach (var element in actualPeriod.GetElementsList("days-of-week", "day-of-week"))
									{
									}
								}
							}

							// An unable-custom-reason takes precedence. The enable-interval begin
							// timestamp is read only when no custom reason is given.
							if (cardElement.Contains("use-conditions"))
							{
								var useCondition = cardElement.GetElement("use-conditions");
								if (useCondition.Contains("unable-custom-reason"))
								{
									couponPresent.PresentUseConditionUnableCustomReason = useCondition.GetCData("unable-custom-reason");
								}
								else if (useCondition.Contains("enable-interval"))
								{
									couponPresent.PresentUseConditionEnableIntervalBeginTimestamp =
										Convert.ToInt64(useCondition.GetElement("enable-interval").GetAttributeValue("begin-timestamp"));
								}
							}
							break;
						case "offer":
							// Each offer button is optional and stays null when its element is
							// missing.
							OfferButtonOpenUrl offersOpenUrl = null;
							OfferButtonCall offersCall = null;
							if (cardElement.Contains("open-url-button-offer"))
							{
								var openUrlButtonElement = cardElement.GetElement("open-url-button-offer");
								var text = openUrlButtonElement.GetCData("text");
								var url = openUrlButtonElement.GetCData("url");
								var openInFullBrower = Convert.ToBoolean(openUrlButtonElement.GetAttributeValue("open-in-full-brower"));
								// The token type is read from the card element, not from the
								// button element, and is empty when absent.
								var tokenType = cardElement.Attribute("token-type") != null ? cardElement.GetAttributeValue("token-type") : "";
								offersOpenUrl = new OfferButtonOpenUrl(text, url, openInFullBrower, tokenType);
							}

							if (cardElement.Contains("call-button-offer"))
							{
								var openUrlButtonElement = cardElement.GetElement("call-button-offer");
								var text = openUrlButtonElement.GetCData("text");
								var phone = openUrlButtonElement.GetCData("phone");
								offersCall = new OfferButtonCall(text, phone);
							}
							
							var offer = new Offer(cardId, cardVersion, previewText, shortDescription, shortDescriptionFull, priority, sectionId, expirationTimestamp, imageUrlPart, offersOpenUrl, offersCall);
							// Offers handle the actual period the same way as presents, but the
							// offer is added to the list after it.
							if (cardElement.Contains("actual-period"))
							{
								var actualPeriod = cardElement.GetElement("actual-period");
								if (actualPeriod.GetAttributeValue("type") == "interval")
								{
									long beginTimestamp = Convert.ToInt64(actualPeriod.GetElement("interval").GetAttributeValue("begin-timestamp"));
									long endTimestamp = Convert.ToInt64(actualPeriod.GetElement("interval").GetAttributeValue("end-timestamp"));
									offer.ActualPeriod = new PeriodInterval(beginTimestamp, endTimestamp);
								}
								else
								{
									foreach (var element in actualPeriod.GetElementsList("days-of-week", "day-of-week"))
									{
									}
								}
							}
							listCard.Add(offer);

							break;
						case "invite-friend":
							// Header, wall text, link, QR code link and SMS text are all read
							// without presence checks.
							var header = cardElement.GetCData("header");
							var wallText = cardElement.GetCData("walltext");
							var link = cardElement.GetCData("lplink");
							var qrCodeLink = cardElement.GetCData("qrcode-link");
							var smsText = cardElement.GetCData("sms-text");

							var listWallText = new List<InviteFriendCard.WallText>();
							var listBonus = new List<InviteFriendCard.InviteFriendBonus>();
							if (cardElement.Contains("bonuses"))
							{
								foreach (var bonusElement in cardElement.GetElementsList("bonuses", "bonus"))
								{
									var bonusPriority = Convert.ToInt32(bonusElement.GetAttributeValue("priority"));
									var bonusText = bonusElement.Value;
									// A bonus without you-will-get-points gets -1 points.
									var points = bonusElement.Attribute("you-will-get-points") != null
													 ? Convert.ToInt32(bonusElement.GetAttributeValue("you-will-get-points"))
													 : -1;
									listBonus.Add(new InviteFriendCard.InviteFriendBonus(bonusText, bonusPriority, points));
								}
							}
							// The networks-list element is required; ParseNetworkList turns its
							// child names into network types.
							var networklist = ParseNetworkList(cardElement.GetElement("networks-list"));

							foreach (var wallElement in cardElement.GetElementsList("walltexts", "walltext"))
							{
								var text = wallElement.Value;
								var tail = wallElement.Attribute("link-tail") != null ? wallElement.GetAttributeValue("link-tail") : "";
								// A wall text counts as long only when the long-text attribute
								// exists and is true.
								var isLongText = wallElement.Attribute("long-text") != null && Convert.ToBoolean(wallElement.GetAttributeValue("long-text"));
								listWallText.Add(new InviteFriendCard.WallText(text, tail, isLongText));
							}

							listCard.Add(new InviteFriendCard(cardId, cardVersion, previewText, shortDescription, shortDescriptionFull, priority, sectionId,
															  wallText, link, networklist, header, listBonus, qrCodeLink, smsText, imageUrlPart, listWallText));

							break;
						// The open-in-full-browser attribute is required. Token type and both
						// trigger patterns fall back to empty strings.
						case "open-url":
							var openUrlInFullBrowser = Convert.ToBoolean(cardElement.GetAttributeValue("open-in-full-browser"));
							var tokenTypeOpenUrl = cardElement.Attribute("token-type") != null ? cardElement.GetAttributeValue("token-type") : "";
							var urlPattern = "";
							var jsRegexp = "";
							if(cardElement.Contains("trigger"))
							{
							    var trigger = cardElement.GetElement("trigger");
								if (trigger.Contains("navigating-url"))
								{
									urlPattern = trigger.GetCData("navigating-url");
								}

								if (trigger.Contains("html-regex"))
								{
									jsRegexp = trigger.GetCData("html-regex");
								}
							}

							var listButtonsOpenUrl = new List<ButtonItem>();
							// Descendants finds open-url-button elements at any depth below the
							// card, not only direct children.
							foreach (var buttonElement in cardElement.Descendants("open-url-button"))
							{
								var buttonPriority = Convert.ToInt32(buttonElement.GetAttributeValue("priority"));
								var buttonText = buttonElement.GetCData("text");
								var buttonUrl = buttonElement.GetCData("url");
							    var id = buttonElement.Contains("id") ? buttonElement.GetCData("id") : null;
								if (!buttonUrl.StartsWith("http://") && !buttonUrl.StartsWith("https://"))
								{
									buttonUrl = buttonUrl.Insert(0, "http://");
								}
								listButtonsOpenUrl.Add(new ButtonItem(buttonPriority, buttonText, buttonUrl, id));
							}
							listCard.Add(new OpenUrlCard(cardId, cardVersion, previewText, priority, listButtonsOpenUrl, openUrlInFullBrowser, sectionId, imageUrlPart, tokenTypeOpenUrl, urlPattern, jsRegexp));
							break;
						case "make-call":
							var listButtonsMakeCall = new List<ButtonItem>();
							// Call buttons store the phone number where open-url buttons store a
							// URL, and they get a null id.
							foreach (var buttonElement in cardElement.Descendants("call-button"))
							{
								var buttonPriority = Convert.ToInt32(buttonElement.GetAttributeValue("priority"));
								var buttonText = buttonElement.GetCData("text");
								var buttonPhone = buttonElement.GetCData("phone");
								listButtonsMakeCall.Add(new ButtonItem(buttonPriority, buttonText, buttonPhone, null));
							}
							listCard.Add(new MakeCallCard(cardId, cardVersion, previewText, priority, listButtonsMakeCall, sectionId, imageUrlPart));
							break;
						case "follow-group-facebook":
							var successMessageFb = cardElement.GetCData("success-message");
							var linkFb = cardElement.GetCData("link");
							var groupIdFb = cardElement.GetCData("group-id");
							listCard.Add(new FollowGroupFacebookCard(cardId, cardVersion, previewText, priority, successMessageFb, linkFb, groupIdFb, sectionId, imageUrlPart));
							break;
						case "follow-group-vkontakte":
							var successMessageVk = cardElement.GetCData("success-message");
							var linkVk = cardElement.GetCData("link");
							listCard.Add(new FollowGroupVkontakteCard(cardId, cardVersion, previewText, priority, successMessageVk, linkVk, sectionId, imageUrlPart));
							break;
						case "follow-instagram":
							var successMessageInst = cardElement.GetCData("success-message");
							var linkInst = cardElement.GetCData("link");
							var groupIdInst = cardElement.GetCData("group-id");
							// A follow-instagram card missing either link or group-id is logged
							// and skipped. The break leaves the switch before the card is added.
							if (String.IsNullOrEmpty(linkInst))
							{
								LpLogger.LOG_W("Like Instagram has no 'link' from server. Coupon will be ignored.");
								break;
							}

							if (String.IsNullOrEmpty(groupIdInst))
							{
								LpLogger.LOG_W("Like Instagram has no 'group-id' from server. Coupon will be ignored.");
								break;
							}

							listCard.Add(new FollowInstagramCard(cardId, cardVersion, previewText, priority, successMessageInst, linkInst, groupIdInst, sectionId, imageUrlPart));
							break;

						case "tripadvisor-review":
							var successMessageTripadv = cardElement.GetCData("success-message");
							var linkTripadv = cardElement.GetCData("link");
							listCard.Add(new AddReviewTripadvisorCard(cardId, cardVersion, previewText, priority, successMessageTripadv, linkTripadv, sectionId, imageUrlPart));
							break;
						case "pos-on-map":
							// Outlets for the map card are built by ParseOutlets from the whole
							// card element.
							var listOutlets = ParseOutlets(cardElement);
							listCard.Add(new PosOnMapCard(cardId, cardVersion, previewText, shortDescription, shortDescriptionFull, priority, sectionId, listOutlets, imageUrlPart));
							break;
						case "enter-promo-code":
							var textToAskPromoCode = cardElement.GetCData("text-to-ask-promo-code");
							listCard.Add(new EnterPromoCodeCard(cardId, cardVersion, previewText, textToAskPromoCode, priority, sectionId, imageUrlPart));
							break;
						case "menu":
							listCard.Add(new ShowMenuCard(cardId, cardVersion, previewText, priority, sectionId, imageUrlPart));
							break;
						case "gift-certificate-card":
							listCard.Add(new ShowGiftCertificatesCard(cardId, cardVersion, previewText, priority, sectionId, imageUrlPart));
							break;
						case "bill-payment":
							listCard.Add(new BillPaymentCard(cardId, cardVersion, previewText, sectionId, priority, imageUrlPart));
							break;

						case "pay-by-sms":
							var paymentButtonText = cardElement.GetCData("payment-button-text");
							var smsPaymentDetails = cardElement.GetCData("sms-payment-details");
							var defaultSum = Convert.ToInt32(cardElement.GetAttributeValueTag("default-sum"));
							var phoneNumber = cardElement.GetElement("sms").GetAttributeValue("phone");
							var textMessage = cardElement.GetElement("sms").GetAttributeValue("text");
							listCard.Add(new PayBySmsCard(cardId, cardVersion, previewText, shortDescription, shortDescriptionFull,
														  priority, sectionId, paymentButtonText, smsPaymentDetails,
														  defaultSum, phoneNumber, textMessage, imageUrlPart));
							break;
						case "show-qr-code":
							var qrCode = cardElement.GetCData("qr-code");
							var text1 = cardElement.GetCData("text");
							listCard.Add(new ShowQRCodeCard(cardId, cardVersion, previewText, sectionId, priority, text1, qrCode, imageUrlPart));
							break;
						case "feedback-form":
							listCard.Add(new ShowFeedbackFormCard(cardId, cardVersion, previewText, priority, sectionId, imageUrlPart));
							break;
						case "form":
							var formHeader = cardElement.GetCData("header");
							var submitButton = cardElement.GetCData("submit-button");
							var questionItemFormProcessing = cardElement.GetCData("form-processing-text");
							// The form's questions come from the card's questions element through
							// ParseQuestions.
							var questionsForm = ParseQuestions(cardElement, "questions");
							listCard.Add(new FormCard(cardId, cardVersion, previewText, priority, sectionId, formHeader, submitButton, questionItemFormProcessing, questionsForm, imageUrlPart));
							break;
						case "make-payment":
							// The suggested price uses InvariantCulture, so a value like "150.50"
							// reads the same on any device locale.
							var paymentPriceSuggest = Convert.ToDecimal(cardElement.GetAttributeValueTag("payment-price-suggest"), CultureInfo.InvariantCulture);
							var paymentPurposeText = cardElement.GetCData("payment-purpose-text");
							var paymentPurposeList = new List<MakePaymentCard.PaymentPurpose>();
							foreach (var purposeElement in cardElement.GetElementsList("payment-purposes", "payment-purpose"))
							{
								var purposeText = purposeElement.Value;
								var purposeId = Convert.ToInt32(purposeElement.GetAttributeValue("id"));
								paymentPurposeList.Add(new MakePaymentCard.PaymentPurpose(purposeId, purposeText));
							}

						    MakePaymentCard makePaymentCard = new MakePaymentCard(cardId, cardVersion, previewText, sectionId, priority, imageUrlPart, paymentPriceSuggest, paymentPurposeList, paymentPurposeText);
						    
                            // The commission is set only when a commission element exists and is
                            // also parsed with InvariantCulture.
                            if (cardElement.Contains("commission"))
						    {
						        var comissionElement = cardElement.GetElement("commission");
						        makePaymentCard.Commission = Convert.ToDecimal(comissionElement.GetAttributeValue("value"),
						                                                       CultureInfo.InvariantCulture);
						    }
						    
                            listCard.Add(makePaymentCard);
						    break;
						default:
							// An unknown card type is logged and no card is added, but parsing
							// continues with the next element.
							LpLogger.LOG_W("Unsupported coupon: " + cardType);
							break;
					}
				}
				catch (Exception ex)
				{
					LpLogger.LOG_E("Cant parse card element: " + cardId, ex);
				}
			}
			return listCard;
		}

		/// <summary>
		/// Only card-id is read. Each id is resolved through Engine.Instance.Model.GetCard, and the
		/// result keeps XML order.
		/// </summary>
		private List<Card> ParseCardsRemove(IEnumerable<XElement> cardElements)
		{
			var list = cardElements.Select(element => Convert.ToInt32(element.GetAttributeValue("card-id"))).Select(Engine.Instance.Model.GetCard).ToList();

			return list;
		}

		/// <summary>
		/// Moved cards are fetched from the model by id rather than rebuilt. A present that carries
		/// client-coupon-id also gets fresh validation info on the model's own object.
		/// </summary>
		private List<Card> ParseCardsFromTo(IEnumerable<XElement> cardElements)
		{
			var outCards = new List<Card>();
			foreach (var cardElement in cardElements)
			{
				var cardId = Convert.ToInt32(cardElement.GetAttributeValue("card-id"));
				var type = cardElement.GetAttributeValue("type");
				var card = Engine.Instance.Model.GetCard(cardId);

				// The update needs type "present" plus a client-coupon-id attribute. If the model
				// card is not a Present, or an attribute is missing or malformed, the empty catch
				// leaves the card unchanged.
				if (type == "present" && cardElement.Attribute("client-coupon-id") != null)
				{
					try
					{
						var clientCouponId = Convert.ToInt32(cardElement.GetAttributeValue("client-coupon-id"));
						var generationTimestamp = Convert.ToInt64(cardElement.GetAttributeValue("generation-timestamp"));

						var serverId = Convert.ToInt32(cardElement.GetAttributeValue("server-id"));
						var info = new ValidationInformation(clientCouponId, generationTimestamp, serverId);

						(card as Present).ValidationInfo = info;
					}
					catch
					{
					}
				}

				// The card is added whether or not its validation info was updated.
				outCards.Add(card);
			}

			return outCards;
		}

	    /// <summary>
	    /// Adds a network type for each child element present among vk, facebook, twitter and odk,
	    /// always in that order and at most once each. An element with none of them gives an empty
	    /// list.
	    /// </summary>
	    private List<SocialNetworkType> ParseNetworkList(XElement element)
		{
			var list = new List<SocialNetworkType>();
			if (element.Contains("vk"))
				list.Add(SocialNetworkType.Vkontakte);
			if (element.Contains("facebook"))
				list.Add(SocialNetworkType.Facebook);
			if (element.Contains("twitter"))
				list.Add(SocialNetworkType.Twitter);
			if (element.Contains("odk"))
				list.Add(SocialNetworkType.Odnoklassniki);
			return list;
		}

		#endregion

	}
}
