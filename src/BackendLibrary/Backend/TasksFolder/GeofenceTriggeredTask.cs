/*
 * Reports entry into a geofence zone to the server saved in the geofencing module and applies any
 * disable-until timestamp the server returns. The module is loaded from GeofencingCache on first
 * use, and a missing module or disabled geofences end the run. Because DoGeofenceActions is async
 * void, ExecuteTask can return before the request finishes, and failures never reach the task's
 * caller. Instead they are logged and reported as a SEND_ZONE_FAIL analytics event.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class GeofenceTriggeredTask : Task
    {
        private readonly string _geofenceZoneId;

        public GeofenceTriggeredTask(string geofenceZoneId) : base("GeofenceTriggeredTask", false)
        {
            _geofenceZoneId = geofenceZoneId;
        }

        public override void ExecuteTask()
        {
            DoGeofenceActions();
        }

        public async void DoGeofenceActions()
        {
            try
            {
                if (Engine.GeofencingModule == null)
                {
                    Engine.GeofencingModule = GeofencingCache.Load();
                }

                if (Engine.GeofencingModule == null)
                {
                    return;
                }

                if (!Engine.GeofencingModule.AreGeofencesEnabled())
                {
                    LpLogger.LOG_I("Cant send geofence to server because of disable flag. GeozoneId: " + _geofenceZoneId);
                    return;
                }

                string serverUrl = Engine.GeofencingModule.SavedServerUrl;
                string requestType = "geofence-triggered";
                string clientId = Engine.GeofencingModule.ClientId;
                long currentClientTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
                // For example, type geofence-triggered, client id c1, timestamp 1000 and zone z7
                // give <request protocol-version="9" type="geofence-triggered" client-id="c1"
                // current-client-timestamp="1000" geofence-id="z7"/>.
                string requestText =
                        string.Format("<request protocol-version=\"9\" type=\"{0}\" client-id=\"{1}\" current-client-timestamp=\"{2}\" geofence-id=\"{3}\"/>",
                                      requestType,
                                      clientId,
                                      currentClientTimestamp,
                                      _geofenceZoneId);
                string response =
                        await ServerRequester.SendPostRequest(requestText, requestType,
                                                              1, serverUrl, true);

                // A blank response is neither parsed nor counted in analytics as a success or a
                // failure.
                if (!string.IsNullOrWhiteSpace(response))
                {
                    XDocument doc = XDocument.Load(new StringReader(response));
                    if (doc.Root != null && doc.Root.Contains("disable-geofencing"))
                    {
                        // A missing element or attribute, or a value that is not a number, throws
                        // into the catch below, so the zone is then reported as failed.
                        long until = Convert.ToInt64(doc.Root.Element("disable-geofencing").Attribute("until-timestamp").Value);
                        Engine.GeofencingModule.DisableTimestamp = until;
                        // Saved right away, so the disable time is kept when the module is next
                        // loaded from GeofencingCache.
                        GeofencingCache.Save(Engine.GeofencingModule);
                    }

                    LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GEOFENCING", "SEND_ZONE_SUCCESS", _geofenceZoneId, 0);

                }
            }
            catch (Exception e)
            {

                LpLogger.LOG_W("We were in geozone: " + _geofenceZoneId + " but we cant do our functions", e);
                LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GEOFENCING", "SEND_ZONE_FAIL", _geofenceZoneId, 0);

            }
        }


    }
}
