// Replacement for the partner's servers: what it keeps in memory about each client, order, payment and the card
// gateway's orders.
using System.Xml.Linq;

namespace PartnerServer;

/// <summary>One validation code: what a QR code shown at the cash desk proves.</summary>
class Code
{
    public int ClientCouponId;
    public long GenerationTimestamp;
    public int ServerId;

    public bool Matches(XElement use)
    {
        // With the teaspoon-integration feature the app sends client-coupon-id 0: the server id alone names the code.
        return ((string)use.Attribute("client-coupon-id") == "0" || (string)use.Attribute("client-coupon-id") == ClientCouponId.ToString()) && (string)use.Attribute("server-id") == ServerId.ToString();
    }
}

class Client
{
    public string Id;
    public int PublicId;
    public long FirstInstallTimestamp;
    public int LanguageId;
    public int CityId;
    public int Points;
    public int NextCouponId = 1;
    /// <summary>Unused validation codes of each loyalty card.</summary>
    public readonly Dictionary<int, List<Code>> LoyaltyCodes = new Dictionary<int, List<Code>>();
    /// <summary>The current validation code of each present.</summary>
    public readonly Dictionary<int, Code> PresentCodes = new Dictionary<int, Code>();
    /// <summary>Cards the app keeps hidden (used, followed, expired).</summary>
    public readonly HashSet<int> Hidden = new HashSet<int>();
    /// <summary>Presents the client got and cannot get again.</summary>
    public readonly HashSet<int> Retired = new HashSet<int>();
    /// <summary>Presents shown again at the next sync (a new code after a use, or a refused use).</summary>
    public readonly HashSet<int> Reissued = new HashSet<int>();
    /// <summary>Cards whose reward-points the client got.</summary>
    public readonly HashSet<int> Rewarded = new HashSet<int>();
    /// <summary>Each use the app synced ("card-id/timestamp"), with the refusal cause or null when accepted.</summary>
    public readonly Dictionary<string, string> Uses = new Dictionary<string, string>();
    public bool ValidatedBonusCard;
    public bool ValidatedPresent;
    /// <summary>Personal info: the entered-answer elements by question id.</summary>
    public readonly Dictionary<int, XElement> Answers = new Dictionary<int, XElement>();
    public long AnswersTimestamp;
    public readonly List<XElement> Messages = new List<XElement>();
    public readonly List<XElement> Forms = new List<XElement>();
    public readonly List<XElement> Feedback = new List<XElement>();
    public readonly List<XElement> Posts = new List<XElement>();
    public string DeviceToken;
    public bool SubscribedToPush = true;
    /// <summary>The client's answer to "rate the app in the market" (agree, do-not-disturb), null until then.</summary>
    public string RateAppAnswer;
    public int? PromoCode;
    public int InviteCode;
    public long InviteCodeExpiration;
    public string Phone;
    public bool PhoneConfirmed;
    public string SmsPhone;
    public string SmsCode;
    public int SmsAttempts;
    /// <summary>Authorized by SMS through the external integration (the partner's CRM).</summary>
    public bool Authorized;
    public readonly List<BankCard> BankCards = new List<BankCard>();
    /// <summary>Sums paid per bill number.</summary>
    public readonly Dictionary<string, decimal> BillsPaid = new Dictionary<string, decimal>();
    public readonly List<string> Certificates = new List<string>();
    public decimal Donations;
    public readonly List<string> Pushes = new List<string>();
    public readonly List<int> Geofences = new List<int>();
    /// <summary>The log entries the app sent.</summary>
    public readonly List<XElement> Logs = new List<XElement>();

    public string Answer(int questionId)
    {
        return Answers.TryGetValue(questionId, out var answer) ? answer.Element("answer")?.Value : null;
    }
}

class BankCard
{
    public int Id;
    public string Mask;
    public string Token;
    /// <summary>The issuer asks for the CVV and 3-D Secure at each payment with the saved card.</summary>
    public bool Need3Ds;
}

class Order
{
    public int Id;
    public Client Client;
    public string DeliveryType;
    public string PaymentOption;
    public int Total;
    public XElement Request;
    public bool Paid;
}

class Payment
{
    public int Id;
    public int OrderId;
    public Client Client;
    public decimal Amount;
    public string Handler;
    public XElement Request;
    public bool Done;
}

/// <summary>An order of the card gateway: paid once the gateway charges it.</summary>
class GatewayOrder
{
    public decimal Amount;
    public string Pan;
    public bool Paid;
}
