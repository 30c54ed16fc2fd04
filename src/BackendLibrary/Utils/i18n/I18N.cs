/*
 * Static lookup point for the app's user-facing strings, with each text fetched by key from one
 * active text source. The source starts as a shared resource-backed instance, and SetTextSource
 * can replace it at any time. Each member reads the active source when it is accessed, so a swap
 * shows up on the next read. Many members fill the text's placeholders with string.Format, using
 * values read from LpBackend.Instance or Backend.EngineFolder.Engine.Instance.Model at that
 * moment, so those objects must be ready before such a member is read. GetKeyByValue does the
 * reverse lookup, from displayed text back to its key.
 */
using System;
using System.Linq;
using System.Text;
using BackendLibrary.TextsFolder;

namespace BackendLibrary.Utils.i18n
{
    /// <summary>
    /// Has only static members and no instance state, so the whole app shares one active text
    /// source. Members follow one of three patterns: return the raw text for a key, format that
    /// text with caller-supplied arguments, or format it with values pulled from the backend or the
    /// engine model.
    /// </summary>
    public class I18N
    {	    
        /// <summary>
        /// Default source, created once when the class is first used. It is declared before _texts
        /// because static field initializers run in textual order; if the two declarations were
        /// swapped, _texts would be initialised from a field still holding null.
        /// </summary>
        private static readonly ResourcesTexts ResourcesTexts = new ResourcesTexts();
	    /// <summary>
	    /// The source every member reads. It starts as the default resource texts and changes only
	    /// through SetTextSource.
	    /// </summary>
	    private static AbstractTextsSource _texts = ResourcesTexts;

        /// <summary>
        /// Replaces the active source for every later read. Nothing is cached, so the next access
        /// to any member uses the new source's texts. A null argument is stored as given, and any
        /// member read after that throws NullReferenceException when it dereferences _texts.
        /// </summary>
        public static void SetTextSource(AbstractTextsSource textSource)
        {
            // The old source is simply dropped, except for the default, which the static readonly
            // field above still holds.
            _texts = textSource;
        }

        /// <summary>
        /// Reverse lookup: finds the key whose text equals the given display string, for example to
        /// learn which message a shown string came from. It scans the whole Texts collection on
        /// every call, so the cost grows with the number of entries.
        /// </summary>
        public static string GetKeyByValue(string value)
        {
            // Where is lazy and the loop returns on the first hit, so later entries are never
            // tested. If two keys share the same text, the one that comes first in Texts'
            // enumeration order wins. The comparison uses == against each entry's Value.
            foreach (var text in _texts.Texts.Where(text => text.Value == value))
            {
                return text.Key;
            }
            // Reached only when no entry's text matches. Callers get an empty string rather than
            // null.
            return "";
        }

