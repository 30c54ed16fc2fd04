/*
 * Holds the plain serializable data for one menu entry, including price, category, image URL, tag
 * and badges. MenuCard(MenuItem) turns it into a displayable card, with CategoryId becoming the
 * card's SectionId. Price is a plain int here, while MenuCard stores it encrypted.
 */
using System.Collections.Generic;

namespace BackendLibrary.Backend.ModelFolder
{
    using System;
    using System.Runtime.Serialization;
    using BackendLibrary.Backend.EngineFolder;
    
    [DataContract]
    [System.Serializable]
    public class MenuItem
    {
        public enum BadgeType
        {
            Hot1,
            Hot2,
            Hot3,
            Vegan,
        }

        [DataMember]
        public long Version { get; set; }
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int Priority { get; set; }
        [DataMember]
        public int CategoryId { get; set; }
        [DataMember]
        public string PreviewText { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public int Price { get; set; }
        [DataMember]
        public int OrderCount { get; set; }
        [DataMember]
        public bool PriceVisible { get; set; }
        [DataMember]
        public string ImageUrl { get; set; }
        [DataMember]
        public string Tag { get; set; }
        [DataMember]
        public byte[] TagColor { get; set; }
        [DataMember]
        public List<BadgeType> BageTypes { get; set; }

        /// <summary>
        /// By default price is 0 and the price is visible. OrderCount starts at 0.
        /// </summary>
        public MenuItem(long version, int id, int priority, int categoryId, string previewText, string description, string imageUrl, int price = 0, bool priceVisible = true)
        {
            Version = version;
            Id = id;
            Priority = priority;
            CategoryId = categoryId;
            PreviewText = previewText;
            Description = description;
            Price = price;
            PriceVisible = priceVisible;
            OrderCount = 0;           
            ImageUrl = imageUrl;
            // Starts empty rather than null, so MenuCard gets a usable badge list unless the list
            // is reassigned.
            BageTypes = new List<BadgeType>();
        }
    }
}
