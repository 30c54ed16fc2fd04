/*
 * Message is the base for a dialog the message center queues and shows one at a time. It holds the
 * text, button labels and callbacks, an id and an expiry. Only the DataMember fields are
 * persisted; the frontend handle, the showing state, the callbacks and the button labels are not,
 * so they must be set again after loading. Show hands the message to the frontend and raises the
 * center's flags. Either button click ends the message with the backend, runs its callback, logs
 * analytics, then closes it. Closing clears the center's flag and, except for ForceUpdate, asks
 * the center for the next message.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.Blackbox;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.Utils.Messages
{
	[Serializable]
	[DataContract]
	public abstract class Message
	{
		public delegate void PositiveButtonClick();

		public delegate void NegativeButtonClick();


		/// <summary>
		/// An expiry of 0 means the message never expires; IsExpired treats any other value as a
		/// millisecond timestamp.
		/// </summary>
		public const long InfinityExpirationTime = 0;

		/// <summary>
		/// Compared against server UTC time in milliseconds, not local time.
		/// </summary>
		[DataMember] public long ExpirationTimestamp;
		[DataMember] public readonly MessageLogicType LogicType;
		[DataMember] public MessageVisualType VisualType;
		[DataMember] public readonly long Id;
		[DataMember] public bool WasShown;
		[DataMember] public readonly string Text;
		[DataMember] public readonly string WatermarkText;

		/// <summary>
		/// Must be set before showing: CanShowMessage refuses a message whose FrontendMessage is
		/// null.
		/// </summary>
		[NonSerialized] public IMessage FrontendMessage;
		[NonSerialized] public bool IsShowing;

		/// <summary>
		/// Not persisted, so a loaded message has null callbacks until a factory rebuilds it. A
		/// click still closes the message and advances the queue.
		/// </summary>
		[NonSerialized] public PositiveButtonClick PositiveButtonCallback;
		[NonSerialized] public NegativeButtonClick NegativeButtonCallback;
		[NonSerialized] public string PositiveButtonText;
		[NonSerialized] public string NegativeButtonText;

		protected Message(string text, string positiveButtonText, string negativeButtonText,
			PositiveButtonClick positiveButtonCallback,
			NegativeButtonClick negativeButtonCallback,
			MessageLogicType logicType,
			long expirationTimestamp = InfinityExpirationTime,
			string watermarkText = null,
			long id = -1)
		{
			ExpirationTimestamp = expirationTimestamp;
			LogicType = logicType;
			// -1 means no id was given, so a fresh one is generated. Two messages made at local
			// millisecond 1000 get ids 1000 and 1001.
			Id = id == -1 ? GenerateId : id;
			Text = text;
			PositiveButtonCallback = positiveButtonCallback;
			NegativeButtonCallback = negativeButtonCallback;
			PositiveButtonText = positiveButtonText;
			NegativeButtonText = negativeButtonText;
			WatermarkText = watermarkText;

			IsShowing = false;

			// Building any message clears the center's "preparing to show" flag.
			if (Engine.Instance != null && Engine.Instance.MessageCenter != null)
			{
				Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow = false;
			}
		}

		public void Show()
		{
			try
			{
				// IsShowing and the center flag are set again after the frontend call returns. If
				// anything here throws, IsShowing (set by the center before the call) and the
				// center's IsMessageShowing are cleared, so the queue is not blocked.
				FrontendMessage.ShowMessage();
				IsShowing = true;
				if (Engine.Instance != null && Engine.Instance.MessageCenter != null)
				{
					Engine.Instance.MessageCenter.IsMessageShowingOrPreparingToShow = true;
				}
				// Text is sent to analytics only when it is not blank; points-only server messages
				// have null text.
				if (!string.IsNullOrWhiteSpace(Text))
				{
					Engine.Instance.Analytics.MESSAGE_OPENED(
					    LogicType,
					    new AnalyticsOption("TEXT", Text),
					    new AnalyticsOption("VISUAL_TYPE", VisualType));
				}
				else
				{
					Engine.Instance.Analytics.MESSAGE_OPENED(LogicType, new AnalyticsOption("VISUAL_TYPE", VisualType));
				}
			}
			catch (Exception)
			{
				IsShowing = false;
				Engine.Instance.MessageCenter.IsMessageShowing = false;
			}
		}

		private static long _lastGeneratedId;

		/// <summary>
		/// The current local time in milliseconds, or the next number when messages come within one
		/// millisecond (a sync brings several), so that each id names one message.
		/// </summary>
		public long GenerateId
		{
			// The lock makes the read-increment-store atomic across threads. With a last id of
			// 1000 and now = 1000 it returns 1001; with now = 1500 it returns 1500.
			get { lock (typeof(Message)) return _lastGeneratedId = Math.Max(_lastGeneratedId + 1, LpDateTime.DateTimeTotalMillis(LpDateTime.Now)); }
		}

		public void OkButtonClicked()
		{
			// The backend is told the message ended before the callback runs, whether or not a
			// callback exists.
			LpBackend.Instance.OnMessageEndShowing(Id);
			if (PositiveButtonCallback != null)
			{
				if (LogicType == MessageLogicType.ForceUpdate)
				{
					Engine.Instance.MessageCenter.IsMessageShowing = false;
				}
				PositiveButtonCallback.Invoke();
				// The analytics button key is found by reverse lookup of the shown label in I18N.
				Engine.Instance.Analytics.MESSAGE_BUTTON_CLICKED(LogicType, I18N.GetKeyByValue(PositiveButtonText),
					new AnalyticsOption("BUTTON_TYPE", @"positive"),
					new AnalyticsOption(AnalyticsOption.ButtonText, PositiveButtonText),
					new AnalyticsOption(AnalyticsOption.Text, Text),
				    new AnalyticsOption("VISUAL_TYPE", VisualType));
			}
			// Runs even with no callback, so the message always closes.
			OnMessageClosed();
		}

		public void CancelButtonClicked()
		{
			LpBackend.Instance.OnMessageEndShowing(Id);
			if (NegativeButtonCallback != null)
			{
				NegativeButtonCallback.Invoke();
				Engine.Instance.Analytics.MESSAGE_BUTTON_CLICKED(LogicType, I18N.GetKeyByValue(NegativeButtonText),
					new AnalyticsOption("BUTTON_TYPE", @"negative"),
					new AnalyticsOption(AnalyticsOption.ButtonText, NegativeButtonText),
					new AnalyticsOption(AnalyticsOption.Text, Text),
					new AnalyticsOption("VISUAL_TYPE", VisualType));
			}
			OnMessageClosed();
		}

		public bool IsExpired()
		{
			// Expired only when strictly past the timestamp: with an expiry of 1000, server time
			// 1000 is not expired and 1001 is.
			return (ExpirationTimestamp != InfinityExpirationTime
				&& LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow) > ExpirationTimestamp);
		}

		private void OnMessageClosed()
		{
			Engine.Instance.Analytics.MESSAGE_CLOSED(LogicType,
				new AnalyticsOption("TEXT", Text),
				new AnalyticsOption("VISUAL_TYPE", VisualType));
			Engine.Instance.MessageCenter.IsMessageShowing = false;
			// A ForceUpdate keeps IsShowing set and does not ask for the next message. Other
			// queued messages therefore stay waiting.
			if (LogicType == MessageLogicType.ForceUpdate)
			{
				return;
			}
			IsShowing = false;
			Engine.Instance.MessageCenter.TryToShowNextMessage();
		}
	}
}
