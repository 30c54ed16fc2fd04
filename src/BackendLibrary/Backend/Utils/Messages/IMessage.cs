/*
 * Base for message dialogs; ShowMessage presents the dialog, and subtypes add getters for the
 * user's answer.
 */
namespace BackendLibrary.Backend.Utils.Messages
{
	public interface IMessage
	{
		void ShowMessage();
	}
}
