/*
 * Fetches the client's saved bank cards, then opens the payment start screen for the current
 * payment kind. ExecuteTask sends the body built by GetBoundBankCardsRequest, blocks on the reply,
 * parses it with GetBoundBankCardsResponse and stores the list in the shared payment model, where
 * later payment steps read it. The start screen's amount, editable flag and title come from that
 * model and the engine model, chosen by the payment kind given to the constructor. Any failure on
 * the way, including a missing reply, is logged and turned into a network error message.
 */
using System;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.PaymentProcessing.PaymentIntent;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.PaymentProcessing.GetBoundBankCards
{
    public class GetBoundBankCardsTask : Task, IPaymentProcessingTask
    {
        private readonly PaymentIntentTask.PaymentProcessType _paymentType;

        public GetBoundBankCardsTask(PaymentIntentTask.PaymentProcessType paymentType) : base("GetBoundBankCardsTask", false)
        {
            _paymentType = paymentType;
        }

        public override void ExecuteTask()
        {
            try
            {
                var request = new GetBoundBankCardsRequest();
                // .Result blocks this task's thread until the request finishes.
                var responseString = PPServerRequester.SendPostRequest(request.Generate(), "get-bound-bank-cards", "bound-bank-cards").Result;
                if (responseString == null)
                {
                    // Thrown into the catch below, so a missing reply ends in the same error
                    // message as any other failure.
                    throw new LpNoResponseException();
                }
                var response = new GetBoundBankCardsResponse(responseString);
                Engine.Instance.PaymentProcessingModel.BankCards = response.BankCards;

                LpBackend.Instance.Frontend.HideLoadingIndicator();

                // VeraRegister has no case, so for it the indicator is hidden and no start screen
                // opens.
                switch (_paymentType)
                {
                    case PaymentIntentTask.PaymentProcessType.NvServiceOrder:
                        LpBackend.Instance.Frontend.ShowPaymentStartScreen(Engine.Instance.PaymentProcessingModel.Amount, false, Engine.Instance.Model.Menu.Header);
                        break;
                    case PaymentIntentTask.PaymentProcessType.Donation:
                        LpBackend.Instance.Frontend.ShowPaymentStartScreen(Engine.Instance.PaymentProcessingModel.Amount, true, Engine.Instance.PaymentProcessingModel.MakePaymentCard.PreviewText);
                        break;
                    case PaymentIntentTask.PaymentProcessType.BuyCertificate:
                        // If no certificate matches the chosen id, FirstOrDefault gives null and
                        // reading Name throws, which the catch below turns into the error message.
                        var certModel = Engine.Instance.Model.GiftCertificateItems.FirstOrDefault(item => item.Id == Engine.Instance.PaymentProcessingModel.CertificateId);
                        LpBackend.Instance.Frontend.ShowPaymentStartScreen(Engine.Instance.PaymentProcessingModel.Amount, false, certModel.Name);
                        break;
                    case PaymentIntentTask.PaymentProcessType.PublicUtilities:
                        LpBackend.Instance.Frontend.ShowPaymentStartScreen(Engine.Instance.PaymentProcessingModel.Amount, Engine.Instance.PaymentProcessingModel.Bill.Editable, Engine.Instance.PaymentProcessingModel.Bill.Name);
                        break;
                    case PaymentIntentTask.PaymentProcessType.DeliveryOrder:
                        LpBackend.Instance.Frontend.ShowPaymentStartScreen(Engine.Instance.PaymentProcessingModel.Amount, false, I18N.DELIVERY_ORDER_PAYMENT);
                        break;
                }
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Cannot get bank cards from server", e);
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage
                        (MessageLogicType.PaymentProcessNetworkError, I18N.PAYMENT_ERROR_SERVER_ERROR);
            }
        }
    }
}
