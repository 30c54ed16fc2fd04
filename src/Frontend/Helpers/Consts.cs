/*
 * Holds compile-time keys and codes shared across the frontend: string constants, integer codes
 * grouped by purpose, and nested classes of numbered ids. DialogIds.IsMessageFromServer is the
 * only member with logic. C# const values are copied into every caller at build time, so a changed
 * value takes effect in another assembly only after that assembly is rebuilt. A string constant
 * stands for its value alone, so two names with the same value are interchangeable to anything
 * that compares them.
 */
using System;
using BackendLibrary.Backend.ModelFolder;

namespace Frontend.Helpers
{
    /// <summary>
    /// Common consts.
    /// </summary>
    public static class Consts
    {
		/// <summary>
		/// Most string constants below follow this pattern: the value is the name in upper snake
		/// case, which lets a value seen at run time be traced back to its constant.
		/// </summary>
		public const string GiftCertificateParams = "GIFT_CERTIFICATE_PARAMS";
        public const string FlagStartApplication = "FLAG_START_APPLICATION";
        public const string FlagRestartApplication = "FLAG_RESTART_APPLICATION";
        public const string FlagExitApplication = "FLAG_EXIT_APPLICATION";
        public const string ExitAppOnClosingActivity = "EXIT_APP_ON_CLOSING_ACTIVITY";
        public const string FlagWillShowLaterButtonOnPersonalInfo = "FLAG_EXIT_APPLICATION";

        /// <summary>
        /// SumInputActivityCardId breaks the group's pattern, because its value has no SUM_INPUT
        /// prefix.
        /// </summary>
        public const string SumInputActivityDot = "SUM_INPUT_ACTIVITY_DOT";
        public const string SumInputActivityText = "SUM_INPUT_ACTIVITY_TEXT";
        public const string SumInputActivityCardId = "CARD_ID";
        public const string NeedToShowSumInput = "NEED_TO_SHOW_SUM_INPUT";
        public const string SumInputAmount = "SUM_INPUT_AMOUNT";

        /// <summary>
        /// Unlike SumInputAmount (SUM_INPUT_AMOUNT) and MessageAmount (MESSAGE_AMOUNT), Amount's
        /// value has no prefix, so the three are separate keys.
        /// </summary>
        public const string Amount = "AMOUNT";
        public const string Description = "DESCRIPTION";
        public const string IsSumEditable = "IS_SUM_EDITABLE";

        public const string IsSucceeded = "IS_SUCCEEDED";

        public const string RestoreAccountActivityQuestionId = "RESTORE_ACCOUNT_ACTIVITY_QUESTION_ID";
        public const string RestoreAccountActivityText = "RESTORE_ACCOUNT_ACTIVITY_TEXT";
        public const string RestoreAccountActivityType = "RESTORE_ACCOUNT_ACTIVITY_IS_TECHSUPPORT";
        /// <summary>
        /// The value is split over two lines only for width and is one ordinary string.
        /// </summary>
        public const string RestoreAccountActivityNotRememberButtonOption =
            "RESTORE_ACCOUNT_ACTIVITY_NOT_REMEMBER_BUTTON_OPTION";

        public const string PhoneConfirmationEnterPhoneActivityText = "PHONE_CONFIRMATION_ENTER_PHONE_ACTIVITY_TEXT";

        public const string UpdateType = "UPDATE_TYPE";
        /// <summary>
        /// Has the same value as SumInputActivityCardId, so the two names reach the same entry.
        /// </summary>
        public const string CardId = "CARD_ID";
        public const string SectionId = "SECTION_ID";
        public const string CouponType = "COUPON_TYPE";
        public const string NeedToShowQrcode = "NEED_TO_SHOW_QRCODE";
        public const string DigitalValidationCode = "DIGITAL_VALIDATION_CODE";
        public const string TextToShowOnValidationScreen = "TEXT_TO_SHOW_ON_VALIDATION_SCREEN";
        public const string ValidationSum = "VALIDATION_SUM";
        public const string QrCode = "QR_CODE";
        public const string QrCodeString = "QR_CODE_STRING";
        public const string ValidationScreenTitleText = "VALIDATION_SCREEN_TITLE_TEXT";
        public const string ValidationScreenMainText = "VALIDATION_SCREEN_MAIN_TEXT";
        public const string ValidationScreenSummText = "VALIDATION_SCREEN_SUMM_TEXT";
        public const string ValidationType = "VALIDATION_TYPE";
        public const string MultibrandType = "MULTIBRAND_TYPE";

