/*
 * Reads the SMS-code request result: the result element's value as the status, and the optional
 * result-text, which becomes an empty string when absent.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
	public class PhoneConfirmationGetSmsCodeResponse : Response
	{
		public string ConfirmationStatus { get; set; }

		public string ResultText { get; set; }

		public PhoneConfirmationGetSmsCodeResponse(string response) : base(response) {}

		public override void Parse() {
			ResultText = RootElement.Contains("result-text") ? RootElement.GetCData("result-text") : "";
			ConfirmationStatus = RootElement.GetAttributeValueTag("result");
		}
	}
}
