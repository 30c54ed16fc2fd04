/*
 * Presents a card for validation, either as a QR image or as a digital code, and also provides a
 * debug screen that triggers backend actions and edits the server address and partner id. The
 * validation activity reads the card id, the QR-or-digital flag, the digital code and the QR image
 * bytes from its launching intent, and looks the card up in the backend. It sizes the layout, then
 * calls SetCodeType to decide which containers are visible. The Done button goes through
 * ExitFromValidationScreen to a backend handler chosen by card type, and OnDestroy clears the
 * engine's validation-screen flag. The debug activity wires each button to a backend call and
 * applies the edited URL and partner id only when its apply button is pressed.
 */
namespace Frontend.Activities
{
	using Android.App;
	using Android.Content.PM;
	using Android.OS;
	using Android.Support.V4.Widget;
	using Android.Views;
	using Android.Widget;
	using BackendLibrary;
	using BackendLibrary.Backend.EngineFolder;
	using BackendLibrary.Backend.ModelFolder;
	using BackendLibrary.Backend.ModelFolder.Cards;
	using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
	using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
	using BackendLibrary.Backend.TasksFolder;
	using BackendLibrary.Backend.Utils.Messages;
	using BackendLibrary.Utils.i18n;
	using Customviews;
	using Frontend.Helpers;
	using Geofence.Plugin;
	using System;
	using System.Threading.Tasks;
	using Action = System.Action;

	/// <summary>
	/// With SingleTop, a launch aimed at an instance already on top is delivered to that instance
	/// instead of creating a new one, so OnCreate and its intent reads do not run again for it.
	/// </summary>
	[Activity(Theme = "@style/SyveTorTheme",
		LaunchMode = LaunchMode.SingleTop,
		ScreenOrientation = ScreenOrientation.Portrait,
			ParentActivity = typeof(MainScreenActivity))]
	[MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.MainScreenActivity")]
	public class CardValidationActivity : BaseActivity
	{
		#region L~çàãðóçêà ýëåìåíòîâ

		#region L-Ïåðåìåííûå èíòåðôåéñíûå è ïðî÷åå äàííûå
		/// <summary>
		/// Looked up from the backend in OnCreate and read by every handler; OnCreate dereferences
		/// it at once, so the intent's id must resolve to a card.
		/// </summary>
		Card _card;
		/// <summary>
		/// Holds -1 when the intent carries no CARD_ID extra.
		/// </summary>
		int _cardId;
		/// <summary>
		/// Defaults to true when the extra is absent; chooses the QR layout over the digital-code
		/// layout in OnCreate, SetCodeType and ExitFromValidationScreen.
		/// </summary>
		bool _shouldShowQrCode;

		private ImageView _backgroundImageView;
		private ImageView _qrCodeContainer;
		private LinearLayout _digitalCodeContainer;
		/// <summary>
		/// May be null; in QR mode a nonblank value for a Present replaces the QR container with
		/// the instruction block.
		/// </summary>
		private string _digitalValidationCode;
		/// <summary>
		/// Whichever of the two preview text views matches the chosen mode; only that one is made
		/// visible.
		/// </summary>
		TextView _previewTextView;
		#endregion

		#region L-Ñîçäàíèå
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.CardValidationActivity);

			this._cardId = Intent.GetIntExtra("CARD_ID", -1);
			this._card = LpBackend.Instance.GetCard(_cardId);
			// The action bar is hidden, so leaving the screen goes through the bottom navigation
			// buttons or the back key.
			SupportActionBar.SetDisplayHomeAsUpEnabled(false);
			SupportActionBar.Title = "";
			SupportActionBar.Hide();
			_shouldShowQrCode = Intent.GetBooleanExtra("NEED_TO_SHOW_QRCODE", true);
			_digitalValidationCode = Intent.GetStringExtra("DIGITAL_VALIDATION_CODE");

			_backgroundImageView = FindViewById<ImageView>(Resource.Id.background_image_view);
			_digitalCodeContainer = FindViewById<LinearLayout>(Resource.Id.cardvalidation_digital_code_container);
			_qrCodeContainer = FindViewById<ImageView>(Resource.Id.qrcode_container);

			var previewTextViewForQr = FindViewById<TextView>(Resource.Id.preview_text_view);
			var previewTextViewForDigital = FindViewById<TextView>(Resource.Id.preview_text_view_for_digital);

			_previewTextView = _shouldShowQrCode ? FindViewById<TextView>(Resource.Id.preview_text_view) : FindViewById<TextView>(Resource.Id.preview_text_view_for_digital);
			_previewTextView.Visibility = ViewStates.Visible;

			_previewTextView.Text = _card.PreviewText;
			
			NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.navigation_buttons);

