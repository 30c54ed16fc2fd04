/*
 * Names the text field that SetTextFieldError marks: the first five are on the external
 * registration screens, the last three on bank card input.
 */
namespace BackendLibrary.UserInterface {
	public enum TextFieldErrorType {
		ExternalRegistrationStartScreenPhoneError = 0,
		ExternalRegistrationFormScreenPhoneError = 1,
		ExternalRegistrationFormScreenNameError = 2,
		ExternalRegistrationFormScreenSurnameError = 3,
		ExternalRegistrationFormSmsCodeError = 4,
		BankCardPanError = 5,
		BankCardDateError = 6,
		BankCardCvvError = 7
	}
}
