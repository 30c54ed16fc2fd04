/*
 * Feedback categories, with None at 0 through Service at 3.
 */
namespace BackendLibrary.Backend.ModelFolder {
	public enum FeedbackType {
		None = 0,
		Default = 1,
		Kitchen = 2,
		Service = 3
	}
}
