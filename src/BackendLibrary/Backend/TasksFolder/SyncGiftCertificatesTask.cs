/*
 * Fetches gift certificate data from "sync-gift-certificates" and replaces the model's version,
 * images and items with the reply's. Under Model.Lock, old certificate images are cleared from
 * ImagesCache before the new data is applied, and then an immediate model save is scheduled.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SyncGiftCertificatesTask : Task
    {
        public SyncGiftCertificatesTask(bool isNecessaryTask = false) : base("SyncGiftCertificatesTask", isNecessaryTask)
        {
        }

        public override void ExecuteTask()
        {
            var request = new SyncGiftCertificatesRequest();

            var requestData = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestData))
                throw new LpEmptyRequestException();

            var serverResponseString = ServerRequester.SendPostRequest(requestData, "sync-gift-certificates").Result;
            if (string.IsNullOrWhiteSpace(serverResponseString))
                throw new LpNoResponseException();

            var response = new SyncGiftCertificatesResponse(serverResponseString);
            lock (ModelFolder.Model.Lock)
            {
                // Called while the model still holds the previous image list, before that list is
                // overwritten.
                ImagesCache.DeleteOldGiftCertificatesImages();
                ApplyResponseToModel(response);
                Engine.ScheduleSaveModelImmediately();
            }
        }

        /// <summary>
        /// Each field is overwritten, not merged, so certificates missing from the reply disappear
        /// from the model.
        /// </summary>
        private void ApplyResponseToModel(SyncGiftCertificatesResponse response)
        {
            Engine.Instance.Model.GiftCertificateVersion = response.Version;
            Engine.Instance.Model.GiftCertificateImages = response.GiftCertificatesImages;
            Engine.Instance.Model.GiftCertificateItems = response.GiftCertificateItems;
        }
    }
}
