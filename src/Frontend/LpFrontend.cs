/*
 * Implements the backend's IFrontend contract on Android by turning backend requests into UI
 * actions. Each request becomes an activity launch carrying Intent extras, a dialog fragment on
 * the current FragmentActivity, a toast, or an Android Message posted to the current
 * BaseActivity's Handler with Arg1 choosing the update. Everything runs through one static
 * Context, which must point at the live foreground activity before any call; methods cast it to
 * BaseActivity, FragmentActivity or Activity as their code needs. Many screen launches also record
 * the target in the static CurrentScreenType, which GetCurrentScreenType reports back. Static
 * helpers handle QR bitmap encoding, memory-checked image loading, URL opening, dp conversion and
 * back-stack logging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Analytics;
using Android.Gms.Common;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.BlackboxFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Billing;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Utils;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Backend.Utils.QRCode;
using BackendLibrary.Frontend;
using BackendLibrary.LogFolder;
using Log = Android.Util.Log;
using BackendLibrary.UserInterface;
using BackendLibrary.SocialNetworks;
using static BackendLibrary.SocialNetworks.SocialAccount;
using BackendLibrary.UtilsFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Activities.Billing;
using Frontend.Activities.Delivery;
using Frontend.Activities.ExternalRegistration;
using Frontend.Activities.SmsAuthorization;
using Frontend.Fragments;
using Frontend.Helpers;
using Geofence.Plugin;
using Modules.Feedback;
using Modules.Multicode;
using Modules.PaymentProcessing;
using Newtonsoft.Json;
using ZXing.Common;
using DialogFragment = Android.Support.V4.App.DialogFragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using Message = Android.OS.Message;
using Uri = Android.Net.Uri;
using Environment = System.Environment;

namespace Frontend
{
	/// <summary>
	/// Instance methods serve the backend through IFrontend, while static members are reachable
	/// from activities directly. Both kinds share the static fields below, so several instances of
	/// this class all act on the same context and screen state.
	/// </summary>
	public class LpFrontend : IFrontend
	{
		/// <summary>
		/// Request code passed to StartActivityForResult by ShowCouponScreen and
		/// ShowPresentValidationScreen, so the launching activity can recognise those results in
		/// its result callback. It is an instance field, so changing it on one instance does not
		/// affect any other.
		/// </summary>
		public int ShowCouponScreenRequestCode = 100;
		
		/// <summary>
		/// Backing store for Context. Every launch, dialog and handler message in this class goes
		/// through it, so a stale or finished activity here sends all of them to the wrong place.
		/// </summary>
		private static Context _context;

		/// <summary>
		/// Backing store for the static Handler property. The message-posting methods below do not
		/// use it; they send to the Handler of the activity held in Context.
		/// </summary>
		private static Handler _handler;

		//Status

		private static long _activityLeftTimestamp;

		/// <summary>
		/// Last screen requested through this class. It is written right after the launch call, so
		/// an exception during the launch leaves the previous value in place. Dialog-only methods
		/// such as ShowRestoreAccountScreen never change it.
		/// </summary>
		public static ApplicationScreenType CurrentScreenType;

		private static string _activeActivity;

		public const long TimeToDetectLeavingApp = 2000;

		/// <summary>
		/// Key of the Intent extra that NavigateBack and NavigateBackTwoScreens attach to the
		/// activity result; its value is one of the two constants below.
		/// </summary>
		public const string ResutlCodeExtra = "ResutlCodeExtra";

		public const int ResutlCodeNavigateBack = 1;

		public const int ResutlCodeNavigateBackTwoScreens = 2;

		/// <summary>
		/// The context every method here works from. Casts such as (BaseActivity)Context throw
		/// InvalidCastException when it holds any other kind of Context, and a null value makes
		/// most methods throw NullReferenceException.
		/// </summary>
		public static Context Context 
		{ 
			get {
				return _context;
			} 
			set {
				_context = value;
			} 
		}

		public static Handler Handler 
		{ 
			get {
				return _handler;
			} 
			set {
				_handler = value;
			} 
		}
		
		public static long ActivityLeftTimestamp 
		{ 
			get {
				return _activityLeftTimestamp;
			} 
			set {
				_activityLeftTimestamp = value;
			} 
		}

		public static string ActiveActivity
		{
			get {
				return _activeActivity;
			}
			set {
				_activeActivity = value;
			}
		}

		public void RemoveAllHintsFromLoyaltyValidationScreen() {
		}

		/// <summary>
		/// Asks the current BaseActivity to refresh by posting Arg1 102; forceUpdate is not carried
		/// in the message.
		/// </summary>
		public void UpdateMainScreen(bool forceUpdate = false)
		{
			// Only Arg1 is set. UpdateBankCardsListScreen sends the same code 102, so the handler
			// receives both requests in identical form.
			Message message = new Message { Arg1 = 102 };
			((BaseActivity)Context).Handler.SendMessage(message);
		}
		
		/// <summary>
		/// Posts Arg1 103 with the card id in Arg2, so the handler can find which card's preview
		/// changed. A null card is ignored before any message is built.
		/// </summary>
		public void UpdatePreviewImage(Card card) {
			if (card == null) {
				return;
			}

			Message message = new Message();
			message.Arg1 = 103;
			message.Arg2 = card.Id;

			// Checked with "is" so that a non-BaseActivity context silently drops the update
			// instead of throwing.
			if (Context is BaseActivity) {
				((BaseActivity)Context).Handler.SendMessage(message);
			}
		}

		/// <summary>
		/// Posts Arg1 107 with the category id. The cast is unguarded, so Context must be a
		/// BaseActivity and menuCategory must be non-null.
		/// </summary>
		public void UpdateCategoryPreviewImage(MenuCategory menuCategory) {
			Message message = new Message();
			message.Arg1 = 107;
			message.Arg2 = menuCategory.Id;

			((BaseActivity)Context).Handler.SendMessage(message);
		}

		/// <summary>
		/// Same pattern as the category update, using Arg1 108 and the menu item id.
		/// </summary>
		public void UpdateMenuItemPreviewImage(MenuCard menuItem) {
			Message message = new Message();
			message.Arg1 = 108;
			message.Arg2 = menuItem.Id;

			((BaseActivity)Context).Handler.SendMessage(message);
		}

		/// <summary>
		/// Posts Arg1 110 with the menu item id. UpdateGiftCertificateImage sends the same Arg1, so
		/// the two can only be told apart by the activity that receives them and by Arg2.
		/// </summary>
		public void UpdateMenuItemBigImage(MenuCard menuItem) {
			Message message = new Message();
			message.Arg1 = 110;
			message.Arg2 = menuItem.Id;

			((BaseActivity)Context).Handler.SendMessage(message);
		}

		/// <summary>
		/// Posts Arg1 111 with no argument; the receiving activity must be a BaseActivity.
		/// </summary>
		public void UpdateCartListOnDeliveryCartScreen() {
			Message message = new Message();
			message.Arg1 = 111;

			((BaseActivity)Context).Handler.SendMessage(message);
		}

		/// <summary>
		/// Posts Arg1 100 with the percentage in Arg2, for example 40 for 40%. The value is passed
		/// on as is, with no clamping to 0..100.
		/// </summary>
		public void SetLoadingScreenProgressBarValue(int percent) {
			Message message = new Message();
			message.Arg1 = 100;
			message.Arg2 = percent;

			// "as" plus a null check drops the update while Context is not yet a BaseActivity,
			// rather than throwing.
			BaseActivity baseActivity = Context as BaseActivity; 
			
			if (baseActivity != null) {
				baseActivity.Handler.SendMessage(message);
			}
		}

		/// <summary>
		/// Posts Arg1 104 with the card id. Unlike UpdatePreviewImage, a null card throws here.
		/// </summary>
		public void OnCouponImageLoaded(Card card)
		{
			Message message = new Message();
			message.Arg1 = 104;
			message.Arg2 = card.Id;

			((BaseActivity)Context).Handler.SendMessage(message);
		}

		public void OpenRateAppOnMarket(string urlToMarket)
		{
			OpenUrl(urlToMarket);
		}

		/// <summary>
		/// Creates a HintGeneralFragment for the given type and optional bundle, and lets the
		/// fragment display itself.
		/// </summary>
		public static void ShowHintFragment(int type, Bundle bundle = null) 
		{
			HintGeneralFragment hintFragment = HintGeneralFragment.NewInstance(type, bundle);
			hintFragment.ShowFragment();
		}

		/// <summary>
		/// Scrolls the main screen to the top first, when it is the current activity, so the hint
		/// lines up with the top of the list. The hint is shown on any current screen.
		/// </summary>
		public void ShowFirstPresentHintOnMainScreen(Hint hint) 
		{
			MainScreenActivity mainScreenActivityv = Context as MainScreenActivity;
			
			if (mainScreenActivityv != null) 
			{
				mainScreenActivityv.ScrollToTop();
			}

			ShowHintFragment((int)HintType.MainScreenFirstPresent);
		}

		public void ShowBonusCardHintOnMainScreen(Hint hint) 
		{
			MainScreenActivity mainScreenActivityv = Context as MainScreenActivity;
			
			if (mainScreenActivityv != null) 
			{
				mainScreenActivityv.ScrollToTop(); 
			}

			ShowHintFragment((int)HintType.MainScreenBonusCard);
		}

		/// <summary>
		/// Builds the bundle for the present-screen hint: the user's points, plus the present's
		/// price, texts and id.
		/// </summary>
		public void ShowPointsHintOnPresentScreen(int cardId, Hint hint) 
		{
			Bundle bundle = new Bundle();

			// Points are read before the card lookup; if the lookup fails, this bundle is
			// discarded.
			bundle.PutInt("HINT_BONUS_AMOUNT", LpBackend.Instance.Points);

			// GetCard can return another card type; "as Present" turns that into null, and the
			// method then returns without showing a hint.
			Present present = LpBackend.Instance.GetCard(cardId) as Present;
			
			if (present == null) 
			{
				return;
			}

			bundle.PutInt("HINT_PRESENT_PRICE", present.GetPrice());
			bundle.PutString("HINT_PRESENT_TEXT", present.PreviewText);
			bundle.PutString("HINT_PRESENT_TEXT2", present.ShortDescription);
			bundle.PutInt("HINT_PRESENT_ID", cardId);

			// The type number 44 goes to the fragment as given; the values in the bundle are read
			// by PresentScreenHintFragment.
			PresentScreenHintFragment hintFragment = PresentScreenHintFragment.NewInstance(44, bundle);
			hintFragment.ShowFragment();
		}

		public void ShowGetPresentHintOnPresentScreen(int cardId, Hint hint) 
		{
			Bundle bundle = new Bundle();

			bundle.PutInt("HINT_PRESENT_ID", cardId);

			HintGeneralFragment hintFragment = HintGeneralFragment.NewInstance((int)HintType.PresentScreenHowToGetPresent, bundle);
			hintFragment.ShowFragment();
		}

		public void ShowValidateBonusCardHintOnSumInputScreen(Hint hint) 
		{
			ShowHintFragment((int)HintType.SumScreenHowToUseBonusCard);
		}

		/// <summary>
		/// Unlike the other main-screen hints, this one is shown only when the current activity is
		/// MainScreenActivity; from any other screen nothing happens.
		/// </summary>
		public void ShowExitPresentValidationHintOnMainScreen(Hint hint) 
		{
			MainScreenActivity mainScreenActivity = Context as MainScreenActivity;

			if (mainScreenActivity != null) 
			{
				mainScreenActivity.ScrollToTop();
				ShowHintFragment((int)HintType.MainScreenDoNotForgetBonusCard);
			}
		}

		public void ShowDigitalQrCodeButtonHintOnLoyaltyCardScreen(Hint hint)
		{
			DigitalCodeHintFragment.NewInstance(47).ShowFragment();
		}

		public void RemoveAllHintsFromSumInputScreen()
		{
		}

		public void RemoveAllHintsFromMainScreen()
		{
		}

		public void RemoveAllHintsFromPresentScreen()
		{
		}

		public bool CanCreateImageFromBytes(byte[] bytes) 
		{
			return true;
		}

		public void ShowLoadingScreen() 
		{
		}

		/// <summary>
		/// Restarts the startup flow. ClearTop finishes every activity above an existing
		/// StartActivity in the task, and the extra tells StartActivity why it was opened.
		/// </summary>
		public static void ShowStartApplicationScreen()
		{
			Intent intent = new Intent(Context, typeof(StartActivity));
			intent.PutExtra("FLAG_START_APPLICATION", true);
			intent.AddFlags(ActivityFlags.ClearTop);
			
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.LoadingScreen;
		}

		/// <summary>
		/// Skips the launch when the info screen or the debug screen is already current, so
		/// repeated requests do not stack a second copy.
		/// </summary>
		public void ShowInfoScreen() 
		{
			if ((!(Context is InfoScreenActivity)) && (!(Context is DebugActivity))) 
			{
				Intent intent = new Intent(Context, typeof(InfoScreenActivity));
				Context.StartActivity(intent);

				CurrentScreenType = ApplicationScreenType.InfoScreen;
			}
		}

		/// <summary>
		/// Opens FormActivity as the personal info form. EXIT_APP_ON_CLOSING_ACTIVITY is the
		/// inverse of canGoBack, so passing false asks the form to exit the app when it closes.
		/// whenShow travels as its int value.
		/// </summary>
		public void ShowPersonalInfoScreen(bool canGoBack, WhenShow whenShow) 
		{
			Intent intent = new Intent(Context, typeof(FormActivity));
			// NoUserAction suppresses the user-leave-hint callback on the activity being left for
			// this automatic transition.
			intent.AddFlags(ActivityFlags.NoUserAction);
			intent.PutExtra("EXIT_APP_ON_CLOSING_ACTIVITY", !canGoBack);
			intent.PutExtra("PERSONAL_INFO_SCREEN_WHEN_SHOW", (int)whenShow);
			intent.PutExtra("APPLICATION_SCREEN_TYPE", 2);
			
			Context.StartActivity(intent);
			
			CurrentScreenType = ApplicationScreenType.PersonalInfoScreen;
		}

		/// <summary>
		/// Opens the main screen with ClearTop, so an existing MainScreenActivity in the task is
		/// reused and the activities above it are finished.
		/// </summary>
		public void ShowMainScreen() {
			Intent intent = new Intent(Context, typeof(MainScreenActivity));
			intent.AddFlags(ActivityFlags.ClearTop);

			// Coming from StartActivity, the jump is automatic rather than user-driven, so
			// NoUserAction keeps the start screen from treating it as the user leaving.
			if (Context is StartActivity) {
				intent.AddFlags(ActivityFlags.NoUserAction);
			}

			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.MainScreen;

			// These four screens are finished after the launch so that Back from the main screen
			// does not return to a form, a validation screen or the slideshow.
			if ((Context is FormActivity) 
				|| (Context is CardValidationActivity)
				|| (Context is SpecialCardValidationActivity) 
				|| (Context is SlideshowActivity))
			{
				((Activity) Context).Finish();
			}
		}
		
		public void ShowDebugScreen() 
		{
			Intent intent = new Intent(Context, typeof(DebugActivity));
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.DebugScreen;
		}

		/// <summary>
		/// Opens the sum entry screen. showDot and text are passed through, and card must be
		/// non-null because only its id travels in the intent.
		/// </summary>
		public void ShowSumInputScreen(bool showDot, string text, LoyaltyCard card) 
		{
			Intent intent = new Intent(Context, typeof(SumInputActivity));
			intent.PutExtra("SUM_INPUT_ACTIVITY_DOT", showDot);
			intent.PutExtra("SUM_INPUT_ACTIVITY_TEXT", text);
			intent.PutExtra("CARD_ID", card.Id);
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.SumInputScreen;
		}
		
		/// <summary>
		/// Opens the special validation screen for a bonus card, with VALIDATION_TYPE 1. The QR
		/// image is rendered here and passed as PNG bytes; the raw qrString is sent as well.
		/// </summary>
		public void ShowBonusCardValidationScreen(string textToShowOnValidationScreen, string sumString, string qrString, string sumText) 
		{
			Intent intent = new Intent(Context, typeof(SpecialCardValidationActivity));

			intent.PutExtra("VALIDATION_SCREEN_TITLE_TEXT", textToShowOnValidationScreen);
			intent.PutExtra("VALIDATION_SCREEN_MAIN_TEXT", sumString);
			intent.PutExtra("VALIDATION_SCREEN_SUMM_TEXT", sumText);

			// QRCodeGenerator gives a BitMatrix, and ConvertBitMatrixToByteArray turns it into PNG
			// bytes small enough to fit in an Intent extra.
			byte[] qrBytes = ConvertBitMatrixToByteArray(QRCodeGenerator.GenerateQrCodeBits(qrString));

			intent.PutExtra("QR_CODE", qrBytes);
			intent.PutExtra("QR_CODE_STRING", qrString);
			intent.PutExtra("VALIDATION_TYPE", 1);

			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.BonusCardValidationScreen;

			// Finishing the card or sum-input screen after the launch takes it off the back stack,
			// so Back from validation skips it.
			if ((Context is CardActivity) || (Context is SumInputActivity))
			{
				((Activity) Context).Finish();
			}
		}

		/// <summary>
		/// Same as the bonus-card flow with VALIDATION_TYPE 2, except that no sum text and no raw
		/// QR string are sent.
		/// </summary>
		public void ShowDiscountCardValidationScreen(string textToShowOnValidationScreen, string discountCardNumberString, string qrString) 
		{
			Intent intent = new Intent(Context, typeof(SpecialCardValidationActivity));

			intent.PutExtra("VALIDATION_SCREEN_TITLE_TEXT", textToShowOnValidationScreen);
			intent.PutExtra("VALIDATION_SCREEN_MAIN_TEXT", discountCardNumberString);

			byte[] qrBytes = ConvertBitMatrixToByteArray(QRCodeGenerator.GenerateQrCodeBits(qrString));

			intent.PutExtra("QR_CODE", qrBytes);
			intent.PutExtra("VALIDATION_TYPE", 2);

			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.DiscountCardValidationScreen;

			if ((Context is CardActivity) || (Context is SumInputActivity))
			{
				((Activity) Context).Finish();
			}
		}

		/// <summary>
		/// Reuses the coupon screen with coupon type 4. CurrentScreenType is set after
		/// ShowCouponScreen, which requires Context to be an Activity.
		/// </summary>
		public void ShowPayWithPointsCardScreen(PayWithPointsCard payWithPointsCard) 
		{
			ShowCouponScreen(payWithPointsCard.Id, 4);
			CurrentScreenType = ApplicationScreenType.PayWithPointsCardScreen;
		}

		/// <summary>
		/// Opens CardValidationActivity with VALIDATION_TYPE 4 and the card id, so that screen can
		/// look up the card itself.
		/// </summary>
		public void ShowPayWithPointsCardValidationScreen(PayWithPointsCard payWithPointsCard, string textToShow, string qrCodeString) 
		{
			Intent intent = new Intent(Context, typeof(CardValidationActivity));

			intent.PutExtra("VALIDATION_SCREEN_TITLE_TEXT", textToShow);

			byte[] qrBytes = ConvertBitMatrixToByteArray(QRCodeGenerator.GenerateQrCodeBits(qrCodeString));

			intent.PutExtra("QR_CODE", qrBytes);

			intent.PutExtra("CARD_ID", payWithPointsCard.Id);
			intent.PutExtra("VALIDATION_TYPE", 4);

			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.PayWithPointsCardValidationScreen;

			if ((Context is CardActivity) || (Context is SumInputActivity))
			{
				((Activity) Context).Finish();
			}
		}

		public void ShowPresentScreen(Present present) 
		{
			ShowCouponScreen(present.Id, 0);
			CurrentScreenType = ApplicationScreenType.PresentScreen;
		}

		/// <summary>
		/// Opens the present validation screen with VALIDATION_TYPE 3. The QR image, the optional
		/// digital code and the flag saying whether to show the QR are all decided by the caller.
		/// </summary>
		public void ShowPresentValidationScreen(Present present, string textToShowOnValidationScreen, string qrCodeString, bool needToShowQRCode, string digitalValidationCode) 
		{
			Intent intent = new Intent(Context, typeof(CardValidationActivity));

			intent.PutExtra("VALIDATION_SCREEN_TITLE_TEXT", textToShowOnValidationScreen);
			intent.PutExtra("VALIDATION_SCREEN_MAIN_TEXT", present.ShortDescription);

            byte[] qrBytes;
            // An empty or null QR string skips rendering and sends a one-byte array instead, so
            // the QR_CODE extra is still present for the validation screen to read.
            if (String.IsNullOrEmpty(qrCodeString))
            {
                qrBytes = new byte[1];
            }
            else
            {
                qrBytes = ConvertBitMatrixToByteArray(QRCodeGenerator.GenerateQrCodeBits(qrCodeString));
            }

			intent.PutExtra("QR_CODE", qrBytes);

			intent.PutExtra("CARD_ID", present.Id);
			intent.PutExtra("VALIDATION_TYPE", 3);

			intent.PutExtra("NEED_TO_SHOW_QRCODE", needToShowQRCode);
			// Started for a result with ShowCouponScreenRequestCode, unlike the other validation
			// screens, so the calling activity gets control back when validation ends.
			intent.PutExtra("DIGITAL_VALIDATION_CODE", digitalValidationCode);

			((Activity) Context).StartActivityForResult(intent, ShowCouponScreenRequestCode);

			CurrentScreenType = ApplicationScreenType.PresentValidationScreen;

			// Only the sum input screen is finished here. A CardActivity caller stays on the stack
			// and gets the IsCardFromMenu call below.
			if (Context is SumInputActivity)
			{
				((Activity) Context).Finish();
			}

			if (Context is CardActivity)
			{
				present.IsCardFromMenu();
			}
		}

		public void ShowOfferScreen(Offer offer) 
		{
			ShowCouponScreen(offer.Id, 1);
			CurrentScreenType = ApplicationScreenType.OfferScreen;
		}
		
		public void OpenUrlInFullBrowser(string url)
		{
			OpenUrl(url);
		}

		/// <summary>
		/// Renders a QR BitMatrix to PNG bytes: set cells become black pixels and clear cells
		/// white, one pixel per cell.
		/// </summary>
		public static byte[] ConvertBitMatrixToByteArray(BitMatrix bitMatrix) 
		{
			int bitmapWidth = bitMatrix.Width;
			int bitmapHeight = bitMatrix.Height;

			Bitmap bitmap = Bitmap.CreateBitmap(bitmapWidth, bitmapHeight, Bitmap.Config.Rgb565);

			// Row-major pixel buffer. Cell (x, y) sits at y * width + x; with width 3, cell (1, 2)
			// lands at index 7.
			int[] pixels = new int[bitmapHeight * bitmapWidth];
			
			for (int x = 0; x < bitmapWidth; x++) {
				for (int y = 0; y < bitmapHeight; y++) {
					if (bitMatrix[x, y]) {
						pixels[y * bitmapWidth + x] = 0x000000;
					} else {
						pixels[y * bitmapWidth + x] = 0xffffff;
					}
				}
			}

			// Copies the whole buffer in one call. Stride equals the width because each row is
			// stored without padding.
			bitmap.SetPixels(pixels, 0, bitmapWidth, 0, 0, bitmapWidth, bitmapHeight);

			MemoryStream stream = new MemoryStream();

			// PNG is lossless, so the quality argument 0 does not degrade the black and white
			// modules.
			bitmap.Compress(Bitmap.CompressFormat.Png, 0, stream);

			return stream.ToArray();
		}

		/// <summary>
		/// Shared launcher for CardActivity; couponType tells the activity which kind of card it is
		/// showing: 0 present, 1 offer, 4 pay with points, 5 pay by SMS. Context must be an
		/// Activity for StartActivityForResult.
		/// </summary>
		void ShowCouponScreen(int couponID, int couponType) 
		{
			Intent intent = new Intent(Context, typeof(CardActivity));
			
			intent.PutExtra("CARD_ID", couponID);
			intent.PutExtra("COUPON_TYPE", couponType);
			
			((Activity) Context).StartActivityForResult(intent, ShowCouponScreenRequestCode);
		}

		/// <summary>
		/// Opens the dialer with the number filled in (ACTION_DIAL does not place the call). An
		/// empty number is logged and ignored. Devices with no dialer get a "function unavailable"
		/// message instead of a crash.
		/// </summary>
		public void MakeCall(string phone) 
		{
			try 
			{
				if (String.IsNullOrEmpty(phone))
				{
					LpLogger.LOG_W("Empty phone number");
					return;
				}
				
				Intent callIntent = new Intent(Intent.ActionDial);
				callIntent.SetData(Uri.Parse("tel:" + phone));
				Context.StartActivity(callIntent);

			} catch (ActivityNotFoundException) 
			{
				LpLogger.LOG_W("This device : " + Build.Model + Build.VERSION.Codename + " - doesn't support making calls!");

				ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
			}
		}

		/// <summary>
		/// Routes through the backend's frontend instance, so the tech-support number goes through
		/// the same empty check and error handling as any other call.
		/// </summary>
		public static void MakeCallToTechSupport()
		{
			string phoneNumber = LpBackend.Instance.TechSupportPhoneToCall;
			LpBackend.Instance.Frontend.MakeCall(phoneNumber);
		}
	
		public void OpenUrl(string url, bool openInFullBrowser, bool isSecured = false) 
		{
			if (((url.Replace("http://", "")) == "") || ((url.Replace("https://", "")) == ""))
			{
				LpLogger.LOG_W("Empty coupon url");
				return;
			}

			if (openInFullBrowser) 
			{
				OpenUrlInFullBrowser(url);
				return;
			}
			
			OpenUrlInWebView(url, isSecured);
		}

		public void ShowInviteFriendScreen(InviteFriendCard inviteFriendCoupon) 
		{
			Intent intent = new Intent(Context, typeof(InviteFriendDescriptionActivity));

			intent.PutExtra("CARD_ID", inviteFriendCoupon.Id);
		
			Context.StartActivity(intent);
		}
	
		/// <summary>
		/// Shows the web-view dialog for the VkLike action using the card's links, success message
		/// and id.
		/// </summary>
		public void ShowFollowGroupVkontakteScreen(FollowGroupVkontakteCard followGroupVkontakte) 
		{
			DialogFragment dialogFragment = WebViewDialogFragment.NewInstance(WebViewDialogFragment.ActionType.VkLike, followGroupVkontakte.FullLink, followGroupVkontakte.SuccessMessage, followGroupVkontakte.Link, followGroupVkontakte.Id);

			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing)) 
			{
				// The dialog is added only while a FragmentActivity is alive; otherwise it is
				// silently dropped, but CurrentScreenType is still updated below. Tag "50" is
				// shared by every web-view dialog in this class.
				dialogFragment.Show(fragmentActivity.SupportFragmentManager, 50.ToString());
			}

			CurrentScreenType = ApplicationScreenType.FollowGroupVkontakteScreen;
		}

		/// <summary>
		/// Sets the screen type before anything else, runs the Facebook helper's OK-button
		/// callback, and then shows the Facebook like dialog.
		/// </summary>
		public void ShowFollowGroupFacebookScreen(FollowGroupFacebookCard followGroupFacebook) 
		{
			CurrentScreenType = ApplicationScreenType.FollowGroupFacebookScreen;

			SocialHelper socialHelper = new SocialHelper(SocialNetworkType.Facebook);
			socialHelper.CallbackToOkButton();

			ShowFollowGroupFacebookWebpageScreen(followGroupFacebook);
		}

		public void ShowLikeFacebookScreen(FollowGroupFacebookCard followGroupFacebook) 
		{
			Intent intent = new Intent(Context, typeof(LikeFacebookActivity));

			intent.PutExtra("CARD_ID", followGroupFacebook.Id); 

			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.LikeFacebookScreen;
		}
	
		public void ShowFollowInstagramScreen(FollowInstagramCard followInstagramCard)
		{
			DialogFragment dialogFragment = WebViewDialogFragment.NewInstance(WebViewDialogFragment.ActionType.FollowInstagram, followInstagramCard.FullLink, followInstagramCard.SuccessMessage, followInstagramCard.PageId, followInstagramCard.Id);
			
			FragmentActivity fragmentActivity = Context as FragmentActivity;

			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing))
			{
				dialogFragment.Show(fragmentActivity.SupportFragmentManager, 50.ToString());
			}

			CurrentScreenType = ApplicationScreenType.FollowInstagramScreen;
		}

		/// <summary>
		/// Static helper for the Facebook like flow; it passes the group id where the other follow
		/// dialogs pass their own link or page id.
		/// </summary>
		static void ShowFollowGroupFacebookWebpageScreen(FollowGroupFacebookCard followGroupFacebook)
		{
			DialogFragment dialogFragment = WebViewDialogFragment.NewInstance(WebViewDialogFragment.ActionType.FbLike, followGroupFacebook.FullLink, followGroupFacebook.SuccessMessage, followGroupFacebook.GroupId, followGroupFacebook.Id);
			
			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing))
			{
				dialogFragment.Show(fragmentActivity.SupportFragmentManager, 50.ToString());
			}
		}
		
		/// <summary>
		/// Uses the shorter NewInstance overload, with only the review link and card id.
		/// </summary>
		public void ShowFollowTripadvisorScreen(AddReviewTripadvisorCard leaveReviewTripadvisor) 
		{
			DialogFragment dialogFragment = WebViewDialogFragment.NewInstance(WebViewDialogFragment.ActionType.TripAdvPost, leaveReviewTripadvisor.Link, leaveReviewTripadvisor.Id);
			
			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing)) 
			{
				dialogFragment.Show(fragmentActivity.SupportFragmentManager, 50.ToString());
			}
			
			CurrentScreenType = ApplicationScreenType.FollowTripadvisorScreen;
		}

		/// <summary>
		/// MakeCallCard and OpenUrlCard share MultiBrandListActivity; MULTIBRAND_TYPE 1 and 2 tell
		/// them apart.
		/// </summary>
		public void ShowMakeCallCardScreen(MakeCallCard makeCall) 
		{
			Intent intent = new Intent(Context, typeof (MultiBrandListActivity));
			intent.PutExtra("MULTIBRAND_TYPE", 1);
			intent.PutExtra("CARD_ID", makeCall.Id);
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.MakeCallCardScreen;
		}

		public void ShowOpenUrlCardScreen(OpenUrlCard openUrl) 
		{
			Intent intent = new Intent(Context, typeof (MultiBrandListActivity));
			intent.PutExtra("MULTIBRAND_TYPE", 2);
			intent.PutExtra("CARD_ID", openUrl.Id);
			Context.StartActivity(intent);
			
			CurrentScreenType = ApplicationScreenType.OpenUrlCardScreen;
		}

		public void ShowPosOnMapCardScreen(PosOnMapCard posOnMap) 
		{
			//Без этой проверки приложение крашится на телефонах и планшетах со старыми (и не очень) версиями анроида: 
			//вылетает ошибка Fatal signal 11 (SIGSEGV) из OpenGL нативной библиотеки
			
			if (posOnMap == null || posOnMap.Outlets.Count < 1)
            {
                // A null card or an empty outlet list is logged and no map is opened.
                LpLogger.LOG_E("No outlets to show on map!");
                return;
            }

            // The GL version check below guards against the native OpenGL crash described above.
            // ReqGlEsVersion keeps the major version in the upper 16 bits, so 0x00020000 is
            // version 2.0.
            ActivityManager activityManager = (ActivityManager)(Context).GetSystemService(Context.ActivityService);

			if (activityManager.DeviceConfigurationInfo.ReqGlEsVersion < 0x00020000)
            {
                LpLogger.LOG_W("Device doesn't support OpenGL v2, so can't show maps!");

                return;
            }
			
			try {
				// When Play Services are missing but the user can resolve the problem, Arg1 114
				// with the status code goes to the activity's handler so it can offer the
				// resolution. Other failures show a "function unavailable" message. Either way the
				// map is not opened.
				int status = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Context);
				
				if (status != ConnectionResult.Success) {
					if (GoogleApiAvailability.Instance.IsUserResolvableError(status)) 
					{
                        Message message = new Message();

                        message.Arg1 = 114;
                        message.Arg2 = status;

						((BaseActivity)Context).Handler.SendMessage(message);
						
						LpLogger.LOG_W("Google Maps lib in app is not available cause of \"user recoverable\" error with GooglePlayServices (status code = " + status + ")");
					} else 
					{
						ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
						LpLogger.LOG_W("Google Maps lib in app is not available cause of unknown error with GooglePlayServices (status code = " + status + ")");
					}

					return;
			    }
			} catch (System.Exception e) {
				// If the availability check itself throws, the error is only logged and execution
				// falls through to open the map screen.
				LpLogger.LOG_E("Error while checking availability of Google Play Services", e);
			}

			Intent intent = new Intent(Context, typeof (MapWithMarkersActivity));
			intent.PutExtra("CARD_ID", posOnMap.Id);
		
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.PosOnMapCardScreen;
		}

		public void ShowPosOnMapNavigationScreen(Outlet outlet)
		{
		}

		/// <summary>
		/// Each delivery screen launch below passes only an id, or nothing at all; the target
		/// activity reloads its data from that.
		/// </summary>
		public void ShowDeliveryOrMenuScreen() 
		{
			Intent intent = new Intent(Context, typeof (DeliveryMenuActivity));
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.DeliveryOrMenuScreen;
		}

		public void ShowDeliveryCategoryScreen(MenuCategory category) 
		{
			Intent intent = new Intent(Context, typeof(CategoryActivity));
			intent.PutExtra("DELIVERY_CATEGORY_ID", category.Id);
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.DeliveryCategoryScreen;
		}

		public void ShowDeliveryItemScreen(MenuCard menuItem) 
		{
			Intent intent = new Intent(Context, typeof(ItemActivity));
			intent.PutExtra("DELIVERY_MENU_ITEM_ID", menuItem.Id);
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.DeliveryMenuItemScreen;
		}

		public void ShowDeliveryCartScreen() 
		{
			Intent intent = new Intent(Context, typeof(CartActivity));
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.DeliveryCartScreen;
		}

		public void ShowSlideshowScreen()
		{
			Intent intent = new Intent(Context, typeof(SlideshowActivity));

			if (Context is StartActivity) {
				intent.AddFlags(ActivityFlags.NoUserAction);
			}

			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.SlideshowScreen;
		}

		/// <summary>
		/// FormActivity serves several forms. APPLICATION_SCREEN_TYPE 26 selects the form card, 2
		/// the personal info form and 23 the delivery order form.
		/// </summary>
		public void ShowFormCardScreen(FormCard card) 
		{
			Intent intent = new Intent(Context, typeof (FormActivity));
			intent.PutExtra("APPLICATION_SCREEN_TYPE", 26);
			intent.PutExtra("CARD_ID", card.Id);
		
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.FormCardScreen;
		}

		/// <summary>
		/// Returns without effect when CanShowDialogNow fails, so no dialog is attached to a
		/// finishing activity or one that refuses dialogs.
		/// </summary>
		public void ShowRestoreAccountScreen(Question question, string text, bool notRememeberButtonShowsTechsupportScreen = false)
		{
			if (!LpBackend.Instance.Frontend.CanShowDialogNow())
			{
				return;
			}

			DialogFragment newFragment = RestorePointsInputFragment.NewInstance(RestorePointsInputFragment.FragmentType.RestoreAccountEnterField, text, question, notRememeberButtonShowsTechsupportScreen);
		
			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing)) 
			{
				FragmentTransaction transcation = fragmentActivity.SupportFragmentManager.BeginTransaction();
				transcation.Add(newFragment, 34.ToString());
				// CommitAllowingStateLoss lets the transaction run even after the activity has
				// saved its state, where a plain Commit would throw. The cost is that the dialog
				// can be lost if the activity is then recreated.
				transcation.CommitAllowingStateLoss();
			}
		}

		/// <summary>
		/// Unlike ShowRestoreAccountScreen, this method skips the CanShowDialogNow check and relies
		/// only on the FragmentActivity and IsFinishing test.
		/// </summary>
		public void ShowRestoreAccountTechsupportScreen(string text)
		{
			DialogFragment newFragment = RestorePointsInputFragment.NewInstance(RestorePointsInputFragment.FragmentType.RestoreAccountTechsupport, text, null, false);
		
			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing)) 
			{
				FragmentTransaction transcation = fragmentActivity.SupportFragmentManager.BeginTransaction();
				transcation.Add(newFragment, 34.ToString());
				transcation.CommitAllowingStateLoss();
			}
		}
		
		/// <summary>
		/// Shows a long toast. The two validation hint texts are matched by string equality and
		/// moved to the top centre, 20 pixels down, so they do not cover the content lower on the
		/// validation screens.
		/// </summary>
		public void ShowPopup(string text)
		{
			Toast toast = Toast.MakeText(Context, text, ToastLength.Long);
			toast.Duration = ToastLength.Long;

			if ((text == I18N.BC_VALIDATION_HINT) || (text ==  I18N.PRESENT_VALIDATION_HINT)) 
			{
				toast.SetGravity(GravityFlags.Top | GravityFlags.CenterHorizontal, 0, 20);
			}
			
			toast.Show();
		}

		public static void OpenUrl(string url) 
		{
			if (url == null) 
			{
				LpLogger.LOG_E("Trying to open url with null reference");
				return;
			}

			if (!url.StartsWith("http://") && !url.StartsWith("https://") && !url.StartsWith("market://")) 
			{
				url = "http://" + url;
			} 

			Intent intent = new Intent(Intent.ActionView, Uri.Parse(url));
			// The BROWSABLE category limits the match to activities that accept links from a
			// browser.
			intent.AddCategory(Intent.CategoryBrowsable);
			
			Context.StartActivity(intent); 
		}

		/// <summary>
		/// Shows the URL inside the app's web-view dialog, with an empty success message and the
		/// isSecured flag passed through.
		/// </summary>
		public static void OpenUrlInWebView(string url, bool isSecured) 
		{
			DialogFragment dialogFragment = WebViewDialogFragment.NewInstance(WebViewDialogFragment.ActionType.ShowUrl, url, "", isSecured);
			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing))
			{
				dialogFragment.Show(fragmentActivity.SupportFragmentManager, 50.ToString());
			}
		}

		/// <summary>
		/// Tells the backend the application is closing before relaunching StartActivity with the
		/// exit flag. ExitApplication sends the same intent without the backend call.
		/// </summary>
		public static void Exit()
		{
			LpBackend.Instance.OnApplicationClosed();

			Intent intent = new Intent(Context, typeof (StartActivity));
			intent.PutExtra("FLAG_EXIT_APPLICATION", true);
			intent.AddFlags(ActivityFlags.ClearTop);
			
			Context.StartActivity(intent); 
		}

		/// <summary>
		/// Decodes an image into a view only when the heap seems to have room. It returns false on
		/// low memory, a failed decode or any exception, and true once the bitmap is set. With
		/// setAsBackground false, imageView must be an ImageView.
		/// </summary>
		public static bool LoadImageWithMemCheck(View imageView, LPImage lpImage, bool setAsBackground = false)
		{
			// Free heap is the maximum heap minus the memory currently in use (total minus free),
			// all taken from the Java runtime.
			long maxMemory = Java.Lang.Runtime.GetRuntime().MaxMemory();
			long usedMemory = Java.Lang.Runtime.GetRuntime().TotalMemory() - Java.Lang.Runtime.GetRuntime().FreeMemory();

			// Estimate is 4 bytes per pixel plus a 4 MiB margin. For 1000×800 that is 3,200,000 +
			// 4,194,304 = 7,394,304 bytes.
			double estimatedMemoryUsage = lpImage.Size.Width * lpImage.Size.Height * 4 + 4194304;

			if (maxMemory - usedMemory < estimatedMemoryUsage)
			{
				LpLogger.LOG_W("Don't have enough memory to display image. Currently using " + usedMemory + "b of maximum " + maxMemory + "b.");
				return false;
			}

			try
			{
				byte[] imageBytes = lpImage.Image;
				// DecodeByteArray returns null, rather than throwing, for bytes it cannot decode;
				// that case is handled next.
				Bitmap bitmap =  BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
				
				if (bitmap == null)
				{
					LpLogger.LOG_E("Got null bitmap after decoding byte array");
					return false;
				}

				if (setAsBackground) 
				{
					imageView.SetBackgroundDrawable(new BitmapDrawable(bitmap));
				}
				else
				{
					((ImageView)imageView).SetImageBitmap(bitmap);
				}

				return true;
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Error while creating image. Heap " + maxMemory + "/" + usedMemory + " (max/used) bytes. " + e);
			}

			return false;
		}

		/// <summary>
		/// Downloads the page synchronously, blocking the calling thread until it completes.
		/// Network errors propagate to the caller, and the bytes are decoded with the platform
		/// default encoding.
		/// </summary>
		public static string GetPageContentByUrl(string urlString)
		{
			System.Net.WebClient client = new System.Net.WebClient();

			byte[] data = client.DownloadData(urlString);

			return Encoding.Default.GetString(data);
		}

		public static void ShowConnectionSettingsScreen()
		{
			Context.StartActivity(new Intent(Android.Provider.Settings.ActionWirelessSettings));
		}
		
		/// <summary>
		/// Renders a view into a new ARGB bitmap: the background first, if there is one, and then
		/// the view itself. The view must already be laid out, because CreateBitmap rejects a zero
		/// width or height.
		/// </summary>
		public static Bitmap GetShotImageOfView(View view) 
		{
			Bitmap bitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
			
			Canvas canvasOfView = new Canvas(bitmap);
			Drawable backgroundDrawable = view.Background;

			if (backgroundDrawable != null) 
			{
				backgroundDrawable.Draw(canvasOfView);
			} 
			else 
			{
				canvasOfView.DrawColor(Color.Transparent);
			}

			view.Draw(canvasOfView);

			return bitmap;
		}

		/// <summary>
		/// Converts dp to pixels using the current context's display density. At density 2.0, 16 dp
		/// becomes 32 pixels, and the fraction is truncated by the int cast.
		/// </summary>
		public static int DpToPixels(int sizeInDp) 
		{
			return (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, sizeInDp, Context.Resources.DisplayMetrics);
		}

		public static Bitmap LoadBitmap(byte[] imageBytes, int type) 
		{
			return null;
		}

		public static void DumpMemory() 
		{
			Log.Debug("[DBG]", Java.Lang.Runtime.GetRuntime().TotalMemory() - Java.Lang.Runtime.GetRuntime().FreeMemory() + " : " + Java.Lang.Runtime.GetRuntime().TotalMemory() + " & " + Java.Lang.Runtime.GetRuntime().MaxMemory());
		}
		
		/// <summary>
		/// Each factory below returns a fragment that implements the message interface the backend
		/// asks for. Most pass -3 as the type together with the message id, and the fragment looks
		/// up the message content by that id.
		/// </summary>
		public IMessageWithPoints CreatePointsOnlyMessage(BackendLibrary.Backend.Utils.Messages.Message serverMessage)
		{
			return SuperPointsDialogFragment.NewInstance(serverMessage.Id);
		}

		public IMessageWithTextField CreateMessageWithTextField(BackendLibrary.Backend.Utils.Messages.Message message)
		{
			return StyledDialogFragment.NewInstance(-3, message.Id);
		}

		public IMessageSelectAnswer CreateMessageWithSelection(BackendLibrary.Backend.Utils.Messages.Message message) 
		{
			return StyledDialogFragment.NewInstance(-3, message.Id);
		}

		public IMessageWithCheckBox CreateMessageWithCheckBox(BackendLibrary.Backend.Utils.Messages.Message message) 
		{
			return StyledDialogFragment.NewInstance(-3, message.Id);
		}
		
		public IMessageWithStarsAndTextField CreateFeedbackMessage(BackendLibrary.Backend.Utils.Messages.Message message)
		{
			return FeedbackMainFragment.NewInstance(-3, message.Id);
		}

		/// <summary>
		/// Picks a specialised fragment for three logic types: the CVV hint, choosing a paying
		/// card, and phone not found during external registration. Every other plain message gets
		/// the generic styled dialog.
		/// </summary>
		public IPlainMessage CreatePlainTextMessage(BackendLibrary.Backend.Utils.Messages.Message message) 
		{
			if (message.LogicType == MessageLogicType.CVVHint)
			{
				return CVVHintFragment.NewInstance(-3, message.Id);
			}
			
			if (message.LogicType == MessageLogicType.OneCardForPayment)
			{
				return ChoosePayingCardFragment.NewInstance(-3, message.Id);
			}
			
			if (message.LogicType == MessageLogicType.ExternalRegistrationPhoneNotFound)
			{
				return ExternalRegistrationPhoneNotFoundFragment.NewInstance(-3, message.Id);
			}

			return StyledDialogFragment.NewInstance(-3, message.Id);
		}
		
		public IMessageWithPoints CreatePointsWithTextMessage(BackendLibrary.Backend.Utils.Messages.Message serverMessage) 
		{
			return SuperPointsDialogFragment.NewInstance(serverMessage.Id);
		}

		public ISmartSelectCityMessage CreateSmartSelectDistrictMessage(ApplicationMessage message)
		{
			return SmartSelectCityDialogFragment.NewInstance(-3, message.Id);
		}

		public void ShowGiftCertificateImagesScreen()
		{
			Intent intent = new Intent(Context, typeof(GiftCertificateActivity));
			intent.PutExtra("SCREEN_TYPE", 0);

			Context.StartActivity(intent); 

			CurrentScreenType = ApplicationScreenType.GiftCertificateImagesScreen;
		}

		/// <summary>
		/// The gift-certificate activity reads SCREEN_TYPE (0 images, 1 item, 2 form) and a nested
		/// bundle of parameters under GIFT_CERTIFICATE_PARAMS.
		/// </summary>
		public void ShowGiftCertificateItemScreen(GiftCertificateImage certificateImage)
		{
			Intent intent = new Intent(Context, typeof(GiftCertificateActivity));
			intent.PutExtra("SCREEN_TYPE", 1);
		
			Bundle bundle = new Bundle();
			bundle.PutInt("ITEM_ID", certificateImage.Id);

			intent.PutExtra("GIFT_CERTIFICATE_PARAMS", bundle);
			
			Context.StartActivity(intent); 

			CurrentScreenType = ApplicationScreenType.GiftCertificateItemScreen;
		}

		public void ShowGiftCertificateFormScreen(GiftCertificateItem giftCertificateItem, GiftCertificateImage certificateImage, string email)
		{
			Intent intent = new Intent(Context, typeof(GiftCertificateActivity));
			intent.PutExtra("SCREEN_TYPE", 2);
			
			Bundle bundle = new Bundle();
			bundle.PutInt("ITEM_ID", giftCertificateItem.Id);
			bundle.PutString("EMAIL", email);

			intent.PutExtra("GIFT_CERTIFICATE_PARAMS", bundle);
			
			Context.StartActivity(intent); 

			CurrentScreenType = ApplicationScreenType.GiftCertificateFormScreen;
		}

		/// <summary>
		/// Posts Arg1 110, the same code as UpdateMenuItemBigImage, with the certificate image id
		/// in Arg2.
		/// </summary>
		public void UpdateGiftCertificateImage(GiftCertificateImage giftCertificate)
		{
			Message message = new Message();
			message.Arg1 = 110;
			message.Arg2 = giftCertificate.Id;

			((BaseActivity)Context).Handler.SendMessage(message);
		}

		public void ShowBankCardsListScreen()
		{
			Intent intent = new Intent(Context, typeof(BankCardListActivity));
			Context.StartActivity(intent); 

			CurrentScreenType = ApplicationScreenType.BankCardsListScreen;
		}

		public void OnIncorrectEmailOnGiftCertificateFormScreen()
		{
		}

		public void ShowPaymentLoadingIndicator()
		{
			ShowLoadingIndicator(I18N.WAITING_FOR_BANK_RESPONSE_PLEASE_WAIT);
		}

		public void HidePaymentLoadingIndicator()
		{
			HideLoadingIndicator();
		}

		/// <summary>
		/// Hands raw HTML, an optional URL and the remember-card flag to
		/// PaymentProcessingWebActivity; this method neither checks nor changes them.
		/// </summary>
		public void OpenPaymentProcessingWebPage(string html, bool needToRememberCard, string url = null) {
			Intent intent = new Intent(Context, typeof (PaymentProcessingWebActivity));
			intent.PutExtra("PAGE_CONTENT", html);
			intent.PutExtra("NEED_TO_REMEMBER_CARD", needToRememberCard);
			intent.PutExtra("PAGE_URL", url);
			
			Context.StartActivity(intent);
		}	

		public void UpdateBankCardsListScreen()
		{
			Message message = new Message();

			message.Arg1 = 102;

			((BaseActivity)Context).Handler.SendMessage(message);
		}

		/// <summary>
		/// Starts or updates geofencing only when Play Services report Success; otherwise it logs a
		/// warning. Any exception is logged and swallowed, so callers never see a failure here.
		/// </summary>
		public void UpdateGeofenceZones()
		{
			try
			{
				if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Context) == ConnectionResult.Success) 
				{
					LpApplication.UpdateGeofenceZonesAndInitGeofencing();
				}
				else 
				{
					LpLogger.LOG_W("Can't init or update geofence zones, because Google Play Services are not available.");
				}
			}
			catch (System.Exception e)
			{
				LpLogger.LOG_E("Exception in Geofence init", e);
			}
		}
		
		/// <summary>
		/// Arg1 116 is shared with ShowLoyaltyCardQrCode. Arg2 chooses the view, 1 for the digital
		/// code and 2 for the QR code, and only this method sets Obj, to the code string.
		/// </summary>
		public void ShowDigitalLoyaltyCardCode(string code)
		{
			Message message = new Message();
			message.Arg1 = 116;
			message.Arg2 = 1;
			message.Obj = code;
			
			((BaseActivity)Context).Handler.SendMessage(message);
		}
		
		public void ShowLoyaltyCardQrCode()
		{
			Message message = new Message();
			message.Arg1 = 116;
			message.Arg2 = 2;

			((BaseActivity)Context).Handler.SendMessage(message);
		}

		/// <summary>
		/// Same StartActivity relaunch as ExitApplication, with the restart flag instead of the
		/// exit flag.
		/// </summary>
		public void RestartApplication()
		{
			Intent intent = new Intent(Context, typeof (StartActivity));
			intent.PutExtra ("FLAG_RESTART_APPLICATION", true);
			intent.AddFlags(ActivityFlags.ClearTop);

			Context.StartActivity(intent);
		}

		public void ExitApplication()
		{
			Intent intent = new Intent(Context, typeof(StartActivity));

			intent.PutExtra ("FLAG_EXIT_APPLICATION", true);
			intent.AddFlags(ActivityFlags.ClearTop);

			Context.StartActivity(intent);
		}

		/// <summary>
		/// Opens the system settings through StartActivityForResult with request code 0; Context
		/// must be an Activity.
		/// </summary>
		public void OpenCheckConnectionSettings()
		{
			((Activity)Context).StartActivityForResult(new Intent(Android.Provider.Settings.ActionSettings), 0);
		}
	
		/// <summary>
		/// Returns the static CurrentScreenType, or ApplicationScreenType.Default if reading it
		/// throws.
		/// </summary>
		public ApplicationScreenType GetCurrentScreenType() 
		{
			try 
			{
				ApplicationScreenType screenType = CurrentScreenType;
				return screenType;
			} 
			catch 
			{
				return ApplicationScreenType.Default;
			}
		}

		public void ShowLoadingIndicatorOnSocialNetworkButton(SocialNetworkType type)
		{
			ShowLoadingIndicator(I18N.PLEASE_WAIT);
		}

		public void HideLoadingIndicatorOnSocialNetworkButtons()
		{
			HideLoadingIndicator();
		}

		public void ShowPayBySmsCardScreen(PayBySmsCard payBySmsCard)
		{
			ShowCouponScreen(payBySmsCard.Id, 5);
			CurrentScreenType = ApplicationScreenType.PayBySmsCardScreen;
		}

		/// <summary>
		/// Opens an SMS app addressed to phoneNumber, with the body prefilled through the
		/// "sms_body" extra. Devices without an SMS app get the "function unavailable" message.
		/// </summary>
		public void OpenSendSmsMessageScreen(string smsText, string phoneNumber) 
		{
			try {
				Intent intent = new Intent(Intent.ActionView, Uri.Parse("sms:" + phoneNumber));
				intent.PutExtra ("sms_body", smsText);
				Context.StartActivity(intent);
			} catch (ActivityNotFoundException e) 
			{
				LpLogger.LOG_W("This device : " + Build.Model + Build.VERSION.Codename + " - doesn't support sending sms!", e);

				ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE);
			}
		}
	
		/// <summary>
		/// Renders the invite card's QR link into PNG bytes and shows it with localized texts; the
		/// main text is uppercased.
		/// </summary>
		public void ShowInviteFriendQRCodeScreen(InviteFriendCard card) 
		{
			Intent intent = new Intent(Context, typeof (ShowQrCodeActivity));
			intent.PutExtra("VALIDATION_SCREEN_TITLE_TEXT", I18N.INVITE_FRIEND_QRCODE_ENTER_PROMOCODE_AT_LAUNCH);
			intent.PutExtra("VALIDATION_SCREEN_MAIN_TEXT", I18N.INVITE_FRIEND_QRCODE_PROMOCODE.ToUpper());
			byte[] qrBytes = ConvertBitMatrixToByteArray(QRCodeGenerator.GenerateQrCodeBits(card.QrCodeLink));
			intent.PutExtra("QR_CODE", qrBytes);
			
			Context.StartActivity(intent);
		}

		public bool IsNativeAppExist(SocialNetworkType type)
		{
			SocialHelper socialHelper = new SocialHelper(type);
			return socialHelper.IsNativeApplicationExist();
		}

		/// <summary>
		/// Maps each supported network to the web-view post action. Any other type keeps
		/// ActionFinished.
		/// </summary>
		public void SocialNetworkLogin(SocialNetworkType type, InviteFriendCard card) 
		{
			WebViewDialogFragment.ActionType actionType = WebViewDialogFragment.ActionType.ActionFinished;

			switch (type)
			{
				case SocialNetworkType.Facebook:
					actionType = WebViewDialogFragment.ActionType.FbPost;
					break;
				case SocialNetworkType.Vkontakte:
					actionType = WebViewDialogFragment.ActionType.VkPost;
					break;
				case SocialNetworkType.Twitter:
					actionType = WebViewDialogFragment.ActionType.TwPost;
					break;
				case SocialNetworkType.Odnoklassniki:
					actionType = WebViewDialogFragment.ActionType.OkPost;
					break;
			}

			// The helper is always made for Facebook, because it is only consulted when type is
			// Facebook; the && evaluates the type test first.
			SocialHelper socialHelper = new SocialHelper(SocialNetworkType.Facebook);

			// Facebook with its native app installed, on a BaseActivity, logs in through the app.
			// Every other case falls back to the web-view dialog.
			if (type == SocialNetworkType.Facebook && socialHelper.IsNativeApplicationExist() && Context is BaseActivity)
			{
				((BaseActivity)Context).FacebookLoginWithApp();
			}
			else
			{
				DialogFragment dialogFragment = WebViewDialogFragment.NewInstance(actionType, card);

				FragmentActivity fragmentActivity = Context as FragmentActivity;

				if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing))
				{
					dialogFragment.Show(fragmentActivity.SupportFragmentManager, 50.ToString());
				}
			}
		}

		/// <summary>
		/// Shows the styled post dialog for the network, with type 9, 10, 11 or 12 and the card id.
		/// Unlisted network types show nothing.
		/// </summary>
		public void ShowInviteFriendPostMessage(SocialNetworkType type, InviteFriendCard card)
		{
			switch (type)
			{
				case SocialNetworkType.Facebook:
					StyledDialogFragment.NewInstance(10, card.Id).ShowMessage();
					break;
				case SocialNetworkType.Vkontakte:
					StyledDialogFragment.NewInstance(9, card.Id).ShowMessage();
					break;
				case SocialNetworkType.Odnoklassniki:
					StyledDialogFragment.NewInstance(12, card.Id).ShowMessage();
					break;
				case SocialNetworkType.Twitter:
					StyledDialogFragment.NewInstance(11, card.Id).ShowMessage();
					break;
			}
		}

		/// <summary>
		/// Posts the card's wall text for that network, plus its link, through the network's native
		/// app.
		/// </summary>
		public void ShowNativePostMessage(SocialNetworkType type, InviteFriendCard card)
		{
			SocialHelper socialHelper = new SocialHelper(type);

			string messageText = card.GetWallText(type);

			socialHelper.PostMessageWithNativeApp(new SocialMessage(messageText, card.LpLink));
		}
		
		public void ShowDeliveryCartPanel()
		{
			if (Context is BaseDelivery) {
				((BaseDelivery) Context).ShowCartBar();
			}
		}

		public void HideDeliveryCartPanel()
		{
			if (Context is BaseDelivery) {
				((BaseDelivery) Context).HideCartBar();
			}
		}
		
		/// <summary>
		/// Only APPLICATION_SCREEN_TYPE 23 travels in the intent; questions and text are not added
		/// to it.
		/// </summary>
		public void ShowDeliveryOrderFormScreen(List<Question> questions, string text) {
			Intent intent = new Intent(Context, typeof (FormActivity));
			intent.PutExtra("APPLICATION_SCREEN_TYPE", 23);
		
			Context.StartActivity(intent);
			CurrentScreenType = ApplicationScreenType.DeliveryFormScreen;
		}

		public void ShowDeliveryAddToCartControl()
		{
			if (Context is BaseDelivery) {
				((BaseDelivery) Context).ShowDeliveryAddToCartControl();
			}
		}
		
		public void ShowDeliveryAddRemoveControl()
		{
			if (Context is BaseDelivery) {
				((BaseDelivery) Context).ShowDeliveryAddRemoveControl();
			}
		}

		/// <summary>
		/// Same construction as the other CardValidationActivity launches, with VALIDATION_TYPE 5
		/// and an empty main text. CurrentScreenType is not changed.
		/// </summary>
		public void ShowQRCodeCardValidationScreen(string textToShowOnValidationScreen, string qrString, ShowQRCodeCard showQrCodeCard) 
		{
			Intent intent = new Intent(Context, typeof(CardValidationActivity));

			intent.PutExtra("VALIDATION_SCREEN_TITLE_TEXT", textToShowOnValidationScreen);
			intent.PutExtra("VALIDATION_SCREEN_MAIN_TEXT", "");

			byte[] qrBytes = ConvertBitMatrixToByteArray(QRCodeGenerator.GenerateQrCodeBits(qrString));

			intent.PutExtra("QR_CODE", qrBytes);

			intent.PutExtra("CARD_ID", showQrCodeCard.Id);
			intent.PutExtra("VALIDATION_TYPE", 5);

			Context.StartActivity(intent);
		}
		
		/// <summary>
		/// Posts Arg1 112 with the progress text under "PROGRESS_DIALOG_TEXT". Non-BaseActivity
		/// contexts drop the request.
		/// </summary>
		public void ShowLoadingIndicator(string text) 
		{
			Bundle bundle = new Bundle();
			Message message = new Message();

			message.Arg1 = 112;
			bundle.PutString("PROGRESS_DIALOG_TEXT", text);
			message.Data = bundle;
			
			if (Context is BaseActivity) {
				((BaseActivity)Context).Handler.SendMessage(message);
			}
		}

		/// <summary>
		/// Posts Arg1 113. Unlike ShowLoadingIndicator, this also requires the activity's Handler
		/// to be non-null, so hiding before the handler exists is a no-op.
		/// </summary>
		public void HideLoadingIndicator() 
		{
			Message message = new Message();

			message.Arg1 = 113;

			if ((Context is BaseActivity) && (((BaseActivity)Context).Handler != null)) 
			{
				((BaseActivity)Context).Handler.SendMessage(message);
			}
		}

		/// <summary>
		/// Builds a multi-line description of the activity's task, intent, flags and extras for
		/// logging. Any exception, such as a null extra value, yields an empty string.
		/// </summary>
		public static string GetTextForLoggingTasks(Activity activity, string comment) {
			try {
				var taskInfo = new Java.Lang.StringBuilder();

				taskInfo.Append(" --- Android Tasks And Back Stack ---  ").Append(Environment.NewLine);
				taskInfo.Append(" Called ").Append(activity.Class.Name).Append(" - ").Append(comment).Append( Environment.NewLine );
				taskInfo.Append(" Activity - task id: ").Append(activity.TaskId.ToString()).Append(" is Root: ").Append(activity.IsTaskRoot.ToString()).Append(Environment.NewLine);
				taskInfo.Append(" Intent: ").Append(activity.Intent.ToString()).Append( Environment.NewLine );
				taskInfo.Append(Environment.NewLine);

				if (activity.Intent != null) 
				{
					var flags = activity.Intent.Flags;

					taskInfo.Append("     ").Append("Flags: ").Append(flags.ToString()).Append( Environment.NewLine );
				}

				if (activity.Intent != null && activity.Intent.Extras != null && !activity.Intent.Extras.IsEmpty) {
					Bundle extras = activity.Intent.Extras;
					taskInfo.Append("     ").Append("Extras: ").Append( Environment.NewLine );

					// Each extra is written as "key value" on its own indented line.
					foreach (var key in extras.KeySet()) {
						taskInfo.Append("     ").Append(key).Append(" ").Append(extras.Get(key).ToString()).Append( Environment.NewLine );
					}
				}

				return taskInfo.ToString();
			} 
			catch (Exception) 
			{
				return "";
			}
		}

		/// <summary>
		/// Logs a shorter task summary at warning level. Unlike GetTextForLoggingTasks it has no
		/// try/catch, so a null activity or intent throws to the caller.
		/// </summary>
		public static void LogTasksAndBackStackStatistics(Activity activity, string comment) {
			var taskInfo = new Java.Lang.StringBuilder();
			
			taskInfo.Append(" --- Android Tasks And Back Stack ---  ");
			taskInfo.Append(" Comment:  ").Append(comment).Append(Environment.NewLine);
			taskInfo.Append(" Called from ").Append(activity.Class.Name).Append( " task id: ").Append(activity.TaskId.ToString()).Append(" is Root: ").Append(activity.IsTaskRoot.ToString()).Append(Environment.NewLine);
			taskInfo.Append(" Intent:  ").Append(comment).Append(Environment.NewLine);
			taskInfo.Append("     ").Append(activity.Intent.ToString()).Append(Environment.NewLine);
			taskInfo.Append(Environment.NewLine);

			LpLogger.LOG_W(taskInfo.ToString());
		}

		/// <summary>
		/// Both phone-confirmation dialogs reuse RestorePointsInputFragment with tag "34" and
		/// CommitAllowingStateLoss. They differ only in fragment type and text.
		/// </summary>
		public void ShowPhoneConfirmationEnterPhoneScreen(string textWhyConfirm)
		{
			DialogFragment newFragment = RestorePointsInputFragment.NewInstance(RestorePointsInputFragment.FragmentType.ConfirmPhoneEnterPhone, textWhyConfirm, null, false);
			
			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing)) 
			{
				FragmentTransaction transcation = fragmentActivity.SupportFragmentManager.BeginTransaction();
				transcation.Add(newFragment, 34.ToString());
				transcation.CommitAllowingStateLoss();
			}
		}

		public void ShowPhoneConfirmationEnterCodeScreen()
		{
			DialogFragment newFragment = RestorePointsInputFragment.NewInstance(RestorePointsInputFragment.FragmentType.ConfirmPhoneEnterCode, "", null, false);
			
			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing)) 
			{
				FragmentTransaction transcation = fragmentActivity.SupportFragmentManager.BeginTransaction();
				transcation.Add(newFragment, 34.ToString());
				transcation.CommitAllowingStateLoss();
			}
		}

		public void ShowMainScreenFullSectionAndroid(Section section) 
		{
			Intent intent = new Intent(Context, typeof (FullSectionActivity));
			intent.PutExtra("SECTION_ID", section.Id);
				
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.FullSectionScreen;
		}

		public void ShowSettingsScreen()
		{
			Intent intent = new Intent(Context, typeof (SettingsActivity));
			
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.SettingsScreen;
		}

		public void ShowTechsupportScreen()
		{
			Intent intent = new Intent(Context, typeof (TechSupportActivity));
			
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.TechsupportScreen;
		}

		public void ShowInviteFriendFirstScreen(InviteFriendCard card)
		{
			Intent intent = new Intent(Context, typeof (InviteFriendDescriptionActivity));

			intent.PutExtra("CARD_ID", card.Id);
			
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.InviteFriendFirstScreen;
		}

		public void ShowInviteFriendSecondScreen(InviteFriendCard card, string qrCodeString)
		{
			Intent intent = new Intent(Context, typeof (InviteFriendPromoCodeActivity));
			intent.PutExtra("CARD_ID", card.Id);
			
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.InviteFriendSecondScreen;
		}

		public void UpdateChildSectionImage(ChildSection section) 
		{
			Message message = new Message();
			message.Arg1 = 109;
			message.Arg2 = section.Id;

			((BaseActivity)Context).Handler.SendMessage(message);
		}

		/// <summary>
		/// Sets an OK result with ResutlCodeExtra = 1 and finishes, so the activity that started
		/// this one for a result learns how far to navigate. The two-screen variant below sends 2.
		/// </summary>
		public void NavigateBack()
		{
			if (Context != null)
			{
				((Activity)Context).SetResult (Android.App.Result.Ok, new Android.Content.Intent ().PutExtra(ResutlCodeExtra, ResutlCodeNavigateBack));
				((Activity)Context).Finish ();
			}
		}

		public void NavigateBackTwoScreens()
		{
			if (Context != null)
			{
				((Activity)Context).SetResult (Android.App.Result.Ok, new Android.Content.Intent ().PutExtra(ResutlCodeExtra, ResutlCodeNavigateBackTwoScreens));
				((Activity)Context).Finish ();
			}	
		}

		/// <summary>
		/// Reads the application label through the package manager; any failure, such as a null
		/// Context, gives "".
		/// </summary>
		public static string ApplicationName
		{
			get
			{
				try
				{
					return Context.PackageManager.GetApplicationInfo(Context.PackageName, PackageInfoFlags.MetaData).LoadLabel(Context.PackageManager);
				}
				catch
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Returns the largest power-of-two sample size that keeps both halved dimensions above the
		/// requested ones. For a 4000×3000 image and a 1000×750 target, the halves are 2000 and
		/// 1500; 1 passes, 2 gives 1000 and 750, which are not greater, so the result is 2.
		/// </summary>
		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			//Raw height and width of image
			int height = options.OutHeight;
			int width = options.OutWidth;
			int inSampleSize = 1;

			// Images that already fit within the requested size keep a sample size of 1.
			if (height > reqHeight || width > reqWidth)
			{
				int halfHeight = height / 2;
				int halfWidth = width / 2;

				while ((halfHeight / inSampleSize) > reqHeight && (halfWidth / inSampleSize) > reqWidth)
				{
					inSampleSize *= 2;
				}
			}

			return inSampleSize;
		}

		/// <summary>
		/// Runs on the UI thread. It logs the task state, starts StartApplication in a fresh task
		/// and finishes the current activity; a Context that is not an Activity does nothing.
		/// </summary>
		public static void RestartFrontendAfterSystemKilling()
		{
			//Перезагружаем приложение, когда Android убивает Activity (полная перезагрузка не происходит, т.к. процесс не останавливается)
			if (Context is Activity)
			{
				Activity activity = (Activity)Context;

				activity.RunOnUiThread(() =>
				{
					Log.Error ("[IPL]", LpFrontend.GetTextForLoggingTasks (activity, "RestartFrontendAfterSystemKilling"));

					Intent intent = new Intent((Context)activity, typeof(StartApplication));

					// ClearTask together with NewTask removes every activity from the task before
					// StartApplication starts, so none of the killed screens come back on Back.
					intent.AddFlags (ActivityFlags.ClearTask);
					intent.AddFlags (ActivityFlags.NewTask);

					((Context)activity).StartActivity (intent);

					activity.Finish();
				});
			}
		}

		public void ShowBillingsListScreen()
		{
			Intent intent = new Intent(Context, typeof(BillsListActivity));
			Context.StartActivity(intent); 
			
			CurrentScreenType = ApplicationScreenType.BillingsListScreen;
		}

		public void ShowBillScreen(Bill bill)
		{
			Intent intent = new Intent(Context, typeof(BillActivity));
			intent.PutExtra("ITEM_ID", bill.Id);
			Context.StartActivity(intent); 

			CurrentScreenType = ApplicationScreenType.BillScreen;
		}

		public void ShowExternalRegistrationStartScreen()
		{
			Intent intent = new Intent(Context, typeof (ExternalRegistrationGreetingActivity));
			intent.AddFlags(ActivityFlags.NoUserAction);
			Context.StartActivity(intent);

			CurrentScreenType = ApplicationScreenType.ExternalRegistrationStartScreen;
		}

		public void ShowExternalRegistrationFormScreen(string phoneNumber)
		{
			Intent intent = new Intent(Context, typeof (ExternalRegistrationRegisterActivity));
			intent.AddFlags(ActivityFlags.NoUserAction);
			intent.PutExtra("MESSAGE_PHONE", phoneNumber);
			Context.StartActivity(intent);
			
			CurrentScreenType = ApplicationScreenType.ExternalRegistrationFormScreen;
		}

		public void ShowSmsAuthorizationScreen(string phone) {
			Intent intent = new Intent(Context, typeof (SmsAuthorizationActivity));
			intent.AddFlags(ActivityFlags.NoUserAction);
			intent.PutExtra("MESSAGE_PHONE", phone);
			Context.StartActivity(intent);
			
			CurrentScreenType = ApplicationScreenType.SmsAuthorizationScreen;
		}

		public void SetTextFieldError(string error, TextFieldErrorType type)
		{
			Bundle bundle = new Bundle();
			Message message = new Message();

			message.Arg1 = 117;
			bundle.PutString("ERROR_HIGHLIGHT_TEXT", error);
			bundle.PutInt("ERROR_HIGHLIGHT_TYPE", (int) type);
			message.Data = bundle;

			if (Context is BaseActivity) {
				((BaseActivity)Context).Handler.SendMessage(message);
			}
		}

		public void RestartSmsAuthorizationTimer()
		{
			if (Context is SmsAuthorizationActivity) 
			{
				((SmsAuthorizationActivity) Context).RestartTimer();
			}
		}

		public ILpGoogleAnalyticsTracker GetLpGoogleAnalyticsTracker()
		{
			return new LpGoogleAnalyticsTracker();
		}

		public void ShowTriggerOpenUrlCardScreen(OpenUrlCard card)
		{
			DialogFragment dialogFragment = WebViewDialogFragment.NewInstance(WebViewDialogFragment.ActionType.ShowUrl, card.Buttons[0].ActionText, card.Id);
			
			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing))
			{
				dialogFragment.Show(fragmentActivity.SupportFragmentManager, 50.ToString());
			}
		}

		public void ShowBankCardInputInfomationScreen() {
			Intent intent = new Intent(Context, typeof (BankCardInputInformationActivity));
			Context.StartActivity(intent);
			
			CurrentScreenType = ApplicationScreenType.BankCardInputInfomationScreen;
		}

		/// <summary>
		/// The amount travels as a double, because Intent extras have no decimal type.
		/// </summary>
		public void ShowPaymentStartScreen(decimal amount, bool isSumEditable, string description)
		{
			Intent intent = new Intent(Context, typeof(PaymentStartActivity));

			intent.PutExtra("AMOUNT", (double)amount);
			intent.PutExtra("DESCRIPTION", description);
			intent.PutExtra("IS_SUM_EDITABLE", isSumEditable);

			Context.StartActivity(intent);
			CurrentScreenType = ApplicationScreenType.PaymentStartScreen;
		}

		/// <summary>
		/// When no dialog can be shown, the callback runs at once and the status dialog is skipped.
		/// </summary>
		public void ShowPaymentStatusScreen(string message, Action action, bool success) {
			if (!LpBackend.Instance.Frontend.CanShowDialogNow())
			{
				action();
				return;
			}

			DialogFragment dialog = PaymentDialogSucceededStatusFragment.NewInstance(message, success);

			FragmentActivity fragmentActivity = Context as FragmentActivity;
			
			if ((fragmentActivity != null) && (!fragmentActivity.IsFinishing)) 
			{
				// The dialog is tagged with its class name, unlike the numeric tags used
				// elsewhere.
				dialog.Show(fragmentActivity.SupportFragmentManager, typeof(PaymentDialogSucceededStatusFragment).Name);
			}
		
			CurrentScreenType = ApplicationScreenType.PaymentStatusScreen;
		}

		public void UpdatePoints() {
			if (Context is CardActivity) 
			{
				((CardActivity)Context).UpdatePoints();
			}
		}
		
		public IMessage CreateHtmlMessage(ApplicationMessage message) {
			return StyledDialogFragment.NewInstance(-3, message.Id);
		}

		/// <summary>
		/// A CardActivity is updated with true as its second argument and the method stops there.
		/// Otherwise a MulticodeCartActivity is updated, and any other screen is ignored.
		/// </summary>
		public void UpdateMulticodeCount(Present present) {
			if (Context is CardActivity) 
			{
				((CardActivity)Context).UpdateMulticodeCount(present, true);
				return;
			}
			
			if (Context is MulticodeCartActivity) 
			{
				((MulticodeCartActivity)Context).UpdateMulticodeCount(present);
			}
		}
		
		public void ShowMulticodeCartScreen()
		{
			Intent intent = new Intent(Context, typeof (MulticodeCartActivity));
			Context.StartActivity(intent);
			
			CurrentScreenType = ApplicationScreenType.MulticodeCartScreen;
		}

		/// <summary>
		/// Tries to open Facebook and Instagram links in their native apps, and falls back to the
		/// browser or the web view when the app cannot handle the intent.
		/// </summary>
		public void OpenSocialLink(string url, bool openInFullBrowser, string id = null)
		{
			if (url.StartsWith("http://www.facebook.com/") || url.StartsWith("https://www.facebook.com/"))
			{
				if (!String.IsNullOrWhiteSpace(id))
				{
					Intent intent = new Intent(Intent.ActionView, Uri.Parse("fb://page/" + id));
					intent.SetPackage("com.facebook.katana");

					if (IsIntentAvailable(intent))
					{
						Context.StartActivity(intent); 
						return;
					}
				}
			}
			else if (url.StartsWith("http://instagram.com/") || url.StartsWith("https://instagram.com/"))
			{
				Intent intent = new Intent(Intent.ActionView, Uri.Parse("http://instagram.com/_u/" + url.Replace("http://instagram.com/", "").Replace("https://instagram.com/", "")));
				intent.SetPackage("com.instagram.android");
				
				if (IsIntentAvailable(intent))
				{
					Context.StartActivity(intent); 
					return;
				}
			}

			if (openInFullBrowser)
			{
				OpenUrlInFullBrowser(url);
				return;
			}
			
			OpenUrlInWebView(url, false);
		}
		
		/// <summary>
		/// An intent counts as available when at least one activity matches it in the default
		/// category.
		/// </summary>
		private bool IsIntentAvailable(Intent intent)
		{
			bool isIntentSafe = Context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly).Count > 0;
			return isIntentSafe;
		}

		public static void CreateLocalNotification(string message, AbstractCard card = null, byte[] imageBytes = null) 
		{
		}

		public bool IsAsusAutostartManagerInstalled()
		{
			return IsIntentAvailable(getAsusAutostartManagerIntent());
		}

		public void OpenAsusAutostartManager()
		{
			try
			{
				Context.StartActivity(getAsusAutostartManagerIntent());
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Can't open asus autostart manager", e);
			}
		}

		/// <summary>
		/// Explicit component intent for the ASUS manager app. SetFlags replaces every flag with
		/// NewTask, which StartActivity needs when the launch may come from a non-activity context.
		/// </summary>
		private Intent getAsusAutostartManagerIntent()
		{
			Intent intent = new Intent(Intent.ActionMain);
			intent.SetComponent(ComponentName.UnflattenFromString("com.asus.mobilemanager/com.asus.mobilemanager.MainActivity"));
			intent.AddCategory(Intent.CategoryLauncher);
			intent.SetFlags(ActivityFlags.NewTask);
			return intent;
		}

		/// <summary>
		/// True only when Context is a BaseActivity that is not finishing and whose CanShowDialog
		/// flag allows dialogs. ShowRestoreAccountScreen and ShowPaymentStatusScreen check it
		/// before adding a dialog.
		/// </summary>
		public bool CanShowDialogNow() 
		{
			BaseActivity activity = Context as BaseActivity;
			return ((activity != null) && (!activity.IsFinishing) && (activity.CanShowDialog));
		}
	}
}
