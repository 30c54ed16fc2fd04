/*
 * Parses the registration reply into flat properties. Timestamp, protocol version and the accepted
 * flag are always read; a rejected reply stops after the optional reject reason. An accepted reply
 * adds identity, install data and optional language and city selection.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Responses
{
	public class RegisterResponse : Response
	{
		public long CurrentServerTimestamp { get; set; }

		public bool Accepted { get; set; }

		public string RejectedReason { get; set; }

		public int PublicId { get; set; }

		public string ClientId { get; set; }

		public string DeviceIdKeychain { get; set; }

		public bool MultiLanguage { get; set; }

		public bool MultiCity { get; set; }

		public int SelectedLanguageId { get; set; }

		public int SelectedCityId { get; set; }

		public bool FirstInstall { get; set; }

		public long FirstInstallTimestamp { get; set; }


		public RegisterResponse(string response) : base(response)
		{
		}

		public override void Parse()
		{
			CurrentServerTimestamp = Convert.ToInt64(RootElement.GetAttributeValue("current-server-timestamp"));
			ProtocolVersion = RootElement.GetAttributeValue("protocol-version");
			Accepted = Convert.ToBoolean(RootElement.GetAttributeValue("accepted"));
			// The early return means a rejected reply leaves PublicId, ClientId, the install
			// fields and the multi flags at their defaults.
			if (!Accepted)
			{
				if (RootElement.Contains("reject-reason"))
				{
					RejectedReason = RootElement.GetCData("reject-reason");
				}
				return;
			}

			PublicId = Convert.ToInt32(RootElement.GetAttributeValue("public-id"));
			FirstInstall = Convert.ToBoolean(RootElement.GetAttributeValue("first-install"));
			FirstInstallTimestamp = Convert.ToInt64(RootElement.GetAttributeValue("first-install-timestamp"));
			ClientId = RootElement.GetAttributeValue("client-id");

			// DeviceIdKeychain stays null unless the server sends write-device-id-keychain.
			if (RootElement.Contains("write-device-id-keychain"))
			{
				DeviceIdKeychain = RootElement.GetAttributeValueTag("write-device-id-keychain");
			}

			if (RootElement.Contains("multi-language"))
			{
				try
				{
					// The flag is set before the element is read, so it stays true even if the id
					// fails to parse. The exception is logged, not rethrown, and the id keeps 0
					// when its attribute is absent.
					MultiLanguage = true;
					var multiLanguageElement = RootElement.GetElement("multi-language");
					if (multiLanguageElement.Attribute("selected-language-id") != null)
						SelectedLanguageId = Convert.ToInt32(multiLanguageElement.GetAttributeValue("selected-language-id"));
				}
				catch (Exception e)
				{
					LpLogger.LOG_E("Cant parse multilanguage element", e);
				}
			}
			if (RootElement.Contains("multi-city"))
			{
				try
				{
					// Same pattern as multi-language: MultiCity becomes true on the element alone,
					// and SelectedCityId stays 0 without the attribute or on a logged parse error.
					MultiCity = true;
					var multiCityElement = RootElement.GetElement("multi-city");
					if (multiCityElement.Attribute("selected-city-id") != null)
						SelectedCityId = Convert.ToInt32(multiCityElement.GetAttributeValue("selected-city-id"));
				}
				catch (Exception e)
				{
					LpLogger.LOG_E("Cant parse multicity element", e);
				}
			}
		}
	}
}
