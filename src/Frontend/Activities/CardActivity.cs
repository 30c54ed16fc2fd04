/*
 * Shows one card (an offer, present, pay-with-points card or pay-by-SMS card) looked up by the
 * CARD_ID intent extra, and wires its buttons to backend actions. OnCreate loads the card, then
 * ShowCouponDescription picks the labels, handlers, timers and drawer lock for the card's type.
 * Image-dependent parts, the background and the share intent, run at once if the images are
 * loaded, or later through OnContentUpdated. For presents with the teaspoon-integration feature,
 * the multicode panel is driven by UpdateMulticodeCount. StartYCoord and MulticodePanelVisible
 * carry that panel's layout state between calls.
 */
using System;
using Android.App;
using Android.OS;
using BackendLibrary;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Gms.Analytics;
using Java.IO;
using Android.Runtime;
using Java.Util;
using Android.Webkit;
using Android.Preferences;
using System.IO;
using Android.Util;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using Frontend.Customviews;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using Frontend.Helpers;
using Android.Provider;
using System.Threading.Tasks;
using BackendLibrary.Backend.ModelFolder.Cards;
using Android.Content.Res;
using Android.Gms.Location;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using BackendLibrary.Utils.i18n;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using Android.Animation;
using Android.Graphics.Drawables;

