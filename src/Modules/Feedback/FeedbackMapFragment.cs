/*
 * Shows a full-screen dialog with a Google map of all backend outlets, from which the user picks
 * one for the parent feedback fragment. OnCreateView prepares a fresh bounds builder and a
 * marker-to-outlet table, builds a location services client, and adds a child SupportMapFragment
 * whose readiness calls OnMapReady. OnMapReady adds one marker per outlet, then either fits the
 * camera to all markers or zooms to the first outlet. Tapping a marker opens an info panel whose
 * Select button hands the outlet to the parent and dismisses the dialog. OnStart and OnStop
 * connect and disconnect the client, and connection failures are resolved or reported once, with
 * _mResolvingError preventing repeats.
 */
using System;
using System.Collections;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.ModelFolder.Cards;
using DialogFragment = Android.Support.V4.App.DialogFragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using Android.Support.V4.App;
using BackendLibrary;
using BackendLibrary.Utils.i18n;
using Frontend;
using Frontend.Activities;
using Frontend.Customviews;
using Frontend.Helpers;
using Color = Android.Graphics.Color;
using Exception = System.Exception;
using Math = System.Math;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Modules.Feedback
{
    public class FeedbackMapFragment : DialogFragment, IGoogleApiClientConnectionCallbacks, IGoogleApiClientOnConnectionFailedListener, IOnMapReadyCallback
    {
        /// <summary>
        /// Receives the chosen outlet through SetSelectedOutlet; it must be non-null because Select
        /// calls it.
        /// </summary>
        private readonly FeedbackMainFragment _parent;

        /// <summary>
        /// Connected in OnStart and disconnected in OnStop; the connected and suspended callbacks
        /// do nothing.
        /// </summary>
        private IGoogleApiClient _googleApiClient;
        private GoogleMap _map;
        private SupportMapFragment _mapFragment;

        /// <summary>
        /// Filled by AddMarkersToMap and built in OnMapReady. Build throws if no point was
        /// included, so the map needs at least one outlet.
        /// </summary>
        private LatLngBounds.Builder _latLngBounds;

        /// <summary>
        /// Maps a marker Id to its Outlet so a marker tap can find the outlet it belongs to.
        /// </summary>
        private Hashtable _outletsToMarkerAssociations;

        private double _selectedLatitude;
        private double _selectedLongitude;

        private Point _clickedMarkerPoint;

        Frontend.Customviews.NavigationButtonsView NavigationButtons;

        /// <summary>
        /// Request code passed with the resolution intent; the result is delivered to the host
        /// activity.
        /// </summary>
        private const int REQUEST_RESOLVE_ERROR = 1001;
        private const string DIALOG_ERROR = "dialog_error";
        /// <summary>
        /// True while a resolution or an error dialog is pending, so later failures are ignored. It
        /// survives recreation through STATE_RESOLVING_ERROR and is cleared by OnDialogDismissed.
        /// </summary>
        private bool _mResolvingError = false;
        private const string STATE_RESOLVING_ERROR = "STATE_RESOLVING_ERROR";

        public FeedbackMapFragment(FeedbackMainFragment parent)
        {
            _parent = parent;

        }
        //Called when a fragment is first attached to its activity. onCreate(Bundle) will be called after this.
        public override void OnCreate(Bundle savedInstanceState)
        {
            SetStyle(StyleNoTitle, Resource.Style.FullViewDialog);
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ViewGroup rootView = inflater.Inflate(Resource.Layout.map_fragment_feedback, container, false) as ViewGroup;
            // Both collections are recreated with each view, so markers from an earlier view
            // neither remain in the table nor widen the bounds.
            _latLngBounds = new LatLngBounds.Builder();
            _outletsToMarkerAssociations = new Hashtable();

            NavigationButtons = rootView.FindViewById<NavigationButtonsView>(Resource.Id.navigation_buttons);
            NavigationButtons.Visibility = ViewStates.Gone;

            rootView.FindViewById<View>(Resource.Id.outlet_info_window).Visibility = ViewStates.Gone;
            _mResolvingError = savedInstanceState != null && savedInstanceState.GetBoolean(STATE_RESOLVING_ERROR, false);
            
            _googleApiClient = new GoogleApiClientBuilder(LpFrontend.Context)
                .AddConnectionCallbacks(this)
                .AddOnConnectionFailedListener(this)
                .AddApi(LocationServices.API)
                .Build();

            GoogleMapOptions mapOptions = new GoogleMapOptions();
            mapOptions.InvokeZoomControlsEnabled(true);
            mapOptions.InvokeZoomGesturesEnabled(true);
            _mapFragment = SupportMapFragment.NewInstance(mapOptions);

            // The map lives in a child fragment inside this dialog's layout; GetMapAsync calls
            // OnMapReady later, once the map can be used.
            FragmentTransaction ft = ChildFragmentManager.BeginTransaction();
            ft.Add(Resource.Id.google_map_feedback, _mapFragment);
            ft.Commit();
            _mapFragment.GetMapAsync(this);

            Toolbar toolbar = rootView.FindViewById<Toolbar>(Resource.Id.toolbar_main);
            if (toolbar != null)
            {
                toolbar.Title = I18N.FEEDBACK_SEARCH_OUTLET_MAP_HEADER;
                toolbar.SetTitleTextColor(Resources.GetColor(Resource.Color.card_color));
                Drawable backArrow = Resources.GetDrawable(Resource.Drawable.abc_ic_ab_back_mtrl_am_alpha);
                backArrow.SetColorFilter(Resources.GetColor(Resource.Color.card_color), PorterDuff.Mode.SrcIn);

                toolbar.NavigationIcon = backArrow;
                toolbar.NavigationClick +=
                    (sender, args) => {
                        // Leaving by the back arrow dismisses the dialog without changing the
                        // parent's selection.
                        Dialog.Dismiss();
                    };
            }
            return rootView;
        }

        /// <summary>
        /// Camera choice: the diagonal of the marker bounds is measured in degrees. For example,
        /// spans of 0.003 and 0.004 give 0.005, which is above 0.004, so the camera fits all
        /// markers into the screen width and the height left after the action bar and 25 dp for the
        /// marker view. At 0.004 or less, it centres on the first outlet at zoom 14.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            _map = googleMap;
            // Showing the my-location layer requires location permission at this point.
            _map.MyLocationEnabled = true;

            AddMarkersToMap(googleMap);

            LatLngBounds markersBounds = _latLngBounds.Build();
            var diffLat = Math.Abs(markersBounds.Northeast.Longitude - markersBounds.Southwest.Longitude);
            var diffLon = Math.Abs(markersBounds.Northeast.Latitude - markersBounds.Southwest.Latitude);
            var difference = Math.Sqrt(diffLat * diffLat + diffLon * diffLon);


            CameraUpdate camUpdate;
            if (difference > 0.004)
            {
                int pxToRemoveActionBar = GetActionBarHeight();
                int screenHeightPx = LpBackend.Instance.PlatformConfiguration.GetScreenHeightPx();
                int screenWidthPX = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx();
                float pxToRemoveMarkerView = TypedValue.ApplyDimension(ComplexUnitType.Dip, 25, Resources.DisplayMetrics); ;

                int pxToRemove = (int)(screenHeightPx - pxToRemoveActionBar - pxToRemoveMarkerView);

                // GetDimensionPixelSize returns pixels, which is the unit NewLatLngBounds expects
                // for padding.
                int paddingInDips = Resources.GetDimensionPixelSize(Resource.Dimension.margin_long);

                camUpdate = CameraUpdateFactory.NewLatLngBounds(markersBounds, screenWidthPX, pxToRemove,
                    paddingInDips);
            }
            else
            {
                //in most cases there are just few points, so instead of calculating bounds, move map to first point in list
                Outlet point = LpBackend.Instance.Outlets[0];
                camUpdate = CameraUpdateFactory.NewLatLngZoom(new LatLng(point.Latitude, point.Longitude), 14);
            }
            _map.AnimateCamera(camUpdate);

            //the logic of map markers

            googleMap.MarkerClick += (sender, args) => {
                args.Marker.ShowInfoWindow();
                MapOnMarkerClick(args.Marker);
            };


            // A tap on empty map hides the panel and its buttons.
            googleMap.MapClick += (sender, args) =>
            {

                Dialog.Window.FindViewById<View>(Resource.Id.outlet_info_window).Visibility = ViewStates.Gone;
                NavigationButtons.Visibility = ViewStates.Gone;
            };

        }

        /// <summary>
        /// Resolves the theme's actionBarSize and converts it to pixels for the current display; it
        /// returns 0 if the theme does not define it.
        /// </summary>
        public int GetActionBarHeight()
        {
            TypedValue typedValue = new TypedValue();
            if (LpFrontend.Context.Theme.ResolveAttribute(Resource.Attribute.actionBarSize, typedValue, true))
            {
                return TypedValue.ComplexToDimensionPixelSize(typedValue.Data, Resources.DisplayMetrics);
            }

            return 0;
        }


        /// <summary>
        /// The marker image is decoded once and reused for every outlet. Each marker's Id is stored
        /// against its outlet, and each position widens the bounds used by OnMapReady.
        /// </summary>
        private void AddMarkersToMap(GoogleMap googleMap)
        {
            Bitmap mapMarker = BitmapFactory.DecodeResource(Resources, Resource.Drawable.mapmarker);

            foreach (Outlet point in LpBackend.Instance.Outlets)
            {
                var icon = BitmapDescriptorFactory.FromBitmap(mapMarker);
                var markerOptions = new MarkerOptions()
                        .SetPosition(new LatLng(point.Latitude, point.Longitude))
                        .SetIcon(icon)
                        .SetTitle(point.Name);
                Marker marker = googleMap.AddMarker(markerOptions);
                _outletsToMarkerAssociations.Add(marker.Id, point);
                _latLngBounds.Include(new LatLng(point.Latitude, point.Longitude));
            }

            mapMarker.Recycle();
        }

        /// <summary>
        /// Renders a view to a bitmap of its measured size. The raw pixel counts passed to Measure
        /// carry no mode bits, so they measure as unspecified. The context must be an Activity.
        /// </summary>
        public static Bitmap CreateDrawableFromView(Context context, View view)
        {
            DisplayMetrics displayMetrics = new DisplayMetrics();
            ((Activity)context).WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            view.Measure(displayMetrics.WidthPixels, displayMetrics.HeightPixels);
            view.Layout(0, 0, displayMetrics.WidthPixels, displayMetrics.HeightPixels);
            view.BuildDrawingCache();
            Bitmap bitmap = Bitmap.CreateBitmap(view.MeasuredWidth, view.MeasuredHeight, Bitmap.Config.Argb8888);

            Canvas canvas = new Canvas(bitmap);
            view.Draw(canvas);

            return bitmap;
        }

        /// <summary>
        /// The buttons are rebound on each tap, so Select always refers to the last marker tapped.
        /// Cancel hides the panel and the info window; Select hands the outlet to the parent and
        /// closes the map.
        /// </summary>
        private void MapOnMarkerClick(Marker marker)
        {
            Outlet outlet = _outletsToMarkerAssociations[marker.Id] as Outlet;
            NavigationButtons.Visibility = ViewStates.Visible;
            Dialog.Window.FindViewById<View>(Resource.Id.outlet_info_window).Visibility = ViewStates.Visible;
            NavigationButtons.SetButtons(I18N.CANCEL, (sender, args) => {
                Dialog.Window.FindViewById<View>(Resource.Id.outlet_info_window).Visibility = ViewStates.Gone;
                NavigationButtons.Visibility = ViewStates.Gone;
                marker.HideInfoWindow();
            }, I18N.SELECT, (sender, args) => {
                _parent.SetSelectedOutlet(outlet);
                Dismiss();
            });

            Dialog.Window.FindViewById<TextView>(Resource.Id.outlet_info_window_text).Text = outlet.Name;
            Dialog.Window.FindViewById<TextView>(Resource.Id.feedback_outlet_address).Text = outlet.Address;
        }
        /// <summary>
        /// Stretches the dialog window to full screen with a transparent background before
        /// connecting the client.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            if (Dialog != null)
            {
                Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            }

            _googleApiClient.Connect();
        }

        public override void OnStop()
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

        /// <summary>
        /// A failure while a resolution is already pending is ignored. A resolvable failure starts
        /// the resolution flow, and the client reconnects if the intent cannot be sent. Otherwise
        /// an error dialog is shown and the flag blocks further handling until it is cleared.
        /// </summary>
        public void OnConnectionFailed(ConnectionResult result)
        {
            if (_mResolvingError)
            {
                return;
            }
            else if (result.HasResolution)
            {
                try
                {
                    _mResolvingError = true;
                    result.StartResolutionForResult((LpFrontend.Context as Activity), REQUEST_RESOLVE_ERROR);
                }
                catch (IntentSender.SendIntentException)
                {
                    _googleApiClient.Connect();
                }
            }
            else
            {
                ShowErrorDialog(result.ErrorCode);
                _mResolvingError = true;
            }
        }

        /* Shows an error dialog that the user can exit out of. */
        private void ShowErrorDialog(int errorCode)
        {
            // Stores the error code under the DIALOG_ERROR key in the arguments and shows the
            // dialog through the frontend context, which must be a FragmentActivity.
            MapWithMarkersActivity.ErrorDialogFragment dialogFragment =
                new MapWithMarkersActivity.ErrorDialogFragment();
            Bundle args = new Bundle();
            args.PutInt(DIALOG_ERROR, errorCode);
            dialogFragment.Arguments = args;
            dialogFragment.Show((LpFrontend.Context as FragmentActivity).SupportFragmentManager, "errordialog");
        }

        public void OnDialogDismissed()
        {
            _mResolvingError = false;
        }
    }
}
