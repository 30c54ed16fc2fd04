// Replacement for the partner's servers: one small HTTP server on 127.0.0.1 standing in for the loyalty main server,
// the image server, the user-data server, payment processing, external integration and the Best2Pay card gateway.
// It keeps each client's state in memory and builds every reply from that state and the partner's data file.
// Start: dotnet run --project stubs/Server -- PORT [DATA-FILE]   (DATA-FILE defaults to stubs/Server/partner.xml)
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Text.Json;
using System.Text;
using System.Web;
using System.Xml.Linq;
using System.Xml.XPath;
using BackendLibrary.Backend.Utils;

namespace PartnerServer;

static partial class Server
{
    static readonly object Lock = new object();
    static XElement Data;
    static string BaseUrl;
    static HashSet<string> ImageNames;
    static bool OutageDrop;
    static string OutageError;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        Data = XElement.Load(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "partner.xml"));
        ImageNames = Data.Descendants().Attributes("image-url-part").Select(a => a.Value)
            .Append((string)Data.Element("partner-info").Element("partner-image-url").Attribute("value")).ToHashSet();
        BaseUrl = "http://127.0.0.1:" + port;
        var listener = new HttpListener();
        listener.Prefixes.Add(BaseUrl + "/");
        // The same servers under the name localhost (another server's address for the app's debug screen).
        listener.Prefixes.Add("http://localhost:" + port + "/");
        listener.Start();
        Console.WriteLine("Partner's servers (replacement) for partner " + Data.Attribute("id").Value + " at " + BaseUrl);
        Console.WriteLine("  main server:   " + BaseUrl + "/IPLPhoneServer (GET .../PhoneServer/ping, POST .../PhoneServerSec/v2/<type>)");
        Console.WriteLine("  images:        " + BaseUrl + "/ImageServer/<image-url-part>?width=W&height=H");
        Console.WriteLine("  user data:     " + BaseUrl + "/UserDataServer/send-user-data");
        Console.WriteLine("  payments:      " + BaseUrl + "/PaymentProcessing/API/1.0/<type>");
        Console.WriteLine("  integration:   " + BaseUrl + "/ExternalIntegration/1.0/<type>");
        Console.WriteLine("  card gateway:  " + BaseUrl + "/best2pay/webapi/Purchase, control: POST /control/best2pay?paid=true|false");
        Console.WriteLine("  social APIs:   " + BaseUrl + "/vk/method/groups.isMember, " + BaseUrl + "/instagram/v1/users/<id>/relationship, control: POST /control/social?network=vk|instagram&group=ID&member=true|false");
        while (true)
        {
            var context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Serve(context));
        }
    }

    static void Serve(HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        string path = request.Url.AbsolutePath;
        try
        {
            byte[] body;
            using (var stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }
            byte[] reply;
            lock (Lock)
            {
                if (path.EndsWith("/control/data"))
                {
                    // A test's own change of the partner's data: one attribute of one element (a top-level name, or a path).
                    var query = request.QueryString;
                    Data.XPathSelectElement(query["element"]).SetAttributeValue(query["attribute"], query["value"]);
                    reply = Encoding.UTF8.GetBytes("ok");
                }
                else if (path.EndsWith("/control/logs"))
                {
                    // The log entries the app sent, one a line ("level: text").
                    reply = Encoding.UTF8.GetBytes(string.Join("\n", Clients.Values.SelectMany(client => client.Logs)
                        .Select(log => (string)log.Attribute("level") + ": " + log.Value)));
                }
                else if (path.EndsWith("/control/feature"))
                {
                    // The partner switches one feature of its programme on or off; the app learns it at its next sync.
                    var features = Data.Element("features");
                    features.Elements().Where(feature => (string)feature.Attribute("name") == request.QueryString["name"]).Remove();
                    if (request.QueryString["on"] == "true")
                        features.Add(new XElement("feature", new XAttribute("name", request.QueryString["name"])));
                    reply = Encoding.UTF8.GetBytes("ok");
                }
                else if (path.EndsWith("/control/outage"))
                {
                    // The main server fails until a call without arguments: it and the image server drop the connection
                    // (drop=true), or it answers an error reply (error=internal-error).
                    OutageDrop = request.QueryString["drop"] == "true";
                    OutageError = request.QueryString["error"];
                    Console.WriteLine("main server: " + (OutageDrop || OutageError != null ? "outage " + OutageError : "back"));
                    reply = Encoding.UTF8.GetBytes("ok");
                }
                else if (path.EndsWith("/control/message"))
                {
                    // The partner sends its clients a message (its type, attributes and text); each gets it at its next sync.
                    var query = request.QueryString;
                    foreach (var client in Clients.Values)
                        client.Messages.Add(new XElement("message", query.AllKeys.Where(key => key != "text").Select(key => new XAttribute(key, query[key])), query["text"]));
                    reply = Encoding.UTF8.GetBytes("ok");
                }
                else if (path.EndsWith("/control/best2pay"))
                {
                    GatewayPays = request.QueryString["paid"] == "true";
                    foreach (var order in Gateway.Values.Where(order => GatewayPays && !order.Paid))
                        order.Paid = true;
                    Console.WriteLine("card gateway: purchases " + (GatewayPays ? "paid" : "unpaid"));
                    reply = Encoding.UTF8.GetBytes(GatewayPays ? "paid" : "unpaid");
                }
                else if (path.EndsWith("/control/social"))
                {
                    reply = Encoding.UTF8.GetBytes(SocialControl(request.QueryString));
                }
                else if (OutageDrop && (path.Contains("/IPLPhoneServer/") || path.Contains("/ImageServer/")))
                {
                    response.Abort();
                    return;
                }
                else if (path.Contains("/vk/method/") || path.Contains("/instagram/v1/"))
                {
                    reply = Social(path, request.HttpMethod == "POST" ? HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)) : request.QueryString);
                    if (reply == null)
                        response.StatusCode = 404;
                }
                else if (request.HttpMethod == "GET")
                {
                    reply = path.Contains("/ImageServer/") ? Image(path, request.QueryString) : Encoding.UTF8.GetBytes("true");
                    if (reply == null)
                        response.StatusCode = 404;
                }
                else if (path.EndsWith("/webapi/Purchase"))
                {
                    reply = Purchase(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)), response);
                }
                else
                {
                    string type = path.Substring(path.LastIndexOf('/') + 1);
                    if (path.Contains("/API/1.0/"))
                        reply = Encrypted(PaymentProcessing(type, XElement.Parse(Crypto.Decrypt(body))));
                    else if (path.Contains("/1.0/"))
                        reply = Encoding.UTF8.GetBytes(ExternalIntegration(type, XElement.Parse(Encoding.UTF8.GetString(body))).ToString(SaveOptions.DisableFormatting));
                    else if (type == "")
                        reply = Encrypted(Analytics(Crypto.Decrypt(body)));
                    else
                    {
                        var answer = OutageError != null ? Error(OutageError) : MainServer(type, body);
                        // The app reads the log reply without decrypting it.
                        reply = type == "log" ? Encoding.UTF8.GetBytes(answer.ToString(SaveOptions.DisableFormatting)) : Encrypted(answer);
                    }
                }
            }
            Console.WriteLine(request.HttpMethod + " " + path + " -> " + response.StatusCode);
            response.OutputStream.Write(reply ?? new byte[0]);
        }
        catch (Exception e)
        {
            Console.WriteLine(request.HttpMethod + " " + path + " failed: " + e.Message);
            try
            {
                response.StatusCode = 500;
                response.Close();
            }
            catch (Exception)
            {
                // The listener already answered (e.g. 411 for a POST without a length) or the client left.
            }
            return;
        }
        response.Close();
    }

    static byte[] Encrypted(XElement reply)
    {
        return Encoding.ASCII.GetBytes(Crypto.Encrypt(reply.ToString(SaveOptions.DisableFormatting)));
    }

    static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    /// <summary>A reply of the main server: it names its type, which the app looks for.</summary>
    static XElement Reply(string type, params object[] content)
    {
        return new XElement("response", new XAttribute("type", type), new XAttribute("protocol-version", "9"),
            new XAttribute("current-server-timestamp", Now()), content);
    }

    /// <summary>An error reply as ErrorResponse reads it; it must not name the request type.</summary>
    static XElement Error(string errorType, params object[] content)
    {
        return new XElement("response", new XAttribute("type", "error"), new XAttribute("error-type", errorType),
            new XAttribute("protocol-version", "9"), new XAttribute("current-server-timestamp", Now()), content);
    }

    /// <summary>&lt;name value="..."/&gt;, the form the app's GetAttributeValueTag reads.</summary>
    static XElement Tag(string name, object value)
    {
        return new XElement(name, new XAttribute("value", value is bool b ? (b ? "true" : "false") : value));
    }

    /// <summary>A reply text of the partner's data, {0}... filled with args.</summary>
    static string Say(string key, params object[] args)
    {
        return string.Format(Data.Element("replies").Elements("reply").First(reply => (string)reply.Attribute("key") == key).Value, args);
    }

    static string Digits(string text)
    {
        return new string((text ?? "").Where(char.IsDigit).ToArray());
    }

    static string RandomDigits(int count)
    {
        return string.Concat(Enumerable.Range(0, count).Select(_ => Random.Shared.Next(10)));
    }

    /// <summary>"SMS" the partner sends: printed on the console.</summary>
    static void Sms(string phone, string code)
    {
        Console.WriteLine("SMS to +" + phone + ": " + Say("sms-text", code));
    }

    /// <summary>
    /// The app's sessions, one JSON a line, each entry's type as its code ("at": 1 state, 2 navigation, 3 action).
    /// </summary>
    static XElement Analytics(string sessions)
    {
        foreach (var line in sessions.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            var session = JsonDocument.Parse(line).RootElement;
            var entries = session.GetProperty("entries");
            // Json.NET writes a list with its type as {"$type": ..., "$values": [...]}.
            if (entries.ValueKind == JsonValueKind.Object) entries = entries.GetProperty("$values");
            var name = "client analytics: session " + session.GetProperty("sid") + " of client " + session.GetProperty("cid") + ": ";
            var codes = entries.EnumerateArray().Select(entry => entry.TryGetProperty("at", out var at) && at.ValueKind == JsonValueKind.Number ? at.GetInt32() : 0).ToList();
            Console.WriteLine(name + codes.Count(c => c == 1) + " state, " + codes.Count(c => c == 2) + " navigation, " + codes.Count(c => c == 3) + " action entries");
            foreach (var entry in entries.EnumerateArray().Where((entry, i) => codes[i] < 1 || codes[i] > 3))
                Console.WriteLine(name + "an entry without its type code: " + entry);
        }
        return Reply("client-analytics");
    }

    /// <summary>
    /// A small PNG for an image the data names (image-url-part), one colour per name, of the asked size.
    /// </summary>
    static byte[] Image(string path, System.Collections.Specialized.NameValueCollection query)
    {
        string name = Uri.UnescapeDataString(path.Substring(path.IndexOf("/ImageServer/") + "/ImageServer/".Length));
        if (!ImageNames.Contains(name))
            return null;
        int width = Math.Clamp(int.TryParse(query["width"], out var w) && w > 0 ? w : 64, 1, 256);
        int height = Math.Clamp(int.TryParse(query["height"], out var h) && h > 0 ? h : 64, 1, 256);
        int hash = name.Aggregate(17, (sum, ch) => sum * 31 + ch);
        var raw = new byte[height * (width * 3 + 1)];
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
            {
                int at = y * (width * 3 + 1) + 1 + x * 3;
                raw[at] = (byte)hash;
                raw[at + 1] = (byte)(hash >> 8);
                raw[at + 2] = (byte)(hash >> 16);
            }
        var pixels = new MemoryStream();
        using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal))
            zlib.Write(raw);
        var header = new byte[13];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8; // 8 bits per sample, colour type 2 (RGB)
        header[9] = 2;
        var png = new MemoryStream();
        png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
        PngChunk(png, "IHDR", header);
        PngChunk(png, "IDAT", pixels.ToArray());
        PngChunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void PngChunk(Stream png, string type, byte[] data)
    {
        var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        var number = new byte[4];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
        png.Write(number);
        png.Write(typeAndData);
        uint crc = 0xFFFFFFFF;
        foreach (var b in typeAndData)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
        png.Write(number);
    }
}
