/*
 * Input kinds for a question, from phone, email and number fields to date, time, toggle and text
 * only, valued 0 to 10.
 */
namespace BackendLibrary.Backend.ModelFolder.Questions {
	public enum QuestionType {
		EditPhone = 0,
		EditEmail = 1,
		EditNumber = 2,
		EditText = 3,
		Date = 4,
		Toggle = 5,
		Combobox = 6,
		Password = 7,
		MutliLineEditText = 8,
		Time = 9,
		TextOnly = 10
	}
}
