using System;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Network;

namespace BackendLibrary.Backend.EngineFolder
{
    /// <summary>
    /// Класс для обработки ошибочных ситуаций при работе с ядром.
    /// </summary>
    public static class FailEventsHandler
    {
        /// <summary>
        /// Вызывается, когда выполняемая задача провалилась перед запуском / при запуске engine
        /// </summary>
        /// <param name="task">задача, которая провалилась</param>
        /// <param name = "log" ></param>
        public static void OnNecessaryTaskFailed(Task task, string log)
        {
            // The model and all card and section images are deleted even when the engine is not
            // running. Logs and settings are kept.
            DeleteFilesInCache(deleteModel: true, deleteCardsImages: true, deleteSectionsImages: true);

            // With a null or empty log, only the engine stops and no emergency log is sent.
            StopEngineAndSendEmergencyLogIfNeeded(log);
            // The message depends on whether the first loading is still in progress: a
            // first-launch failure text, or a plain restart request.
            if (Engine.IsInitialLoading())
            {
                ApplicationMessage.CreateFirstLaunchFailedUpMessage();
            }
            else
            {
                ApplicationMessage.CreatePleaseRestartAppMessage();
            }
        }

        /// <summary>
        /// Вызывается, когда обработанная регистрация отвергнута
        /// </summary>
        public static void OnRegistrationRejected(string reason)
        {
            DeleteFilesInCache(deleteModel: true, deleteCardsImages: true, deleteSectionsImages: true);

            StopEngineAndSendEmergencyLogIfNeeded();

            // Если сообщение от сервера из кэша не пришло, создаем стандартное и его показываем
            if (!string.IsNullOrWhiteSpace(reason))
            {
                // A reason made only of whitespace counts as absent and gets the standard
                // first-launch failure message.
                ApplicationMessage.CreateRegistrationRejectedMessage(reason);
            }
            else
            {
                ApplicationMessage.CreateFirstLaunchFailedUpMessage();
            }
        }

        /// <summary>
        /// Вызывается, когда интернета нет, таск не получил ответа от сервера, но ему удалось узнать, что интернета нет.
        /// После этого, в fornt-end нужно кому-то об этом сообщить и показать это пользователю.
        /// </summary>
        public static void OnNoInternet()
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            // Recorded on every call while the engine runs, including after the initial loading.
            Engine.NetworkState = NetworkState.NoInternetConnection;

            // The engine is stopped only during the initial loading. Later it keeps running and a
            // short message is shown.
            if (Engine.IsInitialLoading())
            {
                StopEngineAndSendEmergencyLogIfNeeded();

                string message = I18N.FIRST_LAUNCH_NO_INTERNET;

                // A proxy hint replaces all other hints. The Wi-Fi, mobile and SD card hints are
                // added only without a proxy.
                if (LpBackend.Instance.PlatformConfiguration.IsConnectedViaProxy())
                {
                    message += "\n" + I18N.FIRST_LAUNCH_NO_INTERNET_PROXY;
                }
                else
                {
                    // Suggests the other kind of connection than the one in use.
                    if (LpBackend.Instance.PlatformConfiguration.IsConnectedViaWiFi())
                    {
                        message += "\n" + I18N.TRY_USE_MOBILE_CONNECTION;
                    }
                    else
                    {
                        message += "\n" + I18N.TRY_USE_WIFI_CONNECTION;
                    }

                    // Added on top of the Wi-Fi or mobile hint.
                    if (LpBackend.Instance.PlatformConfiguration.IsAndroidInstalledOnSdCard)
                    {
                        message += "\n" + I18N.TRY_MOVE_TO_INTERNAL_MEMORY;
                    }
                }

                ApplicationMessage.CreateFirstLaunchNoInternetMessage(message);
            }
            else
            {
                ApplicationMessage.CreateNoInternetMessage();
            }
        }

        /// <summary>
        /// Вызывается, когда сервер не отвечает. ФАКТИЧЕСКИ - НЕТ ИНТЕРНЕТА!!!
        /// </summary>
        public static void OnNoResponse()
        {
            // A missing response is handled exactly as no internet, with the same state and
            // messages.
            OnNoInternet();
        }

        /// <summary>
        /// Вызывается, когда сервер не доступен, тк возвращает плохой статус.
        /// </summary>
        public static void OnErrorResponseStatus()
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            Engine.NetworkState = NetworkState.HasInternetButServiceUnvaliable;

