/*
 * Starts a payment with the payment server, then hands it to the configured card gate. The
 * constructors capture the card, any entered card details and the remember flag, and copy the
 * payment kind and amount from the shared payment model. ExecuteTask builds a PaymentIntentRequest
 * with a handler matching the payment kind and sends it. On a succeeded or in-progress reply it
 * stores the payment and order ids in the model, then branches on the gate. The gate branches
 * either go straight to GetPaymentStatusTask, open a web page for card entry or confirmation, or
 * show an error and reset the payment model.
 */
using System;
using System.Globalization;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.PaymentProcessing.PaymentIntent
{
    public class PaymentIntentTask : Task, IPaymentProcessingTask
    {
        /// <summary>
        /// VeraRegister sends only a handler type; every other kind also gets a handler object in
        /// ExecuteTask.
        /// </summary>
        public enum PaymentProcessType
        {
            VeraRegister,
            Donation,
            BuyCertificate,
            PublicUtilities,
            NvServiceOrder,
            DeliveryOrder
        }

        /// <summary>
        /// May be null; a null card, or one with KnownCard false, takes the full card details path
        /// in ProceedWithBest2Pay.
        /// </summary>
        private readonly BankCard _card;
        private readonly PaymentProcessType _type;
        private readonly decimal _purchaseAmount;
        private readonly string _cvv;
        /// <summary>
        /// Needed on the unknown-card path, where spaces are stripped from it; the shorter
        /// constructors leave it null.
        /// </summary>
        private readonly string _pan;
        private readonly string _name;
        private readonly int _month;
        private readonly int _year;
        private readonly bool _needToRememberCard;


        /// <summary>
        /// Chains to the two-argument form with no CVV, which in turn leaves card details empty and
        /// the remember flag true.
        /// </summary>
        public PaymentIntentTask(BankCard card) : this(card, null)
        {
            
        }

        public PaymentIntentTask(BankCard card, string cvv) : this(card, cvv, null, null, 0, 0, true)
        {
            
        }

        public PaymentIntentTask(BankCard card, string cvv, string pan, string name, int month, int year, bool needToRememberCard) : base("PaymentIntentTask", false)
        {
            _card = card;
            _cvv = cvv;
            _pan = pan;
            _name = name;
            _month = month;
            _year = year;
            _needToRememberCard = needToRememberCard;
            // Kind and amount are copied now, so changes to the model after construction do not
            // reach this payment.
            _type = Engine.Instance.PaymentProcessingModel.Type;
            _purchaseAmount = Engine.Instance.PaymentProcessingModel.Amount;
        }

        public override void ExecuteTask()
        {
            var request = new PaymentIntentRequest
            {
                ClientLogin = Engine.Instance.Model.ClientId,
                PublicClientId = Engine.Instance.Model.PublicId,
                PurchaseAmount = _purchaseAmount
            };

            // The fee is set only when the model shows a commission; it is also passed on to the
            // gate branch below.
            if (Engine.Instance.PaymentProcessingModel.NeedToShowComission())
            {
                request.Fee = Engine.Instance.PaymentProcessingModel.GetCommissionOnlyAmount();
            }

            if (_card != null)
            {
                request.BankCardId = _card.BankCardId;
            }

            switch (_type)
            {
                case PaymentProcessType.VeraRegister:
					request.HandlerType = "VERA_REGISTER";
                    break;
                case PaymentProcessType.Donation:
					request.HandlerType = "DONATION";
                    request.Handler = new DonationHandler
                    {
						PurchaseAmount = _purchaseAmount,
						PaymentSource = "BANK_CARD",
						PaymentPurposeId = Engine.Instance.PaymentProcessingModel.DonationId,
                    };
                    break;
                case PaymentProcessType.BuyCertificate:
				request.HandlerType = "BUY_CERTIFICATE";
					request.Handler = new GiftCertificateHandler{
						CertificateId = Engine.Instance.PaymentProcessingModel.CertificateId,
						CertificateImageId = Engine.Instance.PaymentProcessingModel.CertificateImageId,
						CertificateEmail = Engine.Instance.PaymentProcessingModel.Email
                    };
                    break;
                case PaymentProcessType.PublicUtilities:
					request.HandlerType = "PUBLIC_UTILITIES";
                    request.Handler =  new PublicUtilitiesHandler
                    {
                        PersonalAccount = Engine.Instance.PaymentProcessingModel.Bill.BillNumber,
                        PurchaseAmount = _purchaseAmount,
                        TechName = Engine.Instance.PaymentProcessingModel.Bill.TechName
                    };
                    break;
                case PaymentProcessType.NvServiceOrder:
					request.HandlerType = "NV_SERVICE_ORDER";
                    request.Handler = new NvServiceOrderHandler
                    {
                        OrderId = Engine.Instance.PaymentProcessingModel.DeliveryOrderId,
                        PurchaseAmount = _purchaseAmount
                    };
                    break;
                case PaymentProcessType.DeliveryOrder:
					request.HandlerType = "DELIVERY_ORDER";
                    request.Handler = new DeliveryOrderHandler{
                        OrderId = Engine.Instance.PaymentProcessingModel.DeliveryOrderId,
                        PurchaseAmount = _purchaseAmount
                    };
                    break;
                // All six kinds have cases above, so this is reached only by a value outside the
                // enum.
                default:
                    LpLogger.LOG_E("Unsupported payment type");
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    ApplicationMessage.CreateOkMessage
                        (MessageLogicType.PaymentProcessStatusCodeError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR);
                    return;
            }

            var req = request.Generate();
            // The exception leaves ExecuteTask; nothing in this method catches it.
            if (req == null)
            {
                throw new LpNoResponseException();
            }

            var responseString = PPServerRequester.SendPostRequest(req, "payment-intent", "result").Result;
            // An empty or whitespace reply counts as no reply: the user sees a server error and
            // nothing is stored.
            if (string.IsNullOrWhiteSpace(responseString))
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage
                    (MessageLogicType.PaymentProcessStatusCodeError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR);
                return;

            }

            var response = new PaymentIntentResponse(responseString);
            LpLogger.LOG_I("Got " + response.Status + " from PPS");

            // Only these two statuses go on; any other is sent to analytics and just hides the
            // indicator, with no message to the user.
            if (response.Status == PaymentIntentResponse.PaymentIntentStatus.Succeeded || response.Status == PaymentIntentResponse.PaymentIntentStatus.InProgress)
            {
                // PaymentId must be in the model before any GetPaymentStatusTask is created,
                // because that task copies it in its constructor.
                Engine.Instance.PaymentProcessingModel.PaymentId = response.PaymentId;
                Engine.Instance.PaymentProcessingModel.OrderId = response.OrderId;
                Engine.Instance.PaymentProcessingModel.PaymentId = response.PaymentId;

                // A gate other than these two does nothing further.
                switch (Engine.Instance.PaymentProcessingModel.PaymentGate)
                {
                    case PaymentProcessingModel.Gate.Best2Pay:
                        ProceedWithBest2Pay(response, request.PurchaseAmount, request.Fee);
                        break;
                    case PaymentProcessingModel.Gate.YandexMoney:
                        ProceedWithYandexMoney(response, request.PurchaseAmount, request.Fee);
                        break;
                }
               
            }
            else
            {
                Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("PaymentIntentResponse: " + response.Status);
                LpBackend.Instance.Frontend.HideLoadingIndicator();
            }
        }

        private void ProceedWithYandexMoney(PaymentIntentResponse response, decimal amount, decimal fee)
        {
            // A saved card that needs no 3DS opens no page: the task goes straight to polling
            // status, with the remember flag forced on.
            if (_card != null && _card.KnownCard && !_card.Need3DS)
            {
                LpLogger.LOG_I("Will pay with known card with no 3ds");
				Engine.ScheduleTaskImmediately(new GetPaymentStatusTask(true));
				return;
            }

            var testUrl = "https://m.demomoney.yandex.ru/cashdesk/2.0/";
            var releaseUrl = "https://m.money.yandex.ru/cashdesk/2.0/";
			// The release cashdesk is used only when the stored server URL maps to the release
			// server; any other server gets the demo cashdesk.
			var url = (Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl) == Server.RELEASE_SERVER ? releaseUrl : testUrl) + "?scid={0}&shopId={1}&sum={2}&customerNumber={3}&paymentType={4}&orderNumber={5}&rebillingOn=true";
			LpBackend.Instance.Frontend.HideLoadingIndicator();
			// The amount is formatted with F under en-US, giving two decimals and a dot, so 1234.5
			// becomes 1234.50. The empty first argument means no HTML is passed, only the URL.
			LpBackend.Instance.Frontend.OpenPaymentProcessingWebPage("", _needToRememberCard, string.Format(url,
				response.Scid, response.ShopId, amount.ToString("F", new CultureInfo("en-US")), response.CustomerNumber, response.PaymentType, response.OrderNumber));
        }

        private void ProceedWithBest2Pay(PaymentIntentResponse response, decimal amount, decimal fee)
        {
            if (_card != null && _card.KnownCard && !_card.Need3DS)
            {
                LpLogger.LOG_I("Will pay with known card with no 3ds");
                Engine.ScheduleTaskImmediately(new GetPaymentStatusTask(true));
                return;
            }
			
            string result = "";
            // After the guard above only two cases remain, a new or unsaved card or a saved card
            // needing 3DS, so one of these branches always assigns result.
            if (_card == null || !_card.KnownCard)
            {
                LpLogger.LOG_I("Will pay with unknown card");
                // Spaces are removed from the card number, so 1234 5678 becomes 12345678, and a
                // missing name is sent as CARDHOLDER; _pan must not be null here.
                result = B2PServerRequester.DoRequestWithUnknownCard(response.SectorId, response.OrderId, amount, fee, response.CurrencyId,
                    response.Signature, _cvv, _pan.Replace(" ", ""), _name ?? "CARDHOLDER", _month, _year).Result;
            }
            else if (_card.Need3DS)
            {
                LpLogger.LOG_I("Will pay with known card with 3ds");
                // A saved card that needs 3DS sends its token plus the entered CVV instead of full
                // card details.
                result = B2PServerRequester.DoRequestWith3DSCard(response.SectorId, response.OrderId, amount, fee,
                    response.CurrencyId, response.Signature, _cvv, _card.Token).Result;
            }

            // SUCCESS goes on to polling, ERROR_STATUS_CODE and null show an error, and any other
            // string is taken as HTML for the payment web page.
            switch (result)
            {
                case "SUCCESS":
                    LpLogger.LOG_I("Got result from B2P server: OK");
                    // Here the remember flag is the user's choice, unlike the shortcut above,
                    // which always passes true.
                    Engine.ScheduleTaskImmediately(new GetPaymentStatusTask(_needToRememberCard));
                    break;
                case "ERROR_STATUS_CODE":
                    LpLogger.LOG_W("Got result from B2P server: ErrorStatusCode");
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    ApplicationMessage.CreateOkMessage
                        (MessageLogicType.PaymentProcessStatusCodeError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR);
                    // Replaces the shared payment model with a new one built for the same kind,
                    // discarding this attempt's model object.
                    Engine.Instance.PaymentProcessingModel = new PaymentProcessingModel(_type); // reset model
                    Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("Got ErrorStatusCode result from B2P server");
                    break;
                case null:
                    // Same cleanup as the status-code error, but the message is sent as a network
                    // error.
                    LpLogger.LOG_W("Got null result from B2P server:" );
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    ApplicationMessage.CreateOkMessage
                        (MessageLogicType.PaymentProcessNetworkError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR);
                    Engine.Instance.PaymentProcessingModel = new PaymentProcessingModel(_type); // reset model
                    Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("Got null result from B2P server");
                    break;
                default:
                    LpLogger.LOG_I("Got result from B2P server: HTML to open");
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    LpBackend.Instance.Frontend.OpenPaymentProcessingWebPage(result, _needToRememberCard);
                    break;
            }
        }
    }
}
