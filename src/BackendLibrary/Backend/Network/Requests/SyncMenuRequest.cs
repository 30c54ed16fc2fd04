using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for sync-menu: public-id attribute and the client's menu version, 0 with no menu.
    /// </summary>
    public class SyncMenuRequest : Request
    {
        public SyncMenuRequest() : base("sync-menu")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteStartElement("menu");
            Writer.WriteAttributeString("version", Engine.Instance.Model.Menu != null ? Engine.Instance.Model.Menu.Version.ToString() : "0");
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
