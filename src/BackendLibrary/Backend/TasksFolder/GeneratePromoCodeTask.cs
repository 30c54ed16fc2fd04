/*
 * Asks the server for an invite-friend promo code, stores it in the model with its expiration
 * timestamp, and schedules an immediate save. The request is posted a single time, and an empty
 * request or empty reply throws. The finally block hides the loading indicator on success and
 * failure alike, before any exception leaves the task.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class GeneratePromoCodeTask : Task
    {
        public GeneratePromoCodeTask() : base("GeneratePromoCodeTask", false)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                GenerateInviteFriendPromoCodeRequest request = new GenerateInviteFriendPromoCodeRequest();
                string generatePromoCodeMessage = request.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(generatePromoCodeMessage))
                {
                    throw new LpEmptyRequestException();
                }

                // Fixed at one attempt, unlike the tasks that retry up to 3 times when necessary.
                int numberOfAttemps = 1;
                string generatePromoCodeResponseString =
                        ServerRequester.SendPostRequest(generatePromoCodeMessage, "generate-invite-friend-promo-code", numberOfAttemps)
                                       .Result;

                if (string.IsNullOrWhiteSpace(generatePromoCodeResponseString))
                {
                    throw new LpNoResponseException();
                }

                GenerateInviteFriendPromoCodeResponse response = new GenerateInviteFriendPromoCodeResponse(generatePromoCodeResponseString);
                // The save is scheduled while Model.Lock is still held, right after the new code
                // is set.
                lock (Model.Lock)
                {
                    ApplyResponseToModel(response);
                    Engine.ScheduleSaveModelImmediately();
                }

            }
            finally
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
            }
        }

        private void ApplyResponseToModel(GenerateInviteFriendPromoCodeResponse response)
        {
            // Replaces any previous code object as a whole rather than updating it.
            Engine.Instance.Model.InviteFriendPromoCode = new InviteFriendPromoCode(response.Code, response.ExpirationTimestamp);
        }
    }
}