			View innerLayout = FindViewById<View>(Resource.Id.qrcode_inner_layout);
			if (innerLayout != null)
			{
				ViewGroup.LayoutParams lp = innerLayout.LayoutParameters;
				// Width is the screen width minus the action bar height, capped at 400 dp; e.g. at
				// density 2.0 the cap is 800 px, so 1080 - 112 = 968 is cut down to 800.
				lp.Width = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx() - GetActionBarHeight();

				int maxHalfWidthPx = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 400f, Resources.DisplayMetrics);
				if (lp.Width > maxHalfWidthPx)
				{
					lp.Width = maxHalfWidthPx;
				}
				innerLayout.LayoutParameters = lp;
			}

			// QR mode gets a single accent Done button, plus an info button and side drawer only
			// for a Present that has some description text.
			if (_shouldShowQrCode)
			{
				NavigationButtons.SetOneAccentButton(I18N.DONE, this.ExitFromValidationScreen);

				if (_card is Present &&
					(!string.IsNullOrEmpty((_card as Present).OfferDetails) ||
					!string.IsNullOrEmpty((_card as Present).ShortDescription)))
				{
					NavigationButtons.InfoButton.Click += this.ShowLongDescription;
					NavigationButtons.InfoButtonContainer.Visibility = ViewStates.Visible;
					var longDescriptionWebView = FindViewById<Android.Webkit.WebView>(Resource.Id.cardvalidation_long_description_webview);
					string shortDescription = (_card as Present).ShortDescription;
					string longDescription = (_card as Present).OfferDetails;
					// Short description goes in its own paragraph ahead of the offer details, e.g.
					// "A" and "<b>B</b>" give "<p>A</p><b>B</b>"; when only one is set, only that
					// part is used.
					string descriptionText = "";
					if (!string.IsNullOrEmpty(shortDescription) && !string.IsNullOrEmpty(longDescription))
						descriptionText = "<p>" + shortDescription + "</p>" + longDescription;
					else if (!string.IsNullOrEmpty(shortDescription))
						descriptionText = "<p>" + shortDescription + "</p>";
					else if (!string.IsNullOrEmpty(longDescription))
						descriptionText = longDescription;

					LoadTextToDetailsView(descriptionText, (_card as Present).PreviewText, longDescriptionWebView);
				}
				else
				{
					// Without description content the drawer is locked closed so it cannot be
					// swiped open.
					FindViewById<DrawerLayout>(Resource.Id.cardvalidation_drawer).SetDrawerLockMode(DrawerLayout.LockModeLockedClosed, 8388613);
				}
			}
			else
			{
				// Digital mode uses a long Done button whose height is forced to the bottom-button
				// dimension.
				NavigationButtons.SetOneLongAccentButton(I18N.DONE, this.ExitFromValidationScreen);
				NavigationButtons.LayoutParameters.Height = Resources.GetDimensionPixelSize(Resource.Dimension.BottomButton_Height);
			}

			FindViewById(Resource.Id.add_card_description).Visibility = ViewStates.Gone;

			// Runs last because it reads the mode, code and container fields assigned above.
			SetCodeType();
		}
		#endregion

		#endregion

		#region L~Ïåðåêðûâàåì ìåòîäû
		/// <summary>
		/// An open drawer is closed first; otherwise back only navigates for a Present with a
		/// nonblank digital code that is not a points card, and in every other case the key does
		/// nothing, leaving Done as the way out.
		/// </summary>
		public override void OnBackPressed()
		{
			if (FindViewById<DrawerLayout>(Resource.Id.cardvalidation_drawer).IsDrawerOpen((int)GravityFlags.End))
			{
				FindViewById<DrawerLayout>(Resource.Id.cardvalidation_drawer).CloseDrawer((int)GravityFlags.End);
			}
			else if (_card is Present && !string.IsNullOrWhiteSpace(_digitalValidationCode) && !(_card as Present).IsCardForPoints())
			{
				base.OnBackPressed();
			}
		}
		#endregion

		#region L~Ìåòîäû
		/// <summary>
		/// Ïîêàçûâàåò ïîäðîáíîå îïèñàíèå êóïîíà
		/// </summary>
		/// <param name="sender"> âûçâàâøèé îáúåêò</param>
		/// <param name="eventArgs"> ïåðåäàâàåìûå íàìè äàííûå</param>
		private void ShowLongDescription(object sender, EventArgs eventArgs)
		{
			FindViewById<DrawerLayout>(Resource.Id.cardvalidation_drawer).OpenDrawer((int)GravityFlags.End);
		}

		/// <summary>
		/// Âûïîëíÿåò èíñòàíñèþ òèïà êàðòû
		/// </summary>
		private void SetCodeType()
		{
			// In QR mode the QR image from the QR_CODE extra is shown; the nested branch below
			// then overrides those visibilities, so the order of assignments matters.
			if (_shouldShowQrCode)
			{
				FindViewById(Resource.Id.block_with_intructions).Visibility = ViewStates.Gone;
				_digitalCodeContainer.Visibility = ViewStates.Gone;
				_qrCodeContainer.Visibility = ViewStates.Visible;
				if (_backgroundImageView != null)
					_backgroundImageView.Visibility = ViewStates.Visible;

				FindViewById(Resource.Id.second_block_with_title).Visibility = ViewStates.Visible;

				LoadImage(_qrCodeContainer, Intent.GetByteArrayExtra("QR_CODE"), Frontend.Helpers.Consts.ImageTypesToLoad.QRcode);

				// A Present with a digital code shows the instruction block with the digits and
				// the same QR bytes in the instruction block's own image view.
				if (_card is Present && !string.IsNullOrWhiteSpace(_digitalValidationCode))
				{
					_digitalCodeContainer.Visibility = ViewStates.Gone;
					_qrCodeContainer.Visibility = ViewStates.Gone;
					FindViewById(Resource.Id.block_with_intructions).Visibility = ViewStates.Visible;
					FindViewById<TextView>(Resource.Id.cardvalidation_instructions_text_view).Text =
						I18N.PRESENT_VALIDATION_SCREEN_DIGITAL_VALIDATION_CODE;
					FindViewById<TextView>(Resource.Id.cardvalidation_instructions_digits_text_view).Text =
						_digitalValidationCode;
					LoadImage(FindViewById<ImageView>(Resource.Id.cardvalidation_digital_code_qr_image_view),
						Intent.GetByteArrayExtra("QR_CODE"), Frontend.Helpers.Consts.ImageTypesToLoad.QRcode);
				}
			}
			else
			{
				// Digital mode hides the QR image, background and title block and shows only the
				// code and instructions.
				FindViewById(Resource.Id.block_with_intructions).Visibility = ViewStates.Gone;
				_digitalCodeContainer.Visibility = ViewStates.Visible;
				_qrCodeContainer.Visibility = ViewStates.Gone;
				if (_backgroundImageView != null)
					_backgroundImageView.Visibility = ViewStates.Gone;

				FindViewById(Resource.Id.second_block_with_title).Visibility = ViewStates.Gone;

				TextView instructionsText = FindViewById<TextView>(Resource.Id.cardvalidation_instructions_text_view);
				TextView codeDigitsText = FindViewById<TextView>(Resource.Id.cardvalidation_instructions_digits_text_view);
				TextView codeTimerText = FindViewById<TextView>(Resource.Id.cardvalidation_instructions_timer_text_view);

				instructionsText.Text = I18N.PRESENT_VALIDATION_SCREEN_DIGITAL_VALIDATION_CODE;
				codeDigitsText.Text = _digitalValidationCode;

				// The countdown runs 60 s with a tick every 1000 ms; "01:00" is shown until the
				// first tick arrives.
				if (_card is Present && (_card as Present).ShowTimerOnValidationScreen)
				{
					codeTimerText.Visibility = ViewStates.Visible;
					codeTimerText.Text = "01:00";
					// Both callbacks are wrapped in RunOnUiThread so the view updates happen on
					// the UI thread.
					new AndroidCountDownTimer(
						60 * 1000,
						1000,
						() =>
						{
							RunOnUiThread(() =>
							{
								// On finish the code is replaced by the upper-cased expiry text in
								// red at 25 and the timer is hidden.
								codeDigitsText.Text =
									I18N.PRESENT_VALIDATION_SCREEN_DIGITAL_CODE_EXPIRED.ToUpper();
								codeDigitsText.SetTextColor(Android.Graphics.Color.Red);
								codeDigitsText.TextSize = 25f;
								codeTimerText.Visibility = ViewStates.Gone;
							});
						},
						(millisUntilFinished) =>
						{
							RunOnUiThread(() =>
							{
								// Remaining time is truncated to whole seconds, e.g. 45300 ms
								// gives 45.
								codeTimerText.Text = LpBackendUtils.FormatTime(
									(int)(millisUntilFinished / 1000));
							});
						}).Start();
				}
				else
				{
					codeTimerText.Visibility = ViewStates.Gone;
				}
			}
		}
		#endregion

		#region L~Îáðàáîò÷èêè
		/// <summary>
		/// A Present goes to the backend Done handler in QR mode, for points cards, or when not
		/// opened from the menu; otherwise it simply goes back. Other card types use their own
		/// handlers and unknown types finish the activity.
		/// </summary>
		private void ExitFromValidationScreen(object sender, EventArgs eventArgs)
		{
			if (_card is Present)
			{
				if (_shouldShowQrCode || (_card as Present).IsCardForPoints() || !(_card as Present).IsCardFromMenu())
				{
					LpBackend.Instance.OnClickedDoneButtonOnPresentValidationScreen(Intent.GetIntExtra("CARD_ID", -1));
				}
				else
				{
					base.OnBackPressed();
				}
			}
			else if (_card is PayWithPointsCard)
			{
				LpBackend.Instance.OnClickedDoneButtonOnPayWithPointsCardValidationScreen();
			}
			else if (_card is ShowQRCodeCard)
			{
				LpBackend.Instance.OnClickedDoneButtonOnShowQRCodeCardValidationScreen();
			}
			else
			{
				this.Finish();
			}

			// Runs after every branch, so the backend is told the screen closed whichever route
			// was taken.
			LpBackend.Instance.OnValidationScreenClosed(_card);
		}
		#endregion

		#region L~Ñîáûòèÿ
		protected override void OnResume()
		{
			base.OnResume();

			// Runs on every resume, and only when the big image is already loaded and the layout
			// has a background view.
			if (_card.BigImage.IsLoaded() && _backgroundImageView != null)
				LoadLPImage(_backgroundImageView, _card.BigImage, Frontend.Helpers.Consts.ImageTypesToLoad.ImageView);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Reset here so the engine no longer treats the validation screen as open once the
			// activity is destroyed.
			Engine.IsOnValidationScreen = false;
		}
		#endregion
	}
}
namespace Frontend.Activities
{
	using Android.OS;
	using Android.Views;
	using BackendLibrary;
	using BackendLibrary.Backend.ModelFolder;
	using Geofence.Plugin;
	using Android.Widget;
	using System.Threading.Tasks;
	using BackendLibrary.Backend.TasksFolder;
	using BackendLibrary.Backend.Utils.Messages;
	using System;


