/*
 * ValidationInformation is an immutable validation code issued by the server for one card. It
 * holds a client coupon id, a generation time and a server id. Equality and hashing use only
 * ClientCouponId.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    /// <summary>
    /// Validation code of a card given by the server
    /// </summary>
    [Serializable]
    [DataContract]
    public class ValidationInformation
    {
        [DataMember]
        public readonly int ClientCouponId;
        /// <summary>
        /// GenerationTimestamp is shown in ToString and takes no part in equality.
        /// </summary>
        [DataMember]
        public readonly long GenerationTimestamp;
        [DataMember]
        public readonly int ServerId;

        public ValidationInformation (int clientCouponId, long generationTimestamp, int serverId)
        {
            ClientCouponId = clientCouponId;
            GenerationTimestamp = generationTimestamp;
            ServerId = serverId;
        }

        public override string ToString ()
        {
            return "ValidationInfo {ccid=" + ClientCouponId + ", gts=" + GenerationTimestamp + ", sid=" + ServerId + "}";
        }

        /// <summary>
        /// Two codes with the same ClientCouponId are equal even when their timestamps or server
        /// ids differ.
        /// </summary>
        protected bool Equals (ValidationInformation other)
        {
            return ClientCouponId == other.ClientCouponId;
        }

        public override bool Equals (object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals (this, obj))
                return true;
            // Types must match exactly, so an instance of a subclass never equals a base-class
            // instance.
            if (obj.GetType () != GetType ())
                return false;
            return Equals ((ValidationInformation)obj);
        }

        public override int GetHashCode ()
        {
            // The hash is the same id that Equals compares, so equal codes always produce equal
            // hashes.
            return ClientCouponId;
        }
    }
}
