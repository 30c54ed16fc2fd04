using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for check-promo-code: public-id attribute, then the entered code in a value attribute.
    /// </summary>
    public class CheckPromoCodeRequest : Request
    {
        public CheckPromoCodeRequest() : base("check-promo-code")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteStartElement("promo-code");
            Writer.WriteAttributeString("value", Engine.Instance.Model.EnteredPromoCode.ToString());
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