	/// <summary>
	/// Debug screen: buttons call backend actions, and the server and partner id fields are applied
	/// together on demand.
	/// </summary>
	[Android.App.Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class DebugActivity : BaseActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.DebugActivity);

			FindViewById<Button>(Resource.Id.debug_screen_clear_ui_cache_button).Click += delegate (object sender, EventArgs args)
			{
				LpBackend.Instance.OnClickedClearCacheOnDebugScreen();
			};
			FindViewById<Button>(Resource.Id.debug_screen_do_sync_button).Click += delegate (object sender, EventArgs args)
			{
				LpBackend.Instance.OnClickedDoSyncOnDebugScreen();
			};
			FindViewById<Button>(Resource.Id.debug_screen_send_all_logs_button).Click += delegate (object sender, EventArgs args)
			{
				LpBackend.Instance.OnClickedSendLogsOnDebugScreen();
			};
			FindViewById<Button>(Resource.Id.debug_screen_send_geofence_action_button).Click += delegate (object sender, EventArgs args)
			{
				// Replaying a geofence needs an initialized plugin, a current instance and a
				// nonblank last zone id.
				if (CrossGeofence.IsInitialized && CrossGeofence.Current != null && !string.IsNullOrWhiteSpace(LpApplication.LastZoneId))
				{
					var task = new GeofenceTriggeredTask(LpApplication.LastZoneId);
					// The geofence actions and the confirmation message run on a background task,
					// off the UI thread.
					new System.Threading.Tasks.Task(() =>
					{
						task.DoGeofenceActions();
						ApplicationMessage.CreateOkMessage(
							MessageLogicType.SorryFunctionUnvailable,
							"Çîíà " + LpApplication.LastZoneId + " îòðàáîòàíà");
					}).Start();
				}
				else
				{
					ApplicationMessage.CreateOkMessage(
						MessageLogicType.SorryFunctionUnvailable,
						"Cannot send geofence: " + "\n" +
						"CrossGeofence.IsInitialized: " + CrossGeofence.IsInitialized + "\n" +
						"CrossGeofence.Current is null: " + (CrossGeofence.IsInitialized ? (CrossGeofence.Current == null).ToString() : "true") + "\n" +
						"LpApplication.LastZoneId: " + LpApplication.LastZoneId);
				}
			};
			EditText partnerIdInput = FindViewById<EditText>(Resource.Id.debug_screen_partner_id_input);
            partnerIdInput.Text = LpBackend.Instance.PartnerId.ToString();
            EditText serverUrlTextView = FindViewById<EditText>(Resource.Id.debug_screen_server_url_input);

