/*
 * A coupon card with no content of its own: Coupon gets only id, version, preview text, priority,
 * section and image, with a null short description and null offer details.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using BackendLibrary.Backend.Utils;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [Serializable]
    [DataContract]
    public class ShowFeedbackFormCard : Coupon
    {
        #region Constructor

        public ShowFeedbackFormCard(int id, long version, string previewText, int priority, int sectionId, string imageUrl) :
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

            sb.AppendLine("ShowFeedbackFormCard");

            sb.Append(base.ToString());

            return sb.ToString();
        }

        #endregion
    }
}
