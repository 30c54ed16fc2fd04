/*
 * Build modes, with implicit values Test 0 and Release 1.
 */
namespace TorriDor.Configuration {
	public enum BuildMode {
		Test,
		Release
	}
}
