/*
 * Records one card use of one of four kinds: discount, bonus, pay with points, or present.
 * Instances come only from the static factory methods. Each factory sets PendingType and passes
 * zero for every amount that does not apply to that kind, so a zero field can mean "not
 * applicable". All fields are readonly DataMembers except Discount, and ToString prints a
 * multi-line text summary.
 */
using BackendLibrary.Backend.ModelFolder.Cards;
using System;
using System.Runtime.Serialization;
using System.Text;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable, DataContract]
    public class Pending
    {
        [DataMember]
        public readonly PendingType PendingType;
        [DataMember]
        public readonly int CardId;
        [DataMember]
        public readonly int Amount;
        [DataMember]
        public readonly int Multiplier;
        [DataMember]
        public readonly int PointsSpent;
        [DataMember]
        public readonly ValidationInformation ValidationInfo;
        [DataMember]
        public readonly long UseTimestamp;
        [DataMember]
        public readonly string QRCode;
        /// <summary>
        /// This is the only member that can change after construction; the discount factory sets
        /// it, and every other factory starts it at zero.
        /// </summary>
        [DataMember]
        public int Discount { get; set; }

        /// <summary>
        /// Amount, multiplier and points spent are zero; only the discount carries a value.
        /// </summary>
        public static Pending CreateDiscountCardPending(int cardId, int discount, ValidationInformation validationInformation, long timestamp, string QRCode)
        {
            return new Pending(PendingType.DiscountCard, cardId, 0, 0, discount, validationInformation, timestamp, QRCode, 0);
        }

        /// <summary>
        /// Discount and points spent are zero; amount and multiplier come from the caller.
        /// </summary>
        public static Pending CreateBonusCardPending(int cardId, int amount, int multiplier, ValidationInformation validationInformation, long timestamp, string QRCode)
        {
            return new Pending(PendingType.BonusCard, cardId, amount, multiplier, 0, validationInformation, timestamp, QRCode, 0);
        }

        /// <summary>
        /// Like a bonus pending, but it also carries the number of points spent.
        /// </summary>
        public static Pending CreatePayWithPointsCardPending(int cardId, int amount, int multiplier, ValidationInformation validationInformation, long timestamp, string QRCode, int pointsSpent)
        {
            return new Pending(PendingType.PayWithPointsCard, cardId, amount, multiplier, 0, validationInformation, timestamp, QRCode, pointsSpent);
        }

        /// <summary>
        /// Carries only the card, validation data, timestamp and QR code; every number is zero.
        /// </summary>
        public static Pending CreatePresentPending(int cardId, ValidationInformation validationInformation, long timestamp, string QRCode)
        {
            return new Pending(PendingType.Present, cardId, 0, 0, 0, validationInformation, timestamp, QRCode, 0);
        }

        /// <summary>
        /// Private, so every instance goes through one of the factories above.
        /// </summary>
        private Pending(PendingType pendingType, int cardId, int amount, int multiplier, int discount, ValidationInformation validationInfo, long useTimestamp, string qrCode, int pointsSpent)
        {
            this.PendingType = pendingType;
            this.CardId = cardId;
            this.Amount = amount;
            this.Multiplier = multiplier;
            this.Discount = discount;
            this.ValidationInfo = validationInfo;
            this.UseTimestamp = useTimestamp;
            this.QRCode = qrCode;
            this.PointsSpent = pointsSpent;
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine("Pending");
            result.AppendLine(" - pendingType: " + PendingType);
            result.AppendLine(" - CardId: " + CardId);
            result.AppendLine(" - amount: " + Amount);
            result.AppendLine(" - multiplier: " + Multiplier);
            result.AppendLine(" - UseTimestamp: " + UseTimestamp);
            result.AppendLine(" - pointsSpent: " + PointsSpent);
            // Reads ValidationInfo.ClientCouponId, so a Pending built with null validation info
            // throws NullReferenceException here; Discount and QRCode are not printed.
            result.AppendLine(" - clientCouponId: " + ValidationInfo.ClientCouponId);
            return result.ToString();
        }
    }
}
