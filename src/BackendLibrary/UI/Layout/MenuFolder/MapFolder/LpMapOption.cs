using System;
using BackendLibrary.UI.Layout.BaseFolder;
using System.Collections.Generic;
using BackendLibrary.Model.MenuFolder.MarketingSnapshotFolder;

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
}
