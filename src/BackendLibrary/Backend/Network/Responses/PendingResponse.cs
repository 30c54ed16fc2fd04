/*
 * Holds the server's answer to one pending card operation. All values are fixed in the
 * constructor, and a not-accepted answer is logged as a warning there with the card id and error
 * cause.
 */
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	public class PendingResponse
	{
		public readonly PendingType PendginResponseType;
		public readonly int CardId;
		public readonly bool Accepted;
		public readonly long ClientTimeStamp;
		public readonly string ErrorCause;

		public PendingResponse(PendingType pendginResponseType, int cardId, bool accepted, long clientTimeStamp, string errorCause)
		{
			PendginResponseType = pendginResponseType;
			CardId = cardId;
			Accepted = accepted;
			ClientTimeStamp = clientTimeStamp;
			ErrorCause = errorCause;
			if (!Accepted)
			{
				LpLogger.LOG_W("Got not-accepted use response for card " + CardId + ". Cause: " + ErrorCause);
			}
		}
	}
}
