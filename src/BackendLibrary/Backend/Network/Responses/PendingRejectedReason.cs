/*
 * Rejection reasons for a pending item, with implicit values from Error 0 to NotFound 2.
 */
namespace BackendLibrary.Backend.Network.Responses
{
	public enum PendingRejectedReason
	{
		Error,
		LowCredit,
		NotFound
	}
}
