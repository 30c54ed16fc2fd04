
/*
 * Main-screen element holding a text string that is set once; its card type is always TextElement,
 * whatever screen type is passed.
 */
namespace BackendLibrary.UserInterface
{
	public class SimpleTextElement : IMainScreenElement
	{
		public readonly string Text; 
		public SimpleTextElement(string text)
		{
			Text = text;
		}
		public MainScreenElementType GetScreenCardType(ApplicationScreenType type = ApplicationScreenType.Default)
		{
			return MainScreenElementType.TextElement;
		}


	}
}
