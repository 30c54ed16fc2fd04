/*
 * Restores the saved model from the cache and prepares the engine from it. The steps restore the
 * promo-code flag, check client identity, drop expired cards, sort sections and set the server log
 * level. They then queue unshown messages, reset any delivery cart, select the first image server
 * and load geofencing data.
 */
#region using
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using static BackendLibrary.Backend.ModelFolder.Menu;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
	public class LoadModelFromCacheTask : Task
	{
		public LoadModelFromCacheTask() :
			base("LoadModelFromCacheTask", true)
		{
		}

		public override void ExecuteTask()
		{
			// A failed or missing cache load ends the task without an error, and nothing below
			// runs.
			if (!ModelCache.LoadModel()) {
				return;
			}

			Engine.DoNotAskUserAboutPromoCodeAnymore = Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore;

			// Either an empty ClientId or a zero PublicId counts as a missing identity.
			if (string.IsNullOrEmpty(Engine.Instance.Model.ClientId) || Engine.Instance.Model.PublicId == 0) {
				throw new LpNecessaryTaskFailedException ("Empty clientId in loaded model");
			}

			EngineUtils.FilterExpiredCards();

			Engine.Instance.Model.SortSections();
			LpLogger.MinLevelToServer = (int)Engine.Instance.Model.LogLevel;

			CreateMessagesFromCached ();

		    // Only a saved delivery cart is cleared and its payment option reset; the save is
		    // scheduled only when that happens.
		    if (Engine.Instance.Model.IsFeatureActive("delivery") && Engine.Instance.Model.Menu != null)
		    {
                Engine.Instance.Model.Menu.SetDeliveryCartEmpty();
                Engine.Instance.Model.Menu.SelectedPaymentOption = PaymentOptionType.Default;
                Engine.ScheduleSaveModelImmediately();
            }

		    // A missing or empty list throws here, so CurrentImageServer and GeofencingModule are
		    // left unset.
		    if (Engine.Instance.Model.ImageServers == null || Engine.Instance.Model.ImageServers.Count == 0) {
				throw new LpNecessaryTaskFailedException ("No imageServer found in cache");
			}
			Engine.CurrentImageServer = Engine.Instance.Model.ImageServers [0];
			Engine.GeofencingModule = GeofencingCache.Load ();
		}

		private void CreateMessagesFromCached ()
		{
			// Messages already shown are skipped, so each cached message is re-queued at most
			// once.
			foreach (ServerMessage message in Engine.Instance.Model.Messages.Where(message => !message.WasShown)) {
				Engine.Instance.MessageCenter.AddMessage (ServerMessage.CreateMessageFromCached (message));
			}
		}
	}
}
