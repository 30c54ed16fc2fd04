/*
 * Downloads the available languages, stores them in the model and schedules an immediate model
 * save, then either restores a saved language or shows a selection message. The request goes out
 * once, or up to 3 times for a necessary task, and an empty request or empty reply throws.
 * ExecuteTask hides the loading indicator before rethrowing when a continuation is waiting. The
 * continuation runs after the save is scheduled, and it is skipped if the dispatcher reports no
 * available thread after the send.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.Backend.TasksFolder
{
    using System;

    using global::BackendLibrary.Utils.i18n;
    public class DownloadAvailableLanguagesTask : Task
    {
        private readonly Action _continuationAction;
        public DownloadAvailableLanguagesTask(bool isNecessaryTask = true, System.Action continuationAction = null):base("DownloadAvailableLanguagesTask", isNecessaryTask)
        {
            _continuationAction = continuationAction;
        }
        public override void ExecuteTask()
        {
            try
            {
                Download();
            }
            catch
            {
                // The user who waits for the continuation is not left under its loading indicator.
                if (_continuationAction != null) LpBackend.Instance.Frontend.HideLoadingIndicator();
                throw;
            }
        }

        private void Download()
        {
            GetLanguagesRequest request = new GetLanguagesRequest();
            string requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            int numberOfAttemps = IsNecessaryTask ? 3 : 1;
            string responseString = ServerRequester.SendPostRequest(requestString, "get-languages", numberOfAttemps).Result;
            if (!TaskDispatcher.Instance().IsThreadAvailable())
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(responseString))
            {
                throw new LpNoResponseException();
            }

            GetLanguagesResponse response = new GetLanguagesResponse(responseString);
            lock (Model.Lock)
            {
                ApplyResponseToModel(response);
            }
            // Scheduled after the lock is released and before the continuation, for both the
            // saved-choice branch and the ask-the-user branch.
            Engine.ScheduleSaveModelImmediately();
            if (_continuationAction != null)
            {
                _continuationAction();
            }

        }

        private void ApplyResponseToModel(GetLanguagesResponse response)
        {
            Engine.Instance.Model.Languages = response.Languages;
            Engine.Instance.Model.TextToAskLanguage = response.TextToAskLanguage;

            // A saved id of 0 means no stored choice, so the user is asked. Any other id, for
            // example 3, is applied and reported to the backend without a message.
            if (Engine.Instance.PersistenceFields.SelectedLanguageId != 0)
            {
                Engine.Instance.Model.SelectedLanguageId = Engine.Instance.PersistenceFields.SelectedLanguageId;
                LpBackend.Instance.OnSelectedOnSelectLanguageMessage(Engine.Instance.PersistenceFields.SelectedLanguageId);
            }
            else
            {
                ApplicationMessage.CreateSelectLanguageMessage(response.TextToAskLanguage, response.Languages, I18N.CONTINUE, "", LpBackend.Instance.Frontend.ExitApplication);
            }


        }


    }
}
