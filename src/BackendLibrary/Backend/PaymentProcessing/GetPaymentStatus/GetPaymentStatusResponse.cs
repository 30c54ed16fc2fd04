/*
 * Reads the payment server's status reply into typed fields. Parse maps the status attribute to
 * the enum, then fills the order id and message, and, when a payment-info element is present, the
 * currency, sector and signature. Absent parts fall back to 0, an empty message or null.
 */
using System;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus
{
    public class GetPaymentStatusResponse : Response
    {
        public enum GetPaymentResponseStatus
        {
            InProgress,
            Succeeded,
            NotAllowed,
            Error
        }

        public GetPaymentResponseStatus Status { get; set; }

        public int OrderId { get; set; }

        public string Message { get; set; }

        public int CurrencyId { get; set; }

        public int SectorId { get; set; }

		public string Signature { get; set; }


        public GetPaymentStatusResponse(string responseString) : base(responseString)
        {
        }

        public override void Parse()
        {
            // An unknown or missing status matches no case and leaves Status at its default,
            // InProgress, so the polling task keeps asking.
            switch (RootElement.GetAttributeValue("status"))
            {
                case "SUCCEEDED":
                    Status = GetPaymentResponseStatus.Succeeded;
                    break;
                case "IN_PROGRESS":
                    Status = GetPaymentResponseStatus.InProgress;
                    break;
                case "NOT_ALLOWED":
                    Status = GetPaymentResponseStatus.NotAllowed;
                    break;
                case "ERROR":
                    Status = GetPaymentResponseStatus.Error;
                    break;
            }

            OrderId = RootElement.Contains("order-id") ? Convert.ToInt32(RootElement.GetAttributeValue("order-id")) : 0;

            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";

            // Once payment-info is present, all three children must be too, since each Value is
            // read with no check.
            if (RootElement.Contains("payment-info"))
            {
                var paymentInfoElement = RootElement.Element("payment-info");
                CurrencyId = Convert.ToInt32(paymentInfoElement.Element("currency-id").Value);
                SectorId = Convert.ToInt32(paymentInfoElement.Element("sector-id").Value);
                Signature = paymentInfoElement.Element("signature").Value;
            }
        }
    }
}
