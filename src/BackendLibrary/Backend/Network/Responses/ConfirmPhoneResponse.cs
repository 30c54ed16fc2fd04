using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// [result]: accepted, use-techsupport or rejected, kept as the raw string.
    /// </summary>
    public class ConfirmPhoneResponse : Response
    {
        public string ConfirmationStatus { get; set; }

        public ConfirmPhoneResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            ConfirmationStatus = RootElement.GetAttributeValueTag("result");
        }
    }
}
