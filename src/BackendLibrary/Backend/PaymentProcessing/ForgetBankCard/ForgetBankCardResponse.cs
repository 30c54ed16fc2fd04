/*
 * Parses the payment server's reply to a request to remove a saved bank card, mapping the status
 * attribute onto ForgetBankCardStatus and keeping an optional message.
 */
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.PaymentProcessing.ForgetBankCard
{
    public class ForgetBankCardResponse : Response
    {
        public ForgetBankCardStatus Status { get; set; }
        public string Message { get; set; }

        public enum ForgetBankCardStatus
        {
            InProgress,
            Succeeded,
            NotAllowed,
            Error
        }

        public ForgetBankCardResponse(string response) : base(response)
        {}

        public override void Parse()
        {
            // Only the four upper-case strings are mapped, and any other value leaves Status at
            // its default. That default is InProgress because it is the enum's first member, so
            // reordering the members changes this fallback.
            var statusString = RootElement.GetAttributeValue("status");
            switch (statusString)
            {
                case "SUCCEEDED":
                    Status = ForgetBankCardStatus.Succeeded;
                    break;
                case "IN_PROGRESS":
                    Status = ForgetBankCardStatus.InProgress;
                    break;
                case "NOT_ALLOWED":
                    Status = ForgetBankCardStatus.NotAllowed;
                    break;
                case "ERROR":
                    Status = ForgetBankCardStatus.Error;
                    break;
            }

            Message = RootElement.Contains("message") ? RootElement.GetCData("message") : "";
        }
    }
}
