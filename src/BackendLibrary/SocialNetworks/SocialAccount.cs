/*
 * Holds the user's login in one social network: the token, the profile fields and one like per
 * card, serializable so it can be saved with the model. The auth classes set the token and save
 * the account. DownloadUserInfo then fills the profile synchronously from each network's API, and
 * GetUrlParameters is the shared parser for the redirect addresses those auth classes receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks.Odnoklassniki;
using Newtonsoft.Json.Linq;

namespace BackendLibrary.SocialNetworks
{
    /// <summary>
    /// The user's account in one social network. It counts as logged in while AccessToken is set;
    /// the profile fields are filled by DownloadUserInfo.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SocialAccount
    {
        public enum SocialNetworkType
        {
            Facebook,
            Vkontakte,
            Twitter,
            Odnoklassniki
        }

        [DataMember] public SocialNetworkType NetworkType { get; set; }
        [DataMember] public string Id { get; set; }
        [DataMember] public string AccessToken { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string LastName { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public string BirthDate { get; set; }
        [DataMember] public string PhotoLink { get; set; }
        [DataMember] public List<Like> Likes { get; set; }

        public SocialAccount(SocialNetworkType networkType)
        {
            NetworkType = networkType;
            Likes = new List<Like>();
        }

        /// <summary>
        /// A like for the same card replaces the one stored before.
        /// </summary>
        public void AddLike(Like like)
        {
            // At most one like is kept per card id. Adding a like for card 5 when one exists drops
            // the old entry and appends the new one at the end.
            Likes.RemoveAll(l => l.CardId == like.CardId);
            Likes.Add(like);
        }

        public Like FindLikeByCardId(int cardId)
        {
            // Gives null when no like is stored for the card.
            return Likes.FirstOrDefault(like => like.CardId == cardId);
        }

        /// <summary>
        /// Reads the profile of the logged-in user from the network's API. Twitter has no API
        /// here. A failed download is logged and leaves the account as it was.
        /// </summary>
        public static void DownloadUserInfo(SocialAccount account)
        {
            try
            {
                // DownloadString blocks the calling thread until the reply arrives.
                var client = new WebClient();
                switch (account.NetworkType)
                {
                    case SocialNetworkType.Facebook:
                        var fb = JObject.Parse(client.DownloadString(
                            "https://graph.facebook.com/me?fields=id,first_name,last_name,email,birthday,picture&access_token=" +
                            Uri.EscapeDataString(account.AccessToken)));
                        // Id and Email keep their old values when the reply omits them. Names,
                        // birth date and photo are overwritten, even with null.
                        account.Id = (string)fb["id"] ?? account.Id;
                        account.FirstName = (string)fb["first_name"];
                        account.LastName = (string)fb["last_name"];
                        account.Email = (string)fb["email"] ?? account.Email;
                        account.BirthDate = (string)fb["birthday"];
                        // The photo address sits nested under picture.data.url; SelectToken gives
                        // null when any part of the path is missing.
                        account.PhotoLink = (string)fb.SelectToken("picture.data.url");
                        break;
                    case SocialNetworkType.Vkontakte:
                        var vk = JObject.Parse(client.DownloadString(
                            Vkontakte.VkontakteAuth.ApiUri + "method/users.get?fields=bdate,photo_max&v=5.131&access_token=" +
                            Uri.EscapeDataString(account.AccessToken)));
                        // users.get answers with an array; an error reply has no response element,
                        // so user is null and the account is left unchanged.
                        var user = vk.SelectToken("response[0]");
                        if (user == null)
                        {
                            LpLogger.LOG_W("Cant download user info for Vkontakte: " + vk);
                            return;
                        }
                        account.Id = (string)user["id"] ?? account.Id;
                        account.FirstName = (string)user["first_name"];
                        account.LastName = (string)user["last_name"];
                        account.BirthDate = (string)user["bdate"];
                        account.PhotoLink = (string)user["photo_max"];
                        break;
                    case SocialNetworkType.Odnoklassniki:
                        var ok = JObject.Parse(client.DownloadString(
                            OdnoklassnikiAuth.ApiUri(account, "users.getCurrentUser")));
                        // A reply without uid is treated as an error reply, and nothing on the
                        // account changes.
                        if (ok["uid"] == null)
                        {
                            LpLogger.LOG_W("Cant download user info for Odnoklassniki: " + ok);
                            return;
                        }
                        // Unlike the other networks, the Id is always overwritten once uid is
                        // present.
                        account.Id = (string)ok["uid"];
                        account.FirstName = (string)ok["first_name"];
                        account.LastName = (string)ok["last_name"];
                        account.Email = (string)ok["email"] ?? account.Email;
                        account.BirthDate = (string)ok["birthday"];
                        account.PhotoLink = (string)ok["pic_3"];
                        break;
                }
            }
            catch (Exception e)
            {
                // Network, JSON and null-token failures all end here. Fields assigned before the
                // failure stay changed.
                LpLogger.LOG_W("Cant download user info for " + account.NetworkType, e);
            }
        }

        /// <summary>
        /// The key=value pairs of a redirect url, from its query and its fragment.
        /// </summary>
        internal static Dictionary<string, string> GetUrlParameters(string url)
        {
            // Everything after the first ? or # is split on & into pairs. Only values are
            // unescaped, and a value may contain = because the split stops at the first one. For
            // example, X?code=a%20b#state=1 gives code "a b" and state "1". Pairs without = are
            // dropped, and a repeated key keeps its last value.
            var parameters = new Dictionary<string, string>();
            foreach (var pair in url.Split('?', '#').Skip(1).SelectMany(part => part.Split('&')))
            {
                var keyValue = pair.Split(new[] { '=' }, 2);
                if (keyValue.Length == 2)
                {
                    parameters[keyValue[0]] = Uri.UnescapeDataString(keyValue[1]);
                }
            }
            return parameters;
        }
    }
}
