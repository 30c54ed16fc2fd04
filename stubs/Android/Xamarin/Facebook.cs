// Stand-in for the Facebook SDK (Xamarin.Facebook, .Share.Model, .Share.Widget): a share goes to the Facebook app
// as an intent the device records; a like on the LikeView comes back to the activity's OnActivityResult, as
// Facebook's like screen returns it.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Xamarin.Facebook
{
    public static partial class FacebookSdk
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Only sets the flag; the real SDK also loads the app's Facebook ID and settings.
        /// </summary>
        public static void SdkInitialize(Context applicationContext) { IsInitialized = true; }
    }

    public partial interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static partial class CallbackManagerFactory
    {
        public static ICallbackManager Create() { return new CallbackManager(); }

        // The app registers no callbacks with it, so no result is taken by it.
        sealed class CallbackManager : Java.Lang.Object, ICallbackManager
        {
            public bool OnActivityResult(int requestCode, int resultCode, Intent data) { return false; }
        }
    }
}

namespace Xamarin.Facebook.Share.Model
{
    public abstract partial class ShareContent : Java.Lang.Object
    {
        public Android.Net.Uri ContentUrl { get; internal set; }
    }

    public sealed partial class ShareLinkContent : ShareContent
    {
        public string ContentTitle { get; internal set; }
        public string ContentDescription { get; internal set; }

        public sealed partial class Builder : Java.Lang.Object
        {
            readonly ShareLinkContent _content = new ShareLinkContent();

            public Builder SetContentTitle(string contentTitle) { _content.ContentTitle = contentTitle; return this; }
            public Builder SetContentDescription(string contentDescription) { _content.ContentDescription = contentDescription; return this; }
            public Builder SetContentUrl(Android.Net.Uri contentUrl) { _content.ContentUrl = contentUrl; return this; }

            public ShareLinkContent Build()
            {
                return new ShareLinkContent { ContentTitle = _content.ContentTitle, ContentDescription = _content.ContentDescription, ContentUrl = _content.ContentUrl };
            }
        }
    }
}

namespace Xamarin.Facebook.Share.Widget
{
    using Xamarin.Facebook.Share.Model;

    // The Facebook app's share dialog: the link goes out to it as an intent.
    public partial class ShareDialog : Java.Lang.Object
    {
        readonly Activity _activity;

        public ShareDialog(Activity activity) { _activity = activity; }

        /// <summary>
        /// Always addresses the Facebook app's package; the real dialog falls back to a web share
        /// when that app is missing.
        /// </summary>
        public void Show(ShareContent content)
        {
            var intent = new Intent(FacebookApp.ActionPlatformActivity);
            intent.SetPackage(FacebookApp.Package);
            intent.PutExtra("link", content.ContentUrl == null ? null : content.ContentUrl.ToString());
            var link = content as ShareLinkContent;
            if (link != null)
            {
                intent.PutExtra("title", link.ContentTitle);
                intent.PutExtra("description", link.ContentDescription);
            }
            _activity.StartActivity(intent);
        }
    }

    [Register("com/facebook/share/widget/LikeView")]
    public partial class LikeView : Android.Widget.FrameLayout
    {
        public enum Style { Standard, Button, BoxCount }
        public enum AuxiliaryViewPosition { Bottom, Inline, Top }
        public enum ObjectType { Unknown, OpenGraph, Page }

        const int RequestCode = 0xface + 3;

        public LikeView(Context context) : base(context) { Click += (sender, e) => ReportLike(true); }
        public LikeView(Context context, IAttributeSet attrs) : base(context, attrs) { Click += (sender, e) => ReportLike(true); }

        public string ObjectId { get; private set; }
        public ObjectType LikeObjectType { get; private set; }
        public Style LikeViewStyle { get; private set; }
        public AuxiliaryViewPosition AuxiliaryPosition { get; private set; }
        public int ForegroundColor { get; private set; }

        /// <summary>
        /// These setters only store their values; unlike the real view, nothing is redrawn or
        /// fetched from Facebook.
        /// </summary>
        public void SetObjectIdAndType(string objectId, ObjectType objectType) { ObjectId = objectId; LikeObjectType = objectType; }
        public void SetLikeViewStyle(Style likeViewStyle) { LikeViewStyle = likeViewStyle; }
        public void SetAuxiliaryViewPosition(AuxiliaryViewPosition auxiliaryViewPosition) { AuxiliaryPosition = auxiliaryViewPosition; }
        public void SetForegroundColor(int foregroundColor) { ForegroundColor = foregroundColor; }

        // Device: the user likes the object (a tap) or leaves Facebook's like screen without it. The activity gets
        // the result as Facebook returns it: RESULT_ARGS with object_is_liked, in OnActivityResult.
        public void ReportLike(bool liked)
        {
            var args = new Bundle();
            args.PutBoolean("object_is_liked", liked);
            var extras = new Bundle();
            extras.PutBundle(FacebookApp.ExtraResultArgs, args);
            var data = new Intent();
            data.ReplaceExtras(extras);
            ActivityThread.DeliverResult((Activity)Context, RequestCode, Result.Ok, data);
        }
    }

    static class FacebookApp
    {
        public const string Package = "com.facebook.katana";
        public const string ActionPlatformActivity = "com.facebook.platform.PLATFORM_ACTIVITY";
        public const string ExtraResultArgs = "com.facebook.platform.protocol.RESULT_ARGS";
    }
}