		/// <summary>
		/// Formatted-property pattern: the text for the key is used as a composite format string,
		/// and {0} is filled with LpBackend.Instance.TechSupportPhoneToShow, read at this moment.
		/// The text may use only {0}; a {1} would make string.Format throw FormatException because
		/// only one argument is passed. Literal braces in the text must be doubled.
		/// </summary>
		public static string AFTER_BC_VALIDATION_HINT { get { return string.Format(_texts["AFTER_BC_VALIDATION_HINT"], LpBackend.Instance.TechSupportPhoneToShow); } }
		/// <summary>
		/// Plain-property pattern: returns the source's text for the key unchanged. In most members
		/// the key string is the member's own name. Raw texts never pass through string.Format, so
		/// a {0} or doubled brace in them is shown literally.
		/// </summary>
		public static string BACK { get { return _texts["BACK"]; } }
		public static string BC_VALIDATION_HINT { get { return _texts["BC_VALIDATION_HINT"]; } }
		public static string BONUSCARD_SELECT_PRICE { get { return _texts["BONUSCARD_SELECT_PRICE"]; } }
		public static string INFO { get { return _texts["INFO"]; } }
		public static string CALL { get { return _texts["CALL"]; } }
		public static string LIKE_FACEBOOK_INSTALL_OFFICIAL_APP { get { return _texts["LIKE_FACEBOOK_INSTALL_OFFICIAL_APP"]; } }
		public static string CANCEL { get { return _texts["CANCEL"]; } }
		public static string CHECK_CAFE_INTERNET_ACCESS { get { return _texts["CHECK_CAFE_INTERNET_ACCESS"]; } }
		public static string CHECK_WIFI_CONNECTION { get { return _texts["CHECK_WIFI_CONNECTION"]; } }
		public static string FIRST_LAUNCH_NO_INTERNET { get { return _texts["FIRST_LAUNCH_NO_INTERNET"]; } }
		public static string FIRST_LAUNCH_NO_INTERNET_PROXY { get { return _texts["FIRST_LAUNCH_NO_INTERNET_PROXY"]; } }
		public static string TRY_USE_MOBILE_CONNECTION { get { return _texts["TRY_USE_MOBILE_CONNECTION"]; } }
		public static string TRY_USE_WIFI_CONNECTION { get { return _texts["TRY_USE_WIFI_CONNECTION"]; } }
		public static string TRY_MOVE_TO_INTERNAL_MEMORY { get { return _texts["TRY_MOVE_TO_INTERNAL_MEMORY"]; } }
		public static string CHECK_WIFI_INTERNET_ACCESS_OR_CHANGE_CONNECTION { get { return _texts["CHECK_WIFI_INTERNET_ACCESS_OR_CHANGE_CONNECTION"]; } }
		/// <summary>
		/// Formatted with the support phone like the property above. Changing this to a plain
		/// lookup would leave its placeholder visible in the UI.
		/// </summary>
		public static string SORRY_PROMO_CODE_FUNCTION_UNVAILABLE { get { return string.Format(_texts["SORRY_PROMO_CODE_FUNCTION_UNVAILABLE"], LpBackend.Instance.TechSupportPhoneToShow); } }
		public static string CLOSE { get { return _texts["CLOSE"]; } }
		public static string CONFIRM_CLOSE_VALIDATION_SCREEN { get { return _texts["CONFIRM_CLOSE_VALIDATION_SCREEN"]; } }
		public static string CONTINUE { get { return _texts["CONTINUE"]; } }
		/// <summary>
		/// Both default phone texts come back raw. Nothing in this class passes them into
		/// TechSupportPhoneToShow; the formatted messages read that value from LpBackend instead.
		/// </summary>
		public static string DEFAULT_TECH_SUPPORT_PHONE_TO_CALL { get { return _texts["DEFAULT_TECH_SUPPORT_PHONE_TO_CALL"]; } }
		public static string DEFAULT_TECH_SUPPORT_PHONE_TO_SHOW { get { return _texts["DEFAULT_TECH_SUPPORT_PHONE_TO_SHOW"]; } }
		public static string DEMO_VALIDATION { get { return _texts["DEMO_VALIDATION"]; } }
		public static string DETAILES { get { return _texts["DETAILES"]; } }
		public static string DONE { get { return _texts["DONE"]; } }
		public static string DONT_ASK_ME_AGAIN { get { return _texts["DONT_ASK_ME_AGAIN"]; } }
		public static string ERROR_MESSAGE_TITLE_ANDROID { get { return _texts["ERROR_MESSAGE_TITLE_ANDROID"]; } }
		public static string EXIT { get { return _texts["EXIT"]; } }
		/// <summary>
		/// Both first-launch failure messages take the current support phone as {0}, which is read
		/// from LpBackend on every access.
		/// </summary>
		public static string FAILED_FIRST_LAUNCH { get { return string.Format(_texts["FAILED_FIRST_LAUNCH"], LpBackend.Instance.TechSupportPhoneToShow); } }
		public static string FAILED_FIRST_LAUNCH_SERVICE_UNVAILABLE { get { return string.Format(_texts["FAILED_FIRST_LAUNCH_SERVICE_UNVAILABLE"], LpBackend.Instance.TechSupportPhoneToShow); } }
		/// <summary>
		/// Of the try-again pair below, only TRY_AGAIN2 is formatted with the phone. TRY_AGAIN1 is
		/// returned raw, so a placeholder added to its text would appear literally.
		/// </summary>
		public static string FAILED_FIRST_LAUNCH_TRY_AGAIN_BUTTON { get { return _texts["FAILED_FIRST_LAUNCH_TRY_AGAIN_BUTTON"]; } }
		public static string FAILED_FIRST_LAUNCH_TRY_AGAIN1 { get { return _texts["FAILED_FIRST_LAUNCH_TRY_AGAIN1"]; } }
		public static string FAILED_FIRST_LAUNCH_TRY_AGAIN2 { get { return string.Format(_texts["FAILED_FIRST_LAUNCH_TRY_AGAIN2"], LpBackend.Instance.TechSupportPhoneToShow); } }
		/// <summary>
		/// Formatted with the support phone like the other failure messages.
		/// </summary>
		public static string FAILED_UP_ALL_TEN_VALIDATION_CODES { get { return string.Format(_texts["FAILED_UP_ALL_TEN_VALIDATION_CODES"], LpBackend.Instance.TechSupportPhoneToShow); } }
		public static string FEEDBACK_AFTER_BC_THANK_YOU { get { return _texts["FEEDBACK_AFTER_BC_THANK_YOU"]; } }
		public static string YOU_CAN_LEAVE_COMMENT_HERE { get { return _texts["YOU_CAN_LEAVE_COMMENT_HERE"]; } }
		public static string FORCE_UPDATE { get { return _texts["FORCE_UPDATE"]; } }
		/// <summary>
		/// Exposed as a method because the caller supplies the number. With points = 150, the
		/// text's {0} becomes "150". GET_REMOTE_PRESENT below works the same way with its own key.
		/// </summary>
		public static string GET_PRESENT(int points) { return string.Format(_texts["GET_PRESENT"], points); }
		public static string GET_PRESENT_WITHOUT_REMOVING_POINTS { get { return _texts["GET_PRESENT_WITHOUT_REMOVING_POINTS"]; } }
		public static string GET_REMOTE_PRESENT(int points) { return string.Format(_texts["GET_REMOTE_PRESENT"], points); }
		public static string NOT_ENOUTH_POINTS_TO_PAY { get { return _texts["NOT_ENOUTH_POINTS_TO_PAY"]; } }
		public static string GO { get { return _texts["GO"]; } }
		public static string HELP { get { return _texts["HELP"]; } }
		public static string HINT_1_UNTIL_USED_BC { get { return _texts["HINT_1_UNTIL_USED_BC"]; } }
		public static string HINT_2_ONLY_FIRST_LAUNCH_WELCOME_REWARD { get { return _texts["HINT_2_ONLY_FIRST_LAUNCH_WELCOME_REWARD"]; } }
		public static string HINT_3_ONLY_FIRST_LAUNCH_ALLBUTWP7_CAN_SCROLL_DOWN { get { return _texts["HINT_3_ONLY_FIRST_LAUNCH_ALLBUTWP7_CAN_SCROLL_DOWN"]; } }
		public static string HINT_3_ONLY_FIRST_LAUNCH_WP7_FLICK_LEFT_RIGHT { get { return _texts["HINT_3_ONLY_FIRST_LAUNCH_WP7_FLICK_LEFT_RIGHT"]; } }
		public static string HINT_4_ONLY_FIRST_LAUNCH_INFO_BUTTON { get { return _texts["HINT_4_ONLY_FIRST_LAUNCH_INFO_BUTTON"]; } }
		public static string INET_REQUIRED_TO_CONTINUE { get { return _texts["INET_REQUIRED_TO_CONTINUE"]; } }
		public static string INFO_SCREEN_ABOUT_APP { get { return _texts["INFO_SCREEN_ABOUT_APP"]; } }
		public static string INFO_SCREEN_ABOUT_US { get { return _texts["INFO_SCREEN_ABOUT_US"]; } }
		public static string INFO_SCREEN_COPYRIGHT { get { return _texts["INFO_SCREEN_COPYRIGHT"]; } }
		public static string INFO_SCREEN_TECHSUPPORT { get { return _texts["INFO_SCREEN_TECHSUPPORT"]; } }
		public static string INFO_SCREEN_VERSION { get { return _texts["INFO_SCREEN_VERSION"]; } }
		public static string INFO_SCREEN_YOUR_ID { get { return _texts["INFO_SCREEN_YOUR_ID"]; } }
		public static string INSTALLATION_PLEASE_WAIT { get { return _texts["INSTALLATION_PLEASE_WAIT"]; } }
		/// <summary>
		/// The caller passes the count to show, such as the characters still allowed. This class
		/// does no arithmetic on it; the value goes straight into {0}.
		/// </summary>
		public static string INVITE_FRIEND_MESSAGE_LENGTH_LEFT(int number) { return string.Format(_texts["INVITE_FRIEND_MESSAGE_LENGTH_LEFT"], number); }
		/// <summary>
		/// The two invite-posting failure messages, here and in the second one below, are the only
		/// invite texts formatted with the support phone. The success and too-long messages are
		/// raw.
		/// </summary>
		public static string INVITE_FRIEND_MESSAGE_POSTED_FAIL { get { return string.Format(_texts["INVITE_FRIEND_MESSAGE_POSTED_FAIL"], LpBackend.Instance.TechSupportPhoneToShow); } }
		public static string INVITE_FRIEND_MESSAGE_POSTED_OK { get { return _texts["INVITE_FRIEND_MESSAGE_POSTED_OK"]; } }
		public static string INVITE_FRIEND_MESSAGE_TOO_LONG { get { return _texts["INVITE_FRIEND_MESSAGE_TOO_LONG"]; } }
		public static string INVITE_FRIEND_TWITTER_MESSAGE_POSTED_FAIL { get { return string.Format(_texts["INVITE_FRIEND_TWITTER_MESSAGE_POSTED_FAIL"], LpBackend.Instance.TechSupportPhoneToShow); } }
		public static string IPHONE_SORRY { get { return _texts["IPHONE_SORRY"]; } }
		public static string LATER { get { return _texts["LATER"]; } }
		public static string LEAVE_COMMENT_IN_APP_STORE { get { return _texts["LEAVE_COMMENT_IN_APP_STORE"]; } }
		public static string LEAVE_FEEDBACK_AFTER_BC_VALIDATION { get { return _texts["LEAVE_FEEDBACK_AFTER_BC_VALIDATION"]; } }
		public static string LOADING { get { return _texts["LOADING"]; } }
		/// <summary>
		/// Formatted with the support phone like NO_INTERNET, REGISTRATION_NO_NETWORK and
		/// USE_PRESENT_ONLY_AT_NEXT_VISIT further down.
		/// </summary>
		public static string LOW_SPACE { get { return string.Format(_texts["LOW_SPACE"], LpBackend.Instance.TechSupportPhoneToShow); } }
		public static string MAIN_MENU_ACCUMULATIVE_DISCOUNT_CARD { get { return _texts["MAIN_MENU_ACCUMULATIVE_DISCOUNT_CARD"]; } }
		public static string MAIN_MENU_BONUS_CARD { get { return _texts["MAIN_MENU_BONUS_CARD"]; } }
		public static string MAIN_MENU_DISCOUNT_CARD { get { return _texts["MAIN_MENU_DISCOUNT_CARD"]; } }
		public static string MAIN_MENU_LOYALTY_CARD { get { return _texts["MAIN_MENU_LOYALTY_CARD"]; } }
		public static string MAIN_MENU_NEWS_AND_ACTIONS { get { return _texts["MAIN_MENU_NEWS_AND_ACTIONS"]; } }
		public static string MAIN_MENU_OTHER { get { return _texts["MAIN_MENU_OTHER"]; } }
		public static string MAIN_MENU_REWARDS { get { return _texts["MAIN_MENU_REWARDS"]; } }
		public static string MAIN_MENU_YOUR_FIRST_PRESENT { get { return _texts["MAIN_MENU_YOUR_FIRST_PRESENT"]; } }
		public static string MORE_INFO { get { return _texts["MORE_INFO"]; } }
		public static string MORE_INFO_LINK { get { return _texts["MORE_INFO_LINK"]; } }
		public static string NEXT { get { return _texts["NEXT"]; } }
		public static string NO { get { return _texts["NO"]; } }
		public static string NO_INTERNET { get { return string.Format(_texts["NO_INTERNET"], LpBackend.Instance.TechSupportPhoneToShow); } }
		/// <summary>
		/// Same one-argument pattern as GET_PRESENT. NOT_ENOUTH_POINTS_TO_PAY above is a separate
		/// key with no argument.
		/// </summary>
		public static string NOT_ENOUGH_POINTS(int points ) { return string.Format(_texts["NOT_ENOUGH_POINTS"],points ); }
		public static string OK { get { return _texts["OK"]; } }
		public static string PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO { get { return _texts["PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO"]; } }
		public static string PERSONAL_INFO_SCREEN_ENTER_ME_PLEASE { get { return _texts["PERSONAL_INFO_SCREEN_ENTER_ME_PLEASE"]; } }
		public static string PLEASE_LEAVE_COMMENT_IN_APP_STORE { get { return _texts["PLEASE_LEAVE_COMMENT_IN_APP_STORE"]; } }
		public static string PLEASE_RESTART_APP { get { return _texts["PLEASE_RESTART_APP"]; } }
		public static string POLITE_UPDATE { get { return _texts["POLITE_UPDATE"]; } }
		public static string POST { get { return _texts["POST"]; } }
		public static string PRESENT_VALIDATION_HINT { get { return _texts["PRESENT_VALIDATION_HINT"]; } }
		public static string REDEEM { get { return _texts["REDEEM"]; } }
		public static string REGISTRATION_NO_NETWORK { get { return string.Format(_texts["REGISTRATION_NO_NETWORK"], LpBackend.Instance.TechSupportPhoneToShow); } }
		/// <summary>
		/// The variant with the _IPHONE suffix is raw, while REGISTRATION_NO_NETWORK just above is
		/// formatted with the support phone.
		/// </summary>
		public static string REGISTRATION_NO_NETWORK_IPHONE { get { return _texts["REGISTRATION_NO_NETWORK_IPHONE"]; } }
		public static string REMOTE_PRESENT_VALIDATION_HINT { get { return _texts["REMOTE_PRESENT_VALIDATION_HINT"]; } }
		public static string SORRY_INFO_UNVAILABLE { get { return _texts["SORRY_INFO_UNVAILABLE"]; } }
		public static string TECHSUPPORT { get { return _texts["TECHSUPPORT"]; } }
		public static string UPDATE { get { return _texts["UPDATE"]; } }
		public static string UPDATE_DIALOG_TITLE_ANDROID { get { return _texts["UPDATE_DIALOG_TITLE_ANDROID"]; } }
		public static string USE_PRESENT_ONLY_AT_NEXT_VISIT { get { return string.Format(_texts["USE_PRESENT_ONLY_AT_NEXT_VISIT"], LpBackend.Instance.TechSupportPhoneToShow); } }
		/// <summary>
		/// The amount string is first passed to LpBackend.Instance.CurrencyFormat, and that result
		/// fills {0}. This differs from the delivery messages below, which use the partner's
		/// CurrencyFormat format string instead.
		/// </summary>
		public static string VALIDATION_SCREEN_AMOUNT(string amount) { return string.Format(_texts["VALIDATION_SCREEN_AMOUNT"], LpBackend.Instance.CurrencyFormat(amount)); }
		/// <summary>
		/// The int argument fills {0} as is.
		/// </summary>
		public static string VALIDATION_SCREEN_DC_NUMBER(int publicId) { return string.Format(_texts["VALIDATION_SCREEN_DC_NUMBER"], publicId); }
		public static string WISH_TO_SUBSCRIBE_TO_PUSH { get { return _texts["WISH_TO_SUBSCRIBE_TO_PUSH"]; } }
		public static string WP7_MOVE_APP_TO_START_SCREEN_OR_NOT { get { return _texts["WP7_MOVE_APP_TO_START_SCREEN_OR_NOT"]; } }
		/// <summary>
		/// Two-argument template: min fills {0} and max fills {1}. Swapping the arguments swaps the
		/// two numbers in the shown text. WRONG_PRICE_NO_DESCRIPTION is the raw variant with no
		/// arguments.
		/// </summary>
		public static string WRONG_PRICE(string min, string max) { return string.Format(_texts["WRONG_PRICE"],min,max); }
		public static string WRONG_PRICE_NO_DESCRIPTION { get { return _texts["WRONG_PRICE_NO_DESCRIPTION"]; } }
		public static string YES { get { return _texts["YES"]; } }
        public static string RATE { get { return _texts["RATE"]; } }
        public static string NOT_NOW { get { return _texts["NOT_NOW"]; } }
        public static string METRO_STATIONS { get { return _texts["METRO_STATIONS"]; } }
        public static string PHONE { get { return _texts["PHONE"]; } }
        public static string OPENING_HOURS { get { return _texts["OPENING_HOURS"]; } }
        public static string GET_DIRECTIONS { get { return _texts["GET_DIRECTIONS"]; } }
        public static string CANT_DETERMINE_LOCATION { get { return _texts["CANT_DETERMINE_LOCATION"]; } }
        public static string CANT_DETERMINE_LOCATION_CHECK_SETTINGS { get { return _texts["CANT_DETERMINE_LOCATION_CHECK_SETTINGS"]; } }
        public static string NO_PROMO_CODE { get { return _texts["NO_PROMO_CODE"]; } }
        public static string WRONG_CODE { get { return _texts["WRONG_CODE"]; } }
        public static string ENTER_PROMO_CODE { get { return _texts["ENTER_PROMO_CODE"]; } }
        public static string TRY_AGAIN { get { return _texts["TRY_AGAIN"]; } }
        public static string HINT_MAIN_SCREEN_BONUSCARD_HEADER { get { return _texts["HINT_MAIN_SCREEN_BONUSCARD_HEADER"]; } }
        public static string HINT_MAIN_SCREEN_BONUSCARD_TEXT1 { get { return _texts["HINT_MAIN_SCREEN_BONUSCARD_TEXT1"]; } }


