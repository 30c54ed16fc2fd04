/*
 * Wraps one question input so the caller can read its EnteredAnswer, highlight it as wrong, or
 * move focus to it.
 */
using BackendLibrary.Backend.ModelFolder.Questions;

namespace BackendLibrary.QuestionProxy {
	public interface IQuestionProxy {
		EnteredAnswer GetAnswer();
		void HightlightWrongAnswer();
		void SetFocusToAnswer();
	}
}
