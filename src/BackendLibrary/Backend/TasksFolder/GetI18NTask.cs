/*
 * Downloads the server's text bundle, writes it to the texts cache, records its version in the
 * model and makes it the active I18N source. The model save is scheduled while Model.Lock is still
 * held. LoadI18NTask relies on the TextsVersion stored here to find the cached bundle on a later
 * start.
 */
#region using
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using BackendLibrary.TextsFolder;
using BackendLibrary.Utils.i18n;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
	public class GetI18NTask : Task
	{
		public GetI18NTask(bool isNecessaryTask = false) : 
			base("GetI18NTask", isNecessaryTask)
		{
		}

		public override void ExecuteTask ()
		{
			GetI18NRequest dummyRequest = new GetI18NRequest ();
			string requestObj = dummyRequest.GenerateRequestAndCatchExceptions ();
			if (string.IsNullOrWhiteSpace (requestObj)) {
				throw new LpEmptyRequestException ();
			}
			// A necessary task gets three attempts and any other task gets one.
			int attemptCount = IsNecessaryTask ? 3 : 1;
			var serverResponse = ServerRequester.SendPostRequest (requestObj, "get-i18n", attemptCount).Result;
			if (string.IsNullOrWhiteSpace (serverResponse)) {
				throw new LpNoResponseException ();
			}
			var resp = new GetI18NResponse (serverResponse);
			// The texts are applied and the model save is scheduled under one lock, so the stored
			// version and the saved model stay in step.
			lock (Model.Lock) {
				ApplyResponseToModel (resp);
				Engine.ScheduleSaveModelImmediately ();
			}
		}

		private void ApplyResponseToModel (GetI18NResponse response)
		{
			ServerTexts newTexts = response.ServerTexts;
			// The bundle is cached before TextsVersion points to it, so a saved version always has
			// texts on disk.
			TextsCache.SaveTexts (newTexts);
			Engine.Instance.Model.TextsVersion = newTexts.Version;

			// Switching the source last means I18N lookups use the new texts only after they are
			// cached and versioned.
			I18N.SetTextSource (newTexts);
		}
	}
}
