// Replacement for the partner's servers: the loyalty main server (and the user-data server), POST .../<type> with
// an encrypted <request type=... client-id=...> body, replying <response type=...> built from the client's state
// and the partner's data.
using System.Globalization;
using System.Xml.Linq;
using BackendLibrary.Backend.Utils;

namespace PartnerServer;

static partial class Server
{
    /// <summary>
    /// Every client the server knows, keyed by its client-id, a 32-digit hex GUID; held only in
    /// this static field for as long as the process runs.
    /// </summary>
    static readonly Dictionary<string, Client> Clients = new Dictionary<string, Client>();
    /// <summary>
    /// Orders in arrival order; an order's id is its position counting from 1 (see
    /// AddDeliveryOrder).
    /// </summary>
    static readonly List<Order> Orders = new List<Order>();
    /// <summary>
    /// Six-digit codes handed out for QR codes, code to QR text; get-digital-code-for-qrcode keeps
    /// one code per QR text.
    /// </summary>
    static readonly Dictionary<string, string> DigitalCodes = new Dictionary<string, string>();
    /// <summary>
    /// Payment and personal-URL tokens, each mapped to the client it was issued to.
    /// </summary>
    static readonly Dictionary<string, Client> Tokens = new Dictionary<string, Client>();
    /// <summary>
    /// The last server-id given to a validation code; NewCode raises it before use, so ids start at
    /// 1 and no two codes share one across all clients.
    /// </summary>
    static int LastServerCodeId;

    static XElement Rules => Data.Element("rules");
    /// <summary>
    /// A number from the data's rules element; a rule the data lacks makes the int cast throw.
    /// </summary>
    static int Rule(string name) => (int)Rules.Attribute(name);
    static IEnumerable<XElement> Cards => Data.Element("cards").Elements();
    /// <summary>
    /// The first element under cards with this card-id, whatever its element name (coupon,
    /// bonuscard, ...), or null.
    /// </summary>
    static XElement Card(int id) => Cards.FirstOrDefault(card => (int)card.Attribute("card-id") == id);
    /// <summary>
    /// A feature is on when the features list has an element with that name attribute, whatever its
    /// other attributes.
    /// </summary>
    static bool HasFeature(string name) => Data.Element("features").Elements().Any(feature => (string)feature.Attribute("name") == name);

    /// <summary>
    /// Entry point for one main-server request, and the order of checks matters. A body that does
    /// not decrypt or parse is a bad-request. A build below min-build is told to force-update
    /// before anything else, even registration. Register needs no client. Log is accepted even from
    /// an unknown client. Every other type needs a registered client-id and goes to Handle, where
    /// any exception becomes internal-error instead of escaping.
    /// </summary>
    static XElement MainServer(string type, byte[] body)
    {
        XElement request;
        try
        {
            request = XElement.Parse(Crypto.Decrypt(body));
        }
        catch (Exception)
        {
            return Error("bad-request");
        }
        var update = Data.Element("application-update");
        var build = (int?)request.Element("application")?.Attribute("build");
        // A request without an application build gives null here, and null < n is false, so such a
        // request is never forced to update.
        if (build < (int)update.Attribute("min-build"))
            return Error("force-update", new XElement("update", update.Attribute("version"), update.Attribute("build"), update.Attribute("url")));
        if (type == "register")
            return Register(request);
        // A missing client-id is looked up as the empty string, which matches no client.
        Clients.TryGetValue((string)request.Attribute("client-id") ?? "", out var client);
        if (type == "log")
        {
            // An unknown client's entries are only counted and printed, then dropped; the reply
            // still says accepted.
            Console.WriteLine("log: " + request.Descendants("log").Count() + " entries from client " + client?.PublicId);
            // Kept with the client (POST /control/logs lists them).
            client?.Logs.AddRange(request.Descendants("log"));
            return Reply(type, new XAttribute("accepted", "true"));
        }
        if (client == null)
            return Error("not-registered");
        try
        {
            return Handle(type, client, request);
        }
        catch (Exception e)
        {
            Console.WriteLine(type + " failed: " + e);
            return Error("internal-error");
        }
    }

