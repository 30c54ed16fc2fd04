/*
 * Exposes the device and build information the library reads from the platform: device
 * identifiers, OS and application versions, partner and language ids, network state checks, and
 * pixel sizes for the screen and each kind of image. Most members are read-only; ImeiList is the
 * only settable property, and SetNetworkChangesHandler is the only member that returns no value.
 */
using System.Collections.Generic;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.PlatformConfiguration {
	public interface IPlatformConfiguration {
		string DeviceId { get; }
		string DeviceIdAndroid { get; }
		string DeviceIdIphoneForVendor { get; }
		bool IphoneAdTrackingEnabled { get; }
		List<string> ImeiList { get; set; }
		bool IsConnectedViaProxy();
		string AndroidFingerprint { get; }
		string AndroidManufacturer { get; }
		string AndroidOperator { get; }
		bool IsAndroidDeviceRooted { get; }
		string AndroidMacAddress { get; }
		string AndroidSimId { get; }
		bool IsAndroidInstalledOnSdCard { get; }
		string OSName { get; }
		string OSVersion { get; }
		int PlatformNumber { get; }
		string ApplicationVersion { get; }
		int BuildVersion { get; }
		int PartnerId { get; }
		bool IsDebugConfiguration { get; }
		int DefaultLanguageId { get; }
		bool IsCellularDataEnabled();
		bool IsWiFiEnabled();
		bool IsConnectedViaWiFi();
		void SetNetworkChangesHandler();
		int GetScreenWidthPx();
		int GetScreenHeightPx();
		int GetScreenDepthPx();
		ImageSize GetPreviewIconSize();
		ImageSize GetSpecialCardImageSize();
		ImageSize GetCardImageSize();
		ImageSize GetParentSectionHeaderImageSize();
		ImageSize GetChildSectionHeaderImageSize();
		ImageSize GetMenuCategoryImageSize();
		ImageSize GetMenuItemPreviewImage();
		ImageSize GetMenuItemBigImageSize();
	}
}
