/*
 * Declares an Android service that also implements the Play Services location listener. OnBind
 * returns null, so other components cannot bind to it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Locations;
using Android.Gms.Location;
using Android.Widget;

using ModelFolder;

namespace Utils
{
  [Service]
  public class GeofenceLocationService : Service, Android.Gms.Location.ILocationListener
  {

    public override void OnCreate()
    {
     
    }

    public override IBinder OnBind( Intent intent )
    {
      return null;
    }

    public void OnLocationChanged(Location location)
    {
 
    }
  }
}
