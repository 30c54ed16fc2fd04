/*
 * Possible answers to a rate-the-app prompt: Agree, DoNotDisturb or Later.
 */
namespace BackendLibrary.Backend.ModelFolder {
	public enum RateAppOnMarketAnswerType {
		Agree = 0,
		DoNotDisturb = 1,
		Later = 2
	}
}
