/*
 * Publishes a post on the user's Vkontakte wall through the wall.post API method. It sends form
 * fields in the background, then records the post or shows a failure message when the reply
 * arrives.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Newtonsoft.Json.Linq;

namespace BackendLibrary.SocialNetworks.Vkontakte
{
    public class VkontaktePost
    {
        /// <summary>
        /// Posts the message with its link on the user's wall and reports the result in a message.
        /// </summary>
        public static void PostMessage(SocialAccount account, SocialMessage message)
        {
            var wc = new WebClient();
            wc.UploadValuesCompleted += (o, args) =>
            {
                // Result is read only when Error is null, because reading it after a failure
                // throws. The reply bytes are decoded as UTF-8, and a reply without a response
                // element, such as an error reply, counts as a failure.
                if (args.Error != null || JObject.Parse(Encoding.UTF8.GetString(args.Result))["response"] == null)
                {
                    LpLogger.LOG_E("Cant post to vkontakte: " + (args.Error != null ? args.Error.ToString() : Encoding.UTF8.GetString(args.Result)));
                    ApplicationMessage.CreateOkMessage(MessageLogicType.InviteFriendWallPostFail, I18N.INVITE_FRIEND_MESSAGE_POSTED_FAIL);
                    return;
                }
                // The post is recorded, tagged vk, only after the reply held a response.
                LpBackend.Instance.AddSocialPost(new SocialPost("vk", message.Message));
                ApplicationMessage.CreateOkMessage(MessageLogicType.InviteFriendWallPostSuccess, I18N.INVITE_FRIEND_MESSAGE_POSTED_OK);
            };
            // The same base address as the other Vkontakte calls, so the environment setting also
            // redirects posting.
            wc.UploadValuesAsync(new Uri(VkontakteAuth.ApiUri + "method/wall.post"), new NameValueCollection
            {
                { "message", message.Message },
                { "attachments", message.Link },
                { "access_token", account.AccessToken },
                { "v", "5.131" }
            });
        }
    }
}