        public const string ScreenType = "SCREEN_TYPE";

        public const string ImageId = "IMAGE_ID";
        public const string ItemId = "ITEM_ID";
        public const string Email = "EMAIL";
        public const string PERSONAL_INFO_SCREEN_WHEN_SHOW = "PERSONAL_INFO_SCREEN_WHEN_SHOW";

        public const string OutletLatitude = "OUTLET_LATITUDE";
        public const string OutletLongitude = "OUTLET_LONGITUDE";
        public const string OutletName = "OUTLET_NAME";
        public const string OutletAdress = "OUTLET_ADRESS";
        public const string OutletPhones = "OUTLET_PHONES";
        public const string OutletPhonesToShow = "OUTLET_PHONES_TO_SHOW";
        public const string OutletMetroStations = "OUTLET_METRO_STATIONS";
        public const string OutletOpeningHours = "OUTLET_OPENING_HOURS";
        public const string DeliveryCategoryId = "DELIVERY_CATEGORY_ID";
        public const string DeliveryMenuItemId = "DELIVERY_MENU_ITEM_ID";
        public const string LpImage = "LP_IMAGE";
        /// <summary>
        /// A string key. Inside Consts the simple name HintType refers to this field, not to the
        /// hint type passed to IAnalytics hint events.
        /// </summary>
        public const string HintType = "HINT_TYPE";
        public const string HintViewBundle = "FIRST_VIEW_HINT_Y";
        public const string HintBonusAmount = "HINT_BONUS_AMOUNT";
        public const string HintPresentPrice = "HINT_PRESENT_PRICE";
        public const string HintPresentText = "HINT_PRESENT_TEXT";
        public const string HintPresentText2 = "HINT_PRESENT_TEXT2";
        public const string HintPresentId = "HINT_PRESENT_ID";
        /// <summary>
        /// Inside Consts this field name hides the BackendLibrary.ApplicationScreenType enum, so
        /// code here must qualify the enum with its namespace.
        /// </summary>
        public const string ApplicationScreenType = "APPLICATION_SCREEN_TYPE";
        public const string ScreenEntringType = "SCREEN_ENTRING_TYPE";

        /// <summary>
        /// Integer codes run from 100 to 117 with each number used once, so they can all be case
        /// labels in one switch without clashing. A new code keeps that property only if it takes
        /// 118 or higher.
        /// </summary>
        public const int UpdateProgressBar = 100;
        public const int ShowDialog = 101;
        public const int UpdateScreen = 102;
        public const int UpdatePreviewImage = 103;
        public const int UpdateCouponScreen = 104;
        public const int DelayedMessageDialogFragment = 105;
        public const int DelayedComplexDialogFragment = 106;
        public const int UpdateCategoryPreviewImage = 107;
        public const int UpdateItemPreviewImage = 108;
        public const int UpdateSubsectionPreviewImage = 109;
        public const int UpdateItemImage = 110;
        public const int UpdateDeliveryCartScreen = 111;
        public const int ShowProgressCircle = 112;
        public const int RemoveProgressCircle = 113;
        public const int GooglePlayUserRecoverableError = 114;

        public const int DelayedOnSpecialValidationScreenClosed = 115;
        public const int SwitchValidationScreenType = 116;
        public const int EditTextErrorHighlight = 117;

