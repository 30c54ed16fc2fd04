/*
 * Builds the XML body of a payment intent by hand. The payment-intent root carries the client's
 * public id and login, an optional bank card id, the handler type, the purchase amount and an
 * optional fee, plus one nested element whose name and fields depend on HandlerType. Callers fill
 * BankCardId, HandlerType, PurchaseAmount, Fee and a Handler of the matching subclass, then call
 * Generate for the string. The engine's payment processing model decides whether a fee is written,
 * not the Fee value itself.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.PaymentProcessing.PaymentIntent
{
    /// <summary>
    /// These serializer attributes describe an XML shape, but Generate writes every node itself and
    /// does not read them. HandlerType and Fee carry no mapping attribute at all.
    /// </summary>
    [XmlRoot(ElementName = "payment-intent")]
    [KnownType(typeof(Renci.SshNet.Common.BigInteger))]
    public class PaymentIntentRequest
    {
        [XmlAttribute(AttributeName = "public-client-id")]
        public int PublicClientId
        {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "client-login")]
        public string ClientLogin
        {
            get;
            set;
        }

        [XmlElement(ElementName = "bank-card-id")]
        public int BankCardId
        {
            get;
            set;
        }

        public string HandlerType
        {
            get;
            set;
        }

        [XmlElement(ElementName = "purchase-amount")]
        public decimal PurchaseAmount
        {
            get;
            set;
        }

        public decimal Fee
        {
            get;
            set;
        }

        [XmlAnyElement]
        public PaymentHandler Handler
        {
            get;
            set;
        }

        public string Generate()
        {

            StringBuilder sb = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(sb);
            writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            writer.WriteStartElement("payment-intent");
            // The root's attributes come from Engine.Instance.Model; the PublicClientId and
            // ClientLogin properties are never read here.
            writer.WriteAttributeString("public-client-id", Engine.Instance.Model.PublicId.ToString());
            writer.WriteAttributeString("client-login", Engine.Instance.Model.ClientId);
            // Zero means no card was chosen, so the bank-card-id element is left out entirely.
            if (BankCardId != 0)
            {
                writer.WriteStartElement("bank-card-id");
                writer.WriteValue(BankCardId);
                writer.WriteEndElement();
            }
            writer.WriteStartElement("handler-type");
            writer.WriteValue(HandlerType);
            writer.WriteEndElement();
            writer.WriteStartElement("purchase-amount");
            // The "F" format with en-US gives two decimals and a dot separator whatever the device
            // locale, so 1234.5 becomes 1234.50; every amount below uses the same format.
            writer.WriteValue(PurchaseAmount.ToString("F", new CultureInfo("en-US")));
            writer.WriteEndElement();
            // The fee element appears only when the model's commission for the current process
            // type is above zero, so a nonzero Fee is not sent when the commission is zero.
            if (Engine.Instance.PaymentProcessingModel.NeedToShowComission())
            {
                writer.WriteStartElement("fee");
                writer.WriteValue(Fee.ToString("F", new CultureInfo("en-US")));
                writer.WriteEndElement();
            }
            // Each case casts Handler with as to its own subclass, and a Handler of another type
            // casts to null. HandlerType and Handler must therefore be set together.
            switch (HandlerType)
            {
                case "DONATION":
                    writer.WriteStartElement("donation");
                    writer.WriteStartElement("purchase-amount");
                    writer.WriteValue((Handler as DonationHandler).PurchaseAmount.ToString("F", new CultureInfo("en-US")));
                    writer.WriteEndElement();
                    writer.WriteStartElement("payment-source");
                    writer.WriteValue((Handler as DonationHandler).PaymentSource);
                    writer.WriteEndElement();
                    writer.WriteStartElement("payment-purpose-id");
                    writer.WriteValue((Handler as DonationHandler).PaymentPurposeId); // id цели пожертвования
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    break;
                case "NV_SERVICE_ORDER":
                    writer.WriteStartElement("nv-service-order");
                    writer.WriteStartElement("purchase-amount");
                    writer.WriteValue((Handler as NvServiceOrderHandler).PurchaseAmount.ToString("F", new CultureInfo("en-US")));
                    writer.WriteEndElement();
                    writer.WriteStartElement("order-id");
                    writer.WriteValue((Handler as NvServiceOrderHandler).OrderId.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    break;
                case "BUY_CERTIFICATE":
                    writer.WriteStartElement("certificate");
                    writer.WriteStartElement("certificate-id");
                    writer.WriteValue((Handler as GiftCertificateHandler).CertificateId);
                    writer.WriteEndElement();
                    writer.WriteStartElement("certificate-image-id");
                    writer.WriteValue((Handler as GiftCertificateHandler).CertificateImageId);
                    writer.WriteEndElement();
                    writer.WriteStartElement("delivery-email");
                    writer.WriteValue((Handler as GiftCertificateHandler).CertificateEmail);
                    writer.WriteEndElement();
                    writer.WriteEndElement();  
                    break;
                case "PUBLIC_UTILITIES":
                    writer.WriteStartElement("public-utilities");
                    writer.WriteStartElement("personal-account");
                    writer.WriteValue((Handler as PublicUtilitiesHandler).PersonalAccount);
                    writer.WriteEndElement();
                    writer.WriteStartElement("purchase-amount");
                    writer.WriteValue((Handler as PublicUtilitiesHandler).PurchaseAmount.ToString("F", new CultureInfo("en-US")));
                    writer.WriteEndElement();
                    writer.WriteStartElement("tech-name");
                    writer.WriteValue((Handler as PublicUtilitiesHandler).TechName);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    break;
                case "DELIVERY_ORDER":
                    writer.WriteStartElement("delivery-order");
                    writer.WriteStartElement("purchase-amount");
                    writer.WriteValue((Handler as DeliveryOrderHandler).PurchaseAmount.ToString("F", new CultureInfo("en-US")));
                    writer.WriteEndElement();
                    writer.WriteStartElement("order-id");
                    writer.WriteValue((Handler as DeliveryOrderHandler).OrderId.ToString());
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    break;
                // Registration carries no handler element, so the intent holds only the common
                // fields.
                case "VERA_REGISTER":
                    break;
                // An unknown type is only logged; the request is still produced, without a handler
                // element.
                default:
                    LpLogger.LOG_E("Invalid handler type: " + HandlerType);
                    break;
            }
            writer.WriteEndElement();
            // Close flushes the writer into sb, so sb must not be read before this point or
            // buffered output could be missing.
            writer.Close();
            writer.Dispose();

            // The replace swaps every "utf-16" substring in the whole output for "utf-8",
            // including any that appear inside element values.
            return sb.ToString().Replace("utf-16", "utf-8");
        }
    }
}
