/*
 * Polls the payment server until a payment started earlier reaches a final state, then shows the
 * result. The payment id is copied from the shared payment model when the task is built, so the
 * model must already hold it. ExecuteTask builds the request string once, and every poll resends
 * it unchanged. GetPaymentResultFromServer handles one reply: success, refusal and error end on a
 * status screen. An in-progress reply sleeps and calls the method again until about 100 seconds
 * have passed since ExecuteTask began. A missing reply shows an error message that navigates back
 * two screens.
 */
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.PaymentProcessing.PaymentIntent;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using System.Threading;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus
{
    public class GetPaymentStatusTask : Task, IPaymentProcessingTask
    {
        private readonly bool _needToRememberCard;
        private readonly int _paymentId;
        /// <summary>
        /// Set at the start of ExecuteTask, in milliseconds, and compared against on every
        /// in-progress reply.
        /// </summary>
        private long _startTimestamp;

        public GetPaymentStatusTask(bool needToRememberCard) : base("GetPaymentStatusTask", false)
        {
            _needToRememberCard = needToRememberCard;
            // Read here rather than in ExecuteTask, so later changes to the model's PaymentId do
            // not affect this task.
            _paymentId = Engine.Instance.PaymentProcessingModel.PaymentId;
        }

        public override void ExecuteTask()
        {
            _startTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            var request = new GetPaymentStatusRequest
            {
                ClientLogin = Engine.Instance.Model.ClientId,
                PublicClientId = Engine.Instance.Model.PublicId,
                PaymentId = _paymentId,
                RememberBankCard = _needToRememberCard,
            };
            var reqString = request.Generate();
            // .Result blocks until the first reply arrives; a null reply is handled inside
            // GetPaymentResultFromServer.
            var responseString = PPServerRequester.SendPostRequest(reqString, "get-payment-status", "result").Result;
            GetPaymentResultFromServer(responseString, reqString);
        }

        /// <summary>
        /// Handles one reply. For in-progress it polls again by calling itself, so each extra poll
        /// adds one stack frame.
        /// </summary>
        private void GetPaymentResultFromServer(string responseString, string request)
        {
            if (responseString != null)
            {
                var response = new GetPaymentStatusResponse(responseString);
                switch (response.Status)
                {
                    case GetPaymentStatusResponse.GetPaymentResponseStatus.Succeeded:
                        Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_SUCCESSFUL_PAYMENT();
                        LpLogger.LOG_I("Got success result in GetPaymentResultFromServer");
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                        // Only delivery and service orders reset the selected payment option to
                        // default and empty the delivery cart; other kinds leave the menu as it
                        // was.
                        if (Engine.Instance.PaymentProcessingModel.Type == PaymentIntentTask.PaymentProcessType.DeliveryOrder || Engine.Instance.PaymentProcessingModel.Type == PaymentIntentTask.PaymentProcessType.NvServiceOrder)
                        {
                            Engine.Instance.Model.Menu.SelectedPaymentOption = Menu.PaymentOptionType.Default;
                            Engine.Instance.Model.Menu.SetDeliveryCartEmpty();
                        }
                        // On success, dismissing the status screen leads to the main screen;
                        // refusal and error below go back two screens instead.
                        LpBackend.Instance.Frontend.ShowPaymentStatusScreen(response.Message, (LpBackend.Instance.Frontend.ShowMainScreen) , true);
                        break;
                    case GetPaymentStatusResponse.GetPaymentResponseStatus.NotAllowed:
                        Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("GetPaymentStatusResponse error: " + response.Status);
                        LpLogger.LOG_W("Got error result in GetPaymentResultFromServer: " + response.Status);
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                        LpBackend.Instance.Frontend.ShowPaymentStatusScreen(response.Message, (LpBackend.Instance.Frontend.NavigateBackTwoScreens), false);
                        break;
                    case GetPaymentStatusResponse.GetPaymentResponseStatus.Error:
                        Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("GetPaymentStatusResponse error: " + response.Status);
                        LpLogger.LOG_W("Got error result in GetPaymentResultFromServer: " + response.Status);
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                        LpBackend.Instance.Frontend.ShowPaymentStatusScreen(response.Message, (LpBackend.Instance.Frontend.NavigateBackTwoScreens), false);
                        break;
                    case GetPaymentStatusResponse.GetPaymentResponseStatus.InProgress:
                        // Elapsed time is compared with 100000 ms. Example: a reply 3000 ms after
                        // start is under the limit, so the task sleeps 5000 ms and resends. Since
                        // every round sleeps 5 s, the limit is passed after at most about twenty
                        // polls.
                        if (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - _startTimestamp < 100000)
                        {
                            // Sleep blocks this task's thread for the full five seconds between
                            // polls.
                            Thread.Sleep(5000);
                            responseString = PPServerRequester.SendPostRequest(request, "get-payment-status", "result").Result;
                            GetPaymentResultFromServer(responseString, request);
                        }
                        else
                        {
                            Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("Got timeout error result in GetPaymentResultFromServer");
                            LpLogger.LOG_W("Got timeout error result in GetPaymentResultFromServer");
                            LpBackend.Instance.Frontend.HideLoadingIndicator();
                            LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                            // On timeout the server's message is not used; the screen shows a
                            // fixed bank-error text.
                            LpBackend.Instance.Frontend.ShowPaymentStatusScreen(I18N.PAYMENT_PROCESS_FAILED_BANK_ERROR, (LpBackend.Instance.Frontend.NavigateBackTwoScreens), false);
                        }
                        break;
                }
            }
            else
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                LpBackend.Instance.Frontend.HidePaymentLoadingIndicator();
                // Null covers both the first reply and any later poll, since each poll's reply
                // comes back through this branch.
                ApplicationMessage.CreateOkMessage
                    (MessageLogicType.PaymentIntentStatusError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR, () =>
                    {
                        LpBackend.Instance.Frontend.NavigateBackTwoScreens();
                    });
            }
        }
    }
}