    /// <summary>
    /// Dispatches on the request type. Missing attributes make the casts throw, which MainServer
    /// turns into internal-error; an unknown type is a bad-request.
    /// </summary>
    static XElement Handle(string type, Client client, XElement request)
    {
        switch (type)
        {
            case "get-i18n":
                return Reply(type, Tag("version", TextsVersion(client)), new XElement("texts", Texts(client)));
            case "get-languages":
                var languages = Data.Element("languages");
                return Reply(type, new XElement("text-to-ask-language", (string)languages.Attribute("text-to-ask")), new XElement("languages", languages.Elements()));
            case "change-language":
                // The language is part of TextsVersion, so the next sync tells the app to update
                // its texts.
                client.LanguageId = (int)request.Attribute("language-id");
                return Reply(type, new XAttribute("accepted", "true"));
            case "get-cities":
                var cities = Data.Element("cities");
                return Reply(type, new XElement("text-to-ask-city", (string)cities.Attribute("text-to-ask")), new XElement("cities", cities.Elements()), new XElement("districts"));
            case "change-city":
                // The city is part of PartnerInfoVersion, so the next sync tells the app to update
                // its partner info and outlets.
                client.CityId = (int)request.Attribute("city-id");
                return Reply(type, new XAttribute("public-id", client.PublicId), new XAttribute("client-id", client.Id));
            case "get-partner-info":
                return PartnerInfo(client);
            case "sync":
                return Sync(client, request);
            case "send-user-data":
                SaveAnswers(client, request);
                return Reply(type, new XAttribute("accepted", "true"));
            case "restore-account":
                return RestoreAccount(client, request);
            case "submit-form":
                return SubmitForm(client, request);
            case "sync-gift-certificates":
                var certificates = Data.Element("gift-certificates");
                return Reply(type, Tag("version", (string)certificates.Attribute("version")), certificates.Elements());
            case "sync-geofences":
                var geofences = Data.Element("geofences");
                return Reply(type, Tag("version", (string)geofences.Attribute("version")), new XElement("geofences", geofences.Elements()));
            case "geofence-triggered":
                int zone = (int)request.Attribute("geofence-id");
                // The zone's message, when the data has one, is queued on every trigger and goes
                // out with the next sync reply.
                client.Geofences.Add(zone);
                var message = (string)Data.Element("geofences").Elements().FirstOrDefault(geofence => (int)geofence.Attribute("id") == zone)?.Attribute("message");
                if (message != null)
                    client.Messages.Add(new XElement("message", new XAttribute("type", "text-plain"), message));
                return Reply(type);
            case "sync-menu":
                var menu = Data.Element("menu");
                return Reply(type, Tag("version", (string)menu.Attribute("version")), menu.Elements());
            case "add-delivery-order":
                return AddDeliveryOrder(client, request);
            case "check-promo-code":
                return CheckPromoCode(client, request);
            case "generate-invite-friend-promo-code":
                // A code is made only when there is none (0) or it has expired; a live code is
                // returned unchanged. PublicId 100001 gives 500001, valid for invite-code-days
                // from now, counted in milliseconds.
                if (client.InviteCode == 0 || client.InviteCodeExpiration < Now())
                {
                    client.InviteCode = 500000 + client.PublicId % 100000;
                    client.InviteCodeExpiration = Now() + Rule("invite-code-days") * 86400000L;
                }
                return Reply(type, InviteCode(client));
            case "get-best2pay-token":
                var token = Guid.NewGuid().ToString("N");
                Tokens[token] = client;
                return Reply(type, new XElement("token", token));
            case "get-personal-url-token":
                var personalToken = Guid.NewGuid().ToString("N");
                Tokens[personalToken] = client;
                var url = Data.Element("personal-urls").Elements().FirstOrDefault(personalUrl => (string)personalUrl.Attribute("token-type") == (string)request.Attribute("token-type"));
                // The personal URL's text is a format with {0} for the token; when no URL matches
                // the requested token-type, the url part is null and only the token is meant to go
                // out.
                return Reply(type, new XElement("token", personalToken), url != null ? new XElement("url", string.Format(url.Value, personalToken)) : null);
            case "get-digital-code-for-qrcode":
                string qrCode = request.Element("qr-code").Value;
                // A QR text that already has a code gets the same code back. Otherwise random
                // six-digit codes are drawn until one is unused; the default KeyValuePair has a
                // null Key, which starts the loop.
                string digitalCode = DigitalCodes.FirstOrDefault(code => code.Value == qrCode).Key;
                while (digitalCode == null || (DigitalCodes.ContainsKey(digitalCode) && DigitalCodes[digitalCode] != qrCode))
                    digitalCode = RandomDigits(6);
                DigitalCodes[digitalCode] = qrCode;
                return Reply(type, Tag("digital-code", digitalCode));
            case "request-phone-confirmation-sms-code":
                string phone = Digits(request.Element("phone")?.Value);
                // A number another client has already confirmed is refused; numbers only pending
                // on other clients do not count.
                if (Clients.Values.Any(other => other != client && other.PhoneConfirmed && other.Phone == phone))
                    return Reply(type, Tag("result", "phone-exists"), new XElement("result-text", Say("phone-exists")));
                // The number waits in SmsPhone and becomes Phone only on confirm-phone; each
                // request issues a fresh code and resets the attempt count.
                client.SmsPhone = phone;
                client.SmsCode = RandomDigits(Rule("sms-code-length"));
                client.SmsAttempts = 0;
                Sms(phone, client.SmsCode);
                return Reply(type, Tag("result", "accepted"), new XElement("result-text", Say("sms-sent", "+" + phone)));
            case "confirm-phone":
                // Without a pending code (none requested, or already confirmed), every answer
                // fails.
                if (client.SmsCode != null && (string)request.Element("sms-code")?.Attribute("value") == client.SmsCode)
                {
                    client.Phone = client.SmsPhone;
                    client.PhoneConfirmed = true;
                    client.SmsCode = null;
                    return Reply(type, Tag("result", "accepted"));
                }
                // Failures count up from the last code request: the first two are rejected, and
                // the third and later give use-techsupport until a new code is requested.
                return Reply(type, Tag("result", ++client.SmsAttempts >= 3 ? "use-techsupport" : "rejected"));
            case "get-bills":
                return Bills(client);
            case "push-received":
                // Recorded by push-id, or by the message text when the request has no push-id.
                client.Pushes.Add((string)request.Attribute("push-id") ?? request.Element("message")?.Value);
                return Reply(type, new XAttribute("accepted", "true"));
            default:
                return Error("bad-request");
        }
    }

