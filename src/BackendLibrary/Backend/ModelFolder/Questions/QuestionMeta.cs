/*
 * Marks which personal field a question asks for, with Default at 0.
 */
namespace BackendLibrary.Backend.ModelFolder.Questions {
	public enum QuestionMeta {
		Default = 0,
		Name = 1,
		Surname = 2,
		Birthdate = 3,
		Phone = 4,
		Email = 5,
		Zip = 6
	}
}
