/*
 * Lists the ways a message can be presented; most of them match a Create method and IMessage
 * subtype in IFrontend, such as MessageWithCheckBox.
 */
namespace BackendLibrary.Backend.Utils.Messages {
	public enum MessageVisualType {
		BadgePoints = 0,
		PlainTextMessage = 1,
		MessageWithTextField = 2,
		MessageWithSelection = 3,
		MessageWithCheckBox = 4,
		MessageWithStarsAndTextField = 5,
		SmartSelectDistrictMessage = 6,
		HtmlMessage = 7
	}
}
