using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    /// <summary>
    /// Information about url which will be shown on a card.
    /// One instance for one URL-string (not for a text in link)
    /// </summary>
    [Serializable]
    [DataContract]
    public class Site
    {
        /// <summary>
        /// URL to open in browser
        /// </summary>
        [DataMember]
        public readonly string Url;
        
        /// <summary>
        /// Text which will be shown as a link (physical URL's string if empty)
        /// </summary>
        [DataMember]
        public readonly string TextToShow;

        /// <summary>
        /// The text comes first and the URL second, the reverse of the field order. Swapping the
        /// two arguments still compiles.
        /// </summary>
        public Site (string textToShow, string url)
        {
            TextToShow = textToShow;
            Url = url;
        }
    }
}
