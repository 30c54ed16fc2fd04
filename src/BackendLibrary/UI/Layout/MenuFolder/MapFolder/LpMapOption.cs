using System;
using System.Collections.Generic;

namespace BackendLibrary.UI.Layout.MenuFolder.MapFolder
{
	public class LpMapOption
	{
		public String Text;
		public ButtonAction Action;
		public List<String> Args;

		public LpMapOption ()
		{
			// Args starts empty, so callers can add to it without a null check.
			Args = new List<String> ();
		}
	}

	/// <summary>
	/// Placeholder for the option's action; nothing in the app uses map options.
	/// </summary>
	public enum ButtonAction
	{
	}
}