        public static string HINT_MAIN_SCREEN_BONUSCARD_TEXT2 { get { return _texts["HINT_MAIN_SCREEN_BONUSCARD_TEXT2"]; } }
        public static string HINT_MAIN_SCREEN_PRESENT_TEXT { get { return _texts["HINT_MAIN_SCREEN_PRESENT_TEXT"]; } }
        public static string HINT_PRESENT_SCREEN_POINTS_AMOUNT_TEXT { get { return _texts["HINT_PRESENT_SCREEN_POINTS_AMOUNT_TEXT"]; } }
        public static string HINT_PRESENT_SCREEN_PRICE_TEXT { get { return _texts["HINT_PRESENT_SCREEN_PRICE_TEXT"]; } }

        public static string HINT_PRESENT_SCREEN_GET_PRESENT_HEADER { get { return _texts["HINT_PRESENT_SCREEN_GET_PRESENT_HEADER"]; } }
        public static string HINT_PRESENT_SCREEN_GET_PRESENT_TEXT1 { get { return _texts["HINT_PRESENT_SCREEN_GET_PRESENT_TEXT1"]; } }
        public static string HINT_PRESENT_SCREEN_GET_PRESENT_TEXT2 { get { return _texts["HINT_PRESENT_SCREEN_GET_PRESENT_TEXT2"]; } }
        public static string HINT_PRESENT_SCREEN_GET_PRESENT_TEXT3 { get { return _texts["HINT_PRESENT_SCREEN_GET_PRESENT_TEXT3"]; } }
        public static string HINT_BONUSCARD_SUM_SCREEN_HEADER { get { return _texts["HINT_BONUSCARD_SUM_SCREEN_HEADER"]; } }
        public static string HINT_BONUSCARD_SUM_SCREEN_TEXT1 { get { return _texts["HINT_BONUSCARD_SUM_SCREEN_TEXT1"]; } }
        public static string HINT_BONUSCARD_SUM_SCREEN_TEXT2 { get { return _texts["HINT_BONUSCARD_SUM_SCREEN_TEXT2"]; } }
        public static string HINT_BONUSCARD_SUM_SCREEN_TEXT3 { get { return _texts["HINT_BONUSCARD_SUM_SCREEN_TEXT3"]; } }
        public static string HINT_MAIN_SCREEN_DONT_FORGET_BONUSCARD { get { return _texts["HINT_MAIN_SCREEN_DONT_FORGET_BONUSCARD"]; } }
        public static string PRESS_TO_CONTINUE { get { return _texts["PRESS_TO_CONTINUE"]; } }
        
