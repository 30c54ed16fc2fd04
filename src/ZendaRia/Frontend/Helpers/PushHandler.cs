/*
 * Receives push messages through the PushSharp GCM client and turns them into backend calls and
 * Android notifications. PushHandlerBroadcastReceiver hands GCM intents to PushHandlerService,
 * which stores or clears the registration id as the device token and parses each message. Messages
 * carrying a type and a push id go to the backend's detailed handler. Other messages are shown as
 * a notification or passed to the open app, then forwarded. CreateNotificationCompat builds every
 * notification posted here, choosing the activity to open and the notification id.
 */
using Android.App;
using Android.Content;
using Android.Util;
using PushSharp.Client;

namespace ZendaRia.Frontend.Helpers
{
	/// <summary>
	/// The permission limits senders to holders of the C2DM SEND permission. The three filters
	/// cover received messages, registration results and retries for this app's package category.
	/// </summary>
	[BroadcastReceiver (Permission = "com.google.android.c2dm.permission.SEND")]
	[IntentFilter (new string[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new string[] { "com.syvetor.partner.briralio" })]
	[IntentFilter (new string[] { "com.google.android.c2dm.intent.REGISTRATION" }, Categories = new string[] { "com.syvetor.partner.briralio" })]
	[IntentFilter (new string[] { "com.google.android.gcm.intent.RETRY" }, Categories = new string[] { "com.syvetor.partner.briralio" })]
	public class PushHandlerBroadcastReceiver : PushHandlerBroadcastReceiverBase<PushHandlerService>
	{
		public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
		public const string TAG = "PushSharp-GCM";
	}

	//You must subclass this!
	[Service]
	public class PushHandlerService : PushHandlerServiceBase
	{
		public const string MESSAGE = "message";
		public const string TYPE = "type";
		public const string PUSH_ID = "push-id";
		public const string TTL = "ttl";
		public const string CARD_ID = "card-id";
		public const string IMG = "img";

		/// <summary>
		/// The sender ids are handed to the PushSharp base service.
		/// </summary>
		public PushHandlerService() : base(PushHandlerBroadcastReceiver.SENDER_IDS) { }

		protected override void OnRegistered(Context context, string registrationId)
		{
			// The registration id becomes the backend device token; unregistering sets the token
			// to an empty string.
			BackendLibrary.LpBackend.Instance.SetDeviceToken( registrationId );
		}

		protected override void OnUnRegistered(Context context, string registrationId)
		{
			BackendLibrary.LpBackend.Instance.SetDeviceToken( "" );
		}

		protected override void OnMessage(Context context, Intent intent)
		{
			string message = "";
			// The message stays empty when the intent, its extras or the message extra is missing.
			if ( intent != null && intent.Extras != null && intent.Extras.Get(MESSAGE) != null ) {
				message = intent.Extras.Get (MESSAGE).ToString ();
			}

			// In test builds only, every extra key and value is logged.
			if( TorriDor.Configuration.Configuration.BuildMode == TorriDor.Configuration.BuildMode.Test ) {
				foreach( string key in intent.Extras.KeySet() ) {
					Log.Verbose( "[NST]", "val: " + key + " : " + intent.Extras.Get(key).ToString() );
				}
			}
			
			// Type and push-id are both required for the detailed path; ttl, card-id and img are
			// optional.
			if( intent?.Extras?.Get(TYPE) != null && intent?.Extras?.Get(PUSH_ID) != null )
			{
				string type = intent.Extras.Get(TYPE).ToString();
				// The push id must be numeric text, or Convert.ToInt64 throws FormatException. For
				// example, "1502" gives 1502.
				long pushid = System.Convert.ToInt64(intent.Extras.Get(PUSH_ID).ToString());

				// Missing optional extras become 0 for ttl and card id, and an empty string for
				// img.
				long ttl = intent.Extras.Get(TTL) != null ? System.Convert.ToInt64(intent.Extras.Get(TTL).ToString()) : 0;
				int cardid = intent.Extras.Get(CARD_ID) != null ? System.Convert.ToInt32(intent.Extras.Get(CARD_ID).ToString()) : 0;
				string img = intent.Extras.Get(IMG) != null ? intent.Extras.Get(IMG).ToString() : "";

				BackendLibrary.LpBackendUtils.OnDetailedPushMessageArrived( message, type, pushid, ttl, cardid, img );
			} else {

				// received push without type and push id. old version backend compatible
				ScheduleNotification( global::Frontend.LpPlatformConfiguration.ApplicationName, message );
				// The legacy path shows the notification first and only then forwards the raw text
				// to the backend.
				BackendLibrary.LpBackendUtils.OnPushMessageArrived( message );
			}
		}


		protected override bool OnRecoverableError(Context context, string errorId)
		{
			BackendLibrary.LogFolder.LpLogger.LOG_W( "GCM Error: " + errorId );
			// Logs a warning and leaves the retry decision to the base class.
			return base.OnRecoverableError(context, errorId);
		}

		protected override void OnError(Context context, string errorId)
		{
			// Unrecoverable errors are only logged.
			BackendLibrary.LogFolder.LpLogger.LOG_E( "GCM Error: " + errorId );
		}
					
		/// <summary>
		/// There are three outcomes. If the engine is running and no activity is active, a
		/// notification opening MainScreenActivity is posted. If the engine is running and an
		/// activity is active, the text goes to the backend with no notification. If the engine is
		/// stopped, a notification opening StartApplication is posted.
		/// </summary>
		private void ScheduleNotification ( string title, string message )
		{
			
				if ( BackendLibrary.LpBackend.IsEngineRunning() ) {
					if ( global::Frontend.LpFrontend.ActiveActivity == null ) {
						CreateNotificationCompat ( title, message, typeof( global::Frontend.Activities.MainScreenActivity ) );
					} else {
						BackendLibrary.LpBackend.Instance.PushMessageReceivedWhileAppOpened( message );
					}
				} else {
					CreateNotificationCompat ( title, message, typeof( global::Frontend.StartApplication ) );
				}
		}
		
		public static void CreateLocalNotification ( string message, long pushId, long ttl, int cardId, byte[] image )
		{		
			// The same engine check as in ScheduleNotification picks the activity. Passing pushId
			// lets a repeated push replace its earlier notification.
			System.Type startActivity = BackendLibrary.LpBackend.IsEngineRunning() ? typeof( global::Frontend.Activities.MainScreenActivity ) : typeof( global::Frontend.StartApplication );

			CreateNotificationCompat( global::Frontend.LpPlatformConfiguration.ApplicationName, message, startActivity, pushId, image );
		}

		public static void CreateNotificationCompat( string title, string message, System.Type activityToStart, long pushId = -1, byte[] image = null )
		{
			Android.Support.V4.App.NotificationCompat.Builder builder = new Android.Support.V4.App.NotificationCompat.Builder ( Application.Context )
							.SetContentTitle (title)
							.SetSound ( Android.Provider.Settings.System.DefaultNotificationUri )
							.SetContentText (message)
							.SetAutoCancel (true);
	
			Android.Support.V4.App.NotificationCompat.Style style;
			// Without an image, the full text is shown as expandable text. With an image, the
			// bytes are decoded to a bitmap and the text becomes the summary under the picture.
			if( image == null ){
				Android.Support.V4.App.NotificationCompat.BigTextStyle bigtext = new Android.Support.V4.App.NotificationCompat.BigTextStyle();
				bigtext.BigText( message );
				style = bigtext;

			}else{
				Android.Support.V4.App.NotificationCompat.BigPictureStyle bigtext = new Android.Support.V4.App.NotificationCompat.BigPictureStyle();
				bigtext.BigPicture ( Android.Graphics.BitmapFactory.DecodeByteArray ( image, 0, image.Length ) );
				bigtext.SetSummaryText ( message );
				style = bigtext;
			}

			builder.SetStyle(style);

			// An SdkInt above 20 means API level 21 or newer. These versions get the flat small
			// icon, the silhouette as the large icon and the main color; older versions use the
			// silhouette as the small icon.
			if( (int) Android.OS.Build.VERSION.SdkInt > 20 ){

				builder.SetLargeIcon( Android.Graphics.BitmapFactory.DecodeResource ( Application.Context.Resources, (int)global::Frontend.PushIcons.ICON_SILHOUETTE ) );
				builder.SetSmallIcon( (int)global::Frontend.PushIcons.ICON_FLAT );
				builder.SetColor( Application.Context.Resources.GetColor(global::Frontend.Styles.Main_Color).ToArgb() );

			}else{

				builder.SetSmallIcon( (int)global::Frontend.PushIcons.ICON_SILHOUETTE );
			}

			Intent resultIntent = new Intent ( Application.Context, activityToStart );
			// NewTask is needed because the intent is started from the application context, not
			// from an activity. ClearTop clears the activities above an existing instance of the
			// target.
			resultIntent.AddFlags( ActivityFlags.NewTask );
			resultIntent.AddFlags( ActivityFlags.ClearTop );

			Android.Support.V4.App.TaskStackBuilder stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create( Application.Context );

			// Adds the target's declared parent activities, so pressing Back from the opened
			// screen leads through them.
			stackBuilder.AddParentStack( Java.Lang.Class.FromType ( activityToStart ) );

			stackBuilder.AddNextIntent ( resultIntent );

			// With request code 0 and UpdateCurrent, notifications that open the same activity
			// share one pending intent, whose extras are replaced by the newest ones.
			PendingIntent pendingIntent = stackBuilder.GetPendingIntent ( 0, (int)PendingIntentFlags.UpdateCurrent );

			builder.SetContentIntent( pendingIntent );

			Android.Support.V4.App.NotificationManagerCompat notificationManager = Android.Support.V4.App.NotificationManagerCompat.From( Application.Context );

			long id = BackendLibrary.Backend.EngineFolder.LpDateTime.DateTimeTotalSeconds ( BackendLibrary.Backend.EngineFolder.LpDateTime.Now );

			// The id is 21313 plus the push id, or, when no push id is given, plus the
			// DateTimeTotalSeconds value modulo 100000. For example, pushId 42 gives 21355, and a
			// value of 1,234,567,890 gives 21313 + 67890 = 89203. Notify with an id that is
			// already shown replaces that notification, so two legacy pushes that get the same
			// value share one notification.
			int pid = (int)(21313 + (pushId != -1 ? pushId : id % 100000));
			notificationManager.Notify ( pid, builder.Build() );
		}			
	}
}
