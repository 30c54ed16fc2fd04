/*
 * A content-free coupon card like the feedback one, but it takes priority as a long; the short
 * description and offer details passed to Coupon are null.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.Utils;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [Serializable]
    [DataContract]
    public class ShowGiftCertificatesCard : Coupon
    {
        #region Constructor

        public ShowGiftCertificatesCard(int id, long version, string previewText, long priority, int sectionId, string imageUrl) :
            base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Adds the type name before the base text so log output tells this card apart.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("ShowGiftCertificatesCard");

            sb.Append(base.ToString());

            return sb.ToString();
        }

        #endregion
    }
}
