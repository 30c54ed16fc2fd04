/*
 * Extension methods that write fragments of request XML onto an XmlWriter. Values come from
 * LpBackend's platform configuration, Engine's model, ModelCache, or the objects passed in. Each
 * method opens and closes its own elements, so callers can place the fragments inside whatever
 * request element is open. Most wrap their work in try/catch and only log failures with LOG_E, so
 * request generation goes on. Private switch helpers turn enum values into the hyphenated strings
 * the server receives.
 */
using System;
using System.Xml;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Utils;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;

namespace BackendLibrary.Backend.Network.Requests
{
	public static class XmlWriterExtentions
	{
		public static void WriteApplicationElement(this XmlWriter writer)
		{
			writer.WriteStartElement("application");
			writer.WriteAttributeString("version", LpBackend.Instance.PlatformConfiguration.ApplicationVersion);
			writer.WriteAttributeString("build", LpBackend.Instance.PlatformConfiguration.BuildVersion.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// All attributes are written before the imei children, because XmlWriter rejects
		/// attributes once child content has started. device-id-udi and ad-tracking-enabled are
		/// always present; the other ids appear only when non-empty, and last-client-id-ok-da only
		/// when ModelCache holds one.
		/// </summary>
		public static void WriteDeviceIdentifiersElement(this XmlWriter writer)
		{
			writer.WriteStartElement("device-ids");
			if (!string.IsNullOrEmpty(LpBackend.Instance.PlatformConfiguration.DeviceId))
				writer.WriteAttributeString("device-id", LpBackend.Instance.PlatformConfiguration.DeviceId);

			// The UDI is derived by Crypto.GenerateUdi from the raw, vendor and Android ids, the
			// OS name, the platform number and the Android fingerprint, with null for its second
			// and third arguments.
			var deviceId = Crypto.GenerateUdi(LpBackend.Instance.PlatformConfiguration.DeviceId, null, null,
				LpBackend.Instance.PlatformConfiguration.DeviceIdIphoneForVendor,
				LpBackend.Instance.PlatformConfiguration.DeviceIdAndroid, LpBackend.Instance.PlatformConfiguration.OSName, LpBackend.Instance.PlatformConfiguration.PlatformNumber.ToString(), LpBackend.Instance.PlatformConfiguration.AndroidFingerprint);
			writer.WriteAttributeString("device-id-udi", deviceId);

			if (!string.IsNullOrEmpty(LpBackend.Instance.PlatformConfiguration.DeviceIdIphoneForVendor))
				writer.WriteAttributeString("device-id-for-vendor", LpBackend.Instance.PlatformConfiguration.DeviceIdIphoneForVendor);

			if (!string.IsNullOrEmpty(LpBackend.Instance.PlatformConfiguration.DeviceIdAndroid))
				writer.WriteAttributeString("device-id-android", LpBackend.Instance.PlatformConfiguration.DeviceIdAndroid);

			writer.WriteAttributeString("ad-tracking-enabled", LpBackend.Instance.PlatformConfiguration.IphoneAdTrackingEnabled ? "true" : "false");


			if (ModelCache.LastClientIdExist())
				writer.WriteAttributeString("last-client-id-ok-da", ModelCache.GetLastClientId());

			// Writes one <imei id=...> child per list entry; a null or empty list writes none.
			if (LpBackend.Instance.PlatformConfiguration.ImeiList != null)
			{
				foreach (var imei in LpBackend.Instance.PlatformConfiguration.ImeiList)
				{
					writer.WriteStartElement("imei");
					writer.WriteAttributeString("id", imei);
					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes one &lt;entered-answer&gt; per answered question directly into the current
		/// element, with no wrapper. A null or empty list writes nothing. A question is skipped
		/// when EnteredAnswer is null or its ToString() is empty, so an answer of "" is not sent.
		/// </summary>
		public static void WriteQuestions(this XmlWriter writer, System.Collections.Generic.List<Question> questions)
		{
			try
			{
				if (questions == null || questions.Count == 0)
					return;

				foreach (var question in questions)
				{
					if (question.EnteredAnswer != null && !string.IsNullOrEmpty(question.EnteredAnswer.ToString()))
					{
						writer.WriteStartElement("entered-answer");
						writer.WriteAttributeString("question-id", question.Id.ToString());
						writer.WriteAttributeString("type", GetQuestionType(question.Type));
						writer.WriteStartElement("answer");
						// The answer is written as CDATA, so free text containing < or & needs no
						// escaping.
						writer.WriteCData(question.EnteredAnswer.ToString());
						writer.WriteEndElement();
						writer.WriteEndElement();
					}
				}
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant write questions and answers", ex);
			}
		}

		/// <summary>
		/// Maps each QuestionType to its wire name. An unmapped value is logged and yields "", so
		/// the element is still written with type="".
		/// </summary>
		static string GetQuestionType(QuestionType questionType)
		{
			switch (questionType)
			{
				case QuestionType.EditPhone:
					return "edit-phone";
				case QuestionType.EditEmail:
					return "edit-email";
				case QuestionType.EditNumber:
					return "edit-number";
				case QuestionType.EditText:
					return "edit-text";
				case QuestionType.Date:
					return "date";
				case QuestionType.Time:
					return "time";
				case QuestionType.Toggle:
					return "toggle";
				case QuestionType.Combobox:
					return "combobox";
				case QuestionType.Password:
					return "password";
				case QuestionType.MutliLineEditText:
					return "multiline-edit-text";
				case QuestionType.TextOnly:
					return "text-only";
				default:
					LpLogger.LOG_E("Unknown question type: " + questionType);
					return "";
			}
		}

		/// <summary>
		/// Writes the full profile: the network type always, and each text field only when it is
		/// not null or whitespace. The photo link goes in a CDATA child after the attributes.
		/// </summary>
		public static void WriteSocialAccountInfo(this XmlWriter writer, SocialAccount account)
		{
			try
			{
				writer.WriteStartElement("social-network-info");
				writer.WriteAttributeString("type", GetNetworkType(account));
				if (!string.IsNullOrWhiteSpace(account.Id))
					writer.WriteAttributeString("id", account.Id);
				if (!string.IsNullOrWhiteSpace(account.FirstName))
					writer.WriteAttributeString("first-name", account.FirstName);
				if (!string.IsNullOrWhiteSpace(account.LastName))
					writer.WriteAttributeString("last-name", account.LastName);

				if (!string.IsNullOrWhiteSpace(account.BirthDate))
					writer.WriteAttributeString("bdate", account.BirthDate);

				if (!string.IsNullOrWhiteSpace(account.Email))
					writer.WriteAttributeString("email", account.Email);

				// This check is IsNullOrEmpty, so a whitespace-only link is still written, unlike
				// the attribute fields above.
				if (!string.IsNullOrEmpty(account.PhotoLink))
				{
					writer.WriteStartElement("photo-link");
					writer.WriteCData(account.PhotoLink);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant write social networks info for account: " + account.NetworkType, ex);
			}
		}

		/// <summary>
		/// An unmapped network type is logged and produces "", which leaves type="" in the output.
		/// </summary>
		static string GetNetworkType(SocialAccount account)
		{
			switch (account.NetworkType)
			{
				case SocialAccount.SocialNetworkType.Vkontakte:
					return "vk";
				case SocialAccount.SocialNetworkType.Facebook:
					return "fb";
				case SocialAccount.SocialNetworkType.Twitter:
					return "twi";
				case SocialAccount.SocialNetworkType.Odnoklassniki:
					return "odk";
				default:
					LpLogger.LOG_E("Unexpected network type: " + account.NetworkType);
					return "";
			}
		}

		/// <summary>
		/// networkType is written as given; it is not mapped through GetNetworkType.
		/// </summary>
		public static void WriteSocialLikeElement(this XmlWriter writer, string networkType, int cardId)
		{
			try
			{
				writer.WriteStartElement("like");
				writer.WriteAttributeString("network", networkType);
				writer.WriteAttributeString("card-id", cardId.ToString());
				writer.WriteEndElement();
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant write social like info: " + networkType, ex);
			}
		}

		/// <summary>
		/// The &lt;features&gt; element is always written, and is empty when the model has no
		/// feature list; each entry becomes a &lt;feature name=...&gt; child.
		/// </summary>
		public static void WriteFeaturesInfo(this XmlWriter writer)
		{
			try
			{
				writer.WriteStartElement("features");

				if (Engine.Instance.Model.Features != null)
				{
					foreach (var feature in Engine.Instance.Model.Features)
					{
						writer.WriteStartElement("feature");
						writer.WriteAttributeString("name", feature);
						writer.WriteEndElement();
					}
				}

				writer.WriteEndElement();
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant write features element", ex);
			}
		}
		
		/// <summary>
		/// Writes one &lt;feedback-record&gt; per record in the model, with the record's text as
		/// CDATA content after its attributes.
		/// </summary>
		public static void WriteFeedbackRecordsInfo(this XmlWriter writer)
		{
			try
			{
				writer.WriteStartElement("feedback-records");

				foreach (var fr in Engine.Instance.Model.FeedbackRecords)
				{
					writer.WriteStartElement("feedback-record");
					writer.WriteAttributeString("type", GetFeedbackRecordType(fr.Type));
					writer.WriteAttributeString("timestamp", fr.Timestamp.ToString());
					// client-coupon-id and order-id are left out when they are 0.
					if (fr.ClientCouponId != 0)
						writer.WriteAttributeString("client-coupon-id", fr.ClientCouponId.ToString());
					if (fr.OrderId != 0)
						writer.WriteAttributeString("order-id", fr.OrderId.ToString());
					// The record's own outlet is used when it has one (not -1) and no positive
					// coupon id. Otherwise, when the coupon id is 0 or more, Engine's LastOutletId
					// is used. Examples: outlet 12 with coupon 0 gives 12; outlet -1 with coupon 0
					// gives LastOutletId; outlet 12 with coupon 5 gives LastOutletId; outlet -1
					// with coupon -3 writes no sales-outlet-id.
					if (fr.SalesOutletId != -1 && fr.ClientCouponId <= 0)
						writer.WriteAttributeString("sales-outlet-id", fr.SalesOutletId.ToString());
					else if (fr.ClientCouponId >=0)
						writer.WriteAttributeString("sales-outlet-id", Engine.Instance.Model.LastOutletId.ToString());
					writer.WriteAttributeString("grade", fr.Grade.ToString());
					writer.WriteCData(fr.Text);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant write feedback records element", ex);
			}
		}

		/// <summary>
		/// Unknown feedback types fall back to "default" without logging, unlike the question and
		/// network helpers.
		/// </summary>
		private static string GetFeedbackRecordType(FeedbackType type)
		{
			switch (type)
			{
				case FeedbackType.Default:
					return "default";
				case FeedbackType.Kitchen:
					return "kitchen";
				case FeedbackType.Service:
					return "service";
				default:
					return "default";
			}
		}

		/// <summary>
		/// A null card returns before anything is written. The element is named after
		/// CardTypeString and holds one &lt;validation&gt; per entry of GetAllValidationInfos
		/// inside &lt;validation-codes&gt;. The two WriteEndElement calls close validation-codes
		/// and then the card element.
		/// </summary>
		public static void WriteLoyaltyCardInformation(this XmlWriter writer, LoyaltyCard loyaltyCard)
		{
			if (loyaltyCard == null) return;

			try
			{
				writer.WriteStartElement(loyaltyCard.CardTypeString);
				writer.WriteAttributeString("card-id", loyaltyCard.Id.ToString());
				writer.WriteAttributeString("version", loyaltyCard.Version.ToString());
				writer.WriteAttributeString("section-id", loyaltyCard.SectionId.ToString());
				writer.WriteStartElement("validation-codes");

				var infos = loyaltyCard.GetAllValidationInfos();
				foreach (var info in infos)
				{
					writer.WriteStartElement("validation");
					writer.WriteAttributeString("client-coupon-id", info.ClientCouponId.ToString());
					writer.WriteAttributeString("server-id", info.ServerId.ToString());
					writer.WriteAttributeString("generation-timestamp", info.GenerationTimestamp.ToString());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant write loyaltycard info: " + loyaltyCard.Id, ex);
			}
		}

		/// <summary>
		/// Always writes a &lt;coupon&gt; element, using CardTypeString as its type attribute
		/// rather than as the element name the way the loyalty-card writer does. Only a Present
		/// gets extra attributes: its digital validation code when non-empty, and client-coupon-id,
		/// server-id and generation-timestamp when it has ValidationInfo.
		/// </summary>
		public static void WriteCouponInformation(this XmlWriter writer, Card card)
		{
			try
			{
				writer.WriteStartElement("coupon");
				writer.WriteAttributeString("type", card.CardTypeString);
				writer.WriteAttributeString("card-id", card.Id.ToString());
				writer.WriteAttributeString("version", card.Version.ToString());
				writer.WriteAttributeString("section-id", card.SectionId.ToString());
				writer.WriteAttributeString("was-opened", card.WasOpened ? "true" : "false");

				if (card is Present && !string.IsNullOrEmpty((card as Present).DigitalValidationCode))
					writer.WriteAttributeString("digital-validation-code",
						(card as Present).DigitalValidationCode);

				if (card is Present && (card as Present).ValidationInfo != null)
				{
					writer.WriteAttributeString("client-coupon-id",
						(card as Present).ValidationInfo.ClientCouponId.ToString());
					writer.WriteAttributeString("server-id",
						(card as Present).ValidationInfo.ServerId.ToString());
					writer.WriteAttributeString("generation-timestamp",
						(card as Present).ValidationInfo.GenerationTimestamp.ToString());
				}

				writer.WriteEndElement();
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant write coupon info: " + card.Id, ex);
			}
		}

		/// <summary>
		/// A short form with only type and id; id is written without the whitespace check that
		/// WriteSocialAccountInfo applies.
		/// </summary>
		public static void WriteSocialNetworkInfo(this XmlWriter writer, SocialAccount account)
		{
			try
			{
				writer.WriteStartElement("social-network");
				writer.WriteAttributeString("type", GetNetworkType(account));
				writer.WriteAttributeString("id", account.Id);
				writer.WriteEndElement();
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Cant write social network info: " + account.NetworkType, ex);
			}
		}
	}
}
