/*
 * Publishes a note with the message text and link on Odnoklassniki. It uses the signed
 * mediatopic.post call built by OdnoklassnikiAuth.ApiUri, sent in the background, and on
 * completion it records the post or shows a failure message.
 */
using System;
using System.Net;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Newtonsoft.Json.Linq;

namespace BackendLibrary.SocialNetworks.Odnoklassniki
{
    public class OdnoklassnikiPost
    {
        /// <summary>
        /// Posts the message with its link as a note of the user and reports the result in a
        /// message. A reply carrying error_code is a failure.
        /// </summary>
        public static void PostMessage(SocialAccount account, SocialMessage message)
        {
            // The attachment is a JSON media list of one text block and one link block. It is
            // written without indentation because it goes into the signed query as a single
            // parameter value.
            var attachment = new JObject(new JProperty("media", new JArray(
                new JObject(new JProperty("type", "text"), new JProperty("text", message.Message)),
                new JObject(new JProperty("type", "link"), new JProperty("url", message.Link))))).ToString(Newtonsoft.Json.Formatting.None);

            var wc = new WebClient();
            wc.DownloadStringCompleted += (o, args) =>
            {
                // args.Result is read only when Error is null, because reading Result of a failed
                // WebClient operation throws. A reply that downloaded without error but contains
                // error_code also counts as a failure.
                if (args.Error != null || args.Result.Contains("error_code"))
                {
                    LpLogger.LOG_E("Cant post to odnoklassniki: " + (args.Error != null ? args.Error.ToString() : args.Result));
                    ApplicationMessage.CreateOkMessage(MessageLogicType.InviteFriendWallPostFail, I18N.INVITE_FRIEND_MESSAGE_POSTED_FAIL);
                    return;
                }
                // The post is recorded, tagged odk, only after a reply without error_code.
                LpBackend.Instance.AddSocialPost(new SocialPost("odk", message.Message));
                ApplicationMessage.CreateOkMessage(MessageLogicType.InviteFriendWallPostSuccess, I18N.INVITE_FRIEND_MESSAGE_POSTED_OK);
            };
            // DownloadStringAsync sends the signed call as a GET.
            wc.DownloadStringAsync(new Uri(OdnoklassnikiAuth.ApiUri(account, "mediatopic.post", "type", "USER", "attachment", attachment)));
        }
    }
}