    static XElement Register(XElement request)
    {
        // An app that wiped its data (a change of city or language) names the client it was: it stays that client.
        Clients.TryGetValue((string)request.Element("device-ids")?.Attribute("last-client-id-ok-da") ?? "", out var client);
        // New clients get public ids in arrival order: the first 100001, the next 100002. The
        // language starts as the data's default.
        client ??= new Client
        {
            Id = Guid.NewGuid().ToString("N"),
            PublicId = 100001 + Clients.Count,
            FirstInstallTimestamp = Now(),
            LanguageId = (int)Data.Element("languages").Attribute("default")
        };
        // True only for a new client; a re-registered one is already in Clients, so it gets
        // first-install false and keeps its original timestamp.
        bool first = !Clients.ContainsKey(client.Id);
        Clients[client.Id] = client;
        Console.WriteLine((first ? "registered client " : "registered again client ") + client.PublicId + " (" + client.Id + ")");
        return Reply("register", new XAttribute("accepted", "true"), new XAttribute("public-id", client.PublicId),
            new XAttribute("client-id", client.Id), new XAttribute("first-install", first ? "true" : "false"),
            new XAttribute("first-install-timestamp", client.FirstInstallTimestamp),
            (string)Data.Element("languages").Attribute("ask") == "true" ? new XElement("multi-language") : null,
            (string)Data.Element("cities").Attribute("ask") == "true" ? new XElement("multi-city") : null);
    }

    /// <summary>Texts change with the language, so the language is part of their version.</summary>
    static long TextsVersion(Client client)
    {
        // Version 7 of the first texts set with language 3 gives 703; versions stay distinct per
        // language only while language ids are below 100.
        return (long)Data.Elements("texts").First().Attribute("version") * 100 + client.LanguageId;
    }

    /// <summary>The default language's texts, overridden by the client's language.</summary>
    static IEnumerable<XElement> Texts(Client client)
    {
        var texts = new Dictionary<string, string>();
        // The first texts set is always taken, and its language attribute is never read. Later
        // sets count only for the client's language and, read in document order, overwrite its
        // keys. A key the language set lacks keeps the default text.
        foreach (var set in Data.Elements("texts").Where(set => set == Data.Elements("texts").First() || (int)set.Attribute("language") == client.LanguageId))
            foreach (var text in set.Elements())
                texts[(string)text.Attribute("key")] = text.Value;
        return texts.Select(text => new XElement("text", new XAttribute("key", text.Key), text.Value));
    }

    /// <summary>Partner info depends on the client's city (outlets) and on its SMS authorization.</summary>
    static long PartnerInfoVersion(Client client)
    {
        // Version 4, city 2 and an authorized client give 421; the city stays apart from the
        // version only while city ids are below 10.
        return (long)Data.Element("partner-info").Attribute("version") * 100 + client.CityId * 10 + (client.Authorized ? 1 : 0);
    }

    static IEnumerable<XElement> Outlets(Client client)
    {
        var outlets = Data.Element("partner-info").Element("outlets").Elements();
        // City 0 (none chosen) lists every outlet; once a city is set, outlets without a city-id
        // are left out.
        return outlets.Where(outlet => client.CityId == 0 || (int?)outlet.Attribute("city-id") == client.CityId);
    }

    static XElement PartnerInfo(Client client)
    {
        var info = Data.Element("partner-info");
        // Every child of partner-info except outlets goes out as it is; outlets are replaced by
        // the client's city's list.
        var reply = Reply("get-partner-info", Tag("version", PartnerInfoVersion(client)),
            info.Elements().Where(element => element.Name != "outlets"), new XElement("outlets", Outlets(client)),
            new XElement("partner", new XAttribute("id", (string)Data.Attribute("id")), Data.Attribute("applications-market-link")));
        var integration = Data.Element("external-integration");
        if (integration != null)
        {
            var settings = new XElement(integration.Element("external-registration-settings"));
            // user-authorized is true when the integration is not required or the client is
            // already authorized.
            settings.Add(Tag("user-authorized", (string)integration.Attribute("required") != "true" || client.Authorized));
            reply.Add(new XElement("external-integration-server", new XAttribute("url", BaseUrl + "/ExternalIntegration"),
                settings, integration.Element("external-sms-validation-settings")));
        }
        return reply;
    }

    static void SaveAnswers(Client client, XElement request)
    {
        foreach (var answer in request.Descendants("entered-answer"))
            client.Answers[(int)answer.Attribute("question-id")] = new XElement(answer);
        client.AnswersTimestamp = Now();
    }

    static Code NewCode(Client client)
    {
        // ClientCouponId counts per client from its NextCouponId; ServerId counts across all
        // clients.
        return new Code { ClientCouponId = client.NextCouponId++, GenerationTimestamp = Now(), ServerId = ++LastServerCodeId };
    }

