/*
 * Immutable feedback entry holding a grade, text, type and the ids it refers to. At creation it is
 * stamped with the current server time in milliseconds, and the constructor rejects invalid
 * grades.
 */
using BackendLibrary.Backend.EngineFolder;
using System;
using System.Runtime.Serialization;
namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable, DataContract]
    public class FeedbackRecord
    {
        [DataMember]
        public readonly int SalesOutletId;
        [DataMember]
        public readonly int OrderId;
        [DataMember]
        public readonly FeedbackType Type;
        [DataMember]
        public readonly int Ccid;
        [DataMember]
        public readonly string Text;
        [DataMember]
        public readonly int Grade;
        [DataMember]
        public readonly long Timestamp;

        /// <summary>
        /// salesOutletId defaults to -1 when the caller passes none.
        /// </summary>
        public FeedbackRecord(int ccid, string text, int grade, FeedbackType feedbackType, int orderId, int salesOutletId = -1)
        {
            this.SalesOutletId = salesOutletId;
            // Grades outside 1 to 5, such as 0 or 6, throw ArgumentException before any field
            // other than SalesOutletId is set.
            if (1 <= grade && grade <= 5)
            {
                this.Type = feedbackType;
                this.Ccid = ccid;
                this.Text = text;
                this.Grade = grade;
                this.OrderId = orderId;
            }
            else
            {
                throw new ArgumentException("Invalid grade " + grade + ". Must be between 1 and 5");
            }
            this.Timestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
        }

        /// <summary>
        /// Returns the same value as Ccid under a longer name; it is not a DataMember.
        /// </summary>
        public int ClientCouponId
        {
            get { return this.Ccid; }
        }
    }
}
