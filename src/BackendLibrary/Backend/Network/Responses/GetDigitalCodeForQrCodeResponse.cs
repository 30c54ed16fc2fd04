using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// [digital-code]: the code that stands for the QR string.
    /// </summary>
    public class GetDigitalCodeForQrCodeResponse : Response
    {
        public string Code { get; set; }

        public GetDigitalCodeForQrCodeResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            Code = RootElement.GetAttributeValueTag("digital-code");
        }
    }
}