    static XElement InviteCode(Client client)
    {
        return new XElement("invite-friend-promo-code", new XAttribute("code", client.InviteCode), new XAttribute("expiration-timestamp", client.InviteCodeExpiration));
    }

    static XElement PointsMessage(string text, int points)
    {
        return new XElement("message", new XAttribute("type", "text-with-points"), new XAttribute("points", points),
            new XAttribute("points-string", Say("points-word")), text);
    }

    /// <summary>The card's reward-points, once per client (follow, review, open-url trigger).</summary>
    static void Reward(Client client, int cardId)
    {
        // A missing card, or one without reward-points, gives 0. Points are checked first, so a
        // card with no points is never marked as rewarded.
        int points = (int?)Card(cardId)?.Attribute("reward-points") ?? 0;
        if (points > 0 && client.Rewarded.Add(cardId))
        {
            client.Points += points;
            client.Messages.Add(PointsMessage(Say("reward-credited", points), points));
        }
    }

    /// <summary>Applies one use the app synced, once; returns the refusal cause, or null when accepted.</summary>
    static string Use(Client client, XElement use)
    {
        // Branches on the use's own type attribute, not on the card's element name; the card only
        // has to exist.
        int cardId = (int)use.Attribute("card-id");
        var card = Card(cardId);
        if (card == null)
            return Say("use-code-invalid");
        if ((string)use.Attribute("type") == "present")
        {
            if (client.Retired.Contains(cardId))
                return Say("use-already-received");
            // Marked reissued before the code is checked, so even a refused present shows again in
            // this sync's shown list though the client hid it (see CouponList).
            client.Reissued.Add(cardId);
            if (!client.PresentCodes.TryGetValue(cardId, out var present) || !present.Matches(use))
                return Say("use-code-invalid");
            int price = (int)card.Element("coupon-price").Attribute("value");
            // With validate-present-without-removing-points on, the present is accepted whatever
            // the balance; otherwise a price of 50 against 30 points is refused.
            bool takePoints = !HasFeature("validate-present-without-removing-points");
            if (takePoints && client.Points < price)
                return Say("use-not-enough-points");
            if (takePoints)
                client.Points -= price;
            client.ValidatedPresent = true;
            // A non-repeatable present is retired for good; a repeatable one gets a new code, so
            // the used code no longer matches.
            if ((string)card.Attribute("repeatable") == "false")
                client.Retired.Add(cardId);
            else
                client.PresentCodes[cardId] = NewCode(client);
            return null;
        }
        var codes = LoyaltyCodes(client, cardId);
        var code = codes.FirstOrDefault(loyaltyCode => loyaltyCode.Matches(use));
        if (code == null)
            return Say("use-code-invalid");
        // The matched code is spent before the amount is checked, so a pay-with-points use refused
        // for lack of points still uses it up; LoyaltyCodes refills the list on its next call.
        codes.Remove(code);
        int amount = (int?)use.Attribute("amount") ?? 0;
        switch ((string)use.Attribute("type"))
        {
            case "bonuscard":
                // amount × bonus-percent ÷ (100 × multiplier), with a multiplier under 1 taken as
                // 1 and the product kept in long so it does not overflow. Amount 12345, percent 5
                // and multiplier 100 give 61725 ÷ 10000 = 6 points, the remainder dropped.
                int points = (int)(amount * (long)Rule("bonus-percent") / (100L * Math.Max((int?)use.Attribute("multiplier") ?? 1, 1)));
                client.Points += points;
                client.ValidatedBonusCard = true;
                if (points > 0)
                    client.Messages.Add(PointsMessage(Say("bonus-credited", points), points));
                return null;
            case "pay-with-points-card":
                double rate = double.Parse(card.Element("points-to-amount-conversion-rate").Value, CultureInfo.InvariantCulture);
                // Rounded up: an amount of 250 at a rate of 100 costs 3 points.
                int spend = (int)Math.Ceiling(amount / rate);
                if (client.Points < spend)
                    return Say("use-not-enough-points");
                client.Points -= spend;
                return null;
            default:
                // Any other type is accepted with no change of points.
                return null;
        }
    }

    static List<Code> LoyaltyCodes(Client client, int cardId)
    {
        // Creates the card's list on first use and tops it up to validation-codes entries, so each
        // call leaves a full set of unused codes.
        if (!client.LoyaltyCodes.TryGetValue(cardId, out var codes))
            client.LoyaltyCodes[cardId] = codes = new List<Code>();
        while (codes.Count < Rule("validation-codes"))
            codes.Add(NewCode(client));
        return codes;
    }

    /// <summary>A coupon of the data as this client gets it: a present carries the client's validation code.</summary>
    static XElement Coupon(Client client, XElement card)
    {
        var coupon = new XElement(card);
        int id = (int)card.Attribute("card-id");
        if ((string)card.Attribute("type") == "present" && !client.Retired.Contains(id))
        {
            // A present the client has not used up gets its code the first time it is shown, and
            // the same code on every later sync until a use replaces or retires it.
            if (!client.PresentCodes.TryGetValue(id, out var code))
                client.PresentCodes[id] = code = NewCode(client);
            coupon.SetAttributeValue("client-coupon-id", code.ClientCouponId);
            coupon.SetAttributeValue("generation-timestamp", code.GenerationTimestamp);
            coupon.SetAttributeValue("server-id", code.ServerId);
        }
        // A pos-on-map card without its own outlets lists the outlets of the client's city.
        if ((string)card.Attribute("type") == "pos-on-map" && card.Element("outlets") == null)
            coupon.Add(new XElement("outlets", Outlets(client)));
        return coupon;
    }

