// ReSharper disable once CheckNamespace

using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.QuestionProxy;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Frontend;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using TorriDor.ModelFolder.Cards.Coupons;
using RestSharp;

namespace BackendLibrary {
    public partial class LpBackend {
        #region card clicked logic

        /// <summary>
        /// Looks up the card by id. An unknown id is logged and the main screen is refreshed
        /// instead. For a found card it remembers the card as the one shown and asks for a
        /// high-priority load of its big image if not yet loaded. It marks the card opened and
        /// saves the model at once so that flag survives, records its id in LastObjectId and
        /// reports the opening to analytics. Only then does it hand off by runtime type.
        /// </summary>
        public async void OnClickedCardOnMainScreen(int cardId) {
            var card = GetCard(cardId);
            if (card == null) {
                LpLogger.LOG_E(@"OnClickedCardOnMainScreen(): card " + cardId + @" not found");
                Engine.ScheduleTaskImmediately(new RefreshMainScreenTask());
                return;
            }
            CurrentShowingCard = card;

            if (card.BigImage != null && !card.BigImage.IsLoaded()) {
                Engine.ScheduleHighPriorityLoadLpImage(card.BigImage);
            }
            
            // Setting WasOpened before the save below is what makes the opened state part of the
            // stored model.
            card.WasOpened = true;
            
            Engine.ScheduleSaveModelImmediately();

            LastObjectId = cardId;

            Engine.Instance.Analytics.CARD_OPENED(card);
            
            // The type checks run top to bottom and the first match wins, so if one card type
            // derives from another listed type, the earlier check takes it.
            if (card is BonusCard) {
                LpBackendUtils.OnClickedBonusCardOnMainScreen(card as BonusCard);
            }
            else if (card is DiscountCard) {
                LpBackendUtils.OnClickedDiscountCardOnMainScreen(card as DiscountCard);
            }
            else if (card is PayWithPointsCard) {
                LpBackendUtils.OnClickedPayWithPointsCardOnMainScreen(card as PayWithPointsCard);
            }
            else if (card is Present) {
                LpBackendUtils.OnClickedPresentOnMainScreen(card as Present);
            }
            else if (card is Offer) {
                LpBackendUtils.OnClickedOfferOnMainScreen(card as Offer);
            }
            else if (card is MakeCallCard) {
                LpBackendUtils.OnClickedMakeCallCardOnMainScreen(card as MakeCallCard);
            }
            else if (card is OpenUrlCard) {
                LpBackendUtils.OnClickedOpenUrlCardOnMainScreen(card as OpenUrlCard);
            }
            else if (card is InviteFriendCard) {
                LpBackendUtils.OnClickedInviteFriendCardOnMainScreen(card as InviteFriendCard);
            }
            else if (card is FollowGroupFacebookCard) {
                LpBackendUtils.OnClickedFollowGroupFacebookCardOnMainScreen(card as FollowGroupFacebookCard);
            }
            else if (card is FollowInstagramCard) {
                LpBackendUtils.OnClickedFollowInstagramCardOnMainScreen(card as FollowInstagramCard);
            }
            else if (card is FollowGroupVkontakteCard) {
                LpBackendUtils.OnClickedFollowGroupVkontakteCardOnMainScreen(card as FollowGroupVkontakteCard);
            }
            else if (card is PosOnMapCard) {
                LpBackendUtils.OnClickedPosOnMapCardOnMainScreen(card as PosOnMapCard);
            }
            else if (card is EnterPromoCodeCard) {
                LpBackendUtils.OnClickedEnterPromoCodeCardOnMainScreen(card as EnterPromoCodeCard);
            }
            else if (card is AddReviewTripadvisorCard) {
                LpBackendUtils.OnClickedAddReviewTripadvisorCardOnMainScreen(card as AddReviewTripadvisorCard);
            }
            else if (card is PayBySmsCard) {
                LpBackendUtils.OnClickedPayBySmsCardOnMainScreen(card as PayBySmsCard);
            }
            else if (card is ShowMenuCard) {
                // While a menu update is pending, the menu is not opened here.
                // GoToMenuScreenAfterUpdate records the request, a wait indicator is shown and a
                // menu sync is scheduled, and the method returns.
                if (Engine.Instance.WaitingForUpdateMenu) {
                    GoToMenuScreenAfterUpdate = true;
                    Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                    Engine.ScheduleTaskImmediately(new SyncMenuTask(false));
                    return;
                }

                // The indicator is hidden before opening the menu, in case an earlier wait is
                // still showing.
                Frontend.HideLoadingIndicator();
                LpBackendUtils.OnClickedMenuCardOnMainScreen(card as ShowMenuCard);
            }
            else if (card is ShowGiftCertificatesCard) {
                LpBackendUtils.OnClickedShowGiftCertificatesCardOnMainScreen();
            }
            else if (card is ShowQRCodeCard) {
                LpBackendUtils.OnClickedShowQRCodeCardCardOnMainScreen(card as ShowQRCodeCard);
            }
            else if (card is ShowFeedbackFormCard) {
                // This card has no handler of its own. It reuses the partner's post-validation
                // feedback text to raise the feedback message.
                ApplicationMessage.CreateLeaveFeedbackAfterBonusCardValidationMessage(Engine.Instance.Model.PartnerInfo.TextLeaveFeedbackAfterBonusCardValidation, true);
            }
            else if (card is FormCard) {
                LpBackendUtils.OnClickedFormCardOnMainScreen(card as FormCard);
            }
            else if (card is BillPaymentCard) {
                LpBackendUtils.OnClickedBillPaymentCardOnMainScreen(card as BillPaymentCard);
            }
            else if (card is MakePaymentCard) {
                LpBackendUtils.OnClickedMakePaymentCardOnMainScreen(card as MakePaymentCard);
            }
            else {
                // A card whose type matches none of the branches is logged and the main screen
                // refreshed, the same recovery as for a missing card.
                LpLogger.LOG_E(@"OnClickedCardOnMainScreen(): Unknown type of card " + cardId);
                Engine.ScheduleTaskImmediately(new RefreshMainScreenTask());
            }
        }

