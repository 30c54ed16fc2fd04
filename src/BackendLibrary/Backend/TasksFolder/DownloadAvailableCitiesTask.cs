/*
 * Downloads the list of cities and districts, stores it in the model, and then either restores a
 * saved city choice or asks the user to pick one. The request goes out once, or up to 3 times for
 * a necessary task, and an empty request or empty reply throws; ExecuteTask lets that exception
 * propagate. The optional continuation runs only after the response has been applied. It is
 * skipped when the dispatcher reports no available thread after the send.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    using System;

    using global::BackendLibrary.Utils.i18n;

    public class DownloadAvailableCitiesTask : Task
    {
        /// <summary>
        /// Besides being run at the end, its presence alone decides whether a failure hides the
        /// loading indicator.
        /// </summary>
        private readonly Action _continuationAction;
        public DownloadAvailableCitiesTask(bool isNecessaryTask = true, System.Action continuationAction = null)
            : base("DownloadAvailableCitiesTask", isNecessaryTask)
        {
            _continuationAction = continuationAction;
        }
        public override void ExecuteTask()
        {
            try
            {
                Download();
            }
            catch
            {
                // The user who waits for the continuation is not left under its loading indicator.
                if (_continuationAction != null) LpBackend.Instance.Frontend.HideLoadingIndicator();
                // A bare throw keeps the original exception and its stack for whoever runs the
                // task.
                throw;
            }
        }

        private void Download()
        {
            GetCitiesRequest request = new GetCitiesRequest();
            string requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }


            int numberOfAttemps = IsNecessaryTask ? 3 : 1;
            string responseString = ServerRequester.SendPostRequest(requestString, "get-cities", numberOfAttemps).Result;
            if (!TaskDispatcher.Instance().IsThreadAvailable())
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(responseString))
            {
                throw new LpNoResponseException();
            }

            GetCitiesResponse response = new GetCitiesResponse(responseString);

            lock (Model.Lock)
            {
                ApplyResponseToModel(response);
            }
            if (_continuationAction != null)
            {
                _continuationAction();
            }


        }

        private void ApplyResponseToModel(GetCitiesResponse response)
        {
            Engine.Instance.Model.TextToAskCity = response.TextToAskCity;
            Engine.Instance.Model.Cities = response.Cities;
            Engine.Instance.Model.Districts = response.Districts;

            // With the newer multicity mode on but no districts, the task falls back to the
            // first-launch necessary tasks and skips city selection. The old mode goes on even
            // with an empty district list.
            if (Engine.Instance.Model.Districts.Count == 0 && !Engine.Instance.IsOldMulticityFeature)
            {
                LpLogger.LOG_E("Multicity enabled, but districts list is empty. Continue loading like multicity is turned off.");
                Engine.ScheduleFirstLaunchNecessaryTasks();
                return;
            }

            // A saved id of 0 counts as no earlier choice. A saved id of 12, for example, is put
            // into the model and reported to the backend without asking the user.
            if (Engine.Instance.PersistenceFields.SelectedCityId != 0)
            {
                Engine.Instance.Model.SelectedCityId = Engine.Instance.PersistenceFields.SelectedCityId;
                LpBackend.Instance.OnSelectedOnSelectCityMessage(Engine.Instance.PersistenceFields.SelectedCityId);
            }


            else
            {
                // The old mode asks with the city list and a continue label, and the newer one
                // with the district list; both also receive ExitApplication.
                if (Engine.Instance.IsOldMulticityFeature)
                {
                    ApplicationMessage.CreateOldSelectCityMessage(response.TextToAskCity, response.Cities, I18N.CONTINUE, "",
                                                              LpBackend.Instance.Frontend.ExitApplication);
                }
                else
                {
                    ApplicationMessage.CreateSelectCityMessage(response.TextToAskCity, response.Districts, "",
                                                               LpBackend.Instance.Frontend.ExitApplication, true);
                }
            }
        }

    }
}
