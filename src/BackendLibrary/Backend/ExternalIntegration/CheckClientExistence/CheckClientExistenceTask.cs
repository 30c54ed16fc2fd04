/*
 * Runs the client existence check for the external registration flow: it generates the request,
 * posts it synchronously through EIServerRequester, then hides the loading indicator and routes
 * the user by the outcome. An empty reply shows an internet-required message and the ERROR
 * sentinel shows the first-launch failure message. A found client goes to SMS authorization, and
 * an unknown one goes to either a not-found message or the registration form.
 */
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using Task = BackendLibrary.Backend.TasksFolder.Task;

namespace BackendLibrary.Backend.ExternalIntegration.CheckClientExistence
{
    public class CheckClientExistenceTask : Task, IExternalRegistrationTask
    {
        private readonly string _phone;
        /// <summary>
        /// Display form of the phone, used only for screens and messages; the request itself always
        /// sends _phone.
        /// </summary>
        private readonly string _phoneToShow;
        private readonly bool _checkboxIsChecked;

        public CheckClientExistenceTask(string phone, string phoneToShow, bool checkboxIsChecked = true) : base("CheckClientExistenceTask", true)
        {
            _phone = phone;
            _phoneToShow = phoneToShow;
            _checkboxIsChecked = checkboxIsChecked;
        }


        public override void ExecuteTask()
        {
            var generatedRequest = (new CheckClientExistenceRequest(_phone)).GenerateRequestAndCatchExceptions();
            if(generatedRequest == null)
                throw new LpNoResponseException();
            // Blocks on .Result, so this task waits for the whole POST. The type string also
            // selects the URL path and is the text the reply must contain.
            var response = EIServerRequester.SendPostRequest(generatedRequest, "check-client-existence").Result;
            if (string.IsNullOrWhiteSpace(response))
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE, null);
                return;
            }
            if (response == EIServerRequester.ERROR)
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateFirstLaunchFailedUpMessage();
                return;
            }

            var realResponse = new CheckClientExistenceResponse(response);
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            if (realResponse.Found)
            {
                LpBackend.Instance.Frontend.ShowSmsAuthorizationScreen(_phoneToShow);
            }
            else
            {
                if (_checkboxIsChecked)
                    ApplicationMessage.CreateExternalRegistrationPhoneNotFoundMessage(_phoneToShow);
                else
                    LpBackend.Instance.Frontend.ShowExternalRegistrationFormScreen(_phoneToShow);
            }
        }
    }
}
