/*
 * Fetches a payment token from the server, passes it through Crypto.GetBest2PayEncryptedToken, and
 * opens the caller's URL with the result appended as a token query parameter. ExecuteTask builds
 * and sends the request, failing with an exception on an empty request or reply.
 * ApplyResponseToModel then hands the URL to the frontend and hides the loading indicator.
 */
#region using
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.Utils;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
    public class GetBest2PayTokenTask : Task
    {
		private readonly string _url;
		/// <summary>
		/// Forwarded unchanged to Frontend.OpenUrl to choose how the page is opened.
		/// </summary>
		private bool _openInFullBrowser;

		public GetBest2PayTokenTask(string url, bool openInFullBrowser) :
			base("GetBest2PayTokenTask", false)
        {
			_url = url;
			_openInFullBrowser = openInFullBrowser;
        }

        public override void ExecuteTask()
        {
			// The request takes no arguments, so every run sends the same request body.
			GetBest2PayTokenRequest dummyRequest = new GetBest2PayTokenRequest();
			string requestObj = dummyRequest.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestObj))
            {
                throw new LpEmptyRequestException();
            }

			// Makes a single attempt, and .Result blocks this task's thread until the reply
			// arrives.
			var serverResponse = ServerRequester
				.SendPostRequest(requestObj, "get-best2pay-token", 1, null, false).Result;
            if (string.IsNullOrWhiteSpace(serverResponse))
            {
                throw new LpNoResponseException();
            }

			var resp = new GetBest2PayTokenResponse(serverResponse);
            lock (Model.Lock)
            {
				ApplyResponseToModel(resp);
            }
        }

		/// <summary>
		/// Runs under Model.Lock but reads no model state; it uses only the response token and the
		/// two constructor fields.
		/// </summary>
		private void ApplyResponseToModel(GetBest2PayTokenResponse response) {

			string sessionDataBase64 = Crypto.GetBest2PayEncryptedToken (response.Token);
			// The token is joined with "&", so _url must already carry a query string; for
			// example, "pay?order=7" becomes "pay?order=7&token=<encrypted>".
			LpBackend.Instance.Frontend.OpenUrl (_url + "&token=" + sessionDataBase64, _openInFullBrowser, false);
			LpBackend.Instance.Frontend.HideLoadingIndicator ();
		}
    }
}
