/*
 * Acts as the single backend object the app screens talk to: it is created once and then exposes
 * model data held by Engine.Instance, and turns screen events into hint, message, analytics, save
 * and sync calls. Nearly every member reads Engine.Instance.Model on each access, so values
 * reflect the current model and no copies are kept here. Initialize has to run before the
 * model-backed members are used; the Instance getter calls it with default configuration and
 * frontend if nobody has. Section and gift certificate lists are read under Model.Lock. Screen
 * handlers walk through hints in a fixed order and fall back to the message queue or a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.BlackboxFolder;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Frontend;
using BackendLibrary.LogFolder;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.QuestionProxy;
using BackendLibrary.SocialNetworks;
using BackendLibrary.Utils.i18n;
using Frontend;

namespace BackendLibrary {
	public partial class LpBackend {

		/// <summary>
		/// Set only by Initialize, and stays null until then; IsInitialized and IsEngineRunning
		/// read it without triggering lazy creation.
		/// </summary>
		private static LpBackend _instance;

		/// <summary>
		/// Returns false when no instance exists yet, and also when the engine check throws,
		/// because the exception is logged and treated as not running.
		/// </summary>
		public static bool IsEngineRunning() {
			try {
				return _instance != null && Engine.IsRunning();
			}
			catch (Exception e) {
				LpLogger.LOG_E("Cant detect LpBackend status", e);
				return false;
			}
		}

		/// <summary>
		/// Creates the backend on first access, then checks whether the engine still exists but
		/// lost its model (engine stopped, a frontend context present, and that context is not one
		/// of the start screens). In that case it reloads the model and restarts the frontend.
		/// </summary>
		public static LpBackend Instance {
			get {
				if (_instance == null) {
					Initialize (new LpPlatformConfiguration (), new LpFrontend ());
				}
				if (!AndroidFlagBackendAlreadyRestarted && (Engine.Instance != null) && (Engine.Instance.Model == null) && (LpFrontend.Context != null) && !Engine.IsRunning () && !((LpFrontend.Context is StartApplication) || (LpFrontend.Context is global::Frontend.Activities.StartActivity))) {
					// The flag is raised around the reload and restart, so any read of Instance
					// made during those calls skips this block instead of starting the same
					// restart again.
					AndroidFlagBackendAlreadyRestarted = true;
					Engine.Instance.PerformCommonLoadingAsync ();
					LpFrontend.RestartFrontendAfterSystemKilling ();
					AndroidFlagBackendAlreadyRestarted = false;
				}
				return _instance;
			}
		}

		public static bool IsInitialized() {
			return _instance != null;
		}

		/// <summary>
		/// Builds a fresh platform configuration on each call, so it works even before Initialize
		/// has run.
		/// </summary>
		public static int GetBuildVersion() {
			return new LpPlatformConfiguration ().BuildVersion;
		}

		public static string GetServerAddress() {
			// The setting LP_SERVER_URL points this request at the same server as the others.
			var url = System.Environment.GetEnvironmentVariable ("LP_SERVER_URL");
			// A non-empty environment setting takes precedence over the build type. Without it,
			// debug builds use the test server and all other builds use the release server.
			if (!string.IsNullOrEmpty (url)) {
				return Server.GetServerByUrl (url).UrlPost;
			}
			if (new LpPlatformConfiguration ().IsDebugConfiguration) {
				return Server.TEST_SERVER.UrlPost;
			} else {
				return Server.RELEASE_SERVER.UrlPost;
			}
		}

		public static void Initialize(IPlatformConfiguration platformConfiguration, IFrontend frontend) {
			try {
				// _instance is assigned before Engine.Initialize runs, so reads of Instance during
				// engine setup find it non-null and do not call Initialize again. A failure is
				// only logged, which leaves _instance set if the constructor succeeded.
				_instance = new LpBackend (platformConfiguration, frontend);
				Engine.Initialize ();
			} catch (Exception e) {
				LpLogger.LOG_E ("Cant initialize LpBackend", e);
			}
		}

		public ApplicationScreenType CurrentScreenType = ApplicationScreenType.Default;
		/// <summary>
		/// Initialized with the current time in milliseconds when the backend is constructed.
		/// </summary>
		public long _lastDoneButtonTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
		public Card CurrentShowingCard;

		public readonly IPlatformConfiguration PlatformConfiguration;
		public readonly IFrontend Frontend;

		int requestSmsCurrentCount = -1;

		/// <summary>
		/// Public and static so that it survives across reads of Instance. It is true only while
		/// the restart in the Instance getter is in progress.
		/// </summary>
		public static bool AndroidFlagBackendAlreadyRestarted = false;

		private LpBackend(IPlatformConfiguration platformConfiguration, IFrontend frontend) {
			PlatformConfiguration = platformConfiguration;
			Frontend = frontend;
		}

		public ILpGoogleAnalyticsTracker LpGoogleAnalyticsTracker { get {
				return Frontend.GetLpGoogleAnalyticsTracker ();
			} }

		public string TechSupportPhoneToCall { get {
				// Uses the partner's support phone when partner info and its phone are both
				// present, and otherwise falls back to the model's default phone.
				// TechSupportPhoneToShow makes the same choice for the display form.
				if ((Engine.Instance.Model.PartnerInfo != null) && (Engine.Instance.Model.PartnerInfo.TechSupportPhone != null)) {
					return Engine.Instance.Model.PartnerInfo.TechSupportPhone.PhoneToCall;
				} else {
					return Engine.Instance.Model.DefaultTechSupportPhone.PhoneToCall;
				}
			} }

		public string TechSupportPhoneToShow { get {
				if ((Engine.Instance.Model.PartnerInfo != null) && (Engine.Instance.Model.PartnerInfo.TechSupportPhone != null)) {
					return Engine.Instance.Model.PartnerInfo.TechSupportPhone.PhoneToShow;
				} else {
					return Engine.Instance.Model.DefaultTechSupportPhone.PhoneToShow;
				}
			} }

		public string PhonePrefix {
			get {
				return Engine.Instance.Model.PartnerInfo.PhonePrefix;
			}
		}

		public string CurrencyFormat(string sum) {
			// The partner's CurrencyFormat is the format string, and sum fills its {0} slot; for
			// example, a format of "{0} $" with sum "150" gives "150 $".
			return string.Format(Engine.Instance.Model.PartnerInfo.CurrencyFormat,sum);
		}

		public string TextAboutApp {
			get {
				// Starts from the partner text (null when there is no partner info) and then
				// appends the EULA. With partner text "A" and EULA "B" the result is
				// "A<br/><br/>B"; with empty partner text it is just "B". When EulaText is empty
				// the partner text is returned unchanged.
				string textAboutApp = (Engine.Instance.Model.PartnerInfo != null) ? Engine.Instance.Model.PartnerInfo.TextAboutApp : null;
				if (!String.IsNullOrEmpty (EulaText)) {
					if (String.IsNullOrEmpty (Engine.Instance.Model.PartnerInfo.TextAboutApp)) {
						textAboutApp = EulaText;
					} else {
						textAboutApp += "<br/><br/>" + EulaText;
					}
				}
				return textAboutApp;
			}
		}

		public string TextAboutPartner {
			get {
				if ((Engine.Instance.Model == null) || (Engine.Instance.Model.PartnerInfo == null)) {
					return null;
				}
				return Engine.Instance.Model.PartnerInfo.TextAboutPartner;
			}
		}

		public string TextEnterPersonalInfo {
			get {
				if ((Engine.Instance.Model == null) || (Engine.Instance.Model.PartnerInfo == null)) {
					return null;
				}
				return Engine.Instance.Model.PartnerInfo.TextEnterPersonalInfo;
			}
		}

		/// <summary>
		/// Picks the launch-stage text for FirstLaunch, SecondLaunch or AfterValidation. When that
		/// text is null, or for any other stage, it falls back to the general
		/// TextEnterPersonalInfo, which is itself null when no model or partner info exists.
		/// </summary>
		public string GetTextEnterPersonalInfo(WhenShow whenShow) {
			switch (whenShow) {
				case (WhenShow.FirstLaunch):
					return Engine.Instance.Model.PartnerInfo.TextEnterPersonalInfoFirstLaunch ?? this.TextEnterPersonalInfo;
				case (WhenShow.SecondLaunch):
					return Engine.Instance.Model.PartnerInfo.TextEnterPersonalInfoSecondLaunch ?? this.TextEnterPersonalInfo;
				case (WhenShow.AfterValidation):
					return Engine.Instance.Model.PartnerInfo.TextEnterPersonalInfoAfterValidation ?? this.TextEnterPersonalInfo;
			}
			return TextEnterPersonalInfo;
		}

		public int PublicId {
			get {
				return Engine.Instance.Model.PublicId;
			}
		}

		public ParentSection OfferSection {
			get {
				// An id of -1 means no offer section is configured. The as-cast also yields null
				// when the section found is not a ParentSection. PresentSection follows the same
				// rules.
				var sectionId = Engine.Instance.Model.OffersSectionId;
				if (sectionId == -1) {
					return null;
				}
				return Section.GetSectionById (sectionId) as ParentSection;
			}
		}

		public ParentSection PresentSection {
			get {
				var sectionId = Engine.Instance.Model.PresentsSecionId;
				if (sectionId == -1) {
					return null;
				}
				return Section.GetSectionById (sectionId) as ParentSection;
			}
		}

		public string LastSyncTimestamp {
			get {
				var lastSyncTimestamp = Engine.Instance.Model.LastSyncTimestamp;
				// Produces date and time separated by four spaces, in the pattern "dd.MM.yyyy
				// HH:mm:ss".
				return lastSyncTimestamp.ToString ("dd.MM.yyyy") + "    " + lastSyncTimestamp.ToString ("HH:mm:ss");
			}
		}

		public bool IsSubscribedToPush {
			get {
				return Engine.Instance.Model.SubscriptionToPush;
			}
		}

		public bool IsEulaChecked {
			get {
				return Engine.Instance.Model.IsEulaChecked;
			}
		}

		bool _eulaTextAgreeChecked = false;

		public int Points {
			get {
				// Returns 0 instead of failing when the model is not loaded.
				if (Engine.Instance.Model == null) {
					return 0;
				}
				return Engine.Instance.Model.GetPointsAmount ();
			}
		}

		public int StartPresentId {
			get {
				return Engine.Instance.Model.StartPresentId;
			}
		}

		public List<Language> Languages {
			get {
				return Engine.Instance.Model.Languages;
			}
		}

		public List<District> Cities {
			get {
				return Engine.Instance.Model.Districts;
			}
		}

		public SocialAccount FacebookAccount {
			get {
				return Engine.Instance.Model.FacebookAccount;
			}
		}

		public SocialAccount VkontakteAccount {
			get {
				return Engine.Instance.Model.VkontakteAccount;
			}
		}

		public SocialAccount TwitterAccount {
			get {
				return Engine.Instance.Model.TwitterAccount;
			}
		}

		public SocialAccount OdnoklassnikiAccount {
			get {
				return Engine.Instance.Model.OdnoklassnikiAccount;
			}
		}

		public bool NeedToShowChangeCityButton {
			get {
				return Engine.Instance.Model.MultiCity;
			}
		}

		public bool NeedToShowChangeLanguageButton {
			get {
				return Engine.Instance.Model.MultiLanguage;
			}
		}

		public string EulaText {
			get {
				// Returns an empty string rather than null without partner info, and
				// TextAboutApp's empty check then skips the EULA.
				if(Engine.Instance.Model.PartnerInfo != null) {
					return Engine.Instance.Model.PartnerInfo.EulaText;
				} else {
					return "";
				}
			}
		}

		bool _needToAskAboutApp;

		long LastDeliveryIsNotAvailableMessageTimestamp;

		public int PartnerId {
			get {
				return Engine.Instance.PersistenceFields.PartnerId;
			}
		}

		public string ServerUrl {
			get {
				return Engine.Instance.PersistenceFields.ServerUrl;
			}
		}

		public FollowGroupFacebookCard CurrentLikedFacebookCard { get; set; }

		public Section GetSection(int sectionId) {
			// Takes the first section with a matching id. A missing id is logged and returned as
			// null, so callers have to handle null.
			Section section = Engine.Instance.Model.Sections.FirstOrDefault(s => s.Id == sectionId);
			if (section == null) {
				LpLogger.LOG_E ("No section " + sectionId + " in model");
				return null;
			}
			return section;
		}

		public List<Question> PersonalInfoQuestions {
			get {
				return Engine.Instance.Model.GetSortedPersonalInfoQuestions();
			}
		}

		/// <summary>
		/// Gathers the questions meant for this stage, adds the untagged (Default) ones only if the
		/// stage's feature is active or the stage itself is Default, then sorts the result by
		/// priority. For Default the first step adds nothing, because it excludes Default
		/// questions, so no question appears twice.
		/// </summary>
		public List<Question> GetPersonalInfoQuestions(WhenShow whenShow) {
			var result = new List<Question>();
			//SORTED PERSONAL INFO QUESTIONS
			result.AddRange(Engine.Instance.Model.GetSortedPersonalInfoQuestions().Where(question => question.WhenShow != WhenShow.Default && question.WhenShow == whenShow));
			if ((whenShow == WhenShow.FirstLaunch && IsFeatureActive ("enter-personal-info-at-first-launch")) || 
				(whenShow == WhenShow.SecondLaunch && IsFeatureActive ("enter-personal-info-at-second-launch")) || 
				(whenShow == WhenShow.AfterValidation && IsFeatureActive ("enter-personal-info-after-validation")) ||
			    whenShow == WhenShow.Default) {
				//SORTED PERSONAL INFO QUESTIONS
				result.AddRange(Engine.Instance.Model.GetSortedPersonalInfoQuestions().Where(question => question.WhenShow == WhenShow.Default));
			}
			//SORTING BY PRIORITY
			result.Sort(Question.PriorityComparator);
			return result;
		}

		public List<Section> Sections {
			get {
				// The lock covers only reading the SectionsToView reference; callers use the
				// returned list after the lock is released.
				lock (Model.Lock) {
					return Engine.Instance.Model.SectionsToView;
				}
			}
		}

		public Section WindowsPhoneFixedSection {
			get {
				return Section.GetSectionById (Engine.Instance.Model.WindowsPhoneFixedSectionId);
			}
		}

		public List<Section> WindowsPhoneOtherSections {
			get {
				// Sections takes the same lock again, which is allowed because C# monitors are
				// re-entrant for the owning thread. The RemoveAll drops the fixed section and
				// every section that has no cards.
				lock (Model.Lock) {
					List<Section> sections = this.Sections;
					sections.RemoveAll (section => section.Id == Engine.Instance.Model.WindowsPhoneFixedSectionId || section.Cards.Count == 0);
					return sections;
				}
			}
		}

		public List<GiftCertificateImage> GiftCertificateImages {
			get {
				lock (Model.Lock) {
					List<GiftCertificateImage> giftCertificateImages = Engine.Instance.Model.GiftCertificateImages;
					// List.Sort reorders the list object the model returned, in place and under
					// Model.Lock, before handing it out. GiftCertificateItems does the same with
					// its own comparator.
					giftCertificateImages.Sort (
						AbstractCard.PriorityComparator
					);
					return giftCertificateImages;
				}
			}
		}

		public List<GiftCertificateItem> GiftCertificateItems {
			get {
				lock (Model.Lock) {
					List<GiftCertificateItem> giftCertificateItems = Engine.Instance.Model.GiftCertificateItems;
					giftCertificateItems.Sort (
						GiftCertificateItem.PriorityComparator
					);
					return giftCertificateItems;
				}
			}
		}

		public Menu Menu {
			get {
				return Engine.Instance.Model.Menu;
			}
		}

		public List<MenuCard> MenuCartItems {
			get {
				return this.Menu.GetCartItems ();
			}
		}

		public string DeliveryFormText {
			get {
				if (Engine.Instance.Model.Menu.Type == Menu.DeliveryType.Delivery) {
					return Engine.Instance.Model.Menu.DeliveryFormText;
				} else if (Engine.Instance.Model.Menu.Type == Menu.DeliveryType.PickUp) {
					return Engine.Instance.Model.Menu.PickUpFormText;
				}
				// Delivery types other than Delivery and PickUp have no form text.
				return "";
			}
		}

		/// <summary>
		/// Chooses the question list that matches the menu's delivery type: delivery questions or
		/// pick-up form questions.
		/// </summary>
		public List<Question> DeliveryQuestions {
			get {
				if (Engine.Instance.Model.Menu.Type == Menu.DeliveryType.Delivery) {
					return Engine.Instance.Model.Menu.DeliveryQuestions;
				} else if (Engine.Instance.Model.Menu.Type == Menu.DeliveryType.PickUp) {
					return Engine.Instance.Model.Menu.PickUpFormQuestions;
				}
				// Delivery types other than Delivery and PickUp have no form questions, so
				// callers get null.
				return null;
			}
		}

		public string DeliveryCartPanelText {
			get { 
				return this.Menu.TotalPriceInCurrency();
			}
		}

		public int MinimalFeedbackAfterBCRatingWithoutComment {
			get {
				// Partner 925 requires 5; every other partner requires 4.
				if (PartnerId == 925) {
					return 5;
				}
				else {
					return 4;
				}
			}
		}

		public Card GetCard(int id){
			return Engine.Instance.Model.GetCard (id);
		}

		public MenuCategory GetMenuCategory(int id) {
			return MenuCategory.FindCategoryById (id);
		}

		public MenuCard GetMenuItem(int id) {
			return this.Menu.FindMenuItemById (id);
		}

		public bool IsFeatureActive(string feature) {
			return Engine.Instance.Model.IsFeatureActive (feature);
		}

		public void SetDeviceToken(string deviceToken) {
			// Saves the model right away and then schedules a sync, so the new token is both
			// persisted and sent on the next sync.
			Engine.Instance.Model.DeviceToken = deviceToken;
			Engine.ScheduleSaveModelImmediately ();
			Engine.ScheduleUberSync ();
		}

		public void OnMainScreenOpened() {
			try{
				// For partner 1579 the main screen shows no hints or messages at all.
				if (Engine.Instance.PersistenceFields.PartnerId == 1579) {
					return;
				}
				// Only the first applicable step runs. The exit-validation hint flag is cleared
				// before the hint is shown, so it appears once. After the bonus card hint the next
				// queued message is also tried. The first-present hint shows alone, and with no
				// hint the message queue is tried.
				if (HintsCenter.NeedToShowExitValidationHint) {
					HintsCenter.NeedToShowExitValidationHint = false;
					StartShowingExitPresentValidationHint();
				}
				else if (HintsCenter.TryToShowBonusCardHintOnMainScreen()) {
					Engine.Instance.MessageCenter.TryToShowNextMessage();
				}
				else if (HintsCenter.TryToShowFirstPresentHintOnMainScreen()) {
					//OK
				}
				else {
			        Engine.Instance.MessageCenter.TryToShowNextMessage();
				}
			} catch(Exception e) {
				LpLogger.LOG_E ("OnMainScreenOpened: Can't do backend functions at main screen", e);
			}
		}

		public void OnClickNextButtonOnBonusCardHintOnMainScreen() {
			try {
				HintsCenter.CloseBonusCardHintOnMainScreen ();
				// Closing the bonus card hint leads into the first-present hint, which continues
				// the same sequence OnMainScreenOpened started.
				if (!HintsCenter.TryToShowFirstPresentHintOnMainScreen ()) {
					IsFeatureActive ("teaspoon-integration");
				}
			} catch(Exception e) {
				LpLogger.LOG_E ("OnClickNextButtonOnBonusCardHintOnMainScreen", e);
			}
		}

		public void OnClickNextButtonOnFirstPresentHintOnMainScreen() {
			try {
				HintsCenter.CloseFirstPresentHintOnMainScreen ();
			} catch(Exception e) {
				LpLogger.LOG_E ("OnClickNextButtonOnFirstPresentHintOnMainScreen", e);
			}
		}

		public void OnPresentScreenOpened(int cardId) {
			try {
				// Tries the points hint, then the get-present hint. Only when neither is shown,
				// and the utility reports that the present cannot be taken now, does a popup show
				// the model's reason.
				if (HintsCenter.TryToShowPointsHintOnPresentScreen (cardId)) {
					//OK
				} else if (HintsCenter.TryToShowGetPresentHintOnPresentScreen (cardId)) {
					//OK
				} else {
					if (LpBackendUtils.IsNeedToShowCantGetPresentNow (cardId)) {
						Frontend.ShowPopup (Engine.Instance.Model.CantUseStartPresentReason);
					}
				}
			} catch(Exception e) {
				LpLogger.LOG_E ("Cant do backend functions at present screen", e);
			}
		}

		public void OnClickNextButtonOnPointsHintOnPresentScreen(int cardId) {
			try {
				HintsCenter.ClosePointsHint ();
				// Continues the present-screen sequence from its second step after the points hint
				// is closed.
				if (HintsCenter.TryToShowGetPresentHintOnPresentScreen (cardId)) {
					//OK
				} else {
					if (LpBackendUtils.IsNeedToShowCantGetPresentNow (cardId)) {
						Frontend.ShowPopup (Engine.Instance.Model.CantUseStartPresentReason);
					}
				}
			} catch(Exception e) {
				LpLogger.LOG_E ("OnClickNextButtonOnPointsHintOnPresentScreen", e);
			}
		}

		public void OnClickNextButtonOnGetPresentHintOnPresentScreen(int cardId) {
			HintsCenter.CloseGetPresentHintOnPresentScreen (cardId);
		}

		public void OnBonusCardSumInputScreenOpened() {
			HintsCenter.TryToShowValidateBonusCardHintOnSumInputScreen ();
		}

		public void OnClickNextButtonOnValidateBonusCardHint() {
			HintsCenter.CloseValidateBonusCardHint ();
		}

		public void StartShowingExitPresentValidationHint() {
			HintsCenter.TryToShowExitPresentValidationHint ();
		}

		public void OnClickNextButtonOnExitPresentValidationHint() {
			HintsCenter.CloseExitPresentValidationHint ();
		}

		public void OnClickedNextButtonOnPersonalInfoScreen(List<IQuestionProxy> answers, bool canGoBack, Question question = null) {
			try {
				Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.PersonalInfoScreen,
					I18N.GetKeyByValue(I18N.NEXT),
					new AnalyticsOption(AnalyticsOption.ButtonText, I18N.NEXT));
				// Answers are checked against the partner's questions. On success the model is
				// marked as having unsent personal info before anything is saved.
				if (LpBackendUtils.CheckAllAnswersCorrect (answers, Engine.Instance.Model.PartnerInfo.Questions)) {
					Engine.Instance.Model.HasUnsentPersonalInfo = true;
					List<EnteredAnswer> enteredAnswers = answers.Select(questionProxy => questionProxy.GetAnswer()).ToList();
					// When there are no answer proxies but a single question was passed, that
					// question's stored answer is saved instead of an empty list.
					if (answers.Count == 0 && question != null) {
						enteredAnswers.Add(question.EnteredAnswer);
					}
					LpBackendUtils.SavePersonalInfoAndShowMainScreen(enteredAnswers, canGoBack);
				} else {
					// On failure, focus moves to the first incorrect answer and an OK message asks
					// for correct answers; nothing is saved.
					LpBackendUtils.GetFirstIncorrectAnswer(answers, Engine.Instance.Model.PartnerInfo.Questions).SetFocusToAnswer();
					ApplicationMessage.CreateOkMessage(MessageLogicType.EnterCorrectAnswersForQuestions, I18N.PERSONAL_INFO_SCREEN_ENTER_CORRECT_INFO);
				}
			} catch(Exception e) {
				LpLogger.LOG_E ("OnClickedNextButtonOnPersonalInfoScreen error", e);
			}
		}

		public void OnClickedInfoButtonOnMainScreen() {
			Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.MainScreen,
				I18N.GetKeyByValue(I18N.INFO),
				new AnalyticsOption(AnalyticsOption.ButtonText, I18N.INFO));
			Frontend.ShowInfoScreen();
		}

		public void OnClickedBackButtonOnInfoScreenIphone() {
			Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InfoScreen,
				I18N.GetKeyByValue(I18N.BACK),
				new AnalyticsOption(AnalyticsOption.ButtonText, I18N.BACK));
			Frontend.ShowMainScreen();
		}

		public void OnClickedChangePushSubscriptionStatusButtonOnInfoScreen(bool wantToBeSubscribed) {
			Engine.Instance.Analytics.BUTTON_PRESSED(ApplicationScreenType.InfoScreen,
				I18N.GetKeyByValue(I18N.WISH_TO_SUBSCRIBE_TO_PUSH),
				new AnalyticsOption(AnalyticsOption.ButtonText, I18N.WISH_TO_SUBSCRIBE_TO_PUSH));
			// Both the new status and the changed marker are stored in the model, and the model is
			// saved before the sync task is queued.
			Engine.Instance.Model.SubscriptionToPush = wantToBeSubscribed;
			Engine.Instance.Model.IsSubscriptionToPushChanged = true;
			Engine.ScheduleSaveModelImmediately();
			Engine.ScheduleTaskImmediately(new SyncTask(false, null));
		}
	}
}
