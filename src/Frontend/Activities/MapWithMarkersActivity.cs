/*
 * Shows every outlet of one card as a marker on a map, and opens a details panel with directions
 * when a marker is tapped. OnCreate loads the card, builds the location client and adds the map
 * fragment; the map then calls back OnMapReady, which adds the markers, collects their bounds and
 * frames the camera. A tap goes from the marker to its outlet through a table keyed by marker id,
 * then to OnMarkerClicked, which fills the panel and scrolls the map. The Get Directions button
 * reads the last known location from the client, which is connected in OnStart and disconnected in
 * OnStop. The connection region keeps a flag so that only one error resolution or error dialog
 * runs at a time, and that flag is saved with the instance state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Helpers;
using Math = System.Math;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;

namespace Frontend.Activities
{
    /// <summary>
    /// The card to show comes from the "CARD_ID" intent extra; single-top launch reuses an instance
    /// already on top of the stack instead of creating another.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop,
        ParentActivity = typeof(MainScreenActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.MainScreenActivity")]
    public class MapWithMarkersActivity : BaseActivity, IGoogleApiClientConnectionCallbacks, IGoogleApiClientOnConnectionFailedListener, IOnMapReadyCallback
    {
        private IGoogleApiClient _googleApiClient;
        private GoogleMap _map;
        private SupportMapFragment _mapFragment;
        /// <summary>
        /// Null when the card id is missing (-1) or names a card that is not a PosOnMapCard,
        /// because OnCreate uses an as-cast.
        /// </summary>
        private PosOnMapCard _card;
        /// <summary>
        /// Grows by one point per outlet in AddMarkersToMap and is built once in OnMapReady to
        /// frame the camera.
        /// </summary>
        private LatLngBounds.Builder _latLngBounds;

        /// <summary>
        /// Maps marker id to its Outlet so a tap can find the outlet data; it is filled only while
        /// the markers are added.
        /// </summary>
        private Hashtable _outletsToMarkerAssociations;

        /// <summary>
        /// A span that places a call to its own number when tapped, so the text shown can differ
        /// from the number dialled.
        /// </summary>
        internal class CallSpan : ClickableSpan
        {
            private readonly string _phoneToCall;

            public CallSpan(string phoneToCall)
            {
                _phoneToCall = phoneToCall;
            }

            public override void OnClick(View widget)
            {
                LpBackend.Instance.Frontend.MakeCall(_phoneToCall);
            }
        }

        /// <summary>
        /// Target of the directions link, set each time a marker's details are shown.
        /// </summary>
        private double _selectedLatitude;
        private double _selectedLongitude;
        /// <summary>
        /// Screen position of the last tapped marker, taken before the camera moves;
        /// OnMarkerClicked uses it to work out the scroll.
        /// </summary>
        private Point _clickedMarkerPoint;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _card = LpBackend.Instance.GetCard(Intent.GetIntExtra("CARD_ID", -1)) as PosOnMapCard;
            _latLngBounds = new LatLngBounds.Builder();
            _outletsToMarkerAssociations = new Hashtable();

            SetContentView(Resource.Layout.activity_map_with_markers);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.buttons);
            // The navigation buttons and details panel stay hidden until a marker is tapped.
            NavigationButtons.Visibility = ViewStates.Gone;
            FindViewById<View>(Resource.Id.navigationInfo).Visibility = ViewStates.Gone;
            
            // Restores the resolving-error flag after the activity is recreated, so a resolution
            // already in progress is not started a second time.
            _mResolvingError = savedInstanceState != null && savedInstanceState.GetBoolean(STATE_RESOLVING_ERROR, false);
            _googleApiClient = new GoogleApiClientBuilder(this)
                .AddConnectionCallbacks(this)
                .AddOnConnectionFailedListener(this)
                .AddApi(LocationServices.API)
                .Build();

            // Options are set before the fragment is created, because they are passed in at
            // creation.
            var googleMapOptions = new GoogleMapOptions();
            googleMapOptions.InvokeZoomControlsEnabled(true);
            googleMapOptions.InvokeZoomGesturesEnabled(true);

            _mapFragment = SupportMapFragment.NewInstance(googleMapOptions);
            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.Add(Resource.Id.map, _mapFragment);
            transaction.Commit();

            // The map arrives later through OnMapReady, so nothing here may touch _map.
            _mapFragment.GetMapAsync(this);

        }

        public void OnMapReady(GoogleMap googleMap)
        {
            _map = googleMap;
            _map.MyLocationEnabled = true;

            AddMarkersToMap(googleMap);

            var latLngBounds = _latLngBounds.Build();

            // Span of all outlets in degrees: the straight-line distance between the two corners
            // of the bounds, found from the longitude and latitude differences.
            var diaginalCord = Math.Abs(latLngBounds.Northeast.Longitude - latLngBounds.Southwest.Longitude);
            var verticalCord = Math.Abs(latLngBounds.Northeast.Latitude - latLngBounds.Southwest.Latitude);
            CameraUpdate cameraUpdate;
            // Example: outlets 0.003 degrees apart in longitude and 0.002 in latitude give
            // sqrt(0.000013) ≈ 0.0036, which is under 0.004, so the else branch zooms on the first
            // outlet. A card with one outlet always spans 0 and takes the same branch. Both
            // branches need at least one outlet.
            if (Math.Sqrt(diaginalCord * diaginalCord + verticalCord * verticalCord) > 0.004)
            {
                var actionBarHeight = GetActionBarHeight();
                var screenHeight = LpBackend.Instance.PlatformConfiguration.GetScreenHeightPx();
                var screenWidth = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx();
                var padding = TypedValue.ApplyDimension(ComplexUnitType.Dip, 25f, Resources.DisplayMetrics);
                // The bounds are fitted into the screen minus the action bar and a 25dp margin, so
                // markers near the top are not drawn under the bar.
                var availableScreenH = (int) (screenHeight - actionBarHeight - padding);
                cameraUpdate = CameraUpdateFactory.NewLatLngBounds(latLngBounds, screenWidth, availableScreenH, Resources.GetDimensionPixelSize(Resource.Dimension.map_padding));
            }
            else
            {
                var outlet = _card.Outlets[0];
                cameraUpdate = CameraUpdateFactory.NewLatLngZoom(new LatLng(outlet.Latitude, outlet.Longitude), 14f);
            }             

            _map.AnimateCamera(cameraUpdate);

            // The handler opens the marker's info window itself, then shows the details panel.
            googleMap.MarkerClick += (sender, args) =>
            {
                args.Marker.ShowInfoWindow();
                MapOnMarkerClick(args.Marker);
            };
        }

        private void AddMarkersToMap(GoogleMap googleMap)
        {
            // One bitmap is decoded for all markers and recycled only after the loop, once every
            // descriptor has been built from it.
            var markerIcon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.marker);
            foreach (var outlet in _card.Outlets)
            {
                var bitmapDescriptor = BitmapDescriptorFactory.FromBitmap(markerIcon);
                var markerOptions = new MarkerOptions()
                    .SetPosition(new LatLng(outlet.Latitude, outlet.Longitude))
                    .SetIcon(bitmapDescriptor)
                    .SetTitle(outlet.Name);

                var marker  = googleMap.AddMarker(markerOptions);
                // Marker ids are unique on a map, so this Add does not meet a duplicate key while
                // the markers are added once.
                _outletsToMarkerAssociations.Add(marker.Id, outlet);

                _latLngBounds.Include(new LatLng(outlet.Latitude, outlet.Longitude));
            }
            markerIcon.Recycle();
        }



        /// <summary>
        /// Draws a view off screen into an ARGB bitmap: it measures and lays out the view against
        /// the display size, then renders the view onto a canvas that wraps the bitmap. The context
        /// must be an Activity, because of the cast.
        /// </summary>
        public static Bitmap CreateDrawableFromView(Context context, View view)
        {
            DisplayMetrics displayMetrics = new DisplayMetrics();
            ((Activity) context).WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            view.Measure(displayMetrics.WidthPixels, displayMetrics.HeightPixels);
            view.Layout(0, 0, displayMetrics.WidthPixels, displayMetrics.HeightPixels);
            view.BuildDrawingCache();
            Bitmap bitmap = Bitmap.CreateBitmap(view.MeasuredWidth, view.MeasuredHeight, Bitmap.Config.Argb8888);

            var canvas = new Canvas(bitmap);
            view.Draw(canvas);

            return bitmap;
        }

        private void MapOnMarkerClick(Marker marker)
        {
            var projection = _map.Projection;
            // Must run before OnMarkerClicked, which reads this point to compute the scroll.
            _clickedMarkerPoint = projection.ToScreenLocation(marker.Position);

            var outlet = (Outlet) _outletsToMarkerAssociations[marker.Id];
            OnMarkerClicked(_card, outlet.Latitude, outlet.Longitude, outlet.Name, outlet.Address, 
                outlet.Phones, outlet.MetroStations, outlet.OpeningHours);
        }

        public void OnMarkerClicked(PosOnMapCard card, double latitude, double longitude, string name, string address, List<Phone> phones, 
            List<string> metroStations, string openingHours)
        {
            NavigationButtons.Visibility = ViewStates.Visible;
            FindViewById<View>(Resource.Id.markerInfoBallon).Measure(0, 0);
            FindViewById<View>(Resource.Id.navigationInfo).Visibility = ViewStates.Visible;

            // The marker is moved to the horizontal centre and to one third of the map height from
            // the top, which leaves room for the panel below. Example: a 900px tall map gives
            // deltaY 300; a marker at y=600 scrolls by 300 and ends at y=300.
            int deltaY = (int)(_mapFragment.View.Height * 1.0f / 3);
            var deltaX = _clickedMarkerPoint.Y - deltaY;
            CameraUpdate cameraUpdate = CameraUpdateFactory.ScrollBy(
                _clickedMarkerPoint.X - _mapFragment.View.Width / 2,
                deltaX
            );

            _map.AnimateCamera(cameraUpdate);

            // Close hides the panel and scrolls the map back up by deltaY pixels; Get Directions
            // runs DoNavigate.
            NavigationButtons.SetButtons(I18N.CLOSE, delegate
            {
                FindViewById<View>(Resource.Id.navigationInfo).Visibility = ViewStates.Gone;
                NavigationButtons.Visibility = ViewStates.Gone;

                // Captures deltaY from the tap that set these buttons, because each tap replaces
                // the buttons.
                var cameraUpdate1 = CameraUpdateFactory.ScrollBy(0, (-1) * deltaY);
                _map.AnimateCamera(cameraUpdate1);
            }, I18N.GET_DIRECTIONS, DoNavigate);

            _selectedLatitude = latitude;
            _selectedLongitude = longitude;

            if (name != null)
            {
                FindViewById<TextView>(Resource.Id.Name).Text = name;
            }
            if (address != null)
            {
                FindViewById<View>(Resource.Id.address_container).Visibility = ViewStates.Visible;
                FindViewById<TextView>(Resource.Id.address1).Text = address;
                var adressIcon = FindViewById<TextView>(Resource.Id.address1_icon);
                Typeface icons = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
                adressIcon.SetTypeface(icons, TypefaceStyle.Normal);
                // A glyph from the icon font loaded above, not plain text.
                adressIcon.Text = "K";
            }
            else
            {
                FindViewById<View>(Resource.Id.address_container).Visibility = ViewStates.Gone;
            }

            // The stations are joined one per line, e.g. ["A","B","C"] becomes "A\nB\nC".
            if (metroStations != null && metroStations.Count > 0)
            {
                FindViewById<View>(Resource.Id.metro_container).Visibility = ViewStates.Visible;

                string metroDesc = "";
                for (int i = 0; i < metroStations.Count; i++)
                {  
                    if (i == 0)
                        metroDesc = metroStations[i];
                    else
                        metroDesc = string.Join("\n", new string[] { metroDesc, metroStations[i] });
                }
                FindViewById<TextView>(Resource.Id.metro_text).Text = metroDesc;
                var metroIcon = FindViewById<TextView>(Resource.Id.metro_icon);
                Typeface icons = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
                metroIcon.SetTypeface(icons, TypefaceStyle.Normal);
                metroIcon.Text = "N"; 
            }
            else
            {
                FindViewById<View>(Resource.Id.metro_container).Visibility = ViewStates.Gone;
            }

            // phones is dereferenced without a null check, so callers must pass a list, which may
            // be empty.
            if (phones.Count > 0)
            {
                var phonesContainer = FindViewById<ViewGroup>(Resource.Id.phone_list);
                // Clears the rows from the previous marker so that the phones do not add up across
                // taps.
                phonesContainer.RemoveAllViews();
                FindViewById<View>(Resource.Id.phone_container).Visibility = ViewStates.Visible;

                var phoneIcon = FindViewById<TextView>(Resource.Id.phone_list_icon);
                Typeface icons = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
                phoneIcon.SetTypeface(icons, TypefaceStyle.Normal);
                phoneIcon.Text = "J";

                var phonesTheme = new ContextThemeWrapper(this, Resource.Style.PhoneList);
                for (int i = 0; i < phones.Count; i++)
                {
                    var phone = phones[i];
                    TextView phoneView = new TextView(phonesTheme);
                    phoneView.SetLinkTextColor(Resources.GetColor(Resource.Color.LightBlue));
                    // Every row but the last ends in a newline; the span covers only the number
                    // shown, not that newline.
                    var spannableString = new SpannableString(phone.PhoneToShow + (i != phones.Count - 1 ? "\n" : ""));
                    spannableString.SetSpan(new CallSpan(phone.PhoneToCall), 0, phone.PhoneToShow.Length, SpanTypes.Composing);

                    phoneView.Append(spannableString);
                    // A ClickableSpan gets no taps unless the TextView has a LinkMovementMethod.
                    if (!(phoneView.MovementMethod is LinkMovementMethod) && phoneView.LinksClickable)
                        phoneView.MovementMethod = LinkMovementMethod.Instance;
                    phonesContainer.AddView(phoneView);
                }
            }
            else
            {
                FindViewById<View>(Resource.Id.phone_container).Visibility = ViewStates.Gone;
            }

            if (!String.IsNullOrWhiteSpace(openingHours))
            {
                FindViewById<View>(Resource.Id.clock_container).Visibility = ViewStates.Visible;

                var clockIcon = FindViewById<TextView>(Resource.Id.clock_icon);
                Typeface icons = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
                clockIcon.SetTypeface(icons, TypefaceStyle.Normal);
                clockIcon.Text = "I";

                FindViewById<TextView>(Resource.Id.clock_text).Text = openingHours;
            }
            else
            {
                FindViewById<View>(Resource.Id.clock_container).Visibility = ViewStates.Gone;
            }
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Logs a button press for every menu item before the item is checked.
            LpBackend.Instance.Analytics.GoogleAnalytics.BUTTON_PRESSED(ApplicationScreenType.PosOnMapCardScreen, I18N.GET_DIRECTIONS);

        	switch (item.ItemId) 
            {
            	case Android.Resource.Id.Home:
                	Finish();
             		return true;
			}
            return base.OnOptionsItemSelected(item);
        }

        private void DoNavigate(object sender, EventArgs eventArgs)
        {
            Location mLastLocation = null;

            // With the client disconnected, mLastLocation stays null and the user gets the
            // settings message.
            if (_googleApiClient.IsConnected)
            {
                mLastLocation = LocationServices.FusedLocationApi.GetLastLocation(_googleApiClient);
            }
            /* mLastLocation может быть null, если gps маячок (или иной сигнал геолокации) выключен в системе,
             * а так же если их отключить в меню Location services Карт гугл (Карты гугл -> Location services (или в русском - "геоданные").*/
            if (mLastLocation == null)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.CANT_DETERMINE_LOCATION_CHECK_SETTINGS);
            }
            else
            {
                // Invariant culture keeps a dot as the decimal separator whatever the device
                // locale, e.g. 55.75 and not "55,75", which the maps URL needs.
                LpFrontend.OpenUrl("http://maps.google.com/maps?saddr=" +
                    mLastLocation.Latitude.ToString(CultureInfo.InvariantCulture) + "," +
                    mLastLocation.Longitude.ToString(CultureInfo.InvariantCulture) +
                    "&daddr=" + _selectedLatitude.ToString(CultureInfo.InvariantCulture) + "," +
                    _selectedLongitude.ToString(CultureInfo.InvariantCulture));
            }
        }


        protected override void OnStart()
        {
            base.OnStart();
            // Paired with the Disconnect in OnStop, so the client is connected only while the
            // activity is visible.
            _googleApiClient.Connect();
        }

        protected override void OnStop()
        {
            base.OnStop();
            _googleApiClient.Disconnect();
        }

        public void OnConnected(Bundle connectionHint)
        {
        }

        public void OnConnectionSuspended(int cause)
        {
        }

        #region Connection class
        private const int REQUEST_RESOLVE_ERROR = 1001;
        private const String DIALOG_ERROR = "dialog_error";
        /// <summary>
        /// True while a resolution activity or error dialog is open; OnActivityResult and
        /// OnDialogDismissed clear it.
        /// </summary>
        private bool _mResolvingError = false;
        private const String STATE_RESOLVING_ERROR = "STATE_RESOLVING_ERROR";

        // Google Play services can resolve some errors it detects.
        // If the error has a resolution, try sending an Intent to
        // start a Google Play services activity that can resolve
        // error.
        public void OnConnectionFailed(ConnectionResult result)
        {
            if (_mResolvingError)
            {
                // Already attempting to resolve an error.
                return;
            }
            if (result.HasResolution)
            {
                try
                {
                    _mResolvingError = true;
                    // Its outcome returns through OnActivityResult with REQUEST_RESOLVE_ERROR.
                    result.StartResolutionForResult(this, REQUEST_RESOLVE_ERROR);
                }
                catch (IntentSender.SendIntentException e)
                {
                    // There was an error with the resolution intent. Try again.
                    _googleApiClient.Connect();
                }
            }
            else
            {
                ShowErrorDialog(result.ErrorCode);
                // Stays set until the dialog is dismissed, so further failures do not open more
                // dialogs.
                _mResolvingError = true;
            }
        }

        /* Creates a dialog for an error message */
        private void ShowErrorDialog(int errorCode)
        {
            // Create a fragment for the error dialog
            var dialogFragment = new ErrorDialogFragment();
            // Pass the error that should be displayed
            Bundle args = new Bundle();
            args.PutInt(DIALOG_ERROR, errorCode);
            dialogFragment.Arguments = args;
            dialogFragment.Show(SupportFragmentManager, "errordialog");
        }

        /* Called from ErrorDialogFragment when the dialog is dismissed. */
        public void OnDialogDismissed()
        {
            _mResolvingError = false;
        }

        /* A fragment to display an error dialog */
        public class ErrorDialogFragment : Android.Support.V4.App.DialogFragment
        {
            /// <summary>
            /// Android needs a public parameterless constructor to recreate the fragment; the error
            /// code travels in Arguments.
            /// </summary>
            public ErrorDialogFragment() { }

            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                // Get the error code and retrieve the appropriate dialog
                int errorCode = Arguments.GetInt(DIALOG_ERROR);
                return GoogleApiAvailability.Instance.GetErrorDialog(Activity,
                        errorCode, REQUEST_RESOLVE_ERROR);
            }

            public override void OnDismiss(IDialogInterface dialog)
            {
                // Assumes the fragment is hosted by this activity, because of the cast.
                base.OnDismiss(dialog);
                ((MapWithMarkersActivity)Activity).OnDialogDismissed();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == REQUEST_RESOLVE_ERROR)
            {
                _mResolvingError = false;
                // The flag is cleared whatever the result, but the client reconnects only after a
                // successful resolution.
                if (resultCode == Result.Ok)
                {
                    // Make sure the app is not already connected or attempting to connect
                    if (!_googleApiClient.IsConnecting && !_googleApiClient.IsConnected)
                    {
                        _googleApiClient.Connect();
                    }
                }
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Read back in OnCreate through the same key.
            outState.PutBoolean(STATE_RESOLVING_ERROR, _mResolvingError);
        }
        #endregion

    }
}
