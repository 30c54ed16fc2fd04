using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    /// <summary>
    /// Contains information about phone which will be shown on a card.
    /// One instance for a formatted number
    /// </summary>
    [Serializable]
    [DataContract]
    public class Phone
    {
        /// <summary>
        /// Phone number which will be used with phone call
        /// </summary>
        [DataMember]
        public readonly string PhoneToCall;
        
        /// <summary>
        /// Phone number to show
        /// </summary>
        [DataMember]
        public readonly string PhoneToShow;

        /// <summary>
        /// PhoneToCall is what gets dialled and PhoneToShow is the display form. Both are stored
        /// exactly as given.
        /// </summary>
        public Phone (string phoneToCall, string phoneToShow)
        {
            PhoneToCall = phoneToCall;
            PhoneToShow = phoneToShow;
        }
    }
}
