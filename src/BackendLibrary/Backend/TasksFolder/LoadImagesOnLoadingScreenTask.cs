/*
 * Loads the images the loading screen needs: the bonus card preview, the start present preview and
 * the partner info-screen image. Each image comes from the cache when present, or from the network
 * only when enabled. All loads run under Model.Lock, and each is wrapped so that one failure is
 * logged and does not stop the others. The optional continuation runs afterwards, outside the
 * lock.
 */
#region using
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;
#endregion

namespace BackendLibrary.Backend.TasksFolder
{
	public class LoadImagesOnLoadingScreenTask : AbstractLoadImageTask
	{
		/// <summary>
		/// When false, an image missing from the cache stays unloaded.
		/// </summary>
		private readonly bool _useNetwork;
		/// <summary>
		/// Null means nothing runs after the loads.
		/// </summary>
		private readonly Action _continuationAction;

		public LoadImagesOnLoadingScreenTask (bool useNetwork, Action continuationAction = null) : 
		base ("LoadImagesOnLoadingScreenTask", true)
		{
			_useNetwork = useNetwork;
			_continuationAction = continuationAction;
		}

		public override void ExecuteTask ()
		{
			// The lock is held across all three loads, network downloads included.
			lock (Model.Lock) {
				try {
					if (Engine.Instance.Model.BonusCard != null) {
						LoadImage (Engine.Instance.Model.BonusCard.PreviewImage);
					}
				} catch (Exception ex) {
					LpLogger.LOG_W ("Cannot download necessary image for bonuscard", ex);
				}
                    
				try {
					// A start present id that matches no card gives null here, and the load is
					// skipped.
					Card startPresent = Engine.Instance.Model.GetCard (Engine.Instance.Model.StartPresentId);
					if (startPresent != null) {
						LoadImage (startPresent.PreviewImage);
					}
				} catch (Exception ex) {
					LpLogger.LOG_W ("Cannot download necessary image for startPresent", ex);
				}

				try {
					// A null PartnerInfo throws here, and the catch below logs it as a warning.
					if (!string.IsNullOrWhiteSpace (Engine.Instance.Model.PartnerInfo.ImageUrl)) {
						LoadImage (Engine.Instance.Model.PartnerInfo.InfoScreenImage);
					}
				} catch (Exception ex) {
					LpLogger.LOG_W ("Cannot download necessary image for PartnerInfo", ex);
				}
			}
            
			// Runs even when every load failed, because each failure was caught above.
			if (_continuationAction != null) {
				_continuationAction ();
			}
		}

		/// <summary>
		/// Checks in order: already loaded, then cache, then network; the first match wins.
		/// </summary>
		private void LoadImage (LPImage image)
		{
			if (image.IsLoaded ()) {
				return;
			}

			if (ImagesCache.ImageExists (image)) {
				LoadImageFromCache (image);
			} else if (_useNetwork == true) {
				DownloadImageFromInet (image, true);
			}
		}
	}
}
