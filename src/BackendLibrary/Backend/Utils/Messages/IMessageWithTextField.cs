/*
 * Message whose typed text is read back through GetTextFieldAnswer.
 */
namespace BackendLibrary.Backend.Utils.Messages
{
	public interface IMessageWithTextField : IMessage
	{
		string GetTextFieldAnswer();
	}
}
