/*
 * Image kinds with explicit values, from card and section images to menu and info screen images.
 */
namespace BackendLibrary.UtilsFolder {
	public enum LPImageType {
		CardImage = 0,
		CardPreview = 1,
		GiftCertificateImage = 2,
		ParentSection = 3,
		ChildSection = 4,
		MenuCategoryImage = 5,
		MenuItemImagePreview = 6,
		MenuItemImageBig = 7,
		MenuCardPreview = 8,
		MenuCardBig = 9,
		InfoScreenImage = 10
	}
}
