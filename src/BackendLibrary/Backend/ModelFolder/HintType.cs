/*
 * Hint kinds, most of them tied to one named screen and its element; Default is 7, and
 * DigitalQrCodeButtonHint comes after it at 8.
 */
namespace BackendLibrary.Backend.ModelFolder
{
	public enum HintType
	{
		MainScreenBonusCard = 0,
		MainScreenFirstPresent = 1,
		PresentScreenPoints = 2,
		PresentScreenHowToGetPresent = 3,
		SumScreenHowToUseBonusCard = 4,
		MainScreenDoNotForgetBonusCard = 5,
		IxteNixMainScreenHint = 6,
		Default = 7,
		DigitalQrCodeButtonHint = 8
	}
}
