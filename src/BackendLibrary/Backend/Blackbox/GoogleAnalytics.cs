/*
 * Implements IAnalytics by turning app lifecycle, card, payment, geofencing, push, message, hint
 * and screen events into Google Analytics events made of a category, an action and an optional
 * label. Depending on the method, events go either to LpBackend.Instance.LpGoogleAnalyticsTracker
 * or to the tracker returned by Frontend.GetLpGoogleAnalyticsTracker(), so both must be ready
 * before events fire. Card events take their category from the card's runtime type. CARD_OPENED,
 * SET_VALUE and OnScreenNavigatedForGoogleAnalytics also report to a partner id when CustomApiKey
 * holds text. The class keeps no state besides that key.
 */
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.Utils.Messages;
using Android.Gms.Analytics;


namespace BackendLibrary.Backend.Blackbox
{
	public class GoogleAnalytics : IAnalytics
	{
		/// <summary>
		/// Optional partner key. When it is null, empty or whitespace, each ForPartnerId call in
		/// this class is skipped and only the main tracker receives data.
		/// </summary>
		readonly string CustomApiKey;

		/// <summary>
		/// The four lifecycle methods send category APPLICATION, with the lifecycle state as the
		/// action and no label.
		/// </summary>
		public void APPLICATION_OPENED()
		{
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent ("APPLICATION", "OPENED");
		}

		public void APPLICATION_CLOSED()
		{
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent ("APPLICATION", "CLOSED");
		}

		public void APPLICATION_PAUSED()
		{
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent ("APPLICATION", "PAUSED");
		}

		public void APPLICATION_RESUMED()
		{
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent ("APPLICATION", "RESUMED");
		}
			// cards

		public void CARD_OPENED( AbstractCard card )
		{
			// The category defaults to CARD for any subtype not listed. The else-if chain stops at
			// the first match, so if one listed type derives from another, the earlier test
			// decides; for example, a listed subclass of Offer that is tested after Offer would be
			// reported as OFFER.
			string type = "CARD";
			if (card is Present) {
				type = "PRESENT";
			} else if (card is MenuCard) {
				type = "MENU_CARD";
			} else if (card is Offer) {
				type = "OFFER";
			} else if (card is BonusCard) {
				type = "BONUS_CARD";
			} else if (card is DiscountCard) {
				type = "DISCOUNT_CARD";
			} else if (card is PayWithPointsCard) {
				type = "PAY_WITH_POINTS_CARD";
			} else if (card is PosOnMapCard) {
				type = "MAP_CARD";
			} else if (card is MakeCallCard) {
				type = "MAKE_CALL_CARD";
			} else if (card is OpenUrlCard) {
				type = "OPEN_URL_CARD";
			} else if (card is FollowGroupFacebookCard) {
				type = "FOLLOW_GROUP_FACEBOOK_CARD";
			} else if (card is FollowGroupVkontakteCard) {
				type = "FOLLOW_GROUP_VKONTAKTE_CARD";
			} else if (card is ShowGiftCertificatesCard) {
				type = "SHOW_GIFT_CERTIFICATES_CARD";
			} else if (card is MultiItemCard) {
				type = "MULTI_ITEM_CARD";
			}

			// The label is the card id as text. A null card fails every is test and then throws
			// NullReferenceException at card.Id.
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent (type, "OPENED", card.Id.ToString ());
			
			// The partner event uses the card's PreviewText as its category instead of a type name
			// with an id label, so the two trackers receive events of different shape.
			if( !string.IsNullOrWhiteSpace( this.CustomApiKey ) )
				LpBackend.Instance.LpGoogleAnalyticsTracker.SendEventForPartnerId( card.PreviewText, "открыт", this.CustomApiKey );
		}

		public void CARD_OFFER_DETAILS_OPENED( AbstractCard card )
		{
			// This is the same type-to-category mapping as in CARD_OPENED. A card type added to
			// one of the three chains has to be added to the others to be reported the same way.
			string type = "CARD";
			if (card is Present) {
				type = "PRESENT";
			} else if (card is MenuCard) {
				type = "MENU_CARD";
			} else if (card is Offer) {
				type = "OFFER";
			} else if (card is BonusCard) {
				type = "BONUS_CARD";
			} else if (card is DiscountCard) {
				type = "DISCOUNT_CARD";
			} else if (card is PayWithPointsCard) {
				type = "PAY_WITH_POINTS_CARD";
			} else if (card is PosOnMapCard) {
				type = "MAP_CARD";
			} else if (card is MakeCallCard) {
				type = "MAKE_CALL_CARD";
			} else if (card is OpenUrlCard) {
				type = "OPEN_URL_CARD";
			} else if (card is FollowGroupFacebookCard) {
				type = "FOLLOW_GROUP_FACEBOOK_CARD";
			} else if (card is FollowGroupVkontakteCard) {
				type = "FOLLOW_GROUP_VKONTAKTE_CARD";
			} else if (card is ShowGiftCertificatesCard) {
				type = "SHOW_GIFT_CERTIFICATES_CARD";
			} else if (card is MultiItemCard) {
				type = "MULTI_ITEM_CARD";
			}
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent (type, "OFFER_DETAILS_OPENED", card.Id.ToString ());
		}

