/*
 * Lets an element report its MainScreenElementType, optionally for a given screen type, which
 * defaults to ApplicationScreenType.Default.
 */
namespace BackendLibrary.UserInterface {
	public interface IMainScreenElement {
		MainScreenElementType GetScreenCardType(ApplicationScreenType type = ApplicationScreenType.Default);
	}
}
