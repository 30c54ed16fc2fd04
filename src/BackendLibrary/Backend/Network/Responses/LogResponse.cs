/*
 * Reads the server's accepted attribute as a boolean; Convert.ToBoolean throws on text other than
 * true/false.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
	public class LogResponse : Response
	{
		public bool Accepted { get; set; }

		public LogResponse(string response) : base(response) {}

		public override void Parse() {
			Accepted = Convert.ToBoolean(RootElement.GetAttributeValue("accepted"));
		}
	}
}