        /// <summary>
        /// Set when a menu card is clicked while a menu update is still pending, so that the menu
        /// request is not lost.
        /// </summary>
        public bool GoToMenuScreenAfterUpdate {
            get;
            set;
        }
        
        /// <summary>
        /// Reports the press, then checks every answer against the card's questions. On success it
        /// marks personal info as unsent, keeps the answers in the order given, shows the card's
        /// processing text and schedules the send task. On failure it focuses the first wrong
        /// answer and shows an error message. Any exception is caught and dropped, so a failure
        /// partway through leaves no message and no log.
        /// </summary>
        public void OnClickedSubmitButtonOnFormCardScreen(FormCard card, List<IQuestionProxy> answers) {
            try {
                Engine.Instance.Analytics.BUTTON_PRESSED(
                    ApplicationScreenType.FormCardScreen,
                    card.SubmitButtonText,
                    new AnalyticsOption(AnalyticsOption.ButtonText, card.SubmitButtonText)
                );
                
                if (LpBackendUtils.CheckAllAnswersCorrect(answers, card.FormQuestions)) {
                    Engine.Instance.Model.HasUnsentPersonalInfo = true;
                    // GetAnswer is taken from each proxy in list order, so the saved answers line
                    // up with the proxies as passed in.
                    var enteredAnswers = answers.Select(questionProxy => questionProxy.GetAnswer()).ToList();
                    LpBackendUtils.SaveEnteredAnswersForFormCard(card, enteredAnswers);
                    Frontend.ShowLoadingIndicator(card.FormProcessingText);
                    Engine.ScheduleTaskImmediately(new SendFormCardAnswersTask(card));
                
                }
                else {
                    LpBackendUtils.GetFirstIncorrectAnswer(answers, card.FormQuestions).SetFocusToAnswer();
                    ApplicationMessage.CreateOkMessage
                        (MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
                }
            }
            catch {
                // ignored
            }
        }

        public void OnClickedBackButtonOnPayWithPointsScreenIphone() {
            Engine.Instance.Analytics.BUTTON_PRESSED(
                ApplicationScreenType.PayWithPointsCardScreen, 
                I18N.GetKeyByValue(I18N.BACK),
                new AnalyticsOption(AnalyticsOption.ButtonText, I18N.BACK)
            );
            
            // The back target is always the model's own PayWithPointsCard, not whichever card was
            // last shown. LastObjectId is set to its id before the screen opens.
            LastObjectId = Engine.Instance.Model.PayWithPointsCard.Id;
            Frontend.ShowPayWithPointsCardScreen(Engine.Instance.Model.PayWithPointsCard);
        }

        /// <summary>
        /// Sends the entered text to the sum check that matches the card type. Card types other
        /// than BonusCard and PayWithPointsCard get only the analytics event.
        /// </summary>
        public void OnClickedNextButtonOnSumInputScreen(String enteredSum, Card card) {
            Engine.Instance.Analytics.BUTTON_PRESSED(
                ApplicationScreenType.SumInputScreen,
                I18N.GetKeyByValue(I18N.NEXT),
                new AnalyticsOption(AnalyticsOption.ButtonText, I18N.NEXT)
            );
            
            if (card is BonusCard) {
                LpBackendUtils.CheckBonusCardEnteredSum(enteredSum, card as BonusCard);
            }
            else if (card is PayWithPointsCard) {
                LpBackendUtils.CheckPayWithPointsCardEnteredSum(enteredSum, card as PayWithPointsCard);
            }
        }

        public void OnClickedDoneButtonOnPayWithPointsCardValidationScreen() {
            // Debounce in milliseconds using the shared _lastDoneButtonTimestamp. The stamp moves
            // only on an accepted click. For example, if 10000 is accepted, a click at 10600 is
            // dropped and the stamp stays 10000, and a click at 11000 passes because 1000 is not
            // below 1000.
            if (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - _lastDoneButtonTimestamp < 1000) {
                LpLogger.LOG_W(@"Multiply clicks on redeem button detected");
                return;
            }
            _lastDoneButtonTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            
            Engine.Instance.Analytics.BUTTON_PRESSED(
                ApplicationScreenType.PayWithPointsCardValidationScreen,
                I18N.GetKeyByValue(I18N.DONE),
                new AnalyticsOption(AnalyticsOption.ButtonText, I18N.DONE)
            );
            
            // The validation-screen flag is cleared before the sync is scheduled and the main
            // screen is shown.
            Engine.IsOnValidationScreen = false;
            Engine.ScheduleUberSync();
            Frontend.ShowMainScreen();
        }

        public void OnClickedDoneButtonOnBonusCardValidationScreen() {
            // This screen uses a 500 ms window and also refreshes the stamp on a rejected click,
            // so steady tapping keeps extending the block. For example, 10000 is accepted, 10400
            // is dropped and stored, 10800 is dropped (400 below 500), and 11400 passes. The field
            // is shared with the other Done handlers, so a recent click on one screen can block
            // another.
            if (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - _lastDoneButtonTimestamp < 500) {
                LpLogger.LOG_W(@"Multiply clicks on redeem button detected");
                _lastDoneButtonTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
                return;
            }
            _lastDoneButtonTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            
            Engine.Instance.Analytics.BUTTON_PRESSED(
                ApplicationScreenType.BonusCardValidationScreen,
                I18N.GetKeyByValue(I18N.DONE),
                new AnalyticsOption(AnalyticsOption.ButtonText, I18N.DONE)
            );

            // With the teaspoon feature on and a positive count of simple cards to validate, the
            // exit waits for the user to confirm the message, whose callback runs the same exit.
            // Otherwise the exit runs immediately.
            if (IsFeatureActive("teaspoon-integration") && Engine.TeaspoonSimpleCardsCountToValidateWithBonusCard > 0) {
                ApplicationMessage.CreateTeaspoonLeaveValidationMessage(() => {
                    OnExitFromBonusCardValidationScreen();
                });
            }
            else {
                OnExitFromBonusCardValidationScreen();
            }
        }
        
        /// <summary>
        /// A grade of 0 is ignored entirely: nothing is cleared and no record is added. Otherwise
        /// the pending feedback message is cleared and the main screen redrawn before the record is
        /// stored. The thank-you text depends on the grade: 3 or lower, such as 3, gets the
        /// low-rating text, and 4 or higher gets the high-rating text.
        /// </summary>
        public void OnClickedSubmitButtonOnFeedbackMessagebox(String text, int grade, FeedbackType feedbackType, int ccid, int orderId, int salesOutletId) {
            if (grade == 0) return;
            
            Engine.Instance.Model.CurrentFeedbackMessage = null;
            Frontend.UpdateMainScreen();
            Engine.AddFeedbackRecord(text, grade, feedbackType, ccid, orderId, salesOutletId);
            
            if (grade <= 3) {
                Frontend.ShowPopup(I18N.FEEDBACK_THANK_YOU_MIN_RATING);
            }
            else {
                Frontend.ShowPopup(I18N.FEEDBACK_THANK_YOU_MAX_RATING);
            }
        }

        public void OnClickedDoneButtonOnDiscountCardValidationScreen() {
            // Same 1000 ms shared debounce as the pay-with-points Done button: only an accepted
            // click moves the stamp.
            if (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - _lastDoneButtonTimestamp < 1000) {
                LpLogger.LOG_W(@"Multiply clicks on redeem button detected");
                return;
            }
            _lastDoneButtonTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            
            Engine.Instance.Analytics.BUTTON_PRESSED(
                ApplicationScreenType.DiscountCardValidationScreen,
                I18N.GetKeyByValue(I18N.DONE),
                new AnalyticsOption(AnalyticsOption.ButtonText, I18N.DONE)
            );

            this.OnExitFromDiscountCardValidationScreen();
        }
        #endregion

        #region multicode

        /// <summary>
        /// Collects every card in the model that is a Present with a positive MulticodeCount. The
        /// list is rebuilt from AllCards on each call, so it always reflects the current counts.
        /// </summary>
        public List<Present> GetMulticodePresents () {
            return Engine.Instance.Model.AllCards.Where(card => card is Present &&
                    (card as Present).MulticodeCount > 0).Select(card => card as Present)
                .ToList();
        }

        /// <summary>
        /// Returns 0 when no multicode items exist
        /// </summary>
        public int GetMulticodePresentsPrice () {
            // Total points for the multicode selection, as price times count summed over presents.
            // For example, a 100-point present chosen twice plus a 50-point present once gives
            // 250.
            return GetMulticodePresents().Sum(present => present.GetPrice()*present.MulticodeCount);
        }

        /// <summary>
        /// Returns 0 when no multicode items exist
        /// </summary>
        public int GetMulticodePresentsCount () => GetMulticodePresents().Sum(present => present.MulticodeCount);
        
        public void OnClickedAddPresentInMulticode (Present present) {
            // Caps the whole selection at 20 items across all presents, counted before the new one
            // is added.
            if (GetMulticodePresentsCount() >= 20) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.Default, I18N.PRESENTS_MULTICODE_LIMIT);
                return;
            }
            
