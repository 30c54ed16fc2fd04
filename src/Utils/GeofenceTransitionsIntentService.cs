/*
 * Carries geofence broadcasts from Play Services to the cross-platform geofence listener.
 * GeofenceBroadcastReceiver copies the incoming broadcast into an intent for
 * GeofenceTransitionsIntentService1 and starts that service under a wake lock. The service handles
 * the event on its worker thread. GeofenceBootReceiver re-initializes the zones after the device
 * boots.
 */
using System;

using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Location;
using Android.OS;
using Android.Content.PM;

using Frontend;

using BackendLibrary;
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.LogFolder;

using Android.Support.V4.App;
using Android.Support.V4.Content;

using Geofence.Plugin.Abstractions;
using Geofence.Plugin;
using TorriDor.Configuration;


namespace Utils
{
	//In order to handle broadcasts, we have to declare our service in our app using the intent filter
  	[IntentFilter(new[] { "com.syvetor.partner.briralio.ACTION_RECEIVE_GEOFENCE" })]
	[BroadcastReceiver]
  	public class GeofenceBroadcastReceiver : WakefulBroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
		    
		    var geofenceService = new Intent(context, typeof(GeofenceTransitionsIntentService1));
		    geofenceService.AddFlags(ActivityFlags.IncludeStoppedPackages);
		    // Extras and action are copied so that GeofencingEvent.FromIntent in the service sees
		    // the same data the broadcast carried.
		    geofenceService.ReplaceExtras(intent.Extras);
		    geofenceService.SetAction(intent.Action);
		    // StartWakefulService holds a wake lock until the service calls CompleteWakefulIntent
		    // with this same intent.
		    StartWakefulService(context, geofenceService);
		    ResultCode = Result.Ok;
		}
	}

	
	/// <summary>
	/// Takes the geofence broadcast handed over by GeofenceBroadcastReceiver: an entered zone is
	/// passed on as CrossGeofenceListener does it, an error stops the monitoring. The wake lock is
	/// released at the end.
	/// </summary>
	[Service]
	public class GeofenceTransitionsIntentService1 : IntentService
	{
		public GeofenceTransitionsIntentService1() : base("GeofenceTransitionsIntentService")
		{
		}

		/// <summary>
		/// Only enter transitions are forwarded. Exit or dwell events fall straight through to the
		/// lock release without notifying anyone.
		/// </summary>
		protected override void OnHandleIntent(Intent intent)
		{
			var geofencingEvent = GeofencingEvent.FromIntent(intent);
			if (geofencingEvent.HasError)
			{
				CrossGeofenceListener.OnStaticError("Geofencing error code: " + geofencingEvent.ErrorCode);
			}
			else if (geofencingEvent.GeofenceTransition == Android.Gms.Location.Geofence.GeofenceTransitionEnter)
			{
				foreach (var geofence in geofencingEvent.TriggeringGeofences)
				{
					CrossGeofenceListener.OnStaticRegionStateChanged(new GeofenceResult
					{
						RegionId = geofence.RequestId,
						Transition = GeofenceTransition.Entered
					});
				}
			}
			// This runs after both branches, so the wake lock taken by GeofenceBroadcastReceiver
			// is released for errors and ignored transitions too.
			WakefulBroadcastReceiver.CompleteWakefulIntent(intent);
		}
	}

	[BroadcastReceiver]
	[IntentFilter(new[] { Android.Content.Intent.ActionBootCompleted })]
	public class GeofenceBootReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			// Zones are registered again through LpApplication only when Play Services report
			// Success; any other result is only logged.
			if(GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context) == ConnectionResult.Success)
			{
				LpApplication.UpdateGeofenceZonesAndInitGeofencing();
			}
			else
			{
				LpLogger.LOG_W(  "Can't init or update geofence zones, because Google Play Services are not available.");
			}
		}
	}
}
