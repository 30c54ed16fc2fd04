/*
 * Sends the SMS confirmation code the user entered and acts on the server's status. On "accepted"
 * the model marks the phone as confirmed, a save is scheduled, the app leaves the loading screen
 * and a thank-you popup is shown. On "use-techsupport" or "rejected" the matching message is shown
 * instead. All of this runs under Model.Lock.
 */
#region using
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
    public class PhoneConfirmationFinalTask : Task
	{
		private readonly string _code;

		public PhoneConfirmationFinalTask(string code, bool isNecessaryTask = false) :
			base("PhoneConfirmationFinalTask", isNecessaryTask)
		{
			_code = code;
		}

		public override void ExecuteTask()
		{
			ConfirmPhoneRequest dummyRequest = new ConfirmPhoneRequest(_code);
			string requestObj = dummyRequest.GenerateRequestAndCatchExceptions();
			if (string.IsNullOrWhiteSpace(requestObj))
			{
				throw new LpEmptyRequestException();
			}

			// One attempt only, whatever isNecessaryTask says.
			var serverResponse = ServerRequester.SendPostRequest(requestObj, "confirm-phone", 1).Result;
			if (string.IsNullOrWhiteSpace(serverResponse))
			{
				throw new LpNoResponseException();
			}

			var resp = new ConfirmPhoneResponse(serverResponse);
			lock (Model.Lock)
			{
				ApplyResponseToModel(resp);
			}
		}

		private void ApplyResponseToModel(ConfirmPhoneResponse response)
		{
			// Hidden first, so the indicator goes away whatever the status.
			LpBackend.Instance.Frontend.HideLoadingIndicator();

			// An unrecognized status leaves the model unchanged and shows nothing beyond hiding
			// the indicator.
			switch (response.ConfirmationStatus)
			{
				case "accepted":
					// The flag is set before the save is scheduled, so the confirmation is
					// persisted.
					Engine.Instance.Model.PhoneConfirmation.IsConfirmed = true;

					Engine.ScheduleSaveModelImmediately();
					// The app leaves the loading screen before the popup is shown.
					EngineUtils.NavigateFromLoadingScreen();
					LpBackend.Instance.Frontend.ShowPopup(I18N.THANKS_PHONE_CONFIRMED);

					break;
				case "use-techsupport":

					ApplicationMessage.CreatePhoneConfirmationTechsupportMessage();

					break;
				case "rejected":

					ApplicationMessage.WrongPhoneConfirmationSmsCode();

					break;
			}
		}
    }
}
