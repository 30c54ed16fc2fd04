/*
 * Handles Vkontakte login with a token returned in the redirect. AuthorizeUri builds the login
 * page address, and GetAccessToken reads the token, user id and e-mail from the redirect and saves
 * them on the model's Vkontakte account. ApiUri gives the API base address used by the profile
 * download and by posting.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.SocialNetworks.Vkontakte
{
    public class VkontakteAuth
    {
        public const string AppKey = "YOUR_VKONTAKTE_APP_ID";
        public const string Permissions = "wall,groups,email,offline";
        public const string RedirectUri = "https://oauth.vk.com/blank.html";

        // The setting LP_VK_API_URL points the API calls at another server (e.g. a local replacement).
        public static string ApiUri
        {
            // The variable is read on every access. Callers append "method/…" directly, so any
            // value set there must end with a slash.
            get { return System.Environment.GetEnvironmentVariable("LP_VK_API_URL") ?? "https://api.vk.com/"; }
        }

        public static string AuthorizeUri()
        {
            // This API version, 5.131, is the same one the profile and post calls send.
            return $"https://oauth.vk.com/authorize?client_id={AppKey}&redirect_uri={RedirectUri}&response_type=token&display=mobile&v=5.131&scope={Permissions}";
        }

        /// <summary>
        /// Takes the token, user id and e-mail from the login redirect url and stores the account;
        /// any other url is ignored.
        /// </summary>
        public static void GetAccessToken(string url)
        {
            try
            {
                if (string.IsNullOrEmpty(url) || !url.StartsWith(RedirectUri) || !url.Contains("access_token="))
                {
                    return;
                }

                var parameters = SocialAccount.GetUrlParameters(url);
                // The model's existing account is reused, so its likes and profile survive the new
                // login.
                var account = Engine.Instance.Model.VkontakteAccount ?? new SocialAccount(SocialAccount.SocialNetworkType.Vkontakte);
                account.AccessToken = parameters["access_token"];
                // The user id and e-mail overwrite stored values only when the redirect carries
                // them. A redirect with just a token keeps the old Id and Email.
                string value;
                if (parameters.TryGetValue("user_id", out value))
                {
                    account.Id = value;
                }
                if (parameters.TryGetValue("email", out value))
                {
                    account.Email = value;
                }
                SocialMethods.AddAccount(account);
                Engine.ScheduleSaveModelImmediately();
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Cant get access token for vkontakte", e);
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
            }
        }
    }
}
