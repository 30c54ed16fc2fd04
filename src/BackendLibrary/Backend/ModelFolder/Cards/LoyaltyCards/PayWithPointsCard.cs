/*
 * Loyalty card that lets a purchase be paid with points, converting between points and currency
 * using a per-card rate. Validate is the main flow. It refuses to run while a validation screen is
 * already open and consumes the newest stored validation info. From it, Validate builds the QR
 * code string, records a pending operation and deducts the points from the model. It then
 * schedules a save, shows the validation screen and schedules a sync. The points balance, the
 * pendings and the screen flag live on the shared Engine model and statics.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Utils;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards
{
    [Serializable]
    [DataContract]
    public class PayWithPointsCard : LoyaltyCard
    {
        [DataMember] public readonly int PurchaseMin;

        [DataMember] public readonly int PurchaseMax;

        [DataMember] public readonly int Multiplier;
        
        [DataMember] public readonly string ShortTitle;
        [DataMember] public readonly string Description;
        [DataMember] public readonly string SumEnterText;
        [DataMember] public readonly string QRCodeScreenText;
        /// <summary>
        /// Currency per point. AmountLimit multiplies the point balance by it, and PointsToSpend
        /// divides by it.
        /// </summary>
        [DataMember] public readonly double PointsToAmountConversionRate;

        public string PriceInCurrencyLimit
        {
            get { return PurchaseAmount.IncreaseCurrencyRanc(AmountLimit, Multiplier); }
        }

        /// <summary>
        /// The reciprocal of the rate, in points per currency unit. A rate of 0.1 gives 10.
        /// </summary>
        public double AmountToPointsConversionRate
        {
            get { return 1 / PointsToAmountConversionRate; }
        }
        /// <summary>
        /// Floors the converted balance so the limit never exceeds what the points cover. For
        /// example, 255 points at 0.1 gives 25.5, which floors to 25.
        /// </summary>
        public int AmountLimit
        {
            get
            {
                return
                    (int)Math.Floor(Engine.Instance.Model.GetPointsAmount() * PointsToAmountConversionRate);
            }
        }

        /// <summary>
        /// Rounds up so the points always cover the entered sum. At 0.1, a sum of 25 costs 250
        /// points. At 0.3, a sum of 10 gives 33.33… and costs 34 points.
        /// </summary>
        public int PointsToSpend(int enteredSum)
        {
            return (int)(Math.Ceiling(enteredSum * AmountToPointsConversionRate));
        }

        public PayWithPointsCard(int id, long version, string previewText, string textToShowOnValidationScreen,
            int sectionId, int priority, int purchaseMin, int purchaseMax, int multiplier, string shortTitle,
            string description, string sumEnterText, string qrCodeScreenText,
            float pointsToAmountConversionRate,
            string imageUrl
            )
            : base(
            id, version, previewText,
            textToShowOnValidationScreen, sectionId, priority, imageUrl
            )
        {
            PurchaseMin = purchaseMin;
            PurchaseMax = purchaseMax;
            Multiplier = multiplier;
            ShortTitle = shortTitle;
            Description = description;
            SumEnterText = sumEnterText;
            QRCodeScreenText = qrCodeScreenText;
            // The rate arrives as a float and is converted through decimal to double, so 0.1 is
            // stored as 0.1.
            PointsToAmountConversionRate = (double)(decimal)pointsToAmountConversionRate;

            PreviewImage = LPImage.CreatePreviewImage(this, imageUrl);
        }

        public override string ToString()
        {
            var buffer = new System.Text.StringBuilder();
            buffer.AppendLine("PayWithPointsCard");
            buffer.Append(base.ToString());
            buffer.AppendLine(" - purchaseMin: " + PurchaseMin);
            buffer.AppendLine(" - purchaseMax: " + PurchaseMax);
            buffer.AppendLine(" - multiplier: " + Multiplier);
            buffer.AppendLine(" - pointsToAmountConversionRate: " + PointsToAmountConversionRate);
            buffer.AppendLine(" - validationinfosCount: " + ValidationInfoCount());
            return buffer.ToString();
        }

        public void Validate(PurchaseAmount amount)
        {
            LpLogger.LOG_D(
                "Trying to validate (with amount " + amount + ") : " + this);

            // The flag is set true later in this method, so a second call returns here until the
            // flag is cleared.
            if (Engine.IsOnValidationScreen)
            {
                LpLogger.LOG_E("Validating PayWithPointsCard, but we are already on validation screen");
                return;
            }

            // With no stored validation info, no code can be built, and the user is shown the
            // offline-too-long message instead.
            var validation = GetLastValidationInfo();
            if (validation == null)
            {
                LpLogger.LOG_E("Validation code for PayWithPointsCard is null");
                LpBackend.Instance.ShowOfflineTooLongMessage();
                return;
            }
            // The info is removed before it is used, so the same validation info never produces
            // two codes.
            RemoveLastValidationInfo();
            
            var validationCode = QRCodeGeneratorV4.GeneratePayWithPointsQrcodeString(Id, amount.Amount, PointsToSpend(amount.Amount),
                Multiplier, validation);

            var pointsToSpend = PointsToSpend(amount.Amount);
            
            var pending = Pending.CreatePayWithPointsCardPending(Id, amount.Amount, Multiplier, validation,
                LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow),
                validationCode, pointsToSpend);
            // Pendings is changed under Model.Lock.
            lock (Model.Lock)
            {
                Engine.Instance.Model.Pendings.Add(pending);
            }
            // The points are deducted locally at once, before any sync, so the balance and
            // AmountLimit reflect the spend right away.
            Engine.Instance.Model.SetPointsAmount(Engine.Instance.Model.GetPointsAmount() - pointsToSpend);

            Engine.Instance.Analytics.CARD_VALIDATED(this);
            Engine.ScheduleSaveModelImmediately();

            LpLogger.LOG_I("Validate PayWithPointsCard with pending: " + pending);
            AddSpecialLogAboutValidation();

            // The partner's CurrencyFormat is applied to the PurchaseAmount object, and the result
            // fills {0} of QRCodeScreenText.
            var localCurrency = string.Format(Engine.Instance.Model.PartnerInfo.CurrencyFormat, amount);
            var validationText = string.Format(QRCodeScreenText, localCurrency);

            // Set before the screen is shown, so a repeated tap during display hits the early
            // return above.
            Engine.IsOnValidationScreen = true;
            LpBackend.LastObjectId = Id;
            LpBackend.Instance.Frontend.ShowPayWithPointsCardValidationScreen(this, validationText, validationCode);
            LpBackend.Instance.Frontend.UpdateMainScreen(false);
            Engine.ScheduleUberSync();
        }
    }
}
