/*
 * Helps share to one social network, chosen at construction. It maps the network type to the
 * package of that network's Android app, checks whether an app handling plain-text sharing belongs
 * to that package, and posts through it. Facebook posts go through its SDK share dialog. Each post
 * is recorded in the backend. It can also build a button callback that opens the app's store page,
 * and it can read Twitter and Vkontakte details from the device accounts.
 */
#region Using Directives
using System;
using System.Linq;

using Android.Accounts;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Xamarin.Facebook.Share.Widget;

using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.SocialNetworks;
using Frontend.Activities;
#endregion

namespace Frontend.Helpers
{
    public class SocialHelper
    {
        /// <summary>
        /// Public and read at each call, so reassigning it changes the target network for every
        /// later method call.
        /// </summary>
        public SocialAccount.SocialNetworkType SocialType;

        public enum Type
        {
            VkontaktePost,
            FacebookPost,
            TwitterPost,
            VkontakteLike,
            FacebookLike,
            OdnoklassnikiPost
        }

        #region Private Attributes

        /// <summary>
        /// These package names are used in three ways: as share intent targets, in store links, and
        /// as substrings matched against installed package names.
        /// </summary>
        private readonly string VkontakteAppLink = "com.vkontakte.android";
        private readonly string FacebookAppLink = "com.facebook.katana";
        private readonly string TwitterAppLink = "com.twitter.android";
        private readonly string OdnoklassnikiAppLink = "ru.ok.android";

        #endregion

        #region Constructors

