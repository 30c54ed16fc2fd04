/*
 * Describes one partner contact entry: its type, display text, URL and an optional group id.
 */
using System;
using System.Runtime.Serialization;


namespace BackendLibrary.Backend.ModelFolder.Internal
{
	[Serializable]
	[DataContract]
	public class PartnerContact
	{
		[DataMember]
		public readonly string GroupId;
		[DataMember]
		public string TextToShow { get; set;}
		[DataMember]
		public string Url { get; set;}
		[DataMember]
		public ContactType Type { get; set;}

		/// <summary>
		/// GroupId defaults to null and is readonly, unlike the other settable properties.
		/// </summary>
		public PartnerContact(ContactType type, string textToShow, string url, string groupId = null)
		{
			GroupId = groupId;
			Type = type;
			TextToShow = textToShow;
			Url = url;
		}
	}
}
