/*
 * Restores the text bundle whose version the model records, makes it the active I18N source and
 * deletes old cached bundles for that version.
 */
#region using
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.Utils.i18n;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
	public class LoadI18NTask : Task
	{
		public LoadI18NTask() : 
			base("LoadI18NTask", true)
		{
		}

		public override void ExecuteTask()
		{
			long textsVersion = Engine.Instance.Model.TextsVersion;
			// Zero means no bundle version was ever stored, and this necessary task fails.
			if (textsVersion == 0) {
				throw new LpNecessaryTaskFailedException ("Model hasn't texts version");
			}
			var loadedTexts = TextsCache.LoadTexts (textsVersion);
			// When nothing is cached for that version, the current text source stays and no cached
			// texts are deleted.
			if (loadedTexts != null) {
				I18N.SetTextSource (loadedTexts);
				TextsCache.DeleteOldTexts (textsVersion);
			}
		}
	}
}
