/*
 * Wraps one gift certificate picture in the AbstractCard shape so it can pass through card
 * handling. Only id, priority and image URL carry real data.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder.GiftCertificates
{
    [Serializable]
    [DataContract]
    public class GiftCertificateImage : AbstractCard
    {
        public GiftCertificateImage(int id, long priority, string imageUrl)
			: base(id, 0, "", 0, priority, imageUrl)
        {
            // PreviewImage is assigned after the base constructor has run, so the LPImage factory
            // gets this card with its base fields already set.
            PreviewImage = LPImage.CreateGiftCertificateImage(this, imageUrl);
        }
    }
}
