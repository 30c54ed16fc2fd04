/*
 * Fetches partner settings, attaches an info-screen image, stores the result in the model and
 * schedules a save. It then notifies the backend that partner info changed. If external
 * registration reports the user as not authorized, the task cancels dispatcher tasks and opens the
 * external registration start screen. The reply is ignored when the dispatcher reports its thread
 * unavailable after the request returns.
 */
#region using
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.UtilsFolder;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
	public class GetPartnerInfoTask : Task
	{
		public GetPartnerInfoTask(bool isNecessaryTask = false) : 
			base("GetPartnerInfoTask", isNecessaryTask)
		{
		}

		public override void ExecuteTask ()
		{
			GetPartnerInfoRequest dummyRequest = new GetPartnerInfoRequest ();
			string requestObj = dummyRequest.GenerateRequestAndCatchExceptions ();
			if (string.IsNullOrWhiteSpace (requestObj)) {
				throw new LpEmptyRequestException ();
			}
			// For example, a task built with isNecessaryTask true makes up to three attempts.
			int attemptCount = IsNecessaryTask ? 3 : 1;
			var serverResponse = ServerRequester.SendPostRequest (requestObj, "get-partner-info", attemptCount).Result;
			// This check comes after the blocking request and before the empty-reply check, so the
			// task returns quietly without touching the model, even when no reply arrived.
			if (!TaskDispatcher.Instance ().IsThreadAvailable ()) {
				return;
			}

			if (string.IsNullOrWhiteSpace (serverResponse)) {
				throw new LpNoResponseException ();
			}
			var resp = new GetPartnerInfoResponse (serverResponse);
			lock (Model.Lock) {
				ApplyResponseToModel (resp);
				Engine.ScheduleSaveModelImmediately ();
			}
		}

		private void ApplyResponseToModel (GetPartnerInfoResponse response)
		{
			// An empty or whitespace ImageUrl leaves InfoScreenImage null, which later skips the
			// image load; otherwise the partner info Version is passed to CreateInfoScreenImage.
			response.PartnerInfo.InfoScreenImage = !string.IsNullOrWhiteSpace(response.PartnerInfo.ImageUrl) ? LPImage.CreateInfoScreenImage(response.PartnerInfo.ImageUrl, response.PartnerInfo.Version) : null;

			Engine.Instance.Model.PartnerInfo = response.PartnerInfo;

			if(Engine.Instance.Model.PartnerInfo.InfoScreenImage != null) {
				Engine.ScheduleLoadLpImage (Engine.Instance.Model.PartnerInfo.InfoScreenImage);
			}

			// Listeners are notified only after the model holds the new PartnerInfo.
			LpBackend.Instance.OnPartnerInfoChanged();

            // Only an explicit false for UserAuthorized triggers this branch; a missing
            // integration or missing settings skip it.
            if (response.PartnerInfo.ExternalIntegration != null && 
            response.PartnerInfo.ExternalIntegration.ExternalRegistrationSettings != null && 
            response.PartnerInfo.ExternalIntegration.ExternalRegistrationSettings.UserAuthorized == false) {
                // Dispatcher tasks are cancelled before the registration screen opens.
                TaskDispatcher.Instance().CancelTasks();

				LpBackend.Instance.Frontend.ShowExternalRegistrationStartScreen();

            }

		}
	}
}
