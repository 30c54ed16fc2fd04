/*
 * Builds the application's dialog boxes and queues them on Engine.Instance.MessageCenter through
 * AddMessage. Each static Create method picks a MessageLogicType, localized text, button labels
 * and button callbacks. The callbacks send the user's choice into LpBackend.Instance handlers,
 * Engine.Instance.Restart, model flags or frontend navigation. Dialogs that collect input (text
 * field, selector, stars, checkbox) are first built with a placeholder callback, then given the
 * real one, which reads the answer from message.FrontendMessage through an interface cast when the
 * button is pressed. The instance methods order the Districts list for the district selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.TasksFolder;
using static BackendLibrary.SocialNetworks.SocialAccount;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.Utils.Messages
{
    #region Class ApplicationMessage

    public partial class ApplicationMessage : Message
    {
        #region Static members
        #region Messages

        /// <summary>
        /// The caller supplies the whole text; the single OK button has an empty callback.
        /// </summary>
        public static void CreateAllValidationCodesFailedUpMessage(string text)
        {
            Message message = new ApplicationMessage(MessageLogicType.AllValidationCodesFailedUp,
                                                     text,
                                                     I18N.OK,
                                                     () => { });
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// A first-launch failure offers Call and Exit. In normal builds Call goes straight to tech
        /// support. In the debug configuration it first queues a second dialog that also gives
        /// access to the debug screen.
        /// </summary>
        public static void CreateFirstLaunchFailedUpMessage()
        {
            Message message = new ApplicationMessage(MessageLogicType.FirstLaunchFailedUp,
                                                     I18N.FAILED_FIRST_LAUNCH,
                                                     I18N.CALL,
                                                     () =>
                                                     {
                                                         // The configuration flag is read when Call is
                                                         // pressed, not when the dialog is built, because the
                                                         // check sits inside the callback.
                                                         if (LpBackend.Instance.PlatformConfiguration.IsDebugConfiguration)
                                                         {
                                                             // This inner message is created and queued from
                                                             // inside the outer callback, so it appears only
                                                             // after the user has pressed Call. Its second
                                                             // button, labelled "Debug menu", opens the debug
                                                             // screen instead of placing the call.
                                                             Message msg = new ApplicationMessage(
                                                                 MessageLogicType.Debug,
                                                                 "Are you sure you want to call to techsupport? (debug message for priemka)",
                                                                 "Call",
                                                                 () =>
                                                                 {
                                                                     LpBackend.Instance.MakeCallToTechsupport();
                                                                 },
                                                                 () =>
                                                                 {
                                                                     LpBackend.Instance.Frontend.ShowDebugScreen();
                                                                 }, null, null, null, null, null, null, null,
                                                                 "Debug menu");
                                                             Engine.Instance.MessageCenter.AddMessage(msg);
                                                         }
                                                         else
                                                         {
                                                             // Outside the debug configuration the call starts
                                                             // with no extra confirmation.
                                                             LpBackend.Instance.MakeCallToTechsupport();
                                                         }
                                                     },
                                                     () => { LpBackend.Instance.Frontend.ExitApplication(); },
                                                     null, null, null, null, null, null, null,
                                                     I18N.EXIT);
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// The only button exits the application, so this dialog offers no way back into the app
        /// after a rejected registration.
        /// </summary>
        public static void CreateRegistrationRejectedMessage(string text)
        {
            Message message = new ApplicationMessage(MessageLogicType.RegistrationReject,
                                                     text,
                                                     I18N.OK,
                                                     () => { LpBackend.Instance.Frontend.ExitApplication(); });
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// The caller decides what declining does. Accepting always goes to the LpBackend
        /// promo-code entry handler, and the lambda reads LpBackend.Instance at press time.
        /// </summary>
        public static void CreateAskPromoCodeMessage(string text, NegativeButtonClick negativeButtonClick)
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.AskAboutPromoCode,
                                       text,
                                       I18N.ENTER_PROMO_CODE,
                                       () => LpBackend.Instance.OnClickedEnterPromoCodeButtonOnAskPromoCodeMessage(),
                                       negativeButtonClick, null, null, null, null, null, null, null,
                                       I18N.NO_PROMO_CODE));
        }

        /// <summary>
        /// Both callbacks come from the caller. Only the negative label varies: a Twitter account
        /// gets CANCEL, and every other SocialNetworkType gets NATIVE_APP_NOT_INSTALL_ANDROID.
        /// </summary>
        public static void CreateAskAboutNativeAppAndroidMessage(SocialNetworkType type,
                                                                 PositiveButtonClick positiveButtonClick,
                                                                 NegativeButtonClick negativeButtonClick)
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.AskAboutNativeAppAndroid,
                                       I18N.NATIVE_APP_RECOMMENDED_ANDROID,
                                       I18N.NATIVE_APP_INSTALL_ANDROID,
                                       positiveButtonClick,
                                       negativeButtonClick, null, null, null, null, null, null, null,
                                       type == SocialNetworkType.Twitter ? I18N.CANCEL : I18N.NATIVE_APP_NOT_INSTALL_ANDROID));
        }

        /// <summary>
        /// Three answers can reach OnAskToRateAppOnMarketMessageboxButtonPressed. The positive
        /// button sends Agree. The negative button sends DoNotDisturb or Later, depending on the
        /// checkbox. Building and queueing are wrapped so that an exception does not escape this
        /// method.
        /// </summary>
        public static void CreateAskToRateAppOnMarketMessage()
        {
            try
            {
                // The empty negative lambda is only a placeholder and is replaced below before the
                // message is queued. I18N.DONT_ASK_ME_AGAIN is passed in alongside it, matching
                // the checkbox that the replacement callback reads.
                ApplicationMessage message = new ApplicationMessage(MessageLogicType.AskToRateApplicationOnMarket,
                                                                    I18N.PLEASE_LEAVE_COMMENT_IN_APP_STORE,
                                                                    I18N.LEAVE_COMMENT_IN_APP_STORE,
                                                                    () =>
                                                                    {
                                                                        LpBackend.Instance.OnAskToRateAppOnMarketMessageboxButtonPressed(
                                                                            RateAppOnMarketAnswerType.Agree);
                                                                    },
                                                                    () => { },
                                                                    null,
                                                                    null,
                                                                    null,
                                                                    null,
                                                                    I18N.DONT_ASK_ME_AGAIN,
                                                                    null,
                                                                    null,
                                                                    I18N.LATER);
                {
                    // Assigned after construction because a lambda written inside the constructor
                    // call could not refer to message, which C# treats as unassigned until its
                    // initializer completes. It is set before AddMessage, so the queued message
                    // already carries it.
                    message.NegativeButtonCallback = () =>
                    {
                        // The checkbox is read when the button is pressed. Ticked gives
                        // DoNotDisturb and unticked gives Later. If the frontend
                        // object lacks IMessageWithCheckBox, the answer falls back to
                        // Later.
                        IMessageWithCheckBox iMessageWithCheckBox =
                            message.FrontendMessage as IMessageWithCheckBox;
                        RateAppOnMarketAnswerType answerType =
                            (iMessageWithCheckBox != null && iMessageWithCheckBox.GetCheckBoxState()
                                 ? RateAppOnMarketAnswerType.DoNotDisturb
                                 : RateAppOnMarketAnswerType.Later);
                        LpBackend.Instance.OnAskToRateAppOnMarketMessageboxButtonPressed(answerType);
                    };
                }
                Engine.Instance.MessageCenter.AddMessage(message);
            }
            catch (Exception)
            {
                // On any exception the exception is discarded and MessageCenter.IsMessageShowing
                // is forced to false.
                Engine.Instance.MessageCenter.IsMessageShowing = false;
            }
        }

        /// <summary>
        /// The positive button (Settings) opens the connection settings screen, and the negative
        /// button (Try again) restarts the engine. Both are passed as method groups, so their
        /// targets, LpBackend.Instance.Frontend and Engine.Instance, are captured when the dialog
        /// is built, not when a button is pressed.
        /// </summary>
        public static void CreateFirstLaunchNoInternetMessage(string text)
        {
            Message message = new ApplicationMessage(MessageLogicType.NoInternetFirstLaunch,
                                                     text,
                                                     I18N.SETTINGS,
                                                     LpBackend.Instance.Frontend.OpenCheckConnectionSettings,
                                                     Engine.Instance.Restart,
                                                     null, null, null, null, null, null, null,
                                                     I18N.TRY_AGAIN);
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Only OK with an empty callback; unlike the first-launch variant there is no settings or
        /// restart button.
        /// </summary>
        public static void CreateNoInternetMessage()
        {
            Message message = new ApplicationMessage(MessageLogicType.NoInternetCommonLaunch,
                                                     I18N.NO_INTERNET,
                                                     I18N.OK,
                                                     () => { });
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Try again restarts the engine, whose target is bound at build time through the method
        /// group. Exit closes the application.
        /// </summary>
        public static void CreateServiceUnavailableFirstLaunchMessage()
        {
            Message message = new ApplicationMessage(MessageLogicType.ServiceUnavaliableFirstLaunch,
                                                     I18N.FAILED_FIRST_LAUNCH_SERVICE_UNVAILABLE,
                                                     I18N.TRY_AGAIN,
                                                     Engine.Instance.Restart,
                                                     () => { LpBackend.Instance.Frontend.ExitApplication(); },
                                                     null, null, null, null, null, null, null,
                                                     I18N.EXIT);
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Later-launch counterpart of the service-unavailable dialog: OK only, with an empty
        /// callback.
        /// </summary>
        public static void CreateServiceUnavaliableNotFirstLaunchMessage()
        {
            Message message = new ApplicationMessage(MessageLogicType.ServiceUnavaliableCommonLaunch,
                                                     I18N.SERVICE_UNVAILABLE,
                                                     I18N.OK,
                                                     () => { });
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        public static void CreateCafeWiFiInternetAtFirstLaunchMessage()
        {
            // LpBackend.Instance.PartnerId is appended to the test address as its query value when
            // the dialog is built, and the lambda below captures that finished string. Continue
            // opens it through Frontend.OpenUrl, and Try again restarts the engine.
            string networkTestUrl = "http://connectivity-check.example/internetTest?partnerId=" + LpBackend.Instance.PartnerId;
            Message message = new ApplicationMessage(MessageLogicType.CafeInternetDetectFirstLaunch,
                                                     I18N.CHECK_CAFE_INTERNET_ACCESS,
                                                     I18N.CONTINUE,
                                                     () =>
                                                     {
                                                         LpBackend.Instance.Frontend.OpenUrl(networkTestUrl, true, false
                                                             );
                                                     },
                                                     Engine.Instance.Restart,
                                                     null, null, null, null, null, null, null,
                                                     I18N.TRY_AGAIN);
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Same text and test address as the first-launch variant, but the negative button is a
        /// no-op labelled CANCEL instead of a restart.
        /// </summary>
        public static void CreateCafeWiFiInternetNotAtFirstLaunchMessage()
        {
            string networkTestUrl = "http://connectivity-check.example/internetTest?partnerId=" + LpBackend.Instance.PartnerId;
            Message message = new ApplicationMessage(MessageLogicType.CafeInternetDetectCommonLaunch,
                                                     I18N.CHECK_CAFE_INTERNET_ACCESS,
                                                     I18N.CONTINUE,
                                                     () =>
                                                     {
                                                         LpBackend.Instance.Frontend.OpenUrl(networkTestUrl, true,
                                                                                             false);
                                                     },
                                                     () => { },
                                                     null, null, null, null, null, null, null,
                                                     I18N.CANCEL);
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// The three connection-settings dialogs share MessageLogicType.CheckConnectionSettings and
        /// the Settings button. They differ only in text and in the negative button, which restarts
        /// the engine here and does nothing in the two below.
        /// </summary>
        public static void CreateCheckConnectionSettingsAtFirstLaunchMessage()
        {
            Message message = new ApplicationMessage(MessageLogicType.CheckConnectionSettings,
                                                     I18N.CHECK_WIFI_CONNECTION,
                                                     I18N.SETTINGS,
                                                     LpBackend.Instance.Frontend.OpenCheckConnectionSettings,
                                                     Engine.Instance.Restart,
                                                     null, null, null, null, null, null, null,
                                                     I18N.TRY_AGAIN);
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        public static void CreateCheckConnectionSettingsNotAtFirstLaunchMessage()
        {
            Message message = new ApplicationMessage(MessageLogicType.CheckConnectionSettings,
                                                     I18N.CHECK_WIFI_CONNECTION,
                                                     I18N.SETTINGS,
                                                     LpBackend.Instance.Frontend.OpenCheckConnectionSettings,
                                                     () => { },
                                                     null, null, null, null, null, null, null,
                                                     I18N.CANCEL);
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Reuses the connection-settings layout, with its own text, for the case where online tech
        /// support could not be opened.
        /// </summary>
        public static void CreateCantOpenOnlineTechsupportCheckConnectionSettingsMessage()
        {
            Message message = new ApplicationMessage(MessageLogicType.CheckConnectionSettings,
                                                     I18N.ONLINE_TECHSUPPORT_NO_INTERNET,
                                                     I18N.SETTINGS,
                                                     LpBackend.Instance.Frontend.OpenCheckConnectionSettings,
                                                     () => { },
                                                     null, null, null, null, null, null, null,
                                                     I18N.CANCEL);
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Cancel switches promo-code prompts off. It sets DoNotAskUserAboutPromoCodeAnymore on
        /// both the static Engine field and the model, schedules an immediate model save, then
        /// notifies LpBackend. OK sends the typed code.
        /// </summary>
        public static void CreateEnterPromoCodeMessage(string text, string okButtonText, string cancelButtonText)
        {
            Message message = new ApplicationMessage(MessageLogicType.PleaseEnterPromoCode,
                                                     text,
                                                     okButtonText,
                                                     () => { },
                                                     () =>
                                                     {
                                                         // Both flags are set before the save is scheduled,
                                                         // so the model already holds true when the save is
                                                         // queued.
                                                         Engine.DoNotAskUserAboutPromoCodeAnymore = true;
                                                         Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
                                                         Engine.ScheduleSaveModelImmediately();
                                                         LpBackend.Instance.
                                                             OnClickedCancelButtonOnAnyPromoCodeEnteringMessagebox();
                                                     },
                                                     null, null, null, null, null, null, null,
                                                     cancelButtonText);
            {
                // Replaced after construction so that the lambda can reach message. The direct
                // cast requires the frontend object to implement IMessageWithTextField. The field
                // text is read at press time and handed to the promo-code handler.
                message.PositiveButtonCallback = () =>
                {
                    LpBackend.Instance.
                        OnClickedOkButtonOnPromoCodeEnteringMessagebox(((IMessageWithTextField)
                                                                            message.FrontendMessage).
                                                                           GetTextFieldAnswer());
                };
            }
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Shows the card's SMS payment details with the card's own button label. The card itself
        /// is passed into the constructor and read back through message.PayBySmsCard when the
        /// button is pressed.
        /// </summary>
        public static void CreateSmsDonationMessage(PayBySmsCard payBySmsCard)
        {
            ApplicationMessage message = new ApplicationMessage(MessageLogicType.SmsDonation,
                                                                payBySmsCard.SmsPaymentDetails,
                                                                payBySmsCard.PaymentButtonText,
                                                                () => { }, () => { },
                                                                null, null, null, null, null, null, null, I18N.CANCEL,
                                                                null, payBySmsCard);
            // The typed text and the stored card go together to OnClickedSendDonationSms; the
            // Cancel callback is empty.
            message.PositiveButtonCallback = () =>
            {
                string textFieldAnswer = ((IMessageWithTextField)message.FrontendMessage).GetTextFieldAnswer();
                LpBackend.Instance.OnClickedSendDonationSms(textFieldAnswer, message.PayBySmsCard);
            };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Rating dialog shown after a bonus card validation. Both buttons clear
        /// Model.NeedToAskFeedbackAfterBonuscardValidation and schedule a model save. fullView is
        /// passed into the constructor and also decides whether Not now reports anything.
        /// </summary>
        public static void CreateLeaveFeedbackAfterBonusCardValidationMessage(string text, bool needToShowOutlet,
                                                                              bool fullView = false)
        {
            ApplicationMessage message = new ApplicationMessage(MessageLogicType.LeaveFeedbackAfterBonusCardValidation, text, I18N.RATE, () => { }, () => { },
                                                                null, null, null, I18N.YOU_CAN_LEAVE_COMMENT_HERE, null, null, null,
                                                                I18N.NOT_NOW, null, null, null, null, 0, false, null, null, fullView);
            // A plain, non-readonly field, so it can be set here after the constructor has run.
            message.NeedToShowOutletsButtonFeedback = needToShowOutlet;
            // Not now clears the flag and schedules the save first, then reads the star rating.
            // Only in the compact view (fullView false) is that rating sent as late feedback, with
            // FeedbackType.Default and the model's LastOutletId. In full view nothing is reported.
            message.NegativeButtonCallback = () =>
            {
                Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation = false;
                Engine.ScheduleSaveModelImmediately();
                var fr = message.FrontendMessage as IMessageWithStarsAndTextField;
                int selectedRating = fr.GetRatingNumber();
                if (!fullView)
                {
                    LpBackend.Instance.OnClickedLateButtonOnFeedbackMessage(selectedRating, 0,
                                                                            FeedbackType.Default,
                                                                            text, 0,
                                                                            Engine.Instance.Model.LastOutletId);
                }
            };
            // Submit reads the text, selected outlet and rating from the frontend and submits
            // them. It then returns to the main screen and schedules the save last, after the
            // handler has run.
            message.PositiveButtonCallback = () =>
            {
                Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation = false;
                string answer = ((IMessageWithStarsAndTextField)message.FrontendMessage).GetTextFieldAnswer();
                int selectedOutlet = ((IMessageWithStarsAndTextField)message.FrontendMessage).GetSelectedOutletId();
                int selectedRating = ((IMessageWithStarsAndTextField)message.FrontendMessage).GetRatingNumber();
                LpBackend.Instance.OnClickedSubmitButtonOnFeedbackMessagebox(answer, selectedRating,
                                                                             FeedbackType.Default, 0, 0,
                                                                             selectedOutlet);
                LpBackend.Instance.Frontend.ShowMainScreen();
                Engine.ScheduleSaveModelImmediately();
            };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// OK runs the caller's action, bound through action.Invoke when the dialog is built.
        /// Cancel is a no-op.
        /// </summary>
        public static void CreateTeaspoonLeaveValidationMessage(Action action)
        {
            string text = I18N.CONFIRM_CLOSE_VALIDATION_SCREEN_DIGITAL_VALIDATION;
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.LeavePresentValidationScreen, text, I18N.OK, action.Invoke, () => { }, null, null, null, null, null, null, null, I18N.CANCEL));
        }
        
        /// <summary>
        /// Called when the user leaves a present's validation screen. Anything that is not a
        /// Present, including a missing card (null fails the is test), exits at once with true.
        /// Presents from the menu are first removed from the menu and a menu sync is scheduled.
        /// Presents not bought with points exit without confirmation, and points presents ask
        /// first.
        /// </summary>
        public static void CreateLeavePresentValidationMessage(int presentId)
        {
            Card card = Engine.Instance.Model.GetCard(presentId);
            if (card is Present)
            {
                // The menu removal and SyncMenuTask run before the confirmation dialog, so they
                // take effect even if the user then presses Cancel. The sync is scheduled even
                // when no matching menu item was found.
                if ((card as Present).IsCardFromMenu())
                {
                    MenuCard menuCardToRemove = Engine.Instance.Model.Menu.FindMenuItemById(presentId);
                    if (menuCardToRemove != null)
                        Engine.Instance.Model.Menu.RemoveMenuItem(menuCardToRemove);
                    Engine.ScheduleTaskImmediately(new SyncMenuTask(false));
                }
                // Presents not bought with points leave immediately with false and no dialog. The
                // return stops the confirmation below from being built.
                if (!(card as Present).IsCardForPoints())
                {
                    LpBackend.Instance.OnExitFromPresentValidationScreen(presentId, false);
                    return;
                }
                string text = I18N.CONFIRM_CLOSE_VALIDATION_SCREEN;
                // A non-empty DigitalValidationCode switches the warning to the digital-validation
                // text; a null or empty code keeps the default.
                if (!String.IsNullOrEmpty((card as Present).DigitalValidationCode))
                {
                    text = I18N.CONFIRM_CLOSE_VALIDATION_SCREEN_DIGITAL_VALIDATION;
                }
                // OK leaves with false. Cancel does nothing, so the user stays on the screen.
                Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.LeavePresentValidationScreen, text, I18N.OK, () => LpBackend.Instance.OnExitFromPresentValidationScreen(presentId, false), () => { }, null, null, null, null, null, null, null, I18N.CANCEL));
            }
            else
            {
                LpBackend.Instance.OnExitFromPresentValidationScreen(presentId, true);
            }
        }

        /// <summary>
        /// The only button exits the application; there is no way to dismiss the dialog and
        /// continue.
        /// </summary>
        public static void CreateLowSpaceMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.DeviceLowSpace, I18N.LOW_SPACE, I18N.EXIT, LpBackend.Instance.Frontend.ExitApplication));
        }

        /// <summary>
        /// A null callback is replaced by an empty lambda, so the message is never built with a
        /// null positive callback. The label is always OK.
        /// </summary>
        public static void CreateOkMessage(MessageLogicType type, string text, PositiveButtonClick positiveButtonCallback = null)
        {
            if (positiveButtonCallback == null)
            {
                positiveButtonCallback = () => { };
            }
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(type, text, I18N.OK, positiveButtonCallback));
        }

        /// <summary>
        /// Null, empty or whitespace-only text falls back to CALL_TO_TECHSUPPORT_HINT. The phone
        /// number is read from LpBackend.Instance when Call is pressed, not when the dialog is
        /// built.
        /// </summary>
        public static void CreateCallToTechsupportMessage(string text = "")
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.CallToTechsupport,
                                       string.IsNullOrWhiteSpace(text) ? I18N.CALL_TO_TECHSUPPORT_HINT : text,
                                       I18N.CALL,
                                       () =>
                                       {
                                           LpBackend.Instance.Frontend.MakeCall(
                                               LpBackend.Instance.TechSupportPhoneToCall);
                                       },
                                       () => { },
                                       null,
                                       null,
                                       null,
                                       null,
                                       null,
                                       null,
                                       null,
                                       I18N.CANCEL));
        }

        /// <summary>
        /// Does nothing unless both Engine.Instance and its MessageCenter exist. OK restarts the
        /// engine and Exit closes the app. Both delegates are bound to the current instances at
        /// build time.
        /// </summary>
        public static void CreatePleaseRestartAppMessage()
        {
            if (Engine.Instance != null && Engine.Instance.MessageCenter != null)
                Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.PleaseRestartApplication, I18N.PLEASE_RESTART_APP, I18N.OK, Engine.Instance.Restart, LpBackend.Instance.Frontend.ExitApplication, null, null, null, null, null, null, null, I18N.EXIT));
        }

        /// <summary>
        /// Continue runs the caller's callback; Cancel is empty.
        /// </summary>
        public static void CreateProceedPayWithPointsMessage(string text, PositiveButtonClick positiveButtonCallback)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.ProceedPayWithPoints, text, I18N.CONTINUE, positiveButtonCallback, () => { }, null, null, null, null, null, null, null, I18N.CANCEL));
        }

        /// <summary>
        /// The order of the checks sets the precedence, because each later match overwrites the
        /// earlier text: first the default price text, then the no-points-removal feature, then
        /// hide_points_everywhere, then a digital validation code. Example: both features active
        /// with a non-empty code gives GET_PRESENT_DIGITAL_VALIDATION_CODE, and both features with
        /// no code gives GET_PRESENT_WITHOUT_POINTS.
        /// </summary>
        public static void CreateRedeemPresentMessage(Present present)
        {
            string message = I18N.GET_PRESENT(present.GetPrice());
            if (LpBackend.Instance.IsFeatureActive("validate-present-without-removing-points"))
                message = I18N.GET_PRESENT_WITHOUT_REMOVING_POINTS;
            if (LpBackend.Instance.IsFeatureActive("hide_points_everywhere"))
                message = I18N.GET_PRESENT_WITHOUT_POINTS;
            if (!String.IsNullOrEmpty(present.DigitalValidationCode))
                message = I18N.GET_PRESENT_DIGITAL_VALIDATION_CODE;
            // The present is also passed into the constructor. Continue sends only its Id to the
            // redeem handler.
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.RedeemPresent, message, I18N.CONTINUE, () => LpBackend.Instance.OnClickedProceedButtonOnRedeemMessageBoxOnPresentScreen(present.Id), () => { }, null, present, null, null, null, null, null, I18N.CANCEL));
        }

        /// <summary>
        /// The feature flag here is read from Engine.Instance.Model, while
        /// CreateRedeemPresentMessage asks LpBackend.Instance. OK returns to the main screen.
        /// </summary>
        public static void CreateRedeemPresentSuccessMessage()
        {
            string text = I18N.REMOTE_PRESENT_VALIDATION_HINT;
            if (Engine.Instance.Model.IsFeatureActive("hide_points_everywhere"))
                text = I18N.REMOTE_PRESENT_VALIDATION_HINT_WITHOUT_POINTS;
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.RedeemPresentSuccess, text, I18N.OK, () => LpBackend.Instance.Frontend.ShowMainScreen()));
        }

        /// <summary>
        /// Always uses the price text. None of the feature or digital-code overrides from
        /// CreateRedeemPresentMessage apply to remote presents.
        /// </summary>
        public static void CreateRedeemRemotePresentMessage(Present present)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.RedeemRemotePresent, I18N.GET_REMOTE_PRESENT(present.GetPrice()), I18N.CONTINUE, () => LpBackend.Instance.OnClickedProceedButtonOnRedeemRemoteMessageBoxOnPresentScreen(present.Id), () => { }, null, present, null, null, null, null, null, I18N.CANCEL));
        }

        /// <summary>
        /// Shows a selector of city names, preselected on the model's current city. Example: cities
        /// A(1), B(2), C(3) with SelectedCityId 3 give index 2, and an unknown id leaves index 0.
        /// When names repeat, both the index and the answer resolve to the first occurrence.
        /// </summary>
        public static void CreateOldSelectCityMessage(string text, List<City> cities, string positiveButtonText, string negativeButtonText, NegativeButtonClick negativeButtonClick)
        {
            List<string> cityNamesList = cities.Select(city => city.Name).ToList();
            City city1 = cities.FirstOrDefault(city => (city.Id == Engine.Instance.Model.SelectedCityId));
            int index = 0;
            if (city1 != null)
                index = cityNamesList.IndexOf(city1.Name);
            ApplicationMessage message = new ApplicationMessage(
                MessageLogicType.SelectCity, text, positiveButtonText, () => { }, negativeButtonClick, null, null,
                null, null, null, null, null, negativeButtonText, null, null, cityNamesList, null, index);
            // The answer is matched back by name to the first city with that name; no match leaves
            // -1, which is passed on as is. Choosing the city that is already selected is ignored
            // only when a non-blank negative label exists. With no negative label, reselecting
            // still notifies the handler.
            message.PositiveButtonCallback = () =>
            {
                string answer = ((IMessageSelectAnswer)message.FrontendMessage).GetSelectorAnswer();
                int selectedCityId = -1;
                foreach (City city in cities.Where(city => city.Name == answer))
                {
                    selectedCityId = city.Id;
                    break;
                }
                if (Engine.Instance.Model.SelectedCityId == selectedCityId
                    && !string.IsNullOrWhiteSpace(negativeButtonText)) return;
                LpBackend.Instance.OnSelectedOnSelectCityMessage(selectedCityId);
            };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// District-based city selector. Both button labels are upper-cased, and negativeButtonText
        /// goes through ToUpper, so it must be non-null. isFirstLaunchMessage is passed into the
        /// constructor. The answer comes from ISmartSelectCityMessage.GetSelectedAnswer.
        /// </summary>
        public static void CreateSelectCityMessage(string text, List<District> districts, string negativeButtonText, NegativeButtonClick negativeButtonClick, bool isFirstLaunchMessage)
        {
            ApplicationMessage message = new ApplicationMessage(MessageLogicType.SelectCity, text, I18N.SELECT.ToUpper(), () => { }, negativeButtonClick, null, null, null,
                                                                null, null, null, districts, negativeButtonText.ToUpper(),
                                                                null, null, null, null, 0, isFirstLaunchMessage);
            message.PositiveButtonCallback = () =>
            {
                string answer = ((ISmartSelectCityMessage)message.FrontendMessage).GetSelectedAnswer();
                int selectedOutletId = -1;
                foreach (District city in districts.Where(city => city.Name == answer))
                {
                    selectedOutletId = city.Id;
                    break;
                }
                // && binds tighter than ||, so the handler is skipped in two cases: when the
                // answer matched nothing (-1), or when it equals SelectedCityId and a non-blank
                // negative label exists. A district id is compared against the model's city id
                // here.
                if (Engine.Instance.Model.SelectedCityId == selectedOutletId
                    && !string.IsNullOrWhiteSpace(negativeButtonText) || selectedOutletId == -1) return;
                LpBackend.Instance.OnSelectedOnSelectCityMessage(selectedOutletId);
            };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Same pattern as CreateOldSelectCityMessage, applied to languages. It preselects
        /// SelectedLanguageId by name and maps the chosen name back to the first matching Language
        /// id.
        /// </summary>
        public static void CreateSelectLanguageMessage(string text, List<Language> languages, string positiveButtonText, string negativeButtonText, NegativeButtonClick negativeButtonClick)
        {
            List<string> languagesList = languages.Select(language => language.Name).ToList();
            Language language1 = languages.FirstOrDefault(city => (city.Id == Engine.Instance.Model.SelectedLanguageId));
            int index = 0;
            if (language1 != null)
                index = languagesList.IndexOf(language1.Name);
            ApplicationMessage message = new ApplicationMessage(
                MessageLogicType.SelectLanguage, text, positiveButtonText, () => { }, negativeButtonClick, null, null, null,
                null, null, null, null, negativeButtonText, null, null, languagesList, null, index);
            message.PositiveButtonCallback = () =>
            {
                string answer = ((IMessageSelectAnswer)message.FrontendMessage).GetSelectorAnswer();
                int selectedLanguageId = -1;
                foreach (Language language in languages.Where(language => language.Name == answer))
                {
                    selectedLanguageId = language.Id;
                    break;
                }
                // Answers that matched nothing (-1) are dropped. Reselecting the current language
                // is dropped only when a non-blank negative label is present.
                if (Engine.Instance.Model.SelectedLanguageId == selectedLanguageId
                    && !string.IsNullOrWhiteSpace(negativeButtonText) || selectedLanguageId == -1) return;
                LpBackend.Instance.OnSelectedOnSelectLanguageMessage(selectedLanguageId);
            };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Only null falls back to WRONG_CODE, because ?? tests for null alone; an empty string is
        /// shown as is. Try again and Cancel each go to their own LpBackend handler.
        /// </summary>
        public static void CreateWrongPromoCodeMessage(string text = null)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.WrongPromoCode,
                                                                            text ?? I18N.WRONG_CODE,
                                                                            I18N.TRY_AGAIN,
                                                                            () => LpBackend.Instance.OnClickedTryAgainButtonOnWrongPromoCodeMessagebox(),
                                                                            () => LpBackend.Instance.OnClickedCancelButtonOnAnyPromoCodeEnteringMessagebox(),
                                                                            null, null, null, null, null, null, null,
                                                                            I18N.CANCEL));
        }

        /// <summary>
        /// Update opens the update URL and then immediately queues this same dialog again, so the
        /// dialog comes back afterwards and only Exit leaves it. The new dialog is queued on press,
        /// not during the build, so the method does not call itself on its own. updateInfo is also
        /// passed into the constructor.
        /// </summary>
        public static void CreateForceUpdateMessage(UpdateInfo updateInfo)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.ForceUpdate,
                                                                            I18N.FORCE_UPDATE,
                                                                            I18N.UPDATE,
                                                                            () =>
                                                                            {
                                                                                LpBackend.Instance.Frontend.OpenUrl(
                                                                                    updateInfo.UpdateUrl, true, false);
                                                                                CreateForceUpdateMessage(updateInfo);
                                                                            },
                                                                            LpBackend.Instance.Frontend.ExitApplication,
                                                                            null, null, null,
                                                                            null, null, null, null, I18N.EXIT,
                                                                            updateInfo));
        }

        /// <summary>
        /// Like the forced version, but Later has an empty callback and Update does not queue the
        /// dialog again.
        /// </summary>
        public static void CreatePoliteUpdateMessage(UpdateInfo updateInfo)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.PoliteUpdate,
                                                                            I18N.POLITE_UPDATE,
                                                                            I18N.UPDATE,
                                                                            () =>
                                                                            {
                                                                                LpBackend.Instance.Frontend.OpenUrl(
                                                                                    updateInfo.UpdateUrl, true, false);
                                                                            }, () => { }, null, null, null,
                                                                            null, null, null, null, I18N.LATER,
                                                                            updateInfo));
        }

        /// <summary>
        /// Offers two fixed choices, DELIVERY and PICKUP. The answer is compared with the same
        /// localized labels; a match sets Menu.Type and opens the order form with the matching
        /// question set and text. Any other answer leaves the menu untouched.
        /// </summary>
        public static void CreateChooseDeliveryFormMessage()
        {
            List<string> deliveryTypes = new List<string>() { I18N.DELIVERY, I18N.PICKUP };
            ApplicationMessage message = new ApplicationMessage(MessageLogicType.SelectDeliveryType,
                                                                I18N.CHOOSE_DELIVERY_OPTION, I18N.OK, () => { }, () => { }, null, null, null, null, null,
                                                                null, null, I18N.CANCEL, null, null, deliveryTypes);
            message.PositiveButtonCallback = () =>
            {
                string selectedAnswer = ((IMessageSelectAnswer)message.FrontendMessage).GetSelectorAnswer();
                if (selectedAnswer == I18N.DELIVERY)
                {
                    Engine.Instance.Model.Menu.Type = Menu.DeliveryType.Delivery;
                    LpBackend.Instance.Frontend.ShowDeliveryOrderFormScreen(
                        Engine.Instance.Model.Menu.DeliveryQuestions, Engine.Instance.Model.Menu.DeliveryFormText);
                }
                else if (selectedAnswer == I18N.PICKUP)
                {
                    Engine.Instance.Model.Menu.Type = Menu.DeliveryType.PickUp;
                    LpBackend.Instance.Frontend.ShowDeliveryOrderFormScreen(
                        Engine.Instance.Model.Menu.PickUpFormQuestions, Engine.Instance.Model.Menu.PickUpFormText);
                }
            };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// The caller's callback runs on OK; Cancel is empty.
        /// </summary>
        public static void CreateConfirmDeliveryOrderMessage(string text, PositiveButtonClick positiveButtonClick)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.ConfirmDeliveryOrder, text,
                                                                            I18N.OK, positiveButtonClick, () => { }, null, null, null,
                                                                            null, null, null, null, I18N.CANCEL));
        }

        /// <summary>
        /// BonusCard.TeaspoonValidate is a method group, so the bonus card object is captured when
        /// the dialog is built. OK validates on that object even if the model's BonusCard is
        /// replaced later.
        /// </summary>
        public static void CreateTeaspoonApplyYourPresentsMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.TeaspoonYourPresents, I18N.TEASPOON_YOUR_PRESENTS, I18N.OK, Engine.Instance.Model.BonusCard.TeaspoonValidate, () => { }, null, null, null,
                                                                            null, null, null, null, I18N.CANCEL));
        }

        /// <summary>
        /// Call dials the tech-support number read at press time. The negative callback is null,
        /// although a CANCEL label is still supplied.
        /// </summary>
        public static void CreatePhoneConfirmationTechsupportMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.PhoneConfirmationTechsupport,
                                       I18N.PHONE_CONFIRMATION_USE_TECHSUPPORT,
                                       I18N.CALL,
                                       () =>
                                       {
                                           LpBackend.Instance.Frontend.MakeCall(
                                               LpBackend.Instance.TechSupportPhoneToCall);
                                       },
                                       null, null, null, null, null, null, null, null, I18N.CANCEL));
        }

        /// <summary>
        /// A single OK button with an empty callback; the negative callback is null.
        /// </summary>
        public static void CreatePhoneConfirmationPhoneExistsMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.PhoneConfirmationPhoneExists,
                                       I18N.PHONE_CONFIRMATION_PHONE_EXISTS,
                                       I18N.OK,
                                       () => { },
                                       null));
        }

        /// <summary>
        /// Queues a message like the Create methods do. RETRY_ENTER_CODE labels the only button,
        /// whose callback is empty.
        /// </summary>
        public static void WrongPhoneConfirmationSmsCode()
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.WrongPhoneConfirmationSmsCode,
                                       I18N.WRONG_CODE,
                                       I18N.RETRY_ENTER_CODE,
                                       () => { }, null));
        }

        /// <summary>
        /// Restore points opens account recovery. Cancel calls
        /// Engine.ContinueLoadingCompletedMethod instead.
        /// </summary>
        public static void CreateAskRestorePointsAtFirstInstallMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.AskRestorePointsAtFirstInstall, I18N.ASK_RESTORE_POINTS_AT_FIRST_LAUNCH, I18N.RESTORE_POINTS, LpBackend.Instance.OnClickedRecoverAccountOnInfoScreen, Engine.ContinueLoadingCompletedMethod, null, null, null, null, null, null, null, I18N.CANCEL));
        }

        #endregion
        #endregion
        #region Districts

        /// <summary>
        /// Returns null for any message whose VisualType is not SmartSelectDistrictMessage.
        /// Otherwise featured districts come first, in District.PriorityComparator order, followed
        /// by the rest sorted by Name. Example: featured F1 and F2 plus plain Zeta and Alpha give
        /// F1 and F2 in comparator order, then Alpha, then Zeta.
        /// </summary>
        public List<District> GetSortedDistricts()
        {
            if (VisualType != MessageVisualType.SmartSelectDistrictMessage) return null;
            List<District> genericDistricts = new List<District>();
            genericDistricts.AddRange(
                Districts.Where(district => !district.IsFeaturedDistrict()));
            // OrderBy is a stable sort, so districts with equal names keep their list order.
            // List.Sort below is not stable, so featured districts that compare equal may change
            // places.
            genericDistricts = genericDistricts.OrderBy(district => district.Name).ToList();
            List<District> featuredDistricts = new List<District>();
            featuredDistricts.AddRange(
                Districts.Where(district => district.IsFeaturedDistrict()));
            featuredDistricts.Sort(District.PriorityComparator);
            List<District> sortedDistricts = new List<District>();
            sortedDistricts.AddRange(featuredDistricts);
            sortedDistricts.AddRange(genericDistricts);
            return sortedDistricts;
        }

        /// <summary>
        /// Search filter for the district selector; returns null for other visual types. Only
        /// spaces are trimmed, and the trimmed text must keep at least one character because
        /// text[0] is read. Results are sorted by Name only, and featured districts are not moved
        /// to the front here.
        /// </summary>
        public List<District> GetSortedDistrictsBySubstring(string text)
        {
            if (VisualType != MessageVisualType.SmartSelectDistrictMessage) return null;
            text = text.Trim(new[] { ' ' });
            List<District> genericDistricts = new List<District>();
            // Builds a title-case form of the query: for example " nORth " becomes "North". The
            // first test matches any capitalization at the very start of the name. The
            // case-sensitive Contains finds names holding this exact form anywhere, such as "Old
            // North".
            string newString = text[0].ToString().ToUpper() + text.Substring(1).ToLower();
            genericDistricts.AddRange(
                Districts.Where(
                    district =>
                    district.Name.ToLower().StartsWith(text.ToLower()) || district.Name.Contains(newString)));
            return genericDistricts.OrderBy(district => district.Name).ToList();
        }

        #endregion

        #region Messages

        /// <summary>
        /// Yes passes the captured card to OnClickedConfirmDeleteBankCard; Cancel is empty.
        /// </summary>
        public static void CreateDeleteBankCardMessage(BankCard card)
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.DeleteBankCard,
                                       I18N.DELETE_THIS_BANK_CARD, I18N.YES,
                                       () => LpBackend.Instance.OnClickedConfirmDeleteBankCard(card),
                                       () => { }, null, null, null, null, null, null, null,
                                       I18N.CANCEL));
        }

        /// <summary>
        /// The text includes the card mask. Continue reads the CVV from the text field at press
        /// time and passes it with the card to OnEnterBadBankCardCVV. The callback is set after
        /// construction so that it can reach message.
        /// </summary>
        public static void CreateNeed3DSMessage(BankCard card)
        {
            ApplicationMessage message = new ApplicationMessage(
                MessageLogicType.Need3DS,
                I18N.ENTER_CVV_FOR_CARD(card.CardMask), I18N.CONTINUE,
                () => { }, () => { },
                null, null, null, null, null, null, null, I18N.CANCEL);
            message.PositiveButtonCallback = () =>
            {
                LpBackend.Instance.OnEnterBadBankCardCVV(((IMessageWithTextField)message.FrontendMessage).GetTextFieldAnswer(), card);
            };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// A single Continue button with an empty callback; the negative callback is null.
        /// </summary>
        public static void CreateCVVHintMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.CVVHint,
                                       I18N.WHERE_IS_CVV_HINT,
                                       I18N.CONTINUE,
                                       () => { },
                                       null));
        }

        /// <summary>
        /// Only QuestionType.Combobox produces a dialog. Any other type leaves message null and
        /// queues nothing. The text is the partner's personal-info intro, a blank line, then the
        /// question.
        /// </summary>
        public static void CreatePersonalQuestionMessage(Question question)
        {
            ApplicationMessage message = null;
            switch (question.Type)
            {
                case QuestionType.Combobox:
                    List<string> questionAnswers =
                        question.Answers.Select(answer => answer.Text).ToList();
                    message = new ApplicationMessage(MessageLogicType.PersonalQuestionCombobox,
                                                     Engine.Instance.Model.PartnerInfo.TextEnterPersonalInfoFirstLaunch + "\n\n" + question.Text,
                                                     I18N.NEXT,
                                                     () => { }, null, null, null, null, null, null,
                                                     null, null, null, null, null,
                                                     questionAnswers);
                    // Maps the chosen text back to the first Answer with that Text, or -1 when
                    // none matches. It stores the result as an EnteredAnswer on the question, then
                    // moves the personal-info flow on with an empty proxy list and false.
                    message.PositiveButtonCallback = () =>
                    {
                        string selectedCity = ((IMessageSelectAnswer)message.FrontendMessage).GetSelectorAnswer();
                        int selectedCityId = -1;
                        foreach (Answer city in question.Answers.Where(cit => cit.Text == selectedCity))
                        {
                            selectedCityId = city.Id;
                            break;
                        }
                        question.EnteredAnswer = new EnteredAnswer(QuestionType.Combobox, question.Id,
                                                                   selectedCityId);
                        LpBackend.Instance.OnClickedNextButtonOnPersonalInfoScreen(new List<BackendLibrary.QuestionProxy.IQuestionProxy>(), false, question);
                    };
                    Engine.Instance.MessageCenter.AddMessage(message);
                    break;
            }
        }

        /// <summary>
        /// The partner's not-found message is a format string that receives phone as its only
        /// argument, {0}. The button label is the empty string and its callback is empty; the
        /// negative callback is null.
        /// </summary>
        public static void CreateExternalRegistrationPhoneNotFoundMessage(string phone)
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.ExternalRegistrationPhoneNotFound,
                                       String.Format(Engine.Instance.Model.PartnerInfo.ExternalIntegration.
                                                         ExternalRegistrationSettings.ExternalAccountNotFoundMessage,
                                                     phone), "",
                                       () => { },
                                       null));
        }

        /// <summary>
        /// Lists only the payment options the menu offers, always in the order app card, cash by
        /// courier, card by courier. Example: offered options {BankCardCourier, BankCardApp} give
        /// [PAYMENT_BANK_CARD_APP, PAYMENT_BANK_CARD_COURIER]. When no option is offered the list
        /// is empty.
        /// </summary>
        public static void CreateSelectDeliveryPaymentTypeMessage(Action successAction)
        {
            List<string> paymentOptionLabels = new List<string>();
            if (Engine.Instance.Model.Menu.PaymentOptions.Contains(Menu.PaymentOptionType.BankCardApp))
            {
                paymentOptionLabels.Add(I18N.PAYMENT_BANK_CARD_APP);
            }
            if (Engine.Instance.Model.Menu.PaymentOptions.Contains(Menu.PaymentOptionType.CacheCourier))
            {
                paymentOptionLabels.Add(I18N.PAYMENT_CACHE_COURIER);
            }
            if (Engine.Instance.Model.Menu.PaymentOptions.Contains(Menu.PaymentOptionType.BankCardCourier))
            {
                paymentOptionLabels.Add(I18N.PAYMENT_BANK_CARD_COURIER);
            }
            ApplicationMessage message = new ApplicationMessage(MessageLogicType.SelectPaymentType,
                                                                I18N.SELECT_DELIVERY_PAYMENT_TYPE, I18N.NEXT, () => { }, () => { }, null, null, null, null,
                                                                null, null, null, I18N.CANCEL, null, null,
                                                                paymentOptionLabels);
            // The chosen label is mapped back to its PaymentOptionType, falling back to Default
            // when nothing matches. The value is stored on the menu before successAction runs, so
            // the action sees it. successAction runs for every answer, including Default.
            message.PositiveButtonCallback = () =>
            {
                string selectedAnswer = ((IMessageSelectAnswer)message.FrontendMessage).GetSelectorAnswer();
                Menu.PaymentOptionType selectedPaymentOption = Menu.PaymentOptionType.Default;
                if (selectedAnswer == I18N.PAYMENT_BANK_CARD_APP)
                {
                    selectedPaymentOption = Menu.PaymentOptionType.BankCardApp;
                }
                else if (selectedAnswer == I18N.PAYMENT_CACHE_COURIER)
                {
                    selectedPaymentOption = Menu.PaymentOptionType.CacheCourier;
                }
                else if (selectedAnswer == I18N.PAYMENT_BANK_CARD_COURIER)
                {
                    selectedPaymentOption = Menu.PaymentOptionType.BankCardCourier;
                }
                Engine.Instance.Model.Menu.SelectedPaymentOption = selectedPaymentOption;
                successAction.Invoke();
            };
            Engine.Instance.MessageCenter.AddMessage(message);
        }

        /// <summary>
        /// Offers the card's payment purposes by text. The chosen text is mapped back to the first
        /// purpose's Id, or -1 when none matches, and then OnSelectMakePaymentType is called with
        /// the card.
        /// </summary>
        public static void CreateSelectPaymentTypeMessage(TorriDor.ModelFolder.Cards.Coupons.MakePaymentCard card)
        {
            List<string> paymentPurposeTexts =
                card.PaymentPurposes.Select(o => o.Text).ToList();
            ApplicationMessage message = new ApplicationMessage(MessageLogicType.SelectPaymentType,
                                                                card.PaymentPurposeText, I18N.NEXT, () => { }, () => { }, null, null, null, null,
                                                                null, null, null, I18N.CANCEL, null, null,
                                                                paymentPurposeTexts);
            message.PositiveButtonCallback = () =>
            {
                string answer = ((IMessageSelectAnswer)message.FrontendMessage).GetSelectorAnswer();
                int selectedPurposeId = -1;
                foreach (TorriDor.ModelFolder.Cards.Coupons.MakePaymentCard.PaymentPurpose purpose in
                    card.PaymentPurposes.Where(paymentPurpose => paymentPurpose.Text == answer))
                {
                    selectedPurposeId = purpose.Id;
                    break;
                }
                LpBackend.Instance.OnSelectMakePaymentType(selectedPurposeId, card);
            };
            Engine.Instance.MessageCenter.AddMessage(message);
        }
        
        /// <summary>
        /// The html goes where other dialogs put plain text, and header goes into its own
        /// constructor argument. The single button runs action through action.Invoke. No negative
        /// callback or label is given.
        /// </summary>
        public static void CreateHtmlMessage(string header, string html, string button, Action action)
        {
            Engine.Instance.MessageCenter.AddMessage(new ApplicationMessage(MessageLogicType.HtmlMessage,
                                                                             html,
                                                                             button, action.Invoke,
                                                                             null, null, null, null, null, null, null, null, null, null, null, null, null, 0, false, null, header));
        }

        /// <summary>
        /// Settings opens the device's autostart manager through the frontend; Cancel is empty.
        /// </summary>
        public static void CreateCheckAsusAutostartManagerMessage()
        {
            Engine.Instance.MessageCenter.AddMessage(
                new ApplicationMessage(MessageLogicType.CheckAsusAutostartManagerSettings,
                                       I18N.ASUS_AUTOSTART_MANAGER_DETECTED_CHECK_SETTINGS,
                                       I18N.SETTINGS,
                                       () => { LpBackend.Instance.Frontend.OpenAsusAutostartManager(); },
                                       () => { }, null, null, null, null, null, null, null, I18N.CANCEL));
        }

        #endregion

        #region Constant and readonly fields and properties

        /// <summary>
        /// Payload fields for specific kinds of dialog. Because they are readonly, only the
        /// constructor or an initializer can set them. The factory methods above fill them through
        /// constructor arguments and read some back inside callbacks, such as PayBySmsCard.
        /// </summary>
        public readonly string DoNotDisturbText;
        public readonly string BeelineUri;
        public readonly Present PresentToRedeem;
        public readonly Present PresentToLeaveValidationScreen;
        private readonly List<Language> Languages;
        /// <summary>
        /// Source list for GetSortedDistricts and GetSortedDistrictsBySubstring, which read it only
        /// when VisualType is SmartSelectDistrictMessage. Both enumerate it directly, so it must be
        /// non-null in that case.
        /// </summary>
        public readonly List<District> Districts;
        public readonly List<string> SelectionList;
        public readonly UpdateInfo UpdateInfo;
        public readonly PayBySmsCard PayBySmsCard;
        public readonly List<string> DeliveryOptions;
        /// <summary>
        /// Starting position of the selector. The city and language factories pass the index of the
        /// currently selected entry, or 0 when there is none.
        /// </summary>
        public readonly int CurrentSelectedIndex;
        public readonly bool IsFirstLaunchMessage;
        public readonly BankCard BankCard;
        public readonly string Header;
        public readonly bool IsFullView;
        /// <summary>
        /// Unlike the fields above, this one is mutable:
        /// CreateLeaveFeedbackAfterBonusCardValidationMessage sets it after the constructor has
        /// run.
        /// </summary>
        public bool NeedToShowOutletsButtonFeedback;

        #endregion
    }

    #endregion
}