    /// <summary>
    /// One of the two coupon lists: the cards that belong in it but the app lacks (add), has in another version or
    /// with another validation code (update), or has but should not (remove).
    /// </summary>
    static XElement CouponList(Client client, string name, Dictionary<int, XElement> reported, bool hidden)
    {
        var add = new XElement("add");
        var update = new XElement("update");
        var remove = new XElement("remove");
        var wanted = new HashSet<int>();
        foreach (var card in Cards.Where(card => card.Name == "coupon"))
        {
            int id = (int)card.Attribute("card-id");
            // A retired card is always hidden; otherwise a card the client hid stays hidden unless
            // a use reissued it in this sync.
            bool isHidden = client.Retired.Contains(id) || (!client.Reissued.Contains(id) && client.Hidden.Contains(id));
            if (isHidden != hidden)
                continue;
            wanted.Add(id);
            var coupon = Coupon(client, card);
            // A card missing from the app's list is an add. A card it has is an update when any of
            // version, client-coupon-id or server-id is present on the server copy and differs; a
            // new server-id after a repeatable present was used is one such case.
            if (!reported.TryGetValue(id, out var have))
                add.Add(coupon);
            else if (new[] { "version", "client-coupon-id", "server-id" }.Any(attribute => (string)coupon.Attribute(attribute) != null && (string)coupon.Attribute(attribute) != (string)have.Attribute(attribute)))
                update.Add(coupon);
        }
        // Reported ids this list should not hold are removed, including ids the data no longer
        // has, except bonuscard, discountcard and pay-with-points-card elements.
        foreach (var id in reported.Keys.Where(id => !wanted.Contains(id) && Card(id)?.Name != "bonuscard" && Card(id)?.Name != "discountcard" && Card(id)?.Name != "pay-with-points-card"))
            remove.Add(new XElement("coupon", new XAttribute("card-id", id)));
        // The closing element is always sent empty.
        return new XElement(name, add, update, remove, new XElement(hidden ? "from-hidden-to-shown" : "from-shown-to-hidden"));
    }

