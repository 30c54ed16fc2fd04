/*
 * Kinds of element the main screen can show, from images and section headers to card, bill,
 * delivery and button-text elements; note that Default is 8, not 0.
 */
namespace BackendLibrary.UserInterface {
	public enum MainScreenElementType {
		ImageElement = 0,
		FeedbackElement = 1,
		SectionHeaderElement = 2,
		ChildSectionElement = 3,
		ChildSectionWideElement = 4,
		SpecialCardElement = 5,
		WideCardElement = 6,
		SimpleCardElement = 7,
		Default = 8,
		TextElement = 9,
		BillCardElement = 10,
		DeliveryImageCard = 11,
		DeliveryTextCard = 12,
		ButtonTextElement = 13
	}
}
