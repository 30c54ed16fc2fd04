/*
 * A main-screen element that pairs fixed button text with a replaceable click handler and always
 * reports itself as the button-text element type.
 */
using System;
using BackendLibrary;
using BackendLibrary.UserInterface;

namespace TorriDor.Utils.UserInterface
{
	public class ButtonTextElement : IMainScreenElement
	{
		public readonly string Text;
		public EventHandler Action { get; set; }
		public ButtonTextElement(string text, EventHandler action)
		{
			Action = action;
			Text = text;
		}

		public MainScreenElementType GetScreenCardType(ApplicationScreenType type = ApplicationScreenType.Default)
		{
			return MainScreenElementType.ButtonTextElement;
		}
	}
}
