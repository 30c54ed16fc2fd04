/*
 * Handles button presses and screen events from the invite-friend, info, restore-points,
 * phone-confirmation, validation and section screens, and exposes partner data read from
 * Engine.Instance.Model. Most handlers follow one pattern: several record an analytics button
 * press, many refuse with an OK message when the network state is unsuitable, then they either
 * call a Frontend method directly or show a loading indicator and schedule an Engine task that
 * carries the flow on. Shared state touched here includes the _needToAskAboutApp flag,
 * Engine.IsOnValidationScreen, LastObjectId and the model's CurrentFeedbackMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BackendLibrary.UserInterface;

using BackendLibrary.Utils.i18n;


using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;

using BackendLibrary.Frontend;
using BackendLibrary.LogFolder;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.QuestionProxy;
using BackendLibrary.SocialNetworks.Odnoklassniki;
using static BackendLibrary.SocialNetworks.SocialAccount;


namespace BackendLibrary
{
    public partial class LpBackend
    {
        /// <summary>
        /// Picks how to share an invite card on a social network, and the order of checks decides
        /// the route: offline stops first, an installed native app comes next, then the Facebook
        /// prompt, the Odnoklassniki post URL, the ask-about-app prompt, and finally a direct post
        /// or a login. The analytics label is the enum name appended to the text, so Twitter gives
        /// "SOCIAL_BUTTONTwitter".
        /// </summary>
        public void OnClickedSocialNetworkButtonOnInviteFriendScreen(SocialNetworkType type, int cardId)
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InviteFriendSecondScreen, "SOCIAL_BUTTON" + type);

            // Only NoInternetConnection blocks sharing here, while the info-screen handlers below
            // demand NormalConnection, so other non-normal states still go ahead.
            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            // The as cast gives null when the id is unknown or belongs to another card type, and
            // that value is passed on unchanged.
            var card = GetCard(cardId) as InviteFriendCard;

            if (Frontend.IsNativeAppExist(type))
            {
                LpLogger.LOG_I("InviteFriend, post with native app: " + type);
                Frontend.ShowNativePostMessage(type, card);
                return;
            }

            if (SocialNetworkType.Facebook == type)
            {
                // The first callback runs the SocialHelper OK action and the second opens the web
                // sharer in the full browser; the Facebook path returns afterwards whichever one
                // the user picks.
                ApplicationMessage.CreateAskAboutNativeAppAndroidMessage(type, () =>
                {
                    global::Frontend.Helpers.SocialHelper helper = new global::Frontend.Helpers.SocialHelper(type);
                    helper.CallbackToOkButton()();
                }, () =>
                {
                    Frontend.OpenUrl("https://www.facebook.com/sharer/sharer.php?u=" + card.LpLinkWithoutPrefix, true);
                }
                    );

                return;
            }

            if (type == SocialNetworkType.Odnoklassniki)
            {
                // The URL is built from the card without an API login, and the method stops after
                // opening it.
                var url = OdnoklassnikiAuth.PostUriWithoutApi(card);
                Frontend.OpenUrl(url, true);
                return;
            }

            // Twitter always enters this prompt once no native app was found; other networks enter
            // it only while _needToAskAboutApp is still set and IsBlackBerry is false.
            if ((!IsBlackBerry() && _needToAskAboutApp) || (type == SocialNetworkType.Twitter))
            {
                var helper = new global::Frontend.Helpers.SocialHelper(type);
                var ok = new Message.PositiveButtonClick(() =>
                {
                    helper.CallbackToOkButton()();
                    // Если установлен твиттер и было показано окно, которое спрашивает, через твиттер или нет,
                    // то больше спрашивать не будем
                    _needToAskAboutApp = false;
                });

                // For Twitter the negative callback does nothing. For other networks it clears the
                // flag so the prompt is not shown again, then posts with the app's own message
                // when logged in, or starts a login that carries the card.
                ApplicationMessage.CreateAskAboutNativeAppAndroidMessage(type, ok,
                    () =>
                    {
                        if (type == SocialNetworkType.Twitter)
                        {
                            return;
                        }
                        _needToAskAboutApp = false;
                        if (IsLoggedIn(type))
                        {
                            LpLogger.LOG_I("InviteFriend, post with our message: " + type);
                            Frontend.ShowInviteFriendPostMessage(type, card);
                        }
                        else
                        {
                            LpLogger.LOG_I("InviteFriend, preparing to login: " + type);
                            Frontend.SocialNetworkLogin(type, card);
                        }
                    }
                );

                return;
            }

            if (type == SocialNetworkType.Twitter)
            {
                return;
            }

            // Reached once the prompt has already been dismissed, or on devices where IsBlackBerry
            // is true. Logged-in users post at once; everyone else is sent to login with the card.
            if (IsLoggedIn(type))
            {
                LpLogger.LOG_I("InviteFriend, post with our message: " + type);
                Frontend.ShowInviteFriendPostMessage(type, card);
            }
            else
            {
                LpLogger.LOG_I("InviteFriend, preparing to login: " + type);
                Frontend.SocialNetworkLogin(type, card);
            }
        }

        /// <summary>
        /// Sends the invite text by SMS. The logged promo code is an empty string when the model
        /// has none. A missing or non-invite card shows the unavailable message and logs an error
        /// instead of opening the SMS screen.
        /// </summary>
        public void OnClickedSendSmsOnInviteFriendScreen(int cardId)
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InviteFriendSecondScreen,
                I18N.GetKeyByValue(I18N.INVITE_FRIEND_SEND_SMS), 
                new AnalyticsOption(AnalyticsOption.ButtonText, I18N.INVITE_FRIEND_SEND_SMS));

            LpLogger.LOG_I("InviteFriend, preparing to send sms with code: " + InviteFriendPromoCode);

            var card = GetCard(cardId) as InviteFriendCard;
            if (card != null)
            {
                Frontend.OpenSendSmsMessageScreen(card.GetSmsText(), "");
            }
            else
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable,
                        I18N.SORRY_FUNCTION_UNVAILABLE);

                LpLogger.LOG_E("OnClickedSendSmsOnInviteFriendScreen(): InviteFriendcard is null");
            }
        }

        /// <summary>
        /// Asks for a new city, but only on NormalConnection, because the list of cities is
        /// downloaded first.
        /// </summary>
        public void OnClickedChangeCityOnInfoScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InfoScreen,
                I18N.GetKeyByValue(I18N.CHANGE_CITY), new AnalyticsOption(
                    AnalyticsOption.ButtonText, I18N.CHANGE_CITY));

            LpLogger.LOG_I("Change city clicked on InfoScreen. Current cityId: " + Engine.Instance.Model.SelectedCityId);

            if (Engine.NetworkState != NetworkState.NormalConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue,
                    I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            // The indicator stays until the download task calls back, where it is hidden before
            // the prompt, or until the download fails.
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);

            // The callback shows the old selector with Model.Cities when IsOldMulticityFeature is
            // set, and otherwise the newer selector with Model.Districts. Both prompts get empty
            // delegates as their handlers.
            Engine.ScheduleTaskImmediately(
                new DownloadAvailableCitiesTask(false, delegate
            {
                Frontend.HideLoadingIndicator();
                if (Engine.Instance.IsOldMulticityFeature) 
                {
                    ApplicationMessage.CreateOldSelectCityMessage(
                        Engine.Instance.Model.TextToAskCity,
                        Engine.Instance.Model.Cities,
                        I18N.CONTINUE, I18N.CANCEL, delegate { });

                    return;
                }

                ApplicationMessage.CreateSelectCityMessage(
                    Engine.Instance.Model.TextToAskCity,
                    Engine.Instance.Model.Districts,
                    I18N.CANCEL, delegate { }, false);

            }));
        }

        /// <summary>
        /// Works like the city change: it needs NormalConnection, shows the indicator, then
        /// downloads languages before prompting.
        /// </summary>
        public void OnClickedChangeLanguageOnInfoScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InfoScreen,
                I18N.GetKeyByValue(I18N.CHANGE_LANGUAGE), new AnalyticsOption(
                    AnalyticsOption.ButtonText, I18N.CHANGE_LANGUAGE));

            if (Engine.NetworkState != NetworkState.NormalConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue,
                    I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            LpLogger.LOG_I("Change language clicked on InfoScreen. Current languageId: " + Engine.Instance.Model.SelectedLanguageId);
            Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(
                new DownloadAvailableLanguagesTask(false, delegate
                {
                    Frontend.HideLoadingIndicator();
                    // Languages is read inside the callback, so it reflects the model after the
                    // download task has called back, not the model at the time of the press.
                    ApplicationMessage.CreateSelectLanguageMessage(
                        Engine.Instance.Model.TextToAskLanguage,
                        Languages,
                       I18N.OK, I18N.CANCEL, delegate { });

                }));
        }

        public void NavigateFromLoadingScreen()
        {
            EngineUtils.NavigateFromLoadingScreen();
        }

        public void OpenUrl(string url, bool openInFullBrowser, bool isSecured = false, string id = null)
        {
            try
            {
                if (Engine.NetworkState != NetworkState.NormalConnection)
                {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                    return;
                }

                if (String.IsNullOrEmpty(url))
                {
                    return;
                }

                // A payment URL is detected by a substring containing the client's own ClientId as
                // the login value. For client 42, ".../payment/pay?login=42" matches.
                if ((url.Contains("/payment/register?login=" + Engine.Instance.Model.ClientId)
                     || url.Contains("/payment/pay?login=" + Engine.Instance.Model.ClientId)))
                {
                    LpLogger.LOG_I("Best2Pay was detected");

                    // The indicator is shown here and not hidden in this method. The token task is
                    // scheduled immediately, while the SyncTask goes through the ordinary
                    // ScheduleTask.
                    Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                    Engine.ScheduleTaskImmediately(new GetBest2PayTokenTask(url, openInFullBrowser));
                    Engine.ScheduleTask(new SyncTask());
                }
                else if (url.StartsWith("http"))
                {
                    if (url.StartsWith("http://www.facebook.com/") || url.StartsWith("https://www.facebook.com/")
                        || url.StartsWith("http://instagram.com/") || url.StartsWith("https://instagram.com/")
                        || url.StartsWith("http://vk.com/") || url.StartsWith("https://vk.com/")
                        || url.StartsWith("http://twitter.com/") || url.StartsWith("https://twitter.com/"))
                    {
                        Frontend.OpenSocialLink(url, openInFullBrowser, id);
                    }
                    else
                    {
                        Frontend.OpenUrl(url, openInFullBrowser);
                    }
                }
                else
                {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
                    LpLogger.LOG_E("Can't open url whitch is not start with http(s): " + url);
                }
            }
            catch (Exception ex)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                LpLogger.LOG_E("Can't open url: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Adds one unit of the item by passing a count of 1 to ApplyItemCountToCart, then shows
        /// the add/remove control.
        /// </summary>
        public void OnClickedAddToCartButtonOnMenuItemScreen(MenuCard menuItem)
        {
            ApplyItemCountToCart(menuItem.Id, 1);
            Frontend.ShowDeliveryAddRemoveControl();
        }

        /// <summary>
        /// Engine.IsOnValidationScreen stays true until OnValidationScreenClosed resets it, so the
        /// two calls must be paired.
        /// </summary>
        public void OnValidationScreenOpened()
        {
            Engine.IsOnValidationScreen = true;
        }

        /// <summary>
        /// On close, a loyalty card's DigitalCodeForCurrentQrCode is cleared so the code is not
        /// kept after the screen is gone. A Present card may also lead to the rate-the-app prompt.
        /// </summary>
        public void OnValidationScreenClosed(AbstractCard card)
        {
            Engine.IsOnValidationScreen = false;

            if (card is LoyaltyCard)
            {
                (card as LoyaltyCard).DigitalCodeForCurrentQrCode = null;
            }

            if (card is Present)
            {
                AskToRateApplicationOnMarketIfNeeded(card.Id);
            }
        }

        /// <summary>
        /// Both message-showing hooks forward the same message id to the MessageCenter.
        /// </summary>
        public void OnMessageStartShowing(long messageId)
        {
            Engine.Instance.MessageCenter.OnMessageStartShowing(messageId);
        }

        public void OnMessageEndShowing(long messageId)
        {
            Engine.Instance.MessageCenter.OnMessageEndShowing(messageId);
        }

        /// <summary>
        /// For EditPhone, the flag sends the user straight to the tech-support screen. Otherwise
        /// the first EditEmail question in PersonalInfoQuestions offers restore by email, and tech
        /// support is the fallback when there is none. For EditEmail it is always tech support, and
        /// other question types do nothing.
        /// </summary>
        public void OnClickedForgetButtonOnRestorePointsScreen(Question question, bool notRememeberButtonShowsTechsupportScreen)
        {
            switch (question.Type)
            {
                case QuestionType.EditPhone:

                    if (notRememeberButtonShowsTechsupportScreen)
                    {
                        Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
                        return;
                    }

                    // The loop returns on its first match, so it behaves like taking the first
                    // EditEmail question.
                    foreach (Question q in (PersonalInfoQuestions.Where(q => q.Type == QuestionType.EditEmail)))
                    {
                        Frontend.ShowRestoreAccountScreen(q, I18N.MOVE_POINTS_BY_EMAIL);
                        return;
                    }

                    Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
                    break;

                case QuestionType.EditEmail:
                    Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
                    break;
            }
        }

        /// <summary>
        /// A wrong answer is marked on the proxy and answered with an OK message. With a null
        /// questionProxy the else branch runs whatever the answer is.
        /// </summary>
        public void OnClickedContinueButtonOnRestorePointsScreen(IQuestionProxy questionProxy, Question question, string answer)
        {
            if (!question.IsAnswerCorrect(answer) && questionProxy != null)
            {
                questionProxy.HightlightWrongAnswer();
                questionProxy.SetFocusToAnswer();
                ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions,
                        I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);

            }
            else
            {
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
               
                // A phone answer goes as the second RestorePointsTask argument and any other
                // answer as the first; the third argument is false in both cases.
                Engine.ScheduleTaskImmediately(
                    question.Type == QuestionType.EditPhone
                        ? new RestorePointsTask(null, answer, false)
                        : new RestorePointsTask(answer, null, false));

            }
        }

        /// <summary>
        /// Needs a non-blank promo code, which is empty whenever the model holds no code object.
        /// Only then does it log the analytics event with the card id and open the second screen
        /// with the card's QrCodeLink.
        /// </summary>
        public void OnClickedInviteButtonOnInviteFriendFirstcreen(InviteFriendCard card)
        {
            if (String.IsNullOrWhiteSpace(InviteFriendPromoCode))
            {
                LpLogger.LOG_W("No promo-code yet");
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable,
                    I18N.SORRY_FUNCTION_UNVAILABLE);
                return;
            }

            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InviteFriendSecondScreen, "BURGER_KING_SHARE_TO_FRIEND_BUTTON", 
                new AnalyticsOption(AnalyticsOption.CardId, card.Id));

            Frontend.ShowInviteFriendSecondScreen(card, card.QrCodeLink);
        }

        public string InviteFriendPromoCode
        {
            get
            {
                // Returns "" when the model has no promo code, and otherwise the Code value
                // converted with ToString.
                return Engine.Instance.Model.InviteFriendPromoCode == null ? "" : Engine.Instance.Model.InviteFriendPromoCode.Code.ToString();
            }
        }

        public bool IsBlackBerry()
        {
            // True only when OSName contains "blackberry" in any letter case and the Android SDK
            // level is below 23. For example, SdkInt 22 gives true and 23 gives false.
            return PlatformConfiguration.OSName.ToLower().Contains("blackberry") && (int)Android.OS.Build.VERSION.SdkInt < 23;
        }

        /// <summary>
        /// Only spaces are trimmed. A number equal to the bare PhonePrefix, meaning nothing was
        /// typed after it, is rejected, as is one that fails IsPhoneCorrect or contains "]]".
        /// </summary>
        public void OnClickedGetCodeButtonOnPhoneConfirmationScreen(string phoneNumber)
        {
            phoneNumber = phoneNumber.Trim(new[] { ' ' });

            if (phoneNumber == Engine.Instance.Model.PartnerInfo.PhonePrefix || !RegularExpressions.IsPhoneCorrect(phoneNumber) || phoneNumber.Contains("]]"))
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions,
                    I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
            }
            else
            {
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new PhoneConfirmationGetSmsCodeTask(phoneNumber, false));
            }
        }

        /// <summary>
        /// The trimmed code must pass IsNumberCorrect, must not contain "]]", and must be at least
        /// two characters long. For example, "5" is rejected, while "12" is accepted when the
        /// numeric check passes.
        /// </summary>
        public void OnClickedContinueButtonOnPhoneConfirmationCodeScreen(string code)
        {
            code = code.Trim(new[] { ' ' });

            if (!RegularExpressions.IsNumberCorrect(code) || code.Contains("]]") || code.Length < 2)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions,
                    I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
            }
            else
            {
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new PhoneConfirmationFinalTask(code, false));
            }
        }

        /// <summary>
        /// LastObjectId is set before the full section screen opens, and the preview images are
        /// queued at high priority afterwards. An unknown section id is only logged.
        /// </summary>
        public void OnClickedMoreButtonOnMainScreenSectionAndroid(int sectionId)
        {
            Section section = GetSection(sectionId);
            if (section == null)
            {
                LpLogger.LOG_E("On clicked MoreButton on section " + sectionId + " but cant find section in model");
            }
            else
            {
                LastObjectId = sectionId;
                Frontend.ShowMainScreenFullSectionAndroid(section);
                Engine.ScheduleHighPriorityLoadAbstractSectionPreviewImages(section);
            }
        }

        public PosOnMapCard PosOnMapCard
        {
            get
            {
                // Returns the first PosOnMapCard among all cards, or null when there is none,
                // since casting null succeeds.
                return (PosOnMapCard)Engine.Instance.Model.AllCards.FirstOrDefault(card => card is PosOnMapCard);
            }
        }

        public List<Outlet> Outlets
        {
            get
            {
                // Partner outlets take precedence; the map card's outlets are used only when
                // PartnerInfo.Outlets is null. With neither, the list is empty.
                var posOnMapCard = PosOnMapCard;
                return Engine.Instance.Model.PartnerInfo.Outlets ?? (posOnMapCard == null ? new List<Outlet>() : posOnMapCard.Outlets);
            }
        }

        public List<PartnerContact> PartnerContacts
        {
            get
            {
                // Never returns null; a missing contact list becomes a new empty list.
                return Engine.Instance.Model.PartnerInfo.PartnerContacts ?? new List<PartnerContact>();
            }
        }

        public string CurrencyString
        {
            get
            {
                // Fills the format's placeholder with an empty string, so a format of "{0} $"
                // yields " $" with its leading space kept.
                return string.Format(Engine.Instance.Model.PartnerInfo.CurrencyFormat, "");
            }
        }

        /// <summary>
        /// This getter and PartnerSite read PartnerInfo without the null guards ApplicationName
        /// uses, so the model and PartnerInfo must already exist.
        /// </summary>
        public Phone PartnerPhone
        {
            get
            {
                return Engine.Instance.Model.PartnerInfo.PartnerPhone;
            }
        }

        public Site PartnerSite
        {
            get
            {
                return Engine.Instance.Model.PartnerInfo.PartnerSite;
            }
        }
        
        public string ApplicationName
        {
            get
            {
                // Returns "" rather than null when the model, the partner info or the name is
                // missing.
                if (Engine.Instance.Model == null || Engine.Instance.Model.PartnerInfo == null)
                {
                    return "";
                }

                return Engine.Instance.Model.PartnerInfo.ApplicationName ?? "";
            }
        }

        public void OnClickedInviteFriendOnNavigationDrawer()
        {
            // Opens only the first InviteFriendCard through the main-screen click handler. When
            // there is no such card, nothing happens.
            foreach (InviteFriendCard card in Engine.Instance.Model.AllCards.OfType<InviteFriendCard>())
            {
                OnClickedCardOnMainScreen(card.Id);
                break;
            }
        }

        public void OnClickedLateButtonOnFeedbackMessage(int currentRating, int ccid, FeedbackType type, string text, int orderId, int selectedOutletId)
        {
            // Stores a FeedbackMessage built from the ids, type and text as the current one, then
            // refreshes the main screen with false.
            Engine.Instance.Model.CurrentFeedbackMessage = new FeedbackMessage(0, ccid, type, text, orderId, selectedOutletId);
            Frontend.UpdateMainScreen(false);
        }

        /// <summary>
        /// Returns an empty list when the model or its sorted sections are null. An unknown section
        /// id also navigates back to the main screen before returning an empty list.
        /// </summary>
        public List<IMainScreenElement> GetFullSectionScreenCards(int sectionId)
        {
            if (Engine.Instance.Model == null || Engine.Instance.Model.SortedSections == null)
            {
                return new List<IMainScreenElement>();
            }

            var section = Engine.Instance.Model.SortedSections.FirstOrDefault(s => s.Id == sectionId);
            if (section == null)
            {
                Frontend.ShowMainScreen();
                return new List<IMainScreenElement>();
            }

            var list = new List<IMainScreenElement>();

            // The section itself is added as a header element only while the section-name feature
            // is off. With the feature off, a description "Hot" and three cards, the list holds
            // five elements in the order header, description, then cards.
            if (!IsFeatureActive("show-section-names-on-navigation-bar"))
            {
                list.Add(section);
            }

            if (!string.IsNullOrWhiteSpace(section.Description))
            {
                list.Add(new SimpleTextElement(section.Description));
            }

            list.AddRange(section.Cards.Cast<IMainScreenElement>());

            return list;
        }
    }
}
