/*
 * A coupon card that carries a list of outlets, kept by reference as passed in and serialized as a
 * data member.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.Collections.Generic;
using BackendLibrary.Backend.Utils;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [Serializable]
    [DataContract]
    public class PosOnMapCard : Coupon
    {
        [DataMember] public List<Outlet> Outlets;

        #region Constructor

        public PosOnMapCard(int id, long version, string previewText, string shortDescription, string offerDetails, int priority, int sectionId,
            List<Outlet> outlets, string imageUrl) :
            base(id, version, previewText, shortDescription, offerDetails, priority, sectionId, imageUrl)
        {
            Outlets = outlets;
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Reports only how many outlets there are, not the outlets themselves. Outlets must be
        /// non-null here, because Count is read directly.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine("PosOnMapCard");

            sb.Append(base.ToString());

            sb.AppendLine(" - outletsCount: " + Outlets.Count);

            return sb.ToString();
        }

        #endregion
    }
}
