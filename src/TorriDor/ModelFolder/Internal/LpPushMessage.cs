/*
 * Push notification model. The one-argument constructor builds a plain text message and stamps it
 * with a SHA-256 hash and the current time. The six-argument constructor builds a detailed message
 * with a server push id, type, lifetime, card and image, and leaves the hash and timestamp unset.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;

namespace TorriDor.ModelFolder.Internal
{
	/// <summary>
	/// Модель существующего(или только появившегося) уведомления
	/// </summary>
	[Serializable]
	[DataContract]
	public class LpPushMessage
	{
		[DataMember] public string Message { get; set; }

		[DataMember]
		public string Hash { get; set; }

		[DataMember]
		public long Timestamp { get; set; }

		[DataMember]
		public int Build { get; set; }

	    /// <summary>
	    /// This property has no DataMember attribute, so it is not serialized, and a restored
	    /// message starts with it false.
	    /// </summary>
	    public bool PreparingToSend { get; set; }

		public LpPushMessage(string message)
		{
			Message = message;
			Build = LpBackend.GetBuildVersion();
			Hash = GetMessageHash();
			Timestamp =  LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
		}

		private string GetMessageHash()
		{
			byte[] msg = Encoding.UTF8.GetBytes(Message);
			var hash = new SHA256Managed().ComputeHash(msg);

			// Each byte becomes two lowercase hex digits, which gives a 64-character string for
			// the 32-byte digest.
			return hash.Aggregate(string.Empty, (current, x) => current + $"{x:x2}");
		}

	    [DataMember]
	    public string Type { get; set; }

	    [DataMember]
	    public long PushId { get; set; }

	    [DataMember]
	    public long TimeToLive { get; set; }

	    [DataMember]
	    public int CardId { get; set; }

	    [DataMember]
		public string Image { get; set; }

		public LpPushMessage(string message, string type, long pushId, long ttl, int cardId, string img)
		{
			Message = message;
			Type = type;
			PushId = pushId;
			TimeToLive = ttl;
			CardId = cardId;
			Image = img;
			Build = LpBackend.GetBuildVersion();
		}

		public bool IsDetailed()
		{
			return PushId != 0;
		}
	}
}
