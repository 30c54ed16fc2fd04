/*
 * Registers this client with the server and seeds the model with identity, clock offset and
 * install facts. It also sets the language and city choices, saves the client id and persistence
 * fields, and schedules the next step of the first launch. A rejected registration goes to
 * FailEventsHandler without throwing. A missing client id or a zero public id fails this necessary
 * task. If the dispatcher reports its thread unavailable after the request, the reply is ignored
 * entirely.
 */
#region using

using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using Xamarin;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
	public class RegisterTask : Task
	{
		public RegisterTask() :
			base("RegisterTask", true)
		{
		}

		public override void ExecuteTask()
		{
			RegisterRequest dummyRequest = new RegisterRequest();
			string requestObj = dummyRequest.GenerateRequestAndCatchExceptions();
			if (string.IsNullOrWhiteSpace(requestObj))
			{
				throw new LpEmptyRequestException();
			}

            // Built as necessary, so this normally gives three attempts.
            int attemptCount = IsNecessaryTask ? 3 : 1;
            var serverResponse = ServerRequester.SendPostRequest(requestObj, "register", attemptCount).Result;
            // Checked before the empty-reply test, so the task returns quietly even when no reply
            // arrived.
            if (!TaskDispatcher.Instance().IsThreadAvailable())
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(serverResponse))
			{
				throw new LpNoResponseException();
			}

			var resp = new RegisterResponse(serverResponse);
			lock (Model.Lock)
			{
				ApplyResponseToModel(resp);
			}
		}

		private void ApplyResponseToModel(RegisterResponse response)
		{
			// A rejection returns normally and leaves the model untouched apart from the handler's
			// own work.
			if (!response.Accepted) {
				LpLogger.LOG_W ("Server rejected registration.");
				FailEventsHandler.OnRegistrationRejected (response.RejectedReason);
				return;
			}

			if (string.IsNullOrEmpty(response.ClientId)) {
				throw new LpNecessaryTaskFailedException ("Client id from register response is null");
			}

			if (response.PublicId == 0) {
				throw new LpNecessaryTaskFailedException ("Public id from register response is 0");
			}

			// Local time minus server time in milliseconds: local 1000500 and server 1000000 give
			// 500, so a positive value means the device clock is ahead.
			Engine.Instance.Model.TimeDiffClientServer = LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - response.CurrentServerTimestamp;
		    Engine.Instance.Model.ClientId = response.ClientId;
			Engine.Instance.Model.PublicId = response.PublicId;
			Engine.Instance.Model.IsFirstLaunchFromServer = response.FirstInstall;
			Engine.Instance.Model.FirstInstallTimestamp = response.FirstInstallTimestamp;

		    // Failures in analytics setup or identify are swallowed so they cannot block
		    // registration.
		    try
		    {
                LpLogger.InitXamarinInsights();
   		        Insights.Identify(
			        Engine.Instance.Model.PublicId.ToString(), 
			        "name", 
			        Engine.Instance.Model.PublicId.ToString());   
		    }
		    catch
		    {
		    }

		    Engine.Instance.Model.MultiLanguage = response.MultiLanguage;
			// A stored choice wins over the server's; when none is stored, the server's value is
			// adopted and written to both the model and the persistence fields.
			if (Engine.Instance.PersistenceFields.SelectedLanguageId == 0) { // No language code
				Engine.Instance.Model.SelectedLanguageId = response.SelectedLanguageId;
				Engine.Instance.PersistenceFields.SelectedLanguageId = response.SelectedLanguageId;
			} else {
				Engine.Instance.Model.SelectedLanguageId = Engine.Instance.PersistenceFields.SelectedLanguageId;
			}

			Engine.Instance.Model.MultiCity = response.MultiCity;
			if (Engine.Instance.PersistenceFields.SelectedCityId == 0) { // No city code
				Engine.Instance.Model.SelectedCityId = response.SelectedCityId;
				Engine.Instance.PersistenceFields.SelectedCityId = response.SelectedCityId;
			} else {
				Engine.Instance.Model.SelectedCityId = Engine.Instance.PersistenceFields.SelectedCityId;
			}

			// Saved before the follow-up tasks are scheduled, so the identity and choices are
			// stored first.
			ModelCache.SaveClientId();
			PersistenceCache.SavePersistenceFields();

			// Only one follow-up is scheduled: the language prompt first, otherwise the city
			// prompt, otherwise the first-launch necessary tasks.
			if (Engine.Instance.Model.ShouldAskLanguage()) {
				Engine.ScheduleDownloadAvailableLanguagesTaskFirstLaunch ();
			} else if (Engine.Instance.Model.ShouldAskCity()) {
				Engine.ScheduleDownloadAvailableCitiesTaskFirstLaunch ();
			} else {
				Engine.ScheduleFirstLaunchNecessaryTasks ();
			}
	    }
	}
}
