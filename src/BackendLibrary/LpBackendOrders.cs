/*
 * Handles user actions for the LpBackend partial class: screen buttons, debug tools, promo code
 * entry, language and city choice, and the delivery menu, cart and checkout flow. Many handlers
 * first record the press through Engine.Instance.Analytics, then change Engine.Instance.Model or
 * PersistenceFields, schedule a task on Engine, or tell Frontend which screen to show. Language
 * and city choices are written to both the model and the persistence fields and saved before their
 * change task is queued. Checkout runs from the cart's order button through network and
 * working-hours checks into StartDeliveryOrder, which picks the order form by which question lists
 * exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary;
using BackendLibrary.QuestionProxy;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Backend.EngineFolder.Network;

namespace BackendLibrary
{
	public partial class LpBackend
    {
        public void OnClickedToPayWithPoints()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PayWithPointsCardScreen, I18N.GetKeyByValue(I18N.PAY), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.PAY));
            // Any multiplier other than 1, such as 2 or 0.5, shows the points figure on the sum
            // input screen; a multiplier of exactly 1 hides it.
            bool isShowPoints = Engine.Instance.Model.PayWithPointsCard.Multiplier != 1;
            var payWithPointsCard = Engine.Instance.Model.PayWithPointsCard;

            // The limit is formatted with the partner currency format first, and that string then
            // fills the first placeholder of SumEnterText; if the text has no placeholder, the
            // limit is simply left out.
            string limit = string.Format(Engine.Instance.Model.PartnerInfo.CurrencyFormat, Engine.Instance.Model.PayWithPointsCard.PriceInCurrencyLimit);
            string sumEnterText = string.Format(Engine.Instance.Model.PayWithPointsCard.SumEnterText, limit);

            Frontend.ShowSumInputScreen(isShowPoints, sumEnterText, payWithPointsCard);
        }

        public void OnClickedTryAgainButtonOnFailedUpScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.Default, I18N.GetKeyByValue(I18N.TRY_AGAIN), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.TRY_AGAIN));
            // The whole engine is restarted rather than retrying a single step.
            Engine.Instance.Restart();
        }

        public void OnClickedClearCacheOnDebugScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DebugScreen, "CLEAR_CACHE");
            FailEventsHandler.ClearCacheFromDebug();
        }

        public void OnClickedSendLogsOnDebugScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DebugScreen, "SEND_LOGS");
            Engine.ScheduleTaskImmediately(new SendLogsTask(true, false));
        }

        public void OnClickedDoSyncOnDebugScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DebugScreen, "DO_SYNC");
            Engine.ScheduleTaskImmediately(new SyncTask(false, null));
        }

        public void OnClickedChangePersistenceFieldsOnDebugScreen(string server, int partnerId)
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DebugScreen, "CHANGE_PERSISTENCE_FIELDS");
            // The device id, partner id and server URL are changed together, and the cache is
            // cleared afterwards, so the next run starts against the new server and partner.
            ModelCache.DeleteDeviceIdKeychain();
            Engine.Instance.PersistenceFields.PartnerId = partnerId;
            Engine.Instance.PersistenceFields.ServerUrl = server;
            FailEventsHandler.ClearCacheFromDebug();
        }

        public void OnClickedBackButtonOnMapScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PosOnMapCardScreen, I18N.GetKeyByValue(I18N.BACK), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.BACK));
            Frontend.ShowMainScreen();
        }

        public void OnClickedOkButtonOnPromoCodeEnteringMessagebox(string enteredPromoCode)
        {
            // An invalid code is logged and answered with the wrong-promo-code message, and no
            // check task is scheduled.
            if (!Engine.IsCorrectPromoCode(enteredPromoCode))
            {
                LpLogger.LOG_W("Wrong promocode was entered: " + enteredPromoCode);
                ApplicationMessage.CreateWrongPromoCodeMessage();
            }
            else
            {
                // Convert.ToInt32 throws for text that is not a 32-bit integer, so any code
                // reaching this branch must already be numeric.
                Engine.Instance.Model.EnteredPromoCode = Convert.ToInt32(enteredPromoCode);

                Frontend.ShowLoadingIndicator(I18N.WAIT_CHECKING_CODE);

                // This is the default continuation: hide the loading indicator and go back to the
                // main screen.
                Action onCheckedOrErrorFunc = () =>
                    {
                        Frontend.HideLoadingIndicator();
                        Frontend.ShowMainScreen();
                    };

                // When the code is entered during loading, SMS authorization or external
                // registration, the main screen is not the next step. The continuation then shows
                // the slideshow on a first launch with the feature active, and otherwise follows
                // the normal navigation out of loading.
                if (CurrentScreenType == ApplicationScreenType.Default
                    || CurrentScreenType == ApplicationScreenType.LoadingScreen
                    || CurrentScreenType == ApplicationScreenType.SmsAuthorizationScreen
                    || CurrentScreenType == ApplicationScreenType.ExternalRegistrationStartScreen
                    || CurrentScreenType == ApplicationScreenType.ExternalRegistrationFormScreen)
                {
                    onCheckedOrErrorFunc = () =>
                        {
                            Frontend.HideLoadingIndicator();
                            if (Engine.Instance.Model.IsFeatureActive("welcome-screen-slideshow") && Engine.IsFirstLaunchInHistory())
                                Frontend.ShowSlideshowScreen();
                            else
                                EngineUtils.NavigateFromLoadingScreen();
                        };
                }
                // The same continuation is passed in all three callback positions, so every
                // outcome of the check hides the indicator and navigates the same way.
                Engine.ScheduleTaskImmediately(new CheckPromoCodeTask(false, onCheckedOrErrorFunc, onCheckedOrErrorFunc, onCheckedOrErrorFunc));
            }
        }

        /// <summary>
        /// This prompt and the retry prompt below share the same text and differ only in their two
        /// button captions.
        /// </summary>
        public void OnClickedEnterPromoCodeButtonOnAskPromoCodeMessage() =>
            ApplicationMessage.CreateEnterPromoCodeMessage(Engine.Instance.Model.TextToEnterPromoCode, I18N.OK, I18N.CANCEL);

        public void OnClickedTryAgainButtonOnWrongPromoCodeMessagebox() =>
            ApplicationMessage.CreateEnterPromoCodeMessage(Engine.Instance.Model.TextToEnterPromoCode, I18N.ENTER_PROMO_CODE, I18N.NO_PROMO_CODE);

        public void OnClickedCancelButtonOnAnyPromoCodeEnteringMessagebox()
        {
            // The flag is set on both the engine and the model, and a model save is queued so the
            // choice outlasts the session.
            Engine.DoNotAskUserAboutPromoCodeAnymore = true;
            Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
            Engine.ScheduleSaveModelImmediately();
            // Navigation matches the startup continuation in the promo code OK handler.
            if (Engine.Instance.Model.IsFeatureActive("welcome-screen-slideshow") && Engine.IsFirstLaunchInHistory())
                Frontend.ShowSlideshowScreen();
            else
                EngineUtils.NavigateFromLoadingScreen();
        }

        public void OnClickedChangePersonalInfoOnInfoScreen()
        {
            // With the feature off, only a warning is logged and no screen opens.
            if (IsFeatureActive("show-pis-on-info-screen"))
            {
                Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InfoScreen, I18N.GetKeyByValue(I18N.EDIT_PROFILE), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.EDIT_PROFILE));
                Frontend.ShowPersonalInfoScreen(true, WhenShow.Default);
            }
            else
                LpLogger.LOG_W("Edit profile button is showing without feature");
        }

        public void OnClickedRecoverAccountOnInfoScreen()
        {
            if (IsFeatureActive("restore-points-screen"))
            {
                Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InfoScreen, I18N.GetKeyByValue(I18N.MOVE_POINTS_FROM_OLD_PHONE_BUTTON), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.MOVE_POINTS_FROM_OLD_PHONE_BUTTON));

                // Only NoInternetConnection blocks here; any other network state goes on to the
                // restore screens.
                if(Engine.NetworkState == NetworkState.NoInternetConnection)
                {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                    return;
                }

                Question questionToEditMailAddress = null;
                string text2 = "";

                if (questionToEditMailAddress == null)
                {
                    // The first personal info question of type EditEmail is used together with the
                    // by-email text. With no such question, the tech support screen is shown
                    // instead.
                    foreach (Question it in PersonalInfoQuestions.Where(question => question.Type == QuestionType.EditEmail))
                    {
                        questionToEditMailAddress = it;
                        text2 = I18N.MOVE_POINTS_BY_EMAIL;
                        break;
                    }
                }
                
                if (questionToEditMailAddress != null)
                    Frontend.ShowRestoreAccountScreen(questionToEditMailAddress, text2, false);
                else
                    Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
            }
            else
                LpLogger.LOG_W("Recover account button is showing without feature");
        }

        public void OnSelectedOnSelectLanguageMessage(int languageId)
        {
            // During initial loading, the choice is saved, then the language change and the i18n
            // download are queued, the download with progress value 40. After that come either the
            // city download or the first-launch tasks.
            if (Engine.IsInitialLoading())
            {
                Engine.Instance.Model.SelectedLanguageId = languageId;
                Engine.Instance.PersistenceFields.SelectedLanguageId = languageId;
                PersistenceCache.SavePersistenceFields();
                Engine.ScheduleTask(new ChangeLanguageTask(true));
                Engine.ScheduleTaskWithProgressbarValue(new GetI18NTask(true), 40);
                if (Engine.Instance.Model.ShouldAskCity()) // this is necessary here to avoid analytic "Try to submit return to main task multiple times!"
                    Engine.ScheduleDownloadAvailableCitiesTaskFirstLaunch();
                else
                    Engine.ScheduleFirstLaunchNecessaryTasks();
            }
            else
            {
                // After loading, choosing the language already selected does nothing. Otherwise
                // the choice is saved, a wait indicator is shown and the change task runs
                // immediately.
                if (Engine.Instance.Model.SelectedLanguageId == languageId)
                    return;

                Engine.Instance.Model.SelectedLanguageId = languageId;
                Engine.Instance.PersistenceFields.SelectedLanguageId = languageId;
                PersistenceCache.SavePersistenceFields();
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new ChangeLanguageTask(false));
            }
        }

        public void OnSelectedOnSelectCityMessage(int cityId)
        {
            // Follows the same split as language selection: during initial loading, the city
            // change and the first-launch tasks are queued. Later, picking the current city is a
            // no-op, and a new one is saved and applied immediately behind a wait indicator.
            if (Engine.IsInitialLoading())
            {
                Engine.Instance.Model.SelectedCityId = cityId;
                Engine.Instance.PersistenceFields.SelectedCityId = cityId;
                PersistenceCache.SavePersistenceFields();
                Engine.ScheduleTask(new ChangeCityTask(true));
                Engine.ScheduleFirstLaunchNecessaryTasks();
            }
            else
            {
                if (Engine.Instance.Model.SelectedCityId == cityId)
                    return;

                Engine.Instance.Model.SelectedCityId = cityId;
                Engine.Instance.PersistenceFields.SelectedCityId = cityId;
                PersistenceCache.SavePersistenceFields();
                Frontend.ShowLoadingIndicator(I18N.PLEASE_WAIT);
                Engine.ScheduleTaskImmediately(new ChangeCityTask(false));
            }
        }

        public void OnClickedCategoryOnDeliveryMenuScreen(int categoryId)
        {
            // Preview image loading for the category's cards is queued before the screen opens,
            // and LastObjectId remembers which category was opened.
            var category = GetMenuCategory(categoryId);
            Engine.ScheduleLoadMenuCardsPreviewImages(category);
            LastObjectId = categoryId;
            Frontend.ShowDeliveryCategoryScreen(category);
        }

        public void OnClickedMenuItemOnDeliveryCategoryScreen(int menuItemId)
        {
            MenuCard menuItem = GetMenuItem(menuItemId);
            // An unknown id shows the unavailable message. A plain menu item opens the item screen
            // and loads its big image at high priority. Any other card type is handled as a main
            // screen card click.
            if (menuItem == null)
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
            else if (menuItem.MenuCardType == MenuCardType.MenuItem)
            {
                Engine.Instance.Analytics.CARD_OPENED(menuItem);
                LastObjectId = menuItemId;
                Frontend.ShowDeliveryItemScreen(menuItem);
                Engine.ScheduleHighPriorityLoadLpImage(menuItem.BigImage);
            }
            else OnClickedCardOnMainScreen(menuItemId);
        }

        public void ApplyItemCountToCart(int menuItemId, int count)
        {
            // The press is recorded before the count is checked, so a negative count is still
            // logged and then ignored.
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DeliveryCartScreen, I18N.GetKeyByValue(I18N.ADD_TO_CART), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.ADD_TO_CART));
            
            if (count < 0)
                return;

            // A count of 0 brings back the add-to-cart control, and execution continues so the
            // item's count is still set to 0.
            if (count == 0)
                Frontend.ShowDeliveryAddToCartControl();
            
            MenuCard menuItem = GetMenuItem(menuItemId);
            menuItem.OrderCount = count;

            // The matching card in the item's section card list gets the same count, so the
            // category screen and the cart agree.
            var itemCardFromScrollableLayout = GetMenuCategory(menuItem.SectionId).Cards.FirstOrDefault(item => item.Id == menuItemId );
            if (itemCardFromScrollableLayout != null)
            {
                (itemCardFromScrollableLayout as MenuCard).OrderCount = count;
            }

            // After the counts are updated, the cart is shown only if ShowDeliveryCartIfNeeded
            // decides so.
            ShowDeliveryCartIfNeeded();
        }

        public void OnClickedGoToCartScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DeliveryOrMenuScreen, I18N.GetKeyByValue(I18N.CART_HEADER), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.CART_HEADER));
            Frontend.ShowDeliveryCartScreen();
        }

        public void OnClickedRemoveItemFromCart(int menuItemId)
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DeliveryCartScreen, I18N.GetKeyByValue(""), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.NEXT));
            MenuCard menuItem = GetMenuItem(menuItemId);
            // Removal is a count of 0 on both the item and its section card. The cart list is then
            // refreshed in place instead of navigating away.
            menuItem.OrderCount = 0;

            var itemCardFromScrollableLayout = GetMenuCategory(menuItem.SectionId).Cards.FirstOrDefault(item => item.Id == menuItemId);
            if (itemCardFromScrollableLayout != null)
            {
                (itemCardFromScrollableLayout as MenuCard).OrderCount = 0;
            }

            Frontend.UpdateCartListOnDeliveryCartScreen();
        }

        public void OnClickedOrderButtonOnDeliveryCartScreen()
        {
            Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.DeliveryCartScreen, I18N.GetKeyByValue(I18N.CHECKOUT), new AnalyticsOption(AnalyticsOption.ButtonText, I18N.CHECKOUT));

            // Checkout needs working service: no connection and an unavailable service each stop
            // here with their own message.
            if(Engine.NetworkState == NetworkState.NoInternetConnection)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
                return;
            }

            if(Engine.NetworkState == NetworkState.HasInternetButServiceUnvaliable)
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
                return;
            }

            // Working hours are checked in partner time. For example, a partner time of Saturday
            // 22:30 is checked as day Saturday and time of day 22:30.
            DateTime dateTime = LpDateTime.PartnerNow;
            DayOfWeek dayOfWeek = dateTime.Date.DayOfWeek;
            TimeSpan timeOfDay = dateTime.TimeOfDay;
            if (!DeliveryDay.IsDeliveryAvaliable(dayOfWeek, timeOfDay))
            {
                // Outside working hours, if ordering is still allowed, the message's OK action
                // continues into StartDeliveryOrder; otherwise the message only informs.
                if (Engine.Instance.Model.Menu.OrderingOutsideWorkingHoursEnabled)
                {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryUnavailableWorkingHours, I18N.DELIVERY_UNVAILABLE_WORKING_HOURS,
                        () => StartDeliveryOrder());
                }
                else
                {
                    ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryUnavailableWorkingHours, I18N.DELIVERY_UNVAILABLE_WORKING_HOURS);
                }
            }
            else
            {
                StartDeliveryOrder();
            }
        }

        private void StartDeliveryOrder()
        {
            // The comparison is strict: with a minimum of 500, a subtotal of 450 shows the message
            // and stops, while a subtotal of exactly 500 passes.
            if (Engine.Instance.Model.Menu.MinimalDeliveryOrderAmount > Engine.Instance.Model.Menu.SubtotalPrice())
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryUnavailableMinimalOrder, I18N.DELIVERY_UNVAILABLE_MINIMAL_ORDER);
                return;
            }
            // Answers are copied from the model questions before a form is chosen.
            Engine.Instance.Model.Menu.ApplyAnswersFromModelQuestions();
            // Because && binds tighter than ||, each condition reads as (null test) or (count
            // test), with a null list counting as 0. Example: Delivery is an empty list and PickUp
            // is null, so the null test fails, but 0 == 0 and 0 == 0 selects this branch.
            // Likewise, Delivery with 3 questions and an empty PickUp list fails here and matches
            // the next branch through its count test.
            if (Engine.Instance.Model.Menu.PickUpFormQuestions == null && Engine.Instance.Model.Menu.DeliveryQuestions == null
                || (Engine.Instance.Model.Menu.DeliveryQuestions?.Count ?? 0) == 0 && (Engine.Instance.Model.Menu.PickUpFormQuestions?.Count ?? 0) == 0)
            {
                Engine.Instance.Model.Menu.Type = Menu.DeliveryType.Delivery;
                // With no questions at all, checkout completes directly as a delivery, with empty
                // question and proxy lists.
                OnClickedCompleteCheckoutButtonOnDeliveryFormScreen(new List<Question>(), new List<IQuestionProxy>(), true);
            }
            else if (Engine.Instance.Model.Menu.DeliveryQuestions != null && Engine.Instance.Model.Menu.PickUpFormQuestions == null
                || (Engine.Instance.Model.Menu.DeliveryQuestions?.Count ?? 0) != 0 && (Engine.Instance.Model.Menu.PickUpFormQuestions?.Count ?? 0) == 0)
            {
                Engine.Instance.Model.Menu.Type = Menu.DeliveryType.Delivery;
                Frontend.ShowDeliveryOrderFormScreen(Engine.Instance.Model.Menu.DeliveryQuestions, Engine.Instance.Model.Menu.DeliveryFormText);
            }
            else if (Engine.Instance.Model.Menu.PickUpFormQuestions != null && Engine.Instance.Model.Menu.DeliveryQuestions == null
                || (Engine.Instance.Model.Menu.DeliveryQuestions?.Count ?? 0) == 0 && (Engine.Instance.Model.Menu.PickUpFormQuestions?.Count ?? 0) != 0)
            {
                Engine.Instance.Model.Menu.Type = Menu.DeliveryType.PickUp;
                Frontend.ShowDeliveryOrderFormScreen(Engine.Instance.Model.Menu.PickUpFormQuestions, Engine.Instance.Model.Menu.PickUpFormText);
            }
            else if (Engine.Instance.Model.Menu.PickUpFormQuestions != null && Engine.Instance.Model.Menu.DeliveryQuestions != null
                || (Engine.Instance.Model.Menu.DeliveryQuestions?.Count ?? 0) != 0 && (Engine.Instance.Model.Menu.PickUpFormQuestions?.Count ?? 0) != 0)
            {
                // When both lists have questions, the user is asked to choose between the delivery
                // form and the pick-up form.
                ApplicationMessage.CreateChooseDeliveryFormMessage();
            }
        }

        public void TemporarySaveDeliveryForm(List<Question> questions, List<IQuestionProxy> questionProxies)
        {
            // For each proxy, an answer is stored on its question only when it is non-null and
            // IsAnswerCorrect accepts it. A rejected answer leaves the question's previous answer
            // in place, and nothing is saved to storage here.
            foreach (IQuestionProxy proxy in questionProxies)
            {
                EnteredAnswer answer = proxy.GetAnswer();
                if (answer != null && LpBackendUtils.IsAnswerCorrect(answer, questions))
                    Question.GetQuestion(answer.QuestionId, questions).EnteredAnswer = answer;
            }
        }
	}
}
