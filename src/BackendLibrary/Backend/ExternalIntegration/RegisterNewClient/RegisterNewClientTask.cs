/*
 * Submits a new client's registration to the external integration server and reacts to the reply.
 * It follows the same sequence as the existence check: generate the body, post it synchronously,
 * treat an empty reply as lost connectivity and the ERROR sentinel as a launch failure, then hide
 * the loading indicator. An accepted registration moves on to SMS authorization for the same
 * phone; a refusal shows a tech-support message carrying the server's text.
 */
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using Task = BackendLibrary.Backend.TasksFolder.Task;

namespace BackendLibrary.Backend.ExternalIntegration.RegisterNewClient
{
    public class RegisterNewClientTask : Task, IExternalRegistrationTask
    {
        private readonly string _phone;
        private readonly string _name;
        private readonly string _surname;
        public RegisterNewClientTask(string phone, string name, string surname) : base("RegisterNewClientTask", true)
        {
            _phone = phone;
            _name = name;
            _surname = surname;
        }


        public override void ExecuteTask()
        {
            var generatedRequest = (new RegisterNewClientRequest(_phone, _name, _surname)).GenerateRequestAndCatchExceptions();
            // A null body means generation failed, and it is reported as LpNoResponseException
            // before anything is sent.
            if (generatedRequest == null)
                throw new LpNoResponseException();
            var response = EIServerRequester.SendPostRequest(generatedRequest, "register-new-client").Result;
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

            var realResponse = new RegisterNewClientResponse(response);
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            if (realResponse.Accepted)
            {
                LpBackend.Instance.Frontend.ShowSmsAuthorizationScreen(_phone);
            }
            else
            {
                // Message may be empty when the server sent no message element.
                ApplicationMessage.CreateCallToTechsupportMessage(realResponse.Message);
            }
        }
    }
}
