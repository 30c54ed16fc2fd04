/*
 * Menu card kinds, with explicit values: Present 0, Offer 1, MenuItem 2.
 */
namespace BackendLibrary.Backend.ModelFolder {
	public enum MenuCardType {
		Present = 0,
		Offer = 1,
		MenuItem = 2
	}
}
