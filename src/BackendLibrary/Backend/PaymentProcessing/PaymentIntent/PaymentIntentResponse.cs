/*
 * Reads the processing server's reply to a payment intent. Parse takes the payment id and status
 * from the root element and an optional message. When a payment-info block is present, it also
 * reads the gateway parameters needed for the next step. The gate configured in the engine at
 * parse time decides which payment-info fields are read, so the other gate's fields stay null or
 * zero.
 */
using System;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.PaymentProcessing.PaymentIntent
{
    public class PaymentIntentResponse : Response
    {
        public enum PaymentIntentStatus
        {
            InProgress,
            Succeeded,
            NotAllowed,
            Error
        }

        public PaymentIntentStatus Status { get; set; }
        public int OrderId { get; set; }
        public int PaymentId { get; set; }
        public string Message { get; set; }
        public int CurrencyId { get; set; }
        public int SectorId { get; set; }
        public string Signature { get; set; }

        public string ShopId { get; set; }
        public string Scid { get; set; }
        public string CustomerNumber { get; set; }
        public string PaymentType { get; set; }
        public string OrderNumber { get; set; }

        public PaymentIntentResponse(string responseString)
            : base(responseString)
        { }

        public override void Parse()
        {
            // The payment-id attribute is read without a presence check, unlike the optional
            // elements below.
            PaymentId = Convert.ToInt32(RootElement.Attribute("payment-id").Value);

            var value = RootElement.GetAttributeValue("status");
            // An unlisted or missing status leaves Status unchanged, and on a fresh instance that
            // is InProgress, the enum's zero value.
            switch (value)
            {
                case "SUCCEEDED":
                    Status = PaymentIntentStatus.Succeeded;
                    break;
                case "IN_PROGRESS":
                    Status = PaymentIntentStatus.InProgress;
                    break;
                case "NOT_ALLOWED":
                    Status = PaymentIntentStatus.NotAllowed;
                    break;
                case "ERROR":
                    Status = PaymentIntentStatus.Error;
                    break;
            }

            // When there is no message element, Message becomes an empty string rather than null.
            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";


            if (RootElement.Contains("payment-info"))
            {
                var element = RootElement.Element("payment-info");

                // The engine's gate is read at this moment and not stored on the response. If the
                // configured gate changes between request and parse, a different set of fields is
                // filled.
                if (Engine.Instance.PaymentProcessingModel.PaymentGate == PaymentProcessingModel.Gate.Best2Pay)
                {
                    CurrencyId = Convert.ToInt32(element.Element("currency-id").Value);
                    SectorId = Convert.ToInt32(element.Element("sector-id").Value);
                    Signature = element.Element("signature").Value;
                    OrderId = Convert.ToInt32(element.Element("order-id").Value);
                }
                else if (Engine.Instance.PaymentProcessingModel.PaymentGate == PaymentProcessingModel.Gate.YandexMoney)
                {
                    ShopId = element.Element("shop-id").Value;
                    Scid = element.Element("scid").Value;
                    CustomerNumber = element.Element("customer-number").Value;
                    PaymentType = element.Element("payment-type").Value;
                    OrderNumber = element.Element("order-number").Value;
                }
            }
        }
    }
}
