/*
 * Loads a list of images from the image cache, then runs the post-load action for each image that
 * actually loaded.
 */
#region using
using System.Collections.Generic;
using BackendLibrary.UtilsFolder;
using BackendLibrary.CacheFolder;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
	public class LoadImagesFromCacheTask : AbstractLoadImageTask
	{
		private readonly List<LPImage> _images;

		public LoadImagesFromCacheTask (List<LPImage> images) :
		base ("LoadImagesFromCacheTask", false)
		{
			_images = images;
		}

		/// <summary>
		/// Wraps a single image in a one-element list so both constructors share one path.
		/// </summary>
		public LoadImagesFromCacheTask (LPImage image) :
			this (new List<LPImage>(){image})
		{
		}

		public override void ExecuteTask ()
		{
			foreach (LPImage img in _images) {
				LoadImageFromCache (img);
			}

			// A second pass runs the actions only after every cache load has been tried; images
			// that failed to load get no action.
			foreach (LPImage img in _images) {
				if (img.IsLoaded ()) {
					ActionAfterImageLoaded (img);
				}
			}
		}
	}
}
