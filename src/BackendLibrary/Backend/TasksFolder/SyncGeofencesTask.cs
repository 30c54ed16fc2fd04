/*
 * Downloads the geofence zones from "sync-geofences" and installs them. A new GeofencingModule is
 * built from the reply's version and given the zones and the current client id. It is then saved
 * through GeofencingCache, and the frontend is told to refresh its zones. An empty request or
 * reply throws before the existing module is replaced.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder.Geofencing;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SyncGeofencesTask : Task
    {
        public SyncGeofencesTask() : base("SyncGeofencesTask", false)
        {
        }

        public override void ExecuteTask()
        {
            var request = new SyncGeofencesRequest();

            var requestData = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestData))
                throw new LpEmptyRequestException();

            var serverResponseString = ServerRequester.SendPostRequest(requestData, "sync-geofences").Result;
            if (string.IsNullOrWhiteSpace(serverResponseString))
                throw new LpNoResponseException();

            var response = new SyncGeofencesResponse(serverResponseString);
            // The old module is replaced as a whole, not merged, and the model's GeofenceVersion
            // is set to the same version as the module's.
            Engine.GeofencingModule = new GeofencingModule(response.Version);
            Engine.Instance.Model.GeofenceVersion = response.Version;
            Engine.GeofencingModule.GeofenceZones = response.GeofenceZones;
            LpLogger.LOG_I("Geozones were updated. Count: " + Engine.GeofencingModule.GeofenceZones.Count);
            // Set before the save, so the cached module holds the id of the client it was fetched
            // for.
            Engine.GeofencingModule.SavedClientId = Engine.Instance.Model.ClientId;
            GeofencingCache.Save(Engine.GeofencingModule);
            LpBackend.Instance.Frontend.UpdateGeofenceZones();
        }
    }
}
