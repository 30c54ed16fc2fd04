/*
 * Refreshes a social account's user info and schedules a model save. It skips silently when the
 * account's network is not logged in or there is no internet connection.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.SocialNetworks;

namespace BackendLibrary.Backend.TasksFolder
{
    public class DownloadSocialAccountUserInfoTask : Task
    {
        private readonly SocialAccount _socialAccount;

        public DownloadSocialAccountUserInfoTask(SocialAccount socialAccount)
            : base("DownloadSocialAccountUserInfoTask: " + socialAccount.NetworkType, false)
        {
            _socialAccount = socialAccount;
        }

        public override void ExecuteTask()
        {
            // Both guards return without error, so to the caller a skipped run looks the same as
            // one that downloaded.
            if (!LpBackend.Instance.IsLoggedIn(_socialAccount.NetworkType))
            {
                return;
            }

            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                return;
            }

            SocialAccount.DownloadUserInfo(_socialAccount);
            Engine.ScheduleSaveModelImmediately();
        }
    }
}
