/*
 * Asks the Graph API whether the user likes a Facebook page linked to a card. The request runs on
 * a WebClient in the background, and its completion handler does all the work. A new like is
 * stored on the account and passed to the backend with the FollowGroupFacebookCard, so the card
 * can react to it.
 */
using System;
using System.Net;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Newtonsoft.Json.Linq;

namespace BackendLibrary.SocialNetworks.Facebook
{
    public class FacebookLike
    {
        /// <summary>
        /// Asks Facebook whether the user likes the page. A like found for the first time is
        /// stored and reported through OnExitFollowGroupFacebookScreen. When the check fails, the
        /// user is told only if they have just come back from the page (isUserReturned).
        /// </summary>
        public static void CheckUserJoinedFacebook(string groupId, string successMessage, int cardId, SocialAccount account,
            bool isUserReturned = false)
        {
            // Without a token no request is sent and the user sees nothing, even when
            // isUserReturned is true.
            if (account == null || string.IsNullOrEmpty(account.AccessToken))
            {
                return;
            }

            var wc = new WebClient();
            wc.DownloadStringCompleted += (o, args) =>
            {
                if (args.Error != null)
                {
                    LpLogger.LOG_E("Error while CheckUserJoinedFacebook: " + args.Error);
                    if (isUserReturned)
                    {
                        ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
                    }
                    return;
                }

                try
                {
                    // A non-empty data array means the page is liked; an empty or missing one
                    // means it is not.
                    var data = JObject.Parse(args.Result)["data"] as JArray;
                    var like = account.FindLikeByCardId(cardId);
                    // If a like for this card is already stored as liked, the method stops here.
                    // This way the backend hears of a like only once per card, however often the
                    // check runs.
                    if (data == null || data.Count == 0 || (like != null && like.IsLiked))
                    {
                        return;
                    }
                    // AddLike replaces any earlier like stored for the same card id.
                    like = new Like(cardId, groupId, true, true);
                    account.AddLike(like);
                    // The card is cast with as, so a card of another type reaches the backend as
                    // null.
                    LpBackend.Instance.OnExitFollowGroupFacebookScreen(
                        LpBackend.Instance.GetCard(cardId) as FollowGroupFacebookCard, like, true);
                }
                catch (Exception e)
                {
                    LpLogger.LOG_E("Cant check facebook like", e);
                }
            };
            // Only the token is escaped in the request address.
            wc.DownloadStringAsync(new Uri("https://graph.facebook.com/me/likes/" + groupId + "?access_token=" +
                                           Uri.EscapeDataString(account.AccessToken)));
        }
    }
}
