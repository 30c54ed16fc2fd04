/*
 * LoyaltyCard is the abstract base for cards that are validated with server-issued codes. It keeps
 * those codes in ValidationInfos with index 0 as the next one to use. AddValidationInfo inserts at
 * index 0, GetLastValidationInfo reads index 0 and RemoveLastValidationInfo removes index 0. As a
 * result the most recently added code is used first. Subclass validation reads a code with
 * GetLastValidationInfo and then consumes it with RemoveLastValidationInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.UtilsFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards
{
    /// <summary>
    /// Abstract loyalty-cards class
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType (typeof(ValidationInformation))]
    public abstract class LoyaltyCard : Card
    {
        /// <summary>
        /// This text is handed unchanged to the frontend validation screens by the subclasses.
        /// </summary>
        [DataMember]
        public readonly string TextToShowOnValidationScreen;
        
        /// <summary>
        /// Contains list of validationInformations (for 1 card).
        /// The first one is used for the next validation.
        /// </summary>
		[DataMember]
		public List<ValidationInformation> ValidationInfos = new List<ValidationInformation>();
        
        /// <summary>
        /// The field is marked NonSerialized and has no DataMember, so neither serializer writes
        /// it. Subclasses set it to null whenever they build a new QR code.
        /// </summary>
        [NonSerialized]
		public string DigitalCodeForCurrentQrCode;
		
		protected LoyaltyCard (int id, long version, string previewText, string textToShowOnValidationScreen,
                               int sectionId, int priority, string imageUrl)
			: base(id, version, previewText, sectionId, priority, imageUrl)
        {
            TextToShowOnValidationScreen = textToShowOnValidationScreen;
            // The preview image is built here from the card and its image URL, after the base
            // constructor has run.
            PreviewImage = LPImage.CreateSpecialCardPreviewImage(this, imageUrl);
        }

        // ======================================================================

        /// <summary>
        /// Returns the very first validation-info
        /// </summary>
        public ValidationInformation GetLastValidationInfo ()
        {
            // Despite the name, this returns the first element, which is the code next to be used.
            // It returns null on an empty list, and the Validate methods treat null as "offline
            // too long".
            if (ValidationInfos.Count <= 0)
                return null;
            return ValidationInfos [0];
        }
        
        // ======================================================================

        public ValidationInformation[] GetAllValidationInfos ()
        {
            // ToArray returns a new array, so changes to it do not affect ValidationInfos.
            return ValidationInfos.ToArray ();
        }
        
        // ======================================================================

        public void AddValidationInfo (ValidationInformation validationInformation)
        {
            // Adding A and then B gives [B, A], so B is the next code used.
            ValidationInfos.Insert (0, validationInformation);
        }
        
        // ======================================================================

        public void RemoveLastValidationInfo ()
        {
            // A null or empty list only logs an error and returns, so calling this with no codes
            // does not throw.
            if (ValidationInfos == null || ValidationInfos.Count == 0) {
                LpLogger.LOG_E ("Cant remove last validation info because no validation infos were found");
                return;
            }
            
            // This removes the same element that GetLastValidationInfo returns.
            ValidationInfos.RemoveAt (0);
        }
        
        // --------------------------------------------------
        // ValidationInformation functions
        // --------------------------------------------------

        public int ValidationInfoCount ()
        {
            // The result is the number of stored codes; ToString uses it.
            if (GetAllValidationInfos () == null)
                return 0;
            
            return ValidationInfos.Count;
        }
        
        // ======================================================================

        /// <summary>
        /// Returns if card has validation codes
        /// </summary>
        public bool HasValidationCodes ()
        {
            // True when at least one code is stored, which is the case in which
            // GetLastValidationInfo returns a code rather than null.
            return ValidationInfos.Count > 0;
        }
    }
}
