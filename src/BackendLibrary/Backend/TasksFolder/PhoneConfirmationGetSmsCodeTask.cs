/*
 * Asks the server to send a confirmation SMS to the given phone and routes the user by status.
 * "accepted" opens the code entry screen, while "use-techsupport" and "phone-exists" show their
 * messages. Unlike the final confirmation step, it changes no model state.
 */
#region using
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
    public class PhoneConfirmationGetSmsCodeTask : Task
	{
		private readonly string _phone;

		public PhoneConfirmationGetSmsCodeTask(string phone, bool isNecessaryTask = false) :
			base("PhoneConfirmationGetSmsCodeTask", isNecessaryTask)
		{
			_phone = phone;
		}

		public override void ExecuteTask()
		{
			PhoneConfirmationSmsCodeRequest dummyRequest = new PhoneConfirmationSmsCodeRequest(_phone);
			string requestObj = dummyRequest.GenerateRequestAndCatchExceptions();
			if (string.IsNullOrWhiteSpace(requestObj))
			{
				throw new LpEmptyRequestException();
			}

			// One attempt only, whatever isNecessaryTask says.
			var serverResponse = ServerRequester.SendPostRequest(requestObj, "request-phone-confirmation-sms-code", 1).Result;
			if (string.IsNullOrWhiteSpace(serverResponse))
			{
				throw new LpNoResponseException();
			}

			var resp = new PhoneConfirmationGetSmsCodeResponse(serverResponse);
			lock (Model.Lock)
			{
				ApplyResponseToModel(resp);
			}
		}

		private void ApplyResponseToModel(PhoneConfirmationGetSmsCodeResponse response)
		{
			// Hidden first, so the indicator goes away whatever the status.
			LpBackend.Instance.Frontend.HideLoadingIndicator();

			// Any other status leaves the user on the current screen with only the indicator
			// hidden.
			switch (response.ConfirmationStatus)
			{
				case "accepted":

					LpBackend.Instance.Frontend.ShowPhoneConfirmationEnterCodeScreen();

					break;
				case "use-techsupport":

					ApplicationMessage.CreatePhoneConfirmationTechsupportMessage();

					break;
				case "phone-exists":

					ApplicationMessage.CreatePhoneConfirmationPhoneExistsMessage();

					break;
			}
		}
    }
}
