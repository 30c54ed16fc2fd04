/*
 * Holds a pending feedback entry tied to an order, an outlet and a rating. It is stamped with
 * server time in milliseconds when created. The entry counts as showable for six hours after its
 * last stamp. UpdateRating changes the rating and restarts that window. Ccid, Message and Type are
 * fixed at construction, while the other fields stay writable.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    [Serializable]
    [DataContract]
    public class FeedbackMessage
	{
        [DataMember]
        public int OrderId;
        [DataMember]
		public int LastSelectedOutletId;
		[DataMember]
		public int CurrentRating;
		[DataMember]
		public long CreationTimestamp;
		[DataMember]
        public readonly int Ccid;

        [DataMember]
        public readonly string Message;
        [DataMember]
        public readonly FeedbackType Type;

        public bool NeedToShow()
		{
			// 21600000 ms is 6 × 3600000, so six hours. The check uses <=, so the entry is still
			// shown at exactly six hours.
			return LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - CreationTimestamp <= 21600000L;
		}

        public FeedbackMessage(int currentRating, int ccid, FeedbackType type, string message, int orderId, int lastSelectedOutletId)
		{
            OrderId = orderId;
			CurrentRating = currentRating;
            Ccid = ccid;
            Type = type;
            Message = message;
            // The timestamp uses the server's UTC clock, the same source NeedToShow uses, so the
            // difference in milliseconds is consistent.
            CreationTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
			LastSelectedOutletId = lastSelectedOutletId;
		}

		public void UpdateRating(int currentRating)
		{
			CurrentRating = currentRating;
			// Refreshing the timestamp here makes a re-rated message visible for a new six-hour
			// window.
			CreationTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
		}
    }
}
