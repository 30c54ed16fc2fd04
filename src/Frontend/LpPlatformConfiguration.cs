/*
 * Supplies the backend's platform settings on Android: build and partner constants, device and OS
 * identity, network state, image sizes derived from the screen, and a stored device-id file.
 * Almost every member reads LpFrontend.Context. The screen-size methods, and the image sizes built
 * on them, cast that context to Activity. SetNetworkChangesHandler forwards connectivity events to
 * LpBackend. The SD device-id methods share one file path: SaveSdDeviceId encrypts
 * Engine.Instance.Model.DeviceIdSdAndroid into it, and GetSdDeviceIdValue decrypts it back.
 */
using BackendLibrary.LogFolder;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.UtilsFolder;
using System;
using Android.Telephony;
using Connectivity.Plugin;
using BackendLibrary.Backend.EngineFolder.Network;
using Android.App;
using BackendLibrary.Backend.EngineFolder;
using Android.OS;
using Geofence.Plugin.Abstractions;
using System.IO;
using BackendLibrary.Backend.Utils;
using BackendLibrary;
using Frontend.Helpers;

namespace Frontend
{
    public class LpPlatformConfiguration : IPlatformConfiguration
    {
        /// <summary>
        /// Returns the same number as BuildVersion, as text; change both together.
        /// </summary>
        public string ApplicationVersion
        {
            get { return "8281"; }
        }

        public int BuildVersion
        {
            get { return 8281; }
        }

        public int DefaultLanguageId
        {
            get { return TorriDor.Configuration.Configuration.DefaultLanguageId; }
        }

        public int PartnerId
        {
            get { return TorriDor.Configuration.Configuration.PartnerId; }
        }

        public bool IsDebugConfiguration
        {
            // True only when the TorriDor configuration's build mode is Test.
            get { return TorriDor.Configuration.Configuration.BuildMode == TorriDor.Configuration.BuildMode.Test; }
        }

        public static string ApplicationName
        {
            get { return TorriDor.Configuration.Configuration.ApplicationName; }
        }

        public string OSName
        {
            // Joins brand, model and OS release with single spaces; OSVersion returns only the
            // release part.
            get { return Build.Brand + " " + Build.Model + " " + Build.VERSION.Release; }
        }

        public string OSVersion
        {
            get { return Build.VERSION.Release; }
        }

        public int PlatformNumber
        {
            get { return 1; }
        }

        public bool IsAndroidDeviceRooted
        {
            get { return RootHelper.IsDeviceRooted(); }
        }

        public string AndroidFingerprint
        {
            get { return Build.Fingerprint; }
        }

        public string AndroidManufacturer
        {
            get { return Build.Manufacturer; }
        }

        public string DeviceId
        {

            get
            {
                // Without a context there is nothing to query, so the value "0" is returned.
                var context = LpFrontend.Context;
                if (context == null)
                    return "0";
				
                var deviceID = "0";
                try
                {
                    // The telephony device id is tried first. A null or empty result falls back to
                    // the Wi-Fi MAC address, and a null MAC leaves "0".
                    deviceID = ((TelephonyManager)context.GetSystemService(Android.Content.Context.TelephonyService)).DeviceId;

                    if (string.IsNullOrEmpty(deviceID))
                        deviceID = ((Android.Net.Wifi.WifiManager)context.GetSystemService(Android.Content.Context.WifiService)).ConnectionInfo.MacAddress ?? "0";

                    // When the operator name is "android" in any letter case, this only logs a
                    // warning; the id is still returned.
                    if (((TelephonyManager)context.GetSystemService(Android.Content.Context.TelephonyService)).NetworkOperatorName.ToLower().Equals("android"))
                        LpLogger.LOG_W("Maybe it is emulator");
                }
                catch (Exception e)
                {
                    // The exception is logged and deviceID is returned as it stands. A failure in
                    // the operator check keeps the id already read, while a failure during a
                    // lookup returns whatever value was last assigned.
                    LpLogger.LOG_W("Is emulator", e);
                }

                return deviceID;
            }
        }

