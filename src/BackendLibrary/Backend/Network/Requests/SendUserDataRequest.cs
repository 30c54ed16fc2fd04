using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for send-user-data: public-id attribute, then the answered partner questions in
    /// user-entered-personal-info, as in sync.
    /// </summary>
    public class SendUserDataRequest : Request
    {
        public SendUserDataRequest() : base("send-user-data")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteStartElement("user-entered-personal-info");
            Writer.WriteQuestions(Engine.Instance.Model.PartnerInfo.Questions);
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