        /// <summary>
        /// Two cache kinds, 1 and 2. BitmapCacheType is a nested class rather than an enum, so the
        /// values are plain ints.
        /// </summary>
        public class BitmapCacheType
        {
            public const int Preview = 1;
            public const int Section = 2;
        }

        // Scanner section
        public const int TypeDigitalCode = 1;
        /// <summary>
        /// These are the same numbers as BitmapCacheType.Preview and Section, and the ints carry no
        /// type, so the compiler will not catch one passed where the other is meant.
        /// </summary>
        public const int TypeQrCode = 2;

        // Dialog Fragment section
        public const string DialogFragmentDialogId = "DIALOG_FRAGMENT_DIALOG_ID";
        public const string DialogFragmentDialogMessage = "DIALOG_FRAGMENT_DIALOG_MESSAGE";
        public const string DialogFragmentDialogMessageId = "DIALOG_FRAGMENT_DIALOG_MESSAGE_ID";
        public const string DialogFragmentDialogPositiveButton = "DIALOG_FRAGMENT_DIALOG_POSITIVE_BUTTON";
        public const string DialogFragmentDialogNeutralButton = "DIALOG_FRAGMENT_DIALOG_NEUTRAL_BUTTON";
        public const string DialogFragmentDialogNegativeButton = "DIALOG_FRAGMENT_DIALOG_NEGATIVE_BUTTON";
        public const string DialogFragmentAdditionalInfo = "DIALOG_FRAGMENT_DIALOG_ADDITIONAL_INFO";
        public const string ProgressDialogText = "PROGRESS_DIALOG_TEXT";
        public const string ErrorHighlightText = "ERROR_HIGHLIGHT_TEXT";
        public const string ErrorHighlightType = "ERROR_HIGHLIGHT_TYPE";

        /// <summary>
        /// Element keys for dialog fragments. The MessageRateBarElement group further down has
        /// similar names but different values, so the two groups are not interchangeable.
        /// </summary>
        public const string DialogFragmentRateElement = "DIALOG_FRAGMENT_RATE_ELEMENT";
        public const string DialogFragmentInputElement = "DIALOG_FRAGMENT_INPUT_ELEMENT";
        public const string DialogFragmentCheckBoxElement = "DIALOG_FRAGMENT_CHECKBOX_ELEMENT";
        public const string DialogFragmentPointsElement = "DIALOG_FRAGMENT_POINTS_ELEMENT";

        // Slideshow fragment section
        public const string SlideshowFragmentElementId = "SLIDESHOW_FRAGMENT_ELEMENT_ID";
        /// <summary>
        /// Tag numbers 0 to 3, all different, so each of the four can index its own slot.
        /// </summary>
        public const int TagForViewRefs = 0;
        public const int TagForCouponId = 1;
        public const int TagForQuestionId = 2;
        public const int TagForQuestionType = 3;


        //Language dialogs
        public const string MessageText = "MESSAGE_TEXT";
        /// <summary>
        /// These keys differ in value from the DialogFragmentDialog... keys above even where the
        /// names match, as PositiveButton does with DialogFragmentDialogPositiveButton.
        /// </summary>
        public const string PositiveButton = "POSITIVE_BUTTON";
        public const string NeutralButton = "NEUTRAL_BUTTON";
        public const string NegativeButton = "NEGATIVE_BUTTON";
        public const string DialogId = "DIALOG_ID_BUTTON";
        public const string MessageAdditionalInfo = "MESSAGE_ADDITIONAL_INFO";
        public const string MessageUrl = "MESSAGE_URL";
        public const string MessagePhone = "MESSAGE_PHONE";
        public const string MessagePoints = "MESSAGE_POINTS";
        public const string MessagePointsWord = "MESSAGE_POINTS_WORD";
        public const string MessageCardId = "MESSAGE_CARD_ID";
        public const string MessageAmount = "MESSAGE_AMOUNT";
        public const string MessageId = "MESSAGE_ID";
        public const string MessageMultiplier = "MESSAGE_MULTIPLIER";

