/*
 * Handles UI callbacks for delivery checkout, application start, close, resume and pause, leaving
 * social follow and review screens, leaving validation screens, the rate-on-market prompt, and a
 * set of smaller queries. Most handlers follow the same path: record an analytics event, change
 * `Engine.Instance.Model`, refresh `Frontend`, then schedule a sync or save through `Engine`. Many
 * handlers catch and log exceptions instead of passing them to the UI caller. Shared state
 * includes `_eulaTextAgreeChecked`, `_lastDoneButtonTimestamp` and `Engine.IsOnValidationScreen`,
 * which the validation-exit handlers reset to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Frontend;
using BackendLibrary.LogFolder;
using BackendLibrary.QuestionProxy;
using BackendLibrary.SocialNetworks;
using BackendLibrary.SocialNetworks.Facebook;
using BackendLibrary.SocialNetworks.Vkontakte;
using BackendLibrary.Utils.i18n;
using BackendLibrary.PlatformConfiguration;


namespace BackendLibrary
{
    public partial class LpBackend
    {
        #region Delivery checkout

        /// <summary>
        /// Checkout runs in a fixed order: analytics, network check, zip-code check, then answer
        /// validation. Each failing step shows an OK message and stops, so delivery answers are
        /// saved only when every earlier step passes.
        /// </summary>
        public void OnClickedCompleteCheckoutButtonOnDeliveryFormScreen(List<Question> questions, List<IQuestionProxy> answers, bool eulaChecked = true)
        {
            try
            {
                Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DeliveryFormScreen, I18N.GetKeyByValue(I18N.COMPLETE_CHECKOUT), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.COMPLETE_CHECKOUT));
                // The offline check comes before any validation, so nothing is checked or saved
                // without a connection.
                if (Engine.NetworkState == NetworkState.NoInternetConnection)
                {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                    return;
                }

                foreach (var question in questions)
                {
                    // Only a zip question with an entered answer is checked, and only when the
                    // menu has a zip list. With a null `Menu.ZipCodes`, any zip value passes.
                    if (question.MetaData == QuestionMeta.Zip && Menu.ZipCodes != null && question.EnteredAnswer != null)
                    {
                        int zipCode;
                        try
                        {
                            // A value that cannot be converted, such as "12A", lands in the catch.
                            // The user then sees the same unavailable-zip message as for a valid
                            // but unlisted code.
                            zipCode = Convert.ToInt32(question.EnteredAnswer);
                        }
                        catch
                        {
                            ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryUnvailableZipCode, I18N.DELIVERY_UNVAILABLE_ZIP_CODE);
                            return;
                        }
                        // The first zip question that fails ends the whole checkout, and any
                        // remaining questions are not checked.
                        if (!Menu.ZipCodes.Contains(zipCode))
                        {
                            ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryUnvailableZipCode, I18N.DELIVERY_UNVAILABLE_ZIP_CODE);
                            return;
                        }
                    }
                }

                // Answers are turned into plain values with `GetAnswer` in list order and saved
                // together with the questions. Saving happens only when `CheckAllAnswersCorrect`
                // accepts them all.
                if (LpBackendUtils.CheckAllAnswersCorrect(answers, questions))
                {
                    LpBackendUtils.SaveDeliveryInfoAnswers(answers.Select(questionProxy => questionProxy.GetAnswer()).ToList(), questions);
                }
                else
                {
                    // Focus moves only when an incorrect answer can be located. The correction
                    // message is shown either way.
                    var incorrectAnswer = LpBackendUtils.GetFirstIncorrectAnswer(answers, questions);
                    if (incorrectAnswer != null)
                    {
                        incorrectAnswer.SetFocusToAnswer();
                    }
                    ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged as a warning, and checkout ends without a message to the
                // user.
                LpLogger.LOG_W("OnClickedNextButtonOnPersonalInfoScreen", ex);
            }
        }

        #endregion

        #region Misc

        /// <summary>
        /// Reads the persisted flag on every access, so it always reflects the current persistence
        /// fields.
        /// </summary>
        public bool WPCanUseGeolocation
        {
            get { return BackendLibrary.Backend.EngineFolder.Engine.Instance.PersistenceFields.WPCanUseGeolocation; }
        }

        #endregion
        #region Initial load

        /// <summary>
        /// Writes the value both to the local field and to the model. `IsEulaTextAgreeChecked`
        /// reads only the local field, so both writes keep the two views in agreement.
        /// </summary>
        public void OnCheckEulaTextAgree(bool value)
        {
            _eulaTextAgreeChecked = value;
            Engine.Instance.Model.IsEulaChecked = value;
        }

        public bool IsEulaTextAgreeChecked()
        {
            return _eulaTextAgreeChecked;
        }

        #endregion

        #region Application lifecycle

        /// <summary>
        /// The unhandled-exception handler is attached first, so failures in the later startup
        /// steps reach it. The loading screen is shown before the engine starts, and the opened
        /// event is sent after `Start` returns.
        /// </summary>
        public void OnApplicationStarted()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            Frontend.ShowLoadingScreen();
            Engine.Instance.Start();
            Engine.Instance.Analytics.APPLICATION_OPENED();
            PlatformConfiguration.SetNetworkChangesHandler();
        }

        /// <summary>
        /// The handler detaches itself before doing anything else, so it runs at most once per
        /// subscription even if reporting fails again.
        /// </summary>
        private void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
            LpUnhandledExceptionHandler.StartLpUnhandledExceptionHandler(sender, args.ToString(), 
                                                                         args.ExceptionObject.ToString());
        }

        /// <summary>
        /// The engine is stopped before the closing analytics are sent. A null `Analytics` skips
        /// both the event and the session end. Only `NullReferenceException` is caught here; other
        /// exceptions propagate to the caller.
        /// </summary>
        public void OnApplicationClosed()
        {
            try
            {
                Engine.Instance.Stop();
                if (Engine.Instance.Analytics != null)
                {
                    Engine.Instance.Analytics.APPLICATION_CLOSED();
                    Engine.Instance.Analytics.CurrentAnalyticsSession.EndSession();
                }
            }

            catch (NullReferenceException ex)
            {
                LpLogger.LOG_W("Cant complete OnApplicationClosed method",ex);
            }

            
        }

		/// <summary>
		/// On the external registration start or form screen, or the SMS authorization screen,
		/// resume returns before any analytics or engine call.
		/// </summary>
		public void OnApplicationResumed()
		{
            try
            {
		        if (Frontend.GetCurrentScreenType() == ApplicationScreenType.ExternalRegistrationStartScreen ||
		            Frontend.GetCurrentScreenType() == ApplicationScreenType.ExternalRegistrationFormScreen ||
		            Frontend.GetCurrentScreenType() == ApplicationScreenType.SmsAuthorizationScreen)
		        {
		            return;
		        }

		        Engine.Instance.Analytics.APPLICATION_RESUMED();
                Engine.Instance.OnApplicationResumed();
                // While initial loading is in progress, the social like checks below are skipped.
                if (Engine.IsInitialLoading())
                {
                    return;
                }

                //Check if user liked Facebook
                try
                {
                    // Each stored Facebook like is checked again against its card. `GetCard` is
                    // cast directly, so a missing card or one of another type throws. The inner
                    // catch then logs the error, and the remaining Facebook likes are not checked.
                    if (IsLoggedIn(SocialAccount.SocialNetworkType.Facebook))
                    {
                        foreach (var like in FacebookAccount.Likes)
                        {
                            var followGroup = (FollowGroupFacebookCard) GetCard(like.CardId);
                            FacebookLike.CheckUserJoinedFacebook(followGroup.GroupId, followGroup.SuccessMessage, followGroup.Id,
                                FacebookAccount);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LpLogger.LOG_E("OnApplicationResumed(): Cant check like Facebook", ex);
                }

                try
                {
                    // The VKontakte check runs in its own try block, so a failure in the Facebook
                    // loop does not stop it.
                    if (IsLoggedIn(SocialAccount.SocialNetworkType.Vkontakte))
                    {
                        //Check if user liked Vkontakte
                        foreach (var like in VkontakteAccount.Likes)
                        {
                            // Only likes flagged `NeedToCheckLike` are checked, and a null card is
                            // skipped. The cast still throws if the card has another type.
                            if (like.NeedToCheckLike)
                            {
                                var followGroup = (FollowGroupVkontakteCard) GetCard(like.CardId);
                                if (followGroup != null)
                                {
                                    VkontakteLike.CheckUserJoinedVkontakte(followGroup.Link, followGroup.SuccessMessage, followGroup.Id,
                                        VkontakteAccount);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LpLogger.LOG_E("OnApplicationResumed(): Cant check like Vkontakte", ex);
                }
                
            }
	        catch (Exception ex1)
	        {
	            // Failures outside the two inner blocks, such as in analytics or the engine
	            // resume, are logged and passed to the initial-loading failure handler.
	            LpLogger.LOG_E("OnApplicationResumed(): backend exception", ex1);
	            FailEventsHandler.OnFailedDuringInitialLoading();
	        }

        }

        /// <summary>
        /// Uses the same three-screen exemption as resume, so pause and resume are both skipped on
        /// those screens. Analytics is null-guarded here, but the engine is always minimized.
        /// </summary>
        public void OnApplicationDeactivated()
        {
            if (Frontend.GetCurrentScreenType() == ApplicationScreenType.ExternalRegistrationStartScreen ||
                Frontend.GetCurrentScreenType() == ApplicationScreenType.ExternalRegistrationFormScreen ||
                Frontend.GetCurrentScreenType() == ApplicationScreenType.SmsAuthorizationScreen)
            {
                return;
            }

            if (Engine.Instance.Analytics != null)
            {
                Engine.Instance.Analytics.APPLICATION_PAUSED();
            }

            Engine.Instance.OnApplicationMinimized();
        }

        #endregion

        #region Follow group events

        /// <summary>
        /// Acts only when a like record is passed. The card is looked up again by id before it is
        /// moved to the hidden list. Sections are then re-sorted, the main screen refreshed and a
        /// sync scheduled. The success message depends on whether the user joined.
        /// </summary>
        public void OnExitFollowGroupFacebookScreen(FollowGroupFacebookCard card, Like like, bool isUserJoinedGroup)
        {
            try
            {
                if (like != null)
                {
                    Engine.Instance.Model.MoveCardFromShownToHidden(GetCard(card.Id));
                    Engine.Instance.Model.SortSections();
                    Frontend.UpdateMainScreen(false);
                    Engine.ScheduleSyncImmediately();
                    if (isUserJoinedGroup)
                    {
                        ApplicationMessage.CreateOkMessage(MessageLogicType.JoinFacebookGroupSuccess, card.SuccessMessage);
                    }    
                }
            }
            catch (Exception ex)
            {
                LpLogger.LOG_W("OnExitFollowGroupFacebookScreen", ex);
            }
        }

        /// <summary>
        /// Runs only when the account holds a like for this card id. The shown-card check keeps the
        /// card from being moved twice. The sync is scheduled even if the card was already hidden.
        /// </summary>
        public void OnExitFollowGroupVkontakteScreen(bool isUserJoinedGroup, string successText, int cardId)
        {
            try
            {
                if (VkontakteAccount.FindLikeByCardId(cardId) != null)
                {
                    if (Engine.Instance.Model.ShownCards.Contains(GetCard(cardId)))
                    {
                        Engine.Instance.Model.MoveCardFromShownToHidden(GetCard(cardId));
                        Engine.Instance.Model.SortSections();
                        Frontend.UpdateMainScreen(false);
                    }
                    Engine.ScheduleSyncImmediately();
                    if (isUserJoinedGroup)
                    {
                        ApplicationMessage.CreateOkMessage(MessageLogicType.JoinVkontakteGroupSuccess, successText);
                    }
                }
            }
            catch (Exception ex)
            {
                LpLogger.LOG_W("OnExitFollowGroupVkontakteScreen", ex);
            }
        }

        /// <summary>
        /// The card is hidden whether or not the user joined. The like record, sync and success
        /// message happen only on a join.
        /// </summary>
        public void OnExitFollowInstagramScreen(bool isUserJoinedGroup, FollowInstagramCard card)
        {
            try
            {
                var engine = Engine.Instance;
                if (engine.Model.ShownCards.Contains(card))
                {
                    engine.Model.MoveCardFromShownToHidden(card);
                    engine.Model.SortSections();
                    Frontend.UpdateMainScreen(false);
                }

                if (isUserJoinedGroup)
                {
                    // The like records the card id and page id so a later sync can report it.
                    engine.Model.InstagramLikes.Add(new Like(card.Id, card.PageId, true, true));
                    Engine.ScheduleSyncImmediately();
                    ApplicationMessage.CreateOkMessage(MessageLogicType.JoinVkontakteGroupSuccess,
                        card.SuccessMessage);
                }
            }
            catch (Exception ex)
            {
                LpLogger.LOG_W("OnExitFollowInstagramScreen", ex);
            }
        }

        #endregion

        #region Add review card events
        /// <summary>
        /// Three guards each return silently: the card is not an `AddReviewTripadvisorCard`
        /// (including a null card), the HTML is empty, or no posted review is found in it.
        /// </summary>
        public void OnHtmlLoadedOnAddReviewTripadvisorScreen(string html, int cardId)
        {
            try
            {
                var card = GetCard(cardId);
		        if (!(card is AddReviewTripadvisorCard))
                {
                    return;
                }
                if (string.IsNullOrEmpty(html))
                {
                    return;
                }
                if (!AddReviewTripadvisorCard.CheckHtmlForLeavedReview(html))
                {
                    return;
                }
                // The like and the sync run in the callback passed with the success message, not
                // at the moment the review is detected.
                ApplicationMessage.CreateOkMessage(MessageLogicType.JoinTripadvisorSuccess,
	                (card as AddReviewTripadvisorCard).SuccessMessage,
	                () => {
		                Engine.Instance.Model.UserLikeTripadvisor = new Like(cardId, "", true, true);
		                Engine.ScheduleUberSync();
	                });
            }
            catch (Exception ex)
            {
                LpLogger.LOG_W("OnHtmlLoadedOnAddReviewTripadvisorScreen", ex);
            }
        }
        #endregion

        #region Validation screens

        /// <summary>
        /// Every multicode present has its `MulticodeCount` reset to 0 before the validation flag
        /// is cleared. Then three syncs are scheduled and the main screen is shown.
        /// </summary>
        public void OnExitFromBonusCardValidationScreen()
        {
            foreach (var present in GetMulticodePresents())
            {
                present.MulticodeCount = 0;
            }
			Engine.IsOnValidationScreen = false;
            Engine.ScheduleThreeSyncWithSleep();
            Frontend.ShowMainScreen();
        }

		/// <summary>
		/// Clears the validation flag before showing the main screen. The sync is scheduled after
		/// the screen change.
		/// </summary>
		public void OnExitFromDiscountCardValidationScreen()
		{
			Engine.IsOnValidationScreen = false;
			Frontend.ShowMainScreen();
		    Engine.ScheduleUberSync();
		}

        /// <summary>
        /// The next queued message, the cleared flag and the sync all happen before the card type
        /// is checked. So they still happen when the present is no longer found.
        /// </summary>
        public void OnExitFromPresentValidationScreen(int presentId, bool isTeaspoonValidation = false)
        {
            Engine.Instance.MessageCenter.TryToShowNextMessage();
            var card = GetCard(presentId);
	        Engine.IsOnValidationScreen = false;
            Engine.ScheduleUberSync();
			if (!(card is Present))
			{
				LpLogger.LOG_W("OnExitFromPresentValidationScreen: present is null. Probably was removed while showing validation screen.");
				Frontend.ShowMainScreen();
				return;
			}
			// Navigation depends on two flags. With `MoveToHiddenAfterUse` and no teaspoon
			// validation, it goes back two screens. With `MoveToHiddenAfterUse` and teaspoon
			// validation, it goes back one. Without `MoveToHiddenAfterUse`, it always goes back
			// one.
			if ((card as Present).MoveToHiddenAfterUse)
			{
				if (isTeaspoonValidation)
				{
					Frontend.NavigateBack();
				}
				else
				{
					Frontend.NavigateBackTwoScreens();
				}
			}
			else
			{
				Frontend.NavigateBack();
			}
            
        }

        #endregion

        #region Rate on market

        /// <summary>
        /// The prompt is shown only when `NeedToShowRateOnMarketMessage` allows it for this present
        /// and the device is online. Showing it suppresses the exit-validation hint and stores the
        /// server UTC time in milliseconds as the last-ask timestamp.
        /// </summary>
        public void AskToRateApplicationOnMarketIfNeeded(int presentId)
        {
            if (LpBackendUtils.NeedToShowRateOnMarketMessage(presentId) &&
                BackendLibrary.Backend.EngineFolder.Engine.NetworkState != NetworkState.NoInternetConnection)
            {
                HintsCenter.NeedToShowExitValidationHint = false;
                LpLogger.LOG_I("Showing rate on market dialog");
                Engine.Instance.Model.LastRateOnMarketAskTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
                ApplicationMessage.CreateAskToRateAppOnMarketMessage();
            }
            else
            {
                // The warning is logged only in the offline case. When the prompt is simply not
                // needed, the hint is enabled without a log entry.
                if (BackendLibrary.Backend.EngineFolder.Engine.NetworkState == NetworkState.NoInternetConnection)
                {
                    LpLogger.LOG_W("Cant show AskToRateAppOnMarketMessage because of no internet connection");
                }
                HintsCenter.NeedToShowExitValidationHint = true;
            }
        }

        /// <summary>
        /// "Agree" stops further asking and opens the market link. "DoNotDisturb" stops asking and
        /// starts the exit hint. "Later" starts the hint but keeps asking enabled. Any other value
        /// is only recorded.
        /// </summary>
        public void OnAskToRateAppOnMarketMessageboxButtonPressed(RateAppOnMarketAnswerType answer)
        {
            switch (answer)
            {
                case RateAppOnMarketAnswerType.Agree:
                    Engine.Instance.Model.AskToLeaveMarketFeedback = false;
                    Frontend.OpenRateAppOnMarket(Engine.Instance.Model.PartnerInfo.ApplicationsMarketLink);
                    break;
                case RateAppOnMarketAnswerType.DoNotDisturb:
                    Engine.Instance.Model.AskToLeaveMarketFeedback = false;
                    StartShowingExitPresentValidationHint();
                    break;
                case RateAppOnMarketAnswerType.Later:
                    StartShowingExitPresentValidationHint();
                    break;
            }

            // Every answer is stored, then the model is saved immediately and a sync is scheduled.
            Engine.Instance.Model.RateAppOnMarketAnswer = answer;
            Engine.ScheduleSaveModelImmediately();
            Engine.ScheduleUberSync();
        }

        #endregion

        #region Push notifications

        /// <summary>
        /// The message text is not read; any push received while the app is open only triggers an
        /// immediate sync.
        /// </summary>
        public void PushMessageReceivedWhileAppOpened(string message)
        {
            Engine.ScheduleSyncImmediately();
        }

        #endregion

        /// <summary>
        /// Returns true only when the platform number equals the local constant and the major
        /// version is 7 or higher. For example, "8.4" becomes "8", which gives 8 and true; "6.1"
        /// gives false.
        /// </summary>
        public bool IsThisIphoneOnIOS7()
        {
            int iPhonePlatformNumber = 2;
            if (LpBackend.Instance.PlatformConfiguration.PlatformNumber == iPhonePlatformNumber)
            {
                // Only the major part of the OS version, before the first dot, is parsed, so "7.1"
                // reads as 7 and gives true.
                string osVersion = LpBackend.Instance.PlatformConfiguration.OSVersion.Split('.')[0];
                try
                {
                    var versionNoStr = float.Parse(osVersion);

                    if (versionNoStr >= 7)
                    {
                        return true;
                    }
                }
                catch
                {
                    // A major part that does not parse, such as an empty string from ".1", is
                    // logged and gives false.
                    LpLogger.LOG_E("LpBackend.IsThisIphoneOnIOS7(): Could not parse to float the 1s symbol of " + LpBackend.Instance.PlatformConfiguration.OSVersion);
                    return false;
                }
                
            }

            return false;
        }

        public void OnPartnerInfoChanged()
        {
        }

        /// <summary>
        /// Counts as logged in only when the account object exists and has a non-empty access
        /// token. A network type not listed in the switch leaves the account null and gives false.
        /// </summary>
        public bool IsLoggedIn(SocialAccount.SocialNetworkType socialAccountType)
        {
            SocialAccount socialAccount = null;
            switch (socialAccountType)
            {
                case SocialAccount.SocialNetworkType.Facebook:
                    socialAccount = FacebookAccount;
                    break;
                case SocialAccount.SocialNetworkType.Twitter:
                    socialAccount = TwitterAccount;
                    break;
                case SocialAccount.SocialNetworkType.Vkontakte:
                    socialAccount = VkontakteAccount;
                    break;
                case SocialAccount.SocialNetworkType.Odnoklassniki:
                    socialAccount = OdnoklassnikiAccount;
                    break;
            }
            return (socialAccount != null) && !String.IsNullOrEmpty(socialAccount.AccessToken);
        }

        public void ApplyTwitterId(string id)
        {
            SocialMethods.ApplyTwitterId(id);
        }

        public Message GetMessageById(Int64 id)
        {
            return Engine.Instance.MessageCenter.GetMessageById(id);
        }

        public void ShowOfflineTooLongMessage()
        {
            ApplicationMessage.CreateOkMessage(MessageLogicType.AllValidationCodesFailedUp, I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);
        }

        /// <summary>
        /// Returns false when there is no EULA text. It also returns false when some personal-info
        /// question has a non-default `WhenShow` and the questions for the given `whenShow` include
        /// no `EditEmail` question. In every other case it returns true, including when all
        /// questions use the default.
        /// </summary>
        public bool NeedToShowEulaText(WhenShow whenShow)
        {
            if (String.IsNullOrEmpty(EulaText))
            {
                return false;
            }

            var handyPersonalInfoQuestions = Instance.PersonalInfoQuestions.Where(question => question.WhenShow != WhenShow.Default).ToList();
            if ((handyPersonalInfoQuestions.Any() && !Instance.GetPersonalInfoQuestions(whenShow).Any(question => question.Type == QuestionType.EditEmail)))
            {
                return false;
            }

            return true;
        }

        public bool NeedToShowDeliveryEulaText()
        {
            return !String.IsNullOrEmpty(Menu.DeliveryEula);
        }

        /// <summary>
        /// The loading indicator is hidden before the server's message is shown. The return to the
        /// main screen, the cart reset, the payment-option reset and the save all run in the
        /// message callback.
        /// </summary>
        public void OnDeliveryOrderAccepted(string messageFromServer)
        {
            Frontend.HideLoadingIndicator();
            ApplicationMessage.CreateOkMessage(
				MessageLogicType.DeliveryCheckoutResult,
                messageFromServer,
                () => {
                    Frontend.ShowMainScreen();

                    Engine.Instance.Model.Menu.SetDeliveryCartEmpty();
                    Engine.Instance.Model.Menu.SelectedPaymentOption = Menu.PaymentOptionType.Default;
                    Engine.ScheduleSaveModelImmediately();
                });
        }

		/// <summary>
		/// The tap is recorded in analytics before the donation dialog is built from the card.
		/// </summary>
		public void OnClickedToPayBySms(PayBySmsCard payBySmsCard)
		{
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PayBySmsCardScreen, "PAY_WITH_SMS");
			ApplicationMessage.CreateSmsDonationMessage(payBySmsCard);
		}

        /// <summary>
        /// The entered text must parse as a positive integer. An empty value, "abc", "0" and "-5"
        /// all show the wrong-price message.
        /// </summary>
        public void OnClickedSendDonationSms(string smsText, PayBySmsCard payBySmsCard)
	    {
		    Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PayBySmsCardScreen, "SEND_DONATION_SMS");
            int price;
            if (String.IsNullOrEmpty(smsText) || !Int32.TryParse(smsText, out price) || price <= 0)
            {
                ApplicationMessage.CreateOkMessage(
                    MessageLogicType.SmsDonationWrongPrice, I18N.WRONG_PRICE_NO_DESCRIPTION);
                return;
            }
            // The raw text is inserted, not the parsed number, so "0150" passes as 150 but appears
            // as "0150" in `SumText`.
            var messageText = String.Format(payBySmsCard.SumText, smsText);
            Frontend.OpenSendSmsMessageScreen(messageText, payBySmsCard.SmsPhoneNumber);
		}

        /// <summary>
        /// True only when the "delivery" feature is active and the cart holds at least one item.
        /// </summary>
        public bool IsDeliveryCartShowingNeeded()
        {
            return IsFeatureActive("delivery") && Menu.GetCartItems().Count != 0;
        }

        /// <summary>
        /// Always sets the panel's visibility in one direction, so calling it after any cart change
        /// keeps the panel in step.
        /// </summary>
        public void ShowDeliveryCartIfNeeded()
        {
            if (IsDeliveryCartShowingNeeded())
            { 
                Frontend.ShowDeliveryCartPanel();
            }
            else
            {
                Frontend.HideDeliveryCartPanel();
            }
        }

        /// <summary>
        /// Presses less than 1000 ms after the last accepted one are ignored. The timestamp updates
        /// only on an accepted press. For example, presses at 5000, 5600 and 6100 ms: 5000 is
        /// accepted, 5600 is ignored (600 ms), and 6100 is accepted (1100 ms).
        /// </summary>
        public void OnClickedDoneButtonOnShowQRCodeCardValidationScreen()
        {
            if (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - _lastDoneButtonTimestamp < 1000)
            {
                LpLogger.LOG_W("Multiply clicks on redeem button detected");
                return;
            }
            _lastDoneButtonTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PresentValidationScreen, I18N.GetKeyByValue(I18N.DONE), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.DONE));
            Engine.IsOnValidationScreen = false;
            Frontend.ShowMainScreen();
            Engine.ScheduleUberSync();
        }
        
        public void MakeCallToTechsupport()
        {
            // The tap is recorded in analytics before the call dialog is created with an empty
            // argument.
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.Default, I18N.GetKeyByValue(I18N.TECHSUPPORT), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.TECHSUPPORT));
            ApplicationMessage.CreateCallToTechsupportMessage("");
        }

        /// <summary>
        /// A promo code counts as missing when it is null or its `Code` is 0. In that case a
        /// loading indicator is shown and a generation task is scheduled at once; otherwise the
        /// method only logs the existing code.
        /// </summary>
        public void OnInviteFriendScreenOpened()
        {
            if (Engine.Instance.Model.InviteFriendPromoCode == null || Engine.Instance.Model.InviteFriendPromoCode.Code == 0)
            {
                LpLogger.LOG_I("No valid promo code for invite friend found. Trying to get one.");
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new GeneratePromoCodeTask());
            }
            else
            {
                LpLogger.LOG_I("Promo code: " + Engine.Instance.Model.InviteFriendPromoCode.Code + " for invite friend is available");
            }
        }
    }
}
