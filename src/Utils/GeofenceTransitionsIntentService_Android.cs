using System;

namespace Utils
{
  /// <summary>
  /// Geofence exception.
  /// </summary>
  public class LpGeofenceException : Exception
  {
    public LpGeofenceException() { }
    /// <summary>
    /// The message is empty, so all detail comes from the inner exception.
    /// </summary>
    public LpGeofenceException(Exception innerException) : base("", innerException) { }
  }
  
  /// <summary>
  /// GeofenceTransaction exception is thrown when one of the
  /// geofence transition transaction actions has errors.
  /// </summary>
  public class LpGeofenceTransitionException : Exception
  {
      public LpGeofenceTransitionException() { }
  }
  
  /// <summary>
  /// Carries no message or data; the type alone marks the case.
  /// </summary>
  public class LpGeofencePositionChangedException : Exception
  {
      public LpGeofencePositionChangedException() { }
  }
}