		public void CARD_OFFER_DETAILS_CLOSED( AbstractCard card )
		{
			string type = "CARD";
			if (card is Present) {
				type = "PRESENT";
			} else if (card is MenuCard) {
				type = "MENU_CARD";
			} else if (card is Offer) {
				type = "OFFER";
			} else if (card is BonusCard) {
				type = "BONUS_CARD";
			} else if (card is DiscountCard) {
				type = "DISCOUNT_CARD";
			} else if (card is PayWithPointsCard) {
				type = "PAY_WITH_POINTS_CARD";
			} else if (card is PosOnMapCard) {
				type = "MAP_CARD";
			} else if (card is MakeCallCard) {
				type = "MAKE_CALL_CARD";
			} else if (card is OpenUrlCard) {
				type = "OPEN_URL_CARD";
			} else if (card is FollowGroupFacebookCard) {
				type = "FOLLOW_GROUP_FACEBOOK_CARD";
			} else if (card is FollowGroupVkontakteCard) {
				type = "FOLLOW_GROUP_VKONTAKTE_CARD";
			} else if (card is ShowGiftCertificatesCard) {
				type = "SHOW_GIFT_CERTIFICATES_CARD";
			} else if (card is MultiItemCard) {
				type = "MULTI_ITEM_CARD";
			}
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent (type, "OFFER_DETAILS_CLOSED", card.Id.ToString ());
		}

		public void ACTION_BUTTON_PRESSED( Offer card )
		{
			// The category is fixed to OFFER because the parameter is typed Offer. This event goes
			// through the Frontend tracker, not LpBackend.Instance.LpGoogleAnalyticsTracker.
			string type = "OFFER";

			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent(type, "ACTION_BUTTON_PRESSED",card.Id.ToString ());
		}	
				// gift certificates

		public void GIFT_CERTIFICATES_IMAGE_SELECT( string id )
		{
			// All gift certificate, payment, validation code, geofencing and push methods use the
			// Frontend tracker. Any id, error text or zone id is passed through unchanged as the
			// label.
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GIFT_CERTIFICATES", "IMAGE_SELECT", id);
		}

		public void GIFT_CERTIFICATES_ITEM_SELECT( string id )
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GIFT_CERTIFICATES", "ITEM_SELECT", id);
		}

