/*
 * Sends the user's question answers to a separate user-data server when the model flags them as
 * pending, then passes them on to the regular sync. The request goes to "send-user-data" at the
 * model's UserDataServerAddress. On any parsed reply, ApplyResponseToModel clears the pending
 * flag, marks the data for sending in sync and schedules a sync. Every exception is logged as a
 * warning instead of propagating, and the optional continuation runs after every outcome.
 */
using System;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SendUserDataTask : Task
    {
        private readonly Action _continuationAction;

        public SendUserDataTask(Action continuationAction = null) : base("SendUserDataTask", false)
        {
            _continuationAction = continuationAction;
        }

        public override void ExecuteTask()
        {
            try
            {
                if (!Engine.Instance.Model.NeedToSendUserDataOnPisServer)
                {
                    return;
                }
                if (Engine.Instance.Model.PartnerInfo == null)
                {
                    return;
                }
                // Skips the send when no question has an answer. With zero questions the test is 0
                // == 0, so that case also returns.
                int emptyAnswerCount = Engine.Instance.Model.PartnerInfo.Questions.Count(q => !q.HasAnswer());
                if (emptyAnswerCount == Engine.Instance.Model.PartnerInfo.Questions.Count)
                {
                    return;
                }
                var request = new Network.Requests.SendUserDataRequest();

                var requestData = request.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(requestData))
                    throw new LpEmptyRequestException();

                var serverResponseString = ServerRequester.SendPostRequest(requestData, "send-user-data", 1, Engine.Instance.Model.UserDataServerAddress).Result;
                if (string.IsNullOrWhiteSpace(serverResponseString))
                    throw new LpNoResponseException();

                var serverResponse = new SendUserDataResponse(serverResponseString);

                ApplyResponseToModel(serverResponse);
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Cannot send user data because of exception: " + e.Message);
            }
            finally
            {
                // Runs in finally, so the continuation fires after early returns and caught
                // exceptions as well as after a completed send.
                if (_continuationAction != null)
                {
                    _continuationAction();
                }
            }
        }

        private void ApplyResponseToModel(SendUserDataResponse response)
        {
            if (!response.Result)
            {
                LpLogger.LOG_W("Server does not accept user data");
            }
            // The pending flag is cleared even when the server rejects the data; a rejection is
            // only logged.
            Engine.Instance.Model.NeedToSendUserDataOnPisServer = false;
            Engine.Instance.Model.NeedToSendUserDataInSync = true;
            Engine.ScheduleSync();
        }
    }
}
