/*
 * MessageCenter keeps the queue of messages and decides which single one may be on screen.
 * AddMessage and AddMessages drop nulls, duplicates and repeats of one-shot types, then append.
 * AddMessage tries to show the new message at once, while AddMessages makes one attempt after the
 * whole batch. TryToShowNextMessage prunes shown and expired entries, gives three logic types
 * priority, and otherwise takes the first message not yet showing. CanShowMessage gates every
 * attempt on the showing flags, hints, the frontend and the current screen. OnMessageStartShowing
 * and OnMessageEndShowing update those flags; the end call also removes the message, and for a
 * server message removes it from the saved model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Utils.Messages
{
	public class MessageCenter
	{
		public List<Message> Messages;
		public bool IsMessageShowing;

		/// <summary>
		/// The _was…Shown flags are set in ShowMessage when showing starts and are never reset.
		/// Each one blocks adding another message of its type for the life of this center.
		/// </summary>
		private bool _wasPoliteMessageShown;
		private bool _wasNoInternetMessageShown;
		private bool _wasBeelineNotFirstLaunchMessageShown;
		private bool _wasCheckConnectionSettingsMessageShown;
		private bool _wasServiceUnavaliableNotFirstLaunchMessageShown;

		/// <summary>
		/// Also blocks CanShowMessage. Message.Show and OnMessageStartShowing raise it; a new
		/// Message or OnMessageEndShowing clears it.
		/// </summary>
		public bool IsMessageShowingOrPreparingToShow;
		public bool NeedToShowLeaveFeedbackAfterBCMessage;

		public MessageCenter()
		{
			Messages = new List<Message>();
			IsMessageShowing = false;
			_wasPoliteMessageShown = false;
			_wasNoInternetMessageShown = false;
			_wasBeelineNotFirstLaunchMessageShown = false;
			_wasCheckConnectionSettingsMessageShown = false;
		}

		public void AddMessage(Message message)
		{
			// The check runs against a copy of the queue. Contains uses the message type's own
			// equality.
			var serverMessages = new List<Message>(Messages);
			if (message == null || serverMessages.Contains(message))
			{
				return;
			}

			// At most one PoliteUpdate is ever queued, and none once one has been shown.
			if (message.LogicType == MessageLogicType.PoliteUpdate)
			{
				if (_wasPoliteMessageShown || serverMessages
				    .FirstOrDefault(m => m.LogicType == MessageLogicType.PoliteUpdate) != null)
				{
					return;
				}
			}

			if (message.LogicType == MessageLogicType.ServiceUnavaliableCommonLaunch)
			{
				// While the feature "hide_points_everywhere" is active,
				// ServiceUnavaliableCommonLaunch messages are dropped outright.
				if (Engine.Instance.Model.IsFeatureActive("hide_points_everywhere"))
				{
					return;
				}
				if (_wasServiceUnavaliableNotFirstLaunchMessageShown || serverMessages
					.FirstOrDefault(m => m.LogicType == MessageLogicType.ServiceUnavaliableCommonLaunch) != null)
				{
					return;
				}
			}

			if (message.LogicType == MessageLogicType.NoInternetCommonLaunch)
			{
				// NoInternetCommonLaunch and CheckConnectionSettings share the same two flags, so
				// once either has been shown, neither can be added again.
				if (_wasNoInternetMessageShown || _wasCheckConnectionSettingsMessageShown || serverMessages
				    .FirstOrDefault(m => m.LogicType == MessageLogicType.NoInternetCommonLaunch) != null)
				{
					return;
				}
			}
			if (message.LogicType == MessageLogicType.CafeInternetDetectCommonLaunch)
			{
				if (_wasBeelineNotFirstLaunchMessageShown || serverMessages
					.FirstOrDefault(m => m.LogicType == MessageLogicType.CafeInternetDetectCommonLaunch) != null)
				{
					return;
				}
			}
			if (message.LogicType == MessageLogicType.CheckConnectionSettings)
			{
				if (_wasNoInternetMessageShown || _wasCheckConnectionSettingsMessageShown || serverMessages
				    .FirstOrDefault(m => m.LogicType == MessageLogicType.CheckConnectionSettings) != null)
				{
					return;
				}
			}

			LpLogger.LOG_D(@"Added new Message: " + message.LogicType);
			Messages.Add(message);

			// If the gates refuse now, the message stays queued until a later TryToShowNextMessage
			// call.
			ShowMessageIfCan(message);
		}

		public void AddMessages(List<ServerMessage> messages)
		{
			foreach (var message in messages)
			{
				// The copy is rebuilt on every item, so messages accepted earlier in the batch
				// count when checking later ones. Two PoliteUpdate items in one batch keep only
				// the first.
				var serverMessages = new List<Message>(Messages);
				if (message == null || serverMessages.Contains(message))
				{
					continue;
				}

				if (message.LogicType == MessageLogicType.PoliteUpdate)
				{
					if (_wasPoliteMessageShown || serverMessages
						.FirstOrDefault(m => m.LogicType == MessageLogicType.PoliteUpdate) != null)
					{
						continue;
					}
				}

				if (message.LogicType == MessageLogicType.ServiceUnavaliableCommonLaunch)
				{
					if (Engine.Instance.Model.IsFeatureActive("hide_points_everywhere"))
					{
						continue;
					}
					if (_wasServiceUnavaliableNotFirstLaunchMessageShown || serverMessages
						.FirstOrDefault(m => m.LogicType == MessageLogicType.ServiceUnavaliableCommonLaunch) != null)
					{
						continue;
					}
				}

				if (message.LogicType == MessageLogicType.NoInternetCommonLaunch)
				{
					if (_wasNoInternetMessageShown || _wasCheckConnectionSettingsMessageShown || serverMessages
						.FirstOrDefault(m => m.LogicType == MessageLogicType.NoInternetCommonLaunch) != null)
					{
						continue;
					}
				}
				if (message.LogicType == MessageLogicType.CafeInternetDetectCommonLaunch)
				{
					if (_wasBeelineNotFirstLaunchMessageShown || serverMessages
						.FirstOrDefault(m => m.LogicType == MessageLogicType.CafeInternetDetectCommonLaunch) != null)
					{
						continue;
					}
				}
				if (message.LogicType == MessageLogicType.CheckConnectionSettings)
				{
					if (_wasNoInternetMessageShown || _wasCheckConnectionSettingsMessageShown || serverMessages
						.FirstOrDefault(m => m.LogicType == MessageLogicType.CheckConnectionSettings) != null)
					{
						continue;
					}
				}

				LpLogger.LOG_D(@"Added new Message: " + message.LogicType);
				Messages.Add(message);
			}

			// Runs once even when every item was filtered out.
			TryToShowNextMessage();
		}

		private void ShowMessageIfCan(Message message)
		{
			if (CanShowMessage(message))
			{
				LpLogger.LOG_I(@"Start showing message: " + message.LogicType);
				ShowMessage(message);
			}
			else
			{
				LpLogger.LOG_D(@"Cant show created message now: " + message.LogicType);
			}
		}

		public void TryToShowNextMessage()
		{
			// Holds the model's lock, so pruning and choosing a message cannot interleave with
			// other holders of that lock.
			lock (Model.Lock)
			{
				try
				{
					// Pruning comes before the emptiness check, so a queue holding only shown or
					// expired messages returns here empty.
					Messages.RemoveAll(mess => mess.WasShown);
					Messages.RemoveAll(mess => mess.IsExpired());

					if (Messages == null || Messages.Count == 0)
					{
						return;
					}
					// Each priority type returns as soon as one of its messages exists and is not
					// showing, even if the gates refuse it. A queued ForceUpdate on a screen where
					// dialogs are refused therefore blocks every other message.
					if (TryToShowHighPriorityMessage(MessageLogicType.ForceUpdate)) return;
					if (TryToShowHighPriorityMessage(MessageLogicType.PleaseRestartApplication)) return;
					if (TryToShowHighPriorityMessage(MessageLogicType.ServerPointsOnly)) return;
					// Otherwise the oldest queued message not already showing is tried.
					var message = Messages.FirstOrDefault(message1 => !message1.IsShowing);
					if (message != null)
					{
						ShowMessageIfCan(message);
						// The main screen is updated after any attempt at a points-bearing server
						// message, whether or not it was shown.
						if (message.LogicType == MessageLogicType.ServerPointsOnly || message.LogicType == MessageLogicType.ServerTextWithPoints)
						{
							LpBackend.Instance.Frontend.UpdateMainScreen(false);
						}
					}
				}
				catch (Exception e)
				{
					if (Messages != null && Messages.Count != 0)
					{
						LpLogger.LOG_W(@"Cant show next message: " + Messages[0].LogicType, e);
					}
					else
					{
						LpLogger.LOG_W(@"Cant show next message", e);
					}
				}
			}
		}

		/// <summary>
		/// Checks run from cheapest to most specific: global flags, any queued message already
		/// showing, frontend readiness, frontend handle, then the current screen.
		/// </summary>
		private bool CanShowMessage(Message message)
		{
			if (IsMessageShowing ||
				HintsCenter.IsHintShowingNow ||
				IsMessageShowingOrPreparingToShow)
			{
				LpLogger.LOG_D(@"Cant show message: " + message.LogicType + @" because other message or hint is showing");
				return false;
			}
			if (Messages.Any(m => m.IsShowing))
			{
				return false;
			}

			if (LpBackend.Instance.Frontend.CanShowDialogNow() == false)
			{
				return false;
			}
			if (message.FrontendMessage == null)
			{
				LpLogger.LOG_W(@"Cant show message: " + message.LogicType + @" because FrontendMessage is null");
				return false;
			}

			var currentScreen = LpBackend.Instance.Frontend.GetCurrentScreenType();
			// Records the screen on the backend as a side effect of every check that reaches this
			// point.
			LpBackend.Instance.CurrentScreenType = currentScreen;

			// These two types are matched before the general server-message rule. A feedback form,
			// although built as a ServerMessage, is decided here.
			if (message.LogicType == MessageLogicType.LeaveFeedbackAfterBonusCardValidation)
			{
				return (currentScreen == ApplicationScreenType.MainScreen
						|| currentScreen == ApplicationScreenType.FullSectionScreen);
			}

			if (message.LogicType == MessageLogicType.AskToRateApplicationOnMarket)
			{
				return (currentScreen == ApplicationScreenType.MainScreen
						|| currentScreen == ApplicationScreenType.PresentScreen);
			}

			// Every other server message may appear only on the main or full-section screen.
			if (message is ServerMessage)
			{
				return (currentScreen == ApplicationScreenType.MainScreen
						|| currentScreen == ApplicationScreenType.FullSectionScreen);
			}

			switch (currentScreen)
			{
				case ApplicationScreenType.PersonalInfoScreen:
					return !(message is ServerMessage);
				case ApplicationScreenType.InfoScreen:
					return true;
				// Card-validation screens accept only leaving, unavailable-function and
				// internet-required messages.
				case ApplicationScreenType.BonusCardValidationScreen:
				case ApplicationScreenType.DiscountCardValidationScreen:
				case ApplicationScreenType.PayWithPointsCardValidationScreen:
					return (message.LogicType == MessageLogicType.LeavePresentValidationScreen ||
							message.LogicType == MessageLogicType.SorryFunctionUnvailable ||
							message.LogicType == MessageLogicType.InternetRequiredToContinue);
				case ApplicationScreenType.PresentValidationScreen:
					return (message.LogicType == MessageLogicType.LeavePresentValidationScreen
							|| message.LogicType == MessageLogicType.RedeemPresent
							|| message.LogicType == MessageLogicType.TeaspoonRedeemPresent
							|| message.LogicType == MessageLogicType.TeaspoonRedeemPresentOneMore
							|| message.LogicType == MessageLogicType.RedeemRemotePresent
							|| message.LogicType == MessageLogicType.SmsDonation
							|| message.LogicType == MessageLogicType.NotEnoughPointsForPresent
							|| message.LogicType == MessageLogicType.CantUseStartPresentReason);
				case ApplicationScreenType.LoadingScreen:
					return !(message is ServerMessage);
				// Screens not listed accept any message.
				default:
					return true;
			}
		}

		public Message GetMessageById(long id)
		{
			return new List<Message>(Messages).FirstOrDefault(message => message.Id == id);
		}

		/// <summary>
		/// Returns false only when no message of this type is queued or it is already showing,
		/// letting the caller try the next priority type.
		/// </summary>
		private bool TryToShowHighPriorityMessage(MessageLogicType type)
		{
			var message = Messages.FirstOrDefault(mes => mes.LogicType == type);
			if (message == null)
			{
				return false;
			}
			if (message.IsShowing)
			{
				return false;
			}

			ShowMessageIfCan(message);
			return true;
		}

		private void ShowMessage(Message message)
		{
			try
			{
				// An expired message is skipped without flags changing; the next prune removes it.
				if (!message.IsExpired())
				{
					// One-shot flags are set when showing starts, so a message that fails to
					// display still counts as shown for these types.
					switch (message.LogicType)
					{
						case MessageLogicType.PoliteUpdate:
							_wasPoliteMessageShown = true;
							break;
						case MessageLogicType.NoInternetCommonLaunch:
							_wasNoInternetMessageShown = true;
							break;
						case MessageLogicType.CafeInternetDetectCommonLaunch:
							_wasBeelineNotFirstLaunchMessageShown = true;
							break;
						case MessageLogicType.CheckConnectionSettings:
							_wasCheckConnectionSettingsMessageShown = true;
							break;
						case MessageLogicType.ServiceUnavaliableCommonLaunch:
							_wasServiceUnavaliableNotFirstLaunchMessageShown = true;
							break;
					}

					// Set before Show so CanShowMessage blocks others during the frontend call;
					// Show clears it again if the call throws.
					message.IsShowing = true;
					message.Show();
				}
			}
			catch (Exception e)
			{
				LpLogger.LOG_E(@"Cant show message: " + message.LogicType, e);
			}
		}

		public void OnFinishedShowingHint()
		{
			TryToShowNextMessage();
		}

		public void OnMessageStartShowing(long messageId)
		{
			var message = GetMessageById(messageId);
			if (message != null)
			{
				message.IsShowing = true;
				IsMessageShowingOrPreparingToShow = true;
			}
			// Set even when the id is unknown to the queue.
			IsMessageShowing = true;
		}

		public void OnMessageEndShowing(long messageId)
		{
			// Cleared even when the id is unknown; the message is removed and the preparing flag
			// cleared only when it is found.
			IsMessageShowing = false;
			var message = GetMessageById(messageId);

			if (message != null)
			{
				Messages.Remove(message);
				message.WasShown = true;
				message.IsShowing = false;
				IsMessageShowingOrPreparingToShow = false;
			        
				var serverMessage = message as ServerMessage;
			        
				if (serverMessage != null)
				{
					// The matching entry is also removed from the model's list and a save is
					// scheduled, so the saved model no longer holds this message.
					var modelMessage = Engine.Instance.Model.Messages.FirstOrDefault(serverMessage1 => serverMessage1.Id == messageId);

					if (modelMessage != null)
					{
						Engine.Instance.Model.Messages.Remove(modelMessage);
						Engine.ScheduleSaveModelImmediately();
					}
				}
			}
		}
	}
}