		public void GIFT_CERTIFICATES_GO_TO_PAYMENT_CLICKED()
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GIFT_CERTIFICATES", "GO_TO_PAYMENT_CLICKED");
		}

				// payment

		public void PAYMENT_PROCESSING_ON_ERROR(string errorType)
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("PAYMENT_PROCESSING", "ON_ERROR", errorType);
		}

		public void PAYMENT_PROCESSING_PAY_WITH_NEW_CARD()
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("PAYMENT_PROCESSING", "PAY_WITH_NEW_CARD");
		}

		public void PAYMENT_PROCESSING_KNOWN_CARD_SELECTED()
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("PAYMENT_PROCESSING", "KNOWN_CARD_SELECTED");
		}

		public void PAYMENT_PROCESSING_KNOWN_CARD_DELETED()
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("PAYMENT_PROCESSING", "KNOWN_CARD_DELETED");
		}

		public void PAYMENT_PROCESSING_SUCCESSFUL_PAYMENT()
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("PAYMENT_PROCESSING", "SUCCESSFUL_PAYMENT");
		}
				// validation code

		public void SHOW_DIGITAL_VALIDATION_CODE_BUTTON_PRESSED()
		{
			// Both validation code buttons share the category DIGITAL_VALIDATION_CODE and differ
			// only in their action.
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("DIGITAL_VALIDATION_CODE", "SHOW_DIGITAL_VALIDATION_CODE");
		}

		public void SHOW_QR_VALIDATION_CODE_BUTTON_PRESSED()
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("DIGITAL_VALIDATION_CODE", "SHOW_QR_VALIDATION_CODE");
		}
				// geofencing

		public void GEOFENCING_IN_ZONE_EVENT(string zoneId)
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GEOFENCING", "ZONE_ENTERED", zoneId);
		}

		public void GEOFENCING_SEND_ZONE_SUCCESS(string zoneId)
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GEOFENCING", "SEND_ZONE_SUCCESS", zoneId);
		}

		public void GEOFENCING_SEND_ZONE_FAIL(string zoneId)
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GEOFENCING", "SEND_ZONE_FAIL", zoneId);
		}

				// push notification
		public void OPEN_CARD_FROM_PUSH_NOTIFICATION(int cardId)
		{
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("PUSH_NOTIFICATION", "OPEN_FROM_PUSH_NOTIFICATION", cardId.ToString());
		}

		public void PUSH_NOTIFICATION_CAME(string text)
		{
			// The whole push text becomes the label.
			LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("PUSH_NOTIFICATION", "MESSAGE_CAME", text);
		}

		public void OFFER_SHARE_BUTTON_PRESSED( AbstractCard card )
		{
			// Only three subtypes are told apart here. Any card that is not a Present, MenuCard or
			// Offer is reported as CARD, unlike in CARD_OPENED.
			string type = "CARD";
			if (card is Present) {
				type = "PRESENT";
			} else if (card is MenuCard) {
				type = "MENU_CARD";
			} else if (card is Offer) {
				type = "OFFER";
			}

			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent(type,"OFFER_SHARE_BUTTON_PRESSED", card.Id.ToString());
		}

		public void CARD_VALIDATED( AbstractCard card )
		{
			string type = "CARD";
			if (card is Present) {
				type = "PRESENT";
			} else if (card is MenuCard) {
				type = "MENU_CARD";
			} else if (card is Offer) {
				type = "OFFER";
			}
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent(type,"CARD_VALIDATED", card.Id.ToString());
		}
				// buttons analytic

		public void CALL_PHONE_CLICKED(int cardId, int phoneId)
		{

		}
		public void OPEN_URL_CLICKED(int cardId, int urlId)
		{
			
		}
				// messages

		public void MESSAGE_OPENED( MessageLogicType type, params AnalyticsOption[] options )
		{
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent("MESSAGE", "OPENED", type.ToString());
		}

		public void MESSAGE_CLOSED( MessageLogicType type, params AnalyticsOption[] options )
		{
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent("MESSAGE", "CLOSED", type.ToString());
		}

				//sideBar
		public void SIDEBAR_ITEM_SELECTED(string itemName)
		{
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent("SIDEBAR", "ITEM_SELECTED", itemName);
		}

		public void MESSAGE_BUTTON_CLICKED( MessageLogicType type, string i18NIdentifier, params AnalyticsOption[] options )
		{
			// The label joins the enum name and the text identifier with an underscore. For
			// example, a type member named Info with identifier ok_button gives Info_ok_button.
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent("MESSAGE", "BUTTON_PRESSED", type.ToString() + "_" + i18NIdentifier);
		}

		public void BUTTON_PRESSED( ApplicationScreenType screen, string i18NIdentifier, params AnalyticsOption[] options )
		{
			// String concatenation calls ToString on the enum, so the label is the screen member's
			// name followed by _ and the identifier.
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent("SCREEN", "BUTTON_PRESSED", screen + "_" + i18NIdentifier);
		}

				// hints

		public void HINT_OPENED( HintType hint )
		{
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent("HINT", "OPENED", hint.ToString());
		}

		public void HINT_CLOSED( HintType hint )
		{
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent("HINT", "CLOSED", hint.ToString());
		}

				// custom
		public void CUSTOM_EVENT( string eventKey, params AnalyticsOption[] options )
		{
			// Action and label default to empty strings, so a call with no options still sends an
			// event.
			string action = "";
			string label = "";

			// Options map by position: the first value becomes the action, the second the label,
			// and any further options are dropped. For example, CUSTOM_EVENT("promo", a, b, c)
			// sends category promo, action a.Value and label b.Value. Passing a null array instead
			// of no arguments throws at options.Length.
			if (options.Length >= 1) action = options[0].Value.ToString();
			if (options.Length >= 2) label = options[1].Value.ToString();
			LpBackend.Instance.LpGoogleAnalyticsTracker.SendEvent(eventKey, action, label);
		}

				//Values

		public void SET_VALUE(AnalyticsOption.AnalyticsValues type, int value)
		{
			// The enum's numeric value is used as the slot index, and the integer is sent as text.
			// For example, a member whose value is 3, with value 250, calls SetValue(3, "250").
			LpBackend.Instance.LpGoogleAnalyticsTracker.SetValue((int)type, value.ToString());

			// to custom
			if( !string.IsNullOrWhiteSpace( this.CustomApiKey ) )
				LpBackend.Instance.LpGoogleAnalyticsTracker.SetValueForPartnerId( (int)type, value.ToString(), this.CustomApiKey );
		}

		public void OnScreenNavigatedForGoogleAnalytics( string screen )
		{
			// Every screen is tracked on the main tracker first; the partner copy follows only
			// when a key is set.
			LpBackend.Instance.LpGoogleAnalyticsTracker.TrackPage( screen );

			// with custom key
			if( !string.IsNullOrWhiteSpace( this.CustomApiKey ) )
				LpBackend.Instance.LpGoogleAnalyticsTracker.TrackPageForPartnerId( screen, this.CustomApiKey );
		}
	}
}
