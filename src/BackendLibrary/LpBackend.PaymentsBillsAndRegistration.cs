/*
 * Turns screen events for card payments, bills, loyalty-card codes and phone-based sign-up into
 * checks, shared model updates and background tasks. Most handlers validate input, show a field
 * error or an OK message on failure, and otherwise show a loading indicator and queue a task on
 * the engine. Payment handlers share Engine.Instance.PaymentProcessingModel: the bill screen
 * replaces it with a fresh model holding the bill and amount, and later card handlers overwrite
 * its Amount and branch on its PaymentGate. The SMS request handler keeps a retry budget in the
 * requestSmsCurrentCount field across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ExternalIntegration;
using BackendLibrary.Backend.ExternalIntegration.CheckClientExistence;
using BackendLibrary.Backend.ExternalIntegration.RegisterNewClient;
using BackendLibrary.Backend.ExternalIntegration.SmsVerification;
using BackendLibrary.Backend.ExternalIntegration.SmsCodeRequest;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.PaymentProcessing;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.PaymentProcessing.ForgetBankCard;
using BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus;
using BackendLibrary.Backend.PaymentProcessing.GetBoundBankCards;
using BackendLibrary.Backend.PaymentProcessing.PaymentIntent;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.Frontend;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.Utils.i18n;
using BackendLibrary.UserInterface;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.ModelFolder.Billing;
using Bill = BackendLibrary.Backend.ModelFolder.Billing.Bill;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.ModelFolder;
using Newtonsoft.Json;
using BackendLibrary.Backend.Utils;
using System.Globalization;

namespace BackendLibrary
{
	public partial class LpBackend
	{
		public void OnSelectBankCardForPayment(BankCard card, double amount)
		{
			Analytics.GoogleAnalytics.PAYMENT_PROCESSING_KNOWN_CARD_SELECTED();
			// Amount is stored before it is checked, so a rejected non-positive value stays in the
			// shared model. Convert.ToDecimal throws OverflowException for NaN or infinite
			// doubles.
			Engine.Instance.PaymentProcessingModel.Amount = Convert.ToDecimal(amount);
			if (Engine.Instance.PaymentProcessingModel.Amount <= 0)
			{
				ApplicationMessage.CreateOkMessage(
					MessageLogicType.PaymentIntentStatusError,
					I18N.PAYMENT_SUM_INCORRECT);
				return;
			}
			// Gates not listed here fall through and nothing is scheduled.
			switch (Engine.Instance.PaymentProcessingModel.PaymentGate)
			{
				case PaymentProcessingModel.Gate.Best2Pay:
					// Only this gate asks about 3-D Secure; for such cards the message takes over
					// and no payment task is queued here.
					if (card.Need3DS)
					{
						ApplicationMessage.CreateNeed3DSMessage(card);
					}
					else
					{
						Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
						Engine.ScheduleTaskImmediately(new PaymentIntentTask(card));
					}
					break;
				case PaymentProcessingModel.Gate.YandexMoney:
                    Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                    Engine.ScheduleTaskImmediately(new PaymentIntentTask(card));
					break;
			}
		}

		public void OnClickedDeleteBankCardButton(BankCard card)
		{
			ApplicationMessage.CreateDeleteBankCardMessage(card);
		}

		public void OnClickedConfirmDeleteBankCard(BankCard card)
		{
			Analytics.GoogleAnalytics.PAYMENT_PROCESSING_KNOWN_CARD_DELETED();
			Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
			Engine.ScheduleTaskImmediately(new ForgetBankCardTask(card));
		}

		public void OnClickedUseOtherBankCardForPayment(double amount)
		{
			Analytics.GoogleAnalytics.PAYMENT_PROCESSING_PAY_WITH_NEW_CARD();
			Engine.Instance.PaymentProcessingModel.Amount = Convert.ToDecimal(amount);
			if (Engine.Instance.PaymentProcessingModel.Amount <= 0)
			{
				ApplicationMessage.CreateOkMessage(
					MessageLogicType.PaymentIntentStatusError,
					I18N.PAYMENT_SUM_INCORRECT);
				return;
			}
			// One gate collects a new card in-app and continues in OnClickedPayFromNewCardButton;
			// the other starts the intent with no card.
			switch (Engine.Instance.PaymentProcessingModel.PaymentGate)
			{
				case PaymentProcessingModel.Gate.Best2Pay:
					Frontend.ShowBankCardInputInfomationScreen();
					break;
				case PaymentProcessingModel.Gate.YandexMoney:
					Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
					Engine.ScheduleTaskImmediately(new PaymentIntentTask(null));
					break;
			}
		}

		public void OnEnterBadBankCardCVV(string cvv, BankCard card)
		{
			Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
			// Retries the payment intent for the same saved card, now with the entered CVV.
			Engine.ScheduleTaskImmediately(new PaymentIntentTask(card, cvv));
		}

		/// <summary>
		/// Returns true when the URI is handled here, so the caller can stop normal navigation; the
		/// host check matches anywhere in the URI, query string included.
		/// </summary>
		public bool OnNavigationEventAtPaymentProcessingWebPage(string uri, bool needToRememberCard)
		{
			if (uri.Contains("syvetor.com"))
			{
				Frontend.ShowPaymentLoadingIndicator();
				Engine.ScheduleTaskImmediately(new GetPaymentStatusTask(needToRememberCard));
				return true;
			}

			return false;
		}

		public void OnClickedPayFromNewCardButton(string pan, string date, string cvv, bool needToRemember)
		{
            // Every check runs, even after one fails, so all bad fields are marked at once.
            var isAnyError = false;

            if (!LpBackendUtils.LuhnCheck(pan.Replace(" ", "")))
            {
                Frontend.SetTextFieldError(I18N.CREDIT_CARD_INCORRECT_CHECKSUM, TextFieldErrorType.BankCardPanError);
                isAnyError = true;
            }
            // Length is measured on the raw text with spaces, while the checksum above uses the
            // text with spaces removed.
            if (pan.Length < 19 && pan.Length > 0)
            {
                Frontend.SetTextFieldError(I18N.CREDIT_CARD_NUMBER_TOO_SHORT, TextFieldErrorType.BankCardPanError);
                isAnyError = true;
            }
            if (string.IsNullOrWhiteSpace(pan))
            {
                Frontend.SetTextFieldError(I18N.CREDIT_CARD_NUMBER, TextFieldErrorType.BankCardPanError);
                isAnyError = true;
            }

            if (string.IsNullOrWhiteSpace(date) || !date.Contains("/"))
            {
                Frontend.SetTextFieldError(I18N.CREDIT_CARD_INCORRECT_DATE, TextFieldErrorType.BankCardDateError);
                isAnyError = true;
            }
            if (string.IsNullOrWhiteSpace(cvv) || cvv.Length != 3)
            {
                Frontend.SetTextFieldError(I18N.CREDIT_CARD_INCORRECT_DATE, TextFieldErrorType.BankCardCvvError);
                isAnyError = true;
            }

            // The date is only split after validation, which guarantees a '/' exists, so
            // dateParams[1] is always present.
            if (isAnyError)
                return;
			
			string[] dateParams = date.Split(new char[]{'/'});
            string month = dateParams[0];
            // Two-digit years become four digits, e.g. "07/25" gives month 7 and year 2025; parts
            // after a second '/' are ignored.
            string year = "20" + dateParams[1];
            int monthValue, yearValue;
            if (!int.TryParse(month, out monthValue) || !int.TryParse(year, out yearValue))
            {
                Frontend.SetTextFieldError(I18N.CREDIT_CARD_INCORRECT_DATE, TextFieldErrorType.BankCardDateError);
                return;
            }

			Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
			Engine.ScheduleTaskImmediately(new PaymentIntentTask(null, cvv, pan, null, monthValue,
				yearValue, needToRemember));
		}

		public void OnClickedShowCVVHint()
		{
			ApplicationMessage.CreateCVVHintMessage();
		}

		public void SwitchWPCanUseGeolocation(bool isChecked)
		{
			Engine.Instance.PersistenceFields.WPCanUseGeolocation = isChecked;
			PersistenceCache.SavePersistenceFields();
		}

		public void SetApplePushNotificationsStatus(bool status) {
			Engine.Instance.Model.AppleSubscriptionToPushStatus = status;
		}

		public bool NeedToShowDigitalQrCodeButtonOnLoyaltyCardScreen() {
			return Engine.Instance.Model.PartnerInfo != null && 
				!string.IsNullOrWhiteSpace(Engine.Instance.Model.PartnerInfo.DigitalCodeValidationHintText) &&
				!string.IsNullOrWhiteSpace (Engine.Instance.Model.PartnerInfo.TextToShowWithDigitalCode);
		}

		/// <summary>
		/// A code already cached on the card is shown without any network call; otherwise a
		/// connection is required and the code is fetched by a task.
		/// </summary>
		public void OnClickedShowDigitalCodeButtonOnLoyaltyCardScreen(string qrString, LoyaltyCard loyaltyCard) {
			Analytics.GoogleAnalytics.SHOW_DIGITAL_VALIDATION_CODE_BUTTON_PRESSED();
			Frontend.RemoveAllHintsFromLoyaltyValidationScreen ();
			if (loyaltyCard != null && !string.IsNullOrWhiteSpace(loyaltyCard.DigitalCodeForCurrentQrCode)) {
				Frontend.ShowDigitalLoyaltyCardCode (loyaltyCard.DigitalCodeForCurrentQrCode);
				return;
			}

			if (Engine.NetworkState != NetworkState.NormalConnection) {
				ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
				return;
			}

			Frontend.ShowLoadingIndicator (I18N.PLEASE_WAIT);
			Engine.ScheduleTaskImmediately (new GetDigitalCodeForQrCodeTask (qrString, loyaltyCard));
		}

        public void OnClickedShowQrCodeButtonOnLoyaltyCardScreen()
        {
            Analytics.GoogleAnalytics.SHOW_QR_VALIDATION_CODE_BUTTON_PRESSED();
            Frontend.ShowLoyaltyCardQrCode();
        }

		public void OnNavigatedToLoyaltyCardValidationScreen(Card loyaltyCard) {
			// The hint is offered only for bonus cards and only when the partner supplies both
			// digital-code texts.
			if (loyaltyCard is BonusCard && NeedToShowDigitalQrCodeButtonOnLoyaltyCardScreen()) {
				HintsCenter.TryToShowDigitalQrCodeButtonHintOnLoyaltyCardScreen ();
			}
		}

		public void OnDigitalQrCodeHintClosed() {
			HintsCenter.IsShowingHintNow = false;
		}

		/// <summary>
		/// Builds a flat list in which each category header is followed by all of its bills. Any
		/// exception is swallowed and the items gathered so far are returned.
		/// </summary>
		public List<IMainScreenElement> GetAllBillCards()
		{
			var cards = new List<IMainScreenElement>();
			try
			{
                var categories = Engine.Instance.Billing.GetSortedBills();
                foreach (var category in categories)
                {
                    cards.Add(category);
                    cards.AddRange(category.Cards.Cast<IMainScreenElement>());
                }
			}
			catch
			{
			}
			return cards;
		}

		/// <summary>
		/// Keeps only categories with at least one bill needing payment and lists just those bills.
		/// Cards are cast to Bill, so a card of another type throws, and the caught exception
		/// leaves the list as built so far.
		/// </summary>
		public List<IMainScreenElement> GetUnpaidBillCards()
		{
			var cards = new List<IMainScreenElement>();
			try
			{
				var categories = Engine.Instance.Billing.GetSortedBills();
				foreach (var category in categories)
				{
					if (category.Cards.FirstOrDefault(card => ((Bill) card).NeedToPay()) != null)
					{
						cards.Add(category);
						cards.AddRange(
							category.Cards.Where(
								card => ((Bill) card).NeedToPay()).Cast<IMainScreenElement>());
					}
				}
			}
			catch
			{
			}
			return cards;
		}

		/// <summary>
		/// Searches category by category and opens the first match; an unknown id does nothing.
		/// LastObjectId is set before the screen opens.
		/// </summary>
		public void OnClickedBillOnBillingsListScreen(int id)
		{
			var billings = Engine.Instance.Billing.GetSortedBills();
			foreach (var category in billings)
			{
				var card = category.Cards.Select(bill => new {category, bill}).Where(a => a.bill.Id == id).Select(a => a.bill).FirstOrDefault();
				if (card != null)
				{
					LastObjectId = id;
					Frontend.ShowBillScreen(card as Bill);
					return;
				}
			}
		}

		/// <summary>
		/// Returns null when no card has the id; the direct cast throws if the matched card is not
		/// a Bill.
		/// </summary>
		public Bill GetBillById(int id)
		{
			var billings = Engine.Instance.Billing.GetSortedBills();
			return (Bill) billings.SelectMany(category => category.Cards, (category, bill) => new {category, bill}).Where(
				a => a.bill.Id == id).Select(a => a.bill).FirstOrDefault();
		}

		public void OnClickedPayButtonOnBillScreen(Bill bill)
		{
			if (Engine.NetworkState != NetworkState.NormalConnection)
			{
				ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
				return;
			}
			Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
			// A new model replaces any earlier payment state, so the card-selection handlers later
			// read this bill and its total as the amount.
			Engine.Instance.PaymentProcessingModel = new PaymentProcessingModel(PaymentIntentTask.PaymentProcessType.PublicUtilities)
			{
				Bill = bill,
				Amount = (decimal) bill.TotalPaymentPrice
			};
			Engine.ScheduleTaskImmediately(new GetBoundBankCardsTask(PaymentIntentTask.PaymentProcessType.PublicUtilities));
		}

		/// <summary>
		/// "#,#.00" with a space group separator turns 1234.5 into "1 234.50"; a sum below one
		/// would render as ".50", so a leading zero is added to give "0.50".
		/// </summary>
		public string FormatInputSumForPayment(double sum)
		{
			var nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
			nfi.NumberGroupSeparator = " ";
			var result = sum.ToString("#,#.00", nfi);
			if (result.StartsWith("."))
				result = result.Insert(0, "0");
			return result;
		}

		/// <summary>
		/// Reads a digits-only string as minor units: "5" is padded to "005" and becomes 0.05,
		/// "12345" becomes 123.45, and an empty string gives 0. The fixed en-US culture makes '.'
		/// the decimal separator regardless of the device locale.
		/// </summary>
		public double GetSumFromDigitsString(string digits)
		{
			while (digits.Length < 3)
				digits = digits.Insert(0, "0");
			digits = digits.Insert(digits.Length - 2, ".");
			return Convert.ToDouble(digits, new CultureInfo("en-US"));
		}

		public void OnClickedNextButtonOnExternalRegistrationStartScreen(string phone, bool checkboxValue = true)
		{
			// The prefix is escaped with a backslash, so its first character is taken literally.
			// With the bracketed form "(ddd) ddd-dd-dd" plus a space, the 18-character limit
			// leaves two characters for the prefix.
			if (phone.Length != 18 ||
			    !Regex.IsMatch(phone,
				    "^\\" + PhonePrefix + " ([(]{1}[0-9]{3}[)]{1}[ ]|^[0-9]{3}[ ])[0-9]{3}(\\-){1}[0-9]{2}(\\-){1}[0-9]{2}$"))
			{
				Frontend.SetTextFieldError(ExternalRegistrationSettings.HintErrorText, TextFieldErrorType.ExternalRegistrationStartScreenPhoneError);
				return;
			}

			if (Engine.NetworkState != NetworkState.NormalConnection)
			{
				ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
				return;
			}
            // Normalises to the prefix followed only by the number's digits; the formatted
            // original is passed on as well.
            string phoneNumber = phone.Replace(PhonePrefix, "");
            phoneNumber = phoneNumber.Where(char.IsDigit).Aggregate(PhonePrefix, (current, sym) => current + sym);

            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
			Engine.ScheduleTaskImmediately(new CheckClientExistenceTask(phoneNumber, phone, checkboxValue));
		}

		public void OnClickedNextButtonOnExternalRegistrationFormScreen(string phone, string name, string surname)
		{
			var isAnyError = false;
			if (phone.Length != 18 ||
				!Regex.IsMatch(phone,
					"^\\" + PhonePrefix + " ([(]{1}[0-9]{3}[)]{1}[ ]|^[0-9]{3}[ ])[0-9]{3}(\\-){1}[0-9]{2}(\\-){1}[0-9]{2}$"))
			{
				Frontend.SetTextFieldError(ExternalRegistrationSettings.HintErrorText, TextFieldErrorType.ExternalRegistrationFormScreenPhoneError);
				isAnyError = true;
			}
			// Field errors are set before the network check, so they still appear when the handler
			// returns for lack of a connection.
			if (string.IsNullOrWhiteSpace(name) || name.Length > 20)
			{
				Frontend.SetTextFieldError(ExternalRegistrationSettings.HintErrorText, TextFieldErrorType.ExternalRegistrationFormScreenNameError);
				isAnyError = true;
			}
			if (string.IsNullOrWhiteSpace(surname))
			{
				Frontend.SetTextFieldError(ExternalRegistrationSettings.HintErrorText, TextFieldErrorType.ExternalRegistrationFormScreenSurnameError);
				isAnyError = true;
			}
				
			if (Engine.NetworkState != NetworkState.NormalConnection)
			{
				ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
				return;
			}

			if (!isAnyError)
			{
				phone = phone.Replace(PhonePrefix, "");
                phone = phone.Where(char.IsDigit).Aggregate(PhonePrefix, (current, sym) => current + sym);

				Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new RegisterNewClientTask(phone, name, surname));
			}
		}

		public void OnClickedNextButtonOnExternalSmsConfirmationScreen(string phone, string code)
		{
			// Code length must lie within the configured minimum and maximum, inclusive.
			if (string.IsNullOrWhiteSpace(code) || code.Length > ExternalSmsValidationSettings.SmsCodeMaxLength || code.Length < ExternalSmsValidationSettings.SmsCodeMinLength)
			{
                Frontend.SetTextFieldError(ExternalRegistrationSettings.HintErrorText, TextFieldErrorType.ExternalRegistrationFormSmsCodeError);	
				return;
			}

			if (Engine.NetworkState != NetworkState.NormalConnection)
			{
				ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
				return;
			}

			phone = phone.Replace(PhonePrefix, "");
            phone = phone.Where(char.IsDigit).Aggregate(PhonePrefix, (current, sym) => current + sym);

			Frontend.ShowLoadingIndicator (I18N.WAIT_CHECKING_CODE);
			Engine.ScheduleTaskImmediately(new SmsVerificationTask(phone, code));
		}

		public void OnClickedRequestSmsOnExternalSmsConfirmationScreen(string phone)
		{
			if (Engine.NetworkState != NetworkState.NormalConnection)
			{
				ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
				return;
			}
			// -1 marks the retry budget as not yet started; the first request loads it from
			// settings. With a maximum of 3, three requests are sent and the fourth shows the
			// limit message.
			if (requestSmsCurrentCount == -1)
			{
				requestSmsCurrentCount = ExternalSmsValidationSettings.RetrySmsRequestMaxCount;
			}
			phone = phone.Replace(PhonePrefix, "");
            phone = phone.Where(char.IsDigit).Aggregate(PhonePrefix, (current, sym) => current + sym);
			if (requestSmsCurrentCount == 0)
			{
				ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, ExternalSmsValidationSettings.SmsEnterCodeMaxRetriesReached);
				return;
			}
			requestSmsCurrentCount--;

			Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
			Engine.ScheduleTaskImmediately(new SmsCodeRequestTask(phone));
		}

		public void OnClickedInfoButtonOnExternalRegistrationStartScreen()
		{
			ApplicationMessage.CreateOkMessage(MessageLogicType.ExternalRegistrationInfo, ExternalRegistrationSettings.PhoneInfoMessageText);
		}

		public string GetSmsAuthorizationTimerText(int seconds)
		{
			// Only minutes and seconds are formatted, so any whole hours in the count are not
			// shown.
			DateTime date = LpDateTime.DefaultDateTime.AddSeconds(seconds);
			return date.ToString("mm:ss");
		}

		public void OnOpenUrlCardTriggered(int cardId)
		{
			// The card id is stored before the sync is queued so the sync task can find it in the
			// model.
			Engine.Instance.Model.OpenUrlTriggerCardId = cardId;
			Engine.ScheduleTaskImmediately(new SyncTask(false, null));
		}

		public bool NeedToShowSendLogsViaEmailButton()
		{
			// Debug builds always offer the button; other builds do so only once an error-level
			// entry has been logged.
			if (PlatformConfiguration.IsDebugConfiguration)
			{
				return true;
			}

			return LpLogger.GetLogs().Any(log => log.LogLevel == LogLevel.Error);
		}
	}
}
