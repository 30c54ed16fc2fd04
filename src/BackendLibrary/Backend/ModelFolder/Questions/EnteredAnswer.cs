/*
 * Holds a user's answer to one question as a type tag, a question id and a boxed value. The value
 * is a bool for toggles, an int for comboboxes and a string otherwise. ValueOf parses stored text
 * into that form, and ToString turns it back into text.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Questions
{
	[Serializable]
	[DataContract]
	public class EnteredAnswer
	{
		[DataMember]
		public readonly QuestionType Type;
		[DataMember]
		public readonly int QuestionId;
		[DataMember]
		public object Value;

        /// <summary>
        /// TextOnly questions and null values give an empty string. A Toggle's bool prints as
        /// "true" or "false" in lower case, matching what bool.Parse accepts in ValueOf.
        /// </summary>
        public override string ToString() {
            if(Type == QuestionType.TextOnly) return "";
            if(Value == null) return "";
            return Type != QuestionType.Toggle ? Value.ToString() : Value.ToString().ToLower();
        }

        /// <summary>
        /// bool.Parse and int.Parse throw on text they cannot parse, so "yes" for a Toggle or "abc"
        /// for a Combobox fails here. Every other type keeps the raw string.
        /// </summary>
        public static EnteredAnswer ValueOf(string value, QuestionType type, int questionId) {
            switch (type) {
                case QuestionType.Toggle:
                    return new EnteredAnswer(type, questionId, bool.Parse(value));
                case QuestionType.Combobox:
                    return new EnteredAnswer(type, questionId, int.Parse(value));
            }
            return new EnteredAnswer(type, questionId, value);
        }

        public EnteredAnswer(QuestionType type, int questionId, object value)
		{
            Type = type;
            QuestionId = questionId;
            Value = value;
		}
	}
}
