namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// A message that shows the points the user got, with or without a text.
	/// </summary>
	public interface IMessageWithPoints : IMessage
	{
	}
}