    /// <summary>
    /// Applies the app's report first and builds the reply from the updated state afterwards. This
    /// order is needed so the points, uses and coupon lists in the reply already reflect this
    /// request's hides, likes and uses.
    /// </summary>
    static XElement Sync(Client client, XElement request)
    {
        // What the app reports first: the cards it keeps hidden, its answers, settings, likes, feedback, uses.
        Dictionary<int, XElement> Reported(string list) =>
            (request.Element("coupons")?.Element(list)?.Elements("coupon") ?? Enumerable.Empty<XElement>())
                .GroupBy(coupon => (int)coupon.Attribute("card-id")).ToDictionary(group => group.Key, group => group.First());
        // A card-id listed twice keeps its first entry.
        var hidden = Reported("hidden");
        var shown = Reported("shown");
        foreach (var id in hidden.Keys)
            client.Hidden.Add(id);
        // Shown is applied after hidden, so an id in both lists ends up shown.
        foreach (var id in shown.Keys)
            client.Hidden.Remove(id);
        if (request.Element("user-entered-personal-info") != null)
            SaveAnswers(client, request.Element("user-entered-personal-info"));
        if (request.Element("user-changed-subscription-to-push") != null)
        {
            client.SubscribedToPush = (string)request.Element("user-changed-subscription-to-push").Attribute("value") == "true";
            Console.WriteLine("client " + client.PublicId + ": push subscription " + (client.SubscribedToPush ? "on" : "off"));
        }
        var rateApp = (string)request.Element("user-changed-feedback-to-market-about-app-status")?.Attribute("value");
        if (rateApp != null && rateApp != client.RateAppAnswer)
            Console.WriteLine("client " + client.PublicId + ": rate the app in the market: " + (client.RateAppAnswer = rateApp));
        // Kept as it was when the request has no device-token.
        client.DeviceToken = (string)request.Element("device-token") ?? client.DeviceToken;
        foreach (var feedback in request.Element("feedback-records")?.Elements() ?? Enumerable.Empty<XElement>())
        {
            client.Feedback.Add(new XElement(feedback));
            Console.WriteLine("client " + client.PublicId + ": feedback " + (string)feedback.Attribute("type") + ", grade " + (string)feedback.Attribute("grade") +
                              ", outlet " + (string)feedback.Attribute("sales-outlet-id") + ": " + feedback.Value);
        }
        client.Posts.AddRange(request.Element("social-networks-posts")?.Elements() ?? Enumerable.Empty<XElement>());
        if (request.Element("open-url-triggered") != null)
            Reward(client, (int)request.Element("open-url-triggered").Attribute("card-id"));
        var likes = request.Element("social-networks-likes")?.Elements("like").ToList() ?? new List<XElement>();
        foreach (var like in likes)
        {
            Reward(client, (int)like.Attribute("card-id"));
            Console.WriteLine("client " + client.PublicId + ": like " + (string)like.Attribute("network") + " " + (string)like.Attribute("card-id") + ", points " + client.Points);
        }
        var uses = new XElement("uses");
        foreach (var use in request.Element("uses")?.Elements("use").Where(use => use.Attribute("type") != null) ?? Enumerable.Empty<XElement>())
        {
            // Uses are keyed by card-id and timestamp, so a use the app sends again gets its first
            // verdict back without being applied twice. Uses without a type are skipped and get no
            // reply entry.
            string key = (string)use.Attribute("card-id") + "/" + (string)use.Attribute("timestamp");
            if (!client.Uses.TryGetValue(key, out var cause))
            {
                client.Uses[key] = cause = Use(client, use);
                Console.WriteLine("client " + client.PublicId + ": " + (string)use.Attribute("type") + " " + (string)use.Attribute("card-id") +
                                  (cause == null ? " accepted" : " refused: " + cause) + ", points " + client.Points);
            }
            uses.Add(new XElement("use", use.Attribute("type"), use.Attribute("card-id"), new XAttribute("accepted", cause == null ? "true" : "false"),
                new XAttribute("client-timestamp", (string)use.Attribute("timestamp")), cause != null ? new XElement("error-cause", cause) : null));
        }

        // The reply, from the client's state and the partner's data.
        var reply = Reply("sync", new XElement("points", new XAttribute("amount", client.Points)));
        // A missing version (null) never equals the server's, so an app that reports no texts is
        // told to update them.
        if ((long?)request.Element("texts")?.Attribute("version") != TextsVersion(client))
            reply.Add(new XElement("update-texts-i18n"));
        if ((long?)request.Element("partner-info")?.Attribute("version") != PartnerInfoVersion(client))
            reply.Add(new XElement("update-partner-info"));
        // The app reports menu and gift certificates only with their feature on, geofences once it has them.
        foreach (var element in new[] { "menu", "gift-certificates", "geofences" })
        {
            var reported = request.Element(element);
            // A reported element is compared by version. An absent one asks for geofences always,
            // and for menu and gift-certificates only when a feature of that name is on.
            if (reported != null ? (string)reported.Attribute("version") != (string)Data.Element(element).Attribute("version") : element == "geofences" || HasFeature(element))
                reply.Add(new XElement("update-" + element));
        }
        // The start present stays usable until the client has retired it.
        int startPresent = Rule("start-present-id");
        reply.Add(new XElement("start-present", new XAttribute("start-present-id", startPresent),
            new XAttribute("can-use-now", client.Retired.Contains(startPresent) ? "false" : "true"),
            client.Retired.Contains(startPresent) ? Say("use-already-received") : null));
        if (client.InviteCode != 0)
            reply.Add(InviteCode(client));
        if (likes.Count > 0)
            reply.Add(new XElement("social-networks-likes", likes));
        reply.Add(new XElement("features", Data.Element("features").Elements()));
        var confirmation = Data.Element("phone-confirmation");
        reply.Add(new XElement("phone-confirmation", new XAttribute("required", (string)confirmation.Attribute("required")),
            new XAttribute("confirmed", client.PhoneConfirmed ? "true" : "false"), new XElement("text-why-confirm", confirmation.Value)));
        reply.Add(Tag("subscription-to-push", client.SubscribedToPush), Tag("show-leave-comment-in-app-store-messagebox", client.RateAppAnswer == null),
            Tag("user-validated-present", client.ValidatedPresent),
            Tag("user-validated-bonuscard", client.ValidatedBonusCard));
        var promo = new XElement(Data.Element("enter-promo-code"));
        // The promo entry is enabled only when the data enables it and the client has not yet used
        // a code.
        promo.SetAttributeValue("enabled", (string)promo.Attribute("enabled") == "true" && client.PromoCode == null ? "true" : "false");
        reply.Add(promo);
        reply.Add(new XElement("current-personal-info", new XAttribute("last-edit-timestamp", client.AnswersTimestamp), client.Answers.Values));
        var update = Data.Element("application-update");
        // A build below the current one gets a polite update; a request without a build gets none.
        if ((int?)request.Element("application")?.Attribute("build") < (int)update.Attribute("build"))
            reply.Add(new XElement("update", new XAttribute("type", "polite"), update.Attribute("version"), update.Attribute("build"), update.Attribute("url")));
        reply.Add(uses);
        foreach (var card in Cards.Where(card => card.Name != "coupon"))
        {
            var loyaltyCard = new XElement(card);
            // Each loyalty card carries its full set of validation codes, refilled here after uses
            // spent some.
            loyaltyCard.Add(new XElement("validation-codes", LoyaltyCodes(client, (int)card.Attribute("card-id")).Select(code =>
                new XElement("validation", new XAttribute("client-coupon-id", code.ClientCouponId),
                    new XAttribute("generation-timestamp", code.GenerationTimestamp), new XAttribute("server-id", code.ServerId)))));
            reply.Add(loyaltyCard);
        }
        var sections = Data.Element("sections");
        // A section id reported twice keeps its first version.
        var reportedSections = (request.Element("sections")?.Elements("section") ?? Enumerable.Empty<XElement>())
            .GroupBy(section => (int)section.Attribute("id")).ToDictionary(group => group.Key, group => (string)group.First().Attribute("version"));
        // Sections the app lacks are added, those with another version are updated, and ids the
        // data lacks are removed.
        reply.Add(new XElement("sections", sections.Attributes(),
            new XElement("add", sections.Elements().Where(section => !reportedSections.ContainsKey((int)section.Attribute("id")))),
            new XElement("update", sections.Elements().Where(section => reportedSections.TryGetValue((int)section.Attribute("id"), out var version) && version != (string)section.Attribute("version"))),
            new XElement("remove", reportedSections.Keys.Where(id => sections.Elements().All(section => (int)section.Attribute("id") != id))
                .Select(id => new XElement("section", new XAttribute("id", id))))));
        reply.Add(new XElement("coupons", CouponList(client, "hidden", hidden, true), CouponList(client, "shown", shown, false)));
        // Cleared only after both lists are built, since both read it; a reissue counts for this
        // one sync.
        client.Reissued.Clear();
        reply.Add(new XElement("image-servers", new XElement("image-server", new XAttribute("url", BaseUrl + "/ImageServer"), new XAttribute("priority", 1))));
        reply.Add(new XElement("payment-processing-server", new XAttribute("url", BaseUrl + "/PaymentProcessing/"), Data.Attribute("payment-gateway")));
        reply.Add(new XElement("user-data-server", new XAttribute("url", BaseUrl + "/UserDataServer")));
        reply.Add(new XElement("time-zone-info", new XAttribute("offset", (string)Data.Attribute("time-zone"))));
        reply.Add(new XElement("logs", new XAttribute("level", (string)Data.Attribute("log-level"))));
        reply.Add(new XElement("messages", client.Messages));
        // Messages go out once: they are cleared as soon as they are in a reply.
        client.Messages.Clear();
        return reply;
    }

