/*
 * Builds a themed dialog for one backend message, looked up by id. The message's visual type
 * decides the body: plain text, a number field, a checkbox prompt, a single-choice list, a star
 * rating with a comment, HTML, or a card image with text. Dialog ids 9 to 12 build a share layout
 * instead. NewInstance stores both ids as arguments, and OnCreateDialogView inflates every
 * candidate view into fields, attaches only the ones needed and wires the buttons to the message's
 * callbacks. The answer getters read those fields afterwards, while OnStart and OnDetach report
 * the start and end of showing to the backend.
 */
using System;
using Android.App;
using Android.OS;
using Frontend.Helpers;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Backend.ModelFolder.Cards;
using Android.Graphics;
using System.Collections.Generic;
using Android.Text;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using Android.App.Admin;
using BackendLibrary.SocialNetworks;
using BackendLibrary.LogFolder;
using Frontend.Activities;
using Android.Support.V4.App;
using BackendLibrary.Backend.Exceptions;
using Android.Content;
using Android.Webkit;
using Frontend.Customviews;

namespace Frontend.Fragments
{
	/// <summary>
	/// One fragment serves four message interfaces, so the backend can show several message kinds
	/// through it and later query whichever answer applies.
	/// </summary>
	public class StyledDialogFragment : BaseDialogFragment, IPlainMessage, IMessageWithTextField, IMessageSelectAnswer, IMessageWithCheckBox
	{
		private TextView _messageText;
		private EditText _userInput;

		private CustomRatingLayout _userRating;

		private TextView _checkboxText;
		private CheckBox _checkBox;

		private ListView _choiceListView;

		private ImageView _cardImageView;

		private WebView _webView;
		/// <summary>
		/// Stays null when the backend has no message with the given id; OnStart and OnDetach then
		/// skip their backend calls.
		/// </summary>
		private BackendLibrary.Backend.Utils.Messages.Message _message;

		/// <summary>
		/// Holds the chosen item's text, not its index; it is set from CurrentSelectedIndex when
		/// built and replaced on each row tap.
		/// </summary>
		private string _getSelectorAnswer;

		/// <summary>
		/// Only the two ids go into the Bundle, so the message object is fetched again from the
		/// backend every time the dialog view is created.
		/// </summary>
		public static StyledDialogFragment NewInstance(int dialogId, long messageId)
		{
			StyledDialogFragment f = new StyledDialogFragment();
			Bundle b = new Bundle();
			b.PutInt("DIALOG_ID_BUTTON", dialogId);
			b.PutLong("MESSAGE_ID", messageId);
			f.Arguments = b;

			return f;
		}

		public override void OnCreateDialogView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// On the share path (dialog ids 9 to 12) this same MESSAGE_ID argument is reused as a
			// card id by OnCreateSocialNetwoksDialog.
			_message = LpBackend.Instance.GetMessageById(Arguments.GetLong("MESSAGE_ID"));

			// Only these five logic types raise the StartActivity flag, but OnDetach clears it for
			// every message.
			if (_message != null && Activity is StartActivity)
			{
				if (_message.LogicType == MessageLogicType.AskAboutPromoCode || _message.LogicType == MessageLogicType.PleaseEnterPromoCode ||
				    _message.LogicType == MessageLogicType.OldSelectCity || _message.LogicType == MessageLogicType.SelectLanguage || _message.LogicType == MessageLogicType.WrongPromoCode)
				{
					(Activity as StartActivity).PreventQuitingOnMinimazeDailogIsShowingNow = true;
				}
			}

