/*
 * Builds the XML body that polls the payment server for the outcome of one payment. Generate
 * writes the client attributes from the engine model, then remember-bank-card and payment-id child
 * elements taken from the properties the caller sets.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus
{
    [XmlRoot(ElementName="get-payment-status")]
    public class GetPaymentStatusRequest
    {
        [XmlAttribute(AttributeName = "public-client-id")]
        public int PublicClientId { get; set; }
        [XmlAttribute(AttributeName = "client-login")]
        public string ClientLogin { get; set; }
        [XmlElement("remember-bank-card")]
        public bool RememberBankCard { get; set; }
        [XmlElement("payment-id")]
        public int PaymentId { get; set; }

        public string Generate()
        {
            var sb = new StringBuilder();
            var xmlWr = XmlWriter.Create(sb);

            xmlWr.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            xmlWr.WriteStartElement("get-payment-status");

            xmlWr.WriteAttributeString("public-client-id", Engine.Instance.Model.PublicId.ToString());
            xmlWr.WriteAttributeString("client-login", Engine.Instance.Model.ClientId);

            xmlWr.WriteStartElement("remember-bank-card");
            // WriteValue on a bool writes the XML schema form, true or false in lower case.
            xmlWr.WriteValue(RememberBankCard);
            xmlWr.WriteEndElement();

            xmlWr.WriteStartElement("payment-id");
            xmlWr.WriteValue(PaymentId);
            xmlWr.WriteEndElement();

            xmlWr.WriteEndElement();

            // Close flushes the writer so sb holds the finished document before it is read.
            xmlWr.Close();
            xmlWr.Dispose();

            return sb.ToString().Replace("utf-16", "utf-8");
        }
    }
}
