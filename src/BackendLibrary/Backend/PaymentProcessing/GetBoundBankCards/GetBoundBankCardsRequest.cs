/*
 * Builds the XML body that asks the payment server for the client's saved bank cards: an empty
 * get-bound-bank-cards element whose two attributes identify the client from the engine model.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.PaymentProcessing.GetBoundBankCards
{
    public class GetBoundBankCardsRequest
    {
        public string Generate()
        {
            var sb = new StringBuilder();
            var xmlWr = XmlWriter.Create(sb);

            xmlWr.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            xmlWr.WriteStartElement("get-bound-bank-cards");

            xmlWr.WriteAttributeString("public-client-id", Engine.Instance.Model.PublicId.ToString());
            xmlWr.WriteAttributeString("client-login", Engine.Instance.Model.ClientId);

            xmlWr.WriteEndElement();

            // Close flushes the writer, so sb holds the finished document before it is read below.
            xmlWr.Close();
            xmlWr.Dispose();

            return sb.ToString().Replace("utf-16", "utf-8");
        }
    }
}