        public static string MOVE_POINTS_FROM_OLD_PHONE { get { return _texts["MOVE_POINTS_FROM_OLD_PHONE"]; } }
        
        public static string MOVE_POINTS_FROM_OLD_PHONE_BUTTON { get { return _texts["MOVE_POINTS_FROM_OLD_PHONE_BUTTON"]; } }
        public static string MOVE_POINTS_FROM_OLD_PHONE_HEADER { get { return _texts["MOVE_POINTS_FROM_OLD_PHONE_HEADER"]; } }
        public static string MOVE_POINTS_FROM_OLD_PHONE_HINT { get { return _texts["MOVE_POINTS_FROM_OLD_PHONE_HINT"]; } }
        public static string MOVE_POINTS_FROM_OLD_PHONE_HINT_MAIN_SCREEN { get { return _texts["MOVE_POINTS_FROM_OLD_PHONE_HINT_MAIN_SCREEN"]; } }
        public static string DO_YOU_WANT_TO_LEAVE_FEEDBACK_AFTER_VISIT { get { return _texts["DO_YOU_WANT_TO_LEAVE_FEEDBACK_AFTER_VISIT"]; } }
        public static string ADDRESS { get { return _texts["ADDRESS"]; } }
        public static string SORRY_FUNCTION_UNVAILABLE { get { return _texts["SORRY_FUNCTION_UNVAILABLE"]; } }
        public static string FACEBOOK_CONNECT_FAILED_CHECK_SETTINGS_IPHONE { get { return _texts["FACEBOOK_CONNECT_FAILED_CHECK_SETTINGS_IPHONE"]; } }
        public static string NATIVE_APP_RECOMMENDED_ANDROID { get { return _texts["NATIVE_APP_RECOMMENDED_ANDROID"]; } }
        public static string NATIVE_APP_INSTALL_ANDROID { get { return _texts["NATIVE_APP_INSTALL_ANDROID"]; } }

        public static string NATIVE_APP_NOT_INSTALL_ANDROID
        {
            get { return _texts["NATIVE_APP_NOT_INSTALL_ANDROID"];}
        }

        public static string SERVICE_UNVAILABLE { get { return _texts["SERVICE_UNVAILABLE"]; } }
        public static string ACCEPT_EULA_TO_CONTINUE { get { return _texts["ACCEPT_EULA_TO_CONTINUE"]; } }
        public static string WARNING_DELIVERY_UNVAILABLE_NO_INTERNET { get { return _texts["WARNING_DELIVERY_UNVAILABLE_NO_INTERNET"]; } }
        public static string YOUR_ORDER { get { return _texts["YOUR_ORDER"]; } }
        public static string ADD_TO_CART { get { return _texts["ADD_TO_CART"]; } }
        public static string SAVE { get { return _texts["SAVE"]; } }

        public static string MENU_ITEM_COUNT_IN_CART { get { return _texts["MENU_ITEM_COUNT_IN_CART"]; } }
        public static string CART_HEADER { get { return _texts["CART_HEADER"]; } }
        public static string CHECKOUT { get { return _texts["CHECKOUT"]; } }
        public static string COMPLETE_CHECKOUT { get { return _texts["COMPLETE_CHECKOUT"]; } }

