/*
 * Reads a gift certificate sync reply into a Version number and two lists: certificate images,
 * each with an id, priority and image URL part, and certificate items, each with an id, priority,
 * price, name and description. Both lists are created before any element is read, and each is
 * filled from its own container element with per-entry error handling.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using BackendLibrary.LogFolder;
using System.Globalization;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.ModelFolder.Geofencing;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class SyncGiftCertificatesResponse : Response
    {
        public long Version { get; set; }
        public List<GiftCertificateImage> GiftCertificatesImages { get; set; }
        public List<GiftCertificateItem> GiftCertificateItems { get; set; }

        public SyncGiftCertificatesResponse(string response) : base(response)
        {            
        }

        public override void Parse()
        {
            // As in the geofence reply, a failing Version read ends Parse before the lists exist,
            // leaving both null.
            Version = Convert.ToInt64(RootElement.GetAttributeValueTag("version"));
            GiftCertificatesImages = new List<GiftCertificateImage>();
            GiftCertificateItems = new List<GiftCertificateItem>();
            //Parsing gift certificate images
            List<XElement> giftCertificatesImages = RootElement.GetElementsList("gift-certificates-images", 
                "gift-certificate-image");
            // Images are parsed one by one; a bad image is logged and skipped.
            foreach (XElement giftCertificateImage in giftCertificatesImages)
            {
                try {
                    int giftId = Convert.ToInt32(giftCertificateImage.GetAttributeValue("id"));
                    long giftPriority = Convert.ToInt64(giftCertificateImage.GetAttributeValue("priority"));              
                    string imageUrlPart = giftCertificateImage.GetAttributeValue("image-url-part");
                    GiftCertificatesImages.Add(new GiftCertificateImage(giftId, giftPriority, imageUrlPart));
                } catch (Exception ex) {
                    LpLogger.LOG_W ("Cannot parse gift certificate image: " + giftCertificateImage.GetAttributeValue ("id"), ex);
                }
            }
            //Parsing gift certificate items
            List<XElement> giftCertificatesItems = RootElement.GetElementsList("gift-certificates-items",
                "gift-certificates-item");
            // Items, like images, are parsed one by one; a bad item is logged and skipped.
            foreach (XElement giftCertificateItem in giftCertificatesItems)
            {
                try {
                    int itemId = Convert.ToInt32 (giftCertificateItem.GetAttributeValue ("id"));
                    long itemPriority = Convert.ToInt64 (giftCertificateItem.GetAttributeValue ("priority"));
                    // The price is parsed as a decimal with InvariantCulture, so "12.50" becomes
                    // 12.50m regardless of locale, while "12,50" is read with the comma as a
                    // thousands separator and gives 1250.
                    decimal itemPrice = Convert.ToDecimal (giftCertificateItem.GetAttributeValue ("price"), CultureInfo.InvariantCulture);
                    // Name and description come from CDATA content and are read without the
                    // presence check that the optional outlet fields have.
                    string itemName = giftCertificateItem.GetCData ("name");
                    string itemDescription = giftCertificateItem.GetCData ("description");
                    GiftCertificateItems.Add (new GiftCertificateItem (itemId, itemPriority, itemPrice, itemName, itemDescription));
                } catch (Exception ex) {
                    // The log reads the id attribute again, so the message shows the raw id text
                    // even when it was not a number.
                    LpLogger.LOG_W ("Cannot parse gift certificate: " + giftCertificateItem.GetAttributeValue ("id"), ex);
                }
                
            }
        }
    }
}