        /// <summary>
        /// Date and time parts are five separate keys, one per field.
        /// </summary>
        public const string DateDialogYear = "DATE_DIALOG_YEAR";
        public const string DateDialogMonth = "DATE_DIALOG_MONTH";
        public const string DateDialogDay = "DATE_DIALOG_DAY";
        public const string TimeDialogHour = "TIME_DIALOG_HOUR";
        public const string TimeDialogMinute = "TIME_DIALOG_MINUTE";

        public const string MessageRateBarElement = "MESSAGE_RATE_BAR_ELEMENT";
        public const string MessageEditTextElement = "MESSAGE_EDIT_TEXT_ELEMENT";
        public const string MessageCheckboxElementText = "MESSAGE_CHECKBOX_ELEMENT_TEXT";
        public const string MessagePointsElement = "MESSAGE_POINTS_ELEMENT";

        // Social posting dialog fragment
        public const string SocialPostUrl = "SOCIAL_POST_URL";
        public const string SocialPostMessage = "SOCIAL_POST_MESSAGE";
        public const string SocialPosGroupId = "SOCIAL_POST_GROUP_ID";

        /// <summary>
        /// The value of IsSecuredUrl is IS_SECURED, without the URL part of the name.
        /// </summary>
        public const string IsSecuredUrl = "IS_SECURED";
        public const string PageContent = "PAGE_CONTENT";
        public const string PageNeedToRememberCard = "NEED_TO_REMEMBER_CARD";
        public const string PageUrl = "PAGE_URL";

        public const string WillShowButtonOnWelcomeScreen = "WILL_SHOW_BUTTON_ON_WELCOME_SCREEN";
        /// <summary>
        /// Dialog numbers 1 to 12, each used once. This numbering is separate from DialogIds, so
        /// the same int means different dialogs in the two classes: 5 is SELECTION_MESSAGE here and
        /// NEED_RESTART there.
        /// </summary>
        public class NewDialogIds
        {
            public const int OK_MESSAGE = 1;
            public const int OK_CANCEL_MESSAGE = 2;
            public const int ENTER_PROMOCODE_MESSAGE = 3;
            public const int LEAVE_FEEDBACK_AFTER_BC_MESSAGE = 4;
            public const int SELECTION_MESSAGE = 5;
            public const int ASK_TO_RATE_APP_MESSAGE = 6;
            public const int POINTS_ONLY_MESSAGE = 7;
            public const int SMS_DONATION_MESSAGE = 8;
            public const int MAKE_VK_POST = 9;
            public const int MAKE_FB_POST = 10;
            public const int MAKE_TW_POST = 11;
            public const int MAKE_OD_POST = 12;
        }

