/*
 * Routes taps on many kinds of main-screen cards to the matching frontend screen, confirmation
 * message or background Engine task. It also holds the helper checks those flows need: answer
 * validation, parsing of entered sums, offline age, timing of the rate prompt, Luhn digits,
 * delivery checkout and push arrival. Every member is static and works through the shared
 * singletons LpBackend.Instance and Engine.Instance.Model, so results depend on feature flags,
 * network state and model fields set elsewhere. A typical handler logs the card, runs guard checks
 * that return early with an ApplicationMessage or a log entry, and only then opens a screen or
 * schedules a task. Some handlers also write shared state, such as LpBackend.LastObjectId or the
 * model's shown and hidden card lists. CheckBonusCardEnteredSum and
 * CheckPayWithPointsCardEnteredSum take the raw text of an amount, parse it against the card's
 * multiplier and limits, and then either validate or show the allowed range.
 */
using BackendLibrary.Backend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.QuestionProxy;
using BackendLibrary.Utils.i18n;
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.LogFolder;
using TorriDor.EngineFolder.TasksFolder;
using TorriDor.ModelFolder.Internal;
using TorriDor.ModelFolder.Cards.Coupons;
using ZendaRia.Frontend.Helpers;
using Frontend;
using BackendLibrary.CacheFolder;

namespace BackendLibrary
{
    public static class LpBackendUtils
    {
        #region method groups "OnClicked%Card%OnMainScreen"

        /// <summary>
        /// Thin wrapper so the handlers read feature flags by string name from the LpBackend
        /// singleton.
        /// </summary>
        private static bool IsFeatureActive(string feature)
        {
            return LpBackend.Instance.IsFeatureActive(feature);
        }

        /// Поведение в зависимости от фич:
        /// remote-validation: покажем сообщение с текстом и номером и завершим
        /// иначе проверяем наличие multiply и при необходимости переходим на экран ввода суммы
        public static void OnClickedBonusCardOnMainScreen(BonusCard bonusCard)
        {
            LpLogger.LOG_I("BonusCard clicked on main screen: " + bonusCard);

            // The remote-validation flag is checked before anything else, so with it on the card's
            // validation codes are never looked at. TextToShowOnValidationScreen is used as a
            // format string whose {0} receives LpBackend.Instance.PublicId.
            if (IsFeatureActive("remote-validation"))
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.BonusCardRemoteValidation, String.Format(bonusCard.TextToShowOnValidationScreen, LpBackend.Instance.PublicId));
                return;
            }

