/*
 * Backend actions the UI calls for logs, menu, donation payment and feedback, each reading or
 * changing the shared Engine.Instance model. Two of them depend on state set earlier: the donation
 * flow stores its PaymentProcessingModel on the engine before scheduling the bank-card task, and
 * NotifyOnMenuUpdated acts only if GoToMenuScreenAfterUpdate was set beforehand, clearing it so
 * navigation happens once per request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Frontend;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.PaymentProcessing;
using BackendLibrary.Backend.Utils.Messages;
using TorriDor.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils;
using BackendLibrary.PlatformConfiguration;
using BackendLibrary.LogFolder;
using Lotz.Xam.Messaging;
using Lotz.Xam.Messaging.Abstractions;
using BackendLibrary.QuestionProxy;

namespace BackendLibrary
{
	public partial class LpBackend
	{
		#region Public methods

		public void SendErrorLogsViaEmail()
		{
			// Any exception, including from the messenger, is swallowed, so the caller never
			// learns whether sending failed.
			try
			{
				if (this.PlatformConfiguration.OSName.ToLower().Contains("andyos"))
					return;
				var emailMessenger = MessagingPlugin.EmailMessenger;
				if (!emailMessenger.CanSendEmail)
					return;
				List<Log> logs = LpLogger.GetLogs();
				StringBuilder sb = new StringBuilder();
				foreach (var log in logs)
				{
					// Each log becomes one "LEVEL | data | timestamp" line; an empty log list
					// still sends a mail with empty content.
					sb.AppendLine(log.LevelString.ToUpper() + " | " + log.Data + " | " + log.Timestamp);
				}
				// The whole log text is encrypted before it goes into the body, while the subject
				// carries public id, partner id, OS name and build version.
				var base64message = Crypto.LpEncryptString(sb.ToString());
				var header = "Logs " + this.PublicId + "-" + this.PartnerId + "-" + this.PlatformConfiguration.OSName + "-" + this.PlatformConfiguration.BuildVersion;
				emailMessenger.SendEmail("crash-logs@vendor.example", header, I18N.SEND_ERROR_LOGS_MESSAGE + "\n\n" + base64message + "\n\n" + I18N.SEND_ERROR_LOGS_MESSAGE);
			}
			catch
			{
			}
		}


		public bool IsOneMenuCategory()
		{
			// Exactly one category gives true; an empty menu gives false.
			var list = new List<MenuCategory>(Engine.Instance.Model.Menu.SortedCategories);
			return list.Count == 1;
		}

		public void OnSelectMakePaymentType(int id, MakePaymentCard card)
		{
			// Without a normal connection only a message is shown; no payment model or task is
			// created.
			if(Engine.NetworkState != Backend.EngineFolder.Network.NetworkState.NormalConnection)
			{
				ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
			}
			else
			{
				Frontend.ShowLoadingIndicator (I18N.PLEASE_WAIT);

				// The model must be on the engine before the task runs, and its amount starts at
				// the card's suggested price.
				Engine.Instance.PaymentProcessingModel = new PaymentProcessingModel(Backend.PaymentProcessing.PaymentIntent.PaymentIntentTask.PaymentProcessType.Donation)
				{
					DonationId = id,
					MakePaymentCard = card,
					Amount = card.PaymentPriceSuggest
				};

				Engine.ScheduleTaskImmediately(new Backend.PaymentProcessing.GetBoundBankCards.GetBoundBankCardsTask(Backend.PaymentProcessing.PaymentIntent.PaymentIntentTask.PaymentProcessType.Donation));
			}
		}

		public void OnClickedRedeemMulticodeButton()
		{
			Frontend.ShowMulticodeCartScreen();
		}

		public void NotifyOnMenuUpdated()
		{
			if(GoToMenuScreenAfterUpdate)
			{
				GoToMenuScreenAfterUpdate = false;
				Frontend.HideLoadingIndicator();

				// If no ShowMenuCard exists, null is passed on.
				ShowMenuCard card = Engine.Instance.Model.AllCards.FirstOrDefault(cardA => cardA is ShowMenuCard) as ShowMenuCard;
				LpBackendUtils.OnClickedMenuCardOnMainScreen(card);
			}
		}

		public void OnClickedDoneButtonOnFeedbackScreen(string feedback, int grade, int ccid = 0, int orderId = 0, int salesOutletId = -1)
		{
			Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation = false;
			// Zero means no coupon given; for example ccid 0 with a pending validation for client
			// coupon 42 submits 42, while nonzero ids stay.
			ccid = ccid == 0 && Engine.LastPending != null ? Engine.LastPending.ValidationInfo.ClientCouponId : ccid;
			LpBackend.Instance.OnClickedSubmitButtonOnFeedbackMessagebox(feedback, grade, FeedbackType.Default, ccid, orderId, salesOutletId);
			LpBackend.Instance.Frontend.ShowMainScreen();
			// Saves the cleared feedback flag immediately.
			Engine.ScheduleSaveModelImmediately();
		}
		#endregion
	}
}
