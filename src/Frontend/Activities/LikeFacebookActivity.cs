/*
 * Shows a Facebook page's Like button for a follow-group card and reports a detected like to the
 * backend. OnCreate fills in the texts and the optional preview image, and points the LikeView at
 * the page built from the card's GroupId. OnActivityResult reads the Facebook result into two
 * flags, and OnResumeFragments consumes each flag once. It asks the user to install the official
 * app when no result bundle came back, and notifies the backend when the page was liked. Without a
 * network connection, OnResumeFragments shows a message and leaves the flags for a later resume.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using static Frontend.Helpers.Consts;
using Xamarin.Facebook;
using Xamarin.Facebook.Share.Widget;
using Android.Net;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace Frontend.Activities
{
	[Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait)]
	public class LikeFacebookActivity : BaseActivity
	{
	    FollowGroupFacebookCard _card;
		ImageView _backgroundImageView;
	    int _cardId;
	    /// <summary>
	    /// Set when a Facebook result arrives without its result bundle. Cleared once the
	    /// install-app message has been shown.
	    /// </summary>
	    bool _facebookCrashed;
		/// <summary>
		/// Taken from the "object_is_liked" result value. Cleared after the backend has been
		/// notified.
		/// </summary>
		bool _isLiked;
		ICallbackManager callbackManager;

	    protected override void OnCreate(Bundle bundle)
	    {
			base.OnCreate(bundle);
			SetContentView (Resource.Layout.LikeFacebook);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			_cardId = Intent.GetIntExtra("CARD_ID", -1);
			_card = LpBackend.Instance.GetCard(_cardId) as FollowGroupFacebookCard;
			_facebookCrashed = false;
		    _isLiked = false;
		    _backgroundImageView = FindViewById<ImageView> (Resource.Id.image_background);
			// The image is loaded only when the card's preview image is already loaded and the
			// layout contains the image view.
			if (_card.PreviewImage.IsLoaded() && (_backgroundImageView != null))
			{
				LoadLPImage (_backgroundImageView, _card.PreviewImage, ImageTypesToLoad.ImageView);
			}
			TextView textField1 = FindViewById<TextView> (Resource.Id.pre_label_view);
			TextView textField2 = FindViewById<TextView> (Resource.Id.Like);
			textField1.Text = _card.PreviewText;
			textField2.Text = I18N.FACEBOOK_LIKE_DO_LIKE;
			var view = (LikeView) FindViewById(Resource.Id.login_button);
			view.SetForegroundColor (0x00550000);
			view.SetLikeViewStyle (LikeView.Style.Button);
			view.SetAuxiliaryViewPosition (LikeView.AuxiliaryViewPosition.Inline);
			// The like target is the page URL formed from the card's GroupId, treated as a
			// Facebook page object.
			view.SetObjectIdAndType ("https://www.facebook.com/" + _card.GroupId, LikeView.ObjectType.Page);

		    callbackManager = CallbackManagerFactory.Create();
	    }

		/// <summary>
		/// Any exception, such as data or its extras being null, is logged and swallowed. In that
		/// case the callback manager never receives the result.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
			try {
				// _canShowDialog is inherited from BaseActivity and is set to true on every
				// result.
				_canShowDialog = true;
				var bundle = data.Extras.GetBundle("com.facebook.platform.protocol.RESULT_ARGS");
				if (bundle != null) {
						_isLiked = bundle.GetBoolean("object_is_liked");
				} else {
					LpLogger.LOG_W("Facebook bundle in OnActivityResult is null. Facebook SDK may be crashed.");

					_facebookCrashed = true;
				
				}
				callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
			} catch (Exception e) {
				Android.Util.Log.Error ("[IPL]", "Error " + e.ToString ());
			}
		}
			
		protected override void OnResumeFragments()
		{
		    base.OnResumeFragments();
			// Returns before reading the flags, so a pending like or failure is handled on a later
			// resume once the device is online.
			if (!IsOnline())
			{
				ApplicationMessage.CreateOkMessage(MessageLogicType.InternetRequiredToContinue, I18N.INET_REQUIRED_TO_CONTINUE);
				return;
			}
			if (_facebookCrashed)
			{
				_facebookCrashed = false;
				ApplicationMessage.CreateOkMessage(MessageLogicType.LikeFacebookFailedInstallApp, I18N.LIKE_FACEBOOK_INSTALL_OFFICIAL_APP);
			} 
			if(_isLiked){
				_isLiked = false;
				LpBackend.Instance.OnLikeFacebookDetected();
			}
			
		}   
			
		/// <summary>
		/// Returns true only when an active network exists and is connected or connecting.
		/// </summary>
		bool IsOnline()
		{
			NetworkInfo netInfo = ((ConnectivityManager)GetSystemService (ConnectivityService)).ActiveNetworkInfo;
			return (netInfo != null && netInfo.IsConnectedOrConnecting);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int menuEntityId = item.ItemId;
			switch (menuEntityId){
				// The action bar Up button closes the activity instead of going to a parent
				// activity.
				case Android.Resource.Id.Home:{
					Finish();
					return true;
				}
			}
			return base.OnOptionsItemSelected(item);
		}
	}
}
