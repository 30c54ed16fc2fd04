/*
 * Connection states that tell having no internet apart from having internet while the service
 * cannot be reached.
 */
namespace BackendLibrary.Backend.EngineFolder.Network {
	public enum NetworkState {
		HasInternetButServiceUnvaliable,
		NoInternetConnection,
		NormalConnection
	}
}
