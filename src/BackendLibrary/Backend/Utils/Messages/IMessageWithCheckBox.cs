/*
 * Message whose check box state is read back as a bool after it is shown.
 */
namespace BackendLibrary.Backend.Utils.Messages
{
	public interface IMessageWithCheckBox : IMessage
	{
		bool GetCheckBoxState();
	}
}
