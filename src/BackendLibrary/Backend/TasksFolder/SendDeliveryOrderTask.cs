/*
 * Submits the current delivery order to the server and acts on whether it was accepted.
 * ExecuteTask posts an AddDeliveryOrderRequest to "add-delivery-order". Then, under Model.Lock, it
 * applies the reply, hides the loading indicator and schedules an immediate model save, in that
 * order. An accepted order paid by in-app bank card starts card payment: a PaymentProcessingModel
 * is built and GetBoundBankCardsTask is queued. An accepted order with any other payment option
 * goes to LpBackend.OnDeliveryOrderAccepted, and a rejected order shows the server's text in an OK
 * message.
 */
using System;
using System.Globalization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder.Cards;
using static BackendLibrary.Backend.ModelFolder.Menu;
using BackendLibrary.Backend.PaymentProcessing;
using BackendLibrary.Backend.PaymentProcessing.GetBoundBankCards;
using static BackendLibrary.Backend.PaymentProcessing.PaymentIntent.PaymentIntentTask;
using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SendDeliveryOrderTask : Task
    {
        public SendDeliveryOrderTask() : base("SendDeliveryOrderTask", false)
        {
        }

        public override void ExecuteTask()
        {
            var request = new Network.Requests.AddDeliveryOrderRequest();

            var requestData = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestData))
                throw new LpEmptyRequestException();

            var serverResponseString = ServerRequester.SendPostRequest(requestData, "add-delivery-order").Result;
            if (string.IsNullOrWhiteSpace(serverResponseString))
                throw new LpNoResponseException();

            var response = new Network.Responses.AddDeliveryOrderResponse(serverResponseString);
            // The indicator is hidden and the save is scheduled after the reply is applied, so
            // both happen whichever branch ApplyResponseToModel takes.
            lock (ModelFolder.Model.Lock)
            {
                ApplyResponseToModel(response);
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                Engine.ScheduleSaveModelImmediately();
            }
        }

        private void ApplyResponseToModel(Network.Responses.AddDeliveryOrderResponse response)
        {
            if (response.Accepted)
            {
                if (Engine.Instance.Model.Menu.SelectedPaymentOption == PaymentOptionType.BankCardApp)
                {
                    var paymentProcessType = PaymentProcessType.DeliveryOrder;
                    // Amount is the order total (a pick-up pays no delivery price) passed through
                    // IncreaseCurrencyRanc with the partner multiplier. Invariant culture keeps any
                    // text-to-decimal conversion independent of the device locale.
                    Engine.Instance.PaymentProcessingModel = new PaymentProcessingModel(paymentProcessType)
                    {
                        Amount = Convert.ToDecimal(
                            PurchaseAmount.IncreaseCurrencyRanc(Engine.Instance.Model.Menu.Type == DeliveryType.PickUp
                                ? Engine.Instance.Model.Menu.SubtotalPrice() : Engine.Instance.Model.Menu.TotalPrice(), Engine.Instance.Model.PartnerInfo.Multiplier),
                            CultureInfo.InvariantCulture),
                        DeliveryOrderId = response.OrderId
                    };
                    // Queued only after PaymentProcessingModel has been assigned, and with the
                    // same DeliveryOrder process type the model was built with.
                    Engine.ScheduleTaskImmediately(new GetBoundBankCardsTask(paymentProcessType));
                }
                else
                {
                    LpBackend.Instance.OnDeliveryOrderAccepted(response.ResultText);
                }
            }
            else
            {
                // A rejected order changes nothing in the model; only the server's ResultText
                // reaches the user.
                ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryCheckoutResult, response.ResultText);
            }
        }
    }
}
