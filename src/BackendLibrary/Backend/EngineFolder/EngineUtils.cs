using System;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using System.Linq;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.Backend.EngineFolder
{
    /// <summary>
    /// Методы со сложной логикой для движка.
    /// </summary>
    public static class EngineUtils
    {
        /// <summary>
        /// Установить для движка дрифт времени сервера относительно нашего
        /// </summary>
        /// <param name="currentServerTimestamp">время на сервере</param>
        public static void CorrectTime(long currentServerTimestamp)
        {
            // Positive when the server is ahead. Example: the server sends 1,000,000 while the
            // client reads 400,000 ms, so the difference is 600,000, and ServerUtcNow adds it to
            // every later client reading. If DateTimeTotalMillis falls back to 0, the difference
            // becomes the whole server timestamp.
            Engine.Instance.Model.TimeDiffClientServer = currentServerTimestamp - LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            // 86400000 ms is one day. Only a server ahead by at least that much is logged, and the
            // difference is kept either way.
            if (Engine.Instance.Model.TimeDiffClientServer >= 86400000L)
            {
                // Server and client time are very different
                LpLogger.LOG_W("Too large difference between client and server timestamp");
            }
        }

        /// <summary>
        /// Секретное слово, которое мы добавляем к хэшу модели, чтобы его подделывать было сложно
        /// </summary>
        public static string ModelHashKey
        {
            get
            {
                return "MODEL_HASH_KEY_PLACEHOLDER";
            }
        }

        /// <summary>
        /// Перейти из экрана загрузовк на основной экран
        /// </summary>
        public static void NavigateFromLoadingScreen()
        {
            // Phone confirmation is checked only on launches after the first. Returning here skips
            // both the personal info screen and the main screen.
            if (!Engine.IsFirstLaunchInHistory())
            {
                if (Engine.Instance.Model.PhoneConfirmation != null
                    && Engine.Instance.Model.PhoneConfirmation.IsRequired
                    && !Engine.Instance.Model.PhoneConfirmation.IsConfirmed)
                {
                    // Confirm your phone screen should be shown.
                    LpBackend.Instance.Frontend.ShowPhoneConfirmationEnterPhoneScreen(Engine.Instance.Model.PhoneConfirmation.TextWhyConfirm);
                    return;
                }
            }

            WhenShow whenShow;
            if (NeedToEnterPersonalInfo(out whenShow))
            {
                // NeedToEnterPersonalInfo has already created the question message, so no screen
                // is opened here and the main screen is not shown either.
                if (whenShow == WhenShow.MessageBoxInsteadOfScreen)
                {
                    // Do not showing personal questions screen, showing message boxes instead's
                    return;
                }

                LpBackend.Instance.Frontend.ShowPersonalInfoScreen(false, whenShow);
            }
            else
            {
                LpBackend.Instance.Frontend.ShowMainScreen();
                // Queued messages are offered only once the main screen is up.
                Engine.Instance.MessageCenter.TryToShowNextMessage();
            }
        }

        /// <summary>
        /// Удалить карты с истекшим сроком действия
        /// </summary>
        public static void FilterExpiredCards()
        {
            try
            {
                lock (Model.Lock)
                {
                    // Runs under Model.Lock so no other thread sees ShownCards halfway through
                    // removal. Every removed card is passed to the hidden list before it leaves
                    // ShownCards.
                    Engine.Instance.Model.ShownCards.RemoveAll(card =>
                    {
                        if (card is Present)
                        {
                            // The partner offset is added here and is also part of PartnerNow, so
                            // it cancels out: a card expires once its timestamp is before server
                            // time. Example: expiration 5,000 against server time 6,000 is removed
                            // at any offset.
                            long expirationTimestamp = (card as Present).ExpirationTimestamp + Engine.Instance.Model.GetTimeZoneOffsetMillis();
                            // An ExpirationTimestamp of 0 means the present never expires.
                            if ((card as Present).ExpirationTimestamp != 0 && expirationTimestamp < LpDateTime.DateTimeTotalMillis(LpDateTime.PartnerNow))
                            {
                                LpLogger.LOG_W("Detected expired present: " + card);
                                Engine.Instance.Model.AddCardToHidden(card);
                                return true;
                            }
                        }
                        else if (card is Offer)
                        {
                            long expirationTimestamp = (card as Offer).ExpirationTimestamp + Engine.Instance.Model.GetTimeZoneOffsetMillis();
                            // Same rule as for presents: 0 means the offer never expires.
                            if ((card as Offer).ExpirationTimestamp != 0 && expirationTimestamp < LpDateTime.DateTimeTotalMillis(LpDateTime.PartnerNow))
                            {
                                LpLogger.LOG_W("Detected expired offer: " + card);
                                Engine.Instance.Model.AddCardToHidden(card);
                                return true;
                            }
                        }
                        // Cards of any other type are never removed here.
                        return false;
                    });
                }
            }
            catch (Exception e)
            {
                // Errors are only logged. Cards already passed to AddCardToHidden are not
                // restored.
                LpLogger.LOG_E("Error while filtering expired coupons: " + e);
            }
        }

        /// <summary>
        /// Нужно ли заполнять личную информацию? Так же, определяет 
        /// </summary>
        /// <param name="whenShow">Нужно ли показать вопросы? Да и когда, если да.</param>
        /// <returns>true - нужно заполнить</returns>
        public static bool NeedToEnterPersonalInfo(out WhenShow whenShow)
        {
            // по умолчанию - не показываем вопросы
            whenShow = WhenShow.Default;

            // если всю личную инфу уже ввели, то вопросы показывать не надо
            if (Engine.Instance.Model.AllPersonalInfoEntered())
            {
                return false;
            }

            // Если где-то есть неотправленная личная информация, тоже не показываем вопросы.
            if (Engine.Instance.Model.HasUnsentPersonalInfo)
            {
                return false;
            }

            // А тут начинается путаница.

            var allPersonalQuestions = Engine.Instance.Model.GetSortedPersonalInfoQuestions();
            // если мы показываем personal-info-screen только при ПЕРВОМ запуске, то 
            var personalQuestionsFirstLaunch = allPersonalQuestions.Where(question => question.WhenShow == WhenShow.FirstLaunch && !question.HasAnswer() && question.Required).ToList();
            // As in the first-launch list, only required questions without an answer count.
            var personalQuestionsSecondLaunch = allPersonalQuestions.Where(question => question.WhenShow == WhenShow.SecondLaunch && !question.HasAnswer() && question.Required).ToList();
            var personalQuestionsAfterValidation = allPersonalQuestions.Where(question => question.WhenShow == WhenShow.AfterValidation && !question.HasAnswer() && question.Required).ToList();

            // Order matters: the first-launch branch wins even when later stages also have pending
            // questions. A feature flag alone is enough to enter a branch, even with no pending
            // question.
            if (LpBackend.Instance.IsFeatureActive("enter-personal-info-at-first-launch") || personalQuestionsFirstLaunch.Count > 0)
            {
                // показываем первый раз
                if (personalQuestionsFirstLaunch.Count == 1)
                {
                    // A single Combobox question is asked in a message box. Each call of this
                    // method creates that message again.
                    var question = personalQuestionsFirstLaunch.ElementAt(0);
                    if (question.Type == QuestionType.Combobox)
                    {
                        // показываем message box
                        ApplicationMessage.CreatePersonalQuestionMessage(question);
                        whenShow = WhenShow.MessageBoxInsteadOfScreen;
                        return true;
                    }
                    whenShow = WhenShow.FirstLaunch;
                    return true;
                }
                else
                {
                    // Also reached through the feature flag with zero pending first-launch
                    // questions.
                    whenShow = WhenShow.FirstLaunch;
                    return true;
                }
            }
            else if (LpBackend.Instance.IsFeatureActive("enter-personal-info-at-second-launch") || personalQuestionsSecondLaunch.Count > 0)
            {
                whenShow = WhenShow.SecondLaunch;
                // whenShow is set to SecondLaunch even on the first launch, where the result is
                // false.
                return !Engine.IsFirstLaunchInHistory();
            }
            else if (LpBackend.Instance.IsFeatureActive("enter-personal-info-after-validation") || personalQuestionsAfterValidation.Count > 0)
            {
                whenShow = WhenShow.AfterValidation;
                // These questions are asked only once the user has validated the bonus card.
                return Engine.Instance.Model.UserValidatedBonusCard;
            }
            else
            {
                return false;
            }
        }

        public static void DumpLogsAndBlackBox()
        {
        }

        /// <summary>
        /// Удалить из памяти и кэша модель
        /// </summary>
        public static void DeleteModelFromRAMAndCache()
        {
            ModelCache.DeleteModel();
        }

        /// <summary>
        /// Процент completed прогресса 0-100, который мы покажпем на progress bar'е во время загрузки
        /// </summary>
        /// <param name="loadedNowCount">сколько уже загружено = сколько PREVIEW картинок уже загрузили</param>
        /// <param name="totalCount">сколько всего картинок нужно загрузить? = сколько всего предпросмотр картинок (я типа думаю, что когда я прогружаю один groups, то их можно считать загруженными)</param>
        /// <returns>0-100, которое нам нужно показать на прогресс баре как completeness of progress bar</returns>
        public static int GetProgressBarPercentValue(int loadedNowCount, int totalCount)
        {
            // With nothing to load, the 60% base is shown instead of dividing by zero.
            if (totalCount == 0)
            {
                return 60;
            }
            // Loading fills the range 60–100. Integer math multiplies before dividing: 3 of 8
            // gives 60 + 120 / 8 = 75, and 1 of 3 gives 60 + 13 = 73.
            var res = 60 + 40 * loadedNowCount / totalCount;
            // A loadedNowCount above totalCount would go past 100, so the value is capped.
            if (res > 100)
            {
                res = 100;
            }
            return res;
        }
    }
}