    static XElement RestoreAccount(Client client, XElement request)
    {
        var questions = Data.Element("partner-info").Element("questions").Elements().ToList();
        string email = request.Element("email")?.Value.Trim().ToLowerInvariant();
        string phone = Digits(request.Element("phone")?.Value);
        // An empty email or phone never matches; otherwise the answers to every question with that
        // meta are normalized and compared.
        bool Has(Client other, string meta, Func<string, string> normal, string value) => !string.IsNullOrEmpty(value) &&
            questions.Where(question => (string)question.Attribute("meta") == meta).Any(question => normal(other.Answer((int)question.Attribute("id"))) == value);
        // Takes the first other client, in dictionary order, whose email answer, phone answer or
        // confirmed phone matches.
        var old = Clients.Values.FirstOrDefault(other => other != client &&
            (Has(other, "email", answer => answer?.Trim().ToLowerInvariant(), email) || Has(other, "phone", Digits, phone) || (phone != "" && other.PhoneConfirmed && other.Phone == phone)));
        if (old == null)
            return Reply("restore-account", new XAttribute("success", "false"), Say("restore-failed"));
        // All of the old client's points move over and its balance drops to 0, so a second restore
        // from the same client moves 0.
        int points = old.Points;
        client.Points += points;
        old.Points = 0;
        Console.WriteLine("client " + client.PublicId + ": " + points + " points moved from client " + old.PublicId);
        return Reply("restore-account", new XAttribute("success", "true"), Say("restore-success", points));
    }

    static XElement SubmitForm(Client client, XElement request)
    {
        var card = Card((int)request.Attribute("card-id"));
        // Blank answers do not count.
        var answered = request.Elements("entered-answer").Where(answer => !string.IsNullOrWhiteSpace(answer.Element("answer")?.Value))
            .Select(answer => (int)answer.Attribute("question-id")).ToList();
        // The form is complete when the card exists and every question not marked required="false"
        // has an answer; an unknown card is never complete.
        bool complete = card != null && card.Element("questions").Elements()
            .All(question => (string)question.Attribute("required") == "false" || answered.Contains((int)question.Attribute("id")));
        if (!complete)
            return Reply("submit-form", new XAttribute("success", "false"), Say("form-incomplete"));
        // The whole request is stored as a copy.
        client.Forms.Add(new XElement(request));
        Console.WriteLine("client " + client.PublicId + ": form " + (string)request.Attribute("card-id") + " submitted");
        return Reply("submit-form", new XAttribute("success", "true"), Say("form-accepted"));
    }

    static string Money(int minorUnits)
    {
        var countryInfo = Data.Element("partner-info").Element("country-info");
        // minorUnits divided by multiplier, with two decimals and a dot, put into the {0} of
        // currency-format: 12345 with multiplier 100 gives 123.45.
        return string.Format((string)countryInfo.Attribute("currency-format"),
            ((decimal)minorUnits / (int)countryInfo.Attribute("multiplier")).ToString("0.00", CultureInfo.InvariantCulture));
    }

