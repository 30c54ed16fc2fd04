/*
 * Serializable card models for coupon-style cards, social-following cards and the time periods a
 * coupon can carry. Constructors only store server-supplied values, except that MultiItemCard
 * sorts its buttons and InviteFriendCard builds its big image. Offer reads its ActualPeriod, a
 * PeriodInterval found through the PeriodType tag, to build the calendar and clock labels.
 * InviteFriendCard.GetWallText picks a random wall text for a social network and, as a side
 * effect, sets LpLink. GetWallText and GetSmsText then fill in the promo code held on the shared
 * Engine model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using static BackendLibrary.SocialNetworks.SocialAccount;
using BackendLibrary.Utils.i18n;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    /// <summary>
    /// Base for a coupon's availability period. PeriodType records which subclass the object is, so
    /// callers can switch on it and then cast, as Offer.NeedToShowActualPeriodLabel does.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class ActualPeriod
    {
        [DataMember] public PeriodType PeriodType { get; set; }

        protected ActualPeriod(PeriodType periodType)
        {
            PeriodType = periodType;
        }
    }
    
    [Serializable]
    [DataContract]
    public class PeriodInterval : ActualPeriod
    {
        /// <summary>
        /// Both timestamps are milliseconds on the same scale as LpDateTime.DateTimeTotalMillis,
        /// and Offer turns them into dates by adding them to LpDateTime.DefaultDateTime.
        /// </summary>
        [DataMember] public long BeginTimestamp { get; set; }
        [DataMember] public long EndTimestamp { get; set; }
        
        public PeriodInterval(long beginTimestamp, long endTimestamp) : base(PeriodType.Interval)
        {
            BeginTimestamp = beginTimestamp;
            EndTimestamp = endTimestamp;
        }

        /// <summary>
        /// True only while the partner's current time has not passed the begin, so the interval is
        /// still upcoming. For example, with now at 1000 and begin at 5000 it returns true, and
        /// once now reaches 5001 it returns false.
        /// </summary>
        public bool IsIntervalAvailableOffer()
        {
            return LpDateTime.DateTimeTotalMillis(LpDateTime.PartnerNow) <= BeginTimestamp;
        }

        /// <summary>
        /// Unlike the offer check, this one stays true through the running interval and only turns
        /// false once the end timestamp has passed.
        /// </summary>
        public bool IsIntervalAvailablePresent()
        {
            return LpDateTime.DateTimeTotalMillis(LpDateTime.PartnerNow) <= EndTimestamp;
        }
    }
    
    /// <summary>
    /// Tagged DaysOfWeek. Offer.NeedToShowActualPeriodLabel does not read these timestamps and
    /// returns false for this period type.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DaysOfWeekInterval : ActualPeriod
    {
        [DataMember] public long BeginTimestamp { get; set; }
        [DataMember] public long EndTimestamp { get; set; }
        
        public DaysOfWeekInterval(long beginTimestamp, long endTimestamp) : base(PeriodType.DaysOfWeek)
        {
            BeginTimestamp = beginTimestamp;
            EndTimestamp = endTimestamp;
        }
    }
    
    /// <summary>
    /// One weekday plus a time-of-day window, built from short text codes.
    /// </summary>
    [Serializable] 
    [DataContract]
    public class PeriodDay
    {
        [DataMember] public DayOfWeek Day;
        [DataMember] public TimeSpan TimeFrom;
        [DataMember] public TimeSpan TimeTo;

        /// <summary>
        /// The day must be a lowercase three-letter code. Any other code leaves Day at the enum
        /// default, which is Sunday. The times must be "H:mm"-style text, so "09:30" becomes 9 h 30
        /// min with zero seconds. A string with no colon throws IndexOutOfRangeException,
        /// non-numeric parts throw FormatException, and a null string throws
        /// NullReferenceException.
        /// </summary>
        public PeriodDay(string day, string timeFrom, string timeTo)
        {
            switch (day)
            {
                case "mon": Day = DayOfWeek.Monday; break;
                case "tue": Day = DayOfWeek.Tuesday; break;
                case "wed": Day = DayOfWeek.Wednesday; break;
                case "thu": Day = DayOfWeek.Thursday; break;
                case "fri": Day = DayOfWeek.Friday; break;
                case "sat": Day = DayOfWeek.Saturday; break;
                case "sun": Day = DayOfWeek.Sunday; break;
            }

            var fromHour   = Convert.ToInt32(timeFrom.Split(':')[0]);
            var toHour     = Convert.ToInt32(timeTo.Split(':')[0]);
            var fromMinute = Convert.ToInt32(timeFrom.Split(':')[1]);
            var toMinute   = Convert.ToInt32(timeTo.Split(':')[1]);
                
            TimeFrom = new TimeSpan(fromHour, fromMinute, 0);
            TimeTo   = new TimeSpan(toHour, toMinute, 0);
        }
    }

    [Serializable][DataContract]
    public class AddReviewTripadvisorCard : SocialFollowingCard
    {
        public AddReviewTripadvisorCard(int id, long version, string previewText, int priority,
            string successMessage, string link, int sectionId, string imageUrl) 
            : base(id, version, previewText, priority, successMessage, link, sectionId, imageUrl)
        {
            
        }

        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.AppendLine("AddReviewTripadvisorCard");
            buffer.Append(base.ToString());
            return buffer.ToString();
        }
        
        /// <summary>
        /// Decides whether fetched page HTML shows that a review was submitted by looking for any
        /// of several fixed markup fragments. The match is ordinal and case-sensitive. Null or
        /// empty input returns false without searching.
        /// </summary>
        public static bool CheckHtmlForLeavedReview(string html)
        {
            if (string.IsNullOrEmpty(html))
                return false;
            return html.Contains("<div class=\"drawer reviewSubmitted\"") ||
                   html.Contains("<div id=\"UR_THANKS\" class=\"box thanks\"") ||
                   html.Contains("UserReviewThanksQuickrate") ||
                   html.Contains("reviewSubmittedActions") ||
                   html.Contains("<div class=\"writeReviewSubmitted\">");
        }
    }
    
    [Serializable][DataContract]
    public class BillPaymentCard : Card
    {
        public BillPaymentCard(int id, long version, string previewText, int sectionId, long priority, string imageUrl)
            : base(
                id, version, previewText, sectionId, priority, imageUrl
            )
        {

        }
    }
    
    /// <summary>
    /// Common base for coupon cards. It adds texts, main-screen display bookkeeping and an optional
    /// availability period to Card.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class Coupon : Card
    {
        [DataMember]
        public readonly string ShortDescription;

        [DataMember]
        public readonly string OfferDetails;
        
        /// <summary>
        /// This counter and its timestamp start at zero in the constructor. They are public and
        /// serialized, so their values persist with the card.
        /// </summary>
        [DataMember]
        public int ShownOnMainScreenCounter;
        
        [DataMember]
        public long ShownOnMainScreenCounterLastIncrementTimestamp;
        
        [DataMember]
        public bool WasUsedInMessageWithCard;
        
        /// <summary>
        /// Null means the coupon has no period, and Offer then shows no period label.
        /// </summary>
        [DataMember]
        public ActualPeriod ActualPeriod;

        public Coupon(int id, long version, string previewText, string shortDescription, string offerDetails,
            long priority, int sectionId, string imageUrl)
            : base(
                  id, version, previewText, sectionId, priority, imageUrl
                  )
        {
            ShortDescription = shortDescription;
            OfferDetails = offerDetails;
            ShownOnMainScreenCounter = 0;
            ShownOnMainScreenCounterLastIncrementTimestamp = 0;
            WasUsedInMessageWithCard = false;
        }

        /// <summary>
        /// Counts the front image as loaded only when BigImage and its Image exist and Image.Length
        /// is greater than 500. An image of exactly 500 counts as not loaded.
        /// </summary>
        public bool IsFrontsideImageLoaded()
        {
            return BigImage != null && BigImage.Image != null && BigImage.Image.Length > 500;
        }
        
        /// <summary>
        /// Subclasses call this after writing their own type name, so the output reads: type name,
        /// then the base card text, then the short description line.
        /// </summary>
        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.Append(base.ToString());
            buffer.AppendLine(" - shortDescription: " + ShortDescription);
            return buffer.ToString();
        }
    }
    
    [Serializable]
    [DataContract]
    public class EnterPromoCodeCard : Coupon
    {
        [DataMember]
        public readonly string TextToAskPromoCode;

        /// <summary>
        /// Promo-code cards have no short description or offer details, so the base receives null
        /// for both.
        /// </summary>
        public EnterPromoCodeCard(int id, long version, string previewText, string textToAskPromoCode,
            int priority, int sectionId, string imageUrl)
            : base(
                  id, version, previewText, null, null, priority, sectionId, imageUrl
                  )
        {
            TextToAskPromoCode = textToAskPromoCode;
        }

        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.AppendLine("EnterPromoCodeCard");
            buffer.Append(base.ToString());
            buffer.AppendLine(" - textToAskPromoCode: " + TextToAskPromoCode);
            return buffer.ToString();
        }
    }
    
    [Serializable]
    [DataContract]
    public class FollowGroupFacebookCard : SocialFollowingCard
    {
        [DataMember]
        public readonly string GroupId;
        
        /// <summary>
        /// Prefixes Link with the mobile Facebook base address, so Link must be the path part only,
        /// such as a group slug.
        /// </summary>
        public string FullLink
        {
            get { return "http://m.facebook.com/" + Link; }
        }
        
        public FollowGroupFacebookCard(int id, long version, string previewText,
            int priority, string successMessage, string link,
            string groupId, int sectionId, string imageUrl)
            : base(id, version, previewText, priority,
                successMessage, link, sectionId, imageUrl)
        {
            GroupId = groupId;
        }

        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.AppendLine("FollowGroupFacebookCard");
            buffer.Append(base.ToString());
            buffer.AppendLine(" - groupId: " + GroupId);
            return buffer.ToString();
        }
    }
    
    [Serializable]
    [DataContract]
    public class FollowGroupVkontakteCard : SocialFollowingCard
    {
        public string FullLink
        {
            get { return "http://m.vk.com/" + Link; }
        }
        
        public FollowGroupVkontakteCard(int id, long version, string previewText,
            int priority, string successMessage, string link,
            int sectionId, string imageUrl)
            : base(id, version, previewText, priority,
                successMessage, link, sectionId, imageUrl)
        {
        }

        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.AppendLine("FollowGroupVkontakteCard");
            buffer.Append(base.ToString());
            buffer.AppendLine(" - fullLink: " + FullLink);
            return buffer.ToString();
        }
    }
    
    [Serializable]
    [DataContract]
    public class FormCard : Coupon
    {
        [DataMember]
        public string Header;
        
        [DataMember]
        public string SubmitButtonText;
        
        [DataMember]
        public string FormProcessingText;

        [DataMember]
        public List<Questions.Question> FormQuestions;
        
        /// <summary>
        /// Form cards pass null short description and offer details to Coupon. The question list is
        /// stored as given, not copied.
        /// </summary>
        public FormCard(int id, long version, string previewText,
            int priority, int sectionId, string header, string submitButtonText, string formProcessingText,
            List<Questions.Question> formQuestions,
            string imageUrl)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
            Header = header;
            SubmitButtonText = submitButtonText;
            FormProcessingText = formProcessingText;
            FormQuestions = formQuestions;
        }
        
        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.AppendLine("FormCard");
            buffer.Append(base.ToString());
            return buffer.ToString();
        }
    }
    
    [Serializable]
    [DataContract]
    public class InviteFriendCard : Coupon
    {
        /// <summary>
        /// One shareable post variant. Value is a composite format string whose {0} receives the
        /// invite promo code. LinkTail is appended to LpLinkWithoutPrefix. IsLongText decides which
        /// networks may use it.
        /// </summary>
        [Serializable] [DataContract]
        public class WallText
        {
            [DataMember]
            public readonly string Value;
            [DataMember]
            public readonly string LinkTail;
            [DataMember]
            public readonly bool IsLongText;

            public WallText(string value, string linkTail, bool isLongText=false)
            {
                Value = value;
                LinkTail = linkTail;
                IsLongText = isLongText;
            }
        }

        [Serializable] [DataContract]
        public class InviteFriendBonus
        {
            [DataMember]
            public readonly string Description;
            [DataMember]
            public readonly int Priority;
            [DataMember]
            public readonly int Points;

            public InviteFriendBonus(string description, int priority, int points)
            {
                Description = description;
                Priority = priority;
                Points = points;
            }

            /// <summary>
            /// Sorts higher priority first. Comparing 5 with 3 returns -1, so 5 comes before 3.
            /// Equal priorities return 0.
            /// </summary>
            public static int PriorityComparator(InviteFriendBonus first, InviteFriendBonus second)
            {
                if (first.Priority != second.Priority)
                {
                    return first.Priority > second.Priority ? -1 : 1;
                }
                return 0;
            }
        }
        
        /// <summary>
        /// Not a DataMember, so data-contract serialization skips it. GetWallText sets it from the
        /// chosen text's tail.
        /// </summary>
        public string LpLink;
        
        [DataMember]
        public readonly string LpLinkWithoutPrefix;
        
        [DataMember]
        public readonly string Header;

        [DataMember]
        public readonly string QrCodeLink;

        [DataMember]
        public readonly string SmsText;

        [DataMember]
        public List<WallText> WallTexts;

        [DataMember]
        public readonly List<InviteFriendBonus> InviteFriendBonuses;

        [DataMember]
        public readonly List<SocialNetworkType> NetworkList;

        /// <summary>
        /// Returns an empty string when there are no wall texts, when none suit the network, or
        /// when the model has no invite promo code. Vkontakte, Facebook and Odnoklassniki prefer
        /// long texts and fall back to all texts. Twitter takes only short texts. Any other network
        /// type leaves the list empty.
        /// </summary>
        public string GetWallText(SocialNetworkType type)
        {
            if (WallTexts == null || WallTexts.Count == 0)
            {
                return String.Empty;
            }
            var text = new List<WallText>();
            switch (type)
            {
                case SocialNetworkType.Vkontakte:
                case SocialNetworkType.Facebook:
                case SocialNetworkType.Odnoklassniki:
                    text = WallTexts.Where(txt => txt.IsLongText).ToList();
                    if (text.Count == 0)
                    {
                        text = WallTexts.ToList();
                    }
                    break;
                case SocialNetworkType.Twitter:
                    text = WallTexts.Where(txt => !txt.IsLongText).ToList();
                    break;
            }

            if (text.Count == 0)
            {
                return String.Empty;
            }
            // The upper bound of Next is exclusive, so any index from 0 to Count-1 can be chosen.
            // A new Random is created on each call.
            var index = new Random().Next(0, text.Count);
            var textWithLink = text[index];
            var tail = textWithLink.LinkTail;
            // LpLink is set before the promo-code check, so it changes even when the method goes
            // on to return an empty string.
            LpLink = LpLinkWithoutPrefix + tail;
            if (Engine.Instance.Model.InviteFriendPromoCode == null)
            {
                return String.Empty;
            }
            // Value must be a valid format string. A literal brace in it would have to be doubled,
            // or String.Format throws FormatException.
            return String.Format(textWithLink.Value, Engine.Instance.Model.InviteFriendPromoCode.Code);
        }

        public InviteFriendCard(int id, long version, string previewText, string shortDescription, string offerDetails,
            int priority, int sectionId, string wallText, string lpLink, List<SocialNetworkType> networkList,
            string header, List<InviteFriendBonus> bonuses, string qrCodeLink, string smsText,
            string imageUrl, List<WallText> wallTexts = null  ) : base(
                id, version, previewText, shortDescription, offerDetails, priority, sectionId, imageUrl
            )
        {
            // The lpLink argument becomes the prefix that the chosen wall text's tail is appended
            // to. The wallText parameter is not read here.
            LpLinkWithoutPrefix = lpLink;
            NetworkList = networkList;
            Header = header;
            QrCodeLink = qrCodeLink;
            SmsText = smsText;
            WallTexts = wallTexts;
            InviteFriendBonuses = bonuses;

            // Runs after every field is assigned, so the image factory receives a fully populated
            // card.
            BigImage = LPImage.CreateInviteFriendCardImage(this, imageUrl);
        }
        
        /// <summary>
        /// Returns an empty string until the model holds an invite promo code. Otherwise the code
        /// fills {0} of SmsText.
        /// </summary>
        public string GetSmsText()
        {
            if (Engine.Instance.Model.InviteFriendPromoCode == null)
            {
                return String.Empty;
            }
            return String.Format(SmsText, Engine.Instance.Model.InviteFriendPromoCode.Code);
        }
        
        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.AppendLine("InviteFriendCard");
            buffer.Append(base.ToString());
            buffer.AppendLine(" - header: " + Header);
            // Joins the networks with a trailing separator, so Facebook and Twitter give
            // "Facebook, Twitter, ". A null NetworkList throws here.
            var networks = NetworkList.Aggregate("", (current, network) => current + network + ", ");
            buffer.AppendLine(" - networks: ( " + networks + " )");
            return buffer.ToString();
        }
    }
    
    [Serializable]
    [DataContract]
    public class MakeCallCard : MultiItemCard
    {
        public MakeCallCard(int id, long version, string previewText, int priority,
            List<ButtonItem> callButtons, int sectionId, string imageUrl)
            : base(
                id, version, previewText, priority, callButtons, sectionId, imageUrl
                )
        {
        }
        
        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.AppendLine("MakeCallCard");
            buffer.Append(base.ToString());
            return buffer.ToString();
        }
    }
    
    /// <summary>
    /// Base for cards made of a list of buttons, such as the call and open-URL cards.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class MultiItemCard : Coupon
    {
        [DataMember]
        public List<ButtonItem> Buttons;

        public MultiItemCard(int id, long version, string previewText, int priority, List<ButtonItem> buttons,
            int sectionId, string imageUrl)
            : base(
                  id, version, previewText, null, null, priority, sectionId, imageUrl
                  )
        {
            // Buttons refers to the caller's list, which is then sorted in place. The caller's
            // list is reordered, and a null list throws at Sort.
            Buttons = buttons;
            // List.Sort is not stable, so buttons with equal priority may change their relative
            // order.
            buttons.Sort(ButtonItem.PriorityComparator);
        }

        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.Append(base.ToString());
            buffer.AppendLine(" - buttonsCount: " + Buttons.Count);
            return buffer.ToString();
        }
    }

    [Serializable]
    [DataContract]
    public class ButtonItem
    {
        [DataMember]
        public readonly int Priority;
        [DataMember]
        public readonly string PreviewText;
        [DataMember]
        public readonly string ActionText;
        [DataMember]
        public readonly string GroupId;

        public ButtonItem(int priority, string previewText, string actionText, string groupId = null)
        {
            Priority = priority;
            PreviewText = previewText;
            ActionText = actionText;
            GroupId = groupId;
        }

        /// <summary>
        /// Same ordering as InviteFriendBonus: the higher Priority sorts first, and equal
        /// priorities return 0.
        /// </summary>
        public static int PriorityComparator(ButtonItem first, ButtonItem second)
        {
            if (first.Priority != second.Priority)
            {
                return first.Priority > second.Priority ? -1 : 1;
            }
            return 0;
        }
    }

    [Serializable]
    [DataContract]
    public class Offer : Coupon
    {
        public const long INFINITY_EXPIRATION_TIME = 0;

        [DataMember]
        public readonly long ExpirationTimestamp;

        [DataMember]
        public OfferButtonOpenUrl OpenUrlButtonOffer;
        
        [DataMember]
        public OfferButtonCall CallButtonOffer;

        public Offer(int id, long version, string previewText, string shortDescription, string offerDetails,
            long priority, int sectionId, long expirationTimestamp, string imageUrl,
            OfferButtonOpenUrl openUrlButtonOffer = null,
            OfferButtonCall callButtonOffer = null) : base(id, version, previewText, shortDescription, offerDetails,
            priority, sectionId, imageUrl)
        {
            ExpirationTimestamp = expirationTimestamp;
            OpenUrlButtonOffer = openUrlButtonOffer;
            CallButtonOffer = callButtonOffer;
        }
        
        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.AppendLine("Offer");
            buffer.Append(base.ToString());
            buffer.AppendLine(" - expirationTimestamp: " + ExpirationTimestamp);
            return buffer.ToString();
        }

        /// <summary>
        /// Turns the app name into a tag-like token by replacing spaces with underscores and then
        /// removing the listed punctuation. For example, "My App!" becomes "My_App!" and then
        /// "My_App". It passes that token, PreviewText and ShortDescription as format arguments 0,
        /// 1 and 2.
        /// </summary>
        public string GetTextToShare()
        {
            var forbiddenChars = new[] { '\'', '"', '~', '`', '?', '!', '#', ':', ';', ',' };
            var appName = LpBackend.Instance.ApplicationName.Replace(" ", "_");
            appName = forbiddenChars.Aggregate(appName, (current, c) => current.Replace(c.ToString(), string.Empty));

            return string.Format(I18N.SHARE_OFFER_WALL_TEXT, appName, PreviewText, ShortDescription);
        }
        
        /// <summary>
        /// Labels appear only for a PeriodInterval that has not yet begun, and then the method
        /// returns true. Every other case returns false with empty labels and showCalendarIcon left
        /// true. The clock label is always the start time as HH:mm. Short form uses dd.MM.
        /// Otherwise the label is "today", "tomorrow" (both hide the calendar icon) or a long date
        /// whose month and day names follow the current culture.
        /// </summary>
        public bool NeedToShowActualPeriodLabel(bool isShortForm, out string calendarLabel, out string clockLabel, out bool showCalendarIcon)
        {
            var now = LpDateTime.Now;
            var utcNow = LpDateTime.DateTimeTotalMillis(LpDateTime.PartnerNow);
            calendarLabel = "";
            clockLabel = "";
            showCalendarIcon = true;
            
            if (ActualPeriod == null)
            {
                return false;
            }
            
            switch (ActualPeriod.PeriodType)
            {
                case PeriodType.Interval:
                    // The cast relies on PeriodType matching the runtime subclass. If it does not,
                    // the as-cast yields null and this line throws.
                    if ((ActualPeriod as PeriodInterval).IsIntervalAvailableOffer())
                    {
                        var intervalBegin = LpDateTime.DefaultDateTime;
                        // The begin timestamp is taken as milliseconds after
                        // LpDateTime.DefaultDateTime.
                        intervalBegin = intervalBegin.AddMilliseconds((ActualPeriod as PeriodInterval).BeginTimestamp);
                        clockLabel = intervalBegin.ToString("HH:mm");
                        
                        if (isShortForm)
                        {
                            calendarLabel = intervalBegin.ToString("dd.MM");
                        }
                        else if (now.Day == intervalBegin.Day && (ActualPeriod as PeriodInterval).BeginTimestamp - utcNow < 1000*60*60*24)
                        {
                            calendarLabel = I18N.TODAY;
                            showCalendarIcon = false;
                        }
                        else if (now.AddDays(1).Date == intervalBegin.Date)
                        {
                            calendarLabel = I18N.TOMORROW;
                            showCalendarIcon = false;
                        }
                        else
                        {
                            calendarLabel = intervalBegin.ToString("dd MMMM, dddd");
                        }

                        return true;
                    }
                    break;
                case PeriodType.DaysOfWeek:
                    // Пока нет необходимости показывать дни недели для офферов
                    break;
            }

            return false;
        }
    }
    
    [Serializable]
    [DataContract]
    public abstract class OfferButton
    {
        [DataMember]
        public string Text;
        
        [DataMember]
        public string ActionText;

        protected OfferButton(string text, string actionText)
        {
            Text = text;
            ActionText = actionText;
        }
    }
    
    [Serializable]
    [DataContract]
    public class OfferButtonOpenUrl : OfferButton
    {
        /// <summary>
        /// Together with SecureTokenType, this tells the UI how the button's URL should be opened.
        /// </summary>
        [DataMember]
        public bool OpenInFullBrower;
        
        [DataMember]
        public string SecureTokenType;

        public OfferButtonOpenUrl(string text, string actionText, bool openInFullBrower, string secureTokenType) : base(text, actionText)
        {
            OpenInFullBrower = openInFullBrower;
            SecureTokenType = secureTokenType;
        }
    }
    
    [Serializable]
    [DataContract]
    public class OfferButtonCall : OfferButton
    {
        public OfferButtonCall(string text, string actionText) : base(text, actionText)
        {
        }
    }
    
    [Serializable]
    [DataContract]
    public class OpenUrlCard : MultiItemCard
    {
        [DataMember]
        public readonly bool OpenInFullBrowser;
        
        [DataMember]
        public readonly string SecureTokenType;
        
        [DataMember]
        public readonly string TriggerNavigatingUrl;
        
        [DataMember]
        public readonly string TriggerHtmlRegex;

        public OpenUrlCard(int id, long version, string previewText, int priority,
            List<ButtonItem> openUrlButtons, bool openInFullBrowser,
            int sectionId, string imageUrl, string tokenType,
            string triggerNavigatingUrl, string triggerHtmlRegex)
            : base(
                id, version, previewText, priority, openUrlButtons, sectionId, imageUrl
                )
        {
            OpenInFullBrowser = openInFullBrowser;
            SecureTokenType = tokenType;
            TriggerNavigatingUrl = triggerNavigatingUrl;
            TriggerHtmlRegex = triggerHtmlRegex;
        }
        
        public override string ToString()
        {
            var buffer = new StringBuilder();
            buffer.AppendLine("OpenUrlCard");
            buffer.Append(base.ToString());
            buffer.AppendLine(" - openInFullBrowser: " + OpenInFullBrowser);
            return buffer.ToString();
        }

        /// <summary>
        /// A card counts as a trigger card when at least one of the navigating-URL or HTML-regex
        /// triggers is non-blank. Whitespace-only values count as absent.
        /// </summary>
        public bool IsTriggerCard()
        {
            return !string.IsNullOrWhiteSpace(TriggerHtmlRegex) || !string.IsNullOrWhiteSpace(TriggerNavigatingUrl);
        }
    }
}
