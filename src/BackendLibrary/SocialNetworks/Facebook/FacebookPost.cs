/*
 * Publishes a post to the user's Facebook feed through the Graph API. It sends form fields in the
 * background, and on completion it records the post and shows a success or failure message.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.SocialNetworks.Facebook
{
    public class FacebookPost
    {
        /// <summary>
        /// Posts the message with its link on the user's wall and reports the result in a message.
        /// </summary>
        public static void PostMessage(SocialAccount account, SocialMessage message)
        {
            var wc = new WebClient();
            wc.UploadValuesCompleted += (o, args) =>
            {
                if (args.Error != null)
                {
                    LpLogger.LOG_E("Cant post to facebook: " + args.Error);
                    ApplicationMessage.CreateOkMessage(MessageLogicType.InviteFriendWallPostFail, I18N.INVITE_FRIEND_MESSAGE_POSTED_FAIL);
                    return;
                }
                // The post is recorded, tagged fb, only after the upload succeeded.
                LpBackend.Instance.AddSocialPost(new SocialPost("fb", message.Message));
                ApplicationMessage.CreateOkMessage(MessageLogicType.InviteFriendWallPostSuccess, I18N.INVITE_FRIEND_MESSAGE_POSTED_OK);
            };
            // UploadValuesAsync sends these fields as a form-encoded POST body, so the token
            // travels in the body, not in the address.
            wc.UploadValuesAsync(new Uri("https://graph.facebook.com/me/feed"), new NameValueCollection
            {
                { "message", message.Message },
                { "link", message.Link },
                { "access_token", account.AccessToken }
            });
        }
    }
}
