/*
 * Builds the XML body that asks the payment server to drop one saved bank card. The
 * forget-bank-card root carries the client's public id and login from the engine model, and its
 * one bank-card child holds the card's id.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.PaymentProcessing.Internal;

namespace BackendLibrary.Backend.PaymentProcessing.ForgetBankCard
{
    public class ForgetBankCardRequest
    {
        public string Generate(BankCard card)
        {
            var sb = new StringBuilder();
            var xmlWr = XmlWriter.Create(sb);

            xmlWr.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            xmlWr.WriteStartElement("forget-bank-card");

            xmlWr.WriteAttributeString("public-client-id", Engine.Instance.Model.PublicId.ToString());
            xmlWr.WriteAttributeString("client-login", Engine.Instance.Model.ClientId);

            xmlWr.WriteStartElement("bank-card");
            xmlWr.WriteAttributeString("bank-card-id", card.BankCardId.ToString());
            xmlWr.WriteEndElement();

            xmlWr.WriteEndElement();

            // Closing flushes the writer into the StringBuilder, so sb holds the whole document
            // only after this point.
            xmlWr.Close();
            xmlWr.Dispose();

            return sb.ToString().Replace("utf-16", "utf-8");
        }
    }
}
