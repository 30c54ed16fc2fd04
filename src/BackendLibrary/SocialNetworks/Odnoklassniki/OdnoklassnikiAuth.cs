/*
 * Handles Odnoklassniki login by the authorization code flow and signs its REST calls.
 * AuthorizeUri sends the user to the login page. ContainsCode recognizes the redirect carrying a
 * code, and GetCode trades that code for a token in the background, saves the account and asks the
 * frontend to show the invite post for the card. ApiUri builds the signed addresses used by the
 * post and profile code. PostUriWithoutApi gives a share page that needs no token. GetCodeOK is
 * static state set when the exchange starts and cleared when it fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Newtonsoft.Json.Linq;

namespace BackendLibrary.SocialNetworks.Odnoklassniki
{
    public class OdnoklassnikiAuth
    {
        public const string AppId = "YOUR_ODNOKLASSNIKI_APP_ID";
        public const string AppPublicKey = "YOUR_ODNOKLASSNIKI_PUBLIC_KEY";
        public const string AppSecretKey = "YOUR_ODNOKLASSNIKI_SECRET_KEY";
        public const string Permissions = "VALUABLE_ACCESS;GET_EMAIL;PUBLISH_TO_STREAM";
        public const string RedirectUri = "http://partner-app.example/odnoklassniki_auth";

        public static string AuthorizeUri
        {
            get { return $"https://connect.ok.ru/oauth/authorize?client_id={AppId}&scope={Permissions}&response_type=code&redirect_uri={RedirectUri}&layout=m"; }
        }

        /// <summary>
        /// Set once a login code has come back, so the login page is no longer shown.
        /// </summary>
        public static bool GetCodeOK { get; private set; }

        /// <summary>
        /// The address must start with RedirectUri and carry a code parameter in its query or
        /// fragment. For example, RedirectUri + "?code=abc" gives true, while RedirectUri +
        /// "?error=x" gives false.
        /// </summary>
        public static bool ContainsCode(string url)
        {
            return !string.IsNullOrEmpty(url) && url.StartsWith(RedirectUri) && SocialAccount.GetUrlParameters(url).ContainsKey("code");
        }

        /// <summary>
        /// Trades the login code for a token, stores the account and then offers the invite post
        /// for the card.
        /// </summary>
        public static void GetCode(string url, InviteFriendCard card)
        {
            // The flag is set before the background exchange starts and cleared only on failure,
            // so after a success it stays true.
            GetCodeOK = true;
            // GetUrlParameters throws KeyNotFoundException when there is no code, so callers must
            // check ContainsCode first.
            var code = SocialAccount.GetUrlParameters(url)["code"];
            var wc = new WebClient();
            wc.UploadStringCompleted += (o, args) =>
            {
                try
                {
                    // A transport error and a reply without access_token both leave token empty
                    // and take the failure branch. A reply that is not JSON throws into the catch
                    // below.
                    var token = args.Error == null ? (string)JObject.Parse(args.Result)["access_token"] : null;
                    if (string.IsNullOrEmpty(token))
                    {
                        GetCodeOK = false;
                        // args.Error is null here when the reply arrived but held no token.
                        LpLogger.LOG_W("Cant get access token for odnoklassniki", args.Error);
                        ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
                        return;
                    }
                    var account = Engine.Instance.Model.OdnoklassnikiAccount ?? new SocialAccount(SocialAccount.SocialNetworkType.Odnoklassniki);
                    account.AccessToken = token;
                    SocialMethods.AddAccount(account);
                    Engine.ScheduleSaveModelImmediately();
                    // The invite post is offered only once the token has been stored and a save
                    // scheduled.
                    LpBackend.Instance.Frontend.ShowInviteFriendPostMessage(SocialAccount.SocialNetworkType.Odnoklassniki, card);
                }
                catch (Exception e)
                {
                    // This path clears the flag and logs, but shows the user no message, unlike
                    // the missing-token branch.
                    GetCodeOK = false;
                    LpLogger.LOG_W("Cant get access token for odnoklassniki", e);
                }
            };
            // UploadStringAsync sends a POST with an empty body; the parameters travel in the
            // query. The code and the redirect address are escaped; AppId and AppSecretKey go in
            // as they are.
            wc.UploadStringAsync(new Uri("https://api.ok.ru/oauth/token.do?code=" + Uri.EscapeDataString(code) +
                                         "&client_id=" + AppId + "&client_secret=" + AppSecretKey +
                                         "&redirect_uri=" + Uri.EscapeDataString(RedirectUri) +
                                         "&grant_type=authorization_code"), "");
        }

        /// <summary>
        /// The share page of Odnoklassniki for one of the card's wall texts; it needs no login in
        /// the application.
        /// </summary>
        public static string PostUriWithoutApi(InviteFriendCard card)
        {
            // A null LpLink becomes an empty url, and the text is escaped like the link.
            var text = card.GetWallText(SocialAccount.SocialNetworkType.Odnoklassniki);
            return "https://connect.ok.ru/offer?url=" + Uri.EscapeDataString(card.LpLink ?? "") +
                   "&description=" + Uri.EscapeDataString(text);
        }

        /// <summary>
        /// A signed call of the REST API method for the account's token: the signature is the MD5
        /// of the sorted parameters followed by MD5(token + secret key).
        /// </summary>
        internal static string ApiUri(SocialAccount account, string method, params string[] keysAndValues)
        {
            // Ordinal ordering sorts the keys by character code, which fixes the order the
            // signature is built in. For example, a call with type and attachment signs
            // application_key, attachment, format, method, type in that order.
            var parameters = new SortedDictionary<string, string>(StringComparer.Ordinal)
            {
                { "application_key", AppPublicKey },
                { "format", "json" },
                { "method", method }
            };
            // Arguments are read as key, value pairs, and a trailing key without a value is
            // ignored. A caller key equal to a built-in one, such as format, replaces its value,
            // and the replacement is what gets signed.
            for (var i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                parameters[keysAndValues[i]] = keysAndValues[i + 1];
            }
            // The pairs are joined with no separator and no escaping. For example,
            // application_key=K, format=json and method=m become
            // "application_key=Kformat=jsonmethod=m", followed by the hex MD5 of the token and
            // AppSecretKey; the MD5 of that whole string is the signature.
            var sig = Md5(string.Concat(parameters.Select(p => p.Key + "=" + p.Value)) + Md5(account.AccessToken + AppSecretKey));
            // Values are escaped in the address although they were signed unescaped. sig and
            // access_token come after the sorted parameters and are not part of what is signed.
            return "https://api.ok.ru/fb.do?" +
                   string.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))) +
                   "&sig=" + sig + "&access_token=" + Uri.EscapeDataString(account.AccessToken);
        }

        private static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                // Each byte becomes two lowercase hex digits, giving a 32-character string.
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
    }
}
