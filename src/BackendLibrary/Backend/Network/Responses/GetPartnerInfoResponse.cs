/*
 * Turns the server's partner-info XML into a single PartnerInfo object. Parse reads the root
 * element's attributes and child elements in order, filling a local PartnerInfo that is stored in
 * the PartnerInfo property only at the end, together with the partner id. Optional sections are
 * parsed only when their element is present; otherwise their fields keep whatever PartnerInfo
 * starts with. The private helpers each walk one repeated child list (contacts, hints) and map its
 * string codes to enums. Contact codes fall back to a default, while hint codes throw, and each
 * hint is wrapped in its own try so a bad hint only drops itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	/// <summary>
	/// Response subclass for the partner-info reply; the base constructor takes the raw response
	/// string, and Parse reads it through RootElement.
	/// </summary>
	public class GetPartnerInfoResponse : Response
	{
		public PartnerInfo PartnerInfo { get; set; }

		/// <summary>
		/// Comes from the partner element's id attribute, not from PartnerInfo; a non-numeric id
		/// makes Convert.ToInt32 throw a FormatException.
		/// </summary>
		public int PartnerId { get; set; }

		public GetPartnerInfoResponse(string response) : base(response)
		{
		}

		/// <summary>
		/// Builds everything into a local object, so if any step throws midway, the PartnerInfo
		/// property is not replaced.
		/// </summary>
		public override void Parse()
		{
			ProtocolVersion = RootElement.GetAttributeValue("protocol-version");

			var partnerInfo = new PartnerInfo();
			// Convert.ToInt64 returns 0 for a null string and throws on non-numeric text.
			partnerInfo.Version = Convert.ToInt64(RootElement.GetAttributeValueTag("version"));
			partnerInfo.ApplicationName = RootElement.Contains("app-name")
				? RootElement.GetCData("app-name")
				: "";
			// When a qr element is present, its prefix attribute is read directly and must exist;
			// without the qr element the prefix is an empty string.
			partnerInfo.QrCodePrefix = RootElement.Contains("qr") ? RootElement.Element("qr").Attribute("prefix").Value : "";
			partnerInfo.ImageUrl = RootElement.Contains("partner-image-url")
				? RootElement.GetAttributeValueTag("partner-image-url")
				: "";

			partnerInfo.TextAboutApp = RootElement.GetCData("text-about-app");
			partnerInfo.TextAboutPartner = RootElement.GetCData("text-about-partner");
			partnerInfo.TextEnterPersonalInfo = RootElement.GetCData("text-enter-personal-info");

			var questionFormTextsElement = RootElement.GetElement("question-form-texts");
			// Both the question-form-texts element and its headers child must exist before the
			// header list is walked; otherwise the three launch-specific texts are left unset.
			if (questionFormTextsElement != null && questionFormTextsElement.GetElement("headers") != null)
			{
				foreach (var headerElement in questionFormTextsElement.GetElementsList("headers", "header"))
				{
					// The when-show attribute chooses which of the three texts the header's value
					// goes to. If the same value appears twice, the later header overwrites the
					// earlier one.
					var whenShowValue = headerElement.GetAttributeValue("when-show");
					switch (whenShowValue)
					{
						case "first-launch":
							partnerInfo.TextEnterPersonalInfoFirstLaunch = headerElement.Value;
							break;
						case "second-launch":
							partnerInfo.TextEnterPersonalInfoSecondLaunch = headerElement.Value;
							break;
						case "after-validation":
							partnerInfo.TextEnterPersonalInfoAfterValidation = headerElement.Value;
							break;
						default:
							// Unknown when-show values are logged and skipped rather than failing
							// the whole parse.
							LpLogger.LOG_E("Unknown when-show value on form header text");
							break;
					}
				}
			}

			partnerInfo.TextLeaveFeedbackAfterBonusCardValidation = RootElement.GetCData("text-leave-feedback-after-bc-validation");

			var partnerElement = RootElement.GetElement("partner");
			// The partner and country-info elements are read without a presence check.
			partnerInfo.ApplicationsMarketLink = partnerElement.GetAttributeValue("applications-market-link");
			PartnerId = Convert.ToInt32(partnerElement.GetAttributeValue("id"));

			var countryInfoElement = RootElement.GetElement("country-info");

			var callPhone = countryInfoElement.GetAttributeValue("tech-support-phone-to-call");
			var showPhone = countryInfoElement.GetAttributeValue("tech-support-phone-to-show");
			// The tech-support phone keeps two forms: one to dial and one to display.
			partnerInfo.TechSupportPhone = new Phone(callPhone, showPhone);

			partnerInfo.PhonePrefix = countryInfoElement.GetAttributeValue("phone-prefix");
			partnerInfo.CurrencyFormat = countryInfoElement.GetAttributeValue("currency-format");

			// Multiplier is only assigned when the attribute exists, so an absent attribute leaves
			// PartnerInfo's own value in place.
			if (countryInfoElement.Attribute("multiplier") != null)
			{
				partnerInfo.Multiplier = Convert.ToInt32(countryInfoElement.GetAttributeValue("multiplier"));
			}

			if (RootElement.Contains("questions"))
			{
				// Each optional block below is parsed only when its element is present; when the
				// element is absent, the matching PartnerInfo member is not assigned at all,
				// rather than set to an empty value.
				partnerInfo.Questions = ParseQuestions(RootElement, "questions");
			}

			if (RootElement.Contains("eula-link"))
			{
				partnerInfo.EulaText = RootElement.GetCData("eula-link");
			}

			if (RootElement.Contains("hints"))
			{
				partnerInfo.Hints = ParseHints();
			}

			if (RootElement.Contains("partner-contacts"))
			{
				partnerInfo.PartnerContacts = ParsePartnerContacts();
			}

			if (RootElement.Contains("outlets"))
			{
				partnerInfo.Outlets = ParseOutlets(RootElement);
			}

			if (RootElement.Contains("partner-phone"))
			{
				XElement element = RootElement.GetElement("partner-phone");
				// Like the tech-support phone, the partner phone pairs a dial string with a
				// display string, both read from CDATA children.
				partnerInfo.PartnerPhone = new Phone(element.GetCData("phone-to-call"), element.GetCData("phone-to-show"));
			}

			// All eight weights are read from the server element when it exists, and each
			// attribute must parse as an integer. Otherwise the fixed set in the else branch is
			// used. Negative weights are valid in both cases.
			if (RootElement.Contains("smart-sort-coefficients-weights"))
			{
				XElement element = RootElement.GetElement("smart-sort-coefficients-weights");
				partnerInfo.ExpirationTimestampIsComingWeight =
					Convert.ToInt32(element.GetAttributeValue("expiration-timestamp-is-coming-weight"));
				partnerInfo.CardWasUsedInMessageWeight =
					Convert.ToInt32(element.GetAttributeValue("card-was-used-in-message-weight"));
				partnerInfo.ShownOnMainScreenCounterWeight =
					Convert.ToInt32(element.GetAttributeValue("shown-on-main-screen-counter-weight"));
				partnerInfo.PriorityWeight = Convert.ToInt32(element.GetAttributeValue("priority-weight"));
				partnerInfo.ActivityTimeIsComingWeight =
					Convert.ToInt32(element.GetAttributeValue("activity-time-is-coming-weight"));
				partnerInfo.ActivityTimeIsNowWeight =
					Convert.ToInt32(element.GetAttributeValue("activity-time-is-now-weight"));
				partnerInfo.WasOpenedWeight = Convert.ToInt32(element.GetAttributeValue("was-opened-weight"));
				partnerInfo.HavingCtaButtonWeight = Convert.ToInt32(element.GetAttributeValue("having-cta-button-weight"));
			}
			else
			{
				// Built-in weights applied when the server sends no weights element.
				partnerInfo.ExpirationTimestampIsComingWeight = 20;
				partnerInfo.CardWasUsedInMessageWeight = 200;
				partnerInfo.ShownOnMainScreenCounterWeight = -5;
				partnerInfo.PriorityWeight = -1;
				partnerInfo.ActivityTimeIsComingWeight = 150;
				partnerInfo.ActivityTimeIsNowWeight = 60;
				partnerInfo.WasOpenedWeight = -20;
				partnerInfo.HavingCtaButtonWeight = 5;
			}

			if (RootElement.Contains("partner-site"))
			{
				XElement element = RootElement.GetElement("partner-site");
				partnerInfo.PartnerSite = new Site(element.GetCData("text-to-show"), element.GetCData("url"));
			}

			if (RootElement.Contains("digital-code-validations"))
			{
				XElement element = RootElement.GetElement("digital-code-validations");
				partnerInfo.DigitalCodeValidationHintText = element.GetCData("hint-text");
				partnerInfo.TextToShowWithDigitalCode = element.GetCData("text-to-show-with-digital-code");
			}

			if (RootElement.Contains("external-integration-server"))
			{
				XElement element = RootElement.GetElement("external-integration-server");
				// The integration block requires both the external-registration-settings and
				// external-sms-validation-settings children. Only eula-link and checkbox-text
				// inside the registration settings are optional and default to an empty string.
				partnerInfo.ExternalIntegration = new ModelFolder.ExternalIntegration()
				{
					ServerUrl = element.GetAttributeValue("url")
				};

				XElement externalSettingsElement = element.GetElement("external-registration-settings");
				partnerInfo.ExternalIntegration.ExternalRegistrationSettings = new ExternalRegistrationSettings()
				{
					UserAuthorized = Convert.ToBoolean(externalSettingsElement.GetAttributeValueTag("user-authorized")),
					Header = externalSettingsElement.GetCData("header"),
					EnterPhoneText = externalSettingsElement.GetCData("enter-phone-text"),
					PhoneInfoMessageText = externalSettingsElement.GetCData("phone-info-message-text"),
					EnterRegistrationDataText = externalSettingsElement.GetCData("enter-registration-data-text"),
					EulaLink = externalSettingsElement.Contains("eula-link")
						? externalSettingsElement.GetCData("eula-link") : "",
					CheckboxText = externalSettingsElement.Contains("checkbox-text")
						? externalSettingsElement.GetCData("checkbox-text") : "",
					YourPhoneText = externalSettingsElement.GetCData("external-registration-your-phone"),
					YourNameText = externalSettingsElement.GetCData("external-registration-your-name"),
					YourSurnameText = externalSettingsElement.GetCData("external-registration-your-surname"),
					HintErrorText = externalSettingsElement.GetCData("external-registration-hint-error"),
					ExternalAccountNotFoundHeader = externalSettingsElement.GetElement("external-account-not-found").GetCData("header"),
					ExternalAccountNotFoundMessage = externalSettingsElement.GetElement("external-account-not-found").GetCData("message"),
				};
				// The button list is always created, so it is empty rather than null when
				// external-account-not-found has no call buttons.
				partnerInfo.ExternalIntegration.ExternalRegistrationSettings.ExternalAccountCallButtonsList = new List<CallButton>();
				foreach (var buttonElement in externalSettingsElement.GetElement("external-account-not-found").GetElementsList("call-buttons", "call-button"))
				{

					partnerInfo.ExternalIntegration.ExternalRegistrationSettings.ExternalAccountCallButtonsList.Add(new CallButton()
					{
						Phone = buttonElement.GetAttributeValue("phone"),
						Text = buttonElement.GetCData("button-text")
					});
				}

				XElement smsValidationElement = element.GetElement("external-sms-validation-settings");
				partnerInfo.ExternalIntegration.ExternalSmsValidationSettings = new ExternalSmsValidationSettings() {
					Header = smsValidationElement.GetCData("header"),
					SmsInformationText = smsValidationElement.GetCData("sms-information-text"),
					SmsEnterCodePlaceholderText = smsValidationElement.GetCData("sms-enter-code-placeholder-text"),
					RetrySmsRequestTimeoutSeconds = Convert.ToInt32(smsValidationElement.GetAttributeValueTag("retry-sms-request-timeout")),
					RetrySmsRequestMaxCount = Convert.ToInt32(smsValidationElement.GetAttributeValueTag("retry-sms-request-max-count")),
					SmsCodeMinLength = Convert.ToInt32(smsValidationElement.GetAttributeValueTag("sms-code-min-length")),
					SmsCodeMaxLength = Convert.ToInt32(smsValidationElement.GetAttributeValueTag("sms-code-max-length")),
					SmsEnterCodeMaxRetriesReached = smsValidationElement.GetCData("sms-enter-code-max-retries-reached"),
					SmsNotRecievedText = smsValidationElement.GetCData("sms-not-recieved-text"),
					SmsRetryButtonText = smsValidationElement.GetCData("sms-retry-button-text")
				};
			}

			// Assigned last, so readers never see a half-filled PartnerInfo from this call.
			PartnerInfo = partnerInfo;
		}

		/// <summary>
		/// Walks every partner-contact under partner-contacts. Each element must carry a type
		/// attribute; a missing id child yields a null id instead of failing.
		/// </summary>
		private List<PartnerContact> ParsePartnerContacts()
		{
			var partnerContacts = new List<PartnerContact>();
			foreach (var partnerContactElement in RootElement.GetElementsList("partner-contacts", "partner-contact"))
			{
				var type = GetContactType(partnerContactElement.Attribute("type").Value);
				var textToShow = partnerContactElement.GetCData("text-to-show");
				var url = partnerContactElement.GetCData("url");
				var id = partnerContactElement.Contains("id") ? partnerContactElement.GetCData("id") : null;
				partnerContacts.Add(new PartnerContact(type, textToShow, url, id));
			}
			return partnerContacts;
		}

		/// <summary>
		/// Maps short contact codes to ContactType, for example "fb" to Facebook. Any unrecognised
		/// code, including null, maps to ContactType.Default instead of throwing.
		/// </summary>
		private ContactType GetContactType(string value)
		{
			switch (value)
			{
				case "tw":
					return ContactType.Twitter;
				case "fb":
					return ContactType.Facebook;
				case "vk":
					return ContactType.Vkontakte;
				case "odk":
					return ContactType.Odnoklassniki;
				case "instagram":
					return ContactType.Instagram;
				case "foursquare":
					return ContactType.Foursquare;
				case "tripadvisor":
					return ContactType.Tripadvisor;
				default:
					return ContactType.Default;
			}
		}

		/// <summary>
		/// Collects one Hint per hint element. A failure on one element is logged and that hint is
		/// left out, while the rest are still parsed.
		/// </summary>
		private List<Hint> ParseHints()
		{
			var hints = new List<Hint>();
			foreach (var hintElement in RootElement.GetElementsList("hints", "hint"))
			{
				// Initialised before the try so the error log has a value even when ParseHintType
				// itself throws. An unsupported type such as "foo" is logged as Default and the
				// hint is skipped.
				HintType hintType = HintType.Default;
				try {
					hintType = ParseHintType(hintElement.Attribute("type").Value);
					string header = null;
					HintText1 text1 = null;
					HintText2 text2 = null;
					HintText3 text3 = null;
					if (hintElement.Contains("header"))
					{
						header = hintElement.GetCData("header");
					}
					if (hintElement.Contains("text1"))
					{
						XElement text1Element = hintElement.GetElement("text1");
						// A present image attribute gets the "hint_" prefix, so image="arrow"
						// becomes "hint_arrow". An absent attribute gives a null image name.
						string imageName = text1Element.Attribute("image") == null ? null : "hint_" + text1Element.GetAttributeValue("image");
						text1 = new HintText1(text1Element.Value, imageName);
					}
					if (hintElement.Contains("text2"))
					{
						XElement text2Element = hintElement.GetElement("text2");
						string imageName = text2Element.Attribute("image") == null ? null : "hint_" + text2Element.GetAttributeValue("image");
						text2 = new HintText2(text2Element.Value, imageName);
					}
					if (hintElement.Contains("text3"))
					{
						XElement text3Element = hintElement.GetElement("text3");
						string imageName = text3Element.Attribute("image") == null ? null : "hint_" + text3Element.GetAttributeValue("image");
						text3 = new HintText3(text3Element.Value, imageName);
					}
					hints.Add(new Hint(hintType, header, text1, text2, text3));
				} catch (Exception e)
				{
					LpLogger.LOG_E("Error while parsing hint: " + hintType, e);
				}
			}

			return hints;
		}

		/// <summary>
		/// Maps server hint type strings to HintType. Unlike GetContactType, it has no fallback and
		/// throws NotSupportedException for any other value, which ParseHints catches per hint.
		/// </summary>
		public HintType ParseHintType(string type)
		{
			switch (type)
			{
				case "main-screen-bonuscard":
					return HintType.MainScreenBonusCard;
				case "main-screen-first-present":
					return HintType.MainScreenFirstPresent;
				case "present-screen-points":
					return HintType.PresentScreenPoints;
				case "present-screen-how-to-get-present":
					return HintType.PresentScreenHowToGetPresent;
				case "sum-screen-how-to-use-bc":
					return HintType.SumScreenHowToUseBonusCard;
				case "main-screen-do-not-forget-bc":
					return HintType.MainScreenDoNotForgetBonusCard;
				default:
					throw new NotSupportedException("Unsupported hint type: " + type);
			}
		}
	}
}
