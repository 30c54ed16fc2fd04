/*
 * Requests a personal URL token of the chosen type, puts the token into the URL template and opens
 * the result through the backend. Any exception along the way hides the loading indicator and
 * shows the "function unavailable" message.
 */
#region using
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
    public class OpenUrlWithTokenTask : Task
    {
		bool _openInFullBrowser;
		string _tokenType;
		/// <summary>
		/// A string.Format template: the token replaces {0}.
		/// </summary>
		string _url;
		/// <summary>
		/// The browser choice defaults to false, so callers can omit it.
		/// </summary>
		public OpenUrlWithTokenTask(string tokenType, string url, bool openInFullBrowser = false) : 
		base("OpenUrlWithTokenTask", false)
        {
			_tokenType = tokenType;
			_url = url;
			_openInFullBrowser = openInFullBrowser;
        }

        public override void ExecuteTask()
        {
			try
			{
				GetPersonalUrlTokenRequest dummyRequest = new GetPersonalUrlTokenRequest(_tokenType);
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
				// ApplyResponse runs inside the try, so formatting or opening errors also reach
				// the fallback.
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
			// For example, "page?t={0}" with token "abc" gives "page?t=abc"; a malformed brace in
			// the template makes string.Format throw, which leads to the fail message.
			string url = string.Format(_url, response.Token);

			LpBackend.Instance.OpenUrl(url, _openInFullBrowser, true, null);
		}

		/// <summary>
		/// Public, so other code can show the same fallback message.
		/// </summary>
		public void DefaultFailContinuationAction() 
		{
			LpBackend.Instance.Frontend.HideLoadingIndicator ();
			ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable,
				I18N.SORRY_FUNCTION_UNVAILABLE);
		}
    }
}
