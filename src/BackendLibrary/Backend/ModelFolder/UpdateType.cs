/*
 * Update urgency: Polite at 0 or Force at 1.
 */
namespace BackendLibrary.Backend.ModelFolder {
	public enum UpdateType {
		Polite = 0,
		Force = 1
	}
}
