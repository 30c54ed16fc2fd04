/*
 * Runs one synchronization round with the server. Under Model.Lock it builds a sync request, posts
 * it to the "sync" endpoint outside the lock, then re-takes the lock to merge the response into
 * the shared model, save the model and refresh the frontend. ApplyResponseToModel hands the work
 * to ApplyCards, ApplyMessages and ApplySections. It returns whether the main screen must be
 * rebuilt. Three snapshots taken at the start (the push-subscription flag, the feedback count and
 * the promo code) let the merge leave alone any of these values the user changed while the request
 * was in flight. A wipe that removes the model stops the merge early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Network.Requests;
using Newtonsoft.Json;
using BackendLibrary.Backend.PaymentProcessing;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SyncTask : Task
    {
        /// <summary>
        /// Runs only after the response has been applied and the lock released; it is skipped on
        /// the early return and whenever an exception is thrown.
        /// </summary>
        private readonly Action _continuationAction;
        /// <summary>
        /// These three snapshots are compared in ApplyResponseToModel with the live model values to
        /// detect user edits made during the network round trip.
        /// </summary>
        private bool _isSubscriptionToPushChangedAtSyncStart;
        private int _feedbackRecordsCountAtSyncStart;
        private int _promoCodeAtSyncStart;

        public SyncTask(bool isNecessaryTask = false, Action continuationAction = null)
            : base("SyncTask", isNecessaryTask)
        {
            _continuationAction = continuationAction;
        }

        public override void ExecuteTask()
        {
            // Snapshots are read before the request is generated, so they describe the state the
            // request is built from.
            _isSubscriptionToPushChangedAtSyncStart = Engine.Instance.Model.IsSubscriptionToPushChanged;
            _feedbackRecordsCountAtSyncStart = Engine.Instance.Model.FeedbackRecords.Count;
            _promoCodeAtSyncStart = Engine.Instance.Model.EnteredPromoCode;
            var requestString = "";

            // The request is serialized under the model lock so other threads cannot change the
            // model halfway through building it.
            lock (Model.Lock)
            {
                var syncRequest = new SyncRequest();
                requestString = syncRequest.GenerateRequestAndCatchExceptions();
            }

            // An empty or whitespace request aborts the task before anything is sent, and the
            // model stays untouched.
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            // Necessary tasks get three attempts at the POST; ordinary ones get a single attempt.
            var attemptCount = IsNecessaryTask
                ? 3
                : 1;

            // Result blocks this worker thread until the POST finishes; the wait happens outside
            // Model.Lock, so other threads can use the model meanwhile.
            var responseString = ServerRequester.SendPostRequest(requestString, "sync", attemptCount, null, false).Result;

            // If the dispatcher reports the thread as unavailable, the response is dropped
            // silently: no model change, no save and no continuation.
            if (!TaskDispatcher.Instance().IsThreadAvailable())
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(responseString))
            {
                throw new LpNoResponseException();
            }

            var response = new SyncResponse(responseString);

            // Merge, timestamp, save request and UI refresh all happen under one lock acquisition.
            // Points are always refreshed, but the main screen is rebuilt only when the merge
            // reports a structural change.
            lock (Model.Lock)
            {
                var needToOpenNewScreen = ApplyResponseToModel(response);

                Engine.Instance.Model.LastSyncTimestamp = LpDateTime.Now;
                Engine.ScheduleSaveModelImmediately();

                LpBackend.Instance.Frontend.UpdatePoints();

                if (needToOpenNewScreen)
                {
                    LpBackend.Instance.Frontend.UpdateMainScreen(true);
                }
            }

            if (_continuationAction != null)
            {
                _continuationAction.Invoke();
            }
        }

        /// <summary>
        /// Order matters here. The clock is corrected first, a wipe can end the merge, and cards
        /// are applied before messages because ApplyMessages looks cards up by id.
        /// </summary>
        private bool ApplyResponseToModel(SyncResponse response)
        {
            var model = Engine.Instance.Model;
            EngineUtils.CorrectTime(response.CurrentServerTimestamp);
            if (response.Wipe != Wipe.None)
            {
                // A wipe that deletes the model or everything returns false at once. ExecuteTask
                // then still stamps LastSyncTimestamp and schedules a save, but skips the
                // main-screen rebuild.
                var isModelWiped = ApplyWipe(response.Wipe);
                if (isModelWiped)
                {
                    FailEventsHandler.OnWipeWithRestartMessage();
                    return false;
                }
            }

            model.LogLevel = response.LogLevel;
            LpLogger.MinLevelToServer = (int) response.LogLevel;
            if (response.ImageServers != null)
            {
                // Sorting happens before the comparison below, so two lists that hold the same
                // servers in a different order compare equal.
                response.ImageServers.Sort(ImageServer.PriorityComparator);
            }
           
            // The server changes if none is current, if either list is null, or if the lists
            // differ. Example: stored [A,B], incoming [A,B] and a current server set keeps the
            // current server; incoming [B] makes B current.
            var needToChangeImageServer = Engine.CurrentImageServer == null || response.ImageServers == null || Engine.Instance.Model.ImageServers == null || !Engine.Instance.Model.ImageServers.SequenceEqual(response.ImageServers);
            // The stored list is replaced even when the response carries null. In that case the
            // current server is left as it was.
            Engine.Instance.Model.ImageServers = response.ImageServers;
            if (needToChangeImageServer && response.ImageServers != null && response.ImageServers.Count > 0)
            {
                Engine.CurrentImageServer = Engine.Instance.Model.ImageServers[0];
            }

            Engine.Instance.Model.PPServerAddress = response.PPServer;
            // Only the exact string "YANDEX_MONEY" selects that gate; any other value, including
            // null, falls to Best2Pay.
            switch (response.PPServerGate)
            {
                case ("YANDEX_MONEY"):
                    Engine.Instance.Model.PPServerGate = PaymentProcessingModel.Gate.YandexMoney;
                    break;
                default:
                    Engine.Instance.Model.PPServerGate = PaymentProcessingModel.Gate.Best2Pay;
                    break;
            }
            Engine.Instance.Model.UserDataServerAddress = response.UserDataServerAddress;

            // Server-side answers overwrite local ones only when they differ and no local user
            // data is waiting to go to the PIS server. After they are applied, a SendUserDataTask
            // is queued.
            if (WereChangesInEnteredAnswers(response.EnteredAnswers) && !Engine.Instance.Model.NeedToSendUserDataOnPisServer)
            {
                Model.ApplyEnteredAnswers(response.EnteredAnswers);
                Engine.Instance.Model.SetCorrectUserDataFlags();
                Engine.ScheduleTaskImmediately(new SendUserDataTask());
            }
            Engine.Instance.Model.UserDataLastEditTimestamp = response.UserDataLastEditTimestamp;
            // When user data rode along in this sync request, its pending flags are cleared now
            // that the server has answered.
            if (Engine.Instance.Model.NeedToSendUserDataInSync)
            {
                Engine.Instance.Model.HasUnsentPersonalInfo = false;
                Engine.Instance.Model.NeedToSendUserDataInSync = false;
            }

            // Example: the flag was false at start and is true now, so the user toggled the
            // subscription mid-request. The server value is ignored and the flag stays set for the
            // next sync.
            if (model.IsSubscriptionToPushChanged == _isSubscriptionToPushChangedAtSyncStart)
            {
                model.SubscriptionToPush = response.SubscriptionToPush;
                model.IsSubscriptionToPushChanged = false;
            }
            else
            {
                LpLogger.LOG_W("Subscription to push status was changed while sending sync. " +
                               "Correct value will be sent next time");
            }

            // Example: 2 records at start and 3 now means a record arrived mid-request. Nothing is
            // cleared, so the sent records are kept together with the new one.
            if (model.FeedbackRecords.Count == _feedbackRecordsCountAtSyncStart)
            {
                model.FeedbackRecords.Clear();
            }
            else
            {
                LpLogger.LOG_W("Feedback records was added while sending sync. " +
                               "They will be sent next time");
            }

            model.ApplyPendingResponses(response.PendingResponses);
                
            model.CanUseStartPresentNow = response.CanUseStartPresentNow;
            model.CantUseStartPresentReason = response.CantUseStartPresentReason;
            model.UserValidatedPresent = response.UserValidatedPresent;
            model.UserValidatedBonusCard = response.UserValidatedBonusCard;
            model.AskToLeaveMarketFeedback = response.AskToLeaveMarketFeedback;
            // Social posts are reset to an empty list on every sync.
            model.UserSocialPosts = new List<SocialPost>();
            if (response.InviteFriendPromoCode != null)
            {
                model.InviteFriendPromoCode = response.InviteFriendPromoCode;
            }

            var needToScheduleSync = false;
            // A points change only feeds the returned screen-update flag; no sync is scheduled
            // here.
            if (model.GetPointsAmount() != response.PointsAmount)
            {
                needToScheduleSync = true;
            }

            model.SetPointsAmount(response.PointsAmount);
            // Any non-empty balance list forces the screen-update result to true.
            var needToShowBalanceWindow = response.Balances != null && response.Balances.Count > 0;
            Engine.Instance.Model.Balances = response.Balances;

            var cardsAreApplied = ApplyCards(response, model);
            ApplyMessages(response, model);
            var sectionsWereApplied = ApplySections(response, model);
            // Only logs cards whose section id is unknown; nothing is repaired.
            CheckSectionsAndCards();

            // When the start-present id changes, its preview is queued at high priority, provided
            // the card is already in the model.
            if (model.StartPresentId != response.StartPresentId)
            {
                model.StartPresentId = response.StartPresentId;
                var card = model.GetCard(model.StartPresentId);
                if (card != null)
                {
                    Engine.ScheduleHighPriorityLoadLpImage(card.PreviewImage);
                }
            }

            model.LastSyncTimestampServer = response.CurrentServerTimestamp;
            var promoCodeAtSyncEnd = model.EnteredPromoCode;
            // The promo code is cleared only if it is the one that was sent; a code entered
            // mid-request survives for the next sync.
            if (_promoCodeAtSyncStart == promoCodeAtSyncEnd)
            {
                model.ClearPromoCode();
            }
            else
            {
                LpLogger.LOG_W("New promo code entered by user while we were sending old promo code to server in sync request." +
                               " New code (" + model.EnteredPromoCode + ") will be sent in next sync.");
            }
            model.PromoCodeEnabled = response.PromoCodeEnabled;
            model.TextToEnterPromoCode = response.TextToAskPromoCode;
            model.TextToAskPromoCode = response.TextDoYouHavePromoCode;

            var featuresHasBeenChanged = false;
            // The two containment loops together test set equality and ignore duplicates. Example:
            // model [a,b] and response [b,a] leaves the flag false; response [a] is caught by the
            // second loop. A null response list keeps the current features.
            if (response.Features != null)
            {
                foreach (var feature in response.Features)
                {
                    if (model.Features.Contains(feature))
                    {
                        continue;
                    }
                    featuresHasBeenChanged = true;
                    break;
                }

                foreach (var feature in model.Features)
                {
                    if (response.Features.Contains(feature))
                    {
                        continue;
                    }
                    featuresHasBeenChanged = true;
                    break;
                }

                model.Features = response.Features;
                LpLogger.LOG_D("Features updated.");
            }

            // The open-URL trigger card is reset on every sync.
            model.OpenUrlTriggerCardId = 0;
            model.LastOutletId = response.LastOutletId;

            if (response.NeedToUpdateTexts)
            {
                Engine.ScheduleUpdateTexts();
            }

            // Updating partner info also queues another sync after it.
            if (response.NeedToUpdatePartnerInfo)
            {
                Engine.ScheduleUpdatePartnerInfo();
                Engine.ScheduleSync();
            }
            if (response.NeedToUpdateMenu)
            {
                Engine.Instance.WaitingForUpdateMenu = true;
                Engine.ScheduleTaskImmediately(new SyncMenuTask(IsNecessaryTask));
            }

            if (response.NeedToUpdateGiftCertificates)
            {
                Engine.ScheduleTaskImmediately(new SyncGiftCertificatesTask(IsNecessaryTask));
            }

            if (response.NeedToUpdateGeozones)
            {
                Engine.ScheduleTaskImmediately(new SyncGeofencesTask());
            }

            Engine.Instance.MessageCenter.TryToShowNextMessage();

            // Necessary tasks skip the background image loading so they finish sooner.
            if (!IsNecessaryTask)
            {
                Engine.ScheduleLoadMainScreenImages();
                Engine.ScheduleDownloadMissingHighPriorityImagesInBackground();
            }

            if (response.UpdateInfo != null)
            {
                Engine.OnPoliteUpdateCame(response.UpdateInfo);
            }

            model.PhoneConfirmation = response.PhoneConfirmation;
            model.TimeZoneOffset = response.TimeZoneOffset;
            // Any single change among points, cards, sections, features or a non-empty balance
            // list is enough to request a main-screen rebuild.
            return needToScheduleSync || cardsAreApplied || sectionsWereApplied || featuresHasBeenChanged || needToShowBalanceWindow;
        }

      /// <summary>
      /// Compares each partner question's local answer with the server answer that has the same
      /// QuestionId, and stops at the first difference. Values are compared through ToString.
      /// Server answers for questions missing from partner info are ignored. It returns false when
      /// partner info or its questions are null, and also when any exception is thrown, for example
      /// on a null answer list.
      /// </summary>
      private bool WereChangesInEnteredAnswers(List<EnteredAnswer> enteredAnswers)
        {
            try
            {
                if (Engine.Instance.Model.PartnerInfo == null || Engine.Instance.Model.PartnerInfo.Questions == null)
                {
                    return false;
                }
                var questions = Engine.Instance.Model.PartnerInfo.Questions;
                var result = false;
                foreach (var question in questions)
                {
                    var enteredAnswer = enteredAnswers.FirstOrDefault(answer => answer.QuestionId == question.Id);
                    if (enteredAnswer == null && question.EnteredAnswer != null)
                    {
                        LpLogger.LOG_I("no answer from server on this question but client has: " + question.EnteredAnswer.Value);
                        result = true;
                        break;
                    }
                    if (enteredAnswer != null && question.EnteredAnswer == null)
                    {
                        LpLogger.LOG_I("new answer from server on this question but client not have it: " + enteredAnswer.Value);
                        result = true;
                        break;
                    }
                    if (enteredAnswer != null && question.EnteredAnswer != null && enteredAnswer.Value.ToString() != question.EnteredAnswer.Value.ToString())
                    {
                        LpLogger.LOG_I("compare two answers failed: " + enteredAnswer.Value + ' ' + question.EnteredAnswer.Value);
                        result = true;
                        break;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                LpLogger.LOG_W("Strange thing in WereChangesInEnteredAnswers", ex);
            }
            return false;
        }

        /// <summary>
        /// Collects the server messages, adds them to model.Messages and passes the same list to
        /// the message center. Card-bearing messages whose card cannot be opened are dropped.
        /// </summary>
        private static void ApplyMessages(SyncResponse response, Model model)
        {
            var messagesToAdd = new List<ServerMessage>();
            foreach (var message in response.Messages)
            {
                if (message.LogicType == MessageLogicType.ServerTextWithCard)
                {
                    if (!CanOpenCardFromMessage(message.CardId))
                    {
                        LpLogger.LOG_W("No card " + message.CardId + " from message in model. Message will be ignored");
                        continue;
                    }
                    
                    var card = model.GetCard(message.CardId);
                    // The coupon is flagged before the null check; a non-coupon card is left
                    // unflagged.
                    if (card is Coupon)
                    {
                        (card as Coupon).WasUsedInMessageWithCard = true;
                    }

                    // If CanOpenCardFromMessage succeeded only through a menu item and GetCard
                    // finds no card, the message is added unchanged.
                    if (card != null)
                    {
                        // The image task is run inline rather than scheduled, so the preview is
                        // loaded before the message becomes a plain text message.
                        if (ImagesCache.ImageExists(card.PreviewImage))
                        {
                            LpLogger.LOG_I("[MSG_WITH_CARD] Load card image from cache");
                            new LoadImagesFromCacheTask(card.PreviewImage).DoTaskAndCatchExceptions();
                        }
                        else
                        {
                            LpLogger.LOG_I("[MSG_WITH_CARD] Load card image from imageserver");
                            new DownloadImageFromInetTask(card.PreviewImage).DoTaskAndCatchExceptions();
                        }
                        LpLogger.LOG_I("[MSG_WITH_CARD] Image is loaded");
                       
                        message.VisualType = MessageVisualType.PlainTextMessage;
                        message.FrontendMessage = LpBackend.Instance.Frontend.CreatePlainTextMessage(message);                        
                    }
                }
                messagesToAdd.Add(message);
            }
            foreach (var messageToAdd in messagesToAdd)
            {
                model.Messages.Add(messageToAdd);
            }
            Engine.Instance.MessageCenter.AddMessages(messagesToAdd);
        }

        /// <summary>
        /// Applies the eight card delta lists in a fixed order: hidden add, remove and update,
        /// hidden-to-shown, then shown add, remove and update, and shown-to-hidden. Any entry in
        /// any list marks the screen for rebuild.
        /// </summary>
        private bool ApplyCards(SyncResponse response, Model model)
        {
            var needToOpenNewScreen = false;
            LpLogger.LOG_D("Applying cards to model");
            foreach (var confirmedCard in response.HiddenAddCards)
            {
                model.AddCardToHidden(confirmedCard);
                needToOpenNewScreen = true;
            }

            foreach (var deletedCard in response.HiddenRemoveCards)
            {
                model.RemoveCardFromHidden(deletedCard.Id);
                needToOpenNewScreen = true;
            }

            foreach (var updatedCard in response.HiddenUpdateCards)
            {
                model.UpdateCardInHidden(updatedCard);
                needToOpenNewScreen = true;
            }

            foreach (var activatedCard in response.FromHiddenToShownCards)
            {
                model.MoveCardFromHiddenToShown(activatedCard);
                needToOpenNewScreen = true;
            }

            foreach (var activatedCard in response.ShownAddCards)
            {
                model.AddCardToShown(activatedCard);
                // Preview images for newly shown cards are queued only for non-necessary tasks.
                if (!IsNecessaryTask)
                {
                    Engine.ScheduleHighPriorityLoadLpImage(activatedCard.PreviewImage);
                }

                needToOpenNewScreen = true;
            }

            foreach (var retiredCard in response.ShownRemoveCards)
            {
                model.RemoveCardFromShown(retiredCard.Id);
                needToOpenNewScreen = true;
            }

            foreach (var updatedCard in response.ShownUpdateCards)
            {
                model.UpdateCardInShown(updatedCard);

                needToOpenNewScreen = true;
            }
            
            foreach (var deactivatedCard in response.FromShownToHiddenCards)
            {
                model.MoveCardFromShownToHidden(deactivatedCard);
                needToOpenNewScreen = true;
            }
            // All three special-card setters always run because their results go into variables
            // first; each returns whether its card changed.
            var bonusCardChanged = model.SetBonusCard(response.BonusCard);
            var discountCardChanged = model.SetDiscountCard(response.DiscountCard);
            var payWithPointsCardChanged = model.SetPayWithPointsCard(response.PayWithPointsCard);


            return needToOpenNewScreen || bonusCardChanged || discountCardChanged || payWithPointsCardChanged;
        }

        /// <summary>
        /// Section ids are copied first. Sections are then removed, added and updated, in that
        /// order, and sorted afterwards. Any entry in the three lists reports a screen update.
        /// </summary>
        private static bool ApplySections(SyncResponse response, Model model)
        {
            var needToUpdateMainScreen = false;
            LpLogger.LOG_D("Applying sections to model");
            model.WindowsPhoneFixedSectionId = response.WindowsPhoneFixedSectionId;
            model.OffersSectionId = response.OffersSectionId;
            model.PresentsSecionId = response.PresentsSecionId;

            foreach (var section in response.SectionsToRemove)
            {
                model.RemoveSection(section.Id);
                needToUpdateMainScreen = true;
            }

            foreach (var section in response.SectionsToAdd)
            {
                model.AddSection(section);
                needToUpdateMainScreen = true;
            }

            foreach (var section in response.SectionsToUpdate)
            {
                model.UpdateSection(section);
                needToUpdateMainScreen = true;
            }
            model.SortSections();
            return needToUpdateMainScreen;
        }

        /// <summary>
        /// Walks every card in the model and logs an error for each card whose section id has no
        /// matching section.
        /// </summary>
        public static void CheckSectionsAndCards()
        {
            foreach (var card in Engine.Instance.Model.AllCards)
            {
                if (Section.GetSectionById(card.SectionId) == null)
                {
                    LpLogger.LOG_E("No section for card: " + card);
                }
            }
        }

        /// <summary>
        /// Each flag in the wipe value deletes its own cache category. Only Model and All make the
        /// result true. All matches only when every one of its bits is set. Example: Wipe.Logs
        /// alone deletes the logs and returns false, so the merge goes on.
        /// </summary>
        public static bool ApplyWipe(Wipe wipe)
        {
            bool wasSomethingWiped = false;
            if ((wipe & Wipe.Keychain) == Wipe.Keychain)
            {
                FailEventsHandler.DeleteFilesInCache(deleteKeychain: true);
                LpLogger.LOG_W("wipe-keychain came. Keychain will be deleted.");
            }
            if ((wipe & Wipe.Logs) == Wipe.Logs)
            {
                FailEventsHandler.DeleteFilesInCache(deleteLogs: true);
                LpLogger.LOG_W("wipe-logs came. Logs and blackbox deleted.");
            }
            if ((wipe & Wipe.Model) == Wipe.Model)
            {
                FailEventsHandler.DeleteFilesInCache(deleteModel: true);
                LpLogger.LOG_W("wipe-model came. Model file deleted.");
                wasSomethingWiped = true;
            }
            if ((wipe & Wipe.CardsImages) == Wipe.CardsImages)
            {
                FailEventsHandler.DeleteFilesInCache(deleteCardsImages: true);
                LpLogger.LOG_W("wipe-cards-images came. All previews & big-card-images deleted. We will redownload them.");
            }
            if ((wipe & Wipe.SectionsImages) == Wipe.SectionsImages)
            {
                FailEventsHandler.DeleteFilesInCache(deleteSectionsImages: true);
                LpLogger.LOG_W("wipe-sections-images came. All images deleted.");
            }
            if ((wipe & Wipe.All) == Wipe.All)
            {
                FailEventsHandler.DeleteFilesInCache(true, true, true, true, true, true);
                LpLogger.LOG_W("wipe-all came. All cache cleared.");
                wasSomethingWiped = true;
            }
            return wasSomethingWiped;
        }

        /// <summary>
        /// A card can be opened if it is among the shown cards, or if the menu has an item with
        /// that id whose MenuCardType is anything other than MenuItem. Otherwise the result is
        /// false.
        /// </summary>
        private static bool CanOpenCardFromMessage(int cardId)
        {
            if (Engine.Instance.Model.GetCardFromShown(cardId) != null)
            {
                return true;
            }
            if (Engine.Instance.Model.Menu != null && Engine.Instance.Model.Menu.FindMenuItemById(cardId) != null && Engine.Instance.Model.Menu.FindMenuItemById(cardId).MenuCardType != MenuCardType.MenuItem)
            {
                return true;
            }
            return false;
        }
    }
}
