/*
 * Social and review network contact kinds, with Default last at 7.
 */
namespace BackendLibrary.Backend.ModelFolder.Internal {
	public enum ContactType {
		Twitter = 0,
		Facebook = 1,
		Vkontakte = 2,
		Instagram = 3,
		Odnoklassniki = 4,
		Foursquare = 5,
		Tripadvisor = 6,
		Default = 7
	}
}