        /// <summary>
        /// Ids fall into ranges: 0 to 34 for general dialogs, 40 to 47 for hints, 50 for the web
        /// view, 60 and 61 for selection dialogs, and 100 to 105 for messages from the server. Not
        /// every number in a range is taken.
        /// </summary>
        public class DialogIds
        {
            public const int REGISTRATION_NO_NETWORK                 = 0;
            public const int NO_INTERNET                             = 1;
            public const int FORCE_UPDATE                            = 3;
            public const int POLITE_UPDATE                           = 4;
            public const int NEED_RESTART                            = 5;
            public const int FIRST_LAUNCH_EPIC_FUCKUP                = 6;
            public const int EARLY_TO_USE_WELCOME_PRESENT            = 7;
            public const int NOT_ENOUGH_POINTS                       = 8;
            public const int BEFORE_SHOW_PRESENT_QRCODE              = 9;
            public const int WRONG_PRICE                             = 10;
            public const int ENDED_CODES_DIALOG                      = 11;
            public const int DEBUG_LOG_MEDIA_NOT_MOUNTED             = 12;
            public const int DEBUG_LOG_UNEXPECTED_ERROR              = 13;
            public const int BIRTHDAY_INPUT_DIALOG                   = 14;
            public const int INVITE_FRIEND_CLICKED                   = 15;
            public const int VK_APP_NOT_FOUND                        = 16;
            public const int NEED_RESTART_AFTER_WIPE                 = 17;
            public const int BEELINE_INTERNET                        = 18;
            public const int CHECK_CONNECTION_SETTINGS               = 19;
            public const int FIRST_LAUNCH_SERVICE_UNAVAILABLE        = 20;
            public const int PRESENT_VALIDATION_SCREEN_LEAVE         = 21;
            public const int LEAVE_FEEDBACK                          = 22;
            public const int LEAVE_MARKET_FEEDBACK                   = 23;
            public const int REDEEM_REMOTE_PRESENT                   = 24;
            public const int REDEEM_REMOTE_PRESENT_SUCCESS           = 25;
            public const int TEXT_ONLY                               = 26;
            public const int PROCEED_PAY_WITH_POINTS                 = 27;
            public const int PAY_WITH_POINTS_VALIDATION_SCREEN_LEAVE = 28;
            public const int PROMOCODE_ENTER_MESSAGE                 = 29;
            public const int PROMOCODE_WRONG_MESSAGE                 = 30;
            public const int PROMOCODE_ASK_MESSAGE                   = 31;
            public const int LOW_SPACE_MESSAGE                       = 32;
            public const int BEELINE_INTERNET_NOT_FIRST_LAUNCH       = 33;
            public const int RESTORE_ACCOUNT_FRAGMENT                = 34;
            public const int HINT_BONUSCARD_MAINSCREEN               = 40;
            public const int HINT_FIRST_PRESENT_MAINSCREEN           = 41;
            public const int HINT_BONUSCARD_SUM_SCREEN               = 42;
            public const int HINT_EXIT_PRESENT_VALIDATION_SCREEN     = 43;
            public const int HINT_POINTS_PRESENT_SCREEN              = 44;
            public const int HINT_GET_PRESENT_SCREEN                 = 45;
            public const int HINT_BURGER_KING_MAIN_SCREEN            = 46;
            public const int HINT_AUTO_LOYALTY_CARD_SCREEN           = 47;

            public const int WEB_VIEW                                = 50;

            public const int SELECT_LANGUAGE                         = 60;
            public const int SELECT_CITY                             = 61;


            // From server
            public const int TEXT_PLAIN       = 100;
            public const int TEXT_WITH_POINTS = 101;
            public const int POINTS_ONLY      = 102;
            public const int TEXT_WITH_PHONE  = 103;
            public const int TEXT_WITH_URL    = 104;
            public const int TEXT_WITH_CARD   = 105;

            /// <summary>
            /// Returns true exactly for the six ids 100 to 105 under the server comment, and false
            /// for every other int, including negative and unknown values. For example, 103 gives
            /// true, while 26 and 106 give false. A new server message id has to be added as a case
            /// here as well as declared as a constant.
            /// </summary>
            public static Boolean IsMessageFromServer(int dialogId)
            {
                switch (dialogId)
                {
                    case TEXT_PLAIN:
                    case TEXT_WITH_POINTS:
                    case POINTS_ONLY:
                    case TEXT_WITH_PHONE:
                    case TEXT_WITH_URL:
                    case TEXT_WITH_CARD:
                        return true;
                    default:
                        return false;
                }
            }
        }

        

        // Validation types
        public class ValidationCardType
        {
            /// <summary>
            /// Validation kinds 1 to 6. 0 is not assigned, so an unset int field matches none of
            /// them.
            /// </summary>
            public const int BONUS_CARD           = 1;
            public const int DISCOUNT_CARD        = 2;
            public const int PRESENT              = 3;
            public const int PAY_WITH_POINTS      = 4;
            public const int SHOW_QR_CODE_CARD    = 5;
            public const int SHOW_MARKET_QR_CODE  = 6;
        }

        // Slideshow banner sections
        public enum ImageTypesToLoad { ImageView, BackgroundImage, QRcode }
    }
}
