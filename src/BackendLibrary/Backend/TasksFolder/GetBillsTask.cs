/*
 * Runs the get-bills round trip for one card: it builds the request, posts it and blocks for the
 * reply, stores the parsed Billing in the engine and shows the bills list. Empty request or reply
 * text raises an exception; whatever happens, the finally block hides the loading indicator, and
 * exceptions still reach the caller.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.TasksFolder
{
    /// <summary>
    /// Loads the bills of a bill payment card into the engine and opens the bills list.
    /// </summary>
    public class GetBillsTask : Task
    {
        private readonly int _cardId;

        public GetBillsTask(int cardId) : base("GetBillsTask", false)
        {
            _cardId = cardId;
        }

        public override void ExecuteTask()
        {
            try
            {
                var requestData = new GetBillsRequest(_cardId).GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(requestData))
                    throw new LpEmptyRequestException();

                // Reading .Result blocks this thread until the post completes; a failed post
                // surfaces as an AggregateException.
                var serverResponseString = ServerRequester.SendPostRequest(requestData, "get-bills").Result;
                if (string.IsNullOrWhiteSpace(serverResponseString))
                    throw new LpNoResponseException();

                var response = new GetBillsResponse(serverResponseString);
                Engine.Instance.Billing = response.Billing;
                LpBackend.Instance.Frontend.ShowBillingsListScreen();
            }
            finally
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
            }
        }
    }
}
