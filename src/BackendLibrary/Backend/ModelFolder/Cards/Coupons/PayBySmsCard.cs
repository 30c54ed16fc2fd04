/*
 * A coupon card that carries the texts, default sum and phone number for paying by SMS. All five
 * values are data members, so they are kept through DataContract serialization.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using BackendLibrary.Backend.Utils;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [Serializable]
    [DataContract]
    public class PayBySmsCard : Coupon
    {
        [DataMember] public string PaymentButtonText;
        [DataMember] public string SmsPaymentDetails;
        [DataMember] public int DefaultSumValue;
        [DataMember] public string SmsPhoneNumber;
        [DataMember] public string SumText;

        #region Constructor

        /// <summary>
        /// Coupon receives the common arguments unchanged. The five SMS values are stored as given
        /// without checks, so null texts or a zero default sum are kept.
        /// </summary>
        public PayBySmsCard(int id, long version, string previewText, string shortDescription, string offerDetails, int priority, int sectionId,
            string paymentButtonText, string smsPaymentDetails, int defaultSumValue, string smsPhoneNumber, string sumText, string imageUrl) :
            base(id, version, previewText, shortDescription, offerDetails, priority, sectionId, imageUrl)
        {
            PaymentButtonText = paymentButtonText;
            SmsPaymentDetails = smsPaymentDetails;
            DefaultSumValue = defaultSumValue;
            SmsPhoneNumber = smsPhoneNumber;
            SumText = sumText;
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Writes a type-name line, then the base card text, then one line per SMS field.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("PayBySmsCard");

            sb.Append(base.ToString());

            sb.AppendLine(" - paymentButtonText: " + PaymentButtonText);
            sb.AppendLine(" - smsPaymentDetails: " + SmsPaymentDetails);
            sb.AppendLine(" - defaultSumValue: " + DefaultSumValue);
            sb.AppendLine(" - smsPhoneNumber: " + SmsPhoneNumber);
            sb.AppendLine(" - sumText: " + SumText);

            return sb.ToString();
        }

        #endregion
    }
}
