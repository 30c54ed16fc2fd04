/*
 * Sets up app-wide services when the process starts and keeps the backend's geofence zones under
 * monitoring. OnCreate initializes the backend, then the logger, the Facebook SDK and certificate
 * checking, each in its own try block so one failure does not stop the rest.
 * UpdateGeofenceZonesAndInitGeofencing turns the geofencing module's zones into regions, restarts
 * CrossGeofence monitoring with CrossGeofenceListener as callback type, and starts the sticky
 * GeofenceService. The listener records whether geofencing works and, on each zone entry, runs
 * that zone's task and stores its id in LastZoneId.
 */
using System;
using System.Net.Security;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Geofencing;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.LogFolder;
using Geofence.Plugin;
using Geofence.Plugin.Abstractions;
using Xamarin.Facebook;

namespace Frontend
{
	[Application(Name = "frontend.LpApplication", Debuggable = false, Icon = "@drawable/ic_")]
	public class LpApplication : Android.App.Application
	{
		protected LpApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();

			// Runs outside any try block, so an exception here aborts application start-up.
			LpBackend.Initialize(new LpPlatformConfiguration(), new LpFrontend());

			try
			{
				LpFrontend.Context = ApplicationContext;
				LpLogger.InitXamarinInsights();
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Cannot init Insights", e);
			}

			try
			{
				// Below API level 9 the SDK is skipped without any log entry.
				if ((int) Build.VERSION.SdkInt >= 9)
				{
					FacebookSdk.SdkInitialize(ApplicationContext);
				}
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Cannot init facebook sdk", e);
			}

			try
			{
				// Adds a callback that accepts a server certificate only when the TLS check
				// reported no policy errors; a name mismatch or an untrusted chain makes it return
				// false.
				System.Net.ServicePointManager.ServerCertificateValidationCallback +=
					(sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
			}
			catch (Exception ex)
			{
				LpLogger.LOG_W("ServicePointManager.ServerCertificateValidationCallback exception", ex);
			}
		}

		public static void UpdateGeofenceZonesAndInitGeofencing()
		{
			// If Context still holds the application context set in OnCreate, the cast yields null
			// and the whole method does nothing.
			var activity = LpFrontend.Context as Activity;
			activity?.RunOnUiThread(() =>
			{
				try
				{
					GeofencingModule geomodule = Engine.GeofencingModule;
					// Returning here leaves any monitoring already running untouched.
					if (geomodule== null || geomodule.GeofenceZones == null || geomodule.GeofenceZones.Count == 0)
					{
						return;
					}

					// Earlier regions are stopped first so the new list replaces them rather than
					// adding to them.
					if (CrossGeofence.IsInitialized)
					{
                        CrossGeofence.Current.StopMonitoringAllRegions();
                    }

					CrossGeofence.Initialize<CrossGeofenceListener>();

					var  regions = new System.Collections.Generic.List<GeofenceCircularRegion>();
					foreach (var zone in geomodule.GeofenceZones)
					{
						// At most 100 regions are registered: with 150 zones, only the first 100
						// in enumeration order are monitored.
						if (regions.Count >=100)
						{
							break;
						}
						// The region id is the zone id as a string; OnStaticRegionStateChanged
						// later receives it as RegionId.
						regions.Add(new GeofenceCircularRegion(zone.Id.ToString(), zone.Latitude, zone.Longitude, zone.Radius, true, false, false, false, true));
					}

					LocationManager locManager = (LocationManager) Application.Context.GetSystemService(LocationService);
					// getting GPS status
					bool isGPSEnabled = locManager.IsProviderEnabled(LocationManager.GpsProvider);
					// getting network status
					bool isNetworkEnabled = locManager.IsProviderEnabled(LocationManager.NetworkProvider);

					// Monitoring was already stopped above, so with both providers off no zone is
					// monitored until this method runs again.
					if (!isGPSEnabled && !isNetworkEnabled)
					{
						LpLogger.LOG_W("Geofence is off");
						return;
					}
                    
                    CrossGeofence.Current.StartMonitoring(regions);
					StartService();
                }
				catch (Exception)
				{
                }
			});
		}

		public static void StartService()
		{
			Application.Context.StartService(new Intent(Application.Context, typeof(GeofenceService)));
			if ((int) Build.VERSION.SdkInt >= (int) BuildVersionCodes.Kitkat)
			{
				PendingIntent service = PendingIntent.GetService(Application.Context, 0, new Intent(Application.Context, typeof(GeofenceService)), 0);
				AlarmManager alarm = (AlarmManager)Application.Context.GetSystemService(AlarmService);
				alarm.Cancel(service);
			}
		}

		public static string LastZoneId = "";
	}

	[Service]
	public class GeofenceService : Service
	{
		public override void OnCreate()
		{
			base.OnCreate();
		}

		public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
		{
			// Sticky asks Android to recreate the service after the system kills it.
			return StartCommandResult.Sticky;
		}

		public override IBinder OnBind(Intent intent)
		{
			return null;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
		}
	}

	public class CrossGeofenceListener : IGeofenceListener
	{
		/// <summary>
		/// True after construction, a monitoring start or a region state change; false after an
		/// error.
		/// </summary>
		public bool IsGeofencinAvailable;

		public CrossGeofenceListener()
		{
			IsGeofencinAvailable = true;
		}

		public void OnMonitoringStarted(string region)
		{
			IsGeofencinAvailable = true;
			LpLogger.LOG_D($"OnMonitoringStarted: {region}");
		}

		public void OnMonitoringStopped()
		{
		}

		public void OnMonitoringStopped(string identifier)
		{
		}

		/// <summary>
		/// Static so it works without a listener instance; it marks the registered listener
		/// unavailable and stops all monitoring.
		/// </summary>
		public static void OnStaticError(string error)
        {
            try
            {
                var myListener = CrossGeofence.GeofenceListener as CrossGeofenceListener;
                if (myListener != null)
                {
                    myListener.IsGeofencinAvailable = false;
                }
                LpLogger.LOG_D($"[GFNC] CrossGeofence - Error: {error}");
                if(CrossGeofence.IsInitialized)
                {
                    CrossGeofence.Current.StopMonitoringAllRegions();
                }
            }
            catch (Exception ex)
            {
                LpLogger.LOG_W($"[GFNC] CrossGeofence - Error: {error}", ex);
            }
        }

		public void OnError(string error)
		{
			IsGeofencinAvailable = false;
			OnStaticError(error);
		}

        public async void OnRegionStateChanged(GeofenceResult result)
        {
			// If we got this event it means that the Geofence is working (at least on some devices on some conditions)
			IsGeofencinAvailable = true;
            OnStaticRegionStateChanged(result);
        }

		public static void OnStaticRegionStateChanged(GeofenceResult result)
		{
			try
			{
				// Exits and other transitions are ignored.
				if (result.Transition != GeofenceTransition.Entered)
				{
					return;
				}
				GeofenceTriggeredTask task = new GeofenceTriggeredTask(result.RegionId);
				// The zone's actions run on the thread pool and are not awaited, so the analytics
				// event and LastZoneId are set without waiting for them.
				System.Threading.Tasks.Task.Run(() => { task.DoGeofenceActions(); });

                LpLogger.InitXamarinInsights();
                LpGoogleAnalyticsTracker.SendGeoEvent(
				    "GEOFENCING", 
				    "ZONE_ENTERED", 
				    result.RegionId);

				LpApplication.LastZoneId = result.RegionId;
            }
			catch (Exception ex)
            {
                LpLogger.LOG_E("GLOBAL Geofence error for because of exception", ex);
            }
		}
	}
}
