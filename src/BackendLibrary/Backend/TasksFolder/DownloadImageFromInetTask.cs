/*
 * Runs DownloadImageFromInet for one image and then a continuation. By default the continuation
 * refreshes the frontend through ActionAfterImageLoaded once the image is in memory.
 */
using System;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class DownloadImageFromInetTask : AbstractLoadImageTask
    {
        private readonly LPImage _image;
        private readonly bool _keepInRam;
        private readonly Action _successContinuationAction;
        public DownloadImageFromInetTask(LPImage image, bool keepInRAM = true, Action successContinuationAction = null)
            : base("DownloadImageFromInetTask for image " + image, false)
        {
            _image = image;
            _keepInRam = keepInRAM;
            _successContinuationAction = successContinuationAction;
            if (successContinuationAction == null)
            {
                _successContinuationAction = ContinuationAction;
            }
        }
        public override void ExecuteTask()
        {
            DownloadImageFromInet(_image,_keepInRam);
            // Runs after the download returns, including when every attempt failed and was only
            // logged.
            _successContinuationAction();

        }
    
        public void ContinuationAction()
        {
            if (_image.IsLoaded())
            {
                ActionAfterImageLoaded(_image);
            }
        }
    }
}
