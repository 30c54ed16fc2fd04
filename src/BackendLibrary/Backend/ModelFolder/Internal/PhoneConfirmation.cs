/*
 * Tracks the phone-confirmation state: whether confirmation is required, whether it was done, and
 * the explanation text.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    [Serializable]
    [DataContract]
    public class PhoneConfirmation {
        [DataMember]
        public bool IsRequired { get; set;}
        [DataMember]
        public bool IsConfirmed { get; set;}
        [DataMember]
        public string TextWhyConfirm { get; set;}

        /// <summary>
        /// The defaults mean no confirmation is needed, nothing is confirmed yet, and the text is
        /// empty rather than null.
        /// </summary>
        public PhoneConfirmation() {
            IsRequired = false;
            IsConfirmed = false;
            TextWhyConfirm = "";
        }
    }
}
