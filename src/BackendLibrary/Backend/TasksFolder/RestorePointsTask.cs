/*
 * Asks the server to restore a user's account and points, using an email, a phone or a linked
 * social account, and sends the outcome to the frontend. ExecuteTask checks that at least one
 * identifier exists, posts a RestoreAccountRequest to "restore-account", parses the reply and
 * hands it to ApplyResponseToModel while holding Model.Lock. An empty request or an empty reply
 * ends the task with an exception before any screen changes.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
    public class RestorePointsTask : Task
    {
        private readonly string _email;
        private readonly string _phone;

        public RestorePointsTask(string email, string phone, bool isNecessaryTask = false)
            : base("RestorePointsTask", isNecessaryTask)
        {
            _email = email;
            _phone = phone;
        }

        public override void ExecuteTask()
        {
            // Proceeds when any one of five identifiers is non-empty: the email or phone passed
            // in, or the Vkontakte, Facebook or Twitter account id in the model. Only the email
            // and phone go into the request itself.
            if (!string.IsNullOrEmpty(_email) || !string.IsNullOrEmpty(_phone) ||
                !string.IsNullOrEmpty(Engine.Instance.Model.VkontakteAccount.Id) ||
                !string.IsNullOrEmpty(Engine.Instance.Model.FacebookAccount.Id) ||
                !string.IsNullOrEmpty(Engine.Instance.Model.TwitterAccount.Id))
            {
                var request = new RestoreAccountRequest(_email, _phone);

                var requestData = request.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(requestData))
                    throw new LpEmptyRequestException();

                var serverResponseString = ServerRequester.SendPostRequest(requestData, "restore-account").Result;
                if (string.IsNullOrWhiteSpace(serverResponseString))
                    throw new LpNoResponseException();
                var response = new RestorePointsResponse(serverResponseString);
                lock (ModelFolder.Model.Lock)
                {
                    ApplyResponseToModel(response);
                }
            }
            else
            {
                // With nothing to restore by, no request is sent and the user is returned to the
                // main screen.
                LpLogger.LOG_W("No fields for restoring account");
                LpBackend.Instance.Frontend.ShowMainScreen();
            }
        }

        private void ApplyResponseToModel(RestorePointsResponse response)
        {
            // The loading indicator is hidden first, on success and on failure alike.
            LpBackend.Instance.Frontend.HideLoadingIndicator();

            if (response.Success)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.RestoreAccountAccepted, response.ResultText, () => LpBackend.Instance.Frontend.ShowMainScreen());
            }
            else
            {
                // A phone given without an email gets an offer to move points by email instead.
                // Every other failure goes to the email-not-found message, including the case
                // where both are empty and a social id alone triggered the request.
                if (!string.IsNullOrEmpty(_phone) && string.IsNullOrEmpty(_email))
                {
                    // The return inside the loop means only the first question of type EditEmail
                    // is shown. If the partner has none, the loop body never runs and the
                    // tech-support screen follows.
                    foreach (var question in Engine.Instance.Model.PartnerInfo.Questions.Where(q => q.Type == ModelFolder.Questions.QuestionType.EditEmail))
                    {
                        LpBackend.Instance.Frontend.ShowRestoreAccountScreen(question, I18N.CANT_FIND_PHONE_IN_DATABASE + "\n\n" + I18N.MOVE_POINTS_BY_EMAIL, true);
                        return;
                    }
                    LpBackend.Instance.Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
                }
                else
                {
                    LpBackend.Instance.Frontend.ShowRestoreAccountTechsupportScreen(I18N.CANT_FIND_EMAIL_IN_DATABASE + "\n\n" + I18N.MOVE_POINTS_BY_TECHSUPPORT);
                }
            }
        }
    }
}
