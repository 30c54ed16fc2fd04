/*
 * Message that returns the chosen option as a string through GetSelectorAnswer.
 */
using BackendLibrary.Backend.ModelFolder.Questions;

namespace BackendLibrary.Backend.Utils.Messages
{
	public interface IMessageSelectAnswer : IMessage
	{
		string GetSelectorAnswer();
	}
}
