/*
 * Asks the server to change the city, then stores the returned public and client ids in the model
 * and persists the client id. The request is posted once, or up to 3 times for a necessary task.
 * An empty request or empty reply throws, while a dispatcher that reports no available thread
 * after the wait causes the reply to be dropped silently. Runs that are not necessary finish by
 * calling FailEventsHandler.OnChangeCityOnInfoScreen.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class ChangeCityTask : Task
    {
        public ChangeCityTask(bool isNecessaryTask) : base("ChangeCityTask", isNecessaryTask)
        {

        }
        public override void ExecuteTask()
        {
            ChangeCityRequest request = new ChangeCityRequest();
            string changeCityMessage = request.GenerateRequestAndCatchExceptions();

            if (string.IsNullOrWhiteSpace(changeCityMessage))
            {
                throw new LpEmptyRequestException();
            }

            int numberOfAttemps = IsNecessaryTask ? 3 : 1;
            string changeCityMessageResponse = ServerRequester.SendPostRequest(changeCityMessage, "change-city", numberOfAttemps).Result;
            if (!TaskDispatcher.Instance().IsThreadAvailable())
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(changeCityMessageResponse))
            {
                throw new LpNoResponseException();
            }

            ChangeCityResponse response = new ChangeCityResponse(changeCityMessageResponse);
            // Both ids are written under Model.Lock, so code that takes the same lock sees them
            // change together.
            lock (Model.Lock)
            {
                ApplyResponseToModel(response);
            }
            if (!IsNecessaryTask)
            {
                FailEventsHandler.OnChangeCityOnInfoScreen();
            }
        }

        private void ApplyResponseToModel(ChangeCityResponse response)
        {
            Engine.Instance.Model.PublicId = response.PublicId;
            Engine.Instance.Model.ClientId = response.ClientId;
            ModelCache.SaveClientId();
        }
    }
}