			try
			{
				ContextThemeWrapper context = new ContextThemeWrapper(Activity, Resource.Style.StyledDialogFragmentTheme);

				// Every candidate body is inflated here with no parent and kept in a field,
				// whether or not it is shown. The switch below attaches only what the visual type
				// needs, so the getters still find a view to read.
				View messageView = inflater.CloneInContext(context).Inflate(Resource.Layout.Dialog_fragment_plain, null);
				_messageText = messageView.FindViewById<TextView>(Resource.Id.dialogFragmentPlainTextView);

				View editTextView = inflater.CloneInContext(context).Inflate(Resource.Layout.Dialog_fragment_edittext, null);
				_userInput = editTextView.FindViewById<EditText>(Resource.Id.dialogFragmentEdittextEditText);

				View ratingLayoutView = inflater.CloneInContext(context).Inflate(Resource.Layout.Layout_feedback_rating, null);
				_userRating = ratingLayoutView.FindViewById<CustomRatingLayout>(Resource.Id.dialogFeedbackLayoutCRL);

				View cardTextView = inflater.CloneInContext(context).Inflate(Resource.Layout.Dialog_fragment_cardtext, null);
				_cardImageView = cardTextView.FindViewById<ImageView>(Resource.Id.dialogFragmentCardTextimageView);

				View htmlMessageView = inflater.CloneInContext(context).Inflate(Resource.Layout.Dialog_fragment_html, null);
				_webView = htmlMessageView.FindViewById<WebView>(Resource.Id.dialogHtmlMessageWebView);

				// The choice list and the scroll view come from the base class's RootView, not
				// from an inflated body. The scroll view is made visible by default and hidden
				// only for the selection case.
				_choiceListView = RootView.FindViewById<ListView>(Resource.Id.dialogFragmentChoiceListView);
				// This blank view is as tall as the floating_message_border dimension and pads the
				// bottom of the list.
				View footer = new View(Activity)
				{
					LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent,
						Activity.Resources.GetDimensionPixelSize(Resource.Dimension.floating_message_border))

				};
				// The footer is added as not selectable, so taps on the padding never count as a
				// choice.
				_choiceListView.AddFooterView(footer, "", false);
				RootView.FindViewById<ScrollView>(Resource.Id.dialogFragmentScrollView).Visibility = ViewStates.Visible;


				View checkboxViewContainer = inflater.CloneInContext(context).Inflate(Resource.Layout.Dialog_fragment_checkbox, null);
				_checkBox = checkboxViewContainer.FindViewById<CheckBox>(Resource.Id.dialogFragmentCheckBox);
				_checkboxText = checkboxViewContainer.FindViewById<TextView>(Resource.Id.dialogFragmentCheckboxTextView);

				// Dialog ids 9 to 12 skip the message-driven layout entirely. They return before
				// any message button or body is set, so nothing below uses _message on that path.
				if (Arguments.GetInt("DIALOG_ID_BUTTON") == 10
					|| Arguments.GetInt("DIALOG_ID_BUTTON") == 9
					|| Arguments.GetInt("DIALOG_ID_BUTTON") == 12
					|| Arguments.GetInt("DIALOG_ID_BUTTON") == 11)
				{
					OnCreateSocialNetwoksDialog(container);
					return;
				}

				// A button is added only when its text is non-empty. Each one calls the message's
				// callback before Dismiss, so the views are still readable while the callback
				// runs.
				if (!string.IsNullOrEmpty(_message.PositiveButtonText))
				{
					SetPositiveButton(_message.PositiveButtonText, (sender, args) =>
						{
							_message.OkButtonClicked();
							Dismiss();
						});
				}


				if (!string.IsNullOrEmpty(_message.NegativeButtonText))
				{
					SetNegativeButton(_message.NegativeButtonText, (sender, args) =>
					{
						_message.CancelButtonClicked();
						Dismiss();
					});
				}

				// The log-sending button appears only for a failed first launch, and only when the
				// backend says it is needed.
				if (_message.LogicType == MessageLogicType.FirstLaunchFailedUp && LpBackend.Instance.NeedToShowSendLogsViaEmailButton())
				{
					SetNeutralButton(BackendLibrary.Utils.i18n.I18N.SEND_ERROR_LOGS, (sender, args) =>
						{
							LpBackend.Instance.SendErrorLogsViaEmail();
							Dismiss();
						});
				}