            // The start present is refused while it cannot be used. An empty reason string means a
            // silent refusal with only a log line.
            if (present.Id == Engine.Instance.Model.StartPresentId && !Engine.Instance.Model.CanUseStartPresentNow) {
                string s = Engine.Instance.Model.CantUseStartPresentReason;
                LpLogger.LOG_I(@"Can't validate present now: " + s);
                if (string.IsNullOrEmpty(s))return;
                ApplicationMessage.CreateOkMessage(MessageLogicType.CantUseStartPresentReason, s);
                return;
            }

            //Handling one multi code per card
            if (present.MoveToHiddenAfterUse) {
                // Int32.MinValue in AvailableCount acts as "no count set". A present hidden after
                // use may be picked up to its AvailableCount times, or only once when no count is
                // set.
                if (present.MulticodeCount >= present.AvailableCount && present.AvailableCount != Int32.MinValue ||
                    (present.AvailableCount == Int32.MinValue && present.MulticodeCount >= 1)) {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.Default, I18N.CANNOT_USE_MORE_THAN_ONE_PRESENT_MULTICODE);
                    return;
                }
            }
            else {
                // A present that stays visible is limited by AvailableCount only when a count is
                // set. With Int32.MinValue it has no per-present limit here, only the limit of 20
                // and the points check.
                if (present.MulticodeCount >= present.AvailableCount && present.AvailableCount != Int32.MinValue) {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.Default, I18N.CANNOT_USE_MORE_THAT_PRESENTS_MULTICODE);
                    return;
                }
            }
            // Totals the current selection the same way as GetMulticodePresentsPrice, then adds
            // one more of this present. For example, a selection worth 250 plus a 100-point
            // present needs 350, so a balance of 300 is refused.
            var points = GetMulticodePresents().Aggregate(0, (current, pr) => current + pr.GetPrice() * pr.MulticodeCount);
            points += present.GetPrice();

            if (Engine.Instance.Model.GetPointsAmount() < points) {
                ApplicationMessage.CreateOkMessage(MessageLogicType.NotEnoughPointsForPresent, I18N.NOT_ENOUGH_POINTS_MULTICODE);
                return;
            }
            
            // The count is raised only after all checks pass, and the frontend is told the new
            // value.
            present.MulticodeCount ++;
            Frontend.UpdateMulticodeCount(present);
        }

        public void OnClickedRemovePresentInMulticode(Present present) {
            // At zero the count is not lowered, so it never goes negative. The frontend is still
            // refreshed so the shown value matches the model.
            if (present.MulticodeCount == 0) {
                Frontend.UpdateMulticodeCount(present);
                return;
            }
            
            present.MulticodeCount --;
            Frontend.UpdateMulticodeCount(present);
        }

        #endregion
        
        #region present details

        /// <summary>
        /// Runs the redeem checks in a fixed order: present exists, not offline too long, enough
        /// points, a usable validation code, and start-present rules. Then it picks how to confirm.
        /// Any exception is logged and ends the click.
        /// </summary>
        public void OnClickedGetPresentOnPresentScreen(int presentId) {
            try {
                Engine.Instance.Analytics.BUTTON_PRESSED(
                    ApplicationScreenType.PresentScreen,
                    I18N.GetKeyByValue(I18N.REDEEM),
                    new AnalyticsOption(AnalyticsOption.ButtonText, I18N.REDEEM)
                );
                
                var present = Engine.Instance.Model.GetCard(presentId) as Present;
                if (present == null) {
                    LpLogger.LOG_E(@"Try to validate present but present is null: id = " + presentId);
                    Frontend.ShowMainScreen();
                    return;
                }

                // Presents with a positive use-condition begin timestamp need a sync within the
                // last hour, 3600*1000 ms. For example, a last server sync two hours ago gives
                // 7,200,000 ms, which is over 3,600,000, so the offline message is shown.
                bool offlineTooLongMessageReason = present.PresentUseConditionEnableIntervalBeginTimestamp > 0
                                                   && LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow)
                                                   - Engine.Instance.Model.LastSyncTimestampServer > 3600*1000;
                if (LpBackendUtils.IsOfflineTooLong() || offlineTooLongMessageReason) {
                    ShowOfflineTooLongMessage();
                    return;
                }

                // The balance must cover one unit of this present's price. Any multicode selection
                // is not counted here.
                if (Engine.Instance.Model.GetPointsAmount() < present.GetPrice()) {
                    LpLogger.LOG_I("Not enough points to validate present. Points: " + Engine.Instance.Model.GetPointsAmount() +
                             ", PresentPrice: " + present.GetPrice());
                    ApplicationMessage.CreateOkMessage(MessageLogicType.NotEnoughPointsForPresent,
                        I18N.NOT_ENOUGH_POINTS(present.GetPrice()));
                    return;
                }
                   
                // A missing validation info, or a digital code of "0", counts as having no usable
                // codes left. The user is told, and the present is moved to the hidden cards when
                // its AvailableCount is zero or less.
                if (present.ValidationInfo == null || present.DigitalValidationCode == "0") {
                    LpLogger.LOG_W(@"Present validation info is null, id = " + present.Id);
                    ApplicationMessage.CreateOkMessage(MessageLogicType.AllValidationCodesFailedUp, I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);
                    if (present.AvailableCount <= 0) {
                        Engine.Instance.Model.MoveCardFromShownToHidden(present);
                    }
                    Engine.ScheduleSaveModelImmediately(); // нужно сохранить в любом случае, чтобы последний код не показывался
                    return;
                }
                
                // The start-present check comes after the code check, so a present with no codes
                // reports that first even when it is also blocked as a start present.
                if (presentId == Engine.Instance.Model.StartPresentId && !Engine.Instance.Model.CanUseStartPresentNow) {
                    string s = Engine.Instance.Model.CantUseStartPresentReason;
                    LpLogger.LOG_I(@"Can't validate present now: " + s);
                    if (string.IsNullOrEmpty(s))return;
                    ApplicationMessage.CreateOkMessage(MessageLogicType.CantUseStartPresentReason, s);
                    return;
                }
                
                
                // The remote-validation feature takes priority over the points check, so with it
                // on even point presents go through the remote message. A present that is not for
                // points skips confirmation and is validated directly.
                if (IsFeatureActive("remote-validation")) {
                    ApplicationMessage.CreateRedeemRemotePresentMessage(present);
                }
                else if (present.IsCardForPoints()) {
                    ApplicationMessage.CreateRedeemPresentMessage(present);
                }
                else {
                    OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen(present.Id);
                }
            }
            catch (Exception exc) {
                LpLogger.LOG_E("Cant do backend functions on GetPresentButton", exc);
            }
        }

        /// <summary>
        /// Reached from the redeem confirmation or directly for presents not bought with points. It
        /// re-reads the present by id and calls Validate(false). A missing present returns the user
        /// to the main screen.
        /// </summary>
        public void OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen(int presentId) {
            var present = Engine.Instance.Model.GetCard(presentId) as Present;
            if (present == null) {
                LpLogger.LOG_E(@"OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen() present is null: id = " + presentId);
                Frontend.ShowMainScreen();
                return;
            }
            present.Validate(false);
        }

        /// <summary>
        /// Remote counterpart of the proceed handler: it calls Validate(true) and then shows the
        /// redeem success message right away.
        /// </summary>
        public void OnClickedProceedButtonOnRedeemRemoteMessageBoxOnPresentScreen(int presentId) {
            var present = Engine.Instance.Model.GetCard(presentId) as Present;
            if (present == null) {
                LpLogger.LOG_E(@"OnClickedProceedButtonOnRedeemRemoteMessageBoxOnPresentScreen(): present is null: id = " + presentId);
                Frontend.ShowMainScreen();
                return;
            }
            present.Validate(true);
            ApplicationMessage.CreateRedeemPresentSuccessMessage();
        }

        /// <summary>
        /// Unlike the card Done buttons this has no debounce. It only reports the press and raises
        /// the leave-validation message for the given present id.
        /// </summary>
        public void OnClickedDoneButtonOnPresentValidationScreen(int presentId) {
            Engine.Instance.Analytics.BUTTON_PRESSED(
                ApplicationScreenType.PresentValidationScreen,
                I18N.GetKeyByValue(I18N.DONE),
                new AnalyticsOption(AnalyticsOption.ButtonText, I18N.DONE)
            );
            
            ApplicationMessage.CreateLeavePresentValidationMessage(presentId);
        }
        #endregion
    }
}
