/*
 * Defines the contract through which the library drives the user interface. It covers navigating
 * to screens, showing and removing hints, refreshing images, lists and points, controlling loading
 * indicators, and opening external actions such as calls, URLs, SMS and social logins. Message
 * dialogs are built by Create methods that return IMessage subtypes; the caller then shows each
 * dialog and reads its answer through that subtype. A few queries report UI state back, such as
 * the current screen type, whether a dialog may open now, and whether a native social app exists.
 */
using System;
using System.Collections.Generic;
using BackendLibrary.Backend.BlackboxFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.UserInterface;

namespace BackendLibrary.Frontend {
	public interface IFrontend {
		void ShowLoadingScreen();
		void ShowInfoScreen();
		void ShowPersonalInfoScreen(bool canGoBack, WhenShow whenShow);
		void ShowMainScreen();
		void ShowDebugScreen();
		void ShowSumInputScreen(bool showDot, string text, LoyaltyCard card);
		void ShowBonusCardValidationScreen(string textToShowOnValidationScreen, string sumString, string qrString, string sumText);
		void ShowDiscountCardValidationScreen(string textToShowOnValidationScreen, string discountCardNumberString, string qrString);
		void ShowPayWithPointsCardScreen(PayWithPointsCard payWithPointsCard);
		void ShowPayWithPointsCardValidationScreen(PayWithPointsCard payWithPointsCard, string textToShowOnValidationScreen, string qrCodeString);
		void ShowPresentScreen(Present present);
		void ShowPresentValidationScreen(Present present, string textToShowOnValidationScreen, string qrCodeString, bool needToShowQRCode, string digitalValidationCode);
		void ShowOfferScreen(Offer offer);
		void ShowFollowGroupVkontakteScreen(FollowGroupVkontakteCard followGroupVkontakteCard);
		void ShowFollowGroupFacebookScreen(FollowGroupFacebookCard followGroupFacebook);
		void ShowLikeFacebookScreen(FollowGroupFacebookCard followGroupFacebook);
		void ShowFollowInstagramScreen(FollowInstagramCard followInstagramCard);
		void ShowFollowTripadvisorScreen(AddReviewTripadvisorCard addReviewTripadvisorCard);
		void ShowMakeCallCardScreen(MakeCallCard makeCallCard);
		void ShowOpenUrlCardScreen(OpenUrlCard openUrlCard);
		void ShowPosOnMapCardScreen(PosOnMapCard posOnMap);
		void ShowPosOnMapNavigationScreen(Outlet outlet);
		void ShowDeliveryOrMenuScreen();
		void ShowDeliveryCategoryScreen(MenuCategory category);
		void ShowDeliveryItemScreen(MenuCard menuItem);
		void ShowDeliveryCartScreen();
		void ShowDeliveryOrderFormScreen(List<Question> questions, string text);
		void ShowSlideshowScreen();
		void ShowFormCardScreen(FormCard card);
		/// <summary>
		/// notRememeberButtonShowsTechsupportScreen defaults to false, so callers that omit it get
		/// false.
		/// </summary>
		void ShowRestoreAccountScreen(Question question, string text, bool notRememeberButtonShowsTechsupportScreen = false);
		void ShowRestoreAccountTechsupportScreen(string text);
		void ShowPopup(string messageText);
		/// <summary>
		/// Each Create method only returns a message object built from the given Message; showing
		/// it is a separate ShowMessage call on the result, and the answer is read through that
		/// subtype's getter, such as GetTextFieldAnswer.
		/// </summary>
		IMessageWithTextField CreateMessageWithTextField(Message message);
		IMessageSelectAnswer CreateMessageWithSelection(Message message);
		IMessageWithCheckBox CreateMessageWithCheckBox(Message message);
		/// <summary>
		/// The feedback message also answers GetRatingNumber and GetSelectedOutletId on top of the
		/// text answer, because IMessageWithStarsAndTextField extends IMessageWithTextField.
		/// </summary>
		IMessageWithStarsAndTextField CreateFeedbackMessage(Message message);
		IPlainMessage CreatePlainTextMessage(Message message);
		/// <summary>
		/// Both points messages take a Message and return IMessageWithPoints; the caller picks a
		/// method to choose between points only and points with text.
		/// </summary>
		IMessageWithPoints CreatePointsOnlyMessage(Message serverMessage);
		IMessageWithPoints CreatePointsWithTextMessage(Message serverMessage);
		/// <summary>
		/// Each Show...Hint method takes the Hint for one named screen; the two present-screen
		/// variants also take the card id.
		/// </summary>
		void ShowFirstPresentHintOnMainScreen(Hint hint);
		void ShowBonusCardHintOnMainScreen(Hint hint);
		void ShowPointsHintOnPresentScreen(int cardId, Hint hint);
		void ShowGetPresentHintOnPresentScreen(int cardId, Hint hint);
		void ShowValidateBonusCardHintOnSumInputScreen(Hint hint);
		void ShowExitPresentValidationHintOnMainScreen(Hint hint);
		void ShowDigitalQrCodeButtonHintOnLoyaltyCardScreen(Hint hint);
		/// <summary>
		/// There is one RemoveAllHints method per screen, each taking no arguments.
		/// </summary>
		void RemoveAllHintsFromSumInputScreen();
		void RemoveAllHintsFromMainScreen();
		void RemoveAllHintsFromPresentScreen();
		void RemoveAllHintsFromLoyaltyValidationScreen();
		/// <summary>
		/// forceUpdate defaults to false when omitted.
		/// </summary>
		void UpdateMainScreen(bool forceUpdate = false);
		void UpdatePreviewImage(Card card);
		void UpdateCategoryPreviewImage(MenuCategory menuCategory);
		void UpdateMenuItemPreviewImage(MenuCard menuItem);
		void UpdateMenuItemBigImage(MenuCard menuItem);
		void UpdateCartListOnDeliveryCartScreen();
		void SetLoadingScreenProgressBarValue(int percent);
		void MakeCall(string phone);
		/// <summary>
		/// openInFullBrowser chooses how the url is opened; isSecured defaults to false.
		/// </summary>
		void OpenUrl(string url, bool openInFullBrowser, bool isSecured = false);
		void OnCouponImageLoaded(Card coupon);
		void OpenRateAppOnMarket(string urlToMarket);
		void RestartApplication();
		void ExitApplication();
		void OpenCheckConnectionSettings();
		/// <summary>
		/// Returns the ApplicationScreenType that is currently shown; this type is also the
		/// optional argument of IMainScreenElement.GetScreenCardType.
		/// </summary>
		ApplicationScreenType GetCurrentScreenType();
		void ShowPayBySmsCardScreen(PayBySmsCard payBySmsCard);
		void ShowDeliveryCartPanel();
		void HideDeliveryCartPanel();
		void ShowDeliveryAddToCartControl();
		void ShowDeliveryAddRemoveControl();
		void ShowQRCodeCardValidationScreen(string textToShowOnValidationScreen, string qrString, ShowQRCodeCard showQrCodeCard);
		void ShowLoadingIndicator(string text);
		void HideLoadingIndicator();
		void OpenSendSmsMessageScreen(string smsText, string phoneNumber);
		/// <summary>
		/// SocialNetworkType is written with its full namespace here and in the three methods
		/// below.
		/// </summary>
		bool IsNativeAppExist(BackendLibrary.SocialNetworks.SocialAccount.SocialNetworkType type);
		void SocialNetworkLogin(BackendLibrary.SocialNetworks.SocialAccount.SocialNetworkType type, InviteFriendCard card);
		void ShowInviteFriendPostMessage(BackendLibrary.SocialNetworks.SocialAccount.SocialNetworkType type, InviteFriendCard card);
		void ShowNativePostMessage(BackendLibrary.SocialNetworks.SocialAccount.SocialNetworkType type, InviteFriendCard card);
		bool IsAsusAutostartManagerInstalled();
		void OpenAsusAutostartManager();
		/// <summary>
		/// A bool query the caller can check before opening a dialog.
		/// </summary>
		bool CanShowDialogNow();
		void ShowPhoneConfirmationEnterPhoneScreen(string textWhyConfirm);
		void ShowPhoneConfirmationEnterCodeScreen();
		void ShowMainScreenFullSectionAndroid(Section section);
		void ShowSettingsScreen();
		void ShowTechsupportScreen();
		void ShowInviteFriendFirstScreen(InviteFriendCard card);
		void ShowInviteFriendSecondScreen(InviteFriendCard card, string qrCodeString);
		void UpdateChildSectionImage(ChildSection section);
		void NavigateBack();
		/// <summary>
		/// A separate member from NavigateBack, so going back two steps is a single call.
		/// </summary>
		void NavigateBackTwoScreens();
		/// <summary>
		/// Unlike the Create methods above, this one and CreateHtmlMessage take an
		/// ApplicationMessage rather than a Message.
		/// </summary>
		ISmartSelectCityMessage CreateSmartSelectDistrictMessage(ApplicationMessage message);
		void ShowGiftCertificateImagesScreen();
		void ShowGiftCertificateItemScreen(GiftCertificateImage certificateImage);
		void ShowGiftCertificateFormScreen(GiftCertificateItem giftCertificateItem, GiftCertificateImage certificateImage, string email);
		void UpdateGiftCertificateImage(GiftCertificateImage giftCertificate);
		void OnIncorrectEmailOnGiftCertificateFormScreen();
		void ShowBankCardsListScreen();
		/// <summary>
		/// The payment indicator takes no text, unlike ShowLoadingIndicator, and it is hidden
		/// through its own Hide method.
		/// </summary>
		void ShowPaymentLoadingIndicator();
		void HidePaymentLoadingIndicator();
		/// <summary>
		/// url is optional and defaults to null, while html and needToRememberCard must always be
		/// given.
		/// </summary>
		void OpenPaymentProcessingWebPage(string html, bool needToRememberCard, string url = null);
		void UpdateBankCardsListScreen();
		void UpdateGeofenceZones();
		void ShowDigitalLoyaltyCardCode(string code);
		void ShowLoyaltyCardQrCode();
		void ShowBillingsListScreen();
		void ShowBillScreen(Bill bill);
		void ShowExternalRegistrationStartScreen();
		void ShowExternalRegistrationFormScreen(string phoneNumber);
		void ShowSmsAuthorizationScreen(string phone);
		/// <summary>
		/// The TextFieldErrorType picks which field, on the external registration or bank card
		/// screens, shows the error text.
		/// </summary>
		void SetTextFieldError(string error, TextFieldErrorType type);
		void RestartSmsAuthorizationTimer();
		ILpGoogleAnalyticsTracker GetLpGoogleAnalyticsTracker();
		void ShowTriggerOpenUrlCardScreen(OpenUrlCard card);
		void ShowBankCardInputInfomationScreen();
		void ShowPaymentStartScreen(decimal amount, bool isSumEditable, string description);
		/// <summary>
		/// The Action is handed to the status screen together with the message and the success
		/// flag; this interface does not say when it is invoked.
		/// </summary>
		void ShowPaymentStatusScreen(string message, Action action, bool success);
		void UpdatePoints();
		IMessage CreateHtmlMessage(ApplicationMessage message);
		void UpdateMulticodeCount(Present present);
		void ShowMulticodeCartScreen();
		/// <summary>
		/// id is optional and defaults to null; unlike OpenUrl, this method has no isSecured flag.
		/// </summary>
		void OpenSocialLink(string url, bool openInFullBrowser, string id = null);
	}
}