        public static string CHECKOUT_PERFORMING { get { return _texts["CHECKOUT_PERFORMING"]; } }
        /// <summary>
        /// Formatted with the support phone. The other checkout texts nearby are raw.
        /// </summary>
        public static string CHECKOUT_NOT_COMPLETED { get { return string.Format(_texts["CHECKOUT_NOT_COMPLETED"], LpBackend.Instance.TechSupportPhoneToShow); } }
        public static string LEAVE_COMMENT_WHY_LOW_RATE { get { return _texts["LEAVE_COMMENT_WHY_LOW_RATE"]; } }
        public static string MUST_LEAVE_COMMENT_WHY_LOW_RATE { get { return _texts["MUST_LEAVE_COMMENT_WHY_LOW_RATE"]; } }
        /// <summary>
        /// Two-argument template: {0} is the public id with any value of zero or below shown as 0,
        /// and {1} is the platform's OSName. For example, PublicId = -1 gives 0 and PublicId = 42
        /// gives 42. The id is read from LpBackend twice: once for the comparison and once for the
        /// value.
        /// </summary>
        public static string CALL_TO_TECHSUPPORT_HINT { get { return string.Format(_texts["CALL_TO_TECHSUPPORT_HINT"], LpBackend.Instance.PublicId <= 0 ? 0 : LpBackend.Instance.PublicId, LpBackend.Instance.PlatformConfiguration.OSName); } }
        public static string PLEASE_WAIT { get { return _texts["PLEASE_WAIT"]; } }
        public static string INVITE_FRIEND_SHARE_VIA_SOCIAL_NETWORKS { get { return _texts["INVITE_FRIEND_SHARE_VIA_SOCIAL_NETWORKS"]; } }
        public static string INVITE_FRIEND_YOU_ALSO_CAN { get { return _texts["INVITE_FRIEND_YOU_ALSO_CAN"]; } }
        public static string INVITE_FRIEND_SEND_SMS { get { return _texts["INVITE_FRIEND_SEND_SMS"]; } }
        public static string INVITE_FRIEND_SHOW_QRCODE { get { return _texts["INVITE_FRIEND_SHOW_QRCODE"]; } }
        public static string INVITE_FRIEND_QRCODE_ENTER_PROMOCODE_AT_LAUNCH { get { return _texts["INVITE_FRIEND_QRCODE_ENTER_PROMOCODE_AT_LAUNCH"]; } }
        /// <summary>
        /// {0} is the invite promo code, reached through
        /// Engine.Instance.Model.InviteFriendPromoCode.Code. A null anywhere in that chain makes
        /// this getter throw NullReferenceException.
        /// </summary>
        public static string INVITE_FRIEND_QRCODE_PROMOCODE { get { return string.Format(_texts["INVITE_FRIEND_QRCODE_PROMOCODE"], Backend.EngineFolder.Engine.Instance.Model.InviteFriendPromoCode.Code); } }
        public static string WAIT_CHECKING_CODE { get { return _texts["WAIT_CHECKING_CODE"]; } }
        public static string CHANGE_CITY { get { return _texts["CHANGE_CITY"]; } }
        public static string MOVE_POINTS_FROM_OLD_PHONE_HINT_MAIN_SCREEN_INFO { get { return _texts["MOVE_POINTS_FROM_OLD_PHONE_HINT_MAIN_SCREEN_INFO"]; } }
        public static string NO_ANY_POINTS_TO_PAY { get { return _texts["NO_ANY_POINTS_TO_PAY"]; } }
	    /// <summary>
	    /// The present price fills {0}. The companion property below builds a multi-line list
	    /// instead of taking an argument.
	    /// </summary>
	    public static string TEASPOON_GET_PRESENT(int presentPrice) { return string.Format(_texts["TEASPOON_GET_PRESENT"], presentPrice); }
        /// <summary>
        /// Builds a bulleted list of the user's multicode presents and puts it into the text's {0}.
        /// For presents A with count 2 and B with count 1, the argument is a newline followed by "
        /// - A (2)" and " - B (1)", each on its own line. An empty list leaves just the leading
        /// newline.
        /// </summary>
        public static string TEASPOON_YOUR_PRESENTS
        {
            get
            {
                // The try covers the present fetch, the list building and the final format. A
                // failure in any of them falls through to the catch.
                try
                {
                    var presents = new StringBuilder();
                    // The leading empty line puts the first item on a new line after the text that
                    // comes before {0}.
                    presents.AppendLine();
                    foreach (var p in LpBackend.Instance.GetMulticodePresents())
                    {
                        // Each line combines the present's PreviewText and MulticodeCount in
                        // parentheses. AppendLine ends every item with a line break, including the
                        // last.
                        presents.AppendLine(" - " + p.PreviewText+ " ("+p.MulticodeCount+")");
                    }

                    // The StringBuilder is passed as the argument, and string.Format calls its
                    // ToString to produce the list text.
                    return string.Format(_texts["TEASPOON_YOUR_PRESENTS"], presents);
                }
                catch (Exception exception)
                {
                    // Any exception is logged with its details before the fallback is returned.
                    LogFolder.LpLogger.LOG_E("Can't prepare TEASPOON_YOUR_PRESENTS message due to Exception.", exception);
                    // The fallback is the raw text with its placeholder unfilled. This lookup is
                    // outside the try, so an exception thrown here still reaches the caller.
                    return _texts["TEASPOON_YOUR_PRESENTS"];
                }
            }
        }
        public static string MENU_ITEM_ADD_TO_CART { get { return _texts["MENU_ITEM_ADD_TO_CART"]; } }
        /// <summary>
        /// Shows the minimum delivery order amount. That amount and the partner's Multiplier are
        /// passed to IncreaseCurrencyRanc, and the result is put through the partner's
        /// CurrencyFormat, which is itself used as a composite format string. The formatted amount
        /// then fills the text's {0}.
        /// </summary>
        public static string DELIVERY_UNVAILABLE_MINIMAL_ORDER
        {
            get
            {
                // Two nested Format calls: the inner one turns the number into currency text, and
                // the outer one puts that text into the message. CurrencyFormat therefore has to
                // contain a {0}-style placeholder of its own.
                return string.Format(_texts["DELIVERY_UNVAILABLE_MINIMAL_ORDER"],
                    string.Format(Backend.EngineFolder.Engine.Instance.Model.PartnerInfo.CurrencyFormat,
                        Backend.ModelFolder.Cards.PurchaseAmount.IncreaseCurrencyRanc(Backend.EngineFolder.Engine.Instance.Model.Menu.MinimalDeliveryOrderAmount,
                            Backend.EngineFolder.Engine.Instance.Model.PartnerInfo.Multiplier)));
            }
        }
        /// <summary>
        /// Not read from the text source. The text comes straight from the menu model, so
        /// SetTextSource does not affect it and GetKeyByValue only finds it if a source happens to
        /// hold the same string.
        /// </summary>
        public static string DELIVERY_UNVAILABLE_WORKING_HOURS { get { return Backend.EngineFolder.Engine.Instance.Model.Menu.DeliveryWorkingHoursText; } }
        /// <summary>
        /// Plain lookup, unlike the two delivery-unavailable messages above that read engine data.
        /// </summary>
        public static string DELIVERY_UNVAILABLE_ZIP_CODE { get { return _texts["DELIVERY_UNVAILABLE_ZIP_CODE"]; } }
        /// <summary>
        /// Picks the text by delivery price. A price of exactly 0 uses the free-delivery text with
        /// one argument, the total. Any other price uses the regular text with two arguments: {0}
        /// for delivery and {1} for the total. Both amounts go through IncreaseCurrencyRanc and the
        /// partner's CurrencyFormat, as in the minimal-order message.
        /// </summary>
        public static string CONFIRM_DELIVERY_ORDER
        {
            get
            {
                // DeliveryPrice() is called here and again in the regular branch, so it is
                // evaluated twice on that path. The check compares against 0 exactly.
                if (Backend.EngineFolder.Engine.Instance.Model.Menu.DeliveryPrice() == 0)
                {
                    // The free-delivery text receives only the total, so a {1} in that text would
                    // make string.Format throw FormatException.
                    return string.Format(_texts["CONFIRM_DELIVERY_ORDER_FREE_DELIVERY"],
                        string.Format(Backend.EngineFolder.Engine.Instance.Model.PartnerInfo.CurrencyFormat,
                            Backend.ModelFolder.Cards.PurchaseAmount.IncreaseCurrencyRanc(Backend.EngineFolder.Engine.Instance.Model.Menu.TotalPrice(),
                                Backend.EngineFolder.Engine.Instance.Model.PartnerInfo.Multiplier)));
                }
                // The argument order matters: the delivery price must come before the total to
                // match {0} and {1} in the text.
                return string.Format(_texts["CONFIRM_DELIVERY_ORDER"],
                    string.Format(Backend.EngineFolder.Engine.Instance.Model.PartnerInfo.CurrencyFormat, Backend.ModelFolder.Cards.PurchaseAmount.IncreaseCurrencyRanc(Backend.EngineFolder.Engine.Instance.Model.Menu.DeliveryPrice(), Backend.EngineFolder.Engine.Instance.Model.PartnerInfo.Multiplier)),
                    string.Format(Backend.EngineFolder.Engine.Instance.Model.PartnerInfo.CurrencyFormat,
                        Backend.ModelFolder.Cards.PurchaseAmount.IncreaseCurrencyRanc(Backend.EngineFolder.Engine.Instance.Model.Menu.TotalPrice(),
                            Backend.EngineFolder.Engine.Instance.Model.PartnerInfo.Multiplier)));
            }
        }
        /// <summary>
        /// The result of TotalPriceInCurrency() goes straight into {0}. The CurrencyFormat and
        /// IncreaseCurrencyRanc steps used by the delivery confirmation are not applied here.
        /// </summary>
        public static string CONFIRM_PICKUP_ORDER { get { return string.Format(_texts["CONFIRM_PICKUP_ORDER"],Backend.EngineFolder.Engine.Instance.Model.Menu.TotalPriceInCurrency()); } }
        public static string CHOOSE_DELIVERY_OPTION { get { return _texts["CHOOSE_DELIVERY_OPTION"]; } }
        public static string DELIVERY { get { return _texts["DELIVERY"]; } }
        public static string PICKUP { get { return _texts["PICKUP"]; } }
        public static string TEASPOON_AFTER_USE_PRESENT_HINT { get { return _texts["TEASPOON_AFTER_USE_PRESENT_HINT"]; } }
        public static string FUNCTION_UNVAILABLE_UPDATE_IOS5 { get { return _texts["FUNCTION_UNVAILABLE_UPDATE_IOS5"]; } }
        public static string TEASPOON_GET_ONE_MORE_SAME_PRESENT { get { return _texts["TEASPOON_GET_ONE_MORE_SAME_PRESENT"]; } }

        public static string GET_PRESENT_WITHOUT_POINTS { get { return _texts["GET_PRESENT_WITHOUT_POINTS"]; } }

        public static string MOVE_POINTS_BY_PHONE { get { return _texts["MOVE_POINTS_BY_PHONE"]; } }
        public static string MOVE_POINTS_BY_EMAIL { get { return _texts["MOVE_POINTS_BY_EMAIL"]; } }
        /// <summary>
        /// {0} is the PublicId stored on the engine model. Unlike CALL_TO_TECHSUPPORT_HINT, this
        /// does not read LpBackend and does not replace values of zero or below.
        /// </summary>
        public static string MOVE_POINTS_BY_TECHSUPPORT
        {
            get
            {
                return string.Format(_texts["MOVE_POINTS_BY_TECHSUPPORT"], Backend.EngineFolder.Engine.Instance.Model.PublicId);
            }
        }
        public static string NOT_REMEMBER { get { return _texts["NOT_REMEMBER"]; } }

        public static string CANT_FIND_PHONE_IN_DATABASE { get { return _texts["CANT_FIND_PHONE_IN_DATABASE"]; } }

        public static string CANT_FIND_EMAIL_IN_DATABASE { get { return _texts["CANT_FIND_EMAIL_IN_DATABASE"]; } }

        public static string CALL_TO_TECHSUPPORT { get { return _texts["CALL_TO_TECHSUPPORT"]; } }

