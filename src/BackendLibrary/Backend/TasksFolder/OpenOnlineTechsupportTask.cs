/*
 * Requests a personal URL token of type "client-account" and opens the URL from the reply. Any
 * exception during request, reply or opening falls back to the tech support screen.
 */
#region using
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
	public class OpenOnlineTechsupportTask : Task
    {
        public OpenOnlineTechsupportTask() :
	        base("OpenOnlineTechsupportTask", false)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                // The token type is fixed for this task, unlike OpenUrlWithTokenTask.
                GetPersonalUrlTokenRequest dummyRequest = new GetPersonalUrlTokenRequest("client-account");
                string requestObj = dummyRequest.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(requestObj))
                {
                    throw new LpEmptyRequestException();
                }

                var serverResponse = 
                    ServerRequester.SendPostRequest(requestObj, "get-personal-url-token", 1).Result;
                if (string.IsNullOrWhiteSpace(serverResponse))
                {
                    throw new LpNoResponseException();
                }

                var resp = new GetPersonalUrlTokenResponse(serverResponse);
                // ApplyResponse runs inside the try, so a failure while opening the URL also
                // reaches the fallback.
                ApplyResponse(resp);
            }
            catch
            {
                DefaultFailContinuationAction();
            }
        }

        private void ApplyResponse(GetPersonalUrlTokenResponse response)
        {
			LpBackend.Instance.Frontend.HideLoadingIndicator();
            // The reply's Url is opened as given, with no token substitution, unlike
            // OpenUrlWithTokenTask.
            LpBackend.Instance.Frontend.OpenUrl(response.Url, false, false);
		}

		/// <summary>
		/// Public, so other code can show the same fallback.
		/// </summary>
		public void DefaultFailContinuationAction() 
		{
			LpBackend.Instance.Frontend.HideLoadingIndicator ();
			LpBackend.Instance.Frontend.ShowTechsupportScreen ();
		}
    }
}