        public string AndroidMacAddress
        {
            get { return ((Android.Net.Wifi.WifiManager)LpFrontend.Context.GetSystemService(Android.Content.Context.WifiService)).ConnectionInfo.MacAddress ?? ""; }
        }

        public string AndroidSimId
        {
            get { return ((TelephonyManager)LpFrontend.Context.GetSystemService(Android.Content.Context.TelephonyService)).SimSerialNumber ?? ""; }
        }

        public string DeviceIdAndroid
        {
            get { return Android.Provider.Settings.Secure.GetString(LpFrontend.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId); }
        }

        public string DeviceIdIphone6 { get; set; }

        public string DeviceIdIphoneForVendor { get; set; }

        public string DeviceIdIphoneAdvertising { get; set; }

        public bool IphoneAdTrackingEnabled { get; set; }
        public System.Collections.Generic.List<string> ImeiList
        {
            get
            {
                // The list is rebuilt on every read, so it holds zero, one or two entries and
                // never contains null or empty strings.
                var result = new System.Collections.Generic.List<string>();
                var context = LpFrontend.Context;
                if (context == null)
                    return result;

                var telephonyManager = (TelephonyManager)context.GetSystemService(Android.Content.Context.TelephonyService);
                var imei1 = "";
                var imei2 = "";
                try
                {
                    var jsiObj = telephonyManager.Handle;
                    // Through JNI, this looks up getDeviceIdGemini on the Java TelephonyManager
                    // class and calls it with slot arguments 0 and 1. Any exception is swallowed,
                    // and a value that was not read stays empty.
                    var jsiClass = Android.Runtime.JNIEnv.FindClass("android/telephony/TelephonyManager");

                    var jsiMethodGetDeviceIdGemini = Android.Runtime.JNIEnv.GetMethodID(jsiClass, "getDeviceIdGemini", "(I)Ljava/lang/String;");
                    // TransferLocalRef hands the returned JNI local reference to GetString, which
                    // releases it after converting it to a string.
                    imei1 = Android.Runtime.JNIEnv.GetString(Android.Runtime.JNIEnv.CallObjectMethod(jsiObj, jsiMethodGetDeviceIdGemini, new[] { new Android.Runtime.JValue(0) }), Android.Runtime.JniHandleOwnership.TransferLocalRef);

                    var jsiMethodGetDeviceIdGemini2 = Android.Runtime.JNIEnv.GetMethodID(jsiClass, "getDeviceIdGemini", "(I)Ljava/lang/String;");
                    imei2 = Android.Runtime.JNIEnv.GetString(Android.Runtime.JNIEnv.CallObjectMethod(jsiObj, jsiMethodGetDeviceIdGemini2, new[] { new Android.Runtime.JValue(1) }), Android.Runtime.JniHandleOwnership.TransferLocalRef);
                }
                catch
                {
                }

                if (!string.IsNullOrEmpty(imei1))
                    result.Add(imei1);
                if (!string.IsNullOrEmpty(imei2))
                    result.Add(imei2);
                return result;
            }
            set
            {
            }
        }

        public bool IsConnectedViaProxy()
        {
            try
            {
                // Below API 14 the proxy comes from Android.Net.Proxy and needs a non-blank host
                // and a positive port. From API 14 on it comes from the JVM properties
                // http.proxyHost and http.proxyPort, which must both be non-blank.
                if ((int)Build.VERSION.SdkInt < 14)
                {
                    if (!string.IsNullOrWhiteSpace(Android.Net.Proxy.GetHost(Application.Context)) && Android.Net.Proxy.GetPort(Application.Context) > 0)
                        return true;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(Java.Lang.JavaSystem.GetProperty("http.proxyHost")) && !string.IsNullOrWhiteSpace(Java.Lang.JavaSystem.GetProperty("http.proxyPort")))
                        return true;

                }
            }
            catch (Exception)
            {
                // An error while reading the proxy settings counts as no proxy.
                return false;
            }


