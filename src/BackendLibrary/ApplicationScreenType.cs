/*
 * Lists the app's screens as enum values. IAnalytics.BUTTON_PRESSED takes one of them to say which
 * screen a button was pressed on.
 */
namespace BackendLibrary
{
    /// <summary>
    /// Тип экрана в приложении.
    /// </summary>
    public enum ApplicationScreenType
    {
        /// <summary>
        /// No values are given, so members are numbered from 0 in declaration order. Inserting or
        /// reordering a member changes the number of every member after it.
        /// </summary>
        LoadingScreen,
        InfoScreen,
        PersonalInfoScreen,
        MainScreen,
        DebugScreen,
        SumInputScreen,
        BonusCardValidationScreen,
        DiscountCardValidationScreen,
        PayWithPointsCardScreen,
        PayWithPointsCardValidationScreen,
        PresentScreen,
        PresentValidationScreen,
        OfferScreen,
        FollowGroupVkontakteScreen,
        FollowGroupFacebookScreen,
        LikeFacebookScreen,
        FollowTripadvisorScreen,
        MakeCallCardScreen,
        OpenUrlCardScreen,
        PosOnMapCardScreen,
        DeliveryOrMenuScreen,
        DeliveryCategoryScreen,
        DeliveryMenuItemScreen,
        DeliveryFormScreen,
        DeliveryCartScreen,
        SlideshowScreen,
        FormCardScreen,
        PayBySmsCardScreen,
        SendSmsMessageScreen,
        FullSectionScreen,
        SettingsScreen,
        TechsupportScreen,
        InviteFriendFirstScreen,
        InviteFriendSecondScreen,
        GiftCertificateImagesScreen,
        GiftCertificateItemScreen,
		GiftCertificateFormScreen,
		BankCardsListScreen,
        BillingsListScreen,
        BillScreen,
        ExternalRegistrationStartScreen,
        ExternalRegistrationFormScreen,
        SmsAuthorizationScreen,
        BankCardInputInfomationScreen,
        PaymentStartScreen,
        PaymentStatusScreen,
        /// <summary>
        /// Default is not the zero value. Its number is 46, while default(ApplicationScreenType)
        /// and an unset field are LoadingScreen.
        /// </summary>
        Default,
        MulticodeCartScreen,
        FollowInstagramScreen,
        FeedbackMainPage,

    }
}