			// A URL matching a known server checks its radio button; an unknown URL leaves none
			// checked after ClearCheck.
			Server server = Server.GetServerByUrl(LpBackend.Instance.ServerUrl);
			serverUrlTextView.Text = LpBackend.Instance.ServerUrl;

			FindViewById<RadioGroup>(Resource.Id.debug_screen_radio_buttons).ClearCheck();
			if (server == Server.RELEASE_SERVER)
			{
				FindViewById<RadioGroup>(Resource.Id.debug_screen_radio_buttons).Check(Resource.Id.debug_screen_release_radio_button);
			}
			else if (server == Server.TEST_SERVER)
			{
				FindViewById<RadioGroup>(Resource.Id.debug_screen_radio_buttons).Check(Resource.Id.debug_screen_test_radio_button);
			}
			else if (server == Server.ALPHA_TEST_SERVER)
			{
				FindViewById<RadioGroup>(Resource.Id.debug_screen_radio_buttons).Check(Resource.Id.debug_screen_alpha_test_radio_button);
			}
			else if (server == Server.AUTOTEST_SERVER)
			{
				FindViewById<RadioGroup>(Resource.Id.debug_screen_radio_buttons).Check(Resource.Id.debug_screen_autotest_radio_button);
			}
			else if (server == Server.DEVELOPMENT_SERVER)
			{
				FindViewById<RadioGroup>(Resource.Id.debug_screen_radio_buttons).Check(Resource.Id.debug_screen_development_radio_button);
			}

