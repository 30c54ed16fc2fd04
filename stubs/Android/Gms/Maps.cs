// Stand-in for Google Play Services (Android.Gms.Maps, Android.Gms.Maps.Model): a map that keeps the app's markers
// and its camera (a plain Web Mercator projection, no tiles drawn) and raises its click events when the device
// taps a marker or the map.
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
    public partial interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public partial class GoogleMapOptions : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; private set; }
        public bool ZoomGesturesEnabled { get; private set; }

        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) { ZoomControlsEnabled = enabled; return this; }
        public GoogleMapOptions InvokeZoomGesturesEnabled(bool enabled) { ZoomGesturesEnabled = enabled; return this; }
    }

    public partial class SupportMapFragment : Android.Support.V4.App.Fragment
    {
        public SupportMapFragment() { Map = new GoogleMap(this); }

        public static SupportMapFragment NewInstance(GoogleMapOptions options)
        {
            return new SupportMapFragment { Options = options };
        }

        public GoogleMapOptions Options { get; private set; }

        // The map this fragment hands to GetMapAsync callbacks (the device reaches markers through it).
        public GoogleMap Map { get; private set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return new FrameLayout(Activity);
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            new Handler(Looper.MainLooper).Post(() => callback.OnMapReady(Map));
        }
    }

    public sealed partial class CameraUpdate : Java.Lang.Object
    {
        internal readonly Action<GoogleMap> Apply;

        internal CameraUpdate(Action<GoogleMap> apply) { Apply = apply; }
    }

    public static partial class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdate(map => map.SetCamera(latLng, zoom));
        }

        // Centres the bounds and takes the largest zoom at which they fit in width x height less the padding.
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding)
        {
            return new CameraUpdate(map =>
            {
                double west = Projection.WorldX(bounds.Southwest.Longitude, 0), east = Projection.WorldX(bounds.Northeast.Longitude, 0);
                double north = Projection.WorldY(bounds.Northeast.Latitude, 0), south = Projection.WorldY(bounds.Southwest.Latitude, 0);
                var center = Projection.FromWorld((west + east) / 2, (north + south) / 2, 0);
                double zoomX = east > west ? Math.Log((width - 2 * padding) / (east - west), 2) : GoogleMap.MaxZoom;
                double zoomY = south > north ? Math.Log((height - 2 * padding) / (south - north), 2) : GoogleMap.MaxZoom;
                map.SetCamera(center, (float)Math.Min(zoomX, zoomY));
            });
        }

        public static CameraUpdate ScrollBy(float xPixel, float yPixel)
        {
            return new CameraUpdate(map =>
            {
                double x = Projection.WorldX(map.Target.Longitude, map.Zoom) + xPixel;
                double y = Projection.WorldY(map.Target.Latitude, map.Zoom) + yPixel;
                map.SetCamera(Projection.FromWorld(x, y, map.Zoom), map.Zoom);
            });
        }
    }

    public partial class GoogleMap : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed limits, whereas Android's GoogleMap reports a maximum zoom that depends
        /// on map type and location.
        /// </summary>
        internal const float MinZoom = 2, MaxZoom = 21;

        readonly SupportMapFragment _fragment;
        readonly List<Marker> _markers = new List<Marker>();

        internal GoogleMap(SupportMapFragment fragment)
        {
            _fragment = fragment;
            Target = new LatLng(0, 0);
            Zoom = MinZoom;
        }

        public event EventHandler<MarkerClickEventArgs> MarkerClick;
        public event EventHandler<MapClickEventArgs> MapClick;

        public bool MyLocationEnabled { get; set; }

        // The camera: the point at the centre of the map view and the zoom level.
        public LatLng Target { get; private set; }
        public float Zoom { get; private set; }

        public IList<Marker> Markers { get { return _markers.AsReadOnly(); } }

        public Projection Projection { get { return new Projection(this); } }

        internal int ViewWidth { get { return _fragment.View == null ? 0 : _fragment.View.Width; } }
        internal int ViewHeight { get { return _fragment.View == null ? 0 : _fragment.View.Height; } }

        internal void SetCamera(LatLng target, float zoom)
        {
            Target = target;
            Zoom = Math.Max(MinZoom, Math.Min(MaxZoom, zoom));
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + _markers.Count, options);
            _markers.Add(marker);
            return marker;
        }

        /// <summary>
        /// The update takes effect at once with no animation, so Target and Zoom already hold the
        /// new camera when this returns.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) { update.Apply(this); }

        // Device: the user taps a marker. Without a handler that takes the tap, the map shows the marker's info
        // window and moves the camera to it.
        public void PerformMarkerClick(Marker marker)
        {
            var args = new MarkerClickEventArgs(true, marker);
            var handler = MarkerClick;
            if (handler != null)
                handler(this, args);
            if (handler == null || !args.Handled)
            {
                marker.ShowInfoWindow();
                SetCamera(marker.Position, Zoom);
            }
        }

        // Device: the user taps the map away from any marker.
        public void PerformMapClick(LatLng point)
        {
            foreach (var marker in _markers)
                marker.HideInfoWindow();
            MapClick?.Invoke(this, new MapClickEventArgs(point));
        }

        public partial class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker) { Handled = handled; Marker = marker; }

            public bool Handled { get; set; }
            public Marker Marker { get; private set; }
        }

        public partial class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }

            public LatLng Point { get; private set; }
        }
    }

    public sealed partial class Projection : Java.Lang.Object
    {
        const double TileSize = 256;

        readonly GoogleMap _map;

        internal Projection(GoogleMap map) { _map = map; }

        public Android.Graphics.Point ToScreenLocation(LatLng location)
        {
            double x = WorldX(location.Longitude, _map.Zoom) - WorldX(_map.Target.Longitude, _map.Zoom) + _map.ViewWidth / 2.0;
            double y = WorldY(location.Latitude, _map.Zoom) - WorldY(_map.Target.Latitude, _map.Zoom) + _map.ViewHeight / 2.0;
            return new Android.Graphics.Point((int)Math.Round(x), (int)Math.Round(y));
        }

        internal static double WorldX(double longitude, float zoom)
        {
            return (longitude + 180) / 360 * TileSize * Math.Pow(2, zoom);
        }

        internal static double WorldY(double latitude, float zoom)
        {
            double sin = Math.Sin(latitude * Math.PI / 180);
            return (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * TileSize * Math.Pow(2, zoom);
        }

        internal static LatLng FromWorld(double x, double y, float zoom)
        {
            double size = TileSize * Math.Pow(2, zoom);
            double longitude = x / size * 360 - 180;
            double latitude = 90 - 360 * Math.Atan(Math.Exp((y / size - 0.5) * 2 * Math.PI)) / Math.PI;
            return new LatLng(latitude, longitude);
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed partial class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// Values are stored as given. Android's LatLng clamps latitude to -90..90 and wraps
        /// longitude into -180..180, but here an out-of-range value reaches the projection
        /// unchanged.
        /// </summary>
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }

        /// <summary>
        /// The numbers follow the current culture's decimal separator, so the text can differ from
        /// Java's, which always uses a point.
        /// </summary>
        public override string ToString() { return "lat/lng: (" + Latitude + "," + Longitude + ")"; }
    }

    public sealed partial class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }

        public LatLng Northeast { get; private set; }
        public LatLng Southwest { get; private set; }

        public sealed partial class Builder : Java.Lang.Object
        {
            double _south = double.PositiveInfinity, _north = double.NegativeInfinity;
            double _west = double.PositiveInfinity, _east = double.NegativeInfinity;

            public Builder Include(LatLng point)
            {
                // This is a plain minimum and maximum, so points on both sides of the 180th
                // meridian give bounds spanning most of the globe. Android's builder instead takes
                // the shorter span across the meridian.
                _south = Math.Min(_south, point.Latitude);
                _north = Math.Max(_north, point.Latitude);
                _west = Math.Min(_west, point.Longitude);
                _east = Math.Max(_east, point.Longitude);
                return this;
            }

            public LatLngBounds Build()
            {
                if (double.IsInfinity(_south))
                    throw new Java.Lang.IllegalStateException("no included points");
                return new LatLngBounds(new LatLng(_south, _west), new LatLng(_north, _east));
            }
        }
    }

    public sealed partial class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Android.Graphics.Bitmap bitmap) { Bitmap = bitmap; }

        public Android.Graphics.Bitmap Bitmap { get; private set; }
    }

    public sealed partial class BitmapDescriptorFactory : Java.Lang.Object
    {
        public static BitmapDescriptor FromBitmap(Android.Graphics.Bitmap image) { return new BitmapDescriptor(image); }
    }

    public sealed partial class MarkerOptions : Java.Lang.Object
    {
        public BitmapDescriptor Icon { get; private set; }
        public LatLng Position { get; private set; }
        public string Title { get; private set; }

        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
    }

    public sealed partial class Marker : Java.Lang.Object
    {
        readonly GoogleMap _map;

        internal Marker(GoogleMap map, string id, MarkerOptions options)
        {
            _map = map;
            Id = id;
            Icon = options.Icon;
            Position = options.Position;
            Title = options.Title;
        }

        public string Id { get; private set; }
        public BitmapDescriptor Icon { get; private set; }
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public bool IsInfoWindowShown { get; private set; }

        // One info window is open on a map at a time.
        public void ShowInfoWindow()
        {
            foreach (var marker in _map.Markers)
                marker.IsInfoWindowShown = false;
            IsInfoWindowShown = true;
        }

        public void HideInfoWindow() { IsInfoWindowShown = false; }
    }
}
