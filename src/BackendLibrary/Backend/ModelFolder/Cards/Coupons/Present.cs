/*
 * A coupon the user redeems for points. Its price is held only in encrypted form, and its
 * remaining count comes from a linked balance in Engine.Instance.Model. Validate is the main path:
 * it checks validation data, count and points, then records a pending entry under Model.Lock and
 * deducts points. Next it hides or decrements the present, clears its validation data and
 * schedules save and sync; for a local validation it then opens the validation screen. The static
 * Engine.IsOnValidationScreen flag refuses a second validation while that screen is up.
 */
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [Serializable]
    [DataContract]
    public class Present : Coupon
    {
        [DataMember] public string DigitalValidationQrCodeString;

        [DataMember]
        public ValidationInformation ValidationInfo { get; set; }

        [DataMember]
        public string PresentUseConditionUnableCustomReason { get; set; }

        [DataMember]
        public long PresentUseConditionEnableIntervalBeginTimestamp { get; set; }

        [DataMember]
        public bool MoveToHiddenAfterUse { get; set; }

        /// <summary>
        /// Not serialized, so it comes back as 0 after deserialization; the constructor also starts
        /// it at 0.
        /// </summary>
        [NonSerialized]
        public int MulticodeCount;

        [DataMember]
        public string SecurePrice { get; set; }

        [DataMember]
        public string CustomTextPrice { get; set; }

        [DataMember]
        public string DigitalValidationCode { get; set; }

        [DataMember]
        public bool ShowTimerOnValidationScreen { get; set; }

        [DataMember]
        public bool PriceVisible { get; set; }

        [DataMember]
        public int BalanceId { get; set; }
        /// <summary>
        /// Sentinel for ExpirationTimestamp; a stored 0 matches it.
        /// </summary>
        public const long INFINITY_EXPIRATION_TIME = 0;
        [DataMember] public readonly long ExpirationTimestamp;

        #region Getters and setters for price

        /// <summary>
        /// Each call decrypts SecurePrice, so SetPrice or deserialization must have filled
        /// SecurePrice first.
        /// </summary>
        public int GetPrice()
        {
            return Crypto.LpDecryptInt(SecurePrice);
        }

        public void SetPrice(int value)
        {
            SecurePrice = Crypto.LpEncryptInt(value);
        }

        #endregion

        #region Constructor

        public Present(int id, long version, string previewText, string shortDescription, string offerDetails, int priority, ValidationInformation validationInfo,
                       int price, int sectionId, long expirationTimestamp,
                       bool moveToHiddenAfterUse, string customTextPrice, string digitalValidationCode,
                       string digitalValidationQrCodeString, string imageUrl, bool showTimerOnValidationScreen,
                       int balanceId, bool priceVisible = true)
            : base(id, version, previewText, shortDescription, offerDetails, priority, sectionId, imageUrl)
        {
            ValidationInfo = validationInfo;
            SetPrice(price);
            ExpirationTimestamp = expirationTimestamp;
            DigitalValidationQrCodeString = digitalValidationQrCodeString;
            MoveToHiddenAfterUse = moveToHiddenAfterUse;
            CustomTextPrice = customTextPrice;
            DigitalValidationCode = digitalValidationCode;
            ShowTimerOnValidationScreen = showTimerOnValidationScreen;
            PriceVisible = priceVisible;
            MulticodeCount = 0;
            BalanceId = balanceId;
        }

        #endregion

        /// <summary>
        /// A non-positive BalanceId means no balance and skips the lookup. Otherwise it returns the
        /// first model balance with that Id, or null.
        /// </summary>
        public Balance GetConnectedBalance()
        {
            if (BalanceId <= 0)
            {
                return null;
            }
            return Engine.Instance.Model.Balances.FirstOrDefault(balance => balance.Id == BalanceId);
        }

        /// <summary>
        /// Reads and writes go straight to the linked Balance.Value. With no balance, the getter
        /// returns int.MinValue as a marker and the setter drops the value.
        /// </summary>
        public int AvailableCount
        {
            get
            {
                var balance = GetConnectedBalance();
                if (balance == null)
                {
                    return int.MinValue;
                }
                return balance.Value;
            }
            set
            {
                var balance = GetConnectedBalance();
                if (balance != null)
                {
                    balance.Value = value;
                }
            }
        }

        /// <summary>
        /// A hidden price gives "" with no coin. An empty custom text gives the decrypted price,
        /// e.g. "150", with a coin. Otherwise the custom text is returned without a coin.
        /// </summary>
        public string GetPriceTextToShow(out bool needToShowCoin)
        {
            if (!PriceVisible)
            {
                needToShowCoin = false;
                return "";
            }
            if (string.IsNullOrEmpty(CustomTextPrice))
            {
                needToShowCoin = true;
                return GetPrice().ToString();
            }
            needToShowCoin = false;
            return CustomTextPrice;
        }

        /// <summary>
        /// Uses the int.MinValue marker, so a present with a linked balance of 0 still counts.
        /// </summary>
        public bool IsPresentWithBalance()
        {
            return AvailableCount != int.MinValue;
        }

        /// <summary>
        /// Only the short form can return true, and only for an interval that
        /// IsIntervalAvailablePresent accepts. The date is EndTimestamp milliseconds after
        /// LpDateTime.DefaultDateTime, shown as day.month. Every other case returns false with an
        /// empty label.
        /// </summary>
        public bool NeedToShowActualPeriodLabel(bool isShortForm, out string calendarLabel)
        {
            calendarLabel = "";
            if (ActualPeriod == null)
            {
                return false;
            }
            if (ActualPeriod.PeriodType == PeriodType.Interval)
            {
                if (((PeriodInterval)ActualPeriod).IsIntervalAvailablePresent())
                {
                    var dt = LpDateTime.DefaultDateTime;
                    dt = dt.AddMilliseconds(((PeriodInterval)ActualPeriod).EndTimestamp);
                    if (isShortForm)
                    {
                        calendarLabel = I18N.ACTUAL_PERIOD_TO(dt.ToString("dd.MM"));
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// After this, CanUseNow returns false and Validate stops at its null check. A non-empty
        /// code becomes "0" and so stays non-empty; an empty code stays empty.
        /// </summary>
        public void DropValidationInfo()
        {
            ValidationInfo = null;
            if (!string.IsNullOrEmpty(DigitalValidationCode))
            {
                DigitalValidationCode = "0";
            }
        }

        #region Overriden methods

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Present");

            sb.Append(base.ToString());

            sb.AppendLine(" - price: " + GetPrice());
            sb.AppendLine(" - expirationTimestamp: " + ExpirationTimestamp);

            return sb.ToString();
        }

        #endregion
        public void Validate(bool remoteValidation)
        {
            LpLogger.LOG_D("Trying to validate (remoteValidation = " + remoteValidation + ") : " + this);

            // Set further down only for local validations; while it is set, Validate returns
            // before touching the model.
            if (Engine.IsOnValidationScreen)
            {
                LpLogger.LOG_E("Validating Present, but we are already on validation screen");
                return;
            }

            // Captured before DropValidationInfo can clear them; the captured code is what the
            // validation screen receives.
            ValidationInformation validationInfo = ValidationInfo;
            string code = DigitalValidationCode;

            if (validationInfo == null)
            {
                LpLogger.LOG_E("validation information for Present " + Id + " is null");
                LpBackend.Instance.Frontend.ShowMainScreen();
                LpBackend.Instance.ShowOfflineTooLongMessage();
                return;
            }

            // Only an exact 0 stops here; a present without a balance reports int.MinValue and
            // passes.
            if (AvailableCount == 0)
            {
                LpBackend.Instance.Frontend.ShowMainScreen();
                LpBackend.Instance.ShowOfflineTooLongMessage();
                return;
            }

            // Too few points ends the call with only a log entry: no pending, no deduction and no
            // screen change.
            if (Engine.Instance.Model.GetPointsAmount() < GetPrice())
            {
                LpLogger.LOG_I("Not enough points to validate present (2). Points: " + Engine.Instance.Model.GetPointsAmount() + ", PresentPrice: " + GetPrice());
                return;
            }

            // An empty DigitalValidationCode produces a generated QR string, and a non-blank
            // DigitalValidationQrCodeString overrides either result. With a code set and no QR
            // string, digitalCode stays "".
            string digitalCode = "";
            if (string.IsNullOrEmpty(DigitalValidationCode))
            {
                digitalCode = QRCodeGeneratorV4.GeneratePresentCardQrcodeString(Id, validationInfo);
            }
            if (!string.IsNullOrWhiteSpace(DigitalValidationQrCodeString))
            {
                digitalCode = DigitalValidationQrCodeString;
            }

            // Stamped with server UTC time in milliseconds and carrying the same digitalCode the
            // user is shown.
            var pending = Pending.CreatePresentPending(Id, validationInfo,
                LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow), digitalCode);

            lock (Model.Lock)
            {
                Engine.Instance.Model.Pendings.Add(pending);
            }

            // Deducts points unless the named feature is active; e.g. 500 points and a price of
            // 150 leave 350.
            if (!Engine.Instance.Model.IsFeatureActive("validate-present-without-removing-points"))
            {
                Engine.Instance.Model.SetPointsAmount(Engine.Instance.Model.GetPointsAmount() - GetPrice()); // drop points
            }

            // Menu presents are hidden in the menu. Others lose one unit of balance and move to
            // hidden at 0 or below: 2 becomes 1 and stays shown, 1 becomes 0 and moves. Without a
            // balance the decrement is dropped, and int.MinValue moves the card at once.
            if (MoveToHiddenAfterUse)
            {
                if (IsCardFromMenu())
                {
                    Engine.Instance.Model.Menu.HideMenuItem(Id);
                }
                else
                {
                    AvailableCount--;
                    if (AvailableCount <= 0)
                    {
                        Engine.Instance.Model.MoveCardFromShownToHidden(this);
                    }
                    Engine.Instance.Model.SortSections();
                }

                DropValidationInfo();
            }

            Engine.Instance.Analytics.CARD_VALIDATED(this);

            // Save and sync are scheduled after every model change above, so both see the pending,
            // the new point total and the hidden state.
            Engine.ScheduleSaveModelImmediately();

            LpLogger.LOG_I("Validate Present " + Id + " with pending: " + pending);

            AddSpecialLogAboutValidation();

            LpBackend.Instance.Frontend.UpdateMainScreen(false);
            Engine.ScheduleSyncImmediately();

            // A remote validation stops here: the model changes stand, but no screen opens and
            // IsOnValidationScreen stays false.
            if (remoteValidation)
            {
                return;
            }

            Engine.IsOnValidationScreen = true;
            HintsCenter.NeedToShowExitValidationHint = true;

            LpBackend.LastObjectId = Id;

            // The flag argument is true when a QR string is set or DigitalValidationCode is blank.
            LpBackend.Instance.Frontend.ShowPresentValidationScreen(this, PreviewText, digitalCode, !string.IsNullOrWhiteSpace(DigitalValidationQrCodeString) || string.IsNullOrWhiteSpace(DigitalValidationCode), code);

            // The hint appears only when there is no digital code, the same case in which a QR
            // string was generated above.
            if (string.IsNullOrEmpty(DigitalValidationCode))
            {
                LpBackend.Instance.Frontend.ShowPopup(I18N.PRESENT_VALIDATION_HINT);
            }
        }

        /// <summary>
        /// A card found in the shown or hidden lists never counts as a menu card, even if the menu
        /// also holds it. Only Present and Offer menu items count.
        /// </summary>
        public bool IsCardFromMenu()
        {
            var cardFromShown = Engine.Instance.Model.GetCardFromShown(Id);
            var cardFromHidden = Engine.Instance.Model.GetCardFromHidden(Id);

            if (cardFromShown != null || cardFromHidden != null)
            {
                return false;
            }

            if (Engine.Instance.Model.Menu == null)
            {
                return false;
            }

            var menuCard = Engine.Instance.Model.Menu.FindMenuItemById(Id);
            if (menuCard != null)
            {
                if (menuCard.MenuCardType == MenuCardType.Present || menuCard.MenuCardType == MenuCardType.Offer)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A hidden zero price never counts. For PartnerId 1579 only a positive price counts, so a
        /// visible price of 0 gives false there but true for any other partner.
        /// </summary>
        public bool IsCardForPoints()
        {
            if (!PriceVisible && GetPrice() == 0)
            {
                return false;
            }
            if (Engine.Instance.PersistenceFields.PartnerId == 1579)
            {
                return GetPrice() > 0;
            }
            return true;
        }

        public bool NeedToShowUnableUseCustomReason()
        {
            return !string.IsNullOrWhiteSpace(PresentUseConditionUnableCustomReason);
        }

        /// <summary>
        /// True while a positive begin timestamp, in DateTimeTotalMillis milliseconds, is still in
        /// the future; 0 or a past time means no wait.
        /// </summary>
        public bool NeedToShowEnableIntervalForUsing()
        {
            return PresentUseConditionEnableIntervalBeginTimestamp > 0 &&
                LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) < PresentUseConditionEnableIntervalBeginTimestamp;
        }

        /// <summary>
        /// Any one check blocks use: a start present not yet allowed, missing validation data, a
        /// use interval not yet begun, or a custom reason text.
        /// </summary>
        public bool CanUseNow()
        {
            if (Engine.Instance.Model.StartPresentId == Id && !Engine.Instance.Model.CanUseStartPresentNow)
            {
                return false;
            }
            if (ValidationInfo == null)
            {
                return false;
            }
            if (NeedToShowEnableIntervalForUsing())
            {
                return false;
            }
            if (NeedToShowUnableUseCustomReason())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hours are uncapped, so 90061000 ms remaining gives "25:01:01"; with no wait it returns
        /// "00:00:00".
        /// </summary>
        public string GetIntervalForUsingValue()
        {
            if (NeedToShowEnableIntervalForUsing())
            {
                var timeSpan = TimeSpan.FromMilliseconds(
                    PresentUseConditionEnableIntervalBeginTimestamp - LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow));
                return FormatDigitWithZero((int)timeSpan.TotalHours) + ":" + FormatDigitWithZero(timeSpan.Minutes) + ":" + FormatDigitWithZero(timeSpan.Seconds);
            }
            return "00:00:00";
        }

        /// <summary>
        /// Pads single digits only: 7 becomes "07" and 125 stays "125".
        /// </summary>
        private string FormatDigitWithZero(int digit)
        {
            if (digit < 10)
            {
                return "0" + digit;
            }
            return digit.ToString();
        }
    }
}
