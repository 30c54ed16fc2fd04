using System;
using System.Net;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Newtonsoft.Json.Linq;

namespace BackendLibrary.SocialNetworks.Vkontakte
{
    public class VkontakteLike
    {
        /// <summary>
        /// Asks Vkontakte whether the user is a member of the group at groupLink (its last path
        /// segment is the group's id or short name). A membership found for the first time is
        /// stored and reported through OnExitFollowGroupVkontakteScreen. When the check fails, the
        /// user is told only if they have just come back from the group (isUserReturned).
        /// </summary>
        public static void CheckUserJoinedVkontakte(string groupLink, string successText, int cardId, SocialAccount account,
            bool isUserReturned = false)
        {
            if (account == null || string.IsNullOrEmpty(account.AccessToken) || string.IsNullOrEmpty(groupLink))
            {
                return;
            }

            var groupId = groupLink.TrimEnd('/');
            groupId = groupId.Substring(groupId.LastIndexOf('/') + 1);

            var wc = new WebClient();
            wc.DownloadStringCompleted += (o, args) =>
            {
                if (args.Error != null)
                {
                    LpLogger.LOG_E("Error while CheckUserJoinedVkontakte: " + args.Error);
                    if (isUserReturned)
                    {
                        ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
                    }
                    return;
                }

                try
                {
                    var like = account.FindLikeByCardId(cardId);
                    if ((int?)JObject.Parse(args.Result)["response"] != 1 || (like != null && like.IsLiked))
                    {
                        return;
                    }
                    account.AddLike(new Like(cardId, groupLink, true, true));
                    LpBackend.Instance.OnExitFollowGroupVkontakteScreen(true, successText, cardId);
                }
                catch (Exception e)
                {
                    LpLogger.LOG_E("Cant check vkontakte group membership", e);
                }
            };
            wc.DownloadStringAsync(new Uri(VkontakteAuth.ApiUri + "method/groups.isMember?v=5.131&group_id=" +
                                           Uri.EscapeDataString(groupId) + "&access_token=" +
                                           Uri.EscapeDataString(account.AccessToken)));
        }
    }
}