				// A visual type with no case here adds no body view, so the dialog keeps only its
				// buttons.
				switch (_message.VisualType)
				{
					case MessageVisualType.HtmlMessage:
						// The message must be an ApplicationMessage here. Otherwise the as-cast
						// gives null, and the NullReferenceException is logged and rethrown by the
						// catch below.
						SetTitle((_message as ApplicationMessage).Header);
						container.AddView(htmlMessageView);
						LoadTextToDetailsView(_message.Text, _webView);
						break;

					case MessageVisualType.PlainTextMessage:
						_messageText.Text = _message.Text;
						SetTitle(null);
						if (_message.LogicType == MessageLogicType.AskAboutNativeAppAndroid)
						{
							Cancelable = true;
						}
						else if (_message.LogicType == MessageLogicType.ServerTextWithCard)
						{
							// A missing card breaks out of the whole case before messageView is
							// added. When the card exists, its image goes above the text.
							Card card = LpBackend.Instance.GetCard((_message as ServerMessage).CardId);
							if (card == null)
								break;
							container.AddView(cardTextView);
							// The preview is decoded from bytes only if they are already loaded;
							// otherwise the image view stays empty.
							if (card.PreviewImage.IsLoaded())
							{
								_cardImageView.SetImageBitmap(BitmapFactory.DecodeByteArray(card.PreviewImage.Image, 0, card.PreviewImage.Image.Length));
							}
						}
						container.AddView(messageView);
						break;
					case MessageVisualType.MessageWithTextField:
						SetTitle(null);
						_messageText.Text = _message.Text;
						_userInput.InputType = InputTypes.ClassNumber;
						container.AddView(messageView);
						container.AddView(editTextView);
						// Shows the keyboard as soon as the dialog opens and pans the window so
						// the field stays visible.
						Dialog.Window.SetSoftInputMode(SoftInput.StateVisible | SoftInput.AdjustPan);	// set soft keyboard auto open
						break;
					case MessageVisualType.MessageWithCheckBox:
						SetTitle(null);
						_messageText.Text = _message.Text;
						container.AddView(messageView);
						// The checkbox view is never attached; this button is what ticks it. It
						// does so before the cancel callback runs, so GetCheckBoxState returns
						// true from then on.
						SetNeutralButton((_message as ApplicationMessage).DoNotDisturbText.ToUpper(), (sender, args) =>
						{
							_checkBox.Checked = true;
							_message.CancelButtonClicked();
							Dismiss();
						});
						break;
					case MessageVisualType.MessageWithSelection:

						View customTittle = inflater.Inflate(Resource.Layout.Dialog_fragment_choice_tittle, null);
						var tittleTextView = customTittle.FindViewById<TextView>(Resource.Id.dialogFragmentChoiceTittleTextView);

						// The title header takes list position 0, so every data row sits one
						// position later. That is why the preselected index is checked at
						// currentSelectedIndex + 1 while selectionList is indexed without the
						// offset. For example, index 2 is checked at position 3.
						_choiceListView.AddHeaderView(customTittle, "", false);
						_choiceListView.ChoiceMode = ChoiceMode.Single;

						SetTitle(_message.Text, tittleTextView, customTittle);

						List<string> selectionList = (_message as ApplicationMessage).SelectionList;
						_choiceListView.Adapter = new DialogArrayAdapter<string>(context, Resource.Layout.DialogFragment_choice_row, Android.Resource.Id.Text1, selectionList);
						int currentSelectedIndex = (_message as ApplicationMessage).CurrentSelectedIndex;
						// A negative index means nothing is preselected, so OK stays disabled
						// until a row is tapped.
						if (currentSelectedIndex < 0)
						{
							PositiveButton.Enabled = false;
						}
						else
						{
							_choiceListView.SetItemChecked(currentSelectedIndex + 1, true);
							_getSelectorAnswer = selectionList[currentSelectedIndex];
							PositiveButton.Enabled = true;
						}
						// The raw list position already counts the header, so GetItemAtPosition
						// returns the tapped string directly.
						_choiceListView.ItemClick += (sender, args) =>
						{
							var adapter = (string) _choiceListView.GetItemAtPosition(args.Position);
							_getSelectorAnswer = adapter;
							PositiveButton.Enabled = true;
						};
						// The list replaces the scroll view rather than sitting inside it.
						RootView.FindViewById<ScrollView>(Resource.Id.dialogFragmentScrollView).Visibility = ViewStates.Gone;
						_choiceListView.Visibility = ViewStates.Visible;
						break;
						
					// The comment field starts hidden and appears once a rating exists, either a
					// stored rating above 0 or the first change of the bar. OK is disabled if the
					// rating is below MinimalFeedbackAfterBCRatingWithoutComment and the comment
					// is empty. It is also disabled if a non-empty comment fails
					// IsFeedbackCommentAdequate. For example, with a minimum of 4, a rating of 2
					// needs a comment, while a rating of 4 can be sent without one.
					case MessageVisualType.MessageWithStarsAndTextField:
						SetTitle(_message.Text);

						_userInput.SetMaxLines(5);
						_userInput.SetMinLines(2);
						_userInput.Visibility = ViewStates.Gone;

						// Repeats both rules on every keystroke, checking adequacy only when the
						// text is non-empty.
						_userInput.TextChanged += ((sender, args) =>
						{
							PositiveButton.Enabled = true;
							if (_userRating.Rating < LpBackend.Instance.MinimalFeedbackAfterBCRatingWithoutComment && string.IsNullOrEmpty(_userInput.Text))
							{
								PositiveButton.Enabled = false;
							}	
							if (_userInput.Text.Length > 0 && !LpBackendUtils.IsFeedbackCommentAdequate(_userInput.Text))
							{
								PositiveButton.Enabled = false;
							}
						});
						// Restores the rating and the matching hint from the backend's current
						// feedback message, if there is one.
						if (LpBackend.Instance.CurrentFeedbackMessage != null)
						{
							_userRating.Rating = LpBackend.Instance.CurrentFeedbackMessage.CurrentRating;
							if (_userRating.Rating < LpBackend.Instance.MinimalFeedbackAfterBCRatingWithoutComment && string.IsNullOrEmpty(_userInput.Text))
							{
								_userInput.Hint = BackendLibrary.Utils.i18n.I18N.LEAVE_COMMENT_WHY_LOW_RATE;
							}
							else
							{
								_userInput.Hint = BackendLibrary.Utils.i18n.I18N.YOU_CAN_LEAVE_COMMENT_HERE;
							}
							if (LpBackend.Instance.CurrentFeedbackMessage.CurrentRating > 0)
							{
								_userInput.Visibility = ViewStates.Visible;
							}
						}
						// Sets the starting OK state. Only the low-rating rule matters here,
						// because the freshly inflated field is still empty.
						if (_userRating.Rating < LpBackend.Instance.MinimalFeedbackAfterBCRatingWithoutComment && string.IsNullOrEmpty(_userInput.Text))
						{
							PositiveButton.Enabled = false;
						}
						else
						{
							PositiveButton.Enabled = true;
						}
						_userRating.RatingBarChange += ((sender, args) =>
						{
							// A rating of 0 is raised to 1, so the bar never reports 0 once it has
							// been touched. The first change shows the comment field and moves
							// focus to it.
							if (_userRating.Rating == 0)
								_userRating.Rating = 1;
							if (_userInput.Visibility == ViewStates.Gone)
							{
								_userInput.Hint = BackendLibrary.Utils.i18n.I18N.YOU_CAN_LEAVE_COMMENT_HERE;
								_userInput.Visibility = ViewStates.Visible;
								_userInput.RequestFocus();
								PositiveButton.Enabled = true;
							}	
							if (_userRating.Rating < LpBackend.Instance.MinimalFeedbackAfterBCRatingWithoutComment)
							{
								_userInput.Hint = BackendLibrary.Utils.i18n.I18N.LEAVE_COMMENT_WHY_LOW_RATE;
							}
							else
							{
								_userInput.Hint = BackendLibrary.Utils.i18n.I18N.YOU_CAN_LEAVE_COMMENT_HERE;
							}
							// OK is first enabled, and then either failing rule switches it back
							// off, in the same order as the text handler.
							PositiveButton.Enabled = true;
							if (_userRating.Rating < LpBackend.Instance.MinimalFeedbackAfterBCRatingWithoutComment && string.IsNullOrEmpty(_userInput.Text))
							{
								PositiveButton.Enabled = false;
							}
							if (_userInput.Text.Length > 0 && !LpBackendUtils.IsFeedbackCommentAdequate(_userInput.Text))
							{
								PositiveButton.Enabled = false;
							}
						});

						container.AddView(ratingLayoutView);
						container.AddView(editTextView);
						break;
				}
			}
			catch (NullReferenceException ex)
			{
				// Logs the message id and text when they are known, then rethrows, so creating the
				// dialog still fails for the caller.
				LpLogger.LOG_E("Caught NullReferenceException while creating StyledDialogFragment for message " + (_message == null ? "unknoun" : _message.Id + " " + _message.Text), ex);
				throw ex;
			}
		}


		/// <summary>
		/// Wraps the text in a minimal HTML 4.01 page whose font colour is built from the
		/// common_primary_text colour's components. The text is inserted as it stands, so it may
		/// carry its own markup.
		/// </summary>
		protected void LoadTextToDetailsView(string text, WebView webView)
		{
			Android.Graphics.Color borderColor = Resources.GetColor(Resource.Color.common_primary_text);

			string html = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.01//EN\"\n   \"http://www.w3.org/TR/html4/strict.dtd\">" +
				@"<html><head></head><body style='margin:0;padding:0;'><font style='font-size: 10pt;font-family: Roboto;line-height: 1.6; color: rgba(" + borderColor.R + "," + borderColor.G + "," + borderColor.B + "," + borderColor.A + ")'>" + text + @"</font></body></html>";
			LoadHtmlToWebView(html, webView);
		}

		protected void LoadHtmlToWebView(string html, WebView webView)
		{
			#pragma warning disable 618
			if ((int)Build.VERSION.SdkInt > 19)
				webView.Settings.SetLayoutAlgorithm(WebSettings.LayoutAlgorithm.SingleColumn);
			#pragma warning restore 618

			// Loads the page as UTF-8 HTML with no base URL and no history URL.
			webView.LoadDataWithBaseURL(null, html, "text/html"
			                            , "UTF-8", null);
			webView.SetBackgroundColor(Color.Transparent);
			WebSettings is1 = webView.Settings;
			is1.SetRenderPriority(WebSettings.RenderPriority.High);
			is1.CacheMode = CacheModes.NoCache;
			// The software layer is used only on API levels 11 through 18.
			if ((int)Build.VERSION.SdkInt > 10 && (int)Build.VERSION.SdkInt < 19)
				webView.SetLayerType(LayerType.Software, null);
		}

		/// <summary>
		/// Reports the message as showing each time the fragment starts; OnDetach sends the
		/// matching end call.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();
			if (_message != null)
			{
				LpBackend.Instance.OnMessageStartShowing(_message.Id);
			}
		}

		/// <summary>
		/// Builds the share dialog for ids 9 to 12. The card comes from MESSAGE_ID cast to int and
		/// must be an InviteFriendCard. Id 11 takes its wall text for one network type and every
		/// other id for another. Each id sets its own icon glyph and positive action: ids 9, 10 and
		/// 12 post the possibly edited text with the card's link and then dismiss, while 11 only
		/// dismisses.
		/// </summary>
		private void OnCreateSocialNetwoksDialog(ViewGroup container)
		{
			View view = LayoutInflater.From(Activity).Inflate(Resource.Layout.Dialog_fragment_inviteshare, null);
			EditText input = view.FindViewById<EditText>(Resource.Id.dialogFragmentInviteShareEditText);
			InviteFriendCard card = LpBackend.Instance.GetCard((int)Arguments.GetLong("MESSAGE_ID")) as InviteFriendCard;
			input.Text = Arguments.GetInt("DIALOG_ID_BUTTON") == 11 ?
				card.GetWallText(BackendLibrary.SocialNetworks.SocialAccount.SocialNetworkType.Twitter) : card.GetWallText(SocialAccount.SocialNetworkType.Vkontakte);
			TextView socialIcon = view.FindViewById<TextView>(Resource.Id.dialogFragmentInviteSocialIconTv);
			socialIcon.SetTypeface(FontsLoader.LoadTypeface(socialIcon.Context, "icon_fonts.ttf"), TypefaceStyle.Normal);
			// Stays null only if the id matches no case below, which the caller's check on 9 to 12
			// rules out.
			EventHandler onPositiveButtonPressed = null;

			SetTitle(BackendLibrary.Utils.i18n.I18N.INVITE_FRIEND_SHARE_VIA_SOCIAL_NETWORKS);
			switch (Arguments.GetInt("DIALOG_ID_BUTTON"))
			{
				case 10:
					socialIcon.Text = "U";
					onPositiveButtonPressed = (sender, args) =>
					{
							BackendLibrary.SocialNetworks.Facebook.FacebookPost.PostMessage(LpBackend.Instance.FacebookAccount,
								new SocialMessage(input.Text.ToString(), card.LpLink));
							Dismiss();
					};
					break;
				case 9:
					socialIcon.Text = "T";
					onPositiveButtonPressed = (sender, args) =>
					{
							BackendLibrary.SocialNetworks.Vkontakte.VkontaktePost.PostMessage(LpBackend.Instance.VkontakteAccount,
								new SocialMessage(input.Text.ToString(), card.LpLink));
							Dismiss();
					};
					break;
				case 12:
					socialIcon.Text = "a";
					onPositiveButtonPressed = (sender, args) =>
					{
							BackendLibrary.SocialNetworks.Odnoklassniki.OdnoklassnikiPost.PostMessage(LpBackend.Instance.OdnoklassnikiAccount,
								new SocialMessage(input.Text.ToString(), card.LpLink));
							Dismiss();
					};
					break;
				case 11:
					socialIcon.Text = "X";
					onPositiveButtonPressed = (sender, args) => { Dismiss(); };
					break;
			}
			container.AddView(view);

			SetPositiveButton(BackendLibrary.Utils.i18n.I18N.POST, onPositiveButtonPressed);
			SetNegativeButton(BackendLibrary.Utils.i18n.I18N.CANCEL, (sender, args) => { Dismiss(); });
			// Unlike the message dialogs above, the share dialog is made cancelable.
			Cancelable = true;

		}


		public void ShowMessage()
		{
			ShowFragment();
		}

		/// <summary>
		/// Each getter catches any exception, such as a field that is still null because the view
		/// was never built. It then returns a default: false, an empty string or 0.
		/// </summary>
		public bool GetCheckBoxState()
		{
			try
			{
				return _checkBox.Checked;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public string GetSelectorAnswer()
		{
			try
			{
				return _getSelectorAnswer;
			}
			catch (Exception)
			{
				return "";
			}
		}

		public string GetTextFieldAnswer()
		{
			try
			{
				return _userInput.Text;
			}
			catch (Exception)
			{
				return "";
			}
		}

	    public int GetRatingNumber()
	    {
	        try
	        {
	            return _userRating.Rating;
	        }
	        catch (Exception)
	        {
	            return 0;
	        }
	    }


		/// <summary>
		/// Clears the StartActivity flag whether or not this message raised it, then reports to the
		/// backend that showing has ended.
		/// </summary>
		public override void OnDetach()
		{
			base.OnDetach();
			if (Activity is StartActivity)
			{
				(Activity as StartActivity).PreventQuitingOnMinimazeDailogIsShowingNow = false;
			}

			if (_message != null)
			{
				LpBackend.Instance.OnMessageEndShowing(_message.Id);
			}
		}

	}

	/// <summary>
	/// Copies ArrayAdapter's constructors but also keeps the context, the row layout and the
	/// text-view id. GetView uses them to inflate rows through the dialog theme. A text-view id of
	/// 0 means the root of the row layout is itself the TextView.
	/// </summary>
	public class DialogArrayAdapter<T> : ArrayAdapter
	{
		Context _context;
		int _resource;
		int _textViewResourceId;

		/// <summary>
		/// Constructor the runtime uses to wrap an existing Java object; it leaves the fields
		/// unset.
		/// </summary>
		protected DialogArrayAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{}

		public DialogArrayAdapter(Context context, int resource) : base(context, resource)
		{
			_context = context;
			_resource = resource;
			_textViewResourceId = 0;
		}

		public DialogArrayAdapter(Context context, int resource, int textViewResourceId) : base(context, resource, textViewResourceId)
		{
			_context = context;
			_resource = resource;
			_textViewResourceId = textViewResourceId;
		}

		public DialogArrayAdapter(Context context, int resource, int textViewResourceId, System.Collections.IList objects) : base(context, resource, textViewResourceId, objects)
		{
			_context = context;
			_resource = resource;
			_textViewResourceId = textViewResourceId;
		}

		public DialogArrayAdapter(Context context, int resource, int textViewResourceId, Java.Lang.Object[] objects) : base(context, resource, textViewResourceId, objects)
		{
			_context = context;
			_resource = resource;
			_textViewResourceId = textViewResourceId;
		}

		public DialogArrayAdapter(Context context, int resource, System.Collections.IList objects) : base(context, resource, objects)
		{
			_context = context;
			_resource = resource;
			_textViewResourceId = 0;
		}

		public DialogArrayAdapter(Context context, int resource, Java.Lang.Object[] objects) : base(context, resource, objects)
		{
			_context = context;
			_resource = resource;
			_textViewResourceId = 0;
		}

		/// <summary>
		/// Reuses convertView when one is given; otherwise it inflates a new row through a theme
		/// wrapper built from the stored context. A ClassCastException from finding the TextView is
		/// rethrown as IllegalStateException. The item's ToString becomes the row text.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view;
			TextView text;
			if (convertView == null) {
				var inflater = (LayoutInflater)_context.GetSystemService("layout_inflater");
				ContextThemeWrapper context = new ContextThemeWrapper(_context, Resource.Style.StyledDialogFragmentTheme);
				view = inflater.CloneInContext(context).Inflate(_resource, null);

			} else {
				view = convertView;
			}

			try {
				if (_textViewResourceId == 0) {
					text = (TextView)view;
				} else {
					text = (TextView)view.FindViewById(_textViewResourceId);
				}
			} catch (Java.Lang.ClassCastException e) {
				throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView", e);
			}

			var item = GetItem(position);
			text.Text = item.ToString();

			return view;
		}
	}
}
