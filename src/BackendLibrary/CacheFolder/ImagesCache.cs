/*
 * Caches downloaded image bytes in isolated storage, one file per image, named from the image
 * kind, URL and size. Every name starts with a prefix that embeds ImageCacheVersion, so changing
 * the version makes old files unreachable and DeleteGarbage removes them. Files are written and
 * read through SaveBytes and LoadBytes, so image bytes are stored raw, without the XOR of the
 * binary object path. Deletion works per image, per kind through prefix sweeps, or against the
 * gift certificate list in the engine model.
 */
using System;
using System.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;
using System.IO.IsolatedStorage;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.CacheFolder
{
    public class ImagesCache : Cache
    {
        // Изменять это значение ТОЛЬКО когда модель бэка меняется так, что контрол LazyImage "производит" новые urls
        // Чтобы кэш при миграции на новую версию обработать как плохие данные
        private const int ImageCacheVersion = 4;

        /// <summary>
        /// With version 4 this is "lpImage_4_"; the trailing underscore keeps it from matching
        /// files of a version such as 40.
        /// </summary>
        private static readonly string ImageCachePrefix = "lpImage_" + ImageCacheVersion + "_";

        private static readonly string CardPreviewImageCachePrefix = ImageCachePrefix + "preview";

        private static readonly string CardImageCachePrefix = ImageCachePrefix + "card-image";

        private static readonly string GiftCertificateImageCachePrefix = ImageCachePrefix + "gift_certificate-image";

        private static readonly string ParentSectionImageCachePrefix = ImageCachePrefix + "parent-section";

        private static readonly string ChildSectionImageCachePrefix = ImageCachePrefix + "child-section";

        /// <summary>
        /// GetFileNameForImage never produces this name; only DeleteAllSectionsImages uses it.
        /// </summary>
        private static readonly string ChildSectionArrowImageCacheName = ImageCachePrefix + "child-section-arrow";


        private static readonly string MenuCategoryImageCachePrefix = ImageCachePrefix + "menu-category";
        private static readonly string MenuItemPreviewImageCacheName = ImageCachePrefix + "menu-item-preview";
        private static readonly string MenuItemBigImageCacheName = ImageCachePrefix + "menu-item-big";
        private static readonly string MenuCardPreviewImageCacheName = ImageCachePrefix + "menu-card-preview";
        private static readonly string MenuCardImageCachePrefix = ImageCachePrefix + "menu-card-big";

        private static readonly string InfoScreenImageCachePrefix = ImageCachePrefix + "info-screen-image";

        /// <summary>
        /// SaveBytes already absorbs IOException itself; this catch logs any other failure as a
        /// warning, so saving never throws to the caller.
        /// </summary>
        public static void SaveImage(LPImage image, byte[] bytes)
        {
            try
            {
                SaveBytes(GetFileNameForImage(image), bytes);
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Cannot save image in cache", e);
            }
        }

        /// <summary>
        /// A missing file makes LoadBytes throw; the warning is logged and image.Image keeps its
        /// previous value, so a caller cannot tell from the call itself whether bytes were loaded.
        /// </summary>
        public static void LoadImage(LPImage image)
        {
            try
            {
                var filename = GetFileNameForImage(image);
                image.Image = LoadBytes(filename);
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Cannot load image in cache", e);
            }
        }

        /// <summary>
        /// An ImageType not listed leaves the prefix empty, so the name begins with the URL alone
        /// and no prefix sweep or garbage pass reaches that file.
        /// </summary>
        private static string GetFileNameForImage(LPImage image)
        {
            var filePrefix = "";
            switch (image.ImageType)
            {
                case LPImageType.CardImage:
                    filePrefix = CardImageCachePrefix;
                    break;
                case LPImageType.CardPreview:
                    filePrefix = CardPreviewImageCachePrefix;
                    break;
                case LPImageType.GiftCertificateImage:
                    filePrefix = GiftCertificateImageCachePrefix;
                    break;
                case LPImageType.ParentSection:
                    filePrefix = ParentSectionImageCachePrefix;
                    break;
                case LPImageType.ChildSection:
                    filePrefix = ChildSectionImageCachePrefix;
                    break;
                case LPImageType.MenuCategoryImage:
                    filePrefix = MenuCategoryImageCachePrefix;
                    break;
                case LPImageType.MenuItemImagePreview:
                    filePrefix = MenuItemPreviewImageCacheName;
                    break;
                case LPImageType.MenuItemImageBig:
                    filePrefix = MenuItemBigImageCacheName;
                    break;
                case LPImageType.MenuCardPreview:
                    filePrefix = MenuCardPreviewImageCacheName;
                    break;
                case LPImageType.MenuCardBig:
                    filePrefix = MenuCardImageCachePrefix;
                    break;
                case LPImageType.InfoScreenImage:
                    filePrefix = InfoScreenImageCachePrefix;
                    break;
            }
            // Example: a CardPreview image with URL "a.png" and size 120×80 becomes
            // "lpImage_4_preview" + "a.png" + "w120h80" = "lpImage_4_previewa.pngw120h80". The URL
            // goes in unchanged, so its characters become part of the file name.
            filePrefix = filePrefix + image.ImageUrl + "w" + image.Size.Width + "h" + image.Size.Height;
            return filePrefix;
        }

        public static void DeleteImage(LPImage lpImage)
        {
            try
            {
                DeleteFile(GetFileNameForImage(lpImage));
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Cannot delete image in cache", e);
            }
        }

        public static void DeleteAllImages()
        {
            DeleteAllFilesWithPrefix(ImageCachePrefix);
        }

        public static void DeleteAllSectionsImages()
        {
            // The child-section prefix is also the start of the arrow name, so arrow files are
            // already removed before the third call.
            DeleteAllFilesWithPrefix(ParentSectionImageCachePrefix);
            DeleteAllFilesWithPrefix(ChildSectionImageCachePrefix);
            DeleteAllFilesWithPrefix(ChildSectionArrowImageCacheName);
        }
        public static void DeleteAllCardsImages()
        {
            DeleteAllFilesWithPrefix(CardImageCachePrefix);
            DeleteAllFilesWithPrefix(CardPreviewImageCachePrefix);
        }

        public static void DeleteAllGiftCertificatesImages()
        {
            DeleteAllFilesWithPrefix(GiftCertificateImageCachePrefix);
        }

        /// <summary>
        /// Keeps gift certificate files whose name remainder, without the size suffix, equals a preview URL in the model and
        /// deletes the rest. Does nothing when the model has no list.
        /// </summary>
        public static void DeleteOldGiftCertificatesImages()
        {
            if (Engine.Instance.Model.GiftCertificateImages == null) return;
            var filesWithPrefix =
                IsolatedStorage.GetFileNames().Where(filename => filename.StartsWith(GiftCertificateImageCachePrefix));
            foreach (var fileName in filesWithPrefix)
            {
                // Example: "lpImage_4_gift_certificate-image" + "img/w1.png" + "w200h100" becomes
                // "img/w1.pngw200h100" here. LastIndexOf finds the size marker, because only
                // digits and "h" follow it, and the cut gives "img/w1.png" even though the URL
                // contains a "w" itself.
                var url = fileName.Replace(GiftCertificateImageCachePrefix, "");
                var sizeIndex = url.LastIndexOf('w');
                if (sizeIndex >= 0) url = url.Substring(0, sizeIndex);

                // Size is ignored in the comparison, so every cached size of a listed preview URL
                // is kept.
                var gcImage = Engine.Instance.Model.GiftCertificateImages.FirstOrDefault( image => image.PreviewImage.ImageUrl == url);
                if (gcImage == null) 
                    DeleteFile(fileName);
            }
        }

        public static void DeleteAllDeliveryImages()
        {
            DeleteAllFilesWithPrefix(MenuCategoryImageCachePrefix);
            DeleteAllFilesWithPrefix(MenuItemPreviewImageCacheName);
            DeleteAllFilesWithPrefix(MenuItemBigImageCacheName);
            DeleteAllFilesWithPrefix(MenuCardPreviewImageCacheName);
            DeleteAllFilesWithPrefix(MenuCardImageCachePrefix);
        }

        public static void DeleteGarbage()
        {
            // Clean garbage
            var notCachePrefixes =
                IsolatedStorage.GetFileNames().Where(filename =>
                    filename.StartsWith("lpImage_") && !filename.StartsWith(ImageCachePrefix));
            foreach (var cacheName in notCachePrefixes)
                DeleteFile(cacheName);
        }

        public static bool ImageExists(LPImage lpImage)
        {
            try
            {
                // Any exception, including one raised while building the name, is logged as an
                // error and yields false instead of propagating.
                var filename = GetFileNameForImage(lpImage);
                return !String.IsNullOrEmpty(filename) && FileExists(filename);
            }
            catch (Exception e)
            {
                LpLogger.LOG_E("Cant find image for method ImageExists", e);
            }
            return false;
        }
    }
}