            // Without validation codes none of the validation branches run, and the user sees the
            // all-codes-failed message instead.
            if (bonusCard.HasValidationCodes())
            {
                if (IsFeatureActive("teaspoon-integration"))
                {
                    // With the teaspoon integration, a non-zero count of multicode presents sends
                    // the user to the cart screen; only a count of exactly zero validates this
                    // card directly.
                    int multicodePresentsCount = LpBackend.Instance.GetMulticodePresentsCount();
                    if (multicodePresentsCount != 0)
                    {
                        LpBackend.Instance.Frontend.ShowMulticodeCartScreen();
                    }
                    else
                    {
                        bonusCard.TeaspoonValidate();
                    }
                }
                else
                {
                    // The no-sum-enter flag skips the amount screen and validates at once with a
                    // fixed PurchaseAmount(0, 1).
                    if (IsFeatureActive("no-sum-enter-on-bc"))
                    {
                        bonusCard.Validate(new PurchaseAmount(0, 1));
                        return;
                    }
                    // A multiplier of 1 still opens the sum screen but passes needToEnter as
                    // false; any other multiplier, such as 100, asks for an amount.
                    bool needToEnter = !bonusCard.Multiplier.Equals(1);
                    LpBackend.Instance.Frontend.ShowSumInputScreen(needToEnter, I18N.BONUSCARD_SELECT_PRICE, bonusCard);
                }
            }
            else
            {
                LpLogger.LOG_W("No validation codes for bonus card");
                ApplicationMessage.CreateOkMessage(MessageLogicType.AllValidationCodesFailedUp, I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);
            }
        }

        public static void OnClickedDiscountCardOnMainScreen(DiscountCard discountCard)
        {
            LpLogger.LOG_I("DiscountCard clicked on main screen: " + discountCard);

            // Discount cards have no guards here; validation is left entirely to the card.
            discountCard.Validate();
        }

        /// Поведение аналогично обычной бонусной карте
        public static void OnClickedPayWithPointsCardOnMainScreen(PayWithPointsCard payWithPointsCard)
        {
            LpLogger.LOG_I("PayWithPointsCard clicked on main screen: " + payWithPointsCard);

            // The checks run in a fixed order: validation codes, then a positive points balance,
            // then offline age. A user who fails several of them only sees the first failing
            // message.
            if (!payWithPointsCard.HasValidationCodes())
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.AllValidationCodesFailedUp, I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);
                return;
            }

            if (Engine.Instance.Model.GetPointsAmount() <= 0)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.NoAnyPointsToPay, I18N.NO_ANY_POINTS_TO_PAY);
                return;
            }
            if (IsOfflineTooLong())
            {
                LpBackend.Instance.ShowOfflineTooLongMessage();
                return;
            }

            // LastObjectId is recorded before the screen opens, so code reading it while the pay
            // screen is shown gets this card's id.
            LpBackend.LastObjectId = payWithPointsCard.Id;
            LpBackend.Instance.Frontend.ShowPayWithPointsCardScreen(payWithPointsCard);
        }

        /// Показываем подарок
        public static void OnClickedPresentOnMainScreen(Present present)
        {
            LpLogger.LOG_I("Present clicked on main screen: " + present);

            // The present screen opens whatever the offline age; the popup is only layered on top
            // when IsOfflineTooLong holds.
            LpBackend.Instance.Frontend.ShowPresentScreen(present);

            if (IsOfflineTooLong())
            {
                LpBackend.Instance.Frontend.ShowPopup(I18N.FAILED_UP_ALL_TEN_VALIDATION_CODES);
            }
        }

        /// Offer
        public static void OnClickedOfferOnMainScreen(Offer offer)
        {
            LpLogger.LOG_I("Offer clicked on main screen: " + offer);

            LpBackend.Instance.Frontend.ShowOfferScreen(offer);
        }

        /// No touch-tones if only one button has non-empty phone number -- directly call to it
        public static void OnClickedMakeCallCardOnMainScreen(MakeCallCard makeCallCard)
        {
            LpLogger.LOG_I("MakeCallCard clicked on main screen: " + makeCallCard);

            // Buttons.Count picks the path. Zero only logs. One dials its ActionText directly
            // without the card screen. Two or more open the chooser screen without checking the
            // individual numbers.
            if (makeCallCard.Buttons.Count == 0)
            {
                LpLogger.LOG_E("MakeCallCard has no phones. Id: " + makeCallCard.Id);
            }
            else if (makeCallCard.Buttons.Count == 1)
            {
                // A single button with a null or empty ActionText is treated like having no
                // phones, so the tap only produces an error log.
                if (String.IsNullOrEmpty(makeCallCard.Buttons[0].ActionText))
                {
                    LpLogger.LOG_E("MakeCallCard has no phones. Id: " + makeCallCard.Id);
                }
                else
                {
                    LpBackend.Instance.Frontend.MakeCall(makeCallCard.Buttons[0].ActionText);
                }
            }
            else
            {
                LpBackend.Instance.Frontend.ShowMakeCallCardScreen(makeCallCard);
            }
        }

        /// No touch-tones if only one button has non-empty URL -- directly open URL
        public static void OnClickedOpenUrlCardOnMainScreen(OpenUrlCard openUrlCard)
        {
            LpLogger.LOG_I("OpenUrlCard clicked on main screen: " + openUrlCard);

            // The network check comes first, so offline taps never reach button inspection or the
            // missing-URL log.
            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            if (openUrlCard.Buttons.Count == 0)
            {
                LpLogger.LOG_E("OpenUrlCard has no urls. Id: " + openUrlCard.Id);
            }
            else if (openUrlCard.Buttons.Count == 1)
            {
                if (String.IsNullOrEmpty(openUrlCard.Buttons[0].ActionText.Replace("http://", "")))
                {
                    LpLogger.LOG_E("OpenUrlCard has no urls. Id: " + openUrlCard.Id);
                }
                else
                {
                    // With no secure token type the URL opens at once, or through the trigger
                    // screen for trigger cards. The button's GroupId is passed only on this direct
                    // path.
                    if (String.IsNullOrEmpty(openUrlCard.SecureTokenType))
                    {
                        if (openUrlCard.IsTriggerCard())
                        {
                            LpBackend.Instance.Frontend.ShowTriggerOpenUrlCardScreen(openUrlCard);
                            return;
                        }

                        LpBackend.Instance.OpenUrl(openUrlCard.Buttons[0].ActionText, openUrlCard.OpenInFullBrowser, false, openUrlCard.Buttons[0].GroupId);
                    }
                    else
                    {
                        // With a token type, the loading indicator is shown and the URL goes to
                        // OpenUrlWithTokenTask together with the token type and the full-browser
                        // flag.
                        LpBackend.Instance.Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                        Engine.ScheduleTaskImmediately(new OpenUrlWithTokenTask(openUrlCard.SecureTokenType, openUrlCard.Buttons[0].ActionText, openUrlCard.OpenInFullBrowser));
                        return;
                    }
                }
            }
            else
            {
                // With several buttons, the card screen lists them instead of opening one.
                LpBackend.Instance.Frontend.ShowOpenUrlCardScreen(openUrlCard);
            }
        }

        /// Invite friend
        public static void OnClickedInviteFriendCardOnMainScreen(InviteFriendCard inviteFriendCard)
        {
            LpLogger.LOG_I("InviteFriendCard clicked on main screen: " + inviteFriendCard);

            // An expired promo code is dropped first. ExpirationTimestamp is compared in
            // milliseconds against the server-adjusted UTC now, and an equal value counts as
            // expired.
            if (Engine.Instance.Model.InviteFriendPromoCode != null && Engine.Instance.Model.InviteFriendPromoCode.ExpirationTimestamp <= LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow))
            {
                LpLogger.LOG_I("Promo code: " + Engine.Instance.Model.InviteFriendPromoCode.Code + " for invite friend has expired");
                Engine.Instance.Model.InviteFriendPromoCode = null;
            }

            // Because an expired code was just cleared, the offline block applies only when no
            // still-valid code is cached; with one, the invite screen opens even without a
            // connection.
            if (Engine.NetworkState == NetworkState.NoInternetConnection && Engine.Instance.Model.InviteFriendPromoCode == null)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            LpBackend.Instance.Frontend.ShowInviteFriendFirstScreen(inviteFriendCard);
        }

        public static void OnClickedFollowGroupFacebookCardOnMainScreen(FollowGroupFacebookCard followGroupFacebook)
        {
            LpLogger.LOG_I("FollowGroupFacebook clicked on main screen: " + followGroupFacebook);

            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            LpBackend.Instance.Frontend.ShowLikeFacebookScreen(followGroupFacebook);
            // The card is stored on LpBackend after its screen is requested, so
            // CurrentLikedFacebookCard holds the last such card opened while online.
            LpBackend.Instance.CurrentLikedFacebookCard = followGroupFacebook;
        }

        public static void OnClickedFollowInstagramCardOnMainScreen(FollowInstagramCard followInstagramCard)
        {
            LpLogger.LOG_I("FollowInstagramCard clicked on main screen: " + followInstagramCard);

            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            // Unlike the Facebook handler, this one moves the card from the model's shown list to
            // the hidden list and re-sorts the sections after opening its screen.
            LpBackend.Instance.Frontend.UpdateMainScreen(false);
            LpBackend.Instance.Frontend.ShowFollowInstagramScreen(followInstagramCard);
            Engine.Instance.Model.MoveCardFromShownToHidden(followInstagramCard);
            Engine.Instance.Model.SortSections();
        }

        public static void OnClickedFollowGroupVkontakteCardOnMainScreen(FollowGroupVkontakteCard followGroupVkontakteCard)
        {
            LpLogger.LOG_I("FollowGroupVkontakte clicked on main screen: " + followGroupVkontakteCard);

            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            // Same sequence as the Instagram handler: the main-screen update call, then the card
            // screen, then the move to hidden, then the re-sort.
            LpBackend.Instance.Frontend.UpdateMainScreen(false);
            LpBackend.Instance.Frontend.ShowFollowGroupVkontakteScreen(followGroupVkontakteCard);
            Engine.Instance.Model.MoveCardFromShownToHidden(followGroupVkontakteCard);
            Engine.Instance.Model.SortSections();
        }

        public static void OnClickedPosOnMapCardOnMainScreen(PosOnMapCard posOnMapCard)
        {
            LpLogger.LOG_I("PosOnMapCard clicked on main screen: " + posOnMapCard);

            LpBackend.Instance.Frontend.ShowPosOnMapCardScreen(posOnMapCard);
        }

        public static void OnClickedEnterPromoCodeCardOnMainScreen(EnterPromoCodeCard enterPromoCodeCard)
        {
            LpLogger.LOG_I("EnterPromoCodeCard clicked on main screen: " + enterPromoCodeCard);

            // Offline, the tap is blocked only when EnteredPromoCode differs from -1; with -1 the
            // ask dialog opens even without a connection.
            if (Engine.NetworkState == NetworkState.NoInternetConnection && Engine.Instance.Model.EnteredPromoCode != -1)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            // The completion callback is empty, so nothing here runs after the dialog closes.
            ApplicationMessage.CreateAskPromoCodeMessage(enterPromoCodeCard.TextToAskPromoCode, () => { });
        }

        public static void OnClickedAddReviewTripadvisorCardOnMainScreen(AddReviewTripadvisorCard tripadvisorCard)
        {
            LpLogger.LOG_I("AddReviewTripadvisorCard clicked on main screen: " + tripadvisorCard);

            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }
            LpBackend.Instance.Frontend.ShowFollowTripadvisorScreen(tripadvisorCard);
        }

        public static void OnClickedMenuCardOnMainScreen(ShowMenuCard showMenuCard)
        {
            LpLogger.LOG_I("MenuCard clicked on main screen: " + showMenuCard);

            // A menu card with a null menu only logs a warning; no message reaches the user.
            if (Engine.Instance.Model.Menu == null)
            {
                LpLogger.LOG_W("Menu card is on screen, but menu is null");
                return;
            }

            // Categories are copied into a new list, so the count checks and index reads below all
            // use one snapshot of SortedCategories.
            List<MenuCategory> menuCategories = new List<MenuCategory>(Engine.Instance.Model.Menu.SortedCategories);

            if (menuCategories.Count == 0)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
            }
            else if (menuCategories.Count == 1)
            {
                // With exactly one category the menu overview is skipped: that category's preview
                // images are queued, its id becomes LastObjectId, and its delivery category screen
                // opens directly.
                Engine.ScheduleLoadMenuCardsPreviewImages(menuCategories[0]);
                LpBackend.LastObjectId = menuCategories[0].Id;
                LpBackend.Instance.Frontend.ShowDeliveryCategoryScreen(menuCategories[0]);
            }
            else
            {
                Engine.ScheduleHighPriorityLoadMenuCategoriesImages();
                // With two or more categories the delivery-or-menu overview screen opens.
                LpBackend.Instance.Frontend.ShowDeliveryOrMenuScreen();
            }
            // Category images are queued after whichever branch ran, including the empty and
            // single-category ones.
            Engine.ScheduleHighPriorityLoadMenuCategoriesImages();
        }

        /// Gift certificate
        public static void OnClickedShowGiftCertificatesCardOnMainScreen()
        {
            // Null and empty certificate lists are handled alike: a warning log and no screen.
            if (Engine.Instance.Model.GiftCertificateImages == null || Engine.Instance.Model.GiftCertificateImages.Count == 0)
            {
                LpLogger.LOG_W("ShowGiftCertificatesCard is on screen, but no certificates were found");
                return;
            }

            Engine.ScheduleHighPriorityLoadGiftCertificateImages();
            LpBackend.Instance.Frontend.ShowGiftCertificateImagesScreen();
        }

        public static void OnClickedPayBySmsCardOnMainScreen(PayBySmsCard payBySmsCard)
        {
            LpLogger.LOG_I("PayBySmsCard clicked on main screen: " + payBySmsCard);

            LpBackend.Instance.Frontend.ShowPayBySmsCardScreen(payBySmsCard);
        }

        public static void OnClickedShowQRCodeCardCardOnMainScreen(ShowQRCodeCard showQrCodeCard)
        {
            LpLogger.LOG_I("ShowQRCodeCard clicked on main screen: " + showQrCodeCard);

            // The validation screen receives the card's text and QR string as separate arguments,
            // plus the card itself.
            LpBackend.Instance.Frontend.ShowQRCodeCardValidationScreen(showQrCodeCard.Text, showQrCodeCard.QRCodeString, showQrCodeCard);
        }

        public static void OnClickedFormCardOnMainScreen(FormCard card)
        {
            LpLogger.LOG_I("FormCard clicked on main screen: " + card);

            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }
            LpBackend.Instance.Frontend.ShowFormCardScreen(card);
        }

        #endregion

        #region Other methods

        public static bool IsOfflineTooLong()
        {
            // Offline age is the server-adjusted now minus the last server sync timestamp, both in
            // milliseconds. It is compared with 2*7*24*60*60*1000 = 1,209,600,000 ms, which is 14
            // days and fits in int. Because the comparison is strict, exactly 14 days does not
            // count.
            return LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - Engine.Instance.Model.LastSyncTimestampServer > (2 * 7 * 24 * 60 * 60 * 1000);
        }

        public static bool IsAnswerCorrect(EnteredAnswer enteredAnswer, List<Question> questions)
        {
            // Questions missing from the list and text-only questions pass at once, since there is
            // nothing to check.
            Question question = Question.GetQuestion(enteredAnswer.QuestionId, questions);

            if (question == null)
            {
                return true;
            }

            if (question.Type == QuestionType.TextOnly)
            {
                return true;
            }

            // Any answer whose text contains "]]" is rejected before trimming or type checks.
            string answer = enteredAnswer.ToString();
            if (answer.Contains("]]"))
            {
                return false;
            }

            // Only spaces are trimmed, not tabs or newlines. A string Value is also trimmed in
            // place, so this check changes the caller's EnteredAnswer.
            answer = answer.Trim(' ');
            if (enteredAnswer.Value is string)
            {
                enteredAnswer.Value = (enteredAnswer.Value as string).Trim(' ');
            }

            // Empty answers pass only for questions that are not required.
            if (String.IsNullOrEmpty(enteredAnswer.ToString()))
            {
                return !question.Required;
            }

            // For a phone question, text equal to the trimmed PhonePrefix alone counts as empty.
            // For example, prefix "+7 " and answer "+7" pass when the question is optional and
            // fail when it is required.
            if (enteredAnswer.ToString() == LpBackend.Instance.PhonePrefix.Trim(' ') && question.Type == QuestionType.EditPhone)
            {
                return !question.Required;
            }

            // The format rule is chosen by the answer's own Type, not by question.Type. Text,
            // multi-line and password answers share one text rule, and types with no case are
            // accepted.
            switch (enteredAnswer.Type)
            {
                case QuestionType.EditEmail:
                    return RegularExpressions.IsEmailCorrect(answer);
                case QuestionType.EditNumber:
                    return RegularExpressions.IsNumberCorrect(answer);
                case QuestionType.EditPhone:
                    return RegularExpressions.IsPhoneCorrect(answer);
                case QuestionType.EditText:
                case QuestionType.MutliLineEditText:
                    return RegularExpressions.IsTextCorrect(answer);
                case QuestionType.Password:
                    return RegularExpressions.IsTextCorrect(answer);
                case QuestionType.Date:
                    return RegularExpressions.IsDateCorrect(answer);
                case QuestionType.Time:
                    return RegularExpressions.IsTimeCorrect(answer);
                default:
                    return true;
            }
        }


        /// <summary>
        /// Applies the same "]]" rejection and space trim as IsAnswerCorrect to a raw string, with
        /// no question or required-flag handling. A null argument throws on Contains.
        /// </summary>
        public static bool IsEmailCorrect(string enteredAnswerText)
        {
            if (enteredAnswerText.Contains("]]"))
            {
                return false;
            }

            enteredAnswerText = enteredAnswerText.Trim(' ');

            return RegularExpressions.IsEmailCorrect(enteredAnswerText);
        }

        public static bool IsFeedbackCommentAdequate(string text)
        {
            // Null or empty text is never adequate.
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }

            // The counter counts digits, the listed punctuation, spaces and newlines. The text
            // passes only when fewer than 70% of its characters are in that set. For example,
            // "12345 ok" has 6 of 8 counted, which is 0.75, so it fails; "Good food 1" has 3 of
            // 11, about 0.27, so it passes.
            int digitSymbolsCount = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text.ToCharArray()[i];
                if ("1234567890.,№;%:?*-=[]{}()!@#$%$^&*/\\‘`\"” \n".Contains(c))
                {
                    digitSymbolsCount++;
                }
            }

            return ((double)digitSymbolsCount / text.Length) < 0.7;
        }

        public static bool CheckAllAnswersCorrect(List<IQuestionProxy> questionProxies, List<Question> questions)
        {
            // Every proxy is checked with no early exit, so each wrong answer is highlighted, not
            // only the first. A null answer counts as wrong but is not logged.
            bool allAnswersOk = true;

            foreach (IQuestionProxy questionProxy in questionProxies)
            {
                EnteredAnswer enteredAnswer = questionProxy.GetAnswer();
                if (enteredAnswer == null || !IsAnswerCorrect(enteredAnswer, questions))
                {
                    if (enteredAnswer != null)
                    {
                        LpLogger.LOG_W("Detected incorret answer: (" + enteredAnswer + ") for question: " + enteredAnswer.QuestionId);
                    }
                    questionProxy.HightlightWrongAnswer();
                    allAnswersOk = false;
                }
            }

            return allAnswersOk;
        }

        public static IQuestionProxy GetFirstIncorrectAnswer(List<IQuestionProxy> questionProxies, List<Question> questions)
        {
            // Unlike CheckAllAnswersCorrect, this highlights nothing and stops at the first proxy
            // whose answer is null or fails IsAnswerCorrect. It returns null when every answer
            // passes. Because the query is lazy, proxies after the first failure are never asked
            // for answers.
            return questionProxies
                .Select(questionProxy => new { questionProxy, enteredAnswer = questionProxy.GetAnswer() })
                .Where(a => a.enteredAnswer == null || !IsAnswerCorrect(a.enteredAnswer, questions))
                .Select(a => a.questionProxy).FirstOrDefault();
        }

        /// Save entered answers for user data and show main screen
        public static void SavePersonalInfoAndShowMainScreen(List<EnteredAnswer> enteredAnswers, bool canGoBack)
        {
            // Answers are applied to the model, stamped with a local LpDateTime.Now edit time and
            // flagged before the save is scheduled, so the saved model includes them.
            Model.ApplyEnteredAnswers(enteredAnswers);
            Engine.Instance.Model.UserDataLastEditTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            Engine.Instance.Model.SetCorrectUserDataFlags();

            Engine.ScheduleSaveModelImmediately();

            // On first-launch entry (no back navigation and the flag on), the main screen waits
            // for SendUserDataTask. Its callback hides the loading indicator, opens the main
            // screen and starts an uber sync.
            if (!canGoBack && LpBackend.Instance.IsFeatureActive("enter-personal-info-at-first-launch"))
            {
                Engine.ScheduleTaskImmediately(new SendUserDataTask(() =>
                    {
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        LpBackend.Instance.Frontend.ShowMainScreen();
                        Engine.ScheduleUberSync();
                    }
                ));

                LpBackend.Instance.Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            }
            else
            {
                // Otherwise the main screen opens at once and the upload runs behind it, followed
                // by a SyncTask(false) when the upload completes.
                LpBackend.Instance.Frontend.ShowMainScreen();

                Engine.ScheduleTaskImmediately(new SendUserDataTask(() =>
                    {
                        Engine.ScheduleTaskImmediately(new SyncTask(false));
                    }
                ));
            }
        }

        /// Save entered answers for form card and refresh data
        public static void SaveEnteredAnswersForFormCard(FormCard card, List<EnteredAnswer> enteredAnswers)
        {
            // Each form question is reset to null and then gets the first entered answer with a
            // matching QuestionId. Questions with no match stay null, and later answers with the
            // same id are ignored.
            foreach (Question question in card.FormQuestions)
            {
                question.EnteredAnswer = null;
                foreach (EnteredAnswer enteredAnswer in enteredAnswers.Where(enteredAnswer => enteredAnswer.QuestionId == question.Id))
                {
                    question.EnteredAnswer = enteredAnswer;
                    break;
                }
            }

            // The same answers are also applied to the model, and then a save and an uber sync are
            // scheduled.
            Model.ApplyEnteredAnswers(enteredAnswers);

            Engine.ScheduleSaveModelImmediately();
            Engine.ScheduleUberSync();
        }

        public static void CheckBonusCardEnteredSum(string enteredSum, BonusCard bonusCard)
        {
            try
            {
                // Every failure ends in the same wrong-price message showing the card's min and
                // max. That includes an empty string, an out-of-range sum and any exception from
                // parsing or Validate.
                if (String.IsNullOrEmpty(enteredSum))
                {
                    throw new ArgumentException("BonusCard sum is null or empty");
                }

                // For multipliers other than 100, the text is cut right after the first '.' and
                // then after the first ',', keeping the separator: "12.50" becomes "12." and "7,9"
                // becomes "7,". With multiplier 100 the fraction is kept for PurchaseAmount to
                // parse.
                if (enteredSum.Contains(".") && bonusCard.Multiplier != 100)
                {
                    enteredSum = enteredSum.Substring(0, enteredSum.IndexOf(".") + 1);
                }
                if (enteredSum.Contains(",") && bonusCard.Multiplier != 100)
                {
                    enteredSum = enteredSum.Substring(0, enteredSum.IndexOf(",") + 1);
                }

                PurchaseAmount purchaseAmount = new PurchaseAmount(enteredSum, bonusCard.Multiplier);
                // The parsed amount must pass the card's own range check before Validate is
                // called.
                if (!bonusCard.IsCorrectBonusCardSum(purchaseAmount))
                {
                    throw new ArgumentException("BonusCard is out of range");
                }

                bonusCard.Validate(purchaseAmount);
            }
            catch (ArgumentException)
            {
                LpLogger.LOG_W("Invalid BonusCard sum: " + enteredSum);
                // Both limits are formatted through IncreaseCurrencyRanc with the card's
                // multiplier, the same way in both catch blocks.
                string minStr = PurchaseAmount.IncreaseCurrencyRanc(bonusCard.PurchaseMin, bonusCard.Multiplier);
                string maxStr = PurchaseAmount.IncreaseCurrencyRanc(bonusCard.PurchaseMax, bonusCard.Multiplier);
                ApplicationMessage.CreateOkMessage(MessageLogicType.ValidationWrongPriceEntered, I18N.WRONG_PRICE(minStr, maxStr));
            }
            catch (Exception)
            {
                LpLogger.LOG_W("Invalid BonusCard sum: " + enteredSum);
                string minStr = PurchaseAmount.IncreaseCurrencyRanc(bonusCard.PurchaseMin, bonusCard.Multiplier);
                string maxStr = PurchaseAmount.IncreaseCurrencyRanc(bonusCard.PurchaseMax, bonusCard.Multiplier);
                ApplicationMessage.CreateOkMessage(MessageLogicType.ValidationWrongPriceEntered, I18N.WRONG_PRICE(minStr, maxStr));
            }
        }

        public static void CheckPayWithPointsCardEnteredSum(string enteredSum, PayWithPointsCard payWithPointsCard)
        {
            try
            {
                // Only ArgumentException is caught here, so other exceptions from PurchaseAmount
                // or the message calls reach the caller.
                PurchaseAmount purchaseAmount = new PurchaseAmount(enteredSum, payWithPointsCard.Multiplier);
                // The points limit is checked first and has its own not-enough-points message;
                // only amounts within AmountLimit reach the min/max check.
                if (purchaseAmount.Amount > payWithPointsCard.AmountLimit)
                {
                    LpLogger.LOG_W("Entered more amount than can pay with points");
                    ApplicationMessage.CreateOkMessage(MessageLogicType.NotEnoughPointsToPay, I18N.NOT_ENOUTH_POINTS_TO_PAY);
                    return;
                }

                if (purchaseAmount.Amount <= 0 ||
                    purchaseAmount.Amount < payWithPointsCard.PurchaseMin ||
                    purchaseAmount.Amount > payWithPointsCard.PurchaseMax)
                {
                    LpLogger.LOG_W("Entered incorrect amount: " + purchaseAmount);

                    string minStr = PurchaseAmount.IncreaseCurrencyRanc(payWithPointsCard.PurchaseMin, payWithPointsCard.Multiplier);
                    // The maximum shown is the smaller of PurchaseMax and AmountLimit; for
                    // example, PurchaseMax 5000 with AmountLimit 3000 shows 3000 before
                    // formatting.
                    string maxStr = PurchaseAmount.IncreaseCurrencyRanc(Math.Min(payWithPointsCard.PurchaseMax, payWithPointsCard.AmountLimit), payWithPointsCard.Multiplier);

                    ApplicationMessage.CreateOkMessage(MessageLogicType.ValidationWrongPriceEntered, I18N.WRONG_PRICE(minStr, maxStr));
                }
                else
                {
                    // The points cost is shown for confirmation. Validate runs only when the user
                    // proceeds, using the amount captured by the closure.
                    ApplicationMessage.CreateProceedPayWithPointsMessage(string.Format(I18N.GET_PRESENT(payWithPointsCard.PointsToSpend(purchaseAmount.Amount))),
                        () =>
                        {
                            payWithPointsCard.Validate(purchaseAmount);
                        }
                    );
                }
            }
            catch (ArgumentException)
            {
                LpLogger.LOG_W("Error parsing amount in pay-with-points: " + enteredSum);
                ApplicationMessage.CreateOkMessage(MessageLogicType.ValidationWrongPriceEntered, I18N.WRONG_PRICE_NO_DESCRIPTION);
            }
        }

        public static bool NeedToShowRateOnMarketMessage(int presentId)
        {
            // A prompt needs all of these: at least one hour since first install (3,600,000 ms), a
            // full day since the last ask (86,400,000 ms), a present other than the start present,
            // the model's ask flag and the leave-comment-in-market feature. The partner id check
            // below bypasses only the one-hour wait.
            var afterLaunch = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - Engine.Instance.Model.FirstInstallTimestamp > 60 * 60 * 1000; //один час
            if(LpBackend.Instance.PartnerId == 1579)
            {
                afterLaunch = true;
            }
            var dayPassed = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - Engine.Instance.Model.LastRateOnMarketAskTimestamp > 24*60*60*1000; //один день

            return afterLaunch && dayPassed && presentId != Engine.Instance.Model.StartPresentId && Engine.Instance.Model.AskToLeaveMarketFeedback && IsFeatureActive("leave-comment-in-market");
        }

        public static bool IsNeedToShowCantGetPresentNow(int cardId)
        {
            // All three must hold: the card is the start present, that present can't be used now,
            // and there is a non-empty reason to show.
            bool needToShowCantGetPresentNow = cardId == Engine.Instance.Model.StartPresentId
                                               && !Engine.Instance.Model.CanUseStartPresentNow
                                               && !String.IsNullOrEmpty(Engine.Instance.Model.CantUseStartPresentReason);
            return needToShowCantGetPresentNow;
        }

        #region Make Order

        public static void SaveDeliveryInfoAnswers(List<EnteredAnswer> enteredAnswers, List<Question> questions)
        {
            // Answers are applied and saved before the connection check, so they are kept even
            // when the order can't go on. Only NormalConnection lets the order continue.
            Model.ApplyDeliveryEnteredAnswers(enteredAnswers, questions);

            Engine.ScheduleSaveModelImmediately();

            if (Engine.NetworkState != NetworkState.NormalConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            // The final confirmation is built as a closure so it can run directly or after the
            // payment-type dialog. A delivery subtotal below MinimalDeliveryOrderAmount stops with
            // a message, and menu types other than Delivery and PickUp show nothing.
            Action showFinalDeliveryDialogBox = () =>
            {
                if (Engine.Instance.Model.Menu.Type == Menu.DeliveryType.Delivery)
                {
                    if (Engine.Instance.Model.Menu.MinimalDeliveryOrderAmount > Engine.Instance.Model.Menu.SubtotalPrice())
                    {
                        ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryUnavailableMinimalOrder, I18N.DELIVERY_UNVAILABLE_MINIMAL_ORDER);
                        return;
                    }

                    ApplicationMessage.CreateConfirmDeliveryOrderMessage(I18N.CONFIRM_DELIVERY_ORDER, DeliveryOkClicked);
                }
                else if (Engine.Instance.Model.Menu.Type == Menu.DeliveryType.PickUp)
                {
                    ApplicationMessage.CreateConfirmDeliveryOrderMessage(I18N.CONFIRM_PICKUP_ORDER, DeliveryOkClicked);
                }
            };

            // More than one payment option makes the user choose first. Exactly one is selected
            // automatically. A null or empty list skips payment selection.
            if (Engine.Instance.Model.Menu.PaymentOptions != null && Engine.Instance.Model.Menu.PaymentOptions.Count > 1)
            {
                ApplicationMessage.CreateSelectDeliveryPaymentTypeMessage(showFinalDeliveryDialogBox);
            }
            else if(Engine.Instance.Model.Menu.PaymentOptions != null && Engine.Instance.Model.Menu.PaymentOptions.Count == 1)
            {
                Engine.Instance.Model.Menu.SelectedPaymentOption = Engine.Instance.Model.Menu.PaymentOptions[0];
                showFinalDeliveryDialogBox();
            }
            else
            {
                showFinalDeliveryDialogBox();
            }
        }

        static void DeliveryOkClicked()
        {
            // Confirming the order schedules SendDeliveryOrderTask and shows the checkout
            // indicator.
            Engine.ScheduleTaskImmediately(new SendDeliveryOrderTask());

            LpBackend.Instance.Frontend.ShowLoadingIndicator(I18N.CHECKOUT_PERFORMING);
        }

        #endregion

        #region Pay By SMS
        public static string FormatTime(int value)
        {
            // The value is reduced modulo 60 and padded to two digits, with the minutes part fixed
            // at "00": 75 gives "00:15" and 5 gives "00:05".
            string str = ((value % 60).ToString().Length == 1 ? "0" + (value % 60).ToString() : (value % 60).ToString());
            return string.Format("{0}:{1}", "00", str);
        }

        #endregion

        #region CreditCard Helpers
        public static bool LuhnCheck(string creditCardNumber)
        {
            // Null or empty input fails at once.
            if (String.IsNullOrEmpty(creditCardNumber)) return false;

            // Non-digit characters such as spaces or dashes are dropped and the digits reversed,
            // so index 0 is the check digit.
            String revDigits = new String(creditCardNumber.Where(e => e >= '0' && e <= '9').Reverse().ToArray());
            // Digits at odd indices are doubled, and two-digit products are reduced by adding
            // their digits; the total must be divisible by 10. For "79927398713", the reversed
            // digits 3,1,7,8,9,3,7,2,9,9,7 give 3+2+7+7+9+6+7+4+9+9+7 = 70, so it passes. A
            // non-empty input with no digits sums to 0 and returns true.
            return revDigits.Select((e, i) => (e - 48) * (i % 2 == 0 ? 1 : 2)).Sum(e => e / 10 + e % 10) % 10 == 0;
        }

        public enum CardType
        {
            Visa, MasterCard, Maestro, Unknown
        }

        public static CardType GetCardType(string cardNumber)
        {
            // Only the first character decides the type: 4 is Visa, 5 MasterCard, 6 Maestro, and
            // anything else Unknown. A null number throws from Regex.IsMatch.
            if (System.Text.RegularExpressions.Regex.IsMatch(cardNumber, "^4"))
                return CardType.Visa;

            if (System.Text.RegularExpressions.Regex.IsMatch(cardNumber, "^5"))
                return CardType.MasterCard;

            if (System.Text.RegularExpressions.Regex.IsMatch(cardNumber, "^6"))
                return CardType.Maestro;

            return CardType.Unknown;
        }
        #endregion // CreditCard Helpers

        #region Bill payment

        public static void OnClickedBillPaymentCardOnMainScreen(BillPaymentCard billPaymentCard)
        {
            // Offline taps stop here; otherwise the loading indicator is shown before GetBillsTask
            // is queued with the card id.
            if (Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            LpBackend.Instance.Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
            Engine.ScheduleTaskImmediately(new GetBillsTask(billPaymentCard.Id));
        }

        #endregion

        #region Wiring tasks into methods
        
        public static async void OnPushMessageArrived(string message)
        {
            // The message is cached in PushCache before the arrival task runs. As an async void
            // method, its caller can't await the task or catch its exceptions.
            var pushMessage = new LpPushMessage(message);
            PushCache.Save(pushMessage);
            await new PushMessageArrivedTask(pushMessage).DoActions();
        }

        public static async void OnDetailedPushMessageArrived(string message, string type, long pushId, long ttl, int cardId, string img)
        {
            var pushMessage = new LpPushMessage(message, type, pushId, ttl, cardId, img);
            PushCache.Save(pushMessage);

            // A null ActiveActivity leads to a local notification built from the push fields;
            // otherwise the backend is told that a push arrived while the app was open. The
            // arrival task runs afterwards in both cases.
            if (global::Frontend.LpFrontend.ActiveActivity == null)
            {
                ZendaRia.Frontend.Helpers.PushHandlerService.CreateLocalNotification(message, pushId, ttl, cardId, null);
            }
            else
            {
                LpBackend.Instance.PushMessageReceivedWhileAppOpened(message);
            }

            await new PushMessageArrivedTask(pushMessage).DoActions();
        }

        public static void OnClickedMakePaymentCardOnMainScreen(MakePaymentCard card)
        {
            // Choosing the payment type is left entirely to ApplicationMessage, which receives the
            // card.
            ApplicationMessage.CreateSelectPaymentTypeMessage(card);
        }
        
        #endregion

        #endregion
    }
}