			// Radio clicks only rewrite the URL field; nothing changes in the backend until the
			// apply button is pressed.
			FindViewById<RadioButton>(Resource.Id.debug_screen_release_radio_button).Click += delegate (object sender, EventArgs args)
			{
				serverUrlTextView.Text = Server.RELEASE_SERVER.UrlGet;
			};
			FindViewById<RadioButton>(Resource.Id.debug_screen_test_radio_button).Click += delegate (object sender, EventArgs args)
			{
				serverUrlTextView.Text = Server.TEST_SERVER.UrlGet;
			};
			FindViewById<RadioButton>(Resource.Id.debug_screen_alpha_test_radio_button).Click += delegate (object sender, EventArgs args)
			{
				serverUrlTextView.Text = Server.ALPHA_TEST_SERVER.UrlGet;
			};
			FindViewById<RadioButton>(Resource.Id.debug_screen_autotest_radio_button).Click += delegate (object sender, EventArgs args)
			{
				serverUrlTextView.Text = Server.AUTOTEST_SERVER.UrlGet;
			};
			FindViewById<RadioButton>(Resource.Id.debug_screen_development_radio_button).Click += delegate (object sender, EventArgs args)
			{
				serverUrlTextView.Text = Server.DEVELOPMENT_SERVER.UrlGet;
			};
			FindViewById<Button>(Resource.Id.debug_screen_apply_patity_id_and_server_changes_button).Click += delegate (object sender, EventArgs args)
			{
				// Non-numeric or empty partner id text makes Convert.ToInt32 throw
				// FormatException, and a value beyond the int range throws OverflowException.
				LpBackend.Instance.OnClickedChangePersistenceFieldsOnDebugScreen(serverUrlTextView.Text, Convert.ToInt32(partnerIdInput.Text));
			};
		}
	}
}
