namespace BackendLibrary.Backend.Utils.Messages
{
	/// <summary>
	/// A message that only shows its text and buttons.
	/// </summary>
	public interface IPlainMessage : IMessage
	{
	}
}
