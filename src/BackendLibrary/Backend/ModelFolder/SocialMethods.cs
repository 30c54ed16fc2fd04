/*
 * Manages the linked social network accounts stored on Engine.Instance.Model, with one slot each
 * for Vkontakte, Facebook, Twitter and Odnoklassniki. AddAccount puts an account into the slot
 * that matches its network type and schedules a background task to download that account's user
 * info. DropAccount replaces a slot with a fresh account of the same type rather than null, so the
 * slot stays usable. ApplyTwitterId writes an id into the current Twitter slot.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;

namespace BackendLibrary.Backend.ModelFolder
{
	public class SocialMethods
	{
		/// <summary>
		/// A null socialAccount throws at the first log line, before any slot changes.
		/// </summary>
		public static void AddAccount(SocialAccount socialAccount)
		{
			LpLogger.LOG_D("Trying to add social account of type: " + socialAccount.NetworkType);

			// A network type with no case here stores nothing and schedules nothing, yet the "was
			// added" message is still logged.
			switch (socialAccount.NetworkType)
			{
				case SocialAccount.SocialNetworkType.Vkontakte:
					Engine.Instance.Model.VkontakteAccount = socialAccount;
                    // The task gets the account that was just stored in the model, so the info it
                    // downloads belongs to the current slot value.
                    Engine.ScheduleTask(new DownloadSocialAccountUserInfoTask(Engine.Instance.Model.VkontakteAccount));
					break;
				case SocialAccount.SocialNetworkType.Facebook:
					Engine.Instance.Model.FacebookAccount = socialAccount;
                    Engine.ScheduleTask(new DownloadSocialAccountUserInfoTask(Engine.Instance.Model.FacebookAccount));
                    break;
				case SocialAccount.SocialNetworkType.Twitter:
					Engine.Instance.Model.TwitterAccount = socialAccount;
                    Engine.ScheduleTask(new DownloadSocialAccountUserInfoTask(Engine.Instance.Model.TwitterAccount));
					break;
				case SocialAccount.SocialNetworkType.Odnoklassniki:
                    Engine.Instance.Model.OdnoklassnikiAccount = socialAccount;
                    Engine.ScheduleTask(new DownloadSocialAccountUserInfoTask(Engine.Instance.Model.OdnoklassnikiAccount));
                    break;
			}

			LpLogger.LOG_D("Social account of type: " + socialAccount.NetworkType + " was added");
		}

		/// <summary>
		/// Any exception while resetting is caught and logged as a warning, so a drop never throws
		/// to the caller.
		/// </summary>
		public static void DropAccount(SocialAccount.SocialNetworkType socialNetworkType)
		{
			try
			{
				LpLogger.LOG_D("Trying to drop social account of type: " + socialNetworkType);

				switch (socialNetworkType)
				{
					case SocialAccount.SocialNetworkType.Facebook:
						// The slot gets a new account object of the same type, not null. Code that
						// reads the slot afterwards, such as ApplyTwitterId, can still dereference
						// it.
						Engine.Instance.Model.FacebookAccount = new SocialAccount(SocialAccount.SocialNetworkType.Facebook);
						break;
					case SocialAccount.SocialNetworkType.Vkontakte:
						Engine.Instance.Model.VkontakteAccount = new SocialAccount(SocialAccount.SocialNetworkType.Vkontakte);
						break;
					case SocialAccount.SocialNetworkType.Twitter:
						Engine.Instance.Model.TwitterAccount = new SocialAccount(SocialAccount.SocialNetworkType.Twitter);
						break;
					case SocialAccount.SocialNetworkType.Odnoklassniki:
						Engine.Instance.Model.OdnoklassnikiAccount = new SocialAccount(SocialAccount.SocialNetworkType.Odnoklassniki);
						break;
				}

				LpLogger.LOG_D("Social account of type: " + socialNetworkType + " was dropped");
			}
			catch (Exception e)
			{
				LpLogger.LOG_W("Cant drop social account", e);
			}
		}

		/// <summary>
		/// Null or empty ids are ignored, which leaves the current Twitter id unchanged.
		/// </summary>
		public static void ApplyTwitterId(string id)
		{
			if (!string.IsNullOrEmpty(id))
			{
				LpLogger.LOG_D("Trying to apply twitterId (iPhone): " + id);
				// Changes the existing TwitterAccount in place, so that slot must already hold an
				// object. DropAccount keeps it non-null.
				Engine.Instance.Model.TwitterAccount.Id = id;
			}
		}
	}
}
