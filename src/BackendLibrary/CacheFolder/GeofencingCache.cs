#region

using BackendLibrary.Backend.ModelFolder.Geofencing;

#endregion

namespace BackendLibrary.CacheFolder
{
    /// <summary>
    ///     Cache geofencing zones
    /// </summary>
    public class GeofencingCache : Cache
    {
        /// <summary>
        ///     Name of file, where storing last downloaded geofencing zones
        /// </summary>
        public const string GeofencingZonesFileName = "geofencing_zones_file";

        /// <summary>
        ///     Save geofencing zones
        /// </summary>
        public static void Save(GeofencingModule module)
        {
            // GeofencingModule is not PersistenceFields, so it goes through BinaryFormatter and
            // must be serializable.
            CryptoSaveObject(GeofencingZonesFileName, module, System.IO.FileMode.Create);
        }

        /// <summary>
        ///     Load cached geofencing zones
        /// </summary>
        /// <returns>Null if caching is empty</returns>
        public static GeofencingModule Load()
        {
            try
            {
                // Returns null for a missing file, unreadable data or an object of another type.
                return Cache.CryptoLoadObject(GeofencingZonesFileName, typeof(GeofencingModule)) as GeofencingModule;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        ///     Remove geofencing zone from cache
        /// </summary>
        public static void Delete()
        {
            // Does nothing when the file is absent.
            DeleteFile(GeofencingZonesFileName);
        }
    }
}