            return false;
        }

        public string AndroidOperator
        {
            get
            {
                var context = LpFrontend.Context;
                // Returns "0" instead of an operator name when there is no context.
                return context != null ? ((TelephonyManager) context.GetSystemService(Android.Content.Context.TelephonyService)).NetworkOperatorName : "0";
            }
        }

        public bool IsCellularDataEnabled()
        {
            var cm = (Android.Net.ConnectivityManager)LpFrontend.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            // True only when an active network exists, is connected and is of the mobile type. For
            // example, when Wi-Fi is the active network this returns false.
            return cm.ActiveNetworkInfo != null && cm.ActiveNetworkInfo.IsConnected && cm.ActiveNetworkInfo.Type == Android.Net.ConnectivityType.Mobile;
        }

        public bool IsWiFiEnabled()
        {
            // Reports whether the Wi-Fi radio is switched on, not whether it is connected;
            // IsConnectedViaWiFi checks the connection.
            return ((Android.Net.Wifi.WifiManager)LpFrontend.Context.GetSystemService(Android.Content.Context.WifiService)).IsWifiEnabled;
        }

        public bool IsConnectedViaWiFi()
        {
            var cm = (Android.Net.ConnectivityManager)LpFrontend.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            return cm.GetNetworkInfo(Android.Net.ConnectivityType.Wifi).IsConnected;
        }

        public void SetNetworkChangesHandler()
        {
            // Each call adds another subscription, so calling it twice delivers every change to
            // LpBackend twice. Connected maps to NormalConnection and disconnected to
            // NoInternetConnection.
            CrossConnectivity.Current.ConnectivityChanged += (sender, args) => {
                LpBackend.Instance.SetConnectionType(args.IsConnected ? NetworkState.NormalConnection : NetworkState.NoInternetConnection);
            };
        }

        public int GetScreenWidthPx()
        {
            // LpFrontend.Context must be an Activity, or this cast throws.
            return ((Activity)LpFrontend.Context).WindowManager.DefaultDisplay.Width;
        }

        public int GetScreenHeightPx()
        {
            return ((Activity)LpFrontend.Context).WindowManager.DefaultDisplay.Height;
        }

        public int GetScreenDepthPx()
        {
            // A fixed value, not read from the display.
            return 32;
        }

        public ImageSize GetPreviewIconSize()
        {
            // Screen width minus header padding on both sides. For example, 1080 px with 24 px of
            // padding gives 1032, so the size is (688, 1032).
            var maxWidth = GetScreenWidthPx() - 2 * LpFrontend.Context.Resources.GetDimensionPixelSize(Frontend.Resource.Dimension.header_padding);
            return new ImageSize(maxWidth * 2 / 3, maxWidth);
        }

        public ImageSize GetSpecialCardImageSize()
        {
            // The padded width halved twice with integer division. For example, (1080 - 48) / 2 /
            // 2 = 258, which gives (258, 516).
            int size = (GetScreenWidthPx() - 2 * LpFrontend.Context.Resources.GetDimensionPixelSize(Frontend.Resource.Dimension.header_padding)) / 2 / 2;
            return new ImageSize( size, 2 * size);
        }

        public ImageSize GetStartPresentPreviewIconSize()
        {
            return GetPreviewIconSize();
        }

        public ImageSize GetLoyalyCardPreviewIconSize()
        {
            return GetPreviewIconSize();
        }

        public ImageSize GetCardImageSize()
        {
            // Screen height is passed first and screen width second.
            return new ImageSize(GetScreenHeightPx(), GetScreenWidthPx());
        }

        public ImageSize GetParentSectionHeaderImageSize()
        {
            // A constant 1-by-1 size, independent of the screen; GetChildSectionArrowImageSize
            // returns the same.
            return new ImageSize(1, 1);
        }

