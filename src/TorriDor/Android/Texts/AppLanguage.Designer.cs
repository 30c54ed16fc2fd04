#pragma warning disable 1591

namespace TorriDor.Android.Texts {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppLanguage {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppLanguage() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("com.syvetor.partner.briralio.Texts.AppLanguage", typeof(AppLanguage).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ACCEPT_EULA_TO_CONTINUE {
            get {
                return ResourceManager.GetString("ACCEPT_EULA_TO_CONTINUE", resourceCulture);
            }
        }
        
        public static string ADD_TO_CART {
            get {
                return ResourceManager.GetString("ADD_TO_CART", resourceCulture);
            }
        }
        
        public static string ADDRESS {
            get {
                return ResourceManager.GetString("ADDRESS", resourceCulture);
            }
        }
        
        public static string AFTER_BC_VALIDATION_HINT {
            get {
                return ResourceManager.GetString("AFTER_BC_VALIDATION_HINT", resourceCulture);
            }
        }
        
        public static string BACK {
            get {
                return ResourceManager.GetString("BACK", resourceCulture);
            }
        }
        
        public static string BC_VALIDATION_HINT {
            get {
                return ResourceManager.GetString("BC_VALIDATION_HINT", resourceCulture);
            }
        }
        
        public static string BC_VALIDATION_HINT_PARTNER151 {
            get {
                return ResourceManager.GetString("BC_VALIDATION_HINT_PARTNER151", resourceCulture);
            }
        }
        
        public static string BONUSCARD_SELECT_PRICE {
            get {
                return ResourceManager.GetString("BONUSCARD_SELECT_PRICE", resourceCulture);
            }
        }
        
        public static string BONUSCARD_SELECT_PRICE_PARTNER151 {
            get {
                return ResourceManager.GetString("BONUSCARD_SELECT_PRICE_PARTNER151", resourceCulture);
            }
        }
        
        public static string CALL {
            get {
                return ResourceManager.GetString("CALL", resourceCulture);
            }
        }
        
        public static string CALL_TO_TECHSUPPORT {
            get {
                return ResourceManager.GetString("CALL_TO_TECHSUPPORT", resourceCulture);
            }
        }
        
        public static string CALL_TO_TECHSUPPORT_HINT {
            get {
                return ResourceManager.GetString("CALL_TO_TECHSUPPORT_HINT", resourceCulture);
            }
        }
        
        public static string CANCEL {
            get {
                return ResourceManager.GetString("CANCEL", resourceCulture);
            }
        }
        
        public static string CANT_DETERMINE_LOCATION {
            get {
                return ResourceManager.GetString("CANT_DETERMINE_LOCATION", resourceCulture);
            }
        }
        
        public static string CANT_DETERMINE_LOCATION_CHECK_SETTINGS {
            get {
                return ResourceManager.GetString("CANT_DETERMINE_LOCATION_CHECK_SETTINGS", resourceCulture);
            }
        }
        
        public static string CART_HEADER {
            get {
                return ResourceManager.GetString("CART_HEADER", resourceCulture);
            }
        }
        
        public static string CHANGE_CITY {
            get {
                return ResourceManager.GetString("CHANGE_CITY", resourceCulture);
            }
        }
        
        public static string CHECK_CAFE_INTERNET_ACCESS {
            get {
                return ResourceManager.GetString("CHECK_CAFE_INTERNET_ACCESS", resourceCulture);
            }
        }
        
        public static string CHECK_WIFI_CONNECTION {
            get {
                return ResourceManager.GetString("CHECK_WIFI_CONNECTION", resourceCulture);
            }
        }
        
        public static string CHECK_WIFI_INTERNET_ACCESS_OR_CHANGE_CONNECTION {
            get {
                return ResourceManager.GetString("CHECK_WIFI_INTERNET_ACCESS_OR_CHANGE_CONNECTION", resourceCulture);
            }
        }
        
        public static string CHECKOUT {
            get {
                return ResourceManager.GetString("CHECKOUT", resourceCulture);
            }
        }
        
        public static string CHECKOUT_NOT_COMPLETED {
            get {
                return ResourceManager.GetString("CHECKOUT_NOT_COMPLETED", resourceCulture);
            }
        }
        
        public static string CHECKOUT_PERFORMING {
            get {
                return ResourceManager.GetString("CHECKOUT_PERFORMING", resourceCulture);
            }
        }
        
        public static string CLOSE {
            get {
                return ResourceManager.GetString("CLOSE", resourceCulture);
            }
        }
        
        public static string COMPLETE_CHECKOUT {
            get {
                return ResourceManager.GetString("COMPLETE_CHECKOUT", resourceCulture);
            }
        }
        
        public static string CONFIRM_CLOSE_VALIDATION_SCREEN {
            get {
                return ResourceManager.GetString("CONFIRM_CLOSE_VALIDATION_SCREEN", resourceCulture);
            }
        }
        
        public static string CONTINUE {
            get {
                return ResourceManager.GetString("CONTINUE", resourceCulture);
            }
        }
        
        public static string DAY {
            get {
                return ResourceManager.GetString("DAY", resourceCulture);
            }
        }
        
        public static string DEFAULT_TECH_SUPPORT_PHONE_TO_CALL {
            get {
                return ResourceManager.GetString("DEFAULT_TECH_SUPPORT_PHONE_TO_CALL", resourceCulture);
            }
        }
        
        public static string DEFAULT_TECH_SUPPORT_PHONE_TO_SHOW {
            get {
                return ResourceManager.GetString("DEFAULT_TECH_SUPPORT_PHONE_TO_SHOW", resourceCulture);
            }
        }
        
        public static string DEMO_VALIDATION {
            get {
                return ResourceManager.GetString("DEMO_VALIDATION", resourceCulture);
            }
        }
        
        public static string DETAILES {
            get {
                return ResourceManager.GetString("DETAILES", resourceCulture);
            }
        }
        
        public static string DO_YOU_WANT_TO_LEAVE_FEEDBACK_AFTER_VISIT {
            get {
                return ResourceManager.GetString("DO_YOU_WANT_TO_LEAVE_FEEDBACK_AFTER_VISIT", resourceCulture);
            }
        }
        
        public static string DONE {
            get {
                return ResourceManager.GetString("DONE", resourceCulture);
            }
        }
        
        public static string DONT_ASK_ME_AGAIN {
            get {
                return ResourceManager.GetString("DONT_ASK_ME_AGAIN", resourceCulture);
            }
        }
        
        public static string ENTER_PROMO_CODE {
            get {
                return ResourceManager.GetString("ENTER_PROMO_CODE", resourceCulture);
            }
        }
        
        public static string ENTER_VK_AUTH_DATA {
            get {
                return ResourceManager.GetString("ENTER_VK_AUTH_DATA", resourceCulture);
            }
        }
        
        public static string ENTER_VK_LOGIN {
            get {
                return ResourceManager.GetString("ENTER_VK_LOGIN", resourceCulture);
            }
        }
        
        public static string ENTER_VK_PASSWORD {
            get {
                return ResourceManager.GetString("ENTER_VK_PASSWORD", resourceCulture);
            }
        }
        
        public static string ERROR_MESSAGE_TITLE_ANDROID {
            get {
                return ResourceManager.GetString("ERROR_MESSAGE_TITLE_ANDROID", resourceCulture);
            }
        }
        
        public static string EXIT {
            get {
                return ResourceManager.GetString("EXIT", resourceCulture);
            }
        }
        
        public static string FAILED_FIRST_LAUNCH {
            get {
                return ResourceManager.GetString("FAILED_FIRST_LAUNCH", resourceCulture);
            }
        }
        
        public static string FAILED_FIRST_LAUNCH_SERVICE_UNVAILABLE {
            get {
                return ResourceManager.GetString("FAILED_FIRST_LAUNCH_SERVICE_UNVAILABLE", resourceCulture);
            }
        }
        
        public static string FAILED_FIRST_LAUNCH_TRY_AGAIN_BUTTON {
            get {
                return ResourceManager.GetString("FAILED_FIRST_LAUNCH_TRY_AGAIN_BUTTON", resourceCulture);
            }
        }
        
        public static string FAILED_FIRST_LAUNCH_TRY_AGAIN1 {
            get {
                return ResourceManager.GetString("FAILED_FIRST_LAUNCH_TRY_AGAIN1", resourceCulture);
            }
        }
        
        public static string FAILED_FIRST_LAUNCH_TRY_AGAIN2 {
            get {
                return ResourceManager.GetString("FAILED_FIRST_LAUNCH_TRY_AGAIN2", resourceCulture);
            }
        }
        
        public static string FAILED_UP_ALL_TEN_VALIDATION_CODES {
            get {
                return ResourceManager.GetString("FAILED_UP_ALL_TEN_VALIDATION_CODES", resourceCulture);
            }
        }
        
        public static string FEEDBACK_AFTER_BC_THANK_YOU {
            get {
                return ResourceManager.GetString("FEEDBACK_AFTER_BC_THANK_YOU", resourceCulture);
            }
        }
        
        public static string FIRST_LAUNCH_NO_INTERNET {
            get {
                return ResourceManager.GetString("FIRST_LAUNCH_NO_INTERNET", resourceCulture);
            }
        }
        
        public static string FIRST_LAUNCH_NO_INTERNET_PROXY {
            get {
                return ResourceManager.GetString("FIRST_LAUNCH_NO_INTERNET_PROXY", resourceCulture);
            }
        }
        
        public static string FORCE_UPDATE {
            get {
                return ResourceManager.GetString("FORCE_UPDATE", resourceCulture);
            }
        }
        
        public static string GENERATING_QRCODE_WAIT {
            get {
                return ResourceManager.GetString("GENERATING_QRCODE_WAIT", resourceCulture);
            }
        }
        
        public static string GET_DIRECTIONS {
            get {
                return ResourceManager.GetString("GET_DIRECTIONS", resourceCulture);
            }
        }
        
        public static string GET_PRESENT {
            get {
                return ResourceManager.GetString("GET_PRESENT", resourceCulture);
            }
        }
        
        public static string GET_PRESENT_WITHOUT_POINTS {
            get {
                return ResourceManager.GetString("GET_PRESENT_WITHOUT_POINTS", resourceCulture);
            }
        }
        
        public static string GET_REMOTE_PRESENT {
            get {
                return ResourceManager.GetString("GET_REMOTE_PRESENT", resourceCulture);
            }
        }
        
        public static string GET_REMOTE_PRESENT_WITHOUT_POINTS {
            get {
                return ResourceManager.GetString("GET_REMOTE_PRESENT_WITHOUT_POINTS", resourceCulture);
            }
        }
        
        public static string GO {
            get {
                return ResourceManager.GetString("GO", resourceCulture);
            }
        }
        
        public static string HELP {
            get {
                return ResourceManager.GetString("HELP", resourceCulture);
            }
        }
        
        public static string HINT_1_UNTIL_USED_BC {
            get {
                return ResourceManager.GetString("HINT_1_UNTIL_USED_BC", resourceCulture);
            }
        }
        
        public static string HINT_2_ONLY_FIRST_LAUNCH_WELCOME_REWARD {
            get {
                return ResourceManager.GetString("HINT_2_ONLY_FIRST_LAUNCH_WELCOME_REWARD", resourceCulture);
            }
        }
        
        public static string HINT_3_ONLY_FIRST_LAUNCH_ALLBUTWP7_CAN_SCROLL_DOWN {
            get {
                return ResourceManager.GetString("HINT_3_ONLY_FIRST_LAUNCH_ALLBUTWP7_CAN_SCROLL_DOWN", resourceCulture);
            }
        }
        
        public static string HINT_3_ONLY_FIRST_LAUNCH_WP7_FLICK_LEFT_RIGHT {
            get {
                return ResourceManager.GetString("HINT_3_ONLY_FIRST_LAUNCH_WP7_FLICK_LEFT_RIGHT", resourceCulture);
            }
        }
        
        public static string HINT_4_ONLY_FIRST_LAUNCH_INFO_BUTTON {
            get {
                return ResourceManager.GetString("HINT_4_ONLY_FIRST_LAUNCH_INFO_BUTTON", resourceCulture);
            }
        }
        
        public static string HINT_BONUSCARD_SUM_SCREEN_HEADER {
            get {
                return ResourceManager.GetString("HINT_BONUSCARD_SUM_SCREEN_HEADER", resourceCulture);
            }
        }
        
        public static string HINT_BONUSCARD_SUM_SCREEN_TEXT1 {
            get {
                return ResourceManager.GetString("HINT_BONUSCARD_SUM_SCREEN_TEXT1", resourceCulture);
            }
        }
        
        public static string HINT_BONUSCARD_SUM_SCREEN_TEXT2 {
            get {
                return ResourceManager.GetString("HINT_BONUSCARD_SUM_SCREEN_TEXT2", resourceCulture);
            }
        }
        
        public static string HINT_BONUSCARD_SUM_SCREEN_TEXT3 {
            get {
                return ResourceManager.GetString("HINT_BONUSCARD_SUM_SCREEN_TEXT3", resourceCulture);
            }
        }
        
        public static string HINT_MAIN_SCREEN_BONUSCARD_HEADER {
            get {
                return ResourceManager.GetString("HINT_MAIN_SCREEN_BONUSCARD_HEADER", resourceCulture);
            }
        }
        
        public static string HINT_MAIN_SCREEN_BONUSCARD_TEXT1 {
            get {
                return ResourceManager.GetString("HINT_MAIN_SCREEN_BONUSCARD_TEXT1", resourceCulture);
            }
        }
        
        public static string HINT_MAIN_SCREEN_BONUSCARD_TEXT2 {
            get {
                return ResourceManager.GetString("HINT_MAIN_SCREEN_BONUSCARD_TEXT2", resourceCulture);
            }
        }
        
        public static string HINT_MAIN_SCREEN_DONT_FORGET_BONUSCARD {
            get {
                return ResourceManager.GetString("HINT_MAIN_SCREEN_DONT_FORGET_BONUSCARD", resourceCulture);
            }
        }
        
        public static string HINT_MAIN_SCREEN_PRESENT_TEXT {
            get {
                return ResourceManager.GetString("HINT_MAIN_SCREEN_PRESENT_TEXT", resourceCulture);
            }
        }
        
        public static string HINT_PRESENT_SCREEN_GET_PRESENT_HEADER {
            get {
                return ResourceManager.GetString("HINT_PRESENT_SCREEN_GET_PRESENT_HEADER", resourceCulture);
            }
        }
        
        public static string HINT_PRESENT_SCREEN_GET_PRESENT_TEXT1 {
            get {
                return ResourceManager.GetString("HINT_PRESENT_SCREEN_GET_PRESENT_TEXT1", resourceCulture);
            }
        }
        
        public static string HINT_PRESENT_SCREEN_GET_PRESENT_TEXT2 {
            get {
                return ResourceManager.GetString("HINT_PRESENT_SCREEN_GET_PRESENT_TEXT2", resourceCulture);
            }
        }
        
        public static string HINT_PRESENT_SCREEN_GET_PRESENT_TEXT3 {
            get {
                return ResourceManager.GetString("HINT_PRESENT_SCREEN_GET_PRESENT_TEXT3", resourceCulture);
            }
        }
        
        public static string HINT_PRESENT_SCREEN_POINTS_AMOUNT_TEXT {
            get {
                return ResourceManager.GetString("HINT_PRESENT_SCREEN_POINTS_AMOUNT_TEXT", resourceCulture);
            }
        }
        
        public static string HINT_PRESENT_SCREEN_PRICE_TEXT {
            get {
                return ResourceManager.GetString("HINT_PRESENT_SCREEN_PRICE_TEXT", resourceCulture);
            }
        }
        
        public static string INET_REQUIRED_TO_CONTINUE {
            get {
                return ResourceManager.GetString("INET_REQUIRED_TO_CONTINUE", resourceCulture);
            }
        }
        
        public static string INFO {
            get {
                return ResourceManager.GetString("INFO", resourceCulture);
            }
        }
        
        public static string INFO_SCREEN_ABOUT_APP {
            get {
                return ResourceManager.GetString("INFO_SCREEN_ABOUT_APP", resourceCulture);
            }
        }
        
        public static string INFO_SCREEN_ABOUT_US {
            get {
                return ResourceManager.GetString("INFO_SCREEN_ABOUT_US", resourceCulture);
            }
        }
        
        public static string INFO_SCREEN_COPYRIGHT {
            get {
                return ResourceManager.GetString("INFO_SCREEN_COPYRIGHT", resourceCulture);
            }
        }
        
        public static string INFO_SCREEN_TECHSUPPORT {
            get {
                return ResourceManager.GetString("INFO_SCREEN_TECHSUPPORT", resourceCulture);
            }
        }
        
        public static string INFO_SCREEN_VERSION {
            get {
                return ResourceManager.GetString("INFO_SCREEN_VERSION", resourceCulture);
            }
        }
        
        public static string INFO_SCREEN_YOUR_ID {
            get {
                return ResourceManager.GetString("INFO_SCREEN_YOUR_ID", resourceCulture);
            }
        }
        
        public static string INSTALLATION_PLEASE_WAIT {
            get {
                return ResourceManager.GetString("INSTALLATION_PLEASE_WAIT", resourceCulture);
            }
        }
        
        public static string INSTALLED_FROM_JAR {
            get {
                return ResourceManager.GetString("INSTALLED_FROM_JAR", resourceCulture);
            }
        }
        
        public static string INTERNET_PERMISSION_REQUIRED {
            get {
                return ResourceManager.GetString("INTERNET_PERMISSION_REQUIRED", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_MESSAGE_LENGTH_LEFT {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_MESSAGE_LENGTH_LEFT", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_MESSAGE_POSTED_FAIL {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_MESSAGE_POSTED_FAIL", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_MESSAGE_POSTED_OK {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_MESSAGE_POSTED_OK", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_MESSAGE_TOO_LONG {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_MESSAGE_TOO_LONG", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_QRCODE_ENTER_PROMOCODE_AT_LAUNCH {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_QRCODE_ENTER_PROMOCODE_AT_LAUNCH", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_QRCODE_PROMOCODE {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_QRCODE_PROMOCODE", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_SEND_SMS {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_SEND_SMS", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_SHARE_VIA_SOCIAL_NETWORKS {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_SHARE_VIA_SOCIAL_NETWORKS", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_SHOW_QRCODE {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_SHOW_QRCODE", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_TWITTER_MESSAGE_POSTED_FAIL {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_TWITTER_MESSAGE_POSTED_FAIL", resourceCulture);
            }
        }
        
        public static string INVITE_FRIEND_YOU_ALSO_CAN {
            get {
                return ResourceManager.GetString("INVITE_FRIEND_YOU_ALSO_CAN", resourceCulture);
            }
        }
        
        public static string IPHONE_SORRY {
            get {
                return ResourceManager.GetString("IPHONE_SORRY", resourceCulture);
            }
        }
        
        public static string LATER {
            get {
                return ResourceManager.GetString("LATER", resourceCulture);
            }
        }
        
        public static string LEAVE_COMMENT_IN_APP_STORE {
            get {
                return ResourceManager.GetString("LEAVE_COMMENT_IN_APP_STORE", resourceCulture);
            }
        }
        
        public static string LEAVE_COMMENT_WHY_LOW_RATE {
            get {
                return ResourceManager.GetString("LEAVE_COMMENT_WHY_LOW_RATE", resourceCulture);
            }
        }
        
        public static string LEAVE_FEEDBACK_AFTER_BC_VALIDATION {
            get {
                return ResourceManager.GetString("LEAVE_FEEDBACK_AFTER_BC_VALIDATION", resourceCulture);
            }
        }
        
        public static string LOADING {
            get {
                return ResourceManager.GetString("LOADING", resourceCulture);
            }
        }
        
        public static string LOW_SPACE {
            get {
                return ResourceManager.GetString("LOW_SPACE", resourceCulture);
            }
        }
        
        public static string MAIN_MENU_ACCUMULATIVE_DISCOUNT_CARD {
            get {
                return ResourceManager.GetString("MAIN_MENU_ACCUMULATIVE_DISCOUNT_CARD", resourceCulture);
            }
        }
        
        public static string MAIN_MENU_BONUS_CARD {
            get {
                return ResourceManager.GetString("MAIN_MENU_BONUS_CARD", resourceCulture);
            }
        }
        
        public static string MAIN_MENU_DISCOUNT_CARD {
            get {
                return ResourceManager.GetString("MAIN_MENU_DISCOUNT_CARD", resourceCulture);
            }
        }
        
        public static string MAIN_MENU_LOYALTY_CARD {
            get {
                return ResourceManager.GetString("MAIN_MENU_LOYALTY_CARD", resourceCulture);
            }
        }
        
        public static string MAIN_MENU_NEWS_AND_ACTIONS {
            get {
                return ResourceManager.GetString("MAIN_MENU_NEWS_AND_ACTIONS", resourceCulture);
            }
        }
        
        public static string MAIN_MENU_OTHER {
            get {
                return ResourceManager.GetString("MAIN_MENU_OTHER", resourceCulture);
            }
        }
        
        public static string MAIN_MENU_REWARDS {
            get {
                return ResourceManager.GetString("MAIN_MENU_REWARDS", resourceCulture);
            }
        }
        
        public static string MAIN_MENU_YOUR_FIRST_PRESENT {
            get {
                return ResourceManager.GetString("MAIN_MENU_YOUR_FIRST_PRESENT", resourceCulture);
            }
        }
        
        public static string MENU_ITEM_COUNT_IN_CART {
            get {
                return ResourceManager.GetString("MENU_ITEM_COUNT_IN_CART", resourceCulture);
            }
        }
        
        public static string METRO_STATIONS {
            get {
                return ResourceManager.GetString("METRO_STATIONS", resourceCulture);
            }
        }
        
        public static string MONTH {
            get {
                return ResourceManager.GetString("MONTH", resourceCulture);
            }
        }
        
        public static string MORE_INFO {
            get {
                return ResourceManager.GetString("MORE_INFO", resourceCulture);
            }
        }
        
        public static string MORE_INFO_LINK {
            get {
                return ResourceManager.GetString("MORE_INFO_LINK", resourceCulture);
            }
        }
        
        public static string MOVE_POINTS_FROM_OLD_PHONE {
            get {
                return ResourceManager.GetString("MOVE_POINTS_FROM_OLD_PHONE", resourceCulture);
            }
        }
        
        public static string MOVE_POINTS_FROM_OLD_PHONE_BUTTON {
            get {
                return ResourceManager.GetString("MOVE_POINTS_FROM_OLD_PHONE_BUTTON", resourceCulture);
            }
        }
        
        public static string MOVE_POINTS_FROM_OLD_PHONE_HEADER {
            get {
                return ResourceManager.GetString("MOVE_POINTS_FROM_OLD_PHONE_HEADER", resourceCulture);
            }
        }
        
        public static string MOVE_POINTS_FROM_OLD_PHONE_HINT {
            get {
                return ResourceManager.GetString("MOVE_POINTS_FROM_OLD_PHONE_HINT", resourceCulture);
            }
        }
        
        public static string MOVE_POINTS_FROM_OLD_PHONE_HINT_MAIN_SCREEN {
            get {
                return ResourceManager.GetString("MOVE_POINTS_FROM_OLD_PHONE_HINT_MAIN_SCREEN", resourceCulture);
            }
        }
        
        public static string MOVE_POINTS_FROM_OLD_PHONE_HINT_MAIN_SCREEN_INFO {
            get {
                return ResourceManager.GetString("MOVE_POINTS_FROM_OLD_PHONE_HINT_MAIN_SCREEN_INFO", resourceCulture);
            }
        }
        
        public static string MUST_LEAVE_COMMENT_WHY_LOW_RATE {
            get {
                return ResourceManager.GetString("MUST_LEAVE_COMMENT_WHY_LOW_RATE", resourceCulture);
            }
        }
        
        public static string NATIVE_APP_INSTALL_ANDROID {
            get {
                return ResourceManager.GetString("NATIVE_APP_INSTALL_ANDROID", resourceCulture);
            }
        }
        
        public static string NATIVE_APP_NOT_INSTALL_ANDROID {
            get {
                return ResourceManager.GetString("NATIVE_APP_NOT_INSTALL_ANDROID", resourceCulture);
            }
        }
        
        public static string NATIVE_APP_RECOMMENDED_ANDROID {
            get {
                return ResourceManager.GetString("NATIVE_APP_RECOMMENDED_ANDROID", resourceCulture);
            }
        }
        
        public static string NAVIGATION_ABOUT_US {
            get {
                return ResourceManager.GetString("NAVIGATION_ABOUT_US", resourceCulture);
            }
        }
        
        public static string NAVIGATION_MAIN {
            get {
                return ResourceManager.GetString("NAVIGATION_MAIN", resourceCulture);
            }
        }
        
        public static string NAVIGATION_SETTINGS {
            get {
                return ResourceManager.GetString("NAVIGATION_SETTINGS", resourceCulture);
            }
        }
        
        public static string NEXT {
            get {
                return ResourceManager.GetString("NEXT", resourceCulture);
            }
        }
        
        public static string NO {
            get {
                return ResourceManager.GetString("NO", resourceCulture);
            }
        }
        
        public static string NO_ANY_POINTS_TO_PAY {
            get {
                return ResourceManager.GetString("NO_ANY_POINTS_TO_PAY", resourceCulture);
            }
        }
        
        public static string NO_INTERNET {
            get {
                return ResourceManager.GetString("NO_INTERNET", resourceCulture);
            }
        }
        
        public static string NO_PROMO_CODE {
            get {
                return ResourceManager.GetString("NO_PROMO_CODE", resourceCulture);
            }
        }
        
        public static string NOT_ENOUGH_POINTS {
            get {
                return ResourceManager.GetString("NOT_ENOUGH_POINTS", resourceCulture);
            }
        }
        
        public static string NOT_ENOUTH_POINTS_TO_PAY {
            get {
                return ResourceManager.GetString("NOT_ENOUTH_POINTS_TO_PAY", resourceCulture);
            }
        }
        
        public static string NOT_NOW {
            get {
                return ResourceManager.GetString("NOT_NOW", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OPENING_HOURS {
            get {
                return ResourceManager.GetString("OPENING_HOURS", resourceCulture);
            }
        }
        
        public static string PERSONAL_INFO_SCREEN_BIRTHDATE {
            get {
                return ResourceManager.GetString("PERSONAL_INFO_SCREEN_BIRTHDATE", resourceCulture);
            }
        }
        
        public static string PERSONAL_INFO_SCREEN_DO_YOU_RECEIVE_OUR_SMS {
            get {
                return ResourceManager.GetString("PERSONAL_INFO_SCREEN_DO_YOU_RECEIVE_OUR_SMS", resourceCulture);
            }
        }
        
        public static string PERSONAL_INFO_SCREEN_EMAIL {
            get {
                return ResourceManager.GetString("PERSONAL_INFO_SCREEN_EMAIL", resourceCulture);
            }
        }
        
        public static string PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO {
            get {
                return ResourceManager.GetString("PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO", resourceCulture);
            }
        }
        
        public static string PERSONAL_INFO_SCREEN_ENTER_ME_PLEASE {
            get {
                return ResourceManager.GetString("PERSONAL_INFO_SCREEN_ENTER_ME_PLEASE", resourceCulture);
            }
        }
        
        public static string PERSONAL_INFO_SCREEN_NAME {
            get {
                return ResourceManager.GetString("PERSONAL_INFO_SCREEN_NAME", resourceCulture);
            }
        }
        
        public static string PERSONAL_INFO_SCREEN_NAME_PARTNER151 {
            get {
                return ResourceManager.GetString("PERSONAL_INFO_SCREEN_NAME_PARTNER151", resourceCulture);
            }
        }
        
        public static string PERSONAL_INFO_SCREEN_NAME_PARTNER368 {
            get {
                return ResourceManager.GetString("PERSONAL_INFO_SCREEN_NAME_PARTNER368", resourceCulture);
            }
        }
        
        public static string PERSONAL_INFO_SCREEN_PHONE {
            get {
                return ResourceManager.GetString("PERSONAL_INFO_SCREEN_PHONE", resourceCulture);
            }
        }
        
        public static string PHONE {
            get {
                return ResourceManager.GetString("PHONE", resourceCulture);
            }
        }
        
        public static string PLEASE_LEAVE_COMMENT_IN_APP_STORE {
            get {
                return ResourceManager.GetString("PLEASE_LEAVE_COMMENT_IN_APP_STORE", resourceCulture);
            }
        }
        
        public static string PLEASE_RESTART_APP {
            get {
                return ResourceManager.GetString("PLEASE_RESTART_APP", resourceCulture);
            }
        }
        
        public static string PLEASE_WAIT {
            get {
                return ResourceManager.GetString("PLEASE_WAIT", resourceCulture);
            }
        }
        
        public static string POLITE_UPDATE {
            get {
                return ResourceManager.GetString("POLITE_UPDATE", resourceCulture);
            }
        }
        
        public static string POST {
            get {
                return ResourceManager.GetString("POST", resourceCulture);
            }
        }
        
        public static string PRESENT_VALIDATION_HINT {
            get {
                return ResourceManager.GetString("PRESENT_VALIDATION_HINT", resourceCulture);
            }
        }
        
        public static string PRESS_TO_CONTINUE {
            get {
                return ResourceManager.GetString("PRESS_TO_CONTINUE", resourceCulture);
            }
        }
        
        public static string RATE {
            get {
                return ResourceManager.GetString("RATE", resourceCulture);
            }
        }
        
        public static string REDEEM {
            get {
                return ResourceManager.GetString("REDEEM", resourceCulture);
            }
        }
        
        public static string REGISTRATION_NO_NETWORK {
            get {
                return ResourceManager.GetString("REGISTRATION_NO_NETWORK", resourceCulture);
            }
        }
        
        public static string REGISTRATION_NO_NETWORK_IPHONE {
            get {
                return ResourceManager.GetString("REGISTRATION_NO_NETWORK_IPHONE", resourceCulture);
            }
        }
        
        public static string REMOTE_PRESENT_VALIDATION_HINT {
            get {
                return ResourceManager.GetString("REMOTE_PRESENT_VALIDATION_HINT", resourceCulture);
            }
        }
        
        public static string SAVE {
            get {
                return ResourceManager.GetString("SAVE", resourceCulture);
            }
        }
        
        public static string SEND_ERROR_LOGS {
            get {
                return ResourceManager.GetString("SEND_ERROR_LOGS", resourceCulture);
            }
        }
        
        public static string SEND_ERROR_LOGS_MESSAGE {
            get {
                return ResourceManager.GetString("SEND_ERROR_LOGS_MESSAGE", resourceCulture);
            }
        }
        
        public static string SERVICE_UNVAILABLE {
            get {
                return ResourceManager.GetString("SERVICE_UNVAILABLE", resourceCulture);
            }
        }
        
        public static string SETTINGS {
            get {
                return ResourceManager.GetString("SETTINGS", resourceCulture);
            }
        }
        
        public static string SHARE_TO_FRIENDS_BUTTON {
            get {
                return ResourceManager.GetString("SHARE_TO_FRIENDS_BUTTON", resourceCulture);
            }
        }
        
        public static string SHARE_YOUR_PROMOCODE {
            get {
                return ResourceManager.GetString("SHARE_YOUR_PROMOCODE", resourceCulture);
            }
        }
        
        public static string SORRY_FUNCTION_UNVAILABLE {
            get {
                return ResourceManager.GetString("SORRY_FUNCTION_UNVAILABLE", resourceCulture);
            }
        }
        
        public static string SORRY_INFO_UNVAILABLE {
            get {
                return ResourceManager.GetString("SORRY_INFO_UNVAILABLE", resourceCulture);
            }
        }
        
        public static string TECHSUPPORT {
            get {
                return ResourceManager.GetString("TECHSUPPORT", resourceCulture);
            }
        }
        
        public static string TEXT_CLIENT_98_HINT_AFTER_PRESSING_BACK_AT_VALIDAT {
            get {
                return ResourceManager.GetString("TEXT_CLIENT_98_HINT_AFTER_PRESSING_BACK_AT_VALIDAT", resourceCulture);
            }
        }
        
        public static string TEXT_CLIENT_99_NEED_CONTECT_TO_INTERNET {
            get {
                return ResourceManager.GetString("TEXT_CLIENT_99_NEED_CONTECT_TO_INTERNET", resourceCulture);
            }
        }
        
        public static string TRY_AGAIN {
            get {
                return ResourceManager.GetString("TRY_AGAIN", resourceCulture);
            }
        }
        
        public static string TRY_MOVE_TO_INTERNAL_MEMORY {
            get {
                return ResourceManager.GetString("TRY_MOVE_TO_INTERNAL_MEMORY", resourceCulture);
            }
        }
        
        public static string TRY_USE_MOBILE_CONNECTION {
            get {
                return ResourceManager.GetString("TRY_USE_MOBILE_CONNECTION", resourceCulture);
            }
        }
        
        public static string TRY_USE_WIFI_CONNECTION {
            get {
                return ResourceManager.GetString("TRY_USE_WIFI_CONNECTION", resourceCulture);
            }
        }
        
        public static string UNSUPPORTED_NOT_ENOUGH_MEMORY {
            get {
                return ResourceManager.GetString("UNSUPPORTED_NOT_ENOUGH_MEMORY", resourceCulture);
            }
        }
        
        public static string UNSUPPORTED_TOO_SMALL_SCREEN {
            get {
                return ResourceManager.GetString("UNSUPPORTED_TOO_SMALL_SCREEN", resourceCulture);
            }
        }
        
        public static string UPDATE {
            get {
                return ResourceManager.GetString("UPDATE", resourceCulture);
            }
        }
        
        public static string UPDATE_DIALOG_TITLE_ANDROID {
            get {
                return ResourceManager.GetString("UPDATE_DIALOG_TITLE_ANDROID", resourceCulture);
            }
        }
        
        public static string USE_PRESENT_ONLY_AT_NEXT_VISIT {
            get {
                return ResourceManager.GetString("USE_PRESENT_ONLY_AT_NEXT_VISIT", resourceCulture);
            }
        }
        
        public static string USER_LICENCE_AGREEMENT_HEADER {
            get {
                return ResourceManager.GetString("USER_LICENCE_AGREEMENT_HEADER", resourceCulture);
            }
        }
        
        public static string VALIDATION_SCREEN_AMOUNT {
            get {
                return ResourceManager.GetString("VALIDATION_SCREEN_AMOUNT", resourceCulture);
            }
        }
        
        public static string VALIDATION_SCREEN_DC_NUMBER {
            get {
                return ResourceManager.GetString("VALIDATION_SCREEN_DC_NUMBER", resourceCulture);
            }
        }
        
        public static string VK_APP_NOT_FOUND {
            get {
                return ResourceManager.GetString("VK_APP_NOT_FOUND", resourceCulture);
            }
        }
        
        public static string VK_DATA_NOT_CORRECT {
            get {
                return ResourceManager.GetString("VK_DATA_NOT_CORRECT", resourceCulture);
            }
        }
        
        public static string VK_INET_REQUIRED {
            get {
                return ResourceManager.GetString("VK_INET_REQUIRED", resourceCulture);
            }
        }
        
        public static string VK_POST_FAILED {
            get {
                return ResourceManager.GetString("VK_POST_FAILED", resourceCulture);
            }
        }
        
        public static string VK_POST_SUCCESS {
            get {
                return ResourceManager.GetString("VK_POST_SUCCESS", resourceCulture);
            }
        }
        
        public static string WARNING_DELIVERY_UNVAILABLE_NO_INTERNET {
            get {
                return ResourceManager.GetString("WARNING_DELIVERY_UNVAILABLE_NO_INTERNET", resourceCulture);
            }
        }
        
        public static string WARNING_USE_START_PRESENT_AT_NEXT_VISIT {
            get {
                return ResourceManager.GetString("WARNING_USE_START_PRESENT_AT_NEXT_VISIT", resourceCulture);
            }
        }
        
        public static string WISH_TO_SUBSCRIBE_TO_PUSH {
            get {
                return ResourceManager.GetString("WISH_TO_SUBSCRIBE_TO_PUSH", resourceCulture);
            }
        }
        
        public static string WISH_TO_SUBSCRIBE_TO_PUSH_DESCRIPTION {
            get {
                return ResourceManager.GetString("WISH_TO_SUBSCRIBE_TO_PUSH_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string WP7_MOVE_APP_TO_START_SCREEN_OR_NOT {
            get {
                return ResourceManager.GetString("WP7_MOVE_APP_TO_START_SCREEN_OR_NOT", resourceCulture);
            }
        }
        
        public static string WRONG_CODE {
            get {
                return ResourceManager.GetString("WRONG_CODE", resourceCulture);
            }
        }
        
        public static string WRONG_PRICE {
            get {
                return ResourceManager.GetString("WRONG_PRICE", resourceCulture);
            }
        }
        
        public static string WRONG_PRICE_NO_DESCRIPTION {
            get {
                return ResourceManager.GetString("WRONG_PRICE_NO_DESCRIPTION", resourceCulture);
            }
        }
        
        public static string YEAR {
            get {
                return ResourceManager.GetString("YEAR", resourceCulture);
            }
        }
        
        public static string YES {
            get {
                return ResourceManager.GetString("YES", resourceCulture);
            }
        }
        
        public static string YOU_CAN_LEAVE_COMMENT_HERE {
            get {
                return ResourceManager.GetString("YOU_CAN_LEAVE_COMMENT_HERE", resourceCulture);
            }
        }
        
        public static string YOUR_MESSAGE {
            get {
                return ResourceManager.GetString("YOUR_MESSAGE", resourceCulture);
            }
        }
        
        public static string YOUR_ORDER {
            get {
                return ResourceManager.GetString("YOUR_ORDER", resourceCulture);
            }
        }
        
        public static string YOUR_PROMOCODE {
            get {
                return ResourceManager.GetString("YOUR_PROMOCODE", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