        public SocialHelper(SocialAccount.SocialNetworkType type)
        {
            SocialType = type;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Networks without a package return null, which callers treat as unsupported and stop
        /// early.
        /// </summary>
        private string GetPackageName()
        {
            switch (SocialType)
            {
                case SocialAccount.SocialNetworkType.Vkontakte:
                    return VkontakteAppLink;
                case SocialAccount.SocialNetworkType.Facebook:
                    return FacebookAppLink;
                case SocialAccount.SocialNetworkType.Twitter:
                    return TwitterAppLink;
                case SocialAccount.SocialNetworkType.Odnoklassniki:
                    return OdnoklassnikiAppLink;
                default:
                    return null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Lists every activity that handles plain-text ACTION_SEND, then returns true if any
        /// lower-cased package name contains the network's package. Because this is a substring
        /// match, a package whose name merely includes it also counts.
        /// </summary>
        public bool IsNativeApplicationExist()
        {
            LpLogger.LOG_I("Trying to detect native social app: " + GetPackageName());
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");

            var activities = LpFrontend.Context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            if ((activities == null) || (activities.Count == 0))
            {
                return false;
            }

            var type = GetPackageName();
            if (string.IsNullOrEmpty(type))
            {
                return false;
            }

            if (activities.Any(info => info.ActivityInfo.PackageName.ToLower().Contains(type)))
            {
                LpLogger.LOG_I("Detecting native social app: " + GetPackageName());
                return true;
            }
            LpLogger.LOG_I("No native social app found: " + GetPackageName());
            return false;
        }

        /// <summary>
        /// The store intent is built now, but it is only started when the returned positive-button
        /// callback runs.
        /// </summary>
        public Message.PositiveButtonClick CallbackToOkButton()
        {
            Intent marketIntent = null;

            switch (SocialType)
            {
                case SocialAccount.SocialNetworkType.Vkontakte:
                    marketIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + VkontakteAppLink));
                    break;
                case SocialAccount.SocialNetworkType.Facebook:
                    marketIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + FacebookAppLink));
                    break;
                case SocialAccount.SocialNetworkType.Twitter:
                    marketIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + TwitterAppLink));
                    break;
                case SocialAccount.SocialNetworkType.Odnoklassniki:
                    marketIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + OdnoklassnikiAppLink));
                    break;
            }

            return new Message.PositiveButtonClick(() => LpFrontend.Context.StartActivity(marketIntent));
        }

        public void PostMessageWithNativeApp(SocialMessage message)
        {
            LpLogger.LOG_I("Will perform post to social network with native social app: " + GetPackageName());
            // Facebook bypasses the generic share intent and uses the SDK share dialog with link
            // content. The post is recorded as soon as Show returns, with no check of the share
            // result.
            if (SocialType == SocialAccount.SocialNetworkType.Facebook)
            {
                var sharingDialog = new ShareDialog(LpFrontend.Context as Activity);
                var sharingContent = new Xamarin.Facebook.Share.Model.ShareLinkContent.Builder().SetContentTitle("").SetContentDescription(message.Message).
                    SetContentUrl(Android.Net.Uri.Parse(message.Link)).JavaCast<Xamarin.Facebook.Share.Model.ShareLinkContent.Builder>().Build();
                sharingDialog.Show(sharingContent);
                LpBackend.Instance.AddSocialPost(new SocialPost("fb", message.Message));
                return;
            }
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");

            var type = GetPackageName();
            if (string.IsNullOrEmpty(type))
            {
                // Networks without a package return here, so nothing is launched and nothing is
                // recorded.
                return;
            }

            intent.SetPackage(type);

            // The shared text is the message and the link joined by one space; for example,
            // message "Hi" and link L give "Hi L".
            intent.PutExtra(Intent.ExtraText, message.Message + " " + message.Link);
            LpFrontend.Context.StartActivity(intent);
            // Each post is recorded with a short per-network tag after the share activity is
            // started.
            switch (SocialType)
            {
                case SocialAccount.SocialNetworkType.Vkontakte:
                    LpBackend.Instance.AddSocialPost(new SocialPost("vk", message.Message));
                    break;
                case SocialAccount.SocialNetworkType.Facebook:
                    LpBackend.Instance.AddSocialPost(new SocialPost("fb", message.Message));
                    break;
                case SocialAccount.SocialNetworkType.Twitter:
                    LpBackend.Instance.AddSocialPost(new SocialPost("tw", message.Message));
                    break;
                case SocialAccount.SocialNetworkType.Odnoklassniki:
                    LpBackend.Instance.AddSocialPost(new SocialPost("odk", message.Message));
                    break;
            }
        }

        /// <summary>
        /// Uses only the first account of the Twitter account type; when there are none, nothing is
        /// applied.
        /// </summary>
        public void GetTwitterDataFromAccount()
        {
            var accounts = AccountManager.Get(LpFrontend.Context).GetAccountsByType("com.twitter.android.auth.login");
            if ((accounts != null) && (accounts.Length > 0))
            {
                LpBackend.Instance.ApplyTwitterId(accounts[0].Name);
            }
        }

        /// <summary>
        /// Makes sure a backend Vkontakte account exists. If that account already has an id, it
        /// returns. Otherwise it tries to fill first and last name from the first matching device
        /// account.
        /// </summary>
        public void GetVkontakteDataFromAccount()
        {
            if (LpBackend.Instance.VkontakteAccount == null)
            {
                BackendLibrary.Backend.ModelFolder.SocialMethods.AddAccount(new SocialAccount(SocialAccount.SocialNetworkType.Vkontakte));
            }
            // The property is read again rather than assumed to be set by the add above.
            if ((LpBackend.Instance.VkontakteAccount != null)
                && !string.IsNullOrEmpty(LpBackend.Instance.VkontakteAccount.Id))
            {
                return;
            }
            var accounts = AccountManager.Get(LpFrontend.Context).GetAccountsByType(VkontakteAppLink);
            if ((accounts != null) && (accounts.Length > 0))
            {
                var name = accounts[0].Name.Split(new[] { ' ' });
                // Names are set only when the account name splits into exactly two parts on
                // spaces; for example, "A B" gives first name "A" and last name "B", while a
                // three-word name is ignored.
                if (name.Length == 2)
                {
                    LpBackend.Instance.VkontakteAccount.FirstName = name[0];
                    LpBackend.Instance.VkontakteAccount.LastName = name[1];
                }
            }
        }

        #endregion
    }
}
