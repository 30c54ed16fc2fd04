/*
 * These classes hold the per-purpose data that PaymentIntentRequest.Generate writes into a payment
 * intent. Generate casts Handler with as to the class that matches HandlerType, so each type
 * string needs its own subclass. The pairs are: DONATION with DonationHandler, NV_SERVICE_ORDER
 * with NvServiceOrderHandler, BUY_CERTIFICATE with GiftCertificateHandler, PUBLIC_UTILITIES with
 * PublicUtilitiesHandler, and DELIVERY_ORDER with DeliveryOrderHandler.
 */
namespace BackendLibrary.Backend.PaymentProcessing.PaymentIntent
{
    public abstract class PaymentHandler
    {
        protected PaymentHandler()
        {
        }
    }

    public class GiftCertificateHandler : PaymentHandler
    {
        public int CertificateId
        {
            get;
            set;
        }

        public string CertificateEmail
        {
            get;
            set;
        }

        public int CertificateImageId
        {
            get;
            set;
        }
    }

    public class PublicUtilitiesHandler : PaymentHandler
    {
        public string PersonalAccount
        {
            get;
            set;
        }

        public decimal PurchaseAmount
        {
            get;
            set;
        }

        public string TechName
        {
            get;
            set;
        }
    }

    public class DonationHandler : PaymentHandler
    {
        public decimal PurchaseAmount
        {
            get;
            set;
        }

        public string PaymentSource
        {
            get;
            set;
        }

        public int PaymentPurposeId
        {
            get;
            set;
        }
    }

    /// <summary>
    /// This has the same shape as DeliveryOrderHandler but is kept as its own class, because
    /// Generate casts to the exact type. A DeliveryOrderHandler passed for NV_SERVICE_ORDER would
    /// cast to null.
    /// </summary>
    public class NvServiceOrderHandler : PaymentHandler
    {
        public decimal PurchaseAmount
        {
            get;
            set;
        }

        public int OrderId
        {
            get;
            set;
        }
    }

    public class DeliveryOrderHandler : PaymentHandler
    {
        public decimal PurchaseAmount
        {
            get;
            set;
        }

        public int OrderId
        {
            get;
            set;
        }
    }



}