        public static string EDIT_PROFILE { get { return _texts["EDIT_PROFILE"]; } }

        public static string CHANGE_LANGUAGE { get { return _texts["CHANGE_LANGUAGE"]; } }

        public static string PRESENT_VALIDATION_SCREEN_DIGITAL_VALIDATION_CODE { get { return _texts["PRESENT_VALIDATION_SCREEN_DIGITAL_VALIDATION_CODE"]; } }

        public static string PRESENT_VALIDATION_SCREEN_DIGITAL_CODE_EXPIRED { get { return _texts["PRESENT_VALIDATION_SCREEN_DIGITAL_CODE_EXPIRED"]; } }

        public static string GET_PRESENT_DIGITAL_VALIDATION_CODE { get { return _texts["GET_PRESENT_DIGITAL_VALIDATION_CODE"]; } }

        public static string CONFIRM_CLOSE_VALIDATION_SCREEN_DIGITAL_VALIDATION { get { return _texts["CONFIRM_CLOSE_VALIDATION_SCREEN_DIGITAL_VALIDATION"]; } }

        /// <summary>
        /// The key group starting here and running to the main-screen hint is plain lookups with no
        /// arguments. The promocode texts inside it are fixed strings and are not filled from the
        /// model.
        /// </summary>
        public static string BURGER_KING_YOUR_PROMOCODE { get { return _texts["BURGER_KING_YOUR_PROMOCODE"]; } }
        public static string BURGER_KING_SHARE_PROMOCODE_TO_SOCIAL_NETWORKS { get { return _texts["BURGER_KING_SHARE_PROMOCODE_TO_SOCIAL_NETWORKS"]; } }
        public static string BURGER_KING_INVITE_MORE_FRIENDS { get { return _texts["BURGER_KING_INVITE_MORE_FRIENDS"]; } }

        public static string BURGER_KING_SHARE_TO_FRIEND_BUTTON { get { return _texts["BURGER_KING_SHARE_TO_FRIEND_BUTTON"]; } }
        public static string BURGER_KING_GIVE_POTATOES_TO_FRIENDS_PART1 { get { return _texts["BURGER_KING_GIVE_POTATOES_TO_FRIENDS_PART1"]; } }
        public static string BURGER_KING_GIVE_POTATOES_TO_FRIENDS_PART2 { get { return _texts["BURGER_KING_GIVE_POTATOES_TO_FRIENDS_PART2"]; } }
        public static string BURGER_KING_INVITE_FRIEND_DESCRIPTION { get { return _texts["BURGER_KING_INVITE_FRIEND_DESCRIPTION"]; } }
        public static string BURGER_KING_MAIN_SCREEN_HINT { get { return _texts["BURGER_KING_MAIN_SCREEN_HINT"]; } }
        public static string GET_CODE { get { return _texts["GET_CODE"]; } }
        public static string YOUR_PHONE_WILL_NOT_BE_PUBLISHED_IT_IS_FREE { get { return _texts["YOUR_PHONE_WILL_NOT_BE_PUBLISHED_IT_IS_FREE"]; } }

        /// <summary>
        /// {0} is LpBackend.Instance.PublicId, inserted without the zero-or-below check that
        /// CALL_TO_TECHSUPPORT_HINT applies.
        /// </summary>
        public static string PHONE_CONFIRMATION_USE_TECHSUPPORT { get { return string.Format(_texts["PHONE_CONFIRMATION_USE_TECHSUPPORT"], LpBackend.Instance.PublicId); } }
        public static string PHONE_CONFIRMATION_PHONE_EXISTS { get { return _texts["PHONE_CONFIRMATION_PHONE_EXISTS"]; } }
        public static string RETRY_ENTER_CODE { get { return _texts["RETRY_ENTER_CODE"]; } }
        public static string I_DO_NOT_RECEIVED_SMS { get { return _texts["I_DO_NOT_RECEIVED_SMS"]; } }
        public static string ENTER_CODE_FROM_SMS { get { return _texts["ENTER_CODE_FROM_SMS"]; } }
        public static string THANKS_PHONE_CONFIRMED { get { return _texts["THANKS_PHONE_CONFIRMED"]; } }
        public static string ENTER_CODE_FROM_SMS_WATERMARK { get { return _texts["ENTER_CODE_FROM_SMS_WATERMARK"]; } }

        public static string ASK_RESTORE_POINTS_AT_FIRST_LAUNCH { get { return _texts["ASK_RESTORE_POINTS_AT_FIRST_LAUNCH"]; } }
        public static string RESTORE_POINTS { get { return _texts["RESTORE_POINTS"]; } }

        public static string SEND_ERROR_LOGS { get { return _texts["SEND_ERROR_LOGS"]; } }
        public static string SEND_ERROR_LOGS_MESSAGE { get { return _texts["SEND_ERROR_LOGS_MESSAGE"]; } }

        /// <summary>
        /// Today and tomorrow are plain words. This class does no date arithmetic, so callers
        /// decide which one applies.
        /// </summary>
        public static string TODAY { get { return _texts["TODAY"]; } }
        public static string TOMORROW { get { return  _texts["TOMORROW"]; } }

        /// <summary>
        /// Twelve month-name keys, one property each. Nothing here maps a month number to a name,
        /// so callers choose the property.
        /// </summary>
        public static string JANUARY { get { return _texts["JANUARY"]; } }
        public static string FEBRUARY { get { return _texts["FEBRUARY"]; } }
        public static string MARCH { get { return _texts["MARCH"]; } }
        public static string APRIL { get { return _texts["APRIL"]; } }
        public static string MAY { get { return _texts["MAY"]; } }
        public static string JUNE { get { return _texts["JUNE"]; } }
        public static string JULY { get { return _texts["JULY"]; } }
        public static string AUGUST { get { return _texts["AUGUST"]; } }
        public static string SEPTEMBER { get { return _texts["SEPTEMBER"]; } }
        public static string OCTOBER { get { return _texts["OCTOBER"]; } }
        public static string NOVEMBER { get { return _texts["NOVEMBER"]; } }
        public static string DECEMBER { get { return _texts["DECEMBER"]; } }

        public static string LEAVE_FEEDBACK { get { return _texts["LEAVE_FEEDBACK"]; } }

        public static string NAVIGATION_MAIN { get { return _texts["NAVIGATION_MAIN"]; } }
        public static string NAVIGATION_ABOUT_US { get { return _texts["NAVIGATION_ABOUT_US"]; } }
        public static string NAVIGATION_SHARE_WITH_FRIEND { get { return _texts["NAVIGATION_SHARE_WITH_FRIEND"]; } }
        public static string NAVIGATION_SETTINGS { get { return _texts["NAVIGATION_SETTINGS"]; } }
        public static string NAVIGATION_TECHSUPPORT { get { return _texts["NAVIGATION_TECHSUPPORT"]; } }

        /// <summary>
        /// Returns the free-delivery text raw, with its placeholder unfilled.
        /// CONFIRM_DELIVERY_ORDER uses the same key but formats it with the order total.
        /// </summary>
        public static string CONFIRM_DELIVERY_ORDER_FREE_DELIVERY { get { return _texts["CONFIRM_DELIVERY_ORDER_FREE_DELIVERY"]; } }

        public static string TECHSUPPORT_LAST_TIMESTAMP { get { return _texts["TECHSUPPORT_LAST_TIMESTAMP"]; } }

        public static string MAIN_SCREEN_MORE_BUTTON { get { return _texts["MAIN_SCREEN_MORE_BUTTON"]; } }

