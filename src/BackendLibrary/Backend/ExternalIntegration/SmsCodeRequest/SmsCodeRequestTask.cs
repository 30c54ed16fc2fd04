/*
 * Asks the external integration server to send an SMS code to the phone and updates the
 * authorization screen. Unlike the existence and registration tasks, it rejects a null or
 * whitespace request body with LpEmptyRequestException. Replies go through the same checks: an
 * empty reply means no connectivity and ERROR means a launch failure. Otherwise the loading
 * indicator is hidden before the outcome is shown.
 */
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using Task = BackendLibrary.Backend.TasksFolder.Task;

namespace BackendLibrary.Backend.ExternalIntegration.SmsCodeRequest
{
    public class SmsCodeRequestTask : Task, IExternalRegistrationTask
    {
        private readonly string _phone;

        public SmsCodeRequestTask(string phone) : base("SmsCodeRequestTask", true)
        {
            _phone = phone;
        }

        public override void ExecuteTask()
        {
            var request = new SmsCodeRequestRequest(_phone);
            var generatedRequest = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(generatedRequest))
               throw new LpEmptyRequestException();

            var response = EIServerRequester.SendPostRequest(generatedRequest, "sms-code-request").Result;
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

            var realResponse = new SmsCodeRequestResponse(response);
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            if (realResponse.Result)
            {
                // On success the timer on the authorization screen is restarted; no screen change
                // happens here.
                LpBackend.Instance.Frontend.RestartSmsAuthorizationTimer();
            }
            else
            {
                // A refusal shows the server's message, which may be empty.
                ApplicationMessage.CreateCallToTechsupportMessage(realResponse.Message);
            }
        }
    }
}
