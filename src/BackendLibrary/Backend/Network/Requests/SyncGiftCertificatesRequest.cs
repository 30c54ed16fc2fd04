/*
 * Builds the sync-gift-certificates request body, which reports the gift certificate version
 * stored in the engine model together with the public id.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for sync-gift-certificates: public-id attribute and the client's certificates version.
    /// </summary>
    public class SyncGiftCertificatesRequest : Request
    {
        public SyncGiftCertificatesRequest() : base("sync-gift-certificates")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteStartElement("gift-certificates");
            // Written after WriteStartElement, so version is an attribute of gift-certificates
            // rather than of the request root.
            Writer.WriteAttributeString("version", Engine.Instance.Model.GiftCertificateVersion.ToString());
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
