/*
 * Holds the state of one payment in progress and works out its commission. The process type picks
 * where the commission percentage comes from, and the amount helpers apply that percentage to
 * Amount with two-decimal rounding. PaymentIntentRequest.Generate calls NeedToShowComission to
 * decide whether to send a fee. The Donation and PublicUtilities types need MakePaymentCard or
 * Bill set before Commission is read.
 */
using System;
using System.Collections.Generic;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.PaymentProcessing.PaymentIntent;
using TorriDor.ModelFolder.Cards.Coupons;

namespace BackendLibrary.Backend.PaymentProcessing
{
    public class PaymentProcessingModel
    {
        public enum Gate
        {
            Best2Pay = 0,
            YandexMoney
        }

        public List<BankCard> BankCards { get; set; }
        public PaymentIntentTask.PaymentProcessType Type { get; set; }
        public int CertificateId { get; set; }
        public int CertificateImageId { get; set; }
        public decimal Amount { get; set; }
        public int OrderId { get; set; }
        public string Email { get; set; }
        public int PaymentId { get; set; }
        public Bill Bill { get; set; }
        public int DonationId { get; set; }
        public MakePaymentCard MakePaymentCard { get; set; }
        public int DeliveryOrderId { get; set; }

        /// <summary>
        /// The gate is not stored here. Each read goes to Engine.Instance.Model, so it follows the
        /// engine's current setting.
        /// </summary>
        public Gate PaymentGate
        {
            get
            {
                return Engine.Instance.Model.PPServerGate;
            }
        }

        /// <summary>
        /// The commission is a percentage, as the /100 in the amount helpers shows. BuyCertificate,
        /// VeraRegister and every type not listed give 0.
        /// </summary>
        public decimal Commission
        {
            get
            {
                switch (Type)
                {
                    case PaymentIntentTask.PaymentProcessType.VeraRegister:
                        return 0;
                    case PaymentIntentTask.PaymentProcessType.Donation:
                        return MakePaymentCard.Commission;
                    case PaymentIntentTask.PaymentProcessType.BuyCertificate:
                        return 0;  //certificates have no comission
                    case PaymentIntentTask.PaymentProcessType.PublicUtilities:
                        return Bill.Commission;
                    case PaymentIntentTask.PaymentProcessType.NvServiceOrder:
                        return Engine.Instance.Model.Menu.Commission;
                    default:
                        return 0;
                }
            }
        }

        public bool NeedToShowComission()
        {
            return Commission > 0;
        }

        public PaymentProcessingModel(PaymentIntentTask.PaymentProcessType type)
        {
            Type = type;
        }

        /// <summary>
        /// This sets Amount as a side effect, so later calls to the amount helpers use this sum.
        /// The total is converted back to double before formatting.
        /// </summary>
        public string GetFormattedSumWithCommission(double sum)
        {
            Amount = Convert.ToDecimal(sum);
            decimal commissionAmount = GetCommissionAmount();

            string formattedSum = LpBackend.Instance.FormatInputSumForPayment((double)commissionAmount);

            return LpBackend.Instance.CurrencyFormat(formattedSum);
        }

        /// <summary>
        /// Returns the total including commission: Commission 2 on Amount 150 gives 2/100*150+150 =
        /// 153.00. Math.Round defaults to banker's rounding, so 100.125 becomes 100.12.
        /// </summary>
        public decimal GetCommissionAmount()
        {
            return Math.Round(Commission / 100 * Amount + Amount, 2);
        }

        /// <summary>
        /// Returns the commission alone, with the same rounding: 1.5 on 10.10 gives 0.1515, which
        /// rounds to 0.15.
        /// </summary>
        public decimal GetCommissionOnlyAmount()
        {
            return Math.Round(Commission / 100 * Amount,2); 
        }
    }
}
