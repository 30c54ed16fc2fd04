/*
 * Handles Facebook login with a token returned in the redirect. AuthorizeUri builds the login page
 * address; GetAccessToken reads the token out of the redirect address and saves it on the model's
 * Facebook account.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.SocialNetworks.Facebook
{
    public class FacebookAuth
    {
        public const string AppKey = "YOUR_FACEBOOK_APP_ID";
        public const string Permissions = "public_profile,email,user_birthday,user_likes,publish_actions";
        public const string RedirectUri = "https://www.facebook.com/connect/login_success.html";

        public static string AuthorizeUri()
        {
            // response_type=token makes Facebook return the token directly in the redirect's
            // fragment, with no code to exchange. The scope is the comma list in Permissions.
            return $"https://www.facebook.com/dialog/oauth?client_id={AppKey}&redirect_uri={RedirectUri}&response_type=token&display=touch&scope={Permissions}";
        }

        /// <summary>
        /// Takes the token from the login redirect url and stores the account; any other url is
        /// ignored.
        /// </summary>
        public static void GetAccessToken(string url)
        {
            try
            {
                // Addresses other than the redirect carrying a token leave the model untouched and
                // show no message.
                if (string.IsNullOrEmpty(url) || !url.StartsWith(RedirectUri) || !url.Contains("access_token="))
                {
                    return;
                }

                // The account already in the model is reused, so its stored likes and profile
                // fields survive. Only the token is replaced.
                var account = Engine.Instance.Model.FacebookAccount ?? new SocialAccount(SocialAccount.SocialNetworkType.Facebook);
                account.AccessToken = SocialAccount.GetUrlParameters(url)["access_token"];
                SocialMethods.AddAccount(account);
                Engine.ScheduleSaveModelImmediately();
            }
            catch (Exception e)
            {
                // Any failure here, such as a missing model, is logged and shown to the user as an
                // unavailable function.
                LpLogger.LOG_W("Cant get access token for facebook", e);
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
            }
        }
    }
}
