/*
 * Loads LPImage content from the disk image cache or, failing that, from the model's image
 * servers, and tells the frontend which model object now has its picture. DownloadImageFromInet
 * checks memory, then ImagesCache, then the network, and saves fetched bytes to ImagesCache so
 * later calls stop at the cache step; LoadImageFromCache reads only that cache. The current image
 * server is held by Engine, and failed attempts call Engine.SwitchImageServer, so the next
 * download in any task starts from whichever server was left current. ActionAfterImageLoaded maps
 * an image type to one frontend update.
 */
using System;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public abstract class AbstractLoadImageTask:Task
    {
        protected AbstractLoadImageTask(string taskName, bool isNecessaryTask = false)
            : base(taskName, isNecessaryTask)
        {
        }

        /// <summary>
        /// Does nothing when the image is already loaded or the cache has no entry for it, so
        /// repeated calls don't reload.
        /// </summary>
        protected void LoadImageFromCache(LPImage image)
        {
            if (image.IsLoaded())
            {
                return;
            }
            if (!ImagesCache.ImageExists(image))
            {
                return;
            }
            ImagesCache.LoadImage(image);

        }

        /// <summary>
        /// Network failures are logged per attempt and not thrown, so callers learn the outcome
        /// only from the image and the cache state.
        /// </summary>
        protected void DownloadImageFromInet(LPImage image,bool keepImageInRAM = false)
        {
            if (image.IsLoaded())
            {
                return;
            }
            // A cached copy ends the call without network use; with keepImageInRAM false the image
            // stays unloaded even though the file exists.
            if (ImagesCache.ImageExists(image))
            {
                if (keepImageInRAM)
                {
                    LoadImageFromCache(image);
                }
                return;
            }

            if (string.IsNullOrWhiteSpace(image.ImageUrl))
            {
                LpLogger.LOG_W("Can't download image " + image.ImageType + " (ID: " + image.ObjectId + ") because of empty md5");
                return;
            }

            DownloadImageRequest request = new DownloadImageRequest(image);
            string downloadRequest = request.GenerateRequestAndCatchExceptions();
            // One attempt per configured image server. With 3 servers: attempt 0 throws and
            // switches server, attempt 1 gets null with status 503 and switches again, and attempt
            // 2 succeeds, saves and breaks. With zero servers the loop never runs and nothing is
            // downloaded.
            int imageServersCount = Engine.Instance.Model.ImageServers.Count;
            for (int attempt = 0; attempt < imageServersCount; attempt++)
            {
                try
                {
                    byte[] imageBytes = null;
                    try
                    {
                        imageBytes =
                                ServerRequester.SendGetRequest(downloadRequest, ToString(),
                                                               Engine.CurrentImageServer.Url,30000)
                                               .Result;
                    }
                    catch (Exception e)
                    {
                        LpLogger.LOG_W("Can't download image " + image + " from " + Engine.CurrentImageServer + ", attempt = " + attempt + ", error:" + e.Message);
                        Engine.SwitchImageServer();
                        continue;
                    }

                    if (imageBytes == null)
                    {
                        int responseStatusCode = ServerRequester.CurrentStatusCode;
                        // A 4xx status such as 404, read from ServerRequester right after the
                        // call, stops all attempts, so no other server is tried.
                        if (responseStatusCode >= 400 && responseStatusCode < 500)
                        {
                            attempt = imageServersCount - 1;
                            LpLogger.LOG_W("Error image server code for image: " + image.ObjectId + " " + image.ImageType + " : " + responseStatusCode);
                            break;
                        }
                        // Only a 5xx status switches servers; a null body with any other status,
                        // such as 0 or 302, retries the same server on the next attempt.
                        if (responseStatusCode >= 500 && responseStatusCode < 600)
                        {
                            Engine.SwitchImageServer();
                        }
                        continue;
                    }
                    // Bad bytes throw into the outer catch, which logs and moves on to the next
                    // attempt without switching server. An exception from SaveImage takes the same
                    // path.
                    if (!AbstractSimpleServerRequester.ImageBytesCorrect(imageBytes))
                    {
                        throw new LpWrongBytesForImageException(downloadRequest);
                    }
                    ImagesCache.SaveImage(image, imageBytes);
                    if (keepImageInRAM)
                    {
                        image.Image = imageBytes;
                    }

                    attempt = imageServersCount - 1;
                    break;
                }
                catch (Exception)
                {
                    LpLogger.LOG_W("Can't download image " + image + ", attempt = " + attempt);
                }
            }

        }

        /// <summary>
        /// Looks up the owning object by ObjectId and calls the matching frontend refresh. Menu
        /// item and menu card previews share UpdateMenuItemPreviewImage, and both big types share
        /// UpdateMenuItemBigImage; other types do nothing. Cards, sections, categories and menu
        /// items go to the frontend as they were looked up, while a gift certificate image is
        /// reported only when one with that Id exists.
        /// </summary>
        protected void ActionAfterImageLoaded(LPImage image)
        {
            LPImageType type = image.ImageType;
            if (type == LPImageType.CardPreview)
            {
                Card cachedCard = Engine.Instance.Model.GetCard((image.ObjectId));

                LpBackend.Instance.Frontend.UpdatePreviewImage(cachedCard);

            }
            else if (type == LPImageType.CardImage)
            {
                Card cachedCard = Engine.Instance.Model.GetCard((image.ObjectId));
                LpBackend.Instance.Frontend.OnCouponImageLoaded(cachedCard);
            }
            else if (type == LPImageType.ParentSection)
            {
                // A parent section image redraws the whole main screen instead of a single item.
                LpBackend.Instance.Frontend.UpdateMainScreen(false);
            }
            else if (type == LPImageType.ChildSection)
            {
                ChildSection cachedChildSection =
                        (Section.GetSectionById(image.ObjectId) as ChildSection);
                LpBackend.Instance.Frontend.UpdateChildSectionImage(cachedChildSection);
            }
            else if (type == LPImageType.MenuCategoryImage)
            {
                MenuCategory menuCategory = MenuCategory.FindCategoryById(image.ObjectId);
                LpBackend.Instance.Frontend.UpdateCategoryPreviewImage(menuCategory);
            }
            else if (type == LPImageType.MenuItemImagePreview)
            {
                MenuCard menuItem = Engine.Instance.Model.Menu.FindMenuItemById(image.ObjectId);
                LpBackend.Instance.Frontend.UpdateMenuItemPreviewImage(menuItem);
            }
            else if (type ==  LPImageType.MenuItemImageBig)
            {
                MenuCard menuItem = Engine.Instance.Model.Menu.FindMenuItemById(image.ObjectId);
                LpBackend.Instance.Frontend.UpdateMenuItemBigImage(menuItem);
            }
            else if (type == LPImageType.MenuCardPreview)
            {
                MenuCard menuItem = Engine.Instance.Model.Menu.FindMenuItemById(image.ObjectId);
                LpBackend.Instance.Frontend.UpdateMenuItemPreviewImage(menuItem);
            }
            else if (type == LPImageType.MenuCardBig)
            {
                MenuCard menuItem = Engine.Instance.Model.Menu.FindMenuItemById(image.ObjectId);
                LpBackend.Instance.Frontend.UpdateMenuItemBigImage(menuItem);
            }
            else if (type == LPImageType.GiftCertificateImage)
            {
                GiftCertificateImage giftCertificateImage =
                        Engine.Instance.Model.GiftCertificateImages.FirstOrDefault(
                                                                                   (certificateImage) =>
                                                                                   certificateImage.Id ==
                                                                                   image.ObjectId);
                if (giftCertificateImage != null)
                {
                    LpBackend.Instance.Frontend.UpdateGiftCertificateImage(
                                                                           giftCertificateImage);
                }
            }
        }

    }
}
