/*
 * Drives the app's startup and background work by turning lifecycle events (start, resume,
 * minimize, stop, network change) into queued tasks on the shared TaskDispatcher, and tracks
 * progress in static state. Initialize creates the single instance, then Start calls InitEngine
 * and schedules one of two task chains, chosen by whether initial loading was ever completed, with
 * progress-bar updates between tasks. OnLoadingCompleted marks the engine Started, records
 * counters in ApplicationInfoCache, and either asks about restore points or continues to the
 * promo-code, slideshow or main-screen step. The many Schedule helpers decide which dispatcher
 * queue each task goes to, and the image helpers walk the model's sections, cards and menu under
 * Model.Lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BackendLibrary.Backend;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.EngineFolder.Tasks;
using BackendLibrary.Backend.ModelFolder.Geofencing;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.PaymentProcessing;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.EngineFolder
{
    public class Engine
    {
        /// <summary>
        /// Stays null until Initialize runs; if the constructor throws there, it keeps its previous
        /// value, and every static method that goes through Instance depends on it being set.
        /// </summary>
        private static Engine _instance;
        public static Engine Instance
        {
            get
            {
                return _instance;
            }
        }


        /// <summary>
        /// Shared lifecycle state read by IsRunning and IsInitialLoading; it moves Initializing →
        /// Starting in Start, and OnLoadingCompleted or PerformCommonLoadingAsync set it to
        /// Started.
        /// </summary>
        public static EngineState _state = EngineState.Stopped;
        /// <summary>
        /// Cached copy of the persisted "initial loading completed" flag, reloaded in Start and set
        /// in OnLoadingCompleted.
        /// </summary>
        private static bool _isInitialLoadingCompleted = false;
        private static bool _isFirstLaunch = true;
        /// <summary>
        /// Session-level promo-code opt-out, checked alongside the model's own flag in
        /// NeedToAskPromoCode; either one being true suppresses the question.
        /// </summary>
        public static bool DoNotAskUserAboutPromoCodeAnymore { get; set; }

        public static Pending LastPending = null;
        public static bool IsOnValidationScreen = false;

        /// <summary>
        /// Server-UTC milliseconds taken at the top of Start; OnLoadingCompleted subtracts it to
        /// measure how long startup took.
        /// </summary>
        public static long StartTimestamp = 0;
        public enum EngineState
        {
            Stopped,
            Initializing,
            Starting,
            Started,
        }

        public string FacebookLikeIosString;
        public static GeofencingModule GeofencingModule;

        public Model Model;
        public PersistenceFields PersistenceFields;
        public MessageCenter MessageCenter;
        public Analytics Analytics;
        public static NetworkState NetworkState;
        public PaymentProcessingModel PaymentProcessingModel;
        public static string ModelHash = "";

        /// <summary>
        /// Null until SwitchImageServer picks an entry from Model.ImageServers.
        /// </summary>
        public static ImageServer CurrentImageServer = null;

        public Engine()
        {
        }

        /// <summary>
        /// Errors from the constructor are logged and not rethrown, so callers must not assume
        /// Instance is non-null afterwards.
        /// </summary>
        public static void Initialize()
        {
            try
            {
                _instance = new Engine();
            }
            catch (Exception ex)
            {
                LpLogger.LOG_E("Cant initialize Engine", ex);
            }
        }

        public static int TeaspoonSimpleCardsCountToValidateWithBonusCard { get; set; }
        public Billing Billing{ get; set; }
        public bool WaitingForUpdateMenu { get; set; }

        /// <summary>
        /// True only when the model has no districts (null or empty) but does have at least one
        /// city.
        /// </summary>
        public bool IsOldMulticityFeature
        {
            get { return (Model.Districts == null || Model.Districts.Count == 0) && (Model.Cities != null && Model.Cities.Count != 0); }
        }


        /// <summary>
        /// Any state other than Stopped counts as running, so Start refuses to re-enter and Restart
        /// refuses to act while the engine is initializing, starting or started.
        /// </summary>
        public static bool IsRunning()
        {
            return _state == EngineState.Started || _state == EngineState.Starting || _state == EngineState.Initializing;
        }


        /// <summary>
        /// Builds fresh model objects and starts the dispatcher, then makes sure caches match the
        /// running build: any build number not already recorded counts as a first install or an
        /// update, and all cached model and persistence data is dropped.
        /// </summary>
        public void InitEngine()
        {
            _state = EngineState.Initializing;
            LpLogger.LOG_D("Trying to initialize Engine");

            Model = new Model();
            PersistenceFields = new PersistenceFields();
            MessageCenter = new MessageCenter();
            MessageCenter.IsMessageShowing = false;
            Analytics = new Analytics();
            NetworkState = NetworkState.NormalConnection;

            TaskDispatcher.Instance().Start();

            HintsCenter.Init();

            IsOnValidationScreen = false;
            

            int buildCode = LpBackend.Instance.PlatformConfiguration.BuildVersion;
            // The returned flag only chooses between the "update" and "first installation" log
            // wording below.
            bool doesAnyBuildExist = ApplicationInfoCache.PrintAllPreviousBuilds();
            bool hasBuild = ApplicationInfoCache.HasBuild(buildCode);

            if (!hasBuild)
            {
                LpLogger.LOG_I((doesAnyBuildExist) ? "No such build in cache. It is update" : "No such build in cache at all. It is first installation");
                // Deleting the model, the recorded builds and the persistence fields before saving
                // the current build means stale data from another build is never loaded; the new
                // build number is then the only one recorded.
                ModelCache.DeleteModel();
                ApplicationInfoCache.DeleteAllBuilds();
                PersistenceCache.DeletePersistenceFields();
                ApplicationInfoCache.SaveBuild(buildCode);
            }

            // Runs after the wipe above, so after a build change the save branch normally runs and
            // the current configuration is written as the new baseline.
            if (PersistenceCache.PersistenceFieldsExist())
            {
                PersistenceCache.LoadPersistenceFields();
                LpLogger.LOG_D("Loaded persistence fields from cache");
            }
            else
            {
                PersistenceCache.SavePersistenceFields();
                LpLogger.LOG_D("No persistence fields in cache were found. Current configuration was saved successfully");
            }

        }

        /// <summary>
        /// Entry point for a cold start. The timestamp and the initialization counter are updated
        /// before the IsRunning guard, so a call that is ignored because the engine is already
        /// running still counts as an initialization attempt.
        /// </summary>
        public void Start()
        {
            StartTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
            try
            {
                ApplicationInfoCache.IncrementEngineInitializationCount();
                if (IsRunning()) { return; }

                InitEngine();

                // Reads the persisted flag after InitEngine, so the build-change wipe has already
                // happened; _isFirstLaunch is its inverse for the rest of the session.
                _isInitialLoadingCompleted = ApplicationInfoCache.IsInitialLoadingCompleted();
                _isFirstLaunch = !_isInitialLoadingCompleted;

                _state = EngineState.Starting;
                LpLogger.LOG_D("Trying to start Engine");

                // True here because state is Starting and the persisted flag is false. This chain
                // stops at localization (30%); it never schedules EngineLoadingFinishedTask, so
                // the rest of first-launch loading needs other scheduling, for example
                // ScheduleFirstLaunchNecessaryTasks.
                if (IsInitialLoading())
                {
                    LpLogger.LOG_I("Will perform first loading..");
                    LpBackend.Instance.Frontend.SetLoadingScreenProgressBarValue(5);

                    ScheduleTaskWithProgressbarValue(new SmartPingTask(true), 10);

                    ScheduleTaskWithProgressbarValue(new RegisterTask(), 20);

                    ScheduleTaskWithProgressbarValue(new GetI18NTask(true), 30);

                    // Clears leftover image files on first loading, since the build wipe above
                    // covers model and persistence data but not images.
                    ImagesCache.DeleteGarbage();
                }
                else
                {
                    // Common loading restores everything from cache, steps the bar to 40, 60, 70
                    // and 100, and only then queues network work (ping, user data, sync, logs,
                    // social profiles), so the app can open before the server answers.
                    LpLogger.LOG_I("Will perform common loading..");
                    LpBackend.Instance.Frontend.SetLoadingScreenProgressBarValue(10);

                    ScheduleTaskWithProgressbarValue(new LoadModelFromCacheTask(), 40);
                    ScheduleTaskWithProgressbarValue(new LoadImagesOnLoadingScreenTask(false), 60);
                    ScheduleTaskWithProgressbarValue(new LoadI18NTask(), 70);
                    ScheduleTask(new SetProgressBarTask(100));
                    ScheduleTask(new EngineLoadingFinishedTask());
                    ScheduleTask(new SmartPingTask(false));
                    ScheduleTask(new SendUserDataTask());
                    ScheduleTask(new SyncTask());

                    ScheduleTask(new RefreshMainScreenTask());
                    ScheduleTask(new SaveModelToCacheTask());
                    ScheduleTask(new SendLogsTask(false, false));
                    ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.FacebookAccount));
                    ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.VkontakteAccount));
                }
            }
            catch (Exception ex) { FailEventsHandler.OnEngineInitializationFailed(ex); }
        }

        /// <summary>
        /// Loads the model, texts and loading-finished step on the calling thread, each through
        /// DoTaskAndCatchExceptions, then sets Started directly. Unlike Start it does not check
        /// IsRunning, update the initialization counter or set StartTimestamp, and only the
        /// follow-up network and image work is queued.
        /// </summary>
        public void PerformCommonLoadingAsync()
        {
            InitEngine();
            NetworkState = NetworkState.NormalConnection;
            TaskDispatcher.Instance().Start();
            HintsCenter.Init();
            new LoadModelFromCacheTask().DoTaskAndCatchExceptions();
            new LoadI18NTask().DoTaskAndCatchExceptions();
            new EngineLoadingFinishedTask().DoTaskAndCatchExceptions();
            _state = EngineState.Started;
            ScheduleTask(new LoadImagesOnLoadingScreenTask(true));
            ScheduleTask(new SmartPingTask(false));
            ScheduleTask(new SendUserDataTask());
            ScheduleTask(new SyncTask());

            ScheduleTask(new RefreshMainScreenTask());
            ScheduleTask(new SaveModelToCacheTask());
            ScheduleTask(new SendLogsTask(false, false));
            ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.FacebookAccount));
            ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.VkontakteAccount));
        }

        /// <summary>
        /// Pending tasks are cancelled first so work scheduled before minimizing does not run on
        /// top of the restart or resync chosen below.
        /// </summary>
        public void OnApplicationResumed()
        {
            try
            {
                TaskDispatcher.Instance().CancelTasks();
                // Restart does nothing while IsRunning is true, so this path only restarts when
                // OnApplicationMinimized already stopped the engine; if the engine is still
                // Initializing or Starting, Restart just logs a warning.
                if (IsInitialLoading())
                {
                    LpLogger.LOG_W("Application is resuming during initial loading. Engine will be restarted.");
                    Restart();
                    return;
                }
                // A fully started engine is not restarted; it pings the server, resyncs, refreshes
                // and saves the model, and sends logs again.
                if (_state == EngineState.Started)
                {
                    LpLogger.LOG_I("Application is resumed");
                    NetworkState = NetworkState.NormalConnection;
                    ScheduleTask(new SmartPingTask(false));
                    ScheduleUberSync();
                    ScheduleSendLogs(false);
                    ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.FacebookAccount));
                    ScheduleTask(new DownloadSocialAccountUserInfoTask(Model.VkontakteAccount));
                }
                else  // loading finished, but main screen not visible
                {
                    LpLogger.LOG_I("Application is resuming during common loading on loading screen. Engine will be restarted.");
                    // Reached when initial loading is done but state is not Started, for example
                    // Starting during common loading; Stop then Start reruns common loading from
                    // cache. If state is already Stopped, Stop only logs a warning and Start still
                    // runs.
                    Stop();
                    Start();
                }
            }
            catch (Exception) { FailEventsHandler.OnFailedDuringInitialLoading(); }
        }

        /// <summary>
        /// The engine is stopped only during initial loading, so IsInitialLoading stays true and
        /// the next resume goes through Restart; after that phase it keeps its state and only loses
        /// its queued tasks.
        /// </summary>
        public void OnApplicationMinimized()
        {
            TaskDispatcher.Instance().CancelTasks();
            if (IsInitialLoading())
            {
                Stop();
                LpLogger.LOG_W("Application was minimized during initial loading. Engine will be restarted at next launch.");
                return;
            }
            LpLogger.LOG_I("Application was minimized.");
        }

        /// <summary>
        /// State is set to Stopped before the dispatcher is stopped, so IsRunning already reports
        /// false while the workers shut down; logs and the blackbox are then dumped.
        /// </summary>
        public void Stop()
        {
            if (!IsRunning())
            {
                LpLogger.LOG_W("Trying to stop Engine, but Engine is already stopped");
                return;
            }
            _state = EngineState.Stopped;
            LpLogger.LOG_I("Trying to stop Engine");
            TaskDispatcher.Instance().Stop();
            EngineUtils.DumpLogsAndBlackBox();
            HintsCenter.IsShowingHintNow = false;
        }

        // restart - routine for failed initial loading
        public void Restart()
        {
            // Only acts on a stopped engine; asks the frontend to restart the UI and then runs a
            // full Start, which goes back through InitEngine and picks the loading chain again.
            if (IsRunning())
            {
                LpLogger.LOG_W("Trying to restart Engine, but Engine is already running: " + _state);
                return;
            }
            LpLogger.LOG_W("Engine will be restarting now");
            LpBackend.Instance.Frontend.RestartApplication();
            Start();

        }

        /// <summary>
        /// Persists the completed flag only the first time, so later starts take the common-loading
        /// branch of Start; the success counter updated here is what IsFirstLaunchInHistory
        /// compares to 1.
        /// </summary>
        public void OnLoadingCompleted()
        {
            if (IsInitialLoading())
            {
                _isInitialLoadingCompleted = true;
                ApplicationInfoCache.SetInitialLoadingCompleted();
            }
            _state = EngineState.Started;
            ApplicationInfoCache.IncrementEngineSuccessfullyStartsCount();

            //Analytics
            Analytics.SET_VALUE(AnalyticsOption.AnalyticsValues.PublicClientId, Model.PublicId);
            Analytics.SET_VALUE(AnalyticsOption.AnalyticsValues.PartnerId, LpBackend.Instance.PlatformConfiguration.PartnerId);

            // Milliseconds are divided by 1000, so the value is whole seconds: a start that took
            // 90,500 ms gives 90, which is over 60 and triggers the warning below.
            long loadingTimeMs = (LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - StartTimestamp) / 1000; //convert ms to s
            LpLogger.LOG_D(Model.ToString());
            if (loadingTimeMs > 60)
            {
                LpLogger.LOG_W("Engine was started in more than 1 minute");
            }
            LpLogger.LOG_I("Engine was started in " + loadingTimeMs + " s. " +
                           "Starts count initial = " + ApplicationInfoCache.GetEngineInitializationCount() + ", " +
                           "succesfully = " + ApplicationInfoCache.GetEngineSuccessfullyStartsCount());
            // Preview images are queued before any dialog or navigation so the main screen can
            // fill in while the user answers prompts.
            ScheduleLoadMainScreenImages();
            // When the restore-points question is shown, this method returns without navigating;
            // ContinueLoadingCompletedMethod is public and static so it can be called once that
            // message is handled.
            if (IsFirstLaunchInHistory() && Model.IsFeatureActive("ask-restore-points-at-first-install"))
            {
                ApplicationMessage.CreateAskRestorePointsAtFirstInstallMessage();
                return;
            }
            ContinueLoadingCompletedMethod();
        }

        /// <summary>
        /// Last step after loading: it optionally asks for a promo code, then shows the welcome
        /// slideshow on a first launch when that feature is active, or else leaves the loading
        /// screen. The same slideshow-or-navigate choice is repeated inside the callback so it runs
        /// only after the promo dialog is answered.
        /// </summary>
        public static void ContinueLoadingCompletedMethod()
        {
            if (NeedToAskPromoCode() && Instance.Model.PromoCodeEnabled)
            {
                ApplicationMessage.CreateAskPromoCodeMessage(Instance.Model.TextToAskPromoCode,
                    () =>
                    {
                        // Both the model flag and the static flag are set, and the model is saved
                        // at once, so the question is not repeated in this session or after a
                        // restart.
                        Instance.Model.DoNotAskUserAboutPromoCodeAnymore = true;
                        DoNotAskUserAboutPromoCodeAnymore = true;
                        ScheduleSaveModelImmediately();

                        if (Instance.Model.IsFeatureActive("welcome-screen-slideshow") && IsFirstLaunchInHistory())
                        {
                            LpBackend.Instance.Frontend.ShowSlideshowScreen();
                            return;
                        }
                        EngineUtils.NavigateFromLoadingScreen();
                    });

                return;
            }
            if (Instance.Model.IsFeatureActive("welcome-screen-slideshow") && IsFirstLaunchInHistory())
            {
                LpBackend.Instance.Frontend.ShowSlideshowScreen();
                return;
            }
            EngineUtils.NavigateFromLoadingScreen();
        }

        /// <summary>
        /// Asks only within one hour (60 * 60 * 1000 = 3,600,000 ms) of the model's first-install
        /// timestamp and only if neither opt-out flag is set. Example: installed 30 minutes ago
        /// gives 1,800,000 ≤ 3,600,000, so the flags decide; installed two hours ago gives false at
        /// once.
        /// </summary>
        private static bool NeedToAskPromoCode()
        {
            if (LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) - Instance.Model.FirstInstallTimestamp <= 60 * 60 * 1000)
            {
                LpLogger.LOG_D("Promo-code flags: Model = " +
                               Instance.Model.DoNotAskUserAboutPromoCodeAnymore +
                               " Engine = " +
                               DoNotAskUserAboutPromoCodeAnymore);
                return !Instance.Model.DoNotAskUserAboutPromoCodeAnymore && !DoNotAskUserAboutPromoCodeAnymore;
            }
            LpLogger.LOG_D("No need to ask promo-code because of too big diff in timestamps");
            return false;
        }

        /// <summary>
        /// Both conditions must hold: this is the first successful start recorded locally (count
        /// exactly 1, so after OnLoadingCompleted has run once), and the server also reports a
        /// first launch.
        /// </summary>
        public static bool IsFirstLaunchInHistory()
        {
            return ApplicationInfoCache.GetEngineSuccessfullyStartsCount() == 1 && Instance.Model.IsFirstLaunchFromServer;
        }

        /// <summary>
        /// Continues the first-launch progress bar from where Start's initial branch left it (30%),
        /// after the optional language (30%) and city (40%) steps, up to 100%, and queues a log
        /// send that is marked necessary.
        /// </summary>
        public static void ScheduleFirstLaunchNecessaryTasks()
        {
            ScheduleTaskWithProgressbarValue(new GetPartnerInfoTask(true), 50);

            ScheduleTaskWithProgressbarValue(new SyncTask(true), 55);

            ScheduleTaskWithProgressbarValue(new SaveModelToCacheTask(), 60);
            ScheduleTaskWithProgressbarValue(new LoadImagesOnLoadingScreenTask(true), 90);
            ScheduleTaskWithProgressbarValue(new EngineLoadingFinishedTask(), 100);
            ScheduleSendLogs(true);
        }

		/// <summary>
		/// Same chain as ScheduleFirstLaunchNecessaryTasks without partner info or progress-bar
		/// updates, for use after SMS verification.
		/// </summary>
		public static void ScheduleAfterSmsVerificationNecessaryTasks()
		{
            ScheduleTask(new SyncTask(true));
            ScheduleTask(new SaveModelToCacheTask());
            ScheduleTask(new LoadImagesOnLoadingScreenTask(true));
            ScheduleTask(new EngineLoadingFinishedTask());
            ScheduleSendLogs(true);
		}

        public static void ScheduleDownloadAvailableLanguagesTaskFirstLaunch()
        {
            ScheduleTaskWithProgressbarValue(new DownloadAvailableLanguagesTask(true), 30);
        }

        public static void ScheduleDownloadAvailableCitiesTaskFirstLaunch()
        {
            ScheduleTaskWithProgressbarValue(new DownloadAvailableCitiesTask(true), 40);
        }

        /// <summary>
        /// Sync is followed by a main-screen refresh and a model save so the screen and the cache
        /// both reflect what the sync brought back.
        /// </summary>
        public static void ScheduleUberSync()
        {
            ScheduleTask(new SyncTask());
            ScheduleTask(new RefreshMainScreenTask());
            ScheduleTask(new SaveModelToCacheTask());
        }

        //callbacks on async requests
        public static void ScheduleThreeSyncWithSleep()
        {
            for (int i = 0; i < 3; i++)
            {
                if (i == 0)
                {
                    ScheduleTaskImmediately(new SyncTask());
                }
                else
                {
                    ScheduleUberSync();
                }
                ScheduleTask(new SleepTask(5000));
            }
        }

        public static void ScheduleTask(Task task)
        {
            TaskDispatcher.Instance().AddTask(task);
        }

        /// <summary>
        /// The progress update is queued right after its task, so the bar reaches the given percent
        /// only once the dispatcher has handled that task.
        /// </summary>
        public static void ScheduleTaskWithProgressbarValue(Task task, int percent)
        {
            ScheduleTask(task);
            ScheduleTask(new SetProgressBarTask(percent));
        }

        public static void ScheduleUpdateTexts()
        {
            ScheduleTask(new GetI18NTask(false));
        }

        public static void ScheduleUpdatePartnerInfo()
        {
            ScheduleTask(new GetPartnerInfoTask(false));
        }

        public static void ScheduleSync()
        {
            ScheduleTask(new SyncTask());
        }

        public static void ScheduleSendLogs(bool necessarySend) { ScheduleTask(new SendLogsTask(necessarySend, false)); }
        public static void ScheduleSyncImmediately() { ScheduleTaskImmediately(new SyncTask()); }

        public static void ScheduleTaskImmediately(Task task)
        {
            TaskDispatcher.Instance().AddHighPriorityTask(task);
        }

        /// <summary>
        /// If the dispatcher reports no available thread, nothing is queued and the save is skipped
        /// without any message; the same holds for ScheduleLoadModelImmediately.
        /// </summary>
        public static void ScheduleSaveModelImmediately()
        {
            if (TaskDispatcher.Instance().IsThreadAvailable())
            {
                TaskDispatcher.Instance().AddFastCacheTask(new SaveModelToCacheTask());
            }
        }

        public static void ScheduleLoadModelImmediately()
        {
            if (TaskDispatcher.Instance().IsThreadAvailable())
            {
                TaskDispatcher.Instance().AddFastCacheTask(new LoadModelFromCacheTask());
            }
        }

        /// <summary>
        /// A cached image is read back through the fast cache queue; otherwise a download is queued
        /// through the dispatcher's duplicate-checking call rather than plain AddTask.
        /// </summary>
        public static void ScheduleLoadLpImage(LPImage image)
        {
            if (ImagesCache.ImageExists(image))
            {
                TaskDispatcher.Instance().AddFastCacheTask(new LoadImagesFromCacheTask(image));
            }
            else
            {
                TaskDispatcher.Instance().AddWithDuplicateCheck(new DownloadImageFromInetTask(image));
            }
        }

        /// <summary>
        /// Same cache check as ScheduleLoadLpImage, but a missing image goes to the high-priority
        /// queue with no duplicate check.
        /// </summary>
        public static void ScheduleHighPriorityLoadLpImage(LPImage image)
        {
            if (ImagesCache.ImageExists(image))
            {
                TaskDispatcher.Instance().AddFastCacheTask(new LoadImagesFromCacheTask(image));
            }
            else
            {
                TaskDispatcher.Instance().AddHighPriorityTask(new DownloadImageFromInetTask(image));
            }
        }

        /// <summary>
        /// Already-loaded images are skipped; cached ones are queued one by one for cache loading,
        /// while downloads are collected and handed over as one list. Each list entry must be
        /// non-null because IsLoaded is called on it, and an empty list is still passed to the
        /// dispatcher.
        /// </summary>
        public static void ScheduleHighPriorityLoadLpImages(List<LPImage> images)
        {
            List<Task> tasks = new List<Task>(images.Count);
            foreach (LPImage image in images)
            {
                if (!image.IsLoaded())
                {
                    if (ImagesCache.ImageExists(image))
                    {
                        TaskDispatcher.Instance().AddFastCacheTask(new LoadImagesFromCacheTask(image));
                    }
                    else
                    {
                        tasks.Add(new DownloadImageFromInetTask(image));
                    }
                }
            }
            TaskDispatcher.Instance().AddHighPriorityListOfTasks(tasks);
        }

        /// <summary>
        /// Null, already-loaded and cached images are ignored, so this can be called over whole
        /// card lists without filtering first; downloads are queued with the extra false argument
        /// and the duplicate check.
        /// </summary>
        public static void ScheduleDownloadImageFromInetInBackground(LPImage image)
        {
            if (image == null || image.IsLoaded() || ImagesCache.ImageExists(image))
            {
                return;
            }
            TaskDispatcher.Instance().AddWithDuplicateCheck(new DownloadImageFromInetTask(image, false));
        }


        /// <summary>
        /// For each parent section it loads min(CardsCountToShow, Cards.Count) preview images, or
        /// all cards when the section has child sections. Example: CardsCountToShow 3 and 10 cards
        /// gives 3 previews, but 10 if any child section exists.
        /// </summary>
        public static void ScheduleLoadMainScreenImages()
        {
            lock (Model.Lock)
            {
                if (Instance.Model.SortedSections != null)
                {
                    //amount for show image is equal to 1, so we take only 1 for each parent section
                    //but if concept without categories is used, we need to load all third level cards
                    foreach (var section in Instance.Model.SortedSections)
                    {
                        if (section is ChildSection && (section as ChildSection).NeedToShowImage)
                        {
                            ScheduleLoadLpImage(section.HeaderImage);
                        }
                    }

                    foreach (var parentSection in Instance.Model.SortedSections.OfType<ParentSection>())
                    {
                        int loadCount = Math.Min(parentSection.CardsCountToShow, parentSection.Cards.Count);
                        if (parentSection.ChildSections.Count > 0)
                        {
                            loadCount = parentSection.Cards.Count;
                        }
                        for (int i = 0; i < loadCount; i++)
                        {
                            ScheduleLoadLpImage(parentSection.Cards[i].PreviewImage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Queues background work from most to least visible: section headers, every card preview,
        /// big images of the first cards of parent sections (same count rule as
        /// ScheduleLoadMainScreenImages), invite-friends and partner-info images, menu headers, and
        /// big images of all cards only on Wi-Fi.
        /// </summary>
        public static void ScheduleDownloadMissingHighPriorityImagesInBackground()
        {
            lock (Model.Lock)
            {
                if (Instance.Model != null && Instance.Model.SortedSections != null)
                {
                    //download section header images
                    foreach (var section in Instance.Model.SortedSections)
                    {
                        if (section is ChildSection && (section as ChildSection).NeedToShowImage)
                        {
                            ScheduleLoadLpImage(section.HeaderImage);
                        }
                    }

                    //download section cards preview
                    foreach (var section in Instance.Model.SortedSections)
                    {
                        foreach (var card in section.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.PreviewImage);
                        }
                    }

                    //download parent section first N cards big image
                    foreach (var parentSection in Instance.Model.SortedSections.OfType<ParentSection>())
                    {
                        int loadCount = Math.Min(parentSection.CardsCountToShow, parentSection.Cards.Count);
                        if (parentSection.ChildSections.Count > 0)
                        {
                            loadCount = parentSection.Cards.Count;
                        }
                        for (int i = 0; i < loadCount; i++)
                        {
                            ScheduleDownloadImageFromInetInBackground(parentSection.Cards[i].BigImage);
                        }
                    }
                }

                //download invite social networks title image
                AbstractCard inviteFriendsCard = Instance.Model.ShownCards.FirstOrDefault(
                    card => card is InviteFriendCard);
                // Uses the first InviteFriendCard found in ShownCards; when there is none, nothing
                // is queued.
                if (inviteFriendsCard != null)
                {
                    ScheduleLoadLpImage(inviteFriendsCard.BigImage);
                }

                if (Instance.Model.PartnerInfo.InfoScreenImage != null) //partner info screen may not be loaded yet
                {
                    ScheduleLoadLpImage(Instance.Model.PartnerInfo.InfoScreenImage);
                }

                //download menu categories header images
                if (Instance.Model != null && Instance.Model.Menu != null)
                {
                    // Categories are sorted before their headers are queued, so headers download
                    // in that sorted order.
                    Instance.Model.Menu.SortCategories();
                    foreach (var category in Instance.Model.Menu.Categories)
                    {
                        ScheduleDownloadImageFromInetInBackground(category.HeaderImage);
                    }
                }

                //only if we are on wi-fi we will download all images in background on partner start
                if (LpBackend.Instance.PlatformConfiguration.IsConnectedViaWiFi() && Instance.Model != null &&
                    Instance.Model.SortedSections != null)
                {
                    foreach (var section in Instance.Model.SortedSections)
                    {
                        foreach (var card in section.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.BigImage);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same layering as the high-priority variant but covering everything and not limited to
        /// Wi-Fi: section headers, all previews, then all big images, followed by menu headers,
        /// menu card previews and menu big images, so every small image is queued before any large
        /// one in each group.
        /// </summary>
        public static void ScheduleDownloadAllMissingImagesInBackground()
        {
            lock (Model.Lock)
            {
                //download sections
                if (Instance.Model != null && Instance.Model.SortedSections != null)
                {
                    foreach (var section in Instance.Model.SortedSections)
                    {
                        if (section is ChildSection && (section as ChildSection).NeedToShowImage)
                        {
                            ScheduleLoadLpImage(section.HeaderImage);
                        }
                    }

                    foreach (var section in Instance.Model.SortedSections)
                    {
                        foreach (var card in section.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.PreviewImage);
                        }
                    }

                    //download all big images
                    foreach (var section in Instance.Model.SortedSections)
                    {
                        foreach (var card in section.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.BigImage);
                        }
                    }
                }

                //download menu
                if (Instance.Model != null && Instance.Model.Menu != null)
                {
                    //first load header images
                    Instance.Model.Menu.SortCategories();
                    foreach (var category in Instance.Model.Menu.Categories)
                    {
                        ScheduleDownloadImageFromInetInBackground(category.HeaderImage);
                    }

                    foreach (var category in Instance.Model.Menu.SortedCategories)
                    {
                        foreach (var card in category.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.PreviewImage);
                        }
                    }

                    //then load full images
                    foreach (var category in Instance.Model.Menu.SortedCategories)
                    {
                        foreach (var card in category.Cards)
                        {
                            ScheduleDownloadImageFromInetInBackground(card.BigImage);
                        }
                    }
                }

                if (Instance.Model.PartnerInfo.InfoScreenImage != null
                ) //partner info screen may not be loaded yet
                {
                    ScheduleLoadLpImage(Instance.Model.PartnerInfo.InfoScreenImage);
                }
            }
        }

        /// <summary>
        /// Returns without queuing anything when the model has no menu; otherwise every category
        /// header goes through the high-priority batch path.
        /// </summary>
        public static void ScheduleHighPriorityLoadMenuCategoriesImages()
        {
            lock (Model.Lock)
            {
                if (Instance.Model.Menu == null) { return; }

                var images = Instance.Model.Menu.Categories.Select(category => category.HeaderImage).ToList();
                ScheduleHighPriorityLoadLpImages(images);
            }
        }

        public static void ScheduleHighPriorityLoadGiftCertificateImages()
        {
            lock (Model.Lock)
            {
                if (Instance.Model.GiftCertificateImages == null) { return; }

                // Sorts the model's own list in place under the lock, so the priority order
                // persists in the model as well as deciding which previews are queued first.
                Instance.Model.GiftCertificateImages.Sort(AbstractCard.PriorityComparator);
                var images = Instance.Model.GiftCertificateImages.Select(image => image.PreviewImage).ToList();
                ScheduleHighPriorityLoadLpImages(images);
            }
        }

        /// <summary>
        /// Guards on the model's menu but reads images from the category argument, which must not
        /// be null.
        /// </summary>
        public static void ScheduleLoadMenuCardsPreviewImages(MenuCategory category)
        {
            lock (Model.Lock)
            {
                if (Instance.Model.Menu == null)
                {
                    return;
                }
                var images = category.Cards.Select(card => card.PreviewImage).ToList();
                ScheduleHighPriorityLoadLpImages(images);
            }
        }

        public static void ScheduleHighPriorityLoadAbstractSectionPreviewImages(AbstractSection section)
        {
            lock (Model.Lock)
            {
                var images = section.Cards.Select(card => card.PreviewImage).ToList();
                ScheduleHighPriorityLoadLpImages(images);
            }
        }

        public static void OnPoliteUpdateCame(UpdateInfo updateInfo)
        {
            LpLogger.LOG_I("Polite update from build " + LpBackend.Instance.PlatformConfiguration.BuildVersion +
                           " to build " + updateInfo.UpdateBuild + " came.");
            ApplicationMessage.CreatePoliteUpdateMessage(updateInfo);
        }

        /// <summary>
        /// The dispatcher is stopped before the message is created, so no queued work runs while
        /// the forced update is pending.
        /// </summary>
        public static void OnForceUpdateCame(UpdateInfo updateInfo)
        {
            TaskDispatcher.Instance().Stop();
            ApplicationMessage.CreateForceUpdateMessage(updateInfo);
        }

        //feedback after BC
        public static void AddFeedbackRecord(string text, int grade, FeedbackType feedbackType, int ccid, int orderId, int salesOutletId)
        {
            LpLogger.LOG_I("Adding feedback after BC. grade: " + grade + ", text:" + text);
            if (grade < 1 || grade > 5)
            {
                LpLogger.LOG_W("Wrong feedback after BC grade: " + grade);
                return;
            }

            FeedbackRecord record = new FeedbackRecord(ccid, text, grade, feedbackType, orderId, salesOutletId);
            LastPending = null;
            lock (Model.Lock)
            {
                Instance.Model.FeedbackRecords.Add(record);
            }
            ScheduleSaveModelImmediately();
            ScheduleTaskImmediately(new SyncTask());
        }

        /// <summary>
        /// Accepts any string that parses as a non-negative Int32: "42" returns true, "-5" false,
        /// "abc" or "99999999999" false from the caught format or overflow error, and null true,
        /// because Convert.ToInt32 returns 0 for null.
        /// </summary>
        public static bool IsCorrectPromoCode(string enteredPromoCode)
        {
            try
            {
                int promoCodeValue = Convert.ToInt32(enteredPromoCode);
                if (promoCodeValue < 0) { return false; }
            }
            catch (Exception) { return false; }
            return true;
        }

        public static bool IsInitialLoadingCompleted()
        {
            return _isInitialLoadingCompleted;
        }

        public static bool IsFirstLaunch()
        {
            return _isFirstLaunch;
        }

        /// <summary>
        /// True only while the persisted first load has not finished and the engine is not Started;
        /// once loading completes this stays false for all later sessions.
        /// </summary>
        public static bool IsInitialLoading()
        {
            return (_state == EngineState.Starting || _state == EngineState.Initializing ||
                    _state == EngineState.Stopped) && !_isInitialLoadingCompleted;
        }

        public static string ToString()
        {
            StringBuilder res = new StringBuilder();
            res.AppendLine("=================== CURRENT ENGINE ===================");
            res.AppendLine(" - EngineState: " + _state);
            res.AppendLine(" - IsFirstLaunch: " + IsFirstLaunch());
            res.AppendLine(" - IsInitialLoading: " + IsInitialLoading());
            res.AppendLine(" - IsInitialLoadingCompleted: " + IsInitialLoadingCompleted());
            res.AppendLine("===================== END ENGINE =====================");
            return res.ToString();
        }

	    /// <summary>
	    /// Moves round-robin through Model.ImageServers. Example: with 3 servers and the current
	    /// one at index 2, the next index 3 wraps to 0. A null or unknown current server gives
	    /// IndexOf -1, so the first server is chosen; the list needs at least one entry.
	    /// </summary>
	    public static void SwitchImageServer()
        {
            int currentImageServerIndex = Instance.Model.ImageServers.IndexOf(CurrentImageServer);
            int newImageServerIndex = currentImageServerIndex + 1;
            if (newImageServerIndex >= Instance.Model.ImageServers.Count)
            {
                newImageServerIndex = 0;
            }
            CurrentImageServer = Instance.Model.ImageServers[newImageServerIndex];
            LpLogger.LOG_W("Changing image server to " + CurrentImageServer);
        }

        /// <summary>
        /// Losing the connection pauses the internet workers and cancels the main worker's running
        /// task; any other state resumes the internet workers.
        /// </summary>
        public static void SetConnectionType(NetworkState state)
        {
            NetworkState = state;
            if (NetworkState == BackendLibrary.Backend.EngineFolder.Network.NetworkState.NoInternetConnection)
            {
                TaskDispatcher.Instance().PauseInternetWorkers();
                TaskDispatcher.Instance().CancelCurrentTaskOfMainWorker();
            }
            else
            {
                TaskDispatcher.Instance().ResumeInternetWorkers();
            }
        }
    }
}
