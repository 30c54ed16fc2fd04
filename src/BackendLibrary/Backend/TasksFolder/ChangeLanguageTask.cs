/*
 * Posts a change-language request, once or up to 3 times for a necessary task, and parses the
 * reply. An empty request or empty reply throws; when the dispatcher reports no available thread
 * after the blocking send, the task returns quietly. Runs that are not necessary then call
 * FailEventsHandler.OnChangeLanguageOnInfoScreen.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.TasksFolder
{
    public class ChangeLanguageTask:Task
    {
        public ChangeLanguageTask(bool isNecessaryTask) : base("ChangeLanguageTask", isNecessaryTask)
        {
        }

        public override void ExecuteTask()
        {
            ChangeLanguageRequest request = new ChangeLanguageRequest();
            string changeLanguageMessage = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(changeLanguageMessage))
            {
                throw new LpEmptyRequestException();
            }

            int numberOfAttemps = IsNecessaryTask ? 3 : 1;
            string changeLanguageResponse = ServerRequester.SendPostRequest(changeLanguageMessage, "change-language", numberOfAttemps).Result;
            // This check comes only after the send returns, so the request may already have
            // reached the server when its reply is ignored.
            if (!TaskDispatcher.Instance().IsThreadAvailable())
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(changeLanguageResponse))
            {
                throw new LpNoResponseException();
            }

            ChangeLanguageResponse response = new ChangeLanguageResponse(changeLanguageResponse);
            if (!IsNecessaryTask)
            {
                FailEventsHandler.OnChangeLanguageOnInfoScreen();
            }
        }

    }
}
