/*
 * Serves as the shared base for the app's screens: it sets up the action bar, the side navigation
 * drawer and the points view, keeps the global LpFrontend context, handler and active-activity
 * name pointing at the live screen, and turns numeric messages from the backend into UI calls
 * through the nested Handler. Lifecycle order matters: OnCreate, OnPostCreate and every drawer
 * opening rebuild the drawer, and OnStart treats a null ActiveActivity, cleared by OnStop or
 * OnDestroy, as a return from the background. Images decoded into views pass a heap check first
 * and are tracked in a set, so their bitmaps can be recycled on reload and on destroy.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Net.Http;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Internal.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using Android.Gms.Common;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend;
using BackendLibrary.LogFolder;
using Log = Android.Util.Log;
using BackendLibrary.SocialNetworks;
using BackendLibrary.UserInterface;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Frontend.Activities.Delivery;
using Frontend.Activities.ExternalRegistration;
using Frontend.Activities.Billing;
using Frontend.Activities.SmsAuthorization;
using Frontend.Customviews;
using Frontend.Helpers;
using Java.Lang;
using Java.Security;
using Java.Security.Cert;
using Java.Util;
using Exception = System.Exception;
using Modules.Multicode;
using BackendLibrary.UtilsFolder;
using Android.Support.V7.Internal.App;
using Java.Util.Concurrent;

namespace Frontend
{
	/// <summary>
	/// Holds per-screen UI state for derived activities; the protected show-action flags are reset
	/// in OnCreate and read later when the options menu is built, so a derived class sets them
	/// after base.OnCreate.
	/// </summary>
	[Activity(Label = "BaseActivity")]
	public class BaseActivity : AppCompatActivity
	{
		/// <summary>
		/// Dispatches backend messages by their Arg1 code to the owning activity, with Arg2, Obj or
		/// the Data bundle carrying each code's payload. It is built with the parameterless Handler
		/// constructor in OnCreate and OnResume, so it runs on the looper of the thread that made
		/// it.
		/// </summary>
		private class MessageHandler : Handler
		{
			private readonly BaseActivity _baseActivity;

			public MessageHandler(BaseActivity baseActivity)
			{
				_baseActivity = baseActivity;
			}

			public override void HandleMessage(Message msg)
			{

				int msgType = msg.Arg1;
				switch (msgType)
				{
					// Code 117 reads the error text and an int from Data and casts the int to
					// TextFieldErrorType.
					case 117:
						_baseActivity.OnEditTextError(
							msg.Data.GetString("ERROR_HIGHLIGHT_TEXT"),
							(TextFieldErrorType)msg.Data.GetInt("ERROR_HIGHLIGHT_TYPE"));
						break;
					// Code 100 passes Arg2 on as the progress value.
					case 100:
						_baseActivity.OnProgressBarUpdated(msg.Arg2);
						break;
					// Code 112 reads the dialog text from Data; code 113 below dismisses that
					// dialog.
					case 112:
						Bundle bundle = msg.Data;
						_baseActivity.ShowProgressDialog(bundle.GetString("PROGRESS_DIALOG_TEXT"));
						break;
					case 113:
						_baseActivity.RemoveProgressDialog();
						break;
					// Codes 102 and 111 become an update bundle holding only the code as
					// UPDATE_TYPE; OnContentUpdated reacts to 102 with a navigation refresh.
					case 102:
					case 111:
						Bundle bundleG = new Bundle();
						bundleG.PutInt("UPDATE_TYPE", msg.Arg1);
						_baseActivity.OnContentUpdated(bundleG);
						break;
					// These codes also pass Arg2 as CARD_ID: Arg1 103 with Arg2 5 gives
					// UPDATE_TYPE 103 and CARD_ID 5.
					case 103:
					case 104:
					case 107:
					case 108:
					case 110:
						Bundle bundleC = new Bundle();
						bundleC.PutInt("UPDATE_TYPE", msg.Arg1);
						bundleC.PutInt("CARD_ID", msg.Arg2);
						_baseActivity.OnContentUpdated(bundleC);
						break;
					// Code 109 passes Arg2 as SECTION_ID instead of a card id.
					case 109:
						Bundle bundleS = new Bundle();
						bundleS.PutInt("UPDATE_TYPE", msg.Arg1);
						bundleS.PutInt("SECTION_ID", msg.Arg2);
						_baseActivity.OnContentUpdated(bundleS);
						break;
					// Arg2 here is the Google Play Services status code used to build the error
					// dialog.
					case 114:
						_baseActivity.OnGooglePlayUserRecoverableError(msg.Arg2);
						break;
					// Code 115 goes straight back to the backend singleton and does not touch the
					// activity.
					case 115:
						LpBackend.Instance.OnClickedDoneButtonOnBonusCardValidationScreen();
						break;
					// Acts only when the owner is a SpecialCardValidationActivity: Arg2 1 shows
					// the digital code container with Obj cast to string, Arg2 2 shows the QR
					// container, and any other value or activity does nothing.
					case 116:
						if (_baseActivity is SpecialCardValidationActivity)
						{
							if (msg.Arg2 == 1)
							{
								((SpecialCardValidationActivity)_baseActivity).ShowDigitalCodeContainer((string)msg.Obj);
							}
							if (msg.Arg2 == 2)
							{
								((SpecialCardValidationActivity)_baseActivity).ShowQrCodeContainer();
							}
						}

						break;
					// Code 106 is accepted with no action, so it does not reach the
					// unknown-message log.
					case 106:
						break;
					default:
						LpLogger.LOG_E("unknown message from backend with id: " + msg.Arg1);
						break;
				}
			}
		}

		/// <summary>
		/// Replaced by a new MessageHandler on every OnResume and exposed through the Handler
		/// property.
		/// </summary>
		private Handler _handler;

		protected Button _leftNaviButton;
		protected EventHandler _leftButtonHandler;
		protected Button _rightNaviButton;
		protected EventHandler _righButtonHandler;
		protected LinearLayout _midSpacer;
		protected Android.Support.V7.Widget.ShareActionProvider ShareActionProvider;

		/// <summary>
		/// Inflated once in OnCreate from top_points_layout and reused as the action view of the
		/// points menu item; _topPointsTextView is the text inside it that SetPoints writes.
		/// </summary>
		protected View _navigationView;
		private TextView _topPointsTextView;

		/// <summary>
		/// OnCreateOptionsMenu reads the points and cart flags to decide which action items are
		/// visible.
		/// </summary>
		protected bool _showShareAction = false;
		protected bool _showCartAction = false;
		protected bool _showPointsAction = false;

		/// <summary>
		/// Drawer label for the debug screen, appended only in a debug configuration and also sent
		/// as its analytics label.
		/// </summary>
		private const string DebugString = "Debug";

		/// <summary>
		/// Looked up again on every InitNavigation call; it is null in layouts without a drawer, so
		/// each use checks it.
		/// </summary>
		private DrawerLayout _drawerLayout;
		/// <summary>
		/// Labels shown in the drawer; the click handler identifies a tapped entry by comparing its
		/// label text, not its position.
		/// </summary>
		protected List<string> _navigationScreensList;
		protected NavigationButtonsView NavigationButtons;
		/// <summary>
		/// Set true in OnCreate and OnStart and false once instance state is saved; read through
		/// CanShowDialog.
		/// </summary>
		protected bool _canShowDialog;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// Publishes this activity as the global context before any other setup, so code that
			// runs during creation uses the new screen.
			LpFrontend.Context = this;
			_handler = new MessageHandler(this);
			_canShowDialog = true;
			// Created here so the set exists before any LoadImage call and before OnDestroy walks
			// it.
			_veiwsWithLoadedImages = new HashSet();
			LpLogger.LOG_D(this.Class.Name + " OnCreate()");
			//RUS: ActionBar cant be null, but it can be m/b throws idk why
			try
			{
				var actionBar = this.SupportActionBar;
				// A transparent icon and an empty title leave the action bar with no icon or label
				// of its own.
				SupportActionBar.SetIcon(new ColorDrawable(Color.Transparent));
				SupportActionBar.Title = "";
			}
			catch (System.NullReferenceException e) { }

			/* Default "show action" values for the most of activities */
			_showPointsAction = false;
			_showCartAction = false;
			_showShareAction = false;

			// This first build uses whatever layout is present now; OnPostCreate and each drawer
			// opening build the list again from current backend state.
			InitNavigation();

			_navigationView = LayoutInflater.From(this).Inflate(Resource.Layout.top_points_layout, null, false);
			_topPointsTextView = _navigationView.FindViewById<TextView>(Resource.Id.textViewPoints);

			// Clears the message and hint "showing" flags so a new screen does not start with one
			// marked as displayed.
			if (Engine.Instance.MessageCenter != null)
			{
				Engine.Instance.MessageCenter.IsMessageShowing = false;
			}

			HintsCenter.IsShowingHintNow = false;

			// The rebuild-on-open handler is attached only if the drawer was found at this point
			// in creation.
			if (_drawerLayout != null)
				_drawerLayout.DrawerOpened += (object sender, DrawerLayout.DrawerOpenedEventArgs args) => { InitNavigation(); };

		}

	    /// <summary>
	    /// Maps the runtime type to a screen type with checks in order, and the first match wins,
	    /// so a subclass of a listed activity gets its base's type unless it overrides this method;
	    /// unlisted types give Default. OnResume stores the result in the backend's
	    /// CurrentScreenType.
	    /// </summary>
	    public virtual ApplicationScreenType GetCurrentScreenType()
	    {
		    if (this is StartActivity)
		    {
			    return ApplicationScreenType.LoadingScreen;
		    }

		    if (this is InfoScreenActivity)
		    {
			    return ApplicationScreenType.InfoScreen;
		    }

		    if (this is MainScreenActivity)
		    {
			    return ApplicationScreenType.MainScreen;
		    }

		    if (this is DebugActivity)
		    {
			    return ApplicationScreenType.DebugScreen;
		    }

		    if (this is SumInputActivity)
		    {
			    return ApplicationScreenType.SumInputScreen;
		    }

		    if (this is MapWithMarkersActivity)
		    {
			    return ApplicationScreenType.PosOnMapCardScreen;
		    }

		    if (this is DeliveryMenuActivity)
		    {
			    return ApplicationScreenType.DeliveryOrMenuScreen;
		    }

		    if (this is CategoryActivity)
		    {
			    return ApplicationScreenType.DeliveryCategoryScreen;
		    }

		    if (this is ItemActivity)
		    {
			    return ApplicationScreenType.DeliveryMenuItemScreen;
		    }

		    if (this is CartActivity)
		    {
			    return ApplicationScreenType.DeliveryCartScreen;
		    }

		    if (this is SlideshowActivity)
		    {
			    return ApplicationScreenType.SlideshowScreen;
		    }

		    if (this is FullSectionActivity)
		    {
			    return ApplicationScreenType.FullSectionScreen;
		    }

		    if (this is SettingsActivity)
		    {
			    return ApplicationScreenType.SettingsScreen;
		    }

		    if (this is TechSupportActivity)
		    {
			    return ApplicationScreenType.TechsupportScreen;
		    }

		    if (this is InviteFriendDescriptionActivity)
		    {
			    return ApplicationScreenType.InviteFriendFirstScreen;
		    }

		    if (this is InviteFriendPromoCodeActivity)
		    {
			    return ApplicationScreenType.InviteFriendSecondScreen;
		    }

		    if (this is BillsListActivity)
		    {
			    return ApplicationScreenType.BillingsListScreen;
		    }

		    if (this is BillActivity)
		    {
			    return ApplicationScreenType.BillScreen;
		    }

		    if (this is SmsAuthorizationActivity)
		    {
			    return ApplicationScreenType.SmsAuthorizationScreen;
		    }

		    if (this is BankCardInputInformationActivity)
		    {
			    return ApplicationScreenType.BankCardInputInfomationScreen;
		    }

		    if (this is PaymentStartActivity)
		    {
			    return ApplicationScreenType.PaymentStartScreen;
		    }

		    if (this is MulticodeCartActivity)
		    {
			    return ApplicationScreenType.MulticodeCartScreen;
		    }

		    if (this is LikeFacebookActivity)
		    {
			    return ApplicationScreenType.LikeFacebookScreen;
		    }

		    if (this is ExternalRegistrationGreetingActivity)
		    {
				return ApplicationScreenType.ExternalRegistrationStartScreen;
			}

		    if (this is ExternalRegistrationRegisterActivity)
		    {
				return ApplicationScreenType.ExternalRegistrationFormScreen;
			}

		    return ApplicationScreenType.Default;
	    }

		/// <summary>
		/// Rebuilds the drawer once creation has finished, then fills the points view when this
		/// screen shows points and the hide_points_everywhere feature is off.
		/// </summary>
		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			InitNavigation();

			if (_showPointsAction && !LpBackend.Instance.IsFeatureActive("hide_points_everywhere"))
				SetPoints(LpBackend.Instance.Points.ToString());
		}

		/// <summary>
		/// Resolves the theme's actionBarSize attribute to pixels, returning 0 when the theme does
		/// not define it.
		/// </summary>
		public int GetActionBarHeight()
		{
			TypedValue tv = new TypedValue();
			if (Theme.ResolveAttribute(Resource.Attribute.actionBarSize, tv, true))
			{
				return TypedValue.ComplexToDimensionPixelSize(tv.Data, Resources.DisplayMetrics);
			}

			return 0;
		}

		/// <summary>
		/// Builds the drawer labels from backend flags, sizes the drawer panel and attaches one
		/// click handler to the list.
		/// </summary>
		protected virtual void InitNavigation()
		{
			_drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
			_navigationScreensList = new List<string> { I18N.NAVIGATION_MAIN, I18N.NAVIGATION_ABOUT_US, I18N.NAVIGATION_SHARE_WITH_FRIEND,
			                                                   I18N.NAVIGATION_SETTINGS, I18N.NAVIGATION_TECHSUPPORT };
			//DebugSCREAN
			try
			{
				// Any NullReferenceException from the backend here is swallowed, leaving the list
				// as built up to that point. Both inserts go to index 3, so the menu card lands
				// before the split-order card: the base five labels become Main, About, Share,
				// Menu, Split, Settings, Techsupport. Removals go by value, so they work whatever
				// the inserts did, and Debug stays last.
				if (LpBackend.Instance.PlatformConfiguration.IsDebugConfiguration)
					_navigationScreensList.Add(DebugString);

				if (LpBackend.Instance.NeedToShowNavigationDrawerSplitOrder())
				{
					_navigationScreensList.Insert(3, LpBackend.Instance.GetSplitOrderCard().PreviewText);
				}

				if (LpBackend.Instance.NeedToShowNavigationDrawerShowMenu())
				{
					_navigationScreensList.Insert(3, LpBackend.Instance.GetShowMenuCard().PreviewText);
				}

				if (!LpBackend.Instance.NeedToShowNavigationDrawerSettings())
				{
					_navigationScreensList.Remove(I18N.NAVIGATION_SETTINGS);
				}

				if (!LpBackend.Instance.NeedToShowNavigationDrawerInviteFriend())
				{
					_navigationScreensList.Remove(I18N.NAVIGATION_SHARE_WITH_FRIEND);
				}
			}
			catch (NullReferenceException e)
			{

			}

			var drawerContent = FindViewById<View>(Resource.Id.drawer_content);
			if (drawerContent != null)
			{
				var lp = drawerContent.LayoutParameters;
				// The panel is the screen width minus one action bar height, capped at 400dp: 1080
				// px minus 168 px gives 912 px, under a 1200 px cap at density 3; on a 1440 px
				// screen at density 2, 1328 px is cut to 800 px.
				lp.Width = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx() - GetActionBarHeight();
				var width = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 400, Resources.DisplayMetrics);
				if (lp.Width > width)
					lp.Width = width;
				drawerContent.LayoutParameters = lp;
			}
			var copyright = FindViewById<TextView>(Resource.Id.drawer_copyright);
			if (copyright != null)
				copyright.Text = I18N.INFO_SCREEN_COPYRIGHT;

			ListView mDrawerList = FindViewById<ListView>(Resource.Id.left_drawer);
			if (mDrawerList == null)
				return;
			// The list is built again on each call, but its click handler is added only once, with
			// its first adapter, so one tap starts one screen.
			var firstBuild = mDrawerList.Adapter == null;
			mDrawerList.Adapter = new NavigationDrawerAdapter(this, Resource.Layout.drawer_list_item, _navigationScreensList);
			if (!firstBuild)
				return;
			// Each tap reads the label at its position from the current adapter and tests it
			// against every entry in turn. Card entries and the share, settings and techsupport
			// entries call the backend and start nothing here; only Main, About and Debug build an
			// intent.
			mDrawerList.ItemClick += (object sender, AdapterView.ItemClickEventArgs args) => {
				Intent intent = null;

				if (LpBackend.Instance.NeedToShowNavigationDrawerSplitOrder() && (string)mDrawerList.GetItemAtPosition(args.Position) == LpBackend.Instance.GetSplitOrderCard().PreviewText)
				{
					LpBackend.Instance.Analytics.SIDEBAR_ITEM_SELECTED(LpBackend.Instance.GetSplitOrderCard().PreviewText);
					LpBackend.Instance.OnClickedCardOnMainScreen(LpBackend.Instance.GetSplitOrderCard().Id);
				}
				if (LpBackend.Instance.NeedToShowNavigationDrawerShowMenu() && (string)mDrawerList.GetItemAtPosition(args.Position) == LpBackend.Instance.GetShowMenuCard().PreviewText)
				{
					Engine.Instance.Analytics.SIDEBAR_ITEM_SELECTED(LpBackend.Instance.GetShowMenuCard().PreviewText);
					LpBackend.Instance.OnClickedCardOnMainScreen(LpBackend.Instance.GetShowMenuCard().Id);
				}

				if ((string)mDrawerList.GetItemAtPosition(args.Position) == I18N.NAVIGATION_MAIN)
				{
					LpBackend.Instance.Analytics.SIDEBAR_ITEM_SELECTED(I18N.GetKeyByValue(I18N.NAVIGATION_MAIN));
					intent = new Intent(this, typeof(MainScreenActivity));
					// ClearTop returns to an existing main screen in the task instead of stacking
					// a new one on top.
					intent.AddFlags(ActivityFlags.ClearTop);
				}
				if ((string)mDrawerList.GetItemAtPosition(args.Position) == I18N.NAVIGATION_ABOUT_US)
				{
					LpBackend.Instance.Analytics.SIDEBAR_ITEM_SELECTED(I18N.GetKeyByValue(I18N.NAVIGATION_ABOUT_US));
					intent = new Intent(this, typeof(InfoScreenActivity));
				}
				if ((string)mDrawerList.GetItemAtPosition(args.Position) == I18N.NAVIGATION_SHARE_WITH_FRIEND)
				{
					LpBackend.Instance.Analytics.SIDEBAR_ITEM_SELECTED(I18N.GetKeyByValue(I18N.NAVIGATION_SHARE_WITH_FRIEND));
					LpBackend.Instance.OnClickedInviteFriendOnNavigationDrawer();
				}
				if ((string)mDrawerList.GetItemAtPosition(args.Position) == I18N.NAVIGATION_SETTINGS)
				{
					LpBackend.Instance.Analytics.SIDEBAR_ITEM_SELECTED(I18N.GetKeyByValue(I18N.NAVIGATION_SETTINGS));
					LpBackend.Instance.OnClickedSettingOnNavigationDrawer();
				}
				if ((string)mDrawerList.GetItemAtPosition(args.Position) == I18N.NAVIGATION_TECHSUPPORT)
				{
					LpBackend.Instance.Analytics.SIDEBAR_ITEM_SELECTED(I18N.GetKeyByValue(I18N.NAVIGATION_TECHSUPPORT));
					LpBackend.Instance.OnClickedTechsupportOnNavigationDrawer();
				}
				if ((string)mDrawerList.GetItemAtPosition(args.Position) == DebugString)
				{
					LpBackend.Instance.Analytics.SIDEBAR_ITEM_SELECTED(DebugString);
					intent = new Intent(this, typeof(DebugActivity));
				}
				// The drawer closes before any new screen starts, so it is not left open when the
				// user comes back.
				if (_drawerLayout != null)
					_drawerLayout.CloseDrawer(FindViewById<View>(Resource.Id.drawer_content));
				if (intent != null)
					this.StartActivity(intent);
			};

		}

		private void UpdateNavigationMenuList()
		{
		}

		/// <summary>
		/// With a drawer open, back only closes it; a second press leaves the screen as usual.
		/// </summary>
		public override void OnBackPressed()
		{
			//RUS: Close drawer
			if (FindViewById<DrawerLayout>(Resource.Id.drawer_layout) != null)
			{
				if (FindViewById<DrawerLayout>(Resource.Id.drawer_layout).IsDrawerOpen((int)GravityFlags.Start))
				{
					FindViewById<DrawerLayout>(Resource.Id.drawer_layout).CloseDrawer((int)GravityFlags.Start);
				}
				else
				{
					base.OnBackPressed();
				}
			}
			else
			{
				base.OnBackPressed();
			}
		}

		protected override void OnStart()
		{
			base.OnStart();
			_canShowDialog = true;
			// Android starts a new screen before stopping the old one, so while moving between
			// screens ActiveActivity is still set and needResume stays false. It is null only when
			// the last screen stopped with no other started, meaning the app is coming back from
			// the background.
			bool needResume = LpFrontend.ActiveActivity == null;
			LpFrontend.ActiveActivity = this.Class.Name;
			UpdateNavigationMenuList();
			// The start screen and a stopped Engine are excluded; otherwise the backend is told of
			// the resume and all of the app's notifications are cleared.
			if (needResume && !(this is StartActivity) && Engine.IsRunning())
			{
				LpBackend.Instance.OnApplicationResumed();
				CancellUnwatchedNotifications();
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Republishes context and handler on every resume, because another activity may have
			// replaced them while this one was hidden.
			LpFrontend.Context = this;
			LpFrontend.Handler = Handler;
			_handler = new MessageHandler(this);
			// Tells the backend which screen is now in front, using GetCurrentScreenType.
			LpBackend.Instance.CurrentScreenType = GetCurrentScreenType();

			LpLogger.LOG_I(this.Class.Name + " OnResume()");
			Log.Debug("[BMP]", "Used mem: " + (Java.Lang.Runtime.GetRuntime().TotalMemory() - Java.Lang.Runtime.GetRuntime().FreeMemory()));

			LpBackend.Instance.OnScreenNavigatedForGoogleAnalytics(0);

		}

		protected override void OnPause()
		{
			base.OnPause();
			LpLogger.LOG_D(this.Class.Name + " OnPause()");
			// Records in milliseconds when a screen last paused.
			LpFrontend.ActivityLeftTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
		}

		protected override void OnStop()
		{
			base.OnStop();
			// Clears the name only when it still belongs to this activity; a screen that already
			// started has written its own name, which must be kept.
			if (this.Class.Name.Equals(LpFrontend.ActiveActivity))
				LpFrontend.ActiveActivity = null;
			LpLogger.LOG_D(this.Class.Name + " OnStop()");
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// After state is saved, CanShowDialog reports false until the next OnCreate or
			// OnStart.
			_canShowDialog = false;
		}

		protected override void OnDestroy()
		{
			if (this.Class.Name.Equals(LpFrontend.ActiveActivity))
				LpFrontend.ActiveActivity = null;
			LpLogger.LOG_D(this.Class.Name + " OnDestroy()");
			// Recycles every bitmap this activity decoded into its views. Iterator.Remove is used
			// to delete entries while walking the Java set, and a forced collection follows only
			// when something was recycled.
			if (_veiwsWithLoadedImages.Size() > 0)
			{
				IIterator i = _veiwsWithLoadedImages.Iterator();
				while (i.HasNext)
				{
					var view = (View)i.Next();
					RecycleImage(view);
					i.Remove();
				}
				System.GC.Collect();
			}
			try
			{
				// A WindowManagerBadTokenException from base teardown is caught and ignored.
				base.OnDestroy();
			}
			catch (WindowManagerBadTokenException e)
			{
			}
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			// Settings and share are always hidden. Points needs both _showPointsAction and the
			// hide_points_everywhere feature off, and shows the inflated points view; cart follows
			// _showCartAction.
			MenuInflater.Inflate(Resource.Menu.basic_navigation, menu);
			menu.FindItem(Resource.Id.action_settings).SetVisible(false);
			menu.FindItem(Resource.Id.action_points).SetActionView(_navigationView);
			menu.FindItem(Resource.Id.action_points).SetVisible(!LpBackend.Instance.IsFeatureActive("hide_points_everywhere") && _showPointsAction);
			menu.FindItem(Resource.Id.action_cart).SetVisible(_showCartAction);
			menu.FindItem(Resource.Id.action_share).SetVisible(false);
			return base.OnCreateOptionsMenu(menu);
		}

		public virtual async void SetShareActionIntent(Android.Support.V7.Widget.ShareActionProvider shareActionProvider)
		{
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// The home (up) button finishes this screen instead of navigating to a declared
			// parent.
			if (item.ItemId == Android.Resource.Id.Home)
			{
				Finish();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Does nothing when the points view was not found.
		/// </summary>
		public void SetPoints(string points)
		{
			if (_topPointsTextView != null)
			{
				_topPointsTextView.Text = points;
			}
		}

		/// <summary>
		/// With a null bundle it only refreshes the points; UPDATE_TYPE 102 also refreshes the
		/// navigation list first.
		/// </summary>
		protected virtual void OnContentUpdated(Bundle param = null)
		{
			if (param != null)
			{
				int which = param.GetInt("UPDATE_TYPE");
				if (which == 102)
				{
					UpdateNavigationMenuList();
				}
			}
			if (_showPointsAction && !LpBackend.Instance.IsFeatureActive("hide_points_everywhere"))
				SetPoints(LpBackend.Instance.Points.ToString());
		}

		/// <summary>
		/// The base version ignores the error; a derived screen can override it to react to code
		/// 117.
		/// </summary>
		protected virtual void OnEditTextError(string error, TextFieldErrorType type)
		{
		}

		/// <summary>
		/// The base version ignores progress updates from code 100.
		/// </summary>
		protected virtual void OnProgressBarUpdated(int progressValue)
		{
		}

		/// <summary>
		/// Returns early when nothing has focus; otherwise focus is cleared and the keyboard is
		/// hidden using that view's window token.
		/// </summary>
		public void HideSoftKeyboard()
		{
			var methodManager = (InputMethodManager)GetSystemService(InputMethodService);
			var focused = CurrentFocus;
			if (focused == null)
				return;
			focused.ClearFocus();
			methodManager.HideSoftInputFromWindow(focused.WindowToken, HideSoftInputFlags.None);
		}

		/// <summary>
		/// An image that is not loaded yet leaves the view's current picture untouched.
		/// </summary>
		public void LoadLPImage(View view, LPImage lpImage, Consts.ImageTypesToLoad type = Consts.ImageTypesToLoad.ImageView)
		{
			if (!lpImage.IsLoaded())
				return;
			byte[] bytes = lpImage.Image;

			LoadImage(view, bytes, type);
		}



		public void LoadImage(View view, byte[] image, Consts.ImageTypesToLoad type = Consts.ImageTypesToLoad.ImageView)
		{
			try
			{
				// A view that already holds an image has its old bitmap recycled and is dropped
				// from the set before the new decode. The view lets go of the recycled image, so
				// if the new load then fails it draws nothing rather than a recycled bitmap.
				if (_veiwsWithLoadedImages.Contains(view))
				{
					RecycleImage(view);
					_veiwsWithLoadedImages.Remove(view);
					if (view is ImageView)
						(view as ImageView).SetImageDrawable(null);
					else
						view.SetBackgroundDrawable(null);
				}

				// Too little heap means return with the view left empty if an earlier image was
				// just cleared.
				if (!HasEnoughHeapForImage(image))
				{
					return;
				}

				
				var bitmapFactoryOptions = new BitmapFactory.Options();

				// Use less quality for better memory optimization
				if (Consts.ImageTypesToLoad.QRcode.Equals(type))
				{
					bitmapFactoryOptions.InPreferredConfig = Bitmap.Config.Rgb565;
				}

				//decoding image
				Bitmap bmp = BitmapFactory.DecodeByteArray(image, 0, image.Length, bitmapFactoryOptions);
				// Bytes that do not decode into an image give a null bitmap, which is logged and
				// leaves the view empty.
				if (bmp == null)
				{
					LpLogger.LOG_E("Got null bitmap after decoding byte array");
					return;
				}

				//Drawing into ImageView
				if (Consts.ImageTypesToLoad.BackgroundImage.Equals(type))
				{
					view.SetBackgroundDrawable(new BitmapDrawable(bmp));
				}
				else
				{
					(view as ImageView).SetImageBitmap(bmp);
				}

				// A view joins the set only after its bitmap is in place, so RecycleImage sees
				// only bitmaps this method installed.
				_veiwsWithLoadedImages.Add(view);
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Error while creating image." + e);
			}
		}

		/// <summary>
		/// Cancels every notification the app has posted; a failure is logged at info level and
		/// does not reach the caller.
		/// </summary>
		public void CancellUnwatchedNotifications()
		{
			try {
				var notificationManager = GetSystemService (Context.NotificationService) as NotificationManager;
				notificationManager.CancelAll ();
			}
			catch (Exception e) {
				BackendLibrary.LogFolder.LpLogger.LOG_I ("Error while cancelling notifications " + e);
			}
		}

		/// <summary>
		/// Acts only on a focused field, restoring the standard material edit-text background: API
		/// 16 and later use the Background property, older versions use SetBackgroundDrawable.
		/// </summary>
		public void RestoreInputBackground(EditText inputEditText)
		{
			if (inputEditText.IsFocused)
			{
				if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBean)
				{
					inputEditText.Background = TintManager.GetDrawable(inputEditText.Context, Resource.Drawable.abc_edit_text_material);
				}
				else
				{
					inputEditText.SetBackgroundDrawable(TintManager.GetDrawable(inputEditText.Context, Resource.Drawable.abc_edit_text_material));
				}
			}
		}

		/// <summary>
		/// Decodes only the image bounds and compares the estimated pixel memory plus a 4 MiB
		/// margin with the heap still free below the maximum. A 1000x800 image at 4 bytes per pixel
		/// needs 3,200,000 + 4,194,304 = 7,394,304 bytes free. Any exception counts as not enough
		/// memory, so the image is skipped.
		/// </summary>
		protected static bool HasEnoughHeapForImage(byte[] image)
		{
			try
			{
				long maxMemory = Java.Lang.Runtime.GetRuntime().MaxMemory();
				long usedMemory = Java.Lang.Runtime.GetRuntime().TotalMemory() -
					Java.Lang.Runtime.GetRuntime().FreeMemory();

				var ops = new BitmapFactory.Options();
				ops.InJustDecodeBounds = true;
				BitmapFactory.DecodeByteArray(image, 0, image.Length, ops);

				int multiplicator = 4;//ARGB_8888 - per pixel

				if (ops.InPreferredConfig == Bitmap.Config.Alpha8)
					multiplicator = 1;
				if (ops.InPreferredConfig == Bitmap.Config.Rgb565)
					multiplicator = 2;

				double approxCanvasSize = ops.OutWidth * ops.OutHeight * multiplicator
					+ 4 * 1024 * 1024;

				Log.Debug("[BMP]", "Checking image to be size of: " + ops.OutWidth * ops.OutHeight * multiplicator);

				if (maxMemory - usedMemory < approxCanvasSize)
				{
					LpLogger.LOG_W("Don't have enough memory to display image. Currently using " + usedMemory + "b" +
					" of maximum " + maxMemory + "b.");
					return false;
				}

				return true;
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Got error in HasEnoughHeapForImage(byte[] image) " + e);
				return false;
			}
		}

		/// <summary>
		/// Takes the drawable from an ImageView or from the background of any other view. Each
		/// failed check throws and is logged here, so in that case nothing is recycled. The
		/// drawable's callback is cleared before the type check, so that step happens even when the
		/// drawable turns out not to be a BitmapDrawable.
		/// </summary>
		private void RecycleImage(View view)
		{
			try
			{
				if (view == null)
					throw new IllegalStateException("View is null");
				Drawable drawable;

				if (view is ImageView)
				{
					drawable = (view as ImageView).Drawable;
				}
				else
				{
					drawable = view.Background;
				}

				if (drawable == null)
					throw new IllegalStateException("Can't find drawable.");

				drawable.SetCallback(null);
				if (!(drawable is BitmapDrawable))
					throw new IllegalStateException("Trying to recycle bitmap that is not BitmapDrawable.");

				Bitmap bitmap = ((BitmapDrawable)drawable).Bitmap;

				if (bitmap == null)
					throw new IllegalStateException("bitmapDrawable.Bitmap is null.");

				if (bitmap.IsRecycled)
					throw new IllegalStateException("Trying to recycle bitmap that was recently recycled");

				bitmap.Recycle();
				drawable.Dispose();

			}
			catch (Exception e)
			{
				LpLogger.LOG_E("System.Exception while trying to recycle image: " + e);
			}
		}

		/// <summary>
		/// GetErrorDialog returns null for codes it has no dialog for, in which case nothing is
		/// shown; any exception is logged.
		/// </summary>
		public void OnGooglePlayUserRecoverableError(int connectionStatusCode)
		{
			try
			{
				var dialog = GooglePlayServicesUtil.GetErrorDialog(connectionStatusCode,
					this, 10600);
				if (dialog != null)
					dialog.Show();
			}
			catch (Exception e)
			{
				LpLogger.LOG_E("Exception while showing Google Play Services error dialog", e);
			}
		}

		/// <summary>
		/// Holds at most one progress dialog per activity at a time.
		/// </summary>
		private ProgressDialog _progressDialog;

		/// <summary>
		/// Nothing is shown while the activity is finishing. A dialog already on screen is
		/// dismissed and replaced, and back cannot cancel the new one, so it stays until
		/// RemoveProgressDialog or the next call here.
		/// </summary>
		public void ShowProgressDialog(string text)
		{
			if (IsFinishing)
				return;

			if (_progressDialog != null && _progressDialog.IsShowing)
			{
				_progressDialog.Dismiss();
			}

			_progressDialog = new ProgressDialog(this);
			_progressDialog.SetMessage(text);
			_progressDialog.SetCancelable(false);
			_progressDialog.Show();
		}

		public void RemoveProgressDialog()
		{
			if (_progressDialog != null)
			{
				_progressDialog.Dismiss();
			}
		}

		bool _preventQuitingOnMinimazeDailogIsShowingNow;

		public bool PreventQuitingOnMinimazeDailogIsShowingNow
		{
			get { return _preventQuitingOnMinimazeDailogIsShowingNow; }
			set { _preventQuitingOnMinimazeDailogIsShowingNow = value; }
		}

		/// <summary>
		/// The setter replaces the handler, but the next OnResume overwrites it with a new
		/// MessageHandler.
		/// </summary>
		public Handler Handler
		{
			get { return _handler; }
			set { _handler = value; }
		}

		/// <summary>
		/// Reading the property while it is false also logs a warning.
		/// </summary>
		public bool CanShowDialog
		{
			get
			{
				if (!_canShowDialog)
				{
					LpLogger.LOG_W("Can't show dialog!");
				}
				return _canShowDialog;
			}
			set { _canShowDialog = value; }
		}

		/// <summary>
		/// Java set of views whose bitmaps this activity decoded; LoadImage and OnDestroy use
		/// membership to decide which bitmaps to recycle.
		/// </summary>
		private HashSet _veiwsWithLoadedImages;

		public void GetKeyHash()
		{
			try
			{
				var pkgName = LpFrontend.Context.PackageName;
				foreach (var signature in PackageManager.GetPackageInfo(pkgName, PackageInfoFlags.Signatures).Signatures)
				{
					MessageDigest md = MessageDigest.GetInstance("SHA");
					md.Update(signature.ToByteArray());
				}
			} catch (Exception e) { }
		}

		/// <summary>
		/// Group and card id are stored first so StartLikeGroup can use them, either now or once a
		/// login has finished.
		/// </summary>
		private string _facegroupId;
		private bool _facebookAccessTokenRecieved;
		private int _facebookCardId;
		/// <summary>
		/// Likes immediately when the social account is already logged in, otherwise goes to the
		/// login path.
		/// </summary>
		public void LikeFacebookWithNativeApp(string fullLink, string successMessage, string groupId, int id)
		{
			_facegroupId = groupId;
			_facebookCardId = id;
			if (LpBackend.Instance.IsLoggedIn(SocialAccount.SocialNetworkType.Facebook))
			{
				StartLikeGroup();
			}
			else
			{
				FacebookLoginWithApp();
			}
		}

		/// <summary>
		/// Wraps the title and body in an HTML page tinted with the app text color. The body margin
		/// is the horizontal activity margin, tripled on screens 480 px wide or less: a 16 px
		/// margin becomes 48 px there and stays 16 px on a 1080 px screen. Title and text go into
		/// the markup as they are.
		/// </summary>
		protected void LoadTextToDetailsView(string text, string title, WebView webView)
		{
			Color color = Resources.GetColor(Resource.Color.app_text_color);
			var htmlCode =
					"<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\"\n" +
					"   \"http://www.w3.org/TR/html4/strict.dtd\">"+
					"<html><head></head>"+
					"<body style='margin:" + Resources.GetDimensionPixelSize(Resource.Dimension.activity_horizontal_margin)*(LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx() <= 480 ? 3 : 1) + "px;padding:0;'>"+
					"<font style='font-size: 16pt;font-family: Roboto; color: rgba(" + color.R + "," + color.G + "," + color.B + "," + color.A + ")'>" +
					"<p>" + title + "</p></font>" +
					"<font style='font-size: 10pt;font-family: Roboto;line-height: 1.6; color: rgba(" + color.R+","+color.G+","+color.B+","+color.A+")'>" + text+"</font>"+
					"</body></html>";
			LoadHtmlToWebView(htmlCode, webView);
		}

		/// <summary>
		/// Above API 19 the single-column layout is set. Content loads with no base URL and the
		/// page is drawn over a transparent background with caching off; API 11 to 18 render the
		/// WebView in a software layer.
		/// </summary>
		protected void LoadHtmlToWebView(string html, WebView webView)
		{
			if ((int)Build.VERSION.SdkInt > 19)
			{
				webView.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
			}
			webView.LoadDataWithBaseURL(null, html, "text/html", "UTF-8", null);
			webView.SetBackgroundColor(Color.Transparent);
			webView.Settings.SetRenderPriority(WebSettings.RenderPriority.High);
			webView.Settings.CacheMode = CacheModes.NoCache;
			if ((int)Build.VERSION.SdkInt > 10 && (int)Build.VERSION.SdkInt < 19)
			{
				webView.SetLayerType(Android.Views.LayerType.Software, null);
			}

		}

		private void StartLikeGroup()
		{
			LpLogger.LOG_I("Will perform facebook like with native app. GID: " + _facegroupId);
			LpBackend.Instance.FacebookAccount.AddLike(new Like(_facebookCardId, _facegroupId, false, true));
			var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("fb://page/" + _facegroupId));
			StartActivity(intent);
		}

		/// <summary>
		/// A successful package lookup means the package is installed; NameNotFoundException means
		/// it is not.
		/// </summary>
		protected bool IsPackageInstalled(string packagename)
		{
			try
			{
				PackageManager.GetPackageInfo(packagename, PackageInfoFlags.Activities);
				return true;
			} catch (PackageManager.NameNotFoundException e)
			{
				return false;
			}
		}

		/// <summary>
		/// Subtracts only the status bar, not the action bar: 1920 px minus a 72 px status bar
		/// gives 1848 px.
		/// </summary>
		public int GetUsableScreenHeightPx()
		{
			return GetScreenHeightPx() - GetStatusBarHeightPx();
		}

		public int GetScreenHeightPx()
		{
			DisplayMetrics dm = new DisplayMetrics();


			WindowManager.DefaultDisplay.GetMetrics(dm);
			return dm.HeightPixels;
		}

		/// <summary>
		/// Same lookup as GetActionBarHeight: the theme's actionBarSize in pixels, or 0 if it is
		/// missing.
		/// </summary>
		public int GetActionBarHeightPx()
		{
			TypedValue typedValue = new TypedValue();

			if (Theme.ResolveAttribute(Resource.Attribute.actionBarSize, typedValue, true))
			{
				return TypedValue.ComplexToDimensionPixelSize(typedValue.Data, Resources.DisplayMetrics);
			}
			return 0;
		}

		public int GetStatusBarHeightPx()
		{
			// Looks up the platform's status_bar_height dimension by name; an id of 0 means it is
			// not defined, and the method then returns 0.
			int resourceId = Resources.GetIdentifier ("status_bar_height", "dimen", "android");
			if (resourceId > 0)
			{
				return Resources.GetDimensionPixelSize (resourceId);
			}
			return 0;
		}

		public void FacebookLoginWithApp()
		{
			
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}
	}
}
