/*
 * Writes the current model to the local cache as a necessary task. It does nothing while the
 * engine is stopped, and it fails with LpNecessaryTaskFailedException when the model has an empty
 * client id or a zero public id.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.CacheFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SaveModelToCacheTask : Task
    {
        public SaveModelToCacheTask() : base("SaveModelToCacheTask", true)
        {
        }

        public override void ExecuteTask()
        {
            if (!Engine.IsRunning())
            {
                return;
            }
            if (string.IsNullOrEmpty(Engine.Instance.Model.ClientId) || Engine.Instance.Model.PublicId == 0)
            {
                throw new LpNecessaryTaskFailedException("Empty clientId in current model");
            }
            // Copied into the model just before saving, so the cached copy carries the engine's
            // current value.
            Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = Engine.DoNotAskUserAboutPromoCodeAnymore;
            ModelCache.SaveModel();
        }
    }
}