    static XElement AddDeliveryOrder(Client client, XElement request)
    {
        var menu = Data.Element("menu");
        var items = request.Element("items")?.Elements().ToList() ?? new List<XElement>();
        // Count times the menu price of each item; an id the menu lacks counts as 0.
        int total = items.Sum(item => (int)item.Attribute("count") * ((int?)menu.Descendants("menu-item")
            .FirstOrDefault(menuItem => (string)menuItem.Attribute("id") == (string)item.Attribute("id"))?.Element("price")?.Attribute("value") ?? 0));
        bool delivery = (string)request.Attribute("delivery-type") == "delivery";
        int minimal = (int?)menu.Element("minimal-delivery-order")?.Attribute("amount") ?? 0;
        // An empty order is refused, and so is a delivery under minimal-delivery-order; other
        // delivery types have no minimum. A total of 900 against a minimum of 1000 is refused.
        string refusal = items.Count == 0 ? Say("order-empty") : delivery && total < minimal ? Say("order-minimal", Money(minimal)) : null;
        if (refusal != null)
            return Reply("add-delivery-order", new XAttribute("accepted", "false"), new XAttribute("order-id", 0), new XElement("result-text", refusal));
        var price = menu.Element("delivery-price");
        // The delivery price is added after the minimum check and only under free-after-amount, or
        // always when that is absent: a total of 1500, free after 2000, with a price of 200 gives
        // 1700.
        if (delivery && price != null && total < ((int?)price.Attribute("free-after-amount") ?? int.MaxValue))
            total += (int)price.Attribute("amount");
        // Ids follow Orders.Count: 1, 2, 3 and so on.
        var order = new Order
        {
            Id = Orders.Count + 1, Client = client, DeliveryType = (string)request.Attribute("delivery-type"),
            PaymentOption = (string)request.Attribute("payment-option"), Total = total, Request = new XElement(request)
        };
        Orders.Add(order);
        Console.WriteLine("client " + client.PublicId + ": order " + order.Id + " (" + order.DeliveryType + ", " + order.PaymentOption + ") " + Money(total)
            + ": " + string.Join(", ", request.Elements("entered-answer").Select(answer => answer.Element("answer")?.Value)));
        return Reply("add-delivery-order", new XAttribute("accepted", "true"), new XAttribute("order-id", order.Id), new XElement("result-text", Say("order-accepted", order.Id)));
    }

    static XElement CheckPromoCode(Client client, XElement request)
    {
        // A code that does not parse becomes 0.
        int.TryParse((string)request.Element("promo-code")?.Attribute("value"), out var code);
        var promoCode = Data.Element("promo-codes").Elements().FirstOrDefault(promo => int.TryParse((string)promo.Attribute("code"), out var number) && number == code);
        var inviter = Clients.Values.FirstOrDefault(other => other.InviteCode == code && other.InviteCodeExpiration > Now());
        string result;
        string text;
        // A client may use only one code, and never its own invite code.
        if (client.PromoCode != null || inviter == client)
        {
            result = "rejected";
            text = Say("promo-rejected");
        }
        else if (promoCode != null || inviter != null)
        {
            // A code from the data wins over an invite code with the same number. An invite gives
            // invited-points to this client, and invite-points with a message to the inviter.
            int points = promoCode != null ? (int)promoCode.Attribute("points") : Rule("invited-points");
            client.Points += points;
            client.PromoCode = code;
            if (inviter != null)
            {
                inviter.Points += Rule("invite-points");
                inviter.Messages.Add(PointsMessage(Say("invite-credited", Rule("invite-points")), Rule("invite-points")));
            }
            result = "accepted";
            text = Say("promo-accepted", points);
        }
        else
        {
            // Anything else is retry, with no state changed.
            result = "retry";
            text = Say("promo-retry");
        }
        Console.WriteLine("client " + client.PublicId + ": promo code " + code + " " + result);
        var confirmation = Data.Element("phone-confirmation");
        return Reply("check-promo-code", Tag("result", result), new XElement("result-text", text),
            new XElement("phone-confirmation", new XAttribute("required", (string)confirmation.Attribute("required")),
                new XAttribute("confirmed", client.PhoneConfirmed ? "true" : "false"), new XElement("text-why-confirm", confirmation.Value)));
    }

    /// <summary>The partner's bills, less what this client has paid of each.</summary>
    static XElement Bills(Client client)
    {
        var billing = Data.Element("billing");
        var bills = billing.Element("bills").Elements().Select(bill =>
        {
            var copy = new XElement(bill);
            // With no payment yet, paid stays 0.
            client.BillsPaid.TryGetValue((string)bill.Attribute("bill-number"), out var paid);
            // Each of the three sums is reduced by what was paid, never below 0, with two
            // decimals: 100.00 with 30 paid gives 70.00.
            foreach (var name in new[] { "total-visible-price", "total-payment-price", "current-bill-value" })
                copy.SetAttributeValue(name, Math.Max(0, decimal.Parse((string)bill.Attribute(name), CultureInfo.InvariantCulture) - paid).ToString("0.00", CultureInfo.InvariantCulture));
            return copy;
        });
        return Reply("get-bills", billing.Element("header"), billing.Element("payment-button-name"), billing.Element("bill-categories"), new XElement("bills", bills));
    }
}