        public ImageSize GetChildSectionHeaderImageSize()
        {
            // Half the width left after three paddings. For example, (1080 - 72) / 2 = 504 and 504
            // * 87 / 300 = 146, giving (146, 504).
            var maxWidth = (GetScreenWidthPx() - 3 * LpFrontend.Context.Resources.GetDimensionPixelSize(Frontend.Resource.Dimension.header_padding)) / 2;
            return new ImageSize(maxWidth * 87 / 300, maxWidth);
        }

        public ImageSize GetChildSectionArrowImageSize()
        {
            return new ImageSize(1, 1);
        }

        public ImageSize GetMenuCategoryImageSize()
        {
            var padding = LpFrontend.Context.Resources.GetDimensionPixelSize(Frontend.Resource.Dimension.header_padding);
            var maxWidth = (GetScreenWidthPx() - 3 * padding) / 2;
            // The first value is the menu item height minus the shadow text width, both dimension
            // resources. The second is the same two-column width used by
            // GetChildSectionHeaderImageSize.
            return new ImageSize(LpFrontend.Context.Resources.GetDimensionPixelSize(Frontend.Resource.Dimension.menu_item_height) - LpFrontend.Context.Resources.GetDimensionPixelSize(Frontend.Resource.Dimension.shadow_text_width), maxWidth);
        }

        public ImageSize GetMenuItemPreviewImage()
        {
            var padding = LpFrontend.Context.Resources.GetDimensionPixelSize(Frontend.Resource.Dimension.header_padding);
            var maxWidth = (GetScreenWidthPx() - 3 * padding) / 2;
            return new ImageSize(LpFrontend.Context.Resources.GetDimensionPixelSize(Frontend.Resource.Dimension.menu_item_height) - LpFrontend.Context.Resources.GetDimensionPixelSize(Frontend.Resource.Dimension.shadow_text_width), maxWidth);
        }

        public ImageSize GetMenuItemBigImageSize()
        {
            var width = GetScreenWidthPx();
            // Two thirds of the width, computed in floating point and truncated to int; for
            // example, 1080 gives (720, 1080).
            return new ImageSize((int)(width * 2.0f / 3), width);
        }

        public bool IsAndroidInstalledOnSdCard
        {
            get
            {
                var appinfo = LpFrontend.Context.ApplicationInfo;
                // Decides only from the prefix of the APK source directory: paths under /mnt/ or
                // /sdcard/ count as installed on the SD card.
                return appinfo.SourceDir.StartsWith("/mnt/") || appinfo.SourceDir.StartsWith("/sdcard/");
            }
        }

        string GetSecondPartPathToKeychainId()
        {
            // Shared by every SD device-id method: a file named analytics_app_token inside the
            // app's external cache directory. That directory is null when external storage is
            // unavailable, and then this call throws.
            return Path.Combine(Android.App.Application.Context.ExternalCacheDir.AbsolutePath, "analytics_app_token");
        }

        public bool IsSdDeviceIdExists()
        {
            // Any failure while building the path or checking the file is logged and treated as no
            // stored id.
            try
            {
                return File.Exists(GetSecondPartPathToKeychainId());
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Can't read device-id-sd-android dir", e);
                return false;
            }
        }

        public void DeleteSdDeviceId()
        {
            // File.Delete does not throw for an absent file, but a missing external cache
            // directory still makes the path lookup throw.
            File.Delete(GetSecondPartPathToKeychainId());
        }

        public void SaveSdDeviceId()
        {
            // Overwrites any earlier file with the encrypted id; GetSdDeviceIdValue reverses this
            // with LpDecryptString.
            File.WriteAllText(GetSecondPartPathToKeychainId(), Crypto.LpEncryptString(Engine.Instance.Model.DeviceIdSdAndroid));
        }

        public string GetSdDeviceIdValue()
        {
            // Null means no id has been saved. Otherwise the whole file content is decrypted, so
            // it must be text written by SaveSdDeviceId.
            if (!File.Exists(GetSecondPartPathToKeychainId()))
                return null;
            return Crypto.LpDecryptString(File.ReadAllText(GetSecondPartPathToKeychainId()));
        }
    }
}
