/*
 * DiscountCard is a loyalty card carrying a discount percent. Validate takes the front stored
 * validation code, builds a v4 discount QR string and a Pending, adds the pending to
 * Model.Pendings under Model.Lock, schedules a save and opens the discount-card validation screen.
 * It returns early without changes when a validation screen is already open or when no code is
 * left. In the second case it shows the offline-too-long message.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Utils;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards
{
    /// <summary>
    /// Represents a discount card. QR-code is processed by a waiter.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DiscountCard : LoyaltyCard
    {
        /// <summary>
        /// The percent is written into both the QR string and the pending; the card itself never
        /// uses it in a calculation.
        /// </summary>
        [DataMember]
        public readonly int DiscountPercent;

        // ======================================================================

        public DiscountCard (int id, long version, string previewText, string textToShowOnValidationScreen, int discountPercent, int sectionId, int priority, string imageUrl) :
            base (id, version, previewText, textToShowOnValidationScreen, sectionId, priority, imageUrl)
        {
            this.DiscountPercent = discountPercent;
        }
        
        // ======================================================================

        public override string ToString ()
        {
            // The type header comes first, then the base card lines, then the percent and the
            // number of stored codes.
            StringBuilder sb = new StringBuilder ();
            sb.AppendLine ("DiscountCard");
            sb.Append (base.ToString ());
            sb.AppendLine (" - discountPercent: " + DiscountPercent);
            sb.AppendLine (" - validationinfosCount: " + ValidationInfoCount ());
            return sb.ToString ();
        }
        
        // ======================================================================

        /// <summary>
        /// Validates DiscountCard.
        /// Shows DiscountCardValidationScreen
        /// </summary>
        public void Validate ()
        {
            LpLogger.LOG_D ("Trying to validate : " + this);
            
            // Returning here leaves the stored codes untouched while another validation screen is
            // open.
            if (Engine.IsOnValidationScreen) {
                LpLogger.LOG_E ("Validating DiscountCard, but we are already on validation screen");
                return;
            }
			
			ValidationInformation info;
			
            // This reads the front code, which is the one added most recently. An empty list gives
            // null.
            info = GetLastValidationInfo ();
            if (info == null)
            {
                LpLogger.LOG_E ("Validation code for DiscountCard is null");
                LpBackend.Instance.ShowOfflineTooLongMessage ();
                return;
            }

            // The code is removed before the QR is built, so it counts as used even though the QR
            // is made afterwards.
            RemoveLastValidationInfo ();
			
			// The QR text and the pending share the card id, percent and consumed code; the
			// pending also stores the QR text and the current server time in milliseconds.
			String qrCode = QRCodeGeneratorV4.GenerateDiscountCardQrcodeString (Id, DiscountPercent, info);
			Pending pending = Pending.CreateDiscountCardPending (Id, DiscountPercent, info, LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow), qrCode);
			// Clears the digital code kept for the previous QR code.
			DigitalCodeForCurrentQrCode = null;

            lock (Model.Lock)
            {
                // Only the addition to the shared pendings list happens under Model.Lock.
                Engine.Instance.Model.Pendings.Add(pending);
            }

            Engine.Instance.Analytics.CARD_VALIDATED(this);
            
            // Schedules an immediate save so the used code's removal and the new pending are
            // persisted.
            Engine.ScheduleSaveModelImmediately ();

			LpLogger.LOG_I ("Validate DiscountCard with pending: " + pending);
            AddSpecialLogAboutValidation ();
            Engine.LastPending = pending;
			
			// The flag is set just before the screen is requested, which makes later Validate
			// calls stop at the guard.
			Engine.IsOnValidationScreen = true;

            LpBackend.LastObjectId = this.Id;
            // The second argument is always empty because a discount card has no purchase sum.
            LpBackend.Instance.Frontend.ShowDiscountCardValidationScreen (TextToShowOnValidationScreen, "", qrCode);
        }
    }
}
