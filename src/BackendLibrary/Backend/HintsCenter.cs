/*
 * Decides whether each in-app hint may appear, shows it through the frontend, and records that it
 * was shown. Each show method first checks that the frontend can show a dialog and then runs a
 * private availability check against the model, the message center and the session flags. It then
 * gets the hint (most by type lookup, the digital code hint by building it), asks the frontend to
 * display it, calls OnStartShowingHint and logs analytics. The matching Close method removes hints
 * from that screen and calls OnEndShowingHint, which clears the shared busy flag and notifies the
 * message center. Only one hint shows at a time, guarded by IsShowingHintNow, and several hints
 * also limit repeats with timestamps kept in the model.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend
{
    /// <summary>
    /// All members are static, so the flags are shared by every caller and last until Init resets
    /// them.
    /// </summary>
    public class HintsCenter
    {
        #region debug options

        /// <summary>
        /// When true, each availability check returns true as soon as no hint is showing and skips
        /// its usual conditions. The bonus card and first present checks still also require their
        /// session flag to be unset. It is false here, so the normal conditions apply.
        /// </summary>
        private static bool HINTS_DEBUG_MODE_SHOW_ALWAYS = false; // to check hints even when conditions are not met

        #endregion

        #region Coupon screens hints

        /// <summary>
        /// Read-only view of the public IsShowingHintNow field; both always report the same value.
        /// </summary>
        public static bool IsHintShowingNow
        {
            get { return IsShowingHintNow; }
        }

        #endregion

        /// <summary>
        /// Session flags that live only in static memory and are cleared by Init, unlike the
        /// timestamps kept in the model. OnStartShowingHint and OnEndShowingHint set the first
        /// three when their hint starts or ends.
        /// </summary>
        private static bool _wasBonusCardOnMainScreenShown; // shown in this session flag
        private static bool _wasFirstPresentOnMainScreenShown; // shown in this session flag
        private static bool _wasPointsHintOnPresentScreenShown; // shown in this session flag
        private static bool _wasDigitalCodeHintShown; // shown in this session flag

        /// <summary>
        /// Shared busy flag checked by every availability method. OnStartShowingHint sets it and
        /// OnEndShowingHint clears it, so a Close call must follow each successful show or every
        /// later hint stays blocked.
        /// </summary>
        public static bool IsShowingHintNow; // any hint is showing now. We do not want to show something else. We show only 1 hint at the same time

        public static bool NeedToShowExitValidationHint; // is set to true if user was on bonus card validation screen

        #region Hints common methods

        /// <summary>
        /// Resets the session flags and the busy flag only. The model's timestamps and its
        /// WasDigitalCodeHintShown value are untouched, so the 30-minute limits and the digital
        /// code flag carry over.
        /// </summary>
        public static void Init()
        {
            _wasBonusCardOnMainScreenShown = false;
            _wasFirstPresentOnMainScreenShown = false;
            _wasPointsHintOnPresentScreenShown = false;
            _wasDigitalCodeHintShown = false;

            IsShowingHintNow = false;
        }

        /// <summary>
        /// Marks a hint as started by setting the busy flag and scheduling a model save. Only the
        /// three types with a case also get their session flag set; types such as
        /// SumScreenHowToUseBonusCard or MainScreenDoNotForgetBonusCard change the busy flag alone.
        /// </summary>
        public static void OnStartShowingHint(HintType type)
        {
            IsShowingHintNow = true;

            switch (type)
            {
                case HintType.MainScreenBonusCard:
                    _wasBonusCardOnMainScreenShown = true;
                    break;

                case HintType.MainScreenFirstPresent:
                    _wasFirstPresentOnMainScreenShown = true;
                    break;

                case HintType.PresentScreenPoints:
                    _wasPointsHintOnPresentScreenShown = true;
                    break;
            }

            Engine.ScheduleSaveModelImmediately();
        }

        /// <summary>
        /// Ends a hint: clears the busy flag and sets the same session flags as OnStartShowingHint,
        /// so a hint counts as shown even if only its end was reported. It then schedules a save
        /// and notifies the message center.
        /// </summary>
        public static void OnEndShowingHint(HintType type)
        {
            IsShowingHintNow = false;

            switch (type)
            {
                case HintType.MainScreenBonusCard:
                    _wasBonusCardOnMainScreenShown = true;
                    break;

                case HintType.MainScreenFirstPresent:
                    _wasFirstPresentOnMainScreenShown = true;
                    break;

                case HintType.PresentScreenPoints:
                    _wasPointsHintOnPresentScreenShown = true;
                    break;
            }

            Engine.ScheduleSaveModelImmediately();

            // Runs last, after the busy flag is already false, so anything the message center does
            // in response sees IsShowingHintNow as false.
            Engine.Instance.MessageCenter.OnFinishedShowingHint();
        }

        #endregion

        #region UI hint on main screen showing methods

        /// <summary>
        /// Shows the main screen bonus card hint if allowed and returns true only when it was
        /// handed to the frontend. Checks run in order: frontend readiness, then the availability
        /// rules, then the hint lookup. Any failure returns false before any state is changed.
        /// </summary>
        public static bool TryToShowBonusCardHintOnMainScreen()
        {
            // 1 try to prepare to show
            if (!LpBackend.Instance.Frontend.CanShowDialogNow())
            {
                return false;
            }
            if (!IsBonusCardHintOnMainScreenAvaliable())
            {
                return false;
            }

            // A missing hint definition for this type returns false quietly, unlike the first
            // present path, which logs a warning.
            var hint = Hint.GetHintByType(HintType.MainScreenBonusCard);
            if (hint == null)
            {
                return false;
            }

            LpLogger.LOG_I("Showing bonus card hint on main screen");
            // The timestamp is written before the frontend call, so the 30-minute limit in
            // IsBonusCardHintOnMainScreenAvaliable counts from this moment.
            Engine.Instance.Model.HintBonusCardOnMainScreenShownTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            Engine.ScheduleSaveModelImmediately();

            // 2 try to show
            LpBackend.Instance.Frontend.ShowBonusCardHintOnMainScreen(hint);

            // Called after the frontend call; from here IsShowingHintNow blocks every other hint
            // until CloseBonusCardHintOnMainScreen runs.
            OnStartShowingHint(HintType.MainScreenBonusCard);

            Engine.Instance.Analytics.HINT_OPENED(hint.Type);

            return true;
        }

        /// <summary>
        /// Checks that main screen bonus card hint can be shown.
        /// </summary>
        /// <returns></returns>
        private static bool IsBonusCardHintOnMainScreenAvaliable()
        {
            // Debug bypass: only the session flag and the busy flag still apply.
            if (HINTS_DEBUG_MODE_SHOW_ALWAYS && !_wasBonusCardOnMainScreenShown && !IsShowingHintNow)
            {
                LpLogger.LOG_D("HINTS_DEBUG_MODE_SHOW_ALWAYS is on for MainScreenBonusCard hint");
                return true;
            }
            
            // True when less than 1,800,000 ms (30 * 60 * 1000) has passed since the last show.
            // Example: shown at T and checked at T + 20 min gives 1,200,000 < 1,800,000, so the
            // hint is suppressed. At T + 31 min the gap is 1,860,000, which is not less, so this
            // condition passes.
            bool isHintWasShownInLast30Min = LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - Engine.Instance.Model.HintBonusCardOnMainScreenShownTimestamp < 30 * 60 * 1000;

            // Every condition must hold: the hint was not shown this session and the user has a
            // bonus card. No message may be showing or being prepared, the 30-minute window must
            // have passed, and no other hint may be on screen. The bonus card must not yet be
            // validated.
            var result = !_wasBonusCardOnMainScreenShown && Engine.Instance.Model.BonusCard != null && !Engine.Instance.MessageCenter.IsMessageShowing && !isHintWasShownInLast30Min && !IsShowingHintNow && !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow && !Engine.Instance.Model.UserValidatedBonusCard;
            // ^^^ We do not want to show hints which can't be UI interactive at present.

            if (!result)
            {
                // Logs the individual condition values so the blocking one can be found in debug
                // output.
                LpLogger.LOG_D("Cant show MainScreenBonusCard hint: " +
                               "_wasBonusCardOnMainScreenShown=" + _wasBonusCardOnMainScreenShown +
                               " Engine.Instance.Model.BonusCard != null" + (Engine.Instance.Model.BonusCard != null) +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" + Engine.Instance.MessageCenter.IsMessageShowing +
                               " isHintWasShownInLast30Min=" + isHintWasShownInLast30Min +
                               " IsShowingHintNow=" + IsShowingHintNow +
                               " Engine.Instance.Model.UserValidatedBonusCard=" + Engine.Instance.Model.UserValidatedBonusCard);
            }

            return result;
        }

        /// <summary>
        /// Removes every hint from the main screen, not only this one, then ends it and logs the
        /// close. It must follow a successful TryToShowBonusCardHintOnMainScreen to release the
        /// busy flag.
        /// </summary>
        public static void CloseBonusCardHintOnMainScreen()
        {
            LpBackend.Instance.Frontend.RemoveAllHintsFromMainScreen();
            OnEndShowingHint(HintType.MainScreenBonusCard);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.MainScreenBonusCard);
        }

        /// <summary>
        /// Checks if we can show present hint. If so - it will be shown!!! if not - it wont.
        /// </summary>
        public static bool TryToShowFirstPresentHintOnMainScreen()
        {
            // 1 try to prepare to show
            if (!LpBackend.Instance.Frontend.CanShowDialogNow())
            {
                return false;
            }
            // Unlike the bonus card hint, this one stores no timestamp. Repeats are limited by the
            // session flag and by Engine.IsFirstLaunchInHistory instead.
            if (!IsFirstPresentHintOnMainScreenAvaliable())
            {
                return false;
            }

            // A missing definition is logged as a warning and returns false before any state
            // changes.
            var hint = Hint.GetHintByType(HintType.MainScreenFirstPresent);
            if (hint == null)
            {
                LpLogger.LOG_W("No hint for MainScreenFirstPresent found");
                return false;
            }

            LpLogger.LOG_I("Showing first present hint on main screen");

            // 2 try to show
            LpBackend.Instance.Frontend.ShowFirstPresentHintOnMainScreen(hint);

            OnStartShowingHint(HintType.MainScreenFirstPresent);

            Engine.Instance.Analytics.HINT_OPENED(hint.Type);

            return true;
        }

        /// <summary>
        /// Checks that main screen first present hint can be shown.
        /// </summary>
        private static bool IsFirstPresentHintOnMainScreenAvaliable()
        {
            // Debug bypass: only the session flag and the busy flag still apply.
            if (HINTS_DEBUG_MODE_SHOW_ALWAYS && !_wasFirstPresentOnMainScreenShown && !IsShowingHintNow)
            {
                LpLogger.LOG_D("HINTS_DEBUG_MODE_SHOW_ALWAYS is on for MainScreenFirstPresent hint");
                return true;
            }

            // The present is looked up by the model's StartPresentId. The as cast yields null when
            // the card is missing or is not a Present, which makes the hint unavailable.
            var firstPresent =
                LpBackend.Instance.GetCard(Engine.Instance.Model.StartPresentId) as Present;

            // Requires the present to be in AllShownCards, Engine.IsFirstLaunchInHistory to be
            // true, the present to be usable now and enough points to pay its price. Example: a
            // price of 100 with 80 points fails. With exactly 100 points the price test passes,
            // since the comparison is >=.
            var result = firstPresent != null &&
                   Engine.Instance.Model.AllShownCards.Contains(firstPresent) &&
                   !_wasFirstPresentOnMainScreenShown &&
                   Engine.IsFirstLaunchInHistory() &&
                   firstPresent.CanUseNow() &&
                   !Engine.Instance.MessageCenter.IsMessageShowing &&
                   !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                         !IsShowingHintNow &&
                   Engine.Instance.Model.GetPointsAmount() >= firstPresent.GetPrice();
            // ^^^ We do not want to show hints which can't be UI interactive at present.

            if (!result && firstPresent != null)
            {
                // Logged only when the present exists, because the message reads its price and
                // CanUseNow.
                LpLogger.LOG_D("Cant show MainScreenFirstPresent hint: " +
                               "_wasFirstPresentOnMainScreenShown=" + _wasFirstPresentOnMainScreenShown +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" + Engine.Instance.MessageCenter.IsMessageShowing +
                               " Engine.Instance.Model.CanUseStartPresentNow=" + firstPresent.CanUseNow() +
                               " IsShowingHintNow=" + IsShowingHintNow +
                               " GetPointsAmount >= firstPresent.Price=" + (Engine.Instance.Model.GetPointsAmount() >= firstPresent.GetPrice()) +
                               " Engine.IsFirstLaunchInHistory=" + Engine.IsFirstLaunchInHistory());
            }

            return result;
        }

        public static void CloseFirstPresentHintOnMainScreen()
        {
            LpBackend.Instance.Frontend.RemoveAllHintsFromMainScreen();
            OnEndShowingHint(HintType.MainScreenFirstPresent);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.MainScreenFirstPresent);

            // After this hint closes on the first launch, a detected autostart manager app causes
            // an application message to be created. The logged warning says geofences and push
            // notifications may not arrive.
            if (Engine.IsFirstLaunchInHistory() && LpBackend.Instance.Frontend.IsAsusAutostartManagerInstalled())
            {
                LpLogger.LOG_W("Asus autostart manager is installed. User may not receive geofences and push-notifications");
                ApplicationMessage.CreateCheckAsusAutostartManagerMessage();
            }
        }

        #endregion

        #region UI hint on present screen showing methods

        /// <summary>
        /// Shows the points hint for a present card. Unlike the main screen methods, the card and
        /// hint lookups run before the availability check, so its debug log appears only when both
        /// exist. A card whose price is hidden is rejected last.
        /// </summary>
        public static bool TryToShowPointsHintOnPresentScreen(int cardId)
        {
            if (!LpBackend.Instance.Frontend.CanShowDialogNow())
            {
                return false;
            }

            // When the hide_points_everywhere feature is active, no points hint is offered at all;
            // the get present hint makes the same check.
            if (Engine.Instance.Model.IsFeatureActive("hide_points_everywhere"))
            {
                return false;
            }

            #region check cardId and create intro

            // Null when the id matches no card or the card is not a Present.
            var card = LpBackend.Instance.GetCard(cardId) as Present;
            if (card == null)
            {
                return false;
            }

            var hint = Hint.GetHintByType(HintType.PresentScreenPoints);
            if (hint == null)
            {
                return false;
            }

            // Availability is checked only after both lookups have succeeded.
            if (!IsPointsHintAvaliable())
            {
                return false;
            }

            // Rejected last: a present with a hidden price gets no points hint, and nothing has
            // been changed yet at this point.
            if (!card.PriceVisible)
            {
                return false;
            }

            #endregion

            // 2 try to show
            LpLogger.LOG_I("Showing points hint on present hint");
            LpBackend.Instance.Frontend.ShowPointsHintOnPresentScreen(cardId, hint);

            // Sets the session flag for PresentScreenPoints, which IsPointsHintAvaliable reads to
            // stop further shows this session.
            OnStartShowingHint(HintType.PresentScreenPoints);

            Engine.Instance.Analytics.HINT_OPENED(hint.Type);

            return true;
        }

        /// <summary>
        /// Its debug bypass ignores the session flag, so with debug on this hint can reappear
        /// whenever no hint is showing.
        /// </summary>
        private static bool IsPointsHintAvaliable()
        {
            if (HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow)
            {
                LpLogger.LOG_D("HINTS_DEBUG_MODE_SHOW_ALWAYS is on for PresentScreenPoints hint");
                return true;
            }

            // There is no timestamp window here. After the first show in a session the session
            // flag alone stops it, and Engine.IsFirstLaunchInHistory restricts it to that launch.
            var result = Engine.IsFirstLaunchInHistory() &&
                         !_wasPointsHintOnPresentScreenShown &&
                         !IsShowingHintNow &&
                         !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                         !Engine.Instance.MessageCenter.IsMessageShowing;

            if (!result)
            {
                LpLogger.LOG_D("Cant show PresentScreenPoints hint: " +
                               "_wasPointsHintOnPresentScreenShown=" + _wasPointsHintOnPresentScreenShown +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" + Engine.Instance.MessageCenter.IsMessageShowing +
                               " IsShowingHintNow=" + IsShowingHintNow +
                               " Engine.IsFirstLaunchInHistory=" + Engine.IsFirstLaunchInHistory());
            }

            return result;
        }

        /// <summary>
        /// Clears all hints from the present screen, which also covers the get present hint.
        /// </summary>
        public static void ClosePointsHint()
        {
            LpBackend.Instance.Frontend.RemoveAllHintsFromPresentScreen();
            OnEndShowingHint(HintType.PresentScreenPoints);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.PresentScreenPoints);
        }

        /// <summary>
        /// Shows the how-to-get-present hint for a card and returns true only when it was handed to
        /// the frontend. The order is frontend readiness, feature flag, availability and then hint
        /// lookup, so nothing is stored until all pass.
        /// </summary>
        public static bool TryToShowGetPresentHintOnPresentScreen(int cardId)
        {
            #region check if we can show hint

            if (!LpBackend.Instance.Frontend.CanShowDialogNow())
            {
                return false;
            }

            if (Engine.Instance.Model.IsFeatureActive("hide_points_everywhere"))
            {
                return false;
            }

            // Availability takes the card id because its rules depend on that card's price and
            // usability.
            if(!IsGetPresentHintAvaliable(cardId))
            {
                return false;
            }

            var hint = Hint.GetHintByType(HintType.PresentScreenHowToGetPresent);
            if (hint == null)
            {
                return false;
            }

            #endregion

            // 2 try to show
            LpLogger.LOG_I("Showing 'How to get present' hint on present hint");
            // Starts the 30-minute window before display. OnStartShowingHint has no case for this
            // type, so no session flag is set and only this timestamp limits repeats.
            Engine.Instance.Model.HintGetPresentComixShownTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            Engine.ScheduleSaveModelImmediately();

            LpBackend.Instance.Frontend.ShowGetPresentHintOnPresentScreen(cardId, hint);

            OnStartShowingHint(HintType.PresentScreenHowToGetPresent);

            Engine.Instance.Analytics.HINT_OPENED(hint.Type);

            return true;
        }

        /// <summary>
        /// Unlike the main screen checks, the debug bypass here skips even the card lookup, so it
        /// returns true for any card id while no hint is showing.
        /// </summary>
        private static bool IsGetPresentHintAvaliable(int cardId)
        {
            if (HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow)
            {
                LpLogger.LOG_D("HINTS_DEBUG_MODE_SHOW_ALWAYS is on for PresentScreenHowToGetPresent hint");
                return true;
            }

            // Same 1,800,000 ms window, measured against HintGetPresentComixShownTimestamp, which
            // TryToShowGetPresentHintOnPresentScreen writes.
            bool isHintWasShownInLast30Min = LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - Engine.Instance.Model.HintGetPresentComixShownTimestamp < 30 * 60 * 1000;
            var card = LpBackend.Instance.GetCard(cardId) as Present;

            // Needs the card to be a usable Present the user can afford and no present validated
            // yet. The 30-minute window must have passed, no hint or message may be active, and
            // the remote-validation feature must be off.
            var result = card != null &&
                   (Engine.Instance.Model.GetPointsAmount() >= card.GetPrice()) &&
                   card.CanUseNow() &&
                   !Engine.Instance.Model.UserValidatedPresent &&
                   !isHintWasShownInLast30Min &&
                   !IsShowingHintNow && 
                   !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                   !Engine.Instance.MessageCenter.IsMessageShowing &&
                   !Engine.Instance.Model.IsFeatureActive("remote-validation");
            // ^^^ We do not want to show hints which can't be UI interactive at present.

            if (!result && card != null)
            {
                LpLogger.LOG_D("Cant show PresentScreenHowToGetPresent hint: " +
                               "Engine.Instance.Model.UserValidatedPresent=" + Engine.Instance.Model.UserValidatedPresent +
                               " isHintWasShownInLast30Min=" + isHintWasShownInLast30Min +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" + Engine.Instance.MessageCenter.IsMessageShowing +
                               " Engine.Instance.Model.CanUseStartPresentNow=" + card.CanUseNow() +
                               " IsShowingHintNow=" + IsShowingHintNow +
                               " GetPointsAmount >= present.Price=" + (Engine.Instance.Model.GetPointsAmount() >= card.GetPrice()) +
                               " Engine.Instance.Model.IsFeatureActive(Feature.REMOTE_VALIDATION)=" + Engine.Instance.Model.IsFeatureActive("remote-validation"));
            }

            return result;
        }

        /// <summary>
        /// Clears all hints from the present screen and reports the close for this type.
        /// </summary>
        public static void CloseGetPresentHintOnPresentScreen(int cardId)
        {
            LpBackend.Instance.Frontend.RemoveAllHintsFromPresentScreen();

            OnEndShowingHint(HintType.PresentScreenHowToGetPresent);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.PresentScreenHowToGetPresent);
        }

        #endregion

        #region Validation screens hints

        #region Hints for bonus card validation on sum input screen

        /// <summary>
        /// Conditions for the how-to-use-bonus-card hint on the sum input screen. They check only
        /// that the bonus card is not yet validated, not that one exists.
        /// </summary>
        private static bool IsValidateBonusCardHintAvaliable()
        {
            if (HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow)
            {
                LpLogger.LOG_D("HINTS_DEBUG_MODE_SHOW_ALWAYS is on for SumScreenHowToUseBonusCard hint");
                return true;
            }

            // Window of 1,800,000 ms since HintUseBonusCardComixShownTimestamp, which only
            // TryToShowValidateBonusCardHintOnSumInputScreen writes here.
            bool isHintWasShownInLast30Min = LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - Engine.Instance.Model.HintUseBonusCardComixShownTimestamp < 30 * 60 * 1000;

            var result = !Engine.Instance.Model.UserValidatedBonusCard &&
                         !IsShowingHintNow &&
                         !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                         !isHintWasShownInLast30Min &&
                         !Engine.Instance.MessageCenter.IsMessageShowing &&
                         !Engine.Instance.Model.IsFeatureActive("remote-validation");
            // ^^^ We do not want to show hints which can't be UI interactive at present.
            
            if (!result)
            {
                LpLogger.LOG_D("Cant show SumScreenHowToUseBonusCard hint: " +
                               "Engine.Instance.Model.UserValidatedBonusCard=" + Engine.Instance.Model.UserValidatedBonusCard +
                               " isHintWasShownInLast30Min=" + isHintWasShownInLast30Min +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" + Engine.Instance.MessageCenter.IsMessageShowing +
                               " IsShowingHintNow=" + IsShowingHintNow + 
                               " Engine.Instance.Model.IsFeatureActive(Feature.REMOTE_VALIDATION)=" + Engine.Instance.Model.IsFeatureActive("remote-validation"));
            }

            return result;
        }

        /// <summary>
        /// Same flow as the other show methods, but it returns nothing, so callers cannot tell from
        /// the call whether the hint appeared.
        /// </summary>
        public static void TryToShowValidateBonusCardHintOnSumInputScreen()
        {
            // 1 try to prepare to show
            if (!LpBackend.Instance.Frontend.CanShowDialogNow())
            {
                return;
            }

            if (!IsValidateBonusCardHintAvaliable())
            {
                return;
            }

            var hint = Hint.GetHintByType(HintType.SumScreenHowToUseBonusCard);
            if (hint == null)
            {
                return;
            }

            LpLogger.LOG_I("Showing 'How to use bonuscard' hint on bonuscard sum input screen");
            // The timestamp starts the 30-minute window before display. This type has no session
            // flag, so repeats within a session are limited only by that window.
            Engine.Instance.Model.HintUseBonusCardComixShownTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
            Engine.ScheduleSaveModelImmediately();

            // 2 try to show
            LpBackend.Instance.Frontend.ShowValidateBonusCardHintOnSumInputScreen(hint);

            OnStartShowingHint(HintType.SumScreenHowToUseBonusCard);

            Engine.Instance.Analytics.HINT_OPENED(hint.Type);
        }

        /// <summary>
        /// Clears all hints from the sum input screen and ends this hint, releasing the busy flag.
        /// </summary>
        public static void CloseValidateBonusCardHint()
        {
            LpBackend.Instance.Frontend.RemoveAllHintsFromSumInputScreen();
            OnEndShowingHint(HintType.SumScreenHowToUseBonusCard);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.SumScreenHowToUseBonusCard);
        }

        /// <summary>
        /// Shows the reminder hint of type MainScreenDoNotForgetBonusCard on the main screen; it
        /// returns nothing and stores no timestamp of its own.
        /// </summary>
        public static void TryToShowExitPresentValidationHint()
        {
            // 1 try to prepare to show
            if (!LpBackend.Instance.Frontend.CanShowDialogNow())
            {
                return;
            }

            if (!IsExitPresentValidationHintAvaliable())
            {
                return;
            }

            // The definition is looked up under MainScreenDoNotForgetBonusCard; if none exists the
            // method returns before any state changes.
            var hint = Hint.GetHintByType(HintType.MainScreenDoNotForgetBonusCard);
            if (hint == null)
            {
                return;
            }

            LpLogger.LOG_I("Showing 'Don't forget bonuscard' hint on bonuscard sum input screen");

            // 2 try to show
            LpBackend.Instance.Frontend.ShowExitPresentValidationHintOnMainScreen(hint);

            OnStartShowingHint(HintType.MainScreenDoNotForgetBonusCard);

            Engine.Instance.Analytics.HINT_OPENED(hint.Type);
        }

        private static bool IsExitPresentValidationHintAvaliable()
        {
            if (HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow)
            {
                LpLogger.LOG_D("HINTS_DEBUG_MODE_SHOW_ALWAYS is on for MainScreenDoNotForgetBonusCard hint");
                return true;
            }

            // 3 hours in ms: 1000 * 60 * 60 * 3 = 10,800,000, well within int range.
            int maxTimeAfterLaftBCValidationToSkipHint = 1000 * 60 * 60 * 3; // 3 hours
            
            // Passes only when more than 10,800,000 ms have passed since the bonus card validation
            // screen was last shown. Example: shown at T and checked at T + 2 h gives 7,200,000,
            // so the hint is skipped; at T + 4 h, 14,400,000 passes. No session flag applies, so
            // it can repeat while that gap holds.
            var result = !IsShowingHintNow &&
                         Engine.Instance.Model.BonusCard != null &&
                         !Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow &&
                         (LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - Engine.Instance.Model.BonusCardValidationScreenShownTimestamp) > maxTimeAfterLaftBCValidationToSkipHint &&
                         !Engine.Instance.MessageCenter.IsMessageShowing &&
                         !Engine.Instance.Model.IsFeatureActive("remote-validation");

            if (!result)
            {
                LpLogger.LOG_D("Cant show ExitPresentValidation hint: " +
                               "Engine.Instance.Model.BonusCard != null" + (Engine.Instance.Model.BonusCard != null) +
                               " (CurrentTimestampMilis - ValidationScreenShownTimestamp) > maxTimeAfterLaftBCValidationToSkipHint=" + ((LpDateTime.DateTimeTotalMillis(LpDateTime.Now) - Engine.Instance.Model.BonusCardValidationScreenShownTimestamp) > maxTimeAfterLaftBCValidationToSkipHint) +
                               " Engine.Instance.MessageCenter.IsMessageShowing=" + Engine.Instance.MessageCenter.IsMessageShowing +
                               " IsShowingHintNow=" + IsShowingHintNow +
                               " Engine.Instance.Model.IsFeatureActive(Feature.REMOTE_VALIDATION)=" + Engine.Instance.Model.IsFeatureActive("remote-validation"));
            }

            return result;
        }

        /// <summary>
        /// Clears all main screen hints and ends this hint, releasing the busy flag.
        /// </summary>
        public static void CloseExitPresentValidationHint()
        {
            LpBackend.Instance.Frontend.RemoveAllHintsFromMainScreen();
            OnEndShowingHint(HintType.MainScreenDoNotForgetBonusCard);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.MainScreenDoNotForgetBonusCard);
        }

        #endregion

        #region Hints for DQR on Loyalty validation screen

        /// <summary>
        /// Unlike the other hints, this one is built at show time from
        /// PartnerInfo.DigitalCodeValidationHintText rather than looked up by type.
        /// </summary>
        public static void TryToShowDigitalQrCodeButtonHintOnLoyaltyCardScreen()
        {
            // 1 try to prepare to show
            if (!LpBackend.Instance.Frontend.CanShowDialogNow())
            {
                return;
            }

            if (!IsDigitalQrCodeButtonHintAvaliable())
            {
                return;
            }

            // Removes the first stored hint of this type so the new one replaces it instead of
            // being added beside it.
            var oldHint = Engine.Instance.Model.PartnerInfo.Hints.FirstOrDefault(hint1 => hint1.Type == HintType.DigitalQrCodeButtonHint);
            if (oldHint != null)
            {
                Engine.Instance.Model.PartnerInfo.Hints.Remove(oldHint);
            }

            var hint = new Hint(HintType.DigitalQrCodeButtonHint,
                Engine.Instance.Model.PartnerInfo.DigitalCodeValidationHintText,
                null, null, null);

            // The hint is stored in PartnerInfo.Hints before OnStartShowingHint schedules the
            // model save.
            Engine.Instance.Model.PartnerInfo.Hints.Add(hint);
            // 2 Try to show hint
            LpBackend.Instance.Frontend.ShowDigitalQrCodeButtonHintOnLoyaltyCardScreen(hint);

            OnStartShowingHint(HintType.DigitalQrCodeButtonHint);

            Engine.Instance.Analytics.HINT_OPENED(hint.Type);

            // Set after display; together with the same write in the close method, it makes
            // IsDigitalQrCodeButtonHintAvaliable return false from then on.
            Engine.Instance.Model.WasDigitalCodeHintShown = true;
        }

        public static void CloseDigitalQrCodeButtonHintOnLoyaltyCardScreen()
        {
            // Set before the hints are removed, so a close alone still marks the hint as seen.
            Engine.Instance.Model.WasDigitalCodeHintShown = true;

            LpBackend.Instance.Frontend.RemoveAllHintsFromLoyaltyValidationScreen();
            OnEndShowingHint(HintType.DigitalQrCodeButtonHint);

            Engine.Instance.Analytics.HINT_CLOSED(HintType.DigitalQrCodeButtonHint);
        }

        /// <summary>
        /// Ignores the message center and uses no timestamp. It needs only that no hint is showing,
        /// the bonus card is not validated, and both shown flags are false.
        /// </summary>
        private static bool IsDigitalQrCodeButtonHintAvaliable()
        {
            if (HINTS_DEBUG_MODE_SHOW_ALWAYS && !IsShowingHintNow)
            {
                LpLogger.LOG_D("HINTS_DEBUG_MODE_SHOW_ALWAYS is on for DigitalQrCodeButtonHint hint");
                return true;
            }

            var result = !IsShowingHintNow &&
                   !Engine.Instance.Model.UserValidatedBonusCard &&
                   !Engine.Instance.Model.WasDigitalCodeHintShown &&
                   !_wasDigitalCodeHintShown;

            return result;
        }

        #endregion

        #endregion
    }
}
