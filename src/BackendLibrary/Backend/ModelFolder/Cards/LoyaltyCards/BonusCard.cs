/*
 * BonusCard is a loyalty card that turns one stored server validation code into a QR code and a
 * Pending record, then asks the frontend to show the bonus-card validation screen. Validate takes
 * a purchase amount and builds a v4 QR string for this card alone. TeaspoonValidate takes no
 * amount and packs this card together with every multicode present into one v5 QR code, deducting
 * points and updating the presents on the way. Both paths return early if
 * Engine.IsOnValidationScreen is already set, and both show the offline-too-long message when no
 * validation code is left. Both also clear DigitalCodeForCurrentQrCode, add their pendings to
 * Model.Pendings under Model.Lock, schedule an immediate save and set Engine.LastPending.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.Utils;
using BackendLibrary.UtilsFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using BackendLibrary.CacheFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards
{
    /// <summary>
    /// Represents card that downloads hidden code
    /// In order to generate hidden code, it should get ValidationInformation
    /// </summary>
    [Serializable]
    [DataContract]
    public class BonusCard : LoyaltyCard
    {
        /// <summary>
        /// PurchaseMin and PurchaseMax are in the same integer units as PurchaseAmount.Amount and
        /// form an inclusive range for IsCorrectBonusCardSum.
        /// </summary>
        [DataMember]
        public readonly int PurchaseMin;
        [DataMember]
        public readonly int PurchaseMax;
        /// <summary>
        /// Both validation paths put this multiplier into the QR code and the pending. It is
        /// separate from PurchaseAmount.Multiplier.
        /// </summary>
        [DataMember]
        public readonly int Multiplier;

        // ======================================================================

        public BonusCard (int id, long version, string previewText, string textToShowOnValidationScreen, int purchaseMin, int purchaseMax, int multiplier,
            int sectionId, int priority, string imageUrl) :
            base (id, version, previewText, textToShowOnValidationScreen, sectionId, priority, imageUrl)
        {
            PurchaseMin = purchaseMin;
            PurchaseMax = purchaseMax;
            Multiplier = multiplier;
        }
        /// <summary>
        /// Puts the type header first, then the base card lines, then this card's fields and the
        /// number of stored codes.
        /// </summary>
        public override string ToString ()
        {
            StringBuilder sb = new StringBuilder ();
            sb.AppendLine ("BonusCard");
            sb.Append (base.ToString ());
            sb.AppendLine (" - purchaseMin: " + PurchaseMin);
            sb.AppendLine (" - purchaseMax: " + PurchaseMax);
            sb.AppendLine (" - multiplier: " + Multiplier);
            sb.AppendLine (" - validationinfosCount: " + ValidationInfoCount ());
            return sb.ToString ();
        }

        /// <summary>
        /// Returns if amount is correct for this card
        /// (i.e. if amount >= purchaseMin and amount<=purchaseMax)
        /// </summary>
        public bool IsCorrectBonusCardSum (PurchaseAmount amount)
        {
            // Both bounds are inclusive: with min 100 and max 500, amounts of 100 and 500 pass and
            // 501 fails. Validate does not call this check itself.
            return amount.Amount >= PurchaseMin && amount.Amount <= PurchaseMax;
        }
        
        // ======================================================================

        /// <summary>
        /// Make bonus card, with ValidationInformation
        /// Validates bonus card with specified amount
        /// </summary>
        /// <param name="amount">amount of purchase in money (with mp)</param>
        public void Validate (PurchaseAmount amount)
        {
            LpLogger.LOG_D ("Trying to validate (with amount " + amount + ") : " + this);
            
            // This guard returns before any code is used, so a second tap while the screen is open
            // leaves the card unchanged.
            if (Engine.IsOnValidationScreen) {
                LpLogger.LOG_E ("Validating BonusCard, but we are already on validation screen");
                return;
            }
            
            ValidationInformation info;
            
            // The front code is read and removed in one Model.Lock block, so any other code that
            // takes that lock never sees the code after it was read but before it was removed.
            lock (Model.Lock) {
                info = GetLastValidationInfo ();
                if (info == null)
                {
                    LpLogger.LOG_E ("Validation code for BonusCard is null");
                    // With no codes left nothing is consumed or stored; the user only sees the
                    // offline-too-long message.
                    LpBackend.Instance.ShowOfflineTooLongMessage ();
                    return;
                }
                RemoveLastValidationInfo ();
            }
            // The QR string and the pending are built from the same id, amount, multiplier and
            // consumed code. The pending also carries the QR text and the current server time in
            // milliseconds.
            String qrCode = QRCodeGeneratorV4.GenerateBonusCardQrcodeString (Id, amount.Amount, Multiplier, info);
            Pending pending = Pending.CreateBonusCardPending (Id, amount.Amount, Multiplier, info,
                LpDateTime.DateTimeTotalMillis (LpDateTime.ServerUtcNow), qrCode);
			// The digital code belongs to the previous QR code, so it is cleared now that a new QR
			// code exists.
			DigitalCodeForCurrentQrCode = null;
            
            lock (Model.Lock)
            {
                Engine.Instance.Model.Pendings.Add(pending);
            }

            Engine.Instance.Analytics.CARD_VALIDATED(this);
            
            // The save is scheduled right after the pending is added, so the used code's removal
            // and the new pending are written together.
            Engine.ScheduleSaveModelImmediately ();

            LpLogger.LOG_I ("Validate BonusCard with amount " + amount + " and pending: " + pending);
            AddSpecialLogAboutValidation ();
            Engine.LastPending = pending;
            
            Engine.IsOnValidationScreen = true;
            // Records when the screen was shown, in server-time milliseconds, right after the
            // validation-screen flag is set.
            Engine.Instance.Model.BonusCardValidationScreenShownTimestamp = LpDateTime.DateTimeTotalMillis (LpDateTime.ServerUtcNow);

            // The amount text comes from PurchaseAmount.ToString, so an Amount of 1230 with
            // multiplier 100 becomes "12.30" followed by the currency string.
            string sumString = amount + LpBackend.Instance.CurrencyString;
            LpBackend.LastObjectId = this.Id;
            // The sum shows as empty when the "no-sum-enter-on-bc" feature is on. The label keeps
            // the localized amount text up to its first colon and then adds one colon, so "Amount:
            // " becomes "Amount:".
            LpBackend.Instance.Frontend.ShowBonusCardValidationScreen (TextToShowOnValidationScreen,
                LpBackend.Instance.IsFeatureActive ("no-sum-enter-on-bc") ? "" : sumString,
                qrCode, I18N.VALIDATION_SCREEN_AMOUNT ("").Split (new char[]{ ':' })[0] +":");

            // Clears any feedback message after the validation screen has been requested.
            Engine.Instance.Model.CurrentFeedbackMessage = null;
        }
		
		/// <summary>
		/// Teaspoon validation does not ask for an amount; the bonus-card pendings use an amount of
		/// 0, and the screen shows an empty sum.
		/// </summary>
		public void TeaspoonValidate ()
		{
            LpLogger.LOG_D ("Trying to validate (teaspoon) : " + this);
            
            if (Engine.IsOnValidationScreen) {
                LpLogger.LOG_E ("Validating BonusCard, but we are already on validation screen");
                return;
            }

			bool hasMulticodePresents = LpBackend.Instance.GetMulticodePresents ().Count > 0;
			int multicodePresentsPrice = LpBackend.Instance.GetMulticodePresentsPrice ();

			// The check blocks only when multicode presents exist, their combined price is more
			// than the points balance, and "validate-present-without-removing-points" is off. For
			// example, a price of 300 against 250 points blocks, and no code is used.
			if (hasMulticodePresents && multicodePresentsPrice > Engine.Instance.Model.GetPointsAmount() && !Engine.Instance.Model.IsFeatureActive ("validate-present-without-removing-points")) {
                ApplicationMessage.CreateOkMessage (MessageLogicType.Default, I18N.NOT_ENOUGH_POINTS_MULTICODE);
				return;
			}

			ValidationInformation info = GetLastValidationInfo ();
            if (info == null)
            {
				LpLogger.LOG_E ("Validation code for BonusCard is null");
                LpBackend.Instance.ShowOfflineTooLongMessage ();
                return;
            }

			// The flag is set before the presents are processed, so a repeated call during this
			// run stops at the guard above.
			Engine.IsOnValidationScreen = true;

            RemoveLastValidationInfo ();
			
			List<Coupons.Present> presents = LpBackend.Instance.GetMulticodePresents ();

			List<Pending> pendings = new List<Pending> ();

            // This first bonus-card pending has amount 0 and no QR text and opens the list given
            // to the QR generator. Its UseTimestamp is reused for every present pending and for
            // the final pending, so they all share one time.
            Pending bonusCardPending = Pending.CreateBonusCardPending(Id, 0, Multiplier, info, LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow), "");
			pendings.Add (bonusCardPending);
			
			foreach (Coupons.Present present in presents) {
				
				// Each present is processed once per unit of MulticodeCount. For example, a price
				// of 100 and a count of 2 take 200 from a 500-point balance, leaving 300, unless
				// the no-removal feature is active.
				for (int i = 0; i < present.MulticodeCount; i++) {

					if (!Engine.Instance.Model.IsFeatureActive ("validate-present-without-removing-points"))
						Engine.Instance.Model.SetPointsAmount(Engine.Instance.Model.GetPointsAmount() - present.GetPrice());
					
					
					ValidationInformation presentInfo = present.ValidationInfo;

					// A present pending is added only while the present has a ValidationInfo; a
					// present without one still costs points but adds nothing to the QR list.
					if (presentInfo != null) {
						pendings.Add (Pending.CreatePresentPending (present.Id, presentInfo, bonusCardPending.UseTimestamp, ""));
					}

					// Presents with a balance lose one available unit per loop, and they are moved
					// to hidden once the count reaches zero or below.
					if (present.IsPresentWithBalance ()) {
						present.AvailableCount--;
						if (present.AvailableCount <= 0) {
                            Engine.Instance.Model.MoveCardFromShownToHidden(present);
						}
					}

					if (present.MoveToHiddenAfterUse)
					{
                        Engine.Instance.Model.MoveCardFromShownToHidden(present);
						present.DropValidationInfo ();
					}

                    // Analytics records this bonus card, not the present, once for each present
                    // unit processed.
                    Engine.Instance.Analytics.CARD_VALIDATED(this);
				}
			}

            Engine.ScheduleSaveModelImmediately ();

            // Sections are sorted again because presents may have moved from shown to hidden
            // above.
            Engine.Instance.Model.SortSections();

            // The count leaves out the bonus card's own pending. One bonus pending plus three
            // present pendings gives 3.
            Engine.TeaspoonSimpleCardsCountToValidateWithBonusCard = pendings.Count - 1;

            // The v5 generator receives the whole list, including the leading bonus-card pending,
            // and the shared timestamp.
            string qrCode = QRCodeGeneratorV5.GenerateQrCode(pendings, Multiplier, bonusCardPending.UseTimestamp);

            // A blank QR result returns before any pending is stored, the model is saved a second
            // time or the screen is shown.
            if (string.IsNullOrWhiteSpace(qrCode))
                return;

            // The final bonus pending repeats the first one's code and timestamp but carries the
            // generated QR text.
            Pending lastPending = Pending.CreateBonusCardPending(Id, 0, Multiplier, info, bonusCardPending.UseTimestamp, qrCode);
			DigitalCodeForCurrentQrCode = null;

            lock (Model.Lock)
            {
                // The first bonus pending is swapped for the final one. The present pendings are
                // stored first and the QR-bearing bonus pending is added last.
                pendings.Remove(bonusCardPending);
                Engine.Instance.Model.Pendings.AddRange(pendings);
                Engine.Instance.Model.Pendings.Add(lastPending);
            }

            Engine.Instance.Analytics.CARD_VALIDATED(this);

            Engine.ScheduleSaveModelImmediately ();

            LpLogger.LOG_I ("Validate BonusCard with pending: " + lastPending);
            AddSpecialLogAboutValidation ();

            // Unlike Validate, this path also schedules an immediate sync after the save.
            Engine.ScheduleSyncImmediately ();
			Engine.LastPending = lastPending;

            LpBackend.LastObjectId = this.Id;
            Engine.Instance.Model.BonusCardValidationScreenShownTimestamp = LpDateTime.DateTimeTotalMillis (LpDateTime.ServerUtcNow);

            // The sum argument is always empty here because no purchase amount was entered.
            LpBackend.Instance.Frontend.ShowBonusCardValidationScreen (TextToShowOnValidationScreen, "",
                qrCode, I18N.VALIDATION_SCREEN_AMOUNT ("").Split (new char[]{ ':' })[0] +":");
		}
    }
}
