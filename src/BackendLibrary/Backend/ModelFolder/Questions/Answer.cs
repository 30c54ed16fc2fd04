/*
 * Holds one readonly choice for a question: id, integer priority for ordering, and display text.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Questions
{
	[Serializable]
	[DataContract]
	public class Answer
	{
		[DataMember]
		public readonly int Id;
		[DataMember]
		public readonly int Priority;
		[DataMember]
		public readonly string Text;

		public Answer(int id, int priority, string text)
		{
			Id = id;
			Priority = priority;
			Text = text;
		}
	}
}
