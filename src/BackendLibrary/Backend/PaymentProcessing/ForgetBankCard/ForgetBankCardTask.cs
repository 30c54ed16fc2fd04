/*
 * Asks the payment processing server to forget a saved bank card and updates the local list on
 * success. The request is generated from the card and posted synchronously, and a null reply
 * throws LpNoResponseException. After the loading indicator is hidden, a Succeeded or InProgress
 * status removes the card from the engine's list and refreshes the screen, while other statuses
 * show the server message.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.Backend.PaymentProcessing.ForgetBankCard
{
    public class ForgetBankCardTask : Task, IPaymentProcessingTask
    {
        private readonly BankCard _card;

        public ForgetBankCardTask(BankCard card) : base("ForgetBankCardTask", false)
        {
            _card = card;
        }

        public override void ExecuteTask()
        {
            var request = new ForgetBankCardRequest();
            var response = PPServerRequester.SendPostRequest(request.Generate(_card), "forget-bank-card", "result").Result;
            if(response == null)
                throw new LpNoResponseException();
            var realResponse = new ForgetBankCardResponse(response);
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            // An in-progress removal is treated like a finished one, so the card disappears
            // locally at once.
            if (realResponse.Status == ForgetBankCardResponse.ForgetBankCardStatus.Succeeded || realResponse.Status == ForgetBankCardResponse.ForgetBankCardStatus.InProgress)
            {
                Engine.Instance.PaymentProcessingModel.BankCards.Remove(_card);
                LpBackend.Instance.Frontend.UpdateBankCardsListScreen();
            }
            else
                ApplicationMessage.CreateOkMessage(MessageLogicType.ForgetBankCardFailed, realResponse.Message, null);
        }
    }
}
