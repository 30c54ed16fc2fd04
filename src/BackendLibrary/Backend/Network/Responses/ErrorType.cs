/*
 * Error categories for responses, with explicit values 0 to 6 and Default last.
 */
namespace BackendLibrary.Backend.Network.Responses {
	public enum ErrorType {
		BadRequest = 0,
		ForceUpdate = 1,
		InternalError = 2,
		NotRegistered = 3,
		BadServer = 4,
		Wipe = 5,
		Default = 6
	}
}
