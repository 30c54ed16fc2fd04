/*
 * Defines a profile question with its type, priority, required flag, text, possible answers and
 * the user's entered answer. It can look up questions and answers by id or text, sort both by
 * descending priority, and check whether an answer text is valid for its type. Validation trims
 * spaces and then dispatches to the regex helpers at the bottom of the file. Phone checks also
 * read the partner's PhonePrefix, and apply an extra rule for one partner id, both through
 * Engine.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.ModelFolder.Questions
{
	[Serializable]
	[DataContract]
	public class Question
	{
		[DataMember]
		public readonly int Id;
        [DataMember]
		public readonly QuestionType Type;
		[DataMember]
		public readonly QuestionMeta MetaData;
		[DataMember]
		public readonly int Priority;
		[DataMember]
		public readonly bool Required;
		[DataMember]
		public readonly string Text;
		[DataMember]
		public readonly List<Answer> Answers;
        [DataMember]
        public EnteredAnswer EnteredAnswer { get; set;}
		[DataMember]
		public string Placeholder { get; set;}

		[DataMember]
		public readonly WhenShow WhenShow;

        public Question(int id, QuestionType type, int priority, bool required, string text, List<Answer> answers, QuestionMeta metaData = QuestionMeta.Default, string placeholder = "", WhenShow whenShow = WhenShow.Default)
		{
			Id = id;
			Type = type;
			Priority = priority;
			Required = required;
			Text = text;
			Answers = answers;
			MetaData = metaData;
			Placeholder = placeholder;
            WhenShow = whenShow;
		}

		/// <summary>
		/// Returns null when no question has the id. Throws if questions is null.
		/// </summary>
		public static Question GetQuestion(int questionId, List<Question> questions) {
            return questions.FirstOrDefault(question => question.Id == questionId);
		}

        /// <summary>
        /// Descending: a higher Priority sorts first. For 1 and 4 it returns 1, placing 4 ahead.
        /// </summary>
        public static int PriorityComparator(Question first, Question second) {
            if(first.Priority != second.Priority) {
                return first.Priority <= second.Priority ? 1 : -1;
            }
            return 0;
        }
        
        /// <summary>
        /// Same descending rule, applied to Answer so a question's choices can be ordered the same
        /// way.
        /// </summary>
        public static int PriorityComparator(Answer first, Answer second) {
		    if (first.Priority != second.Priority) {
		        return first.Priority <= second.Priority ? 1 : -1;
		    }
		    return 0;
		}

        /// <summary>
        /// TextOnly questions are display-only, so they always count as answered. Other types count
        /// as answered once EnteredAnswer is set.
        /// </summary>
        public bool HasAnswer() {
            if (Type == QuestionType.TextOnly) {
                return true;
            }
            return EnteredAnswer != null;
        }

        /// <summary>
        /// Returns the id of the first answer whose text matches exactly, case included. Returns -1
        /// when none match.
        /// </summary>
        public int FindComboboxAnswerIdByString(string answerString)
		{
			
			foreach(Answer answer in Answers.Where(answerToWatch => answerToWatch.Text.Equals(answerString)))
			{
				return answer.Id;
			}
			return -1;
		}

		/// <summary>
		/// Returns null when no answer has the id.
		/// </summary>
		public Answer FindComboboxAnswerById(int comboboxAnswerId)
		{
			return Answers.FirstOrDefault(answer => answer.Id == comboboxAnswerId);
		}

        /// <summary>
        /// TextOnly passes before any input check, so even null is accepted for it. Any other type
        /// fails on null or empty input. Spaces are trimmed only after that check, so "   " reaches
        /// the helpers as "" and fails IsTextCorrect.
        /// </summary>
        public bool IsAnswerCorrect(string answer) {
            if (Type == QuestionType.TextOnly) {
                return true;
            }

            if(string.IsNullOrEmpty(answer)) {
                return false;
            }
            // Only space characters are trimmed. Tabs and newlines stay and can make a regex fail.
            answer = answer.Trim(' ');

            switch (Type) {
                case QuestionType.EditEmail:
                    return RegularExpressions.IsEmailCorrect(answer);
                case QuestionType.EditNumber:
                    return RegularExpressions.IsNumberCorrect(answer);
                case QuestionType.EditPhone:
                    // Extra rule applied only when the partner id is 1919. A null PhonePrefix is
                    // treated as empty, so the prefix test then passes.
                    if (Engine.Instance.PersistenceFields.PartnerId == 1919) {
                        if (!answer.StartsWith(Engine.Instance.Model.PartnerInfo.PhonePrefix ?? string.Empty)) {
                            return false;
                        }
                        // The length includes the prefix. With a two-character prefix like "+7",
                        // ten more characters are needed to reach 12.
                        if(answer.Length != 12) {
                            return false;
                        }
                    }
                    // A bare prefix with no digits after it is never a valid phone.
                    if (answer == Engine.Instance.Model.PartnerInfo.PhonePrefix) {
                        return false;
                    }
                    // Accepts an optional leading "+" and then 10 to 15 digits. "+79991234567"
                    // passes, while "8-999-123" fails.
                    return RegularExpressions.IsPhoneCorrect(answer);
                case QuestionType.EditText:
                case QuestionType.MutliLineEditText:
                    return RegularExpressions.IsTextCorrect(answer);
                case QuestionType.Time:
                    return RegularExpressions.IsTimeCorrect(answer);
                case QuestionType.Date:
                    return RegularExpressions.IsDateCorrect(answer);
                case QuestionType.Password:
                    return RegularExpressions.IsTextCorrect(answer);
            }
            // Types with no case above, such as Toggle and Combobox, are always accepted.
            return true;
        }
	}

    /// <summary>
    /// Format checks used by Question.IsAnswerCorrect. Each takes an already trimmed, non-empty
    /// string.
    /// </summary>
    internal class RegularExpressions {
        public static bool IsEmailCorrect(string email) {
            return System.Text.RegularExpressions.Regex.IsMatch(email, @"^[a-zA-Z0-9\-\!\#\$\%\&\'\*\+\/\=\?\^_\`\{\|\}\~]+(\.[a-zA-Z0-9\-\!\#\$\%\&\'\*\+\/\=\?\^_\`\~]+)*@([a-zA-Z0-9]([a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?\.)+[a-zA-Z]{2,6}$");
        }
        public static bool IsPhoneCorrect(string phone) {
            // An optional "+" and then 10 to 15 digits, with no spaces or dashes.
            return System.Text.RegularExpressions.Regex.IsMatch(phone, @"^\+?\d{10,15}$");
        }
        public static bool IsDateCorrect(string date) {
            // Day.month.year with dots and years 1900 to 2099, for example "5.09.1987". Days run 1
            // to 31 for every month, so "31.02.2020" passes.
            return System.Text.RegularExpressions.Regex.IsMatch(date, @"^(0?[1-9]|[12][0-9]|3[01])[.](0?[1-9]|1[012])[.](19|20)[0-9]{2}$");
        }
        public static bool IsNumberCorrect(string number) {
            // Digits only, with no sign or decimal point, so "-5" and "1.5" fail.
            return System.Text.RegularExpressions.Regex.IsMatch(number, @"^[0-9]+$");
        }
        public static bool IsTextCorrect(string text) {
            // Any non-empty text passes.
            return text.Length > 0;
        }
        public static bool IsTimeCorrect(string time) {
            // 24-hour time with one- or two-digit hours and two-digit minutes. "7:05" and "23:59"
            // pass, but "24:00" fails.
            return System.Text.RegularExpressions.Regex.IsMatch(time, @"^([0-9]|0[0-9]|1[0-9]|2[0-3]):[0-5][0-9]$");
        }
    }
}