        public static string YOUR_PROMOCODE { get { return _texts["YOUR_PROMOCODE"]; } }
        public static string SHARE_YOUR_PROMOCODE { get { return _texts["SHARE_YOUR_PROMOCODE"]; } }
        public static string SHARE_TO_FRIENDS_BUTTON { get { return _texts["SHARE_TO_FRIENDS_BUTTON"]; } }
        public static string WISH_TO_SUBSCRIBE_TO_PUSH_DESCRIPTION { get { return _texts["WISH_TO_SUBSCRIBE_TO_PUSH_DESCRIPTION"]; } }
        public static string USER_LICENCE_AGREEMENT_HEADER { get { return _texts["USER_LICENCE_AGREEMENT_HEADER"]; } }
        public static string LEAVE_FEEDBACK_NOT_THIS_TIME { get { return _texts["LEAVE_FEEDBACK_NOT_THIS_TIME"]; } }
        public static string ONLINE_TECHSUPPORT_NO_INTERNET { get { return _texts["ONLINE_TECHSUPPORT_NO_INTERNET"]; } }
        public static string ONLINE_TECHSUPPORT_ERROR { get { return _texts["ONLINE_TECHSUPPORT_ERROR"]; } }
        public static string SETTINGS { get { return _texts["SETTINGS"]; } }
        public static string SHARE_OFFER_WALL_TEXT { get { return _texts["SHARE_OFFER_WALL_TEXT"]; } }
        public static string FACEBOOK_LIKE_DO_LOGIN { get { return _texts["FACEBOOK_LIKE_DO_LOGIN"]; } }
        public static string FACEBOOK_LIKE_DO_LIKE { get { return _texts["FACEBOOK_LIKE_DO_LIKE"]; } }
        /// <summary>
        /// The caller formats the date. The string goes into {0} unchanged, so its format and
        /// culture are set by the caller.
        /// </summary>
        public static string ACTUAL_PERIOD_TO(string dateString) { return string.Format(_texts["ACTUAL_PERIOD_TO"],dateString); }
        public static string OTHER_CITY { get { return _texts["OTHER_CITY"]; } }
        public static string CHOOSE_YOUR_CITY { get { return _texts["CHOOSE_YOUR_CITY"]; } }
        public static string IS_AUTODETECTED_CITY_CORRECT { get { return _texts["IS_AUTODETECTED_CITY_CORRECT"]; } }
        public static string AUTODETECT_CITY_PLEASE_WAIT { get { return _texts["AUTODETECT_CITY_PLEASE_WAIT"]; } }
        public static string NO_CITY_FOUND { get { return _texts["NO_CITY_FOUND"]; } }
        public static string CHOOSE_CITY_PLACEHOLDER { get { return _texts["CHOOSE_CITY_PLACEHOLDER"]; } }
        public static string CANNOT_AUTODETECT_CITY_SELECT_FROM_LIST { get { return _texts["CANNOT_AUTODETECT_CITY_SELECT_FROM_LIST"]; } }
        public static string SELECT { get { return _texts["SELECT"]; } }
        public static string DELETE_THIS_BANK_CARD { get { return _texts["DELETE_THIS_BANK_CARD"]; } }
        /// <summary>
        /// The masked card string is inserted into {0} as given. This class applies no masking of
        /// its own.
        /// </summary>
        public static string ENTER_CVV_FOR_CARD(string cardMask) { return string.Format(_texts["ENTER_CVV_FOR_CARD"],cardMask); }
        public static string PAYMENT_PROCESS_SUCCESS_HEADER { get { return _texts["PAYMENT_PROCESS_SUCCESS_HEADER"]; } }
        public static string PAYMENT_PROCESS_FAILED_SERVER_ERROR { get { return _texts["PAYMENT_PROCESS_FAILED_SERVER_ERROR"]; } }
        public static string PAYMENT_PROCESS_FAILED_HEADER { get { return _texts["PAYMENT_PROCESS_FAILED_HEADER"]; } }
        public static string PAYMENT_ERROR_CANNOT_DELETE_CARD_SERVER_ERROR { get { return _texts["PAYMENT_ERROR_CANNOT_DELETE_CARD_SERVER_ERROR"]; } }
        public static string PAYMENT_PROCESS_FAILED_BANK_ERROR { get { return _texts["PAYMENT_PROCESS_FAILED_BANK_ERROR"]; } }
        public static string PAYMENT_ERROR_CANNOT_DELETE_CARD_NO_INTERNET { get { return _texts["PAYMENT_ERROR_CANNOT_DELETE_CARD_NO_INTERNET"]; } }
        public static string PAYMENT_ERROR_CANNOT_DELETE_CARD_HEADER { get { return _texts["PAYMENT_ERROR_CANNOT_DELETE_CARD_HEADER"]; } }
        public static string PAYMENT_ERROR_NO_INTERNET_HEADER { get { return _texts["PAYMENT_ERROR_NO_INTERNET_HEADER"]; } }
        public static string PAYMENT_ERROR_SERVER_ERROR { get { return _texts["PAYMENT_ERROR_SERVER_ERROR"]; } }
        public static string PAYMENT_ERROR_NO_INTERNET_TEXT { get { return _texts["PAYMENT_ERROR_NO_INTERNET_TEXT"]; } }
        public static string WAITING_FOR_BANK_RESPONSE_PLEASE_WAIT { get { return _texts["WAITING_FOR_BANK_RESPONSE_PLEASE_WAIT"]; } }
        public static string PAY_WITH_THIS_CREDIT_CARD { get { return _texts["PAY_WITH_THIS_CREDIT_CARD"]; } }
        public static string USE_OTHER_CREDIT_CARD { get { return _texts["USE_OTHER_CREDIT_CARD"]; } }
        public static string CHOOSE_CREDIT_CARD_FOR_PAYMENT { get { return _texts["CHOOSE_CREDIT_CARD_FOR_PAYMENT"]; } }
        public static string PAY { get { return _texts["PAY"]; } }
        public static string PURCHASE { get { return _texts["PURCHASE"]; } }
        public static string CREDIT_CARD_PCI_DSS_CERTIFIED { get { return _texts["CREDIT_CARD_PCI_DSS_CERTIFIED"]; } }
        public static string REMEMBER_THIS_CARD { get { return _texts["REMEMBER_THIS_CARD"]; } }
        public static string WHAT_IS_IT { get { return _texts["WHAT_IS_IT"]; } }
        public static string CREDIT_CARD_CVV { get { return _texts["CREDIT_CARD_CVV"]; } }
        public static string CREDIT_CARD_DATE { get { return _texts["CREDIT_CARD_DATE"]; } }
        public static string CREDIT_CARD_NUMBER { get { return _texts["CREDIT_CARD_NUMBER"]; } }
        public static string PAYMENT { get { return _texts["PAYMENT"]; } }
        public static string CONTINUE_PAYMENT_PROCESS { get { return _texts["CONTINUE_PAYMENT_PROCESS"]; } }
        public static string GIFT_CERTIFICATE_YOUR_EMAIL_PLACEHOLDER { get { return _texts["GIFT_CERTIFICATE_YOUR_EMAIL_PLACEHOLDER"]; } }
        public static string GIFT_CERTIFICATE_PRICE_HEADER { get { return _texts["GIFT_CERTIFICATE_PRICE_HEADER"]; } }
        public static string GIFT_CERTIFICATE_ENTER_YOUR_EMAIL { get { return _texts["GIFT_CERTIFICATE_ENTER_YOUR_EMAIL"]; } }
        public static string GIFT_CERTIFICATE_ENTER_YOUR_EMAIL_HINT { get { return _texts["GIFT_CERTIFICATE_ENTER_YOUR_EMAIL_HINT"]; } }
        public static string GIFT_CERTIFICATE_PRESENT_HEADER { get { return _texts["GIFT_CERTIFICATE_PRESENT_HEADER"]; } }
        public static string YOUR_GIFT_CERTIFICATE_IS_DONE { get { return _texts["YOUR_GIFT_CERTIFICATE_IS_DONE"]; } }
        public static string CONFIRM_GIFT_CERTIFICATE_PAYMENT { get { return _texts["CONFIRM_GIFT_CERTIFICATE_PAYMENT"]; } }
        public static string SELECT_GIFT_CERTIFICATE { get { return _texts["SELECT_GIFT_CERTIFICATE"]; } }
        public static string PRESENT_TO_FRIEND { get { return _texts["PRESENT_TO_FRIEND"]; } }
        public static string SELECT_GIFT_IMAGE { get { return _texts["SELECT_GIFT_IMAGE"]; } }
        public static string WHERE_IS_CVV_HINT { get { return _texts["WHERE_IS_CVV_HINT"]; } }
        public static string CREDIT_CARD_NUMBER_TOO_SHORT { get { return _texts["CREDIT_CARD_NUMBER_TOO_SHORT"]; } }
        public static string CREDIT_CARD_INCORRECT_CHECKSUM { get { return _texts["CREDIT_CARD_INCORRECT_CHECKSUM"]; } }
        public static string CREDIT_CARD_INCORRECT_DATE { get { return _texts["CREDIT_CARD_INCORRECT_DATE"]; } }
        public static string OTHER_CREDIT_CARD { get { return _texts["OTHER_CREDIT_CARD"]; } }
        /// <summary>
        /// As with ACTUAL_PERIOD_TO, the time is passed as text already formatted by the caller.
        /// </summary>
        public static string PRESENT_WILL_BE_ENABLED_AT(string time) { return string.Format(_texts["PRESENT_WILL_BE_ENABLED_AT"],time); }
        public static string ALLOW_USING_GEOPOSITION { get { return _texts["ALLOW_USING_GEOPOSITION"]; } }
        public static string ENABLE_LOCATION_IN_APPLICATION_SETTING { get { return _texts["ENABLE_LOCATION_IN_APPLICATION_SETTING"]; } }
        public static string SUM { get { return _texts["SUM"]; } }
        public static string YOUR_BANK_CARD { get { return _texts["YOUR_BANK_CARD"]; } }
        public static string SELECT_BANK_CARD { get { return _texts["SELECT_BANK_CARD"]; } }
        public static string MMYY_HINT { get { return _texts["MMYY_HINT"]; } }
        public static string BANK_CARD_HINT { get { return _texts["BANK_CARD_HINT"]; } }
        public static string SCAN { get { return _texts["SCAN"]; } }
        public static string PAYMENT_SUM_INCORRECT { get { return _texts["PAYMENT_SUM_INCORRECT"]; } }
        public static string REMOTE_PRESENT_VALIDATION_HINT_WITHOUT_POINTS { get { return _texts["REMOTE_PRESENT_VALIDATION_HINT_WITHOUT_POINTS"]; } }
        public static string ALL_BILLS_HEADER { get { return _texts["ALL_BILLS_HEADER"]; } }
        public static string UNPAID_BILLS_HEADER { get { return _texts["UNPAID_BILLS_HEADER"]; } }
        public static string NO_UNPAID_BILLS { get { return _texts["NO_UNPAID_BILLS"]; } }
        public static string BILL_CURRENT_STATUS_HEADER_TARIFF { get { return _texts["BILL_CURRENT_STATUS_HEADER_TARIFF"]; } }
        public static string BILL_CURRENT_STATUS_HEADER_DETALIZATION { get { return _texts["BILL_CURRENT_STATUS_HEADER_DETALIZATION"]; } }
        public static string NEED_TO_PAY_HEADER { get { return _texts["NEED_TO_PAY_HEADER"]; } }
        public static string NEED_TO_PAY_VALUE { get { return _texts["NEED_TO_PAY_VALUE"]; } }
        public static string TARIFF_PAYMENT_HEADER { get { return _texts["TARIFF_PAYMENT_HEADER"]; } }
        public static string COMMISSION_VALUE { get { return _texts["COMMISSION_VALUE"]; } }
        public static string COMMISSION_FINAL_AMOUNT { get { return _texts["COMMISSION_FINAL_AMOUNT"]; } }
        /// <summary>
        /// Count of presents in a multicode order, put into {0}. The points-spent message below
        /// follows the same single-int pattern.
        /// </summary>
        public static string PRESENTS_COUNT_IN_MULTICODE_ORDER(int count) { return string.Format(_texts["PRESENTS_COUNT_IN_MULTICODE_ORDER"], count); }
        public static string MULTICODE_POINTS_WIIL_BE_SPENT(int points) { return string.Format(_texts["MULTICODE_POINTS_WIIL_BE_SPENT"], points); }
        public static string MULTICODE_PRESENT_CART_HEADER { get { return _texts["MULTICODE_PRESENT_CART_HEADER"]; } }
        public static string PRESENTS_MULTICODE_LIMIT { get { return _texts["PRESENTS_MULTICODE_LIMIT"]; } }
        public static string CANNOT_USE_MORE_THAN_ONE_PRESENT_MULTICODE { get { return _texts["CANNOT_USE_MORE_THAN_ONE_PRESENT_MULTICODE"]; } }
        public static string CANNOT_USE_MORE_THAT_PRESENTS_MULTICODE { get { return _texts["CANNOT_USE_MORE_THAT_PRESENTS_MULTICODE"]; } }
        public static string NOT_ENOUGH_POINTS_MULTICODE { get { return _texts["NOT_ENOUGH_POINTS_MULTICODE"]; } }
        public static string MULTICODE_EMPTY_CART { get { return _texts["MULTICODE_EMPTY_CART"]; } }
        /// <summary>
        /// {0} is the application name from LpBackend, read when the warning is built.
        /// </summary>
        public static string ASUS_AUTOSTART_MANAGER_DETECTED_CHECK_SETTINGS { get { return string.Format(_texts["ASUS_AUTOSTART_MANAGER_DETECTED_CHECK_SETTINGS"],LpBackend.Instance.ApplicationName); } }
        public static string PAYMENT_BANK_CARD_APP { get { return _texts["PAYMENT_BANK_CARD_APP"]; } }
        public static string PAYMENT_CACHE_COURIER { get { return _texts["PAYMENT_CACHE_COURIER"]; } }
        public static string PAYMENT_BANK_CARD_COURIER { get { return _texts["PAYMENT_BANK_CARD_COURIER"]; } }
        public static string SELECT_DELIVERY_PAYMENT_TYPE { get { return _texts["SELECT_DELIVERY_PAYMENT_TYPE"]; } }
        public static string DELIVERY_ORDER_PAYMENT { get { return _texts["DELIVERY_ORDER_PAYMENT"]; } }
        /// <summary>
        /// The feedback texts here through the end are plain lookups. The rating thank-you messages
        /// are split into separate keys for the maximum and minimum rating rather than formatted
        /// with a number.
        /// </summary>
        public static string FEEDBACK_SEARCH_PLACEHOLDER { get { return _texts["FEEDBACK_SEARCH_PLACEHOLDER"]; } }
        public static string PLEASE_ENTER_FEEDBACK_COMMENT { get { return _texts["PLEASE_ENTER_FEEDBACK_COMMENT"]; } }
        public static string PLEASE_ENTER_FEEDBACK_RATING { get { return _texts["PLEASE_ENTER_FEEDBACK_RATING"]; } }
        public static string FEEDBACK_PLACEHOLDER { get { return _texts["FEEDBACK_PLACEHOLDER"]; } }
        public static string FEEDBACK_OUTLET_PLACEHOLDER { get { return _texts["FEEDBACK_OUTLET_PLACEHOLDER"]; } }
        public static string FEEDBACK_HEADER { get { return _texts["FEEDBACK_HEADER"]; } }
        public static string FEEDBACK_SEARCH_OUTLET_MAP_HEADER { get { return _texts["FEEDBACK_SEARCH_OUTLET_MAP_HEADER"]; } }
        public static string MAP { get { return _texts["MAP"]; } }
        public static string FEEDBACK_ENTER_ADEQUATE_COMMENT { get { return _texts["FEEDBACK_ENTER_ADEQUATE_COMMENT"]; } }
        public static string FEEDBACK_THANK_YOU_MAX_RATING { get { return _texts["FEEDBACK_THANK_YOU_MAX_RATING"]; } }
        /// <summary>
        /// Each member reads one key, so a new message needs its key present in every source passed
        /// to SetTextSource. What happens on an absent key is decided by the AbstractTextsSource
        /// indexer.
        /// </summary>
        public static string FEEDBACK_THANK_YOU_MIN_RATING { get { return _texts["FEEDBACK_THANK_YOU_MIN_RATING"]; } }
    }
}
