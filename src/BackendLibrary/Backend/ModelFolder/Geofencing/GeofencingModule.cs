using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.ModelFolder.Geofencing
{
	/// <summary>
	/// Data class that contains everything about geofencing
	/// </summary>
	[Serializable]
    [DataContract]
	[KnownType (typeof(GeofenceZone))]
    public class GeofencingModule
    {
        /// <summary>
        /// Version of the geofencing data
        /// </summary>
        [DataMember]
		public long Version { get; set; }

        /// <summary>
        /// Unix-timestamp indicating the time until which geofences are disabled globally
        /// </summary>
        [DataMember]
		public long DisableTimestamp { get; set; }

        /// <summary>
        /// Client id saved for use while the engine is not running
        /// </summary>
        [DataMember]
		public string SavedClientId { get; set; }

        /// <summary>
        /// Url of current server (see Server.cs)
        /// </summary>
        [DataMember]
        public string SavedServerUrl { get; set; }
		
		/// <summary>
		/// Is saved into file
		/// </summary>
		public string ClientId
		{
			get
			{
				// While the engine runs, the live model's client id wins over the saved copy. The
				// setter writes only the saved copy, so a value set here is returned only once the
				// engine is not running.
				if (Engine.IsRunning ())
					return Engine.Instance.Model.ClientId;
				return SavedClientId;
			}
			set
			{
				SavedClientId = value;
			}
		}
		
		/// <summary>
		/// Collection of generated geofence zones
		/// </summary>
        [DataMember]
		public List<GeofenceZone> GeofenceZones { get; set; }
		
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="version"></param>
		public GeofencingModule(long version){
			Version = version;
			GeofenceZones = new List<GeofenceZone>();
            // Requires a running engine instance with persistence fields. It stores the post URL
            // of the server that matches the persisted server URL, so it stays usable while the
            // engine is not running.
            SavedServerUrl = Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl).UrlPost;
        }
		
		
		/// <summary>
		/// Are geofences enabled (if disable timestamp is exceeded)
		/// </summary>
		/// <returns>True if geofences are enabled</returns>
		public bool AreGeofencesEnabled ()
		{
			// Both sides are compared as LpDateTime milliseconds on server time, so
			// DisableTimestamp must use that unit. A value of 0 or any past time leaves geofences
			// enabled.
			return LpDateTime.DateTimeTotalMillis (LpDateTime.ServerUtcNow) >= DisableTimestamp;
		}
    }
}