namespace Frontend.Activities
{
	[Activity (Theme="@style/SyveTorTheme.CardScreen", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public class CardActivity : BaseActivity
	{
		/// <summary>
		/// The card being displayed. It is replaced in OnContentUpdated when fresh content for the
		/// same id arrives.
		/// </summary>
		private Card _card;
		/// <summary>
		/// Id read from the CARD_ID extra, or -1 when the extra is absent. It is used for backend
		/// lookups and to match content-update bundles.
		/// </summary>
		private int _cardId;
		private TextView _shortDescription;
		private ViewGroup _shortDescriptionPanel;
		private ImageView _backgroundImageView;
		private WebView _offerDetailsWebView;
		private LinearLayout _timeDetailsView;
		/// <summary>
		/// Polls a present's wait interval once per second. It is cancelled in OnDestroy so ticks
		/// stop touching views after the activity is gone.
		/// </summary>
		private AndroidCountDownTimer _timer;
		private bool _shouldShowBottomDelimeter = false;
		private Android.Views.IMenuItem _shareItem;
		/// <summary>
		/// Created on the activity's thread, so the delayed re-enable callbacks posted through it
		/// run on the UI thread.
		/// </summary>
		private Handler _handler = new Handler();

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);
					
			SetContentView (Resource.Layout.ActivityCardNew);

			//lock drawer navigation
			FindViewById<Android.Support.V4.Widget.DrawerLayout> (Resource.Id.drawer_layout).SetDrawerLockMode(Android.Support.V4.Widget.DrawerLayout.LockModeClosed, GravityCompat.Start);
			NavigationButtons = FindViewById<NavigationButtonsView > (Resource.Id.card_navigation_buttons);
			_offerDetailsWebView = FindViewById<WebView> (Resource.Id.card_navigation_buttons_description_offer);
			_backgroundImageView = FindViewById<ImageView> (Resource.Id.navigation_card_back_image);
			_timeDetailsView = FindViewById<LinearLayout> (Resource.Id.card_time_details);
			_shortDescription = FindViewById<TextView> (Resource.Id.navigation_button_short_info);
			_shortDescriptionPanel = FindViewById<ViewGroup> (Resource.Id.drawer_long_description_container_layout);

			   
			
			// The card must be resolved before anything below, because every later step branches
			// on its runtime type.
			_cardId = this.Intent.GetIntExtra ("CARD_ID", -1);
		
			_card = LpBackend.Instance.GetCard(_cardId);

			// The multicode panel starts invisible and is only revealed by UpdateMulticodeCount
			// once a multicode count is positive.
			FindViewById (Resource.Id.card_multi_use_info_content).Visibility = ViewStates.Invisible;

			_showShareAction = false;
			// Starts true and is cleared further down unless the card is a Present or
			// PayWithPointsCard; UpdatePoints only pushes points while it stays true.
			_showPointsAction = true;

			//set own toolbar, because don't work with custom layout
			if (Build.VERSION.SdkInt != BuildVersionCodes.JellyBeanMr1 && Build.VERSION.SdkInt != BuildVersionCodes.JellyBean)
			{
				var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar> (Resource.Id.toolbar);
				SetSupportActionBar (toolbar);
			}

			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.Title = "";

			FindViewById (Resource.Id.card_redeem_left_container).Visibility = ViewStates.Gone;
			FindViewById (Resource.Id.navigation_points_text).Visibility = ViewStates.Gone;
			FindViewById (Resource.Id.navigation_share_text).Visibility = ViewStates.Gone;

			if (Build.VERSION.SdkInt != BuildVersionCodes.JellyBeanMr1 && Build.VERSION.SdkInt != BuildVersionCodes.JellyBean)
			{
				// The share and points texts were just set to Gone, so only their colours are
				// prepared here, on the same API levels that get the custom toolbar.
				TextView shareTextView = _navigationView.FindViewById<TextView> (Resource.Id.navigation_share_text);
				TextView pointsTextView = _navigationView.FindViewById<TextView> (Resource.Id.navigation_points_text);
				var enebledColor = Resources.GetColor (Resource.Color.lp_primary_text);
				shareTextView.SetTextColor (Resources.GetColor(Resource.Color.lp_secondary_text));
				pointsTextView.SetTextColor (enebledColor==0? Resources.GetColor(Resource.Color.lp_secondary_text) : Resources.GetColor(Resource.Color.lp_primary_text));
			}
			
			//coupon information
			ShowCouponDescription ();


			// If the big image is not loaded yet, OnContentUpdated loads the background later.
			if (_card.BigImage.IsLoaded ()) {
				OnBigImageReadyToLoad ();
			}
		

			if (!(_card is Present) && !(_card is PayWithPointsCard))
				_showPointsAction = false;

			//code panel
			var codePanel = (View)FindViewById (Resource.Id.panel_code);
			if(codePanel != null)
			{
				ViewGroup.LayoutParams layoutParams = codePanel.LayoutParameters;
				// Width is screen width minus action-bar height, capped at 400dp. For example, a
				// 1440px screen with a 112px bar gives 1328px, which a density of 2 caps at 800px.
				layoutParams.Width = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx() - GetActionBarHeight();
				int maxWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 400, this.Resources.DisplayMetrics);
				if (layoutParams.Width > maxWidth)
				{
					layoutParams.Width = maxWidth;
				}
				codePanel.LayoutParameters = layoutParams;
			}

			//display periode for the offer
			if(_card is Offer)
			{
				string allMonthsAbbrs = "";
				string period = "";
				bool excluded = false;

				// Fills the month abbreviations, the period text and the excluded flag through out
				// parameters; the return value only decides whether the period row is shown.
				var isVisible = (_card as Offer).NeedToShowActualPeriodLabel(false, out allMonthsAbbrs, out period, out excluded);
				FindViewById (Resource.Id.card_time_period_container).Visibility = (isVisible)? ViewStates . Visible:ViewStates . Gone;
				FindViewById<TextView> (Resource.Id.card_time_period_month_label).Text = allMonthsAbbrs.ToUpper();
				FindViewById<TextView> (Resource.Id.card_time_period_day_label).Text = period;
				TextView textView = FindViewById<TextView>(Resource.Id.card_time_period_label);
				Typeface face = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
				textView.SetTypeface(face, TypefaceStyle.Normal);
				// Glyph rendered with the icon font loaded just above, not ordinary text.
				textView.Text = "I";
				if(!excluded)
				{
					FindViewById (Resource.Id.card_time_period_excluded_label).Visibility = ViewStates.Gone;
				}
				else
				{
					TextView excludedTextView = FindViewById<TextView>(Resource.Id.card_time_period_excluded_label);
					excludedTextView.SetTypeface( face, TypefaceStyle.Normal);
					excludedTextView.Text = "O";
				}
			}
		}

		/// <summary>
		/// The first matching type check wins, so Present is tested before Offer; any other card
		/// type reports Default.
		/// </summary>
		public override ApplicationScreenType GetCurrentScreenType()
		{
			if (_card is Present)
				return ApplicationScreenType.PresentScreen;
			if (_card is Offer)
				return ApplicationScreenType.OfferScreen;
			if (_card is PayWithPointsCard)
				return ApplicationScreenType.PayWithPointsCardScreen;
			
			return ApplicationScreenType.Default;
		}

