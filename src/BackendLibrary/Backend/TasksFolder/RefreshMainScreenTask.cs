/*
 * Drops expired cards, then redraws the main screen.
 */
#region using
using BackendLibrary.Backend.EngineFolder;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
	public class RefreshMainScreenTask : Task
	{
		public RefreshMainScreenTask () :
		base ("RefreshMainScreenTask",false)
		{
		}

		public override void ExecuteTask ()
		{
			// Filtering runs first, so the redraw never shows expired cards.
			EngineUtils.FilterExpiredCards ();
			LpBackend.Instance.Frontend.UpdateMainScreen (false);
		}
	}
}
