/*
 * Sends the user's promo code to the server and reacts to the verdict through continuations
 * supplied by the caller. ExecuteTask builds and posts the request, then applies the response
 * under Model.Lock. Any exception on that path, including one thrown while applying the response,
 * is swallowed and reported only by calling the fail continuation, if one was given. The accepted
 * continuation is handed on to an image-loading task, and the rejected one runs when the user
 * dismisses the rejection message.
 */
using System;
using System.Collections.Generic;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.Backend.TasksFolder
{
    public class CheckPromoCodeTask:Task
    {

        private readonly Action _acceptedContinuationAction;
        private readonly Action _rejectedContinuationAction;
        private readonly Action _failContinuationAction;
        public CheckPromoCodeTask(bool isNecessaryTask, Action acceptedContinuationAction, Action rejectedContinuationAction, Action failContinuationAction) : base("CheckPromoCodeTask", isNecessaryTask)
        {
            _acceptedContinuationAction = acceptedContinuationAction;
            _rejectedContinuationAction = rejectedContinuationAction;
            _failContinuationAction = failContinuationAction;


        }
        public override void ExecuteTask()
        {
            try
            {
                CheckPromoCodeRequest request = new CheckPromoCodeRequest();
                string promoCodeMessage = request.GenerateRequestAndCatchExceptions();
                if (string.IsNullOrWhiteSpace(promoCodeMessage))
                {
                    throw new LpEmptyRequestException();
                }
                int numberOfAttemps = IsNecessaryTask
                        ? 3
                        : 1;
                string promoCodeResponseString =
                        ServerRequester.SendPostRequest(promoCodeMessage, "check-promo-code", numberOfAttemps)
                                       .Result;

                if (string.IsNullOrWhiteSpace(promoCodeResponseString))
                {
                    throw new LpNoResponseException();
                }

                CheckPromoCodeResponse response = new CheckPromoCodeResponse(promoCodeResponseString);
                lock (Model.Lock)
                {
                    ApplyResponseToModel(response);
                }
            }
            catch
            {
                if (_failContinuationAction != null)
                {
                    _failContinuationAction();
                }
            }



        }

        private void ApplyResponseToModel(CheckPromoCodeResponse response)
        {
            // Copied before the result is examined, so it is updated for every outcome, including
            // results the switch does not handle.
            Engine.Instance.Model.PhoneConfirmation = response.PhoneConfirmation;

            switch (response.Result)
            {
                // Acceptance and rejection both set the flag in the model and in Engine and
                // schedule an immediate save; only acceptance goes on to load images.
                case "accepted":
                    Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
                    Engine.DoNotAskUserAboutPromoCodeAnymore = true;
                    Engine.ScheduleSaveModelImmediately();

                    // The accepted action is given to LoadImagesOnLoadingScreenTask as its
                    // continuation rather than called here, and that task runs inside a SyncTask
                    // queued with high priority.
                    List<Task> loadImagesTasks = new List<Task>(2)
                                                     {
                                                             new SyncTask(false, new LoadImagesOnLoadingScreenTask(true,_acceptedContinuationAction).ExecuteTask)
                                                     };
                    TaskDispatcher.Instance().AddHighPriorityListOfTasks(loadImagesTasks);

                    break;

                // A retry leaves DoNotAskUserAboutPromoCodeAnymore untouched and calls none of the
                // continuations; the user sees only the server's text in a wrong-code message.
                case "retry":
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    ApplicationMessage.CreateWrongPromoCodeMessage(response.ResultText);
                    break;

                case "rejected":
                    Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
                    Engine.DoNotAskUserAboutPromoCodeAnymore = true;
                    Engine.ScheduleSaveModelImmediately();
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    // The rejected continuation runs from the message's OK callback, not when the
                    // task ends.
                    ApplicationMessage.CreateOkMessage(MessageLogicType.CheckPromoCodeRejected, response.ResultText,
                                                       () =>
                                                           {
                                                               _rejectedContinuationAction();

                                                           });

                    break;
            }
        }
    }
}
