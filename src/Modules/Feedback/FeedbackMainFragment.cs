/*
 * Shows a dialog that collects a star rating, a comment and optionally an outlet for a backend
 * message, then reports OK or cancel back to that message. OnCreateView looks the message up by
 * the id stored by NewInstance, reads from it whether to open in full or half view and whether
 * outlet picking is offered, and wires every control. OnStart then lays out and slides in the
 * panel in the chosen mode, and the first star change in half view grows it to full view. An
 * outlet chosen in the map fragment or the search activity comes back through SetSelectedOutlet.
 * The IMessageWithStarsAndTextField getters expose the live rating, comment and outlet id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.Utils;
using BackendLibrary.LogFolder;
using Frontend;
using Frontend.Customviews;
using Frontend.Helpers;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Text;
using BackendLibrary;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;
using Android.Animation;
using Fragment = Android.Support.V4.App.Fragment;
using DialogFragment = Android.Support.V4.App.DialogFragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Message = BackendLibrary.Backend.Utils.Messages.Message;


namespace Modules.Feedback {
    public class FeedbackMainFragment : DialogFragment, IMessageWithStarsAndTextField {

        /// <summary>
        /// Duration in milliseconds shared by the height animation, the close slide and both
        /// opening slides.
        /// </summary>
        private const int ANIMATION_DURATION_SHORT = 250;

        /// <summary>
        /// Set once in OnCreate; used as the off-screen Y for sliding in and out, and as the base
        /// of the full-view target height.
        /// </summary>
        private int _usableScreenHeight;
        /// <summary>
        /// Every animation branch compares the SDK level with this value; below it, layout changes
        /// are applied at once with no animation.
        /// </summary>
        private int ANDROID_MINSDK_LEVEL_TO_ANIMATE = 14; // Impossible to animate in Froyo > because of lack of ObjectAnimation
        
        /// <summary>
        /// -1 means no outlet is selected. It starts from ServerMessage.LastOutletId, is set on
        /// auto-select or SetSelectedOutlet, and is reset to -1 when the selection is cleared.
        /// </summary>
        public int LastOutletId = -1;
        /// <summary>
        /// Stays 0 until a star is chosen or a previous rating is restored; the Rate button rejects
        /// any value of 0 or less.
        /// </summary>
        private int _rating;
        /// <summary>
        /// Also flips to true after the first star change, so the half-to-full expansion runs only
        /// once.
        /// </summary>
        private bool _isStartFromFullView;
        private bool _needToShowOutletsButton;
        private Message _message;
        private Outlet _selectedOutlet;
        private View _animatingView;
        
        private EditText _feedbackEditText;
        private EditText _feedbackOutletText;
        private Button _mapButton;
        
        //Create instance
        public static FeedbackMainFragment NewInstance(int dialogId, long messageId) {
            FeedbackMainFragment fragment = new FeedbackMainFragment();
            Bundle args = new Bundle();
            args.PutInt("DIALOG_ID_BUTTON", dialogId); // For listener to know what button was clicked
            args.PutLong("MESSAGE_ID", messageId);
            fragment.Arguments = args;
            return fragment;
        }
        
        //Called when a fragment is first attached to its activity. onCreate(Bundle) will be called after this.
        public override void OnCreate(Bundle savedInstanceState) {
            // The dialog style is set before base.OnCreate so that it applies to the dialog the
            // fragment creates.
            SetStyle(StyleNoTitle, Resource.Style.HalfViewDialog);
            base.OnCreate(savedInstanceState);
            //Height that can be used for fragment. Top bar must be subtracted (StatusBar)
            _usableScreenHeight = (Activity as BaseActivity).GetUsableScreenHeightPx();
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            // The message is fetched again each time the view is created, so later handlers act on
            // this instance.
            _message = LpBackend.Instance.GetMessageById(Arguments.GetLong("MESSAGE_ID"));

            _needToShowOutletsButton = true;
            
            if (_message is ServerMessage) {
                LastOutletId = (_message as ServerMessage).LastOutletId;
            }
            // A message that is not a ServerMessage is expected to be an ApplicationMessage, which
            // gives the same two flags.
            if (_message is ServerMessage) {
                _isStartFromFullView = (_message as ServerMessage).IsFullView;
                _needToShowOutletsButton = (_message as ServerMessage).NeedToShowOutletsButtonFeedback;
            } else {
                _isStartFromFullView = (_message as ApplicationMessage).IsFullView;
                _needToShowOutletsButton = (_message as ApplicationMessage).NeedToShowOutletsButtonFeedback;
            }
            
            ViewGroup rootView = inflater.Inflate(Resource.Layout.message_with_stars_textfield, container, false) as ViewGroup;
            // This panel is the view that every layout and animation method resizes, repositions
            // or slides.
            _animatingView = rootView.FindViewById<View>(Resource.Id.dialog_feedback_main_view);

            
            TextView dialogText = rootView.FindViewById<TextView>(Resource.Id.dialog_text);
            dialogText.Text = _message.Text;
            
            TextView btnNotRate = rootView.FindViewById<TextView>(Resource.Id.dialog_cancel);
            btnNotRate.Text = I18N.LEAVE_FEEDBACK_NOT_THIS_TIME.ToUpper();
            // Declining still notifies the message through CancelButtonClicked before the panel
            // slides out.
            btnNotRate.Click += (sender, args) => {
                _message.CancelButtonClicked();
                CloseFragment();
            };

            TextView hintText = rootView.FindViewById<TextView>(Resource.Id.dialog_rating_hint_text);
            
            CustomRatingLayout userRating = rootView.FindViewById<CustomRatingLayout>(Resource.Id.dialog_stars);
            // A change to 0 is pushed back to 1, so the stars can never be cleared. The hint is
            // chosen against the backend threshold; for example, with a threshold of 4, a rating
            // of 3 asks why the rating is low. The first change in half view expands the panel.
            userRating.RatingBarChange += (sender, args) => {
                if (userRating.Rating == 0) {
                    userRating.Rating = 1;
                }
                hintText.Text = userRating.Rating < LpBackend.Instance.MinimalFeedbackAfterBCRatingWithoutComment ? I18N.LEAVE_COMMENT_WHY_LOW_RATE : I18N.YOU_CAN_LEAVE_COMMENT_HERE;
                _rating = userRating.Rating;
                if (!_isStartFromFullView) {
                    SwitchFromHalfViewToFull();    
                    _isStartFromFullView = true;
                }
            };

            TextInputLayout outletInputLayout = rootView.FindViewById<TextInputLayout>(Resource.Id.feedback_outlet_input_layout);
            TextInputLayout inputLayout = rootView.FindViewById<TextInputLayout>(Resource.Id.feedback_input_layout);
            outletInputLayout.SetHint(I18N.FEEDBACK_OUTLET_PLACEHOLDER);
            inputLayout.SetHint(I18N.FEEDBACK_PLACEHOLDER);

            _feedbackOutletText = rootView.FindViewById<EditText>(Resource.Id.feedback_outlet);
            _feedbackEditText = rootView.FindViewById<EditText>(Resource.Id.feedback_edittext);

            _mapButton = rootView.FindViewById<Button>(Resource.Id.feedback_map);

            // The label is one character drawn in the icon font. "!" is shown while the field is
            // empty, and a tap opens the map; "l" is shown while it is filled, and a tap clears
            // the selection.
            Typeface iconFont = FontsLoader.LoadTypeface(_mapButton.Context, "icon_fonts.ttf");
            _mapButton.SetTypeface(iconFont, TypefaceStyle.Normal);
            _mapButton.Text = "!";
            
            // An empty field opens the map. Otherwise the selection is cleared, LastOutletId
            // returns to -1, and the button is hidden again when there are fewer than 5 outlets.
            _mapButton.Click += (sender, args) => {
                if (string.IsNullOrWhiteSpace(_feedbackOutletText.Text)) {
                    ShowOutletsMapView();
                    return;
                }
                _mapButton.Text = "!";
                _selectedOutlet = null;
                LastOutletId = -1;
                _feedbackOutletText.Text = "";
                _mapButton.Visibility = LpBackend.Instance.Outlets.Count < 5 ? ViewStates.Gone : ViewStates.Visible;
            };

            // Tapping the outlet field opens the searchable list instead of the keyboard-driven
            // text.
            _feedbackOutletText.Click += (sender, args) => {
                ShowOutletsListView();
            };

            View outletView = rootView.FindViewById<View>(Resource.Id.feedback_outlet_view);

            // With 0 outlets the row is hidden. With 1 outlet it is hidden and that outlet is
            // auto-selected. With 2 to 4 outlets the row is shown but the map button is not, so
            // picking goes only through the list. With 5 or more outlets both are shown.
            List<Outlet> outlets = LpBackend.Instance.Outlets;
            if (outlets.Count == 0) {
                outletView.Visibility = ViewStates.Gone;
            } else {
                if (outlets.Count == 1) {
                    outletView.Visibility = ViewStates.Gone;
                    _selectedOutlet = outlets[0];
                    LastOutletId = _selectedOutlet.Id;
                }

                if (outlets.Count < 5) {
                    _mapButton.Visibility = ViewStates.Gone;
                }
            }

            // The message flag can hide the row even when outlets exist; an outlet auto-selected
            // above stays selected.
            if (!_needToShowOutletsButton) {
                outletView.Visibility = ViewStates.Gone;
            }
            
            // This also fires when SetSelectedOutlet or the clear action sets the text, so the map
            // button glyph and visibility always follow the field.
            _feedbackOutletText.TextChanged += (sender, args) => {
                if (string.IsNullOrWhiteSpace(_feedbackOutletText.Text)) {
                    _mapButton.Text = "!";
                    _mapButton.Visibility = outlets.Count < 5 ? ViewStates.Gone : ViewStates.Visible;
                } else {
                    _mapButton.Text = "l";
                    _mapButton.Visibility = ViewStates.Visible;
                }
            };

            Button btnOkay = rootView.FindViewById<Button>(Resource.Id.dialog_positive);
            btnOkay.Text = I18N.RATE.ToUpper();
            // The checks run in this order: a rating is required; a non-empty comment must pass
            // IsFeedbackCommentAdequate; a rating below the backend threshold also needs a
            // comment. For example, with a threshold of 3, a rating of 2 with no comment gets
            // PLEASE_ENTER_FEEDBACK_COMMENT, while a rating of 4 with no comment is accepted.
            btnOkay.Click += (sender, args) => {
                if (_rating <= 0) {
                    LpBackend.Instance.Frontend.ShowPopup(I18N.PLEASE_ENTER_FEEDBACK_RATING);
                } else if (!string.IsNullOrWhiteSpace(_feedbackEditText.Text) && !LpBackendUtils.IsFeedbackCommentAdequate(_feedbackEditText.Text)) {
                    LpBackend.Instance.Frontend.ShowPopup(I18N.FEEDBACK_ENTER_ADEQUATE_COMMENT);
                } else if (_rating < LpBackend.Instance.MinimalFeedbackAfterBCRatingWithoutComment && string.IsNullOrWhiteSpace(_feedbackEditText.Text)) {
                    LpBackend.Instance.Frontend.ShowPopup(I18N.PLEASE_ENTER_FEEDBACK_COMMENT);
                } else {
                    _message.OkButtonClicked();
                    CloseFragment();
                }
            };

            //Toolbar
            var toolbar = rootView.FindViewById<Toolbar>(Resource.Id.toolbar_main);
            // The toolbar is only shown in full view; its back arrow cancels the message like the
            // decline button does.
            if (toolbar != null) {
                toolbar.Title = I18N.FEEDBACK_HEADER;
                Drawable backArrow = Resources.GetDrawable(Resource.Drawable.abc_ic_ab_back_mtrl_am_alpha);
                backArrow.SetColorFilter(Resources.GetColor(Resource.Color.card_color), PorterDuff.Mode.SrcIn);
                toolbar.NavigationIcon = backArrow;
                toolbar.SetTitleTextColor(Resources.GetColor(Resource.Color.card_color));
                toolbar.NavigationClick +=
                    (sender, args) => {
                        _message.CancelButtonClicked();
                        CloseFragment();
                    };
            }

            //If it is for calling fragment from full view (towards changing star), we don't want to change values in order to see past one
            if (_isStartFromFullView && LpBackend.Instance.CurrentFeedbackMessage != null && LpBackend.Instance.CurrentFeedbackMessage.CurrentRating > 0) {
                // When reopening in full view, the rating already held by CurrentFeedbackMessage
                // is shown instead of starting empty.
                _rating = LpBackend.Instance.CurrentFeedbackMessage.CurrentRating;
                userRating.Rating = _rating;
            }

            // Ratings above 3 get the neutral hint and ratings 1 to 3 get the low-rating hint; an
            // unset rating (0) is then switched back to the neutral hint.
            hintText.Text = _rating > 3 ? I18N.YOU_CAN_LEAVE_COMMENT_HERE : I18N.LEAVE_COMMENT_WHY_LOW_RATE;
            if (_rating <= 0) {
                hintText.Text = I18N.YOU_CAN_LEAVE_COMMENT_HERE;
            }

            //closing feedback, if showed fullscreen, on back_key press
            Dialog.KeyPress += (sender, args) => {
                // Back cancels the message and dismisses the dialog at once, skipping the
                // slide-out that CloseFragment plays.
                if (args.KeyCode == Keycode.Back) {
                    // Cancel button also should be pressed on message in order not to show it again
                    _message.CancelButtonClicked();
                    
                    Dialog.Dismiss();
                }
            };
            return rootView;
        }

        /// <summary>
        /// Grows the panel from its current height to the usable height minus the action bar
        /// height. For example, 1800 − 112 gives 1688 px over 250 ms. When the animation ends,
        /// SetUpFullScreenLayoutParams replaces the fixed height with match_parent and shows the
        /// full-view controls.
        /// </summary>
        private void SwitchFromHalfViewToFull() {

            if ((int) Build.VERSION.SdkInt >= ANDROID_MINSDK_LEVEL_TO_ANIMATE) {

                var valueAnimator = ValueAnimator.OfInt(_animatingView.Height, _usableScreenHeight - (Activity as BaseActivity).GetActionBarHeightPx());

                // Assigning LayoutParameters again on each frame is what makes the new height take
                // effect and trigger a relayout.
                valueAnimator.Update += (o, eventArgs) => {
                    int value = (int) eventArgs.Animation.AnimatedValue;
                    ViewGroup.LayoutParams layoutParams = _animatingView.LayoutParameters;
                    layoutParams.Height = value;
                    _animatingView.LayoutParameters = layoutParams;
                };

                valueAnimator.SetDuration(ANIMATION_DURATION_SHORT);

                valueAnimator.AnimationEnd += (sender, args) => {
                    SetUpFullScreenLayoutParams();
                    _animatingView.Invalidate();
                };
                valueAnimator.Start();
            } else {
                SetUpFullScreenLayoutParams();
            }
            // This runs right after Start, not when the animation ends; the end handler
            // invalidates again.
            _animatingView.Invalidate();
        }

        /// <summary>
        /// Slides the panel down to Y = usable height, which is off screen, and dismisses only in
        /// the end action so the slide is visible; below the SDK limit it dismisses at once.
        /// </summary>
        private void CloseFragment() {
            if ((int) Build.VERSION.SdkInt >= ANDROID_MINSDK_LEVEL_TO_ANIMATE) {
                // animate
                _animatingView.Animate().Y(_usableScreenHeight).SetDuration(ANIMATION_DURATION_SHORT).WithEndAction(new Java.Lang.Runnable(Dismiss));    
            } else {
                Dismiss();
            }
            
        }

        /// <summary>
        /// Passes this fragment so the map can report a choice through SetSelectedOutlet. The map
        /// is shown through the frontend context's fragment manager, which must be a BaseActivity.
        /// </summary>
        public void ShowOutletsMapView() {
            FeedbackMapFragment mapFragment = new FeedbackMapFragment(this);
            FragmentTransaction transaction = ((Frontend.LpFrontend.Context as BaseActivity).SupportFragmentManager.BeginTransaction());
            mapFragment.Show(transaction, "map_fragment");
        }

        /// <summary>
        /// The search activity receives this fragment through a static field, which has to be set
        /// before StartActivity.
        /// </summary>
        private void ShowOutletsListView() {
            FeedbackSearchActivity.FeedbackMainFragment = this;
            var intent = new Intent(LpFrontend.Context, typeof(FeedbackSearchActivity));
            LpFrontend.Context.StartActivity(intent);
        }

        /// <summary>
        /// Shows the full-view controls (toolbar, feedback_up, Rate), hides the decline button, and
        /// makes the panel fill its parent from the top. It uses the fragment's View, so it is only
        /// valid after OnCreateView.
        /// </summary>
        private void SetUpFullScreenLayoutParams() {
            View.FindViewById<View>(Resource.Id.toolbar_main).Visibility = ViewStates.Visible;
            View.FindViewById<View>(Resource.Id.dialog_cancel).Visibility = ViewStates.Gone;
            View.FindViewById<View>(Resource.Id.feedback_up).Visibility = ViewStates.Visible;
            View.FindViewById<Button>(Resource.Id.dialog_positive).Visibility = ViewStates.Visible;
                    
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);
            layoutParams.AddRule(LayoutRules.AlignParentTop);
            _animatingView.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// The full layout is applied first; the panel is then placed below the usable area and
        /// slid up to Y = 0.
        /// </summary>
        private void OpenFullScreenFragment() {
            // set the fragment's size to full screen
            SetUpFullScreenLayoutParams();

            // animate return fragment to its place
            if ((int) Build.VERSION.SdkInt >= ANDROID_MINSDK_LEVEL_TO_ANIMATE) {
                _animatingView.SetY(_usableScreenHeight);
                _animatingView.Invalidate();
                _animatingView.Animate().Y(0f).SetDuration(ANIMATION_DURATION_SHORT);   
            }
            
        }

        /// <summary>
        /// Half view shows only the text, the stars and the decline button; Rate stays hidden until
        /// a star change expands the panel. The panel is measured at the exact screen width with an
        /// unspecified height and slid from below the screen until its bottom meets the usable
        /// height. For example, with a usable height of 1800 and a measured height of 600, it moves
        /// from 2400 to 1200.
        /// </summary>
        private void OpenHalfScreenFragment() {
            View.FindViewById<View>(Resource.Id.toolbar_main).Visibility = ViewStates.Gone;
            View.FindViewById<View>(Resource.Id.dialog_cancel).Visibility = ViewStates.Visible;
            View.FindViewById<View>(Resource.Id.feedback_up).Visibility = ViewStates.Gone;
            View.FindViewById<Button>(Resource.Id.dialog_positive).Visibility = ViewStates.Gone;

            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.WrapContent);
            layoutParams.AddRule(LayoutRules.AlignParentBottom);

            _animatingView.LayoutParameters = layoutParams;

            // animate return fragment to its place
            if ((int) Build.VERSION.SdkInt >= ANDROID_MINSDK_LEVEL_TO_ANIMATE) {
                int widthSpec = View.MeasureSpec.MakeMeasureSpec(LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx(), MeasureSpecMode.Exactly);
                _animatingView.Measure(widthSpec, 0);

                _animatingView.SetY(_usableScreenHeight + _animatingView.MeasuredHeight); //Measured because we are coming from precending layout anyway..
                _animatingView.Invalidate();
                _animatingView.Animate().Y(_usableScreenHeight - _animatingView.MeasuredHeight).SetDuration(ANIMATION_DURATION_SHORT);
            }
        }


        //Called when the DialogFragment is visible to the user.
        public override void OnStart() {
            base.OnStart();

            if (_isStartFromFullView) {
                OpenFullScreenFragment();
            } else {
                OpenHalfScreenFragment();    
            }
        }

        public void ShowMessage()
        {
            ShowFragment();
        }

        /// <summary>
        /// Any exception while beginning or committing the transaction is logged and swallowed, so
        /// the dialog simply does not appear.
        /// </summary>
        public void ShowFragment() {
            try
            {
                FragmentTransaction transaction =
                    ((Frontend.LpFrontend.Context as BaseActivity).SupportFragmentManager.BeginTransaction());
                Show(transaction, "dialog");
            }
            catch (System.Exception e)
            {
                LpLogger.LOG_E("Cant show " + GetType().Name, e);
            }
		}

        /// <summary>
        /// Reads the live EditText, so the view must already exist.
        /// </summary>
        public String GetTextFieldAnswer() {
            return _feedbackEditText.Text;
        }
        public int GetRatingNumber() {
            return _rating;
        }
        public int GetSelectedOutletId() {
            return LastOutletId;
        }

        /// <summary>
        /// Setting the text fires the TextChanged handler as well. SetAllCaps(false) keeps the "l"
        /// glyph from being uppercased into a different character. The outlet must be non-null.
        /// </summary>
        public void SetSelectedOutlet(Outlet outlet) {
            _selectedOutlet = outlet;
            LastOutletId = _selectedOutlet.Id;
            _feedbackOutletText.Text = outlet.Name;
            _mapButton.Text = "l";
            _mapButton.SetAllCaps(false);
            _mapButton.Visibility = ViewStates.Visible;
        }
    }
}
