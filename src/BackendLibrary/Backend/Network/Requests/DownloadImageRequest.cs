using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// GET image: the url part added to the image server's url, "/" + image-url-part with the
    /// wanted width and height, e.g. "/abc.png?width=800&amp;height=400".
    /// </summary>
    public class DownloadImageRequest : Request
    {
        private readonly LPImage _image;

        public DownloadImageRequest(LPImage image) : base("download-image")
        {
            _image = image;
        }

        public override void Generate()
        {
            Writer.WriteRaw("/" + _image.ImageUrl + "?width=" + _image.Size.Width + "&height=" + _image.Size.Height);
        }
    }
}
