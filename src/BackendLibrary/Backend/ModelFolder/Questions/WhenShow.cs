/*
 * Moments at which questions are shown, passed to ShowPersonalInfoScreen; Default is 0.
 */
namespace BackendLibrary.Backend.ModelFolder.Questions
{
	public enum WhenShow
	{
		Default = 0,
		FirstLaunch = 1,
		SecondLaunch = 2,
		AfterValidation = 3,
		MessageBoxInsteadOfScreen = 4
	}
}
