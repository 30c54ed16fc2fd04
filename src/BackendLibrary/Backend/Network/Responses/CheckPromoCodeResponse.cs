/*
 * Reads the reply to a promo code check: the result string and text, plus optional phone
 * confirmation details parsed by a shared extension helper.
 */
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// [result] (accepted, retry or rejected), {result-text} and &lt;phone-confirmation&gt;, whose
    /// absence leaves PhoneConfirmation null.
    /// </summary>
    public class CheckPromoCodeResponse : Response
    {
        public string Result { get; set; }
        public string ResultText { get; set; }
        public PhoneConfirmation PhoneConfirmation { get; set; }

        public CheckPromoCodeResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            Result = RootElement.GetAttributeValueTag("result");
            // ResultText becomes an empty string, never null, when the element is missing.
            ResultText = RootElement.Contains("result-text") ? RootElement.GetCData("result-text") : "";
            if (RootElement.Contains("phone-confirmation"))
            {
                // The element's contents are parsed by XElementExtentions.ParsePhoneConfirmation,
                // not here.
                PhoneConfirmation = XElementExtentions.ParsePhoneConfirmation(RootElement.GetElement("phone-confirmation"));
            }
        }
    }
}
