/*
 * Feedback message that inherits the text answer and adds a rating number and a selected outlet
 * id.
 */
namespace BackendLibrary.Backend.Utils.Messages
{
	public interface IMessageWithStarsAndTextField : IMessageWithTextField
	{
		int GetRatingNumber();
		int GetSelectedOutletId();
	}
}
