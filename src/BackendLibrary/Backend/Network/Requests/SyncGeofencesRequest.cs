/*
 * Builds the sync-geofences request body, which reports the geofences version stored in the engine
 * model alongside the public id; both are read when Generate runs.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for sync-geofences: public-id attribute and the client's geofences version.
    /// </summary>
    public class SyncGeofencesRequest : Request
    {
        public SyncGeofencesRequest() : base("sync-geofences")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttributeString("public-id", Engine.Instance.Model.PublicId.ToString());
            Writer.WriteStartElement("geofences");
            // Written after the geofences element opens, so version is an attribute of that
            // element and not of the request root.
            Writer.WriteAttributeString("version", Engine.Instance.Model.GeofenceVersion.ToString());
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