            // Outside the initial loading only the network state changes. No message is shown and
            // the engine keeps running.
            if (Engine.IsInitialLoading())
            {
                StopEngineAndSendEmergencyLogIfNeeded("Error server status in response");
                ApplicationMessage.CreateServiceUnavailableFirstLaunchMessage();
            }
        }

        /// <summary>
        /// Нужно каптивное подключение - бесплатный wifi, завёрнутый в какую-то компанию.
        /// </summary>
        public static void OnWiFiCaptivePortalDetected()
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            // A captive portal counts as no internet for NetworkState.
            Engine.NetworkState = NetworkState.NoInternetConnection;

            if (Engine.IsInitialLoading())
            {
                StopEngineAndSendEmergencyLogIfNeeded();
                ApplicationMessage.CreateCafeWiFiInternetAtFirstLaunchMessage();
            }
            else
            {
                ApplicationMessage.CreateCafeWiFiInternetNotAtFirstLaunchMessage();
            }
        }

        /// <summary>
        /// Вызывается, когда не удается получить ни паблик, ни прайват IP сервера (пинг), но интернет будто бы есть
        /// </summary>
        public static void OnCantPingLpServerButHasInternet()
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            Engine.NetworkState = NetworkState.HasInternetButServiceUnvaliable;

            if (Engine.IsInitialLoading())
            {
                StopEngineAndSendEmergencyLogIfNeeded();
                ApplicationMessage.CreateServiceUnavailableFirstLaunchMessage();
            }
            else
            {
                ApplicationMessage.CreateServiceUnavaliableNotFirstLaunchMessage();
            }
        }

        /// <summary>
        /// Вызывается в случае, когда нет доступов к сети (например, выключен wifi и mobile internet)
        /// </summary>
        public static void OnNoAvailableNetworks()
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            Engine.NetworkState = NetworkState.NoInternetConnection;

            if (Engine.IsInitialLoading())
            {
                StopEngineAndSendEmergencyLogIfNeeded();
                ApplicationMessage.CreateCheckConnectionSettingsAtFirstLaunchMessage();
            }
            else
            {
                ApplicationMessage.CreateCheckConnectionSettingsNotAtFirstLaunchMessage();
            }
        }

        /// <summary>
        /// Вызывается в случае, когда мы думали, что уже зарегистрированы, а на сервере об этом ничего не знают
        /// </summary>
        public static void OnNotRegisteredCame()
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            // The server answered, so the connection itself is counted as normal.
            Engine.NetworkState = NetworkState.NormalConnection;

            // City and language are reset and saved before the engine stops, so the next launch
            // asks for them again.
            Engine.Instance.PersistenceFields.SelectedCityId = 0;
            Engine.Instance.PersistenceFields.SelectedLanguageId = 0;
            PersistenceCache.SavePersistenceFields();

            StopEngineAndSendEmergencyLogIfNeeded("Not registered came");
            // Only the model is removed here; images and settings stay.
            DeleteFilesInCache(deleteModel: true);

            // The engine start counters are dropped as well, as in the other full resets.
            Cache.DeleteFile("EngineInitializationsCount");
            Cache.DeleteFile("EngineSuccessfullyStartsCount");

            if (Engine.IsInitialLoading())
            {
                ApplicationMessage.CreateFirstLaunchFailedUpMessage();
            }
            else
            {
                ApplicationMessage.CreatePleaseRestartAppMessage();
            }
        }

        /// <summary>
        /// Вызывается, когда сервер вернул ошибку "Internal Error" с соответствующим ErrorCode
        /// </summary>
        public static void OnInternalErrorCame()
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            Engine.NetworkState = NetworkState.NormalConnection;

            // Outside the initial loading, an internal error only updates NetworkState.
            if (Engine.IsInitialLoading())
            {
                StopEngineAndSendEmergencyLogIfNeeded("Internal error came");
                ApplicationMessage.CreateFirstLaunchFailedUpMessage();
            }
        }

        /// <summary>
        /// Вызывается, когда сервер вернул ошибку "Bad Request" с соответствующим ErrorCode
        /// </summary>
        /// <param name="task"></param>
        public static void OnBadRequest(Task task)
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            Engine.NetworkState = NetworkState.NormalConnection;

            // A bad request to a sync task always stops the engine and drops the model, at any
            // stage. Other tasks are stopped only during the initial loading.
            if (task is SyncTask)
            {
                StopEngineAndSendEmergencyLogIfNeeded("Bad request came to sync");
                DeleteFilesInCache(deleteModel: true);
                ApplicationMessage.CreatePleaseRestartAppMessage();
            }
            else if (Engine.IsInitialLoading())
            {
                StopEngineAndSendEmergencyLogIfNeeded("Bad request came");
                ApplicationMessage.CreateFirstLaunchFailedUpMessage();
            }
        }

        /// <summary>
        /// Вызывается, когда нам нужно обновить адрес сервера
        /// </summary>
        /// <param name="serverRoot">новый адрес сервера</param>
        public static void OnBadServer(string serverRoot)
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            Engine.NetworkState = NetworkState.NormalConnection;

            // новый сервер, надо заново спрашивать промокод
            Engine.DoNotAskUserAboutPromoCodeAnymore = false;

            // The new server root is saved before the engine stops, so the restart uses it. The
            // model from the old server is dropped below.
            Engine.Instance.PersistenceFields.ServerUrl = serverRoot;
            PersistenceCache.SavePersistenceFields();

            StopEngineAndSendEmergencyLogIfNeeded("Bad server came");
            DeleteFilesInCache(deleteModel: true);
            if (Engine.IsInitialLoading())
            {
                ApplicationMessage.CreateFirstLaunchFailedUpMessage();
            }
            else
            {
                ApplicationMessage.CreatePleaseRestartAppMessage();
            }
        }

        /// <summary>
        /// Вызывается, когда на устройстве кончилось свободное место
        /// </summary>
        public static void OnFullIsolatedStorage()
        {
            if (!Engine.IsRunning())
            {
                // Не обрабатываем, если engine не запущен
                return;
            }

            Engine.NetworkState = NetworkState.NormalConnection;

            Engine.DoNotAskUserAboutPromoCodeAnymore = false;

            StopEngineAndSendEmergencyLogIfNeeded("Full isolated storage");

            // Logs are deleted too, to free space. Settings survive.
            DeleteFilesInCache(deleteModel: true, deleteCardsImages: true, deleteSectionsImages: true, deleteLogs: true);
            ApplicationMessage.CreateLowSpaceMessage();
        }

        /// <summary>
        /// Вызывается, когда произошла ошибка, что не удалось запустить движок
        /// </summary>
        public static void OnEngineInitializationFailed(Exception exception)
        {
            // There is no IsRunning check, so the cleanup runs even if the engine never started.
            // exception must not be null, since its Message is read.
            LpLogger.LOG_E("Engine can't start or init", exception);
            StopEngineAndSendEmergencyLogIfNeeded("Engine can't start or init: " + exception.Message);

            // Обнуляем настройку "Больше не спрашивать про промокод", чтобы спросить заново на старом списке городов
            Engine.DoNotAskUserAboutPromoCodeAnymore = false;

            // The widest cleanup in this class: settings are deleted too, so city and language are
            // chosen again. Crash logs and the keychain are kept.
            DeleteFilesInCache(deleteModel: true, deleteCardsImages: true, deleteSectionsImages: true, deleteLogs: true, deletePersistenceFields: true);
            if (Engine.IsInitialLoading())
            {
                ApplicationMessage.CreateFirstLaunchFailedUpMessage();
            }
            else
            {
                ApplicationMessage.CreatePleaseRestartAppMessage();
            }
        }

        /// <summary>
        /// Вызывается, когда надо очистить все кеши движка.
        /// + Удаляем все данные в Persistency, что заставляет спросить клиента, бедете города и языки заново
        /// </summary>
        public static void ClearCacheFromDebug()
        {
            LpLogger.LOG_W("Cache was cleared from Debug");

            // Zeroed and saved before the cleanup. DeleteFilesInCache below leaves settings in
            // place, so these zeros persist.
            Engine.Instance.PersistenceFields.SelectedCityId = 0;
            Engine.Instance.PersistenceFields.SelectedLanguageId = 0;
            PersistenceCache.SavePersistenceFields();

            StopEngineAndSendEmergencyLogIfNeeded();

            DeleteFilesInCache(deleteModel: true, deleteCardsImages: true, deleteSectionsImages: true, deleteLogs: true);

            // эти два параметра используются для контроля необходимости рестартить приложение
            // при фиксе бага с ошибкой прогрузки движка при первом запуске на FirstLaunchAgreeToProceedMessageBox.
            Cache.DeleteFile("EngineInitializationsCount");
            Cache.DeleteFile("EngineSuccessfullyStartsCount");

            // обнуляем
            ModelCache.DeleteClientId();

            // Обнуляем настройку "Больше не спрашивать про промокод", чтобы спросить заново
            Engine.DoNotAskUserAboutPromoCodeAnymore = false;

            ApplicationMessage.CreatePleaseRestartAppMessage();
        }

        /// <summary>
        /// Вызывается, когда пришел wipe с рестартом
        /// </summary>
        public static void OnWipeWithRestartMessage()
        {
            LpLogger.LOG_W("Restart app dialog shown after wipe");

            StopEngineAndSendEmergencyLogIfNeeded();

            // Обнуляем настройку "Больше не спрашивать про промокод", чтобы спросить заново
            Engine.DoNotAskUserAboutPromoCodeAnymore = false;

            Cache.DeleteFile("EngineInitializationsCount");
            Cache.DeleteFile("EngineSuccessfullyStartsCount");

            ApplicationMessage.CreatePleaseRestartAppMessage();
        }

        /// <summary>
        /// Вызывается, когда у пользователя выбрали город и молча произошла ошибка в начале загрузки
        /// </summary>
        public static void OnFailedDuringInitialLoading()
        {
            // There is no IsRunning check. The model is dropped, but images and settings stay.
            DeleteFilesInCache(deleteModel: true);

            // Обнуляем настройку "Больше не спрашивать про промокод", чтобы спросить заново
            Engine.DoNotAskUserAboutPromoCodeAnymore = false;

            StopEngineAndSendEmergencyLogIfNeeded();

            ApplicationMessage.CreatePleaseRestartAppMessage();
        }

        /// <summary>
        /// Вызывается, когда НИКАК не удается получить clientId, а потом видим, что clientId = пустая строка
        /// </summary>
        public static void OnEmptyClientIdDetected()
        {
            DeleteFilesInCache(deleteModel: true);

            // Обнуляем настройку "Больше не спрашивать про промокод", чтобы спросить заново
            Engine.DoNotAskUserAboutPromoCodeAnymore = false;

            StopEngineAndSendEmergencyLogIfNeeded();

            Cache.DeleteFile("EngineInitializationsCount");
            Cache.DeleteFile("EngineSuccessfullyStartsCount");

            ApplicationMessage.CreatePleaseRestartAppMessage();
        }

        /// <summary>
        /// Пользователь вручную модифицировал модель в формате xml и поправил счётчик изменений,
        /// Теперь нужно удалить кэш модели и перезапустить приложение, чтобы при следующем
        /// запуске модели в кэше не было
        /// </summary>
        public static void OnModelInCacheWasModifiedManually()
        {
            // Залогируем, что произошла ошибка
            LpLogger.LOG_E("Model in cache was modified. Model will be deleted and app will be restarted.");

            // Удалим из кэша модель
            DeleteFilesInCache(deleteModel: true);

            // Больше не спрашиваем у клиента заново про промокод
            Engine.DoNotAskUserAboutPromoCodeAnymore = true;

            StopEngineAndSendEmergencyLogIfNeeded();

            // Покажем сообщение о том, что нужно перезапустить приложение
            ApplicationMessage.CreatePleaseRestartAppMessage();
        }

        /// <summary>
        /// Вызывается, когда клиент выбрал на экране с информацией о городе "Сменить город"
        /// </summary>
        public static void OnChangeCityOnInfoScreen()
        {
            LpLogger.LOG_I("Preparing to change city (user clicked ChangeCity on InfoScreen).");

            // Must run before DeleteFilesInCache, which deletes the model this value is read from.
            Engine.DoNotAskUserAboutPromoCodeAnymore = Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore;
            DeleteFilesInCache(deleteModel: true, deleteCardsImages: true, deleteSectionsImages: true);

            StopEngineAndSendEmergencyLogIfNeeded();

            ApplicationMessage.CreatePleaseRestartAppMessage();
        }

        /// <summary>
        /// Вызывается, когда клиент выбрал на экране с информацией о городе "Сменить язык"
        /// </summary>
        public static void OnChangeLanguageOnInfoScreen()
        {
            LpLogger.LOG_I("Preparing to change language (user clicked ChangeLanguage on InfoScreen).");

            // Read before the model is deleted, for the same reason as on a city change.
            Engine.DoNotAskUserAboutPromoCodeAnymore = Engine.Instance.Model.DoNotAskUserAboutPromoCodeAnymore;
            DeleteFilesInCache(deleteModel: true, deleteCardsImages: true, deleteSectionsImages: true);

            StopEngineAndSendEmergencyLogIfNeeded();

            ApplicationMessage.CreatePleaseRestartAppMessage();
        }

        /// <summary>
        /// Вызывается, когда нужно завершить все задачи в движке и отправить логи
        /// </summary>
        static async void StopEngineAndSendEmergencyLogIfNeeded(string log = null)
        {
            // The emergency log is sent only when a message is given. With null or empty, the
            // engine just stops.
            if (!String.IsNullOrEmpty(log))
            {
                // The log task runs on the thread pool and is not awaited, so it may still be
                // running after Engine.Instance.Stop returns.
                LpLogger.LOG_E(log);

                // Посылает Emergency log в режиме fire-and-forget
                System.Threading.Tasks.Task.Run(() => new SendLogsTask(isNecessarySend: true).DoTaskAndCatchExceptions());
            }
            // Останавливаем движок
            Engine.Instance.Stop();
        }

        /// <summary>
        /// Удалить различного вида файлы из кэша во время выполнения всякой фигни, типа того, 
        /// какой-нибудь reset engine и т.д.
        /// </summary>
        /// <param name="deleteModel">удалить ли модель</param>
        /// <param name="deleteCardsImages">удалить ли картинки на карточках</param>
        /// <param name="deleteSectionsImages">удалить ли картинки на секциях</param>
        /// <param name="deleteLogs">удалить ли логи</param>
        /// <param name="deletePersistenceFields">удалить ли настройки</param>
        /// <param name="deleteCrashLogs">удалить ли crash-логи</param>
        /// <param name="deleteKeychain">удалить ли идентификатор устройства из keychain</param>
        public static void DeleteFilesInCache(
            bool deleteModel = false,
            bool deleteCardsImages = false,
            bool deleteSectionsImages = false,
            bool deleteLogs = false,
            bool deletePersistenceFields = false,
            bool deleteCrashLogs = false,
            bool deleteKeychain = false)
        {
            // Each flag works on its own and any mix is allowed. With no flags, nothing is
            // deleted.
            if (deleteKeychain)
            {
                ModelCache.DeleteDeviceIdKeychain();
            }
            if (deleteModel)
            {
                // Deleting the model also clears the initial-loading-completed mark and the
                // geofencing data and module.
                EngineUtils.DeleteModelFromRAMAndCache();

                ApplicationInfoCache.DeleteInitialLoadingCompleted();

                GeofencingCache.Delete();
                Engine.GeofencingModule = null;
            }
            if (deleteLogs)
            {
                LpLogger.DeleteAllLogs();
            }
            if (deleteCardsImages)
            {
                ImagesCache.DeleteAllCardsImages();
                ImagesCache.DeleteAllGiftCertificatesImages();

                // In-memory image references are cleared too, so loaded cards do not keep showing
                // the deleted files.
                foreach (var card in Engine.Instance.Model.AllCards)
                {
                    card.PreviewImage.Image = null;
                    card.BigImage.Image = null;
                }
            }
            if (deleteSectionsImages)
            {
                ImagesCache.DeleteAllSectionsImages();

                foreach (var section in Engine.Instance.Model.Sections)
                {
                    section.HeaderImage.Image = null;
                }
            }
            // deleteCardsImages also removes delivery images and menu images here, after the
            // section images.
            if (deleteCardsImages)
            {
                ImagesCache.DeleteAllDeliveryImages();

                // The menu is optional. Without it, only the delivery image files are deleted.
                if (Engine.Instance.Model.Menu != null)
                {
                    foreach (var menuCategory in Engine.Instance.Model.Menu.Categories)
                    {
                        menuCategory.HeaderImage.Image = null;
                    }

                    foreach (var menuCategory in Engine.Instance.Model.Menu.Categories)
                    {
                        foreach (var card in menuCategory.Cards)
                        {
                            card.PreviewImage.Image = null;
                            card.BigImage.Image = null;
                        }
                    }
                }
            }
            if (deletePersistenceFields)
            {
                PersistenceCache.DeletePersistenceFields();
            }
        }

        /// <summary>
        /// Error types not listed below are ignored.
        /// </summary>
        public static void HandleErrorResponse(ErrorResponse response, Task task)
        {
            ErrorType errorType = response.ErrorType;
            switch (errorType)
            {
                // Every task except sendLogs necessarily fails if NotRegistered comes
                case ErrorType.NotRegistered:
                    // A SendLogsTask ignores NotRegistered. Every other task triggers the full
                    // reset.
                    if (task is SendLogsTask)
                    {
                        break;
                    }
                    LpLogger.LOG_E("Not registered came", null, task.ToString());
                    FailEventsHandler.OnNotRegisteredCame();
                    break;

                case ErrorType.ForceUpdate:
                    LpLogger.LOG_W("Force update from build " + LpBackend.Instance.PlatformConfiguration.BuildVersion + " to build " + response.UpdateInfo.UpdateBuild + " came.");
                    Engine.OnForceUpdateCame(response.UpdateInfo);
                    // Saved into the model and written to cache, so the update info survives a
                    // restart.
                    Engine.Instance.Model.SavedForceUpdateInfo = response.UpdateInfo;
                    ModelCache.SaveModel();
                    break;

                // Every task even sendLogs, necessarily fails if Internal Error comes
                case ErrorType.InternalError:
                    LpLogger.LOG_E("Internal Error came", null, task.ToString());
                    FailEventsHandler.OnInternalErrorCame();
                    break;

                // Every task even sendLogs, necessarily fails if Bad Request comes
                case ErrorType.BadRequest:
                    LpLogger.LOG_E("Bad Request came", null, task.ToString());
                    FailEventsHandler.OnBadRequest(task);
                    break;

                case ErrorType.Wipe:
                    LpLogger.LOG_E("Wipe error type came", null, task.ToString());
                    // Здесь нужно провести очистку. Баг в том, что мы очищаем modelChangesCounts 
                    // тогда, когда заканчивается очистка моделей, а таск возвращает сначала wipe
                    // И, если очистка моделей не успела закончиться, то всё пофиг - перезапускаем. 
                    // Если очистка моделей закончилась, мы всё сделаем, когда придёт SyncTask
                    //
                    // в wipePostProcess очищаем кеш с захардкоженным параметром deleteKeychain = false, 
                    // тк нам очистка кейчейна не нужна.
                    foreach (Wipe wipe in response.Wipes)
                    {
                        // All wipes in the response are applied before the restart message is
                        // shown.
                        ApplyWipeError(wipe);
                    }
                    FailEventsHandler.OnWipeWithRestartMessage();
                    break;

                // Every task even sendLogs, necessarily fails if Bad server comes
                case ErrorType.BadServer:
                    LpLogger.LOG_E("Bad server came. Server changed to " + response.ServerRoot, null, task.ToString());
                    FailEventsHandler.OnBadServer(response.ServerRoot);
                    break;
            }
        }

        public static void ApplyWipeError(Wipe wipe)
        {
            // Wipe is a flag set. Each test checks its own bits, so one value can trigger several
            // deletions.
            if ((wipe & Wipe.Keychain) == Wipe.Keychain)
            {
                DeleteFilesInCache(deleteKeychain: true);
                LpLogger.LOG_W("wipe-keychain came. Keychain will be deleted.");
            }
            if ((wipe & Wipe.Logs) == Wipe.Logs)
            {
                DeleteFilesInCache(deleteLogs: true);
                LpLogger.LOG_W("wipe-logs came. Logs and blackbox deleted.");
            }
            if ((wipe & Wipe.Model) == Wipe.Model)
            {
                DeleteFilesInCache(deleteModel: true);
                LpLogger.LOG_W("wipe-model came. Model file deleted.");
            }
            if ((wipe & Wipe.CardsImages) == Wipe.CardsImages)
            {
                DeleteFilesInCache(deleteCardsImages: true);
                LpLogger.LOG_W("wipe-cards-images came. All previews & big-card-images deleted. We will redownload them.");
            }
            if ((wipe & Wipe.SectionsImages) == Wipe.SectionsImages)
            {
                DeleteFilesInCache(deleteSectionsImages: true);
                LpLogger.LOG_W("wipe-sections-images came. All images deleted.");
            }
            if ((wipe & Wipe.All) == Wipe.All)
            {
                // Positional arguments are: model, card images, section images, logs, settings and
                // crash logs. The keychain is kept. Only a value holding every bit of Wipe.All
                // reaches here.
                DeleteFilesInCache(true, true, true, true, true, true);
                LpLogger.LOG_W("wipe-all came. All cache cleared.");
            }
        } 
    }
}
