/*
 * Sends the user's answers from a FormCard to the server's "submit-form" endpoint and shows the
 * server's reply. The reply is applied under Model.Lock, followed by an immediate model save
 * whatever the outcome. On success the OK message returns the user to the main screen when
 * dismissed, and ScheduleUberSync is called. On failure the message only shows the text and leaves
 * the current screen in place.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SendFormCardAnswersTask : Task
    {
        private readonly FormCard _formCard;

        public SendFormCardAnswersTask(FormCard formCard) : base("SendFormCardAnswersTask", false)
        {
            _formCard = formCard;
        }

        public override void ExecuteTask()
        {
            var request = new SubmitFormRequest(_formCard);

            var requestData = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestData))
                throw new LpEmptyRequestException();

            var serverResponseString = ServerRequester.SendPostRequest(requestData, "submit-form").Result;
            if (string.IsNullOrWhiteSpace(serverResponseString))
                throw new LpNoResponseException();

            var response = new SubmitFormResponse(serverResponseString);
            lock (ModelFolder.Model.Lock)
            {
                ApplyResponseToModel(response);
                Engine.ScheduleSaveModelImmediately();
            }
        }

        private void ApplyResponseToModel(SubmitFormResponse response)
        {
            if (response.Success)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.SubmitFormResult, response.ResultText, () => LpBackend.Instance.Frontend.ShowMainScreen());
                // Scheduled only on success, after the message has been created.
                Engine.ScheduleUberSync();
            }
            else
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.SubmitFormResult, response.ResultText);
            }
        }
    }
}
