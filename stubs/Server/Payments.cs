// Replacement for the partner's servers: payment processing (.../API/1.0/<type>, encrypted), the card gateway
// (Best2Pay webapi/Purchase, a plain billing stand-in that charges only when told to) and the external integration
// server (.../1.0/<type>, plain XML) in front of the partner's CRM.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace PartnerServer;

static partial class Server
{
    static readonly Dictionary<int, Payment> Payments = new Dictionary<int, Payment>();
    static readonly Dictionary<int, GatewayOrder> Gateway = new Dictionary<int, GatewayOrder>();
    /// <summary>Set by a test (POST .../control/best2pay?paid=true): the gateway charges its orders.</summary>
    static bool GatewayPays;
    static int LastBankCardId;
    /// <summary>The partner's CRM: client phone (digits) to name.</summary>
    static Dictionary<string, string> Crm;
    static readonly Dictionary<string, string> CrmSmsCodes = new Dictionary<string, string>();

    static XElement Result(string type, params object[] content)
    {
        return new XElement("result", new XAttribute("type", type), content);
    }

    static XElement PaymentProcessing(string type, XElement request)
    {
        Clients.TryGetValue((string)request.Attribute("client-login") ?? "", out var client);
        if (client == null || client.PublicId.ToString() != (string)request.Attribute("public-client-id"))
            return type == "get-bound-bank-cards" ? new XElement("error") : Result(type, new XAttribute("payment-id", 0), new XAttribute("status", "ERROR"));
        switch (type)
        {
            case "payment-intent":
            {
                decimal amount = decimal.Parse(request.Element("purchase-amount").Value, CultureInfo.InvariantCulture);
                decimal fee = request.Element("fee") != null ? decimal.Parse(request.Element("fee").Value, CultureInfo.InvariantCulture) : 0;
                var payment = new Payment
                {
                    Id = Payments.Count + 1, OrderId = 7000 + Payments.Count + 1, Client = client, Amount = amount + fee,
                    Handler = request.Element("handler-type").Value, Request = new XElement(request)
                };
                if (amount <= 0 || !Payable(payment))
                    return Result(type, new XAttribute("payment-id", payment.Id), new XAttribute("status", "NOT_ALLOWED"), new XElement("message", Say("payment-not-allowed")));
                Payments[payment.Id] = payment;
                Gateway[payment.OrderId] = new GatewayOrder { Amount = payment.Amount, Paid = GatewayPays };
                string sector = Rules.Attribute("sector-id").Value;
                string currency = Rules.Attribute("currency-id").Value;
                string total = payment.Amount.ToString("0.00", CultureInfo.InvariantCulture);
                string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(sector + payment.OrderId + total + currency)));
                Console.WriteLine("client " + client.PublicId + ": payment " + payment.Id + " (" + payment.Handler + ") " + total + ", gateway order " + payment.OrderId);
                return Result(type, new XAttribute("payment-id", payment.Id), new XAttribute("status", "IN_PROGRESS"),
                    new XElement("payment-info", new XElement("currency-id", currency), new XElement("sector-id", sector),
                        new XElement("signature", signature), new XElement("order-id", payment.OrderId),
                        new XElement("shop-id", sector), new XElement("scid", currency), new XElement("customer-number", client.PublicId),
                        new XElement("payment-type", "AC"), new XElement("order-number", payment.OrderId)));
            }
            case "get-payment-status":
            {
                Payments.TryGetValue((int)request.Element("payment-id"), out var payment);
                if (payment == null || payment.Client != client)
                    return Result(type, new XAttribute("status", "ERROR"), new XElement("message", Say("payment-failed")));
                var order = Gateway[payment.OrderId];
                if (order.Paid && !payment.Done)
                {
                    payment.Done = true;
                    Complete(payment, order, (string)request.Element("remember-bank-card") == "true");
                }
                return Result(type, new XAttribute("status", order.Paid ? "SUCCEEDED" : "IN_PROGRESS"), new XAttribute("order-id", payment.OrderId),
                    new XElement("order-id", payment.OrderId), order.Paid ? new XElement("message", Say("payment-succeeded")) : null);
            }
            case "get-bound-bank-cards":
                return new XElement("bound-bank-cards", client.BankCards.Select(card => new XElement("bank-card",
                    new XAttribute("bank-card-id", card.Id), new XAttribute("card-mask", card.Mask), new XAttribute("token", card.Token),
                    new XAttribute("token-status", card.Need3Ds ? "NEED_3DS" : "NO_NEED_3DS"))));
            case "forget-bank-card":
                int id = (int?)request.Element("bank-card")?.Attribute("bank-card-id") ?? 0;
                bool removed = client.BankCards.RemoveAll(card => card.Id == id) > 0;
                return Result(type, new XAttribute("status", removed ? "SUCCEEDED" : "ERROR"), new XElement("message", removed ? Say("card-forgotten") : Say("payment-not-allowed")));
            default:
                return Result(type, new XAttribute("payment-id", 0), new XAttribute("status", "ERROR"));
        }
    }

    /// <summary>Whether what the payment is for exists: the order, bill, certificate or donation purpose.</summary>
    static bool Payable(Payment payment)
    {
        var request = payment.Request;
        switch (payment.Handler)
        {
            case "DELIVERY_ORDER":
            case "NV_SERVICE_ORDER":
                var orderId = (int?)request.Descendants("order-id").FirstOrDefault();
                return Orders.Any(order => order.Id == orderId && order.Client == payment.Client && !order.Paid);
            case "PUBLIC_UTILITIES":
                var account = (string)request.Descendants("personal-account").FirstOrDefault();
                return Data.Element("billing").Element("bills").Elements().Any(bill => (string)bill.Attribute("bill-number") == account);
            case "BUY_CERTIFICATE":
                var certificate = (string)request.Descendants("certificate-id").FirstOrDefault();
                return Data.Element("gift-certificates").Descendants("gift-certificates-item").Any(item => (string)item.Attribute("id") == certificate);
            case "DONATION":
                var purpose = (string)request.Descendants("payment-purpose-id").FirstOrDefault();
                return Data.Descendants("payment-purpose").Any(item => (string)item.Attribute("id") == purpose);
            default:
                return true;
        }
    }

    /// <summary>A paid payment: the order, bill, certificate or donation gets it; a new card is bound if asked.</summary>
    static void Complete(Payment payment, GatewayOrder order, bool rememberCard)
    {
        var client = payment.Client;
        var request = payment.Request;
        switch (payment.Handler)
        {
            case "DELIVERY_ORDER":
            case "NV_SERVICE_ORDER":
                Orders.First(paid => paid.Id == (int)request.Descendants("order-id").First()).Paid = true;
                break;
            case "PUBLIC_UTILITIES":
                var account = (string)request.Descendants("personal-account").First();
                client.BillsPaid[account] = client.BillsPaid.GetValueOrDefault(account) +
                    decimal.Parse(request.Element("public-utilities").Element("purchase-amount").Value, CultureInfo.InvariantCulture);
                break;
            case "BUY_CERTIFICATE":
                client.Certificates.Add((string)request.Descendants("certificate-id").First());
                Console.WriteLine("gift certificate " + (string)request.Descendants("certificate-id").First() + " sent to " + (string)request.Descendants("delivery-email").First());
                break;
            case "DONATION":
                client.Donations += payment.Amount;
                break;
        }
        if (rememberCard && order.Pan != null && request.Element("bank-card-id") == null)
            client.BankCards.Add(new BankCard
            {
                Id = ++LastBankCardId, Mask = order.Pan.Substring(0, 6) + "******" + order.Pan.Substring(order.Pan.Length - 4),
                Token = Guid.NewGuid().ToString("N"),
                Need3Ds = ((string)Rules.Attribute("need-3ds-card-prefixes") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Any(order.Pan.StartsWith)
            });
        Console.WriteLine("client " + client.PublicId + ": payment " + payment.Id + " succeeded");
    }

    /// <summary>
    /// The card gateway's purchase: a paid order redirects to the partner's return address (what the app takes for
    /// success), an unpaid one shows the gateway's waiting page.
    /// </summary>
    static byte[] Purchase(System.Collections.Specialized.NameValueCollection form, HttpListenerResponse response)
    {
        if (!int.TryParse(form["id"], out var orderId) || !Gateway.TryGetValue(orderId, out var order))
        {
            response.StatusCode = 400;
            return Encoding.UTF8.GetBytes("unknown order");
        }
        if (!string.IsNullOrEmpty(form["pan"]))
            order.Pan = form["pan"];
        // This stub charges an order only when a test has set GatewayPays, either here or when the
        // payment intent was created; otherwise the order stays unpaid whatever card is submitted,
        // whereas a real card gateway's purchase charges the card entered on its form. Of the card
        // fields, only the PAN is read from the form. It is kept on the order so that Complete can
        // mask it when the client asks to remember the card.
        if (GatewayPays)
            order.Paid = true;
        if (order.Paid)
        {
            response.Redirect("https://syvetor.com/payment/result?order=" + orderId);
            return new byte[0];
        }
        response.ContentType = "text/html";
        return Encoding.UTF8.GetBytes("<html><body><h1>Best2Pay</h1><p>Order " + orderId + ": " +
            order.Amount.ToString("0.00", CultureInfo.InvariantCulture) + " is awaiting payment.</p></body></html>");
    }

    static XElement ExternalIntegration(string type, XElement request)
    {
        if (Crm == null)
            Crm = Data.Element("external-integration").Elements("crm-client")
                .ToDictionary(crmClient => Digits((string)crmClient.Attribute("phone")), crmClient => (string)crmClient.Attribute("name") + " " + (string)crmClient.Attribute("surname"));
        string phone = Digits(request.Element("phone")?.Value);
        void SendCode()
        {
            CrmSmsCodes[phone] = RandomDigits(Rule("sms-code-length"));
            Sms(phone, CrmSmsCodes[phone]);
        }
        switch (type)
        {
            case "check-client-existence":
                bool found = Crm.ContainsKey(phone);
                if (found)
                    SendCode();
                return Reply(type, Tag("found", found));
            case "register-new-client":
                if (Crm.ContainsKey(phone))
                    return Reply(type, Tag("accepted", false), new XElement("message", Say("crm-exists")));
                Crm[phone] = request.Element("name")?.Value + " " + request.Element("surname")?.Value;
                Console.WriteLine("CRM: new client " + Crm[phone] + ", +" + phone);
                SendCode();
                return Reply(type, Tag("accepted", true));
            case "sms-code-request":
                if (!Crm.ContainsKey(phone))
                    return Reply(type, Tag("result", false), new XElement("message", Say("crm-unknown")));
                SendCode();
                return Reply(type, Tag("result", true));
            case "sms-verification":
                Clients.TryGetValue((string)request.Attribute("client-id") ?? "", out var client);
                bool accepted = client != null && CrmSmsCodes.TryGetValue(phone, out var code) && code == (string)request.Element("sms-code")?.Attribute("value");
                if (accepted)
                {
                    CrmSmsCodes.Remove(phone);
                    client.Authorized = true;
                    client.Phone = phone;
                    client.PhoneConfirmed = true;
                    Console.WriteLine("client " + client.PublicId + ": authorized as +" + phone);
                }
                return Reply(type, Tag("accepted", accepted), accepted ? null : new XElement("message", Say("sms-wrong-code")));
            default:
                return new XElement("response", new XAttribute("error-type", "bad-request"));
        }
    }
}
