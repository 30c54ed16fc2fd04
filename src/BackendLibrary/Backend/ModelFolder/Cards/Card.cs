/*
 * Card extends AbstractCard with a persisted WasOpened flag and adds a few helpers that work on
 * the inherited fields. GetFrontsideImageBytes has the image cache load BigImage and then returns
 * its bytes. ToString writes the id, section and version lines that the loyalty-card subclasses
 * append under their own headers. CardTypeString maps the card's runtime subtype to a short tag.
 * AddSpecialLogAboutValidation writes that tag to the log together with whether the engine is
 * offline; the subclasses call it while they validate.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;
using BackendLibrary;
using ModelFolder.Cards.Coupons;
using TorriDor.ModelFolder.Cards.Coupons;
using BackendLibrary.CacheFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    /// <summary>
    /// Base class for all card types. Containing id, version, previewtext and type of card.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Card : AbstractCard
    {
        /// <summary>
        /// If frontside of this card was opened by user
        /// </summary>
        [DataMember]
        public bool
            WasOpened;
    
        // ======================================================================

        public Card (int id, long version, string previewText, int sectionId, long priority, string imageUrl) :
            base (id, version, previewText, sectionId, priority, imageUrl)
        {
            // Every card built through this constructor starts unopened; the flag is a DataMember,
            // so its value is kept when the model is saved and loaded.
            WasOpened = false;
        }

        // ======================================================================

        /// <summary>
        /// Returns the image to use for this card when frontside is shown
        /// </summary>
        public byte[]
            GetFrontsideImageBytes ()
        {
            // The cache load is called before BigImage.Image is read, so the bytes returned are
            // whatever BigImage holds after that load attempt.
            CacheFolder.ImagesCache.LoadImage (BigImage);
            return BigImage.Image;
        }
        
        // ======================================================================

        public override string ToString ()
        {
            // One line per field, each starting with " - ", so subclass ToString output can put
            // its own type header above it and add more lines below.
            StringBuilder sb = new StringBuilder ();
            sb.AppendLine (" - CardId: " + Id);
            sb.AppendLine (" - sectionId: " + SectionId);
            sb.AppendLine (" - version: " + Version);
            return sb.ToString ();
        }
        
        // ======================================================================

        /// <summary>
        /// Adds string to log with information about network status
        /// </summary>
        public void AddSpecialLogAboutValidation ()
        {
            // Only NetworkState.NoInternetConnection is logged as "offline"; every other network
            // state is logged as "online".
            LpLogger.LOG_I ("Network status while validation - use:" + CardTypeString + " connection:" + (Engine.NetworkState == EngineFolder.Network.NetworkState.NoInternetConnection ? "offline" : "online"));
        }
		
		// ================================================================================
		
		public string CardTypeString
		{
			// The subtype checks run in order and the first `is` match wins; since `is` also
			// matches derived classes, a subclass of a listed type gets the tag of the first
			// listed type it derives from.
			get{
				if (this is Present) {
					return "present";
				} else if (this is Offer) {
					return "offer";
				} else if (this is InviteFriendCard) {
					return "invite-friend";
				} else if (this is MakeCallCard) {
					return "make-call";
				} else if (this is OpenUrlCard) {
					return "open-url";
				} else if (this is FollowGroupFacebookCard) {
					return "follow-group-facebook";
				} else if (this is FollowGroupVkontakteCard) {
					return "follow-group-vkontakte";
				} else if (this is FollowInstagramCard) {
					return "follow-instagram";
				} else if (this is AddReviewTripadvisorCard) {
					return "tripadvisor-review";
				} else if (this is BonusCard) {
					// BonusCard and DiscountCard are the loyalty cards, and their validation paths
					// log this tag through AddSpecialLogAboutValidation.
					return "bonuscard";
				} else if (this is DiscountCard) {
					return "discountcard";
				} else if (this is PayWithPointsCard) {
					return "pay-with-points-card";
				} else if (this is PosOnMapCard) {
					return "pos-on-map";
				} else if (this is EnterPromoCodeCard) {
					return "enter-promo-code";
				} else if (this is BillPaymentCard) {
					return "bill-payment";
				} else if (this is ShowMenuCard) {
					return "menu";
				} else if (this is ShowGiftCertificatesCard) {
					return "gift-certificate-card";
				} else if (this is PayBySmsCard) {
					return "pay-by-sms";
				} else if (this is ShowQRCodeCard) {
					return "show-qr-code";
				} else if (this is ShowFeedbackFormCard) {
					return "feedback-form";
				} else if (this is FormCard) {
					return "form";
				} else if (this is MakePaymentCard) {
					return "make-payment";
				} else
					LpLogger.LOG_E ("Unknown coupon instance: " + this);
				// Reached only when no listed type matched, after the error log; the caller gets
				// an empty tag instead of an exception.
				return "";
			
			}
		}
    }
}
