/*
 * Sends the phone and the typed SMS code for verification and acts on the verdict. Request and
 * reply handling mirror SmsCodeRequestTask: an empty body throws LpEmptyRequestException, an empty
 * reply shows the internet-required message, and the ERROR sentinel shows the launch failure
 * message. An accepted code hands control to the engine's post-verification tasks, while a
 * rejected one shows the wrong-code message.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;

using Task = BackendLibrary.Backend.TasksFolder.Task;

namespace BackendLibrary.Backend.ExternalIntegration.SmsVerification
{
    public class SmsVerificationTask : Task, IExternalRegistrationTask
    {
        private readonly string _phone;
        private readonly string _smsCode;

        /// <summary>
        /// Both values go into the request unchanged; no check against SmsCodeMinLength or
        /// SmsCodeMaxLength happens here.
        /// </summary>
        public SmsVerificationTask(string phone, string smsCode) : base("SmsVerificationTask", true)
        {
            _phone = phone;
            _smsCode = smsCode;
        }

        public override void ExecuteTask()
        {
            var request = new SmsVerificationRequest(_phone, _smsCode);
            var generatedRequest = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(generatedRequest))
               throw new LpEmptyRequestException();

            var response = EIServerRequester.SendPostRequest(generatedRequest, "sms-verification").Result;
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

            var realResponse = new SmsVerificationResponse(response);
            // Only this branch leaves the loading indicator visible; the other normal exits hide
            // it before showing a message.
            if (realResponse.Accepted)
            {
                Engine.ScheduleAfterSmsVerificationNecessaryTasks();
            }
            else
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage(MessageLogicType.WrongSmsCode, I18N.WRONG_CODE, null);
            }
        }
    }
}