		protected override void OnPostResume ()
		{
			base.OnPostResume ();
			// Notifies the backend each time the screen comes back to the foreground, not only on
			// first creation.
			LpBackend.Instance.OnPresentScreenOpened (_cardId);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			// Analytics only; the menu handling below still runs for every item.
			if (item == _shareItem) {
				LpBackend.Instance.Analytics.OFFER_SHARE_BUTTON_PRESSED (_card);
			}

			switch(item.ItemId)
			{
			case Android.Resource.Id.Home:
				Finish();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}
		public override bool OnCreateOptionsMenu( IMenu menu )
		{
			bool result = base.OnCreateOptionsMenu (menu);

			_shareItem = menu.FindItem (Resource.Id.action_share);

			Android.Support.V4.View.ActionProvider rawShareActionProvider = MenuItemCompat.GetActionProvider (_shareItem);
			// The menu's provider is cast to the support-library ShareActionProvider;
			// ShowShareButton needs this property to be non-null before it does anything.
			ShareActionProvider = rawShareActionProvider.JavaCast<Android.Support.V7.Widget.ShareActionProvider> ();

			// The preview image may still be loading here; OnContentUpdated retries
			// ShowShareButton once it arrives.
			if(_card.PreviewImage.IsLoaded ())
				ShowShareButton ();

			return result;
		}
		public override void OnBackPressed ()
		{
			// While the offer-details drawer on the end side is open, Back closes it instead of
			// leaving the screen.
			if (FindViewById <Android.Support.V4.Widget.DrawerLayout> (Resource.Id.drawer_layout).IsDrawerOpen (GravityCompat.End)) {
				FindViewById <Android.Support.V4.Widget.DrawerLayout> (Resource.Id.drawer_layout).CloseDrawer(GravityCompat.End);
			}
			else {
				base.OnBackPressed ();
			}
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
			//if we recieved an event from presecnt activity close view
			if(data != null && data.GetIntExtra("ResutlCodeExtra",(int)Result.Ok) == LpFrontend.ResutlCodeNavigateBackTwoScreens){
				this.Finish();
			}
		}
			

		/// <summary>
		/// Runs only when the share-offers feature is on, the card is an Offer and the provider
		/// exists. The intent is built off the UI thread and attached when the awaited task
		/// completes.
		/// </summary>
		private async void ShowShareButton()
		{
			if (LpBackend.Instance.IsFeatureActive ("share-offers") &&
			    _card is Offer && ShareActionProvider != null) {
				if (_shareItem != null)
					_shareItem.SetVisible (true);
				
				var intent = await GetShareActionIntent (_card as Offer);
				ShareActionProvider.SetShareIntent (intent);
			}
		}

		/// <summary>
		/// Builds an ACTION_SEND intent on a background task. Failures while generating the text or
		/// the image are logged and skipped, so the intent is always returned, possibly without
		/// text or image.
		/// </summary>
		private Task<Intent> GetShareActionIntent (Offer card)
		{
			LpBackend.Instance.Analytics.OFFER_SHARE_BUTTON_PRESSED (_card);
			return Task.Run (() => {
				Intent shareIntent = new Intent (Intent.ActionSend);
				shareIntent.SetType ("image/*");
				try {
					string shareText = card.GetTextToShare ();
					shareIntent.PutExtra (Intent.ExtraText, shareText);

				} catch (Exception) {
					LpLogger.LOG_W ("Can't generate text for sharing");
				}

				if (Android.OS.Environment.ExternalStorageState != Android.OS.Environment.MediaMounted) {
					LpLogger.LOG_W ("Can't save image to share because External Storage not mounted.");
				} else {
					try {
						// Decoding only happens when the preview bytes are present and the heap
						// check passes, which avoids running out of memory on large images.
						if(card.PreviewImage.IsLoaded () && BaseActivity . HasEnoughHeapForImage (card.PreviewImage.Image))
						{
							byte[] imageBytes = card.PreviewImage.Image;
							var bitmap = BitmapFactory.DecodeByteArray (imageBytes, 0, imageBytes.Length);

							// Always written to the same card.png in the app's external files
							// directory; FileMode.Create overwrites the previous share image.
							Java.IO.File imgFile = new Java.IO.File (this.GetExternalFilesDir (null), "card.png");
							using (FileStream output = new FileStream (imgFile.AbsolutePath, System.IO.FileMode.Create)) {
								bitmap.Compress (Bitmap.CompressFormat.Png, 100, output);
							}
							shareIntent.PutExtra (Intent.ExtraStream, Android.Net.Uri.FromFile (imgFile));
						}
					} catch (Exception e) {
						LpLogger.LOG_W ("Problems while generating image for share intent", e);
					}  
			}

				return shareIntent;
			});
		}

		/// <summary>
		/// Does nothing on purpose, so the base class does not set an intent; ShowShareButton
		/// attaches the intent itself once it is ready.
		/// </summary>
		public override void SetShareActionIntent (Android.Support.V7.Widget.ShareActionProvider shareActionProvider)
		{
			return;
		}

		/// <summary>
		/// Handler for the info and more-info buttons: it logs analytics and slides the details
		/// drawer in from the end side.
		/// </summary>
		private void NavigateToOfferDetails (object sender, EventArgs args) {

			LpBackend.Instance.Analytics.CARD_OFFER_DETAILS_OPENED(_card);

			FindViewById <Android.Support.V4.Widget.DrawerLayout> (Resource.Id.drawer_layout).OpenDrawer(GravityCompat.End);
		}


		/// <summary>
		/// Chooses the screen content by card type. A PayWithPointsCard gets a single Pay button
		/// and returns early. Non-coupon cards return with the details drawer locked. For coupons,
		/// an Offer's call button takes precedence over its URL button. Other coupons get price,
		/// redeem and wait-interval handling.
		/// </summary>
		private void ShowCouponDescription()
		{
			_shortDescriptionPanel.Visibility = ViewStates.Visible;
			FindViewById (Resource.Id.card_redeem_left_container).Visibility = ViewStates.Gone;

			if(_card is PayWithPointsCard)
			{
				NavigationButtons.SetOneAccentButton (I18N.PAY, RedeemPayWithPointsCard);
				_shortDescription.Text = (_card as PayWithPointsCard).Description;
				FindViewById<TextView>(Resource.Id.card_title_label).Text = (_card as PayWithPointsCard).ShortTitle;
				// There is no details page for this type, so the end drawer is locked closed and
				// cannot be swiped open.
				FindViewById <Android.Support.V4.Widget.DrawerLayout> (Resource.Id.drawer_layout).SetDrawerLockMode (Android.Support.V4.Widget.DrawerLayout.LockModeClosed, GravityCompat.End);
				return;
			}

			Coupon coupon = _card as Coupon;

			if (coupon == null) {
				FindViewById <Android.Support.V4.Widget.DrawerLayout> (Resource.Id.drawer_layout).SetDrawerLockMode (Android.Support.V4.Widget.DrawerLayout.LockModeClosed, GravityCompat.End);
				return;
			}

			if (_card is Present)
				NavigationButtons.SetButtons("",(sender, args) => {}, I18N.REDEEM, RedeemPresent);
			
			FindViewById<TextView> (Resource.Id.card_title_label).Text = coupon.PreviewText;
			_shortDescription.Text = coupon.ShortDescription;
			if (!string.IsNullOrEmpty(coupon.OfferDetails))
			{
				// Subscribed once per ShowCouponDescription call, which happens once in OnCreate.
				NavigationButtons.InfoButton.Click += NavigateToOfferDetails;
				if(!(_card is Offer))
					NavigationButtons.InfoButtonContainer.Visibility = ViewStates.Visible;
				var shortDescription = coupon.ShortDescription;
				var details = coupon.OfferDetails;
				//fix for webview scroll issue - https://code.google.com/p/android/issues/detail?id=174839
				_offerDetailsWebView.Touch += ((sender, args) => {
					//prevent parent touch
					args.Handled = (args.Event.Action == MotionEventActions.Move);
				});
				// The short description is prepended as its own paragraph. For example, "Save 10%"
				// with details "<b>Terms</b>" loads "<p>Save 10%</p><b>Terms</b>"; an empty short
				// description adds nothing.
				LoadTextToDetailsView((string.IsNullOrEmpty(shortDescription) ? "" : "<p>" + shortDescription + "</p>") + details, coupon.PreviewText, _offerDetailsWebView);
			}
			else
			{
				FindViewById <Android.Support.V4.Widget.DrawerLayout> (Resource.Id.drawer_layout).SetDrawerLockMode (Android.Support.V4.Widget.DrawerLayout.LockModeClosed, GravityCompat.End);
			}

			_shortDescription.Visibility = (string.IsNullOrEmpty(coupon.ShortDescription) ? ViewStates.Gone : ViewStates.Visible);
			// An expiration of 0 means no end time to display.
			if(coupon is Offer && (coupon as Offer).ExpirationTimestamp != 0)
			{
				SetTimeDetails((coupon as Offer).ExpirationTimestamp);
			}



			//coin value & action buttons

			if (coupon is Offer && (coupon as Offer).CallButtonOffer != null) {
			
				if (string.IsNullOrEmpty (coupon.OfferDetails)) {
					NavigationButtons.SetOneAccentButton ((coupon as Offer).CallButtonOffer.Text, ProceedWithCallEvent);

				} else {
					// then direct to action and show call icon
					NavigationButtons.SetButtons (I18N.MORE_INFO.ToUpper (), NavigateToOfferDetails, (coupon as Offer).CallButtonOffer.Text, ProceedWithCallEvent);
				}

			} else if (coupon is Offer && (coupon as Offer).OpenUrlButtonOffer != null) {
			
				if (string.IsNullOrEmpty (coupon.OfferDetails)) {
					NavigationButtons.SetOneAccentButton ((coupon as Offer).OpenUrlButtonOffer.Text, ProceedWithOpenUrlEvent);

				} else {
					NavigationButtons.SetButtons (I18N.MORE_INFO.ToUpper (), NavigateToOfferDetails, (coupon as Offer).OpenUrlButtonOffer.Text, ProceedWithOpenUrlEvent);
				}

			} else if (coupon is Offer) {
				if (string.IsNullOrEmpty (coupon.OfferDetails) && (coupon as Offer).CallButtonOffer == null && (coupon as Offer).OpenUrlButtonOffer == null) {
					// An offer with no details and no action button gets the compact layout
					// height, and its button bar is hidden but still takes space.
					NavigationButtons.LayoutParameters.Height = this.Resources.GetDimensionPixelSize(Resource.Dimension.card_bottom_layout_height_single_content);
					NavigationButtons.Visibility = ViewStates.Invisible;
				}
				else //use more info text for button
					NavigationButtons.SetButtons (I18N.MORE_INFO.ToUpper(), NavigateToOfferDetails, null, null);
			} else {

				// Both status texts start hidden; the Present branch re-shows them only when it
				// needs to.
				TextView cardPoinUnable = FindViewById<TextView>(Resource.Id.card_redeem_status_text);
				cardPoinUnable.Visibility = ViewStates.Gone;
				TextView cardPresentUseIntervalTextView = FindViewById<TextView>(Resource.Id.card_redeem_wait_period_text);
				cardPresentUseIntervalTextView.Visibility = ViewStates.Gone;

				if (coupon is Present) {
					//coin value

					Present present = coupon as Present;

					bool enoughPoints;
					string priceText = present.GetPriceTextToShow (out enoughPoints);
		
					TextView price = NavigationButtons.CardPrice;
					TextView coin = NavigationButtons.CardCoin;

					// The coin glyph appears only when points are not hidden, the user has enough
					// points and the price is visible. Otherwise it is cleared on the next lines.
					coin.Text = (!LpBackend.Instance.IsFeatureActive ("hide_points_everywhere") && enoughPoints) ? "A" : "";
					if(!present.PriceVisible)
						coin.Text = "";
					price.Text = priceText;

					NavigationButtons.SetOneAccentButton (I18N.REDEEM, RedeemPresent);

					//inform user that he can't use current present
					if (present.NeedToShowUnableUseCustomReason ()) {
						cardPoinUnable.Visibility = ViewStates.Visible;
						cardPoinUnable.Text = present.PresentUseConditionUnableCustomReason;
						// A custom "unable to use" reason wins over the wait interval and disables
						// Redeem without starting a timer.
						NavigationButtons.RightButtonEnabled = false;
					} else {
						cardPoinUnable.Visibility = ViewStates.Gone;
						NavigationButtons.RightButtonEnabled = true;

						if (present.NeedToShowEnableIntervalForUsing ()) {
							cardPresentUseIntervalTextView.Visibility = ViewStates.Visible;
							string stringtimer = present.GetIntervalForUsingValue();
							cardPresentUseIntervalTextView.Text =  I18N.PRESENT_WILL_BE_ENABLED_AT(stringtimer);
							// Redeem stays disabled until the timer sees that the interval no
							// longer applies.
							StartActiveTimer (present);
							NavigationButtons.RightButtonEnabled = false;
						} else {
							cardPresentUseIntervalTextView.Visibility = ViewStates.Gone;
						}
					}

					//set use data
					if((coupon as Present).ExpirationTimestamp != 0)
					{
						SetTimeDetails((coupon as Present).ExpirationTimestamp);
					}
			
					if(LpBackend . Instance . IsFeatureActive ("hide_points_everywhere") || !(coupon as Present).PriceVisible)
					{
						NavigationButtons.PriceContainer . Visibility = ViewStates . Gone;
						coin . Visibility = ViewStates . Gone ;
						price . Visibility = ViewStates . Gone ;
					}
					else
					{
						NavigationButtons.PriceContainer . Visibility = ViewStates . Visible;
						coin . Visibility = ViewStates . Visible ;
						price . Visibility = ViewStates . Visible;
					}

					//multicode feature
					if(LpBackend.Instance.IsFeatureActive("teaspoon-integration"))
					{
						// Registers the multicode click handlers. It runs once from here, so the
						// handlers are not stacked.
						SetUpMulicode((coupon as Present));
					}
				} else if (coupon is PayBySmsCard) {
					NavigationButtons.SetButtons((coupon as PayBySmsCard).PaymentButtonText, ProceedWithPayBySms, null, null);
				}
			}
		}

		protected override void OnResume()
		{
			base.OnResume ();
			if (_card is Present && LpBackend.Instance.IsFeatureActive ("teaspoon-integration")) {
				// Refreshes the panel without animation, since the count may have changed while
				// another screen was on top.
				UpdateMulticodeCount ((_card as Present), false);
			}
		}

		private void SetUpMulicode(Present present)
		{
			//get button
			FindViewById<TextView> (Resource.Id.card_footer_button_text).Text = I18N.REDEEM.ToUpper ();
			Typeface face = FontsLoader.LoadTypeface(this, "button_font.ttf");
			FindViewById<TextView> (Resource.Id.card_footer_button_text).SetTypeface(face,TypefaceStyle.Normal);

			// With a zero count the panel keeps its initial hidden state, so no refresh is needed.
			if(present.MulticodeCount > 0)
				UpdateMulticodeCount(present, false);

			// Each tap makes the control unclickable for 500 ms, so quick repeated taps cannot add
			// the same present several times.
			NavigationButtons.FindViewById (Resource.Id.lp_count_increase).Click += ((sender, args) => {
				(sender as View).Clickable = false;
	
				_handler.PostDelayed(()=>{
					(sender as View).Enabled = true;
					(sender as View).Clickable = true;
				},500);

				LpBackend.Instance.OnClickedAddPresentInMulticode(present);
			});
			NavigationButtons.FindViewById (Resource.Id.lp_count_decrease).Click += ((sender, args) => {
				(sender as View).Clickable = false;

				_handler.PostDelayed(()=>{
					(sender as View).Enabled = true;
					(sender as View).Clickable = true;
				},500);

				LpBackend.Instance.OnClickedRemovePresentInMulticode(present);
			});
			//multicode panel switch
			FindViewById (Resource.Id.card_multi_use_info_content).Click += ((sender, args) => {
				LpBackend.Instance.OnClickedRedeemMulticodeButton();
			});
		}

		private float StartYCoord;
		private bool MulticodePanelVisible;

		/// <summary>
		/// Ignores updates for other presents. A positive count reveals the multicode panel and
		/// lifts the content by 47dp; a zero count reverses that. MulticodePanelVisible stops the
		/// shift from being applied twice. A negative count changes no layout and only refreshes
		/// the labels.
		/// </summary>
		public void UpdateMulticodeCount(Present present, bool animated = true)
		{
			if (present.Id != _card.Id)
				return;
			
			var offerContent = (View) FindViewById (Resource.Id.card_panel_content);
			var multiPanel = (View)FindViewById (Resource.Id.card_multi_use_info_content);

			// Captures the content's resting Y once. Zero means not captured yet, and the
			// view-property branches below skip the translation in that case.
			if ((int)Build.VERSION.SdkInt > 13 && (int)StartYCoord == 0)
				StartYCoord = offerContent.GetY ();
			
			if (present.MulticodeCount > 0) {
				if (!MulticodePanelVisible) {
					multiPanel.Visibility = ViewStates.Visible;
					
					//translate content up
					if ((int)Build.VERSION.SdkInt > 13 && (int)StartYCoord != 0) {

						if (animated)
							offerContent.Animate ().Y (StartYCoord - DipsToPixels (47)).SetDuration (200).Start ();
						else
							offerContent.SetY (StartYCoord - DipsToPixels (47));
						
					} else {
						//hide footer
						ViewGroup.MarginLayoutParams layout = (ViewGroup.MarginLayoutParams)offerContent.LayoutParameters;
						// On API levels without view Y properties, the footer space is reclaimed
						// through the bottom margin instead.
						layout.BottomMargin = DipsToPixels(0);
						offerContent.LayoutParameters = layout;
					}
				}
				MulticodePanelVisible = true;

				NavigationButtons.FindViewById (Resource.Id.single_redeem_button_layout).Visibility = ViewStates.Invisible;
				NavigationButtons.FindViewById (Resource.Id.multicode_control_container).Visibility = ViewStates.Visible;

			}

			else if (present.MulticodeCount == 0) {
				if (MulticodePanelVisible) {					
					//translate content down
					if ((int)Build.VERSION.SdkInt > 13 && (int)StartYCoord != 0) {
						if (animated)
							offerContent.Animate ().Y (StartYCoord).SetDuration (200).Start ();
						else
							offerContent.SetY (StartYCoord);
					} else {
						//show footer
						ViewGroup.MarginLayoutParams layout = (ViewGroup.MarginLayoutParams)offerContent.LayoutParameters;
						// Restores the negative margin that keeps the footer offset when the panel
						// is closed.
						layout.BottomMargin = DipsToPixels(-48);
						offerContent.LayoutParameters = layout;
					}
				}
				MulticodePanelVisible = false;

				NavigationButtons.FindViewById (Resource.Id.single_redeem_button_layout).Visibility = ViewStates.Visible;
				NavigationButtons.FindViewById (Resource.Id.multicode_control_container).Visibility = ViewStates.Gone;
				multiPanel.Visibility = ViewStates.Invisible;

			}				

			NavigationButtons.FindViewById<TextView> (Resource.Id.lp_count_part).Text = present.MulticodeCount.ToString ();
			// The label shows the backend's total across all presents in the multicode order, not
			// just this present's count.
			FindViewById<TextView> (Resource.Id.card_multi_use_info_select_number_label).Text = I18N.PRESENTS_COUNT_IN_MULTICODE_ORDER(LpBackend.Instance.GetMulticodePresentsCount ());
		}

		int DipsToPixels(int dips)
		{
			float density = this.Resources.DisplayMetrics.Density;
			// Rounds to the nearest pixel. For example, 47dp at density 1.5 gives 47*1.5+0.5=71.0,
			// so 71px.
			return (int)(dips * density + 0.5f);
		}

		private void StartActiveTimer(Present present)
		{
			TextView presentUsePeriod = FindViewById<TextView>(Resource.Id.card_redeem_wait_period_text);


			// An effectively unbounded countdown that ticks every second. The tick callback runs
			// on the UI thread and cancels the timer once the present no longer needs a wait
			// interval, then re-enables Redeem.
			_timer = new AndroidCountDownTimer (
				long.MaxValue, 1000, 
				() => {}, 
				l => {
					this.RunOnUiThread (() => {
						
						if (present.NeedToShowEnableIntervalForUsing ()) {

							NavigationButtons.RightButtonEnabled = false;
							presentUsePeriod.Visibility = ViewStates.Visible;
							string stringtimer =  present.GetIntervalForUsingValue();

							presentUsePeriod.Text = I18N.PRESENT_WILL_BE_ENABLED_AT(stringtimer);
						} else {

							// _timer is assigned before Start, so it is non-null by the time any
							// tick reaches this line.
							_timer.Cancel ();
							presentUsePeriod.Visibility = ViewStates.Gone;
							NavigationButtons.RightButtonEnabled = true;
						}
					});
				}
			);

			_timer.Start ();
		}



		/// <summary>
		/// With teaspoon-integration on, Redeem adds the present to the multicode order instead of
		/// redeeming it directly.
		/// </summary>
		private void RedeemPresent (object sender, EventArgs args)
		{
			//add animation to button not to click several times
			DeactivateRedeemButtonTemporary (sender);

			//proceed to redeem button pressed with all feture checks inside
			if (LpBackend.Instance.IsFeatureActive ("teaspoon-integration")) {
				LpBackend.Instance.OnClickedAddPresentInMulticode (_card as Present);
			} else {
				LpBackend.Instance.OnClickedGetPresentOnPresentScreen (_card.Id);
			}
		}

		private void RedeemPayWithPointsCard(object sender, EventArgs args)
		{
			//add animation to button not to click several times
			DeactivateRedeemButtonTemporary (sender);

			LpBackend.Instance.OnClickedToPayWithPoints();
		}

		private void DeactivateRedeemButtonTemporary (object sender)
		{
			// Only Button senders are throttled; other views pass through untouched.
			if (!(sender is Button))
				return;

			Button button = sender as Button;
			button.Enabled = false;
			button.Clickable = false;

			// Re-enables the same button after 500 ms through the UI-thread handler.
			_handler.PostDelayed (()=>{
				button.Enabled = true;
				button.Clickable = true;
			},500);
		}

		private void ProceedWithPayBySms(object sender, EventArgs args)
		{
			LpBackend.Instance.OnClickedToPayBySms (_card as PayBySmsCard);
		}
		private void ProceedWithCallEvent(object sender, EventArgs args)
		{
			LpBackend.Instance.Analytics.GoogleAnalytics.ACTION_BUTTON_PRESSED (_card as Offer);
			// Dials the value held in the call button's ActionText, not its label text.
			LpBackend.Instance.Frontend.MakeCall ((_card as Offer).CallButtonOffer.ActionText);
			LpBackend.Instance.Analytics.CALL_PHONE_CLICKED ((_card as Offer).Id, 0);
		}
		private void ProceedWithOpenUrlEvent(object sender, EventArgs args)
		{
			LpBackend.Instance.Analytics.GoogleAnalytics.ACTION_BUTTON_PRESSED (_card as Offer);

			LpBackend.Instance.OpenUrlFromOffer(_card as Offer);
			LpBackend.Instance.Analytics.OPEN_URL_CLICKED ((_card as Offer).Id, 0);
		}
			

		protected override void OnDestroy ()
		{
			if(_timer != null)
			{
				_timer.Cancel();
			}
			base.OnDestroy ();
		}

		protected override void OnContentUpdated(Android.OS.Bundle bundle = null)
		{
			// Reloads the card only when the update is for this card id and the big image is
			// loaded; a null bundle skips the reload.
			if (_card.BigImage.IsLoaded () && bundle != null && bundle.GetInt("CARD_ID") == _cardId) {
				_card = LpBackend.Instance.GetCard (_cardId);
				OnBigImageReadyToLoad ();
			}
			
			// Retried on every update so sharing appears as soon as the preview image is
			// available.
			if(_card.PreviewImage.IsLoaded())
				ShowShareButton ();
		}

		private void OnBigImageReadyToLoad()
		{
			LoadLPImage (_backgroundImageView, _card.BigImage, Consts.ImageTypesToLoad.ImageView);
		}
	

		/// <summary>
		/// Shows the expiration row. The timestamp is treated as milliseconds and added to
		/// LpDateTime.DefaultDateTime together with a fixed 14400000 ms.
		/// </summary>
		private void SetTimeDetails(long timestamp)
		{
			_timeDetailsView.Visibility = ViewStates.Visible;
			Typeface face = FontsLoader.LoadTypeface(this, "icon_fonts.ttf");
			FindViewById<TextView> (Resource.Id.card_time_details_period_label).SetTypeface (face, TypefaceStyle.Normal);
			FindViewById<TextView> (Resource.Id.card_time_details_period_label).Text = "O";
			DateTime date = LpDateTime . DefaultDateTime;
			DateTime newDate = date.AddMilliseconds(timestamp + 14400000);
			string monthString = "";
			if (newDate.Month == 1)
				monthString = I18N.JANUARY;
			else if (newDate.Month == 2)
				monthString = I18N.FEBRUARY;
			else if (newDate.Month == 3)
				monthString = I18N.MARCH;
			else if (newDate.Month == 4)
				monthString = I18N.APRIL;
			else if (newDate.Month == 5)
				monthString = I18N.MAY;
			else if (newDate.Month == 6)
				monthString = I18N.JUNE;
			else if (newDate.Month == 7)
				monthString = I18N.JULY;
			else if (newDate.Month == 8)
				monthString = I18N.AUGUST;
			else if (newDate.Month == 9)
				monthString = I18N.SEPTEMBER;
			else if (newDate.Month == 10)
				monthString = I18N.OCTOBER;
			else if (newDate.Month == 11)
				monthString = I18N.NOVEMBER;
			else if (newDate.Month == 12)
				monthString = I18N.DECEMBER;
			// The hour is not padded but the minute is, so day 5 of March at 9:07 prints "5 March,
			// 9:07" using the localized month name.
			FindViewById<TextView> (Resource.Id.card_time_details_period_value).Text = newDate.Day + " " + monthString + ", " + newDate.Hour + ":" + newDate.Minute.ToString ("00");
		}

		public void UpdatePoints ()
		{
			// Cards other than Present and PayWithPointsCard ignore points updates.
			if (_showPointsAction)
				SetPoints ("" + LpBackend.Instance.Points);
		}
	}
}
