/*
 * Asks the server for the digital code that matches a scanned QR string, stores it on the given
 * loyalty card and shows it to the user. Any failure while sending the request or parsing the
 * reply is swallowed. In that case the user sees the "function unavailable" message instead of an
 * error. The loading indicator is hidden on both the failure and the success path.
 */
#region using

using System.Security.Cryptography;

using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.TextsFolder;
using BackendLibrary.UtilsFolder;
using BackendLibrary.Utils.i18n;

#endregion

namespace BackendLibrary.Backend.TasksFolder
{
    public class GetDigitalCodeForQrCodeTask : Task
    {
        private readonly string _qrString;
        /// <summary>
        /// Receives the code on success; the task changes no other model state.
        /// </summary>
        private readonly LoyaltyCard _card;

        public GetDigitalCodeForQrCodeTask(string qrString, LoyaltyCard card)
            : base("", false)
        {
            _qrString = qrString;
            _card = card;
        }

        public override void ExecuteTask()
        {
            // Runs before anything else, so it takes effect even when building the request fails.
            HintsCenter.IsShowingHintNow = false;

            var dummyRequest = new GetDigitalCodeForQrCodeRequest(_qrString);
            string requestString = dummyRequest.GenerateRequestAndCatchExceptions();
            // This check is outside the try, so an empty request still propagates
            // LpEmptyRequestException to the dispatcher.
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            // Stays null when anything inside the try throws, including the LpNoResponseException
            // raised below.
            Response resp = null;
            try
            {
                string serverResponse =
                    ServerRequester.SendPostRequest(requestString, "get-digital-code-for-qrcode", 1).Result;
                if (string.IsNullOrWhiteSpace(serverResponse))
                {
                    throw new LpNoResponseException();
                }

				resp = new GetDigitalCodeForQrCodeResponse(serverResponse);
			}
            catch
            {
            }

            // A null resp fails this type test, so every swallowed failure ends here and returns
            // early.
            if (!(resp is GetDigitalCodeForQrCodeResponse))
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable,
                    I18N.SORRY_FUNCTION_UNVAILABLE);
                return;
            }

            LpBackend.Instance.Frontend.HideLoadingIndicator();

			// The card is updated before the code is shown, so the card already holds the value
			// the frontend displays.
			_card.DigitalCodeForCurrentQrCode = (resp as GetDigitalCodeForQrCodeResponse).Code;
			LpBackend.Instance.Frontend.ShowDigitalLoyaltyCardCode((resp as GetDigitalCodeForQrCodeResponse).Code);
        }
    }
}
