/*
 * A plain card, derived from Card rather than Coupon, that holds a text and a QR code string as
 * settable data members. Its constructor takes sectionId before priority and passes them to Card
 * in that order.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using SQLite;
using BackendLibrary.Backend.Utils;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [Serializable]
    [DataContract]
    public class ShowQRCodeCard : Card
    {
        [DataMember] public string Text { get; set; }
        [DataMember] public string QRCodeString { get; set; }

        #region Constructor

        public ShowQRCodeCard(int id, long version, string previewText, int sectionId, int priority, string text, string qrCodeSrting, string imageUrl) :
            base(id, version, previewText, sectionId, priority, imageUrl)
        {
            Text = text;
            QRCodeString = qrCodeSrting;
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Writes the type name, the base card text, then the text and the QR string as stored.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("ShowQRCodeCard");

            sb.Append(base.ToString());

            sb.AppendLine(" - text: " + Text);
            sb.AppendLine(" - qrCodeSrting: " + QRCodeString);

            return sb.ToString();
        }

        #endregion
    }
}
