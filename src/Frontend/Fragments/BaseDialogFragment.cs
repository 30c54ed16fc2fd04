/*
 * Builds a full-screen, non-cancelable dialog fragment whose subclasses supply only the body and
 * the buttons. OnCreateView inflates a shared root layout, clears the button fields, lets the
 * subclass fill the container through OnCreateDialogView, then lays out whatever buttons were set
 * with ProceedWithButtons. SetTitle and the Set...Button helpers read RootView, so they work only
 * once OnCreateView has inflated it, and buttons set after ProceedWithButtons has run are never
 * added to the layout. If building the view throws, the error is logged and the dialog dismisses
 * itself in OnStart. ShowFragment skips the show when this instance is already in the fragment
 * manager.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.LogFolder;
using System;
using Frontend.Helpers;
using Android.Support.V4.App;
using Android.Content;
using Android.Views.InputMethods;

namespace Frontend.Fragments
{
    /// <summary>
    /// Subclasses implement OnCreateDialogView and may override ProceedWithButtons or ShowFragment.
    /// The button fields are protected, so an override can inspect or replace them.
    /// </summary>
    public abstract class BaseDialogFragment : DialogFragment
    {
        /// <summary>
        /// Корневая View фрагмента для диалога.
        /// </summary>
        protected ViewGroup RootView;

        /// <summary>
        /// Контейнер фрагмента для диалога.
        /// </summary>
        private ViewGroup _container;

        /// <summary>
        /// Кнопка Positive в диалоге. Если установлена, то окажется справа.
        /// </summary>
        protected TextView PositiveButton;

        /// <summary>
        /// Кнопка Negative в диалоге. Если установлена, то окажется справа.
        /// </summary>
        protected TextView NegativeButton;

        /// <summary>
        /// Кнопка Neutral в диалоге.
        /// </summary>
        protected TextView NeutralButton;

        /// <summary>
        /// Флаг ошибки создания диалога.
        /// </summary>
        private bool _failedToCreate;

        /// <summary>
        /// Every dialog shown through ShowFragment gets this same tag, and the duplicate check
        /// there compares the fragment found under it with the current instance.
        /// </summary>
        protected const string CommonDialogTag = "dialog";

        /// <summary>
        /// Создание View диалога.
        /// </summary>
        public abstract void OnCreateDialogView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState);

        /// <summary>
        /// Создание фрагмента для диалога.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {

            // Set here, before the dialog object is created, so the dialog has no title bar and
            // uses the options dialog theme.
            SetStyle(DialogFragment.StyleNoTitle, Resource.Style.OptionsDialogTheme);
            base.OnCreate(savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
            // _failedToCreate is set by OnCreateView when building the view threw. The dialog is
            // removed as soon as it starts, and the state-loss variant does not throw if the
            // activity has already saved its state.
            if (_failedToCreate)
            {
                DismissAllowingStateLoss();
            }
        }

        /// <summary>
        /// Создание View фрагмента для диалога.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            
            // Layouts inflated through localInflater pick up the dialog theme. The subclass hook
            // below still receives the caller's original inflater.
            var contextThemeWrapper = new ContextThemeWrapper(Activity, Resource.Style.OptionsDialogTheme);
            LayoutInflater localInflater = inflater.CloneInContext(contextThemeWrapper);
            try
            {
				// Inflated without a parent, so the layout params the XML gives the root itself
				// are not applied. The window size is set explicitly further down.
				RootView = (ViewGroup)localInflater.Inflate(Resource.Layout.DialogRootViewFragment, null);
                _container = RootView.FindViewById<ViewGroup>(Resource.Id.container);
                // Back presses and taps outside do not dismiss the dialog, so it has to be closed
                // from code, such as a button handler.
                Cancelable = false;
                RootView.FindViewById<Android.Widget.ListView>(Resource.Id.listview).Visibility = ViewStates.Gone;
                var scrollView = RootView.FindViewById<ScrollView>(Resource.Id.scroll);
                scrollView.Visibility = ViewStates.Visible;
                // Cleared so a recreated view does not reuse buttons still parented to an older
                // buttons row, because adding such a view would throw. The Set...Button calls in
                // OnCreateDialogView then inflate fresh buttons.
                PositiveButton = NegativeButton = NeutralButton = null;
                // The subclass must put its body into _container and call the Set...Button methods
                // here. ProceedWithButtons runs right after and places only the buttons set by
                // then.
                OnCreateDialogView(inflater, _container, savedInstanceState);
                ProceedWithButtons();
                // -1 is MatchParent, so the window fills the screen in both directions.
                Dialog.Window.SetLayout(-1, -1);
                return RootView;
            }
            catch (Exception exc)
            {
                LpLogger.LOG_E("Super error in OnCreateView of " + Class.SimpleName, exc);
                _failedToCreate = true;
                // A fresh copy of the root layout is returned so the fragment still has a view.
                // RootView may be left partly built, and OnStart dismisses the dialog.
                return localInflater.Inflate(Resource.Layout.DialogRootViewFragment, null);
            }
        }

        /// <summary>
        /// Adds the set buttons to the buttons row and restacks them in one column when their
        /// natural widths do not fit side by side. For example, a 720 px screen with 16 px padding
        /// gives 688. With three buttons, button_padding 8 and button_spacing 8, availableSpace =
        /// 688 - 3*8 - 2*8 - 1*8 = 640. Buttons measuring 250, 200 and 220 total 670, which exceeds
        /// that, so they are stacked.
        /// </summary>
        protected virtual void ProceedWithButtons()
        {
            var buttonsContainer = RootView.FindViewById<LinearLayout>(Resource.Id.buttons_container);
            // The screen width minus the dialog padding on both sides.
            int viewMaximumWidth = LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx()-(2*Activity.Resources.GetDimensionPixelSize(Resource.Dimension.padding));
            Dialog.Window.DecorView.Measure(View.MeasureSpec.MakeMeasureSpec(LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx(), MeasureSpecMode.AtMost),View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
			int neutralButtonWidth = 0, neutralButtonCount = 0;
            if (NeutralButton != null)
            {
                // Buttons are added in the order neutral, negative, positive, so in a horizontal
                // row the positive button ends up rightmost.
                buttonsContainer.AddView(NeutralButton);
                // Measure(0, 0) passes unspecified specs, which gives each button its natural,
                // unconstrained width.
                NeutralButton.Measure(0, 0);
                neutralButtonWidth = NeutralButton.MeasuredWidth;
                neutralButtonCount = 1;
            }
			int activeButtonWidth = 0, activeButtonCount = 0;
            if (NegativeButton != null)
            {
                buttonsContainer.AddView(NegativeButton);
                NegativeButton.Measure(0, 0);
                activeButtonWidth = NegativeButton.MeasuredWidth;
                activeButtonCount = 1;
            }
            int positiveButtonWidth = 0, positiveButtonCount = 0;
            if (PositiveButton != null)
            {
                buttonsContainer.AddView(PositiveButton);
                PositiveButton.Measure(0, 0);
                positiveButtonWidth = PositiveButton.MeasuredWidth;
                positiveButtonCount = 1;
            }
			var buttonMargin = Activity.Resources.GetDimensionPixelSize(Resource.Dimension.button_spacing);
			var buttonInnerMargin = Activity.Resources.GetDimensionPixelSize(Resource.Dimension.button_padding);
			// The button_spacing term counts only when a positive button exists. The activeButton
			// variables hold the negative button.
			int availableSpace = viewMaximumWidth - (positiveButtonCount+activeButtonCount+neutralButtonCount) * buttonInnerMargin - 2 * buttonInnerMargin - positiveButtonCount * buttonMargin;            
            // This is the sum of the natural widths of the buttons present. Each count is 0 or 1,
            // so a missing button adds nothing, and with no buttons at all the row stays
            // horizontal.
            int minimumButtonWidth = positiveButtonWidth*positiveButtonCount + activeButtonWidth*activeButtonCount + neutralButtonWidth*neutralButtonCount;
            if (availableSpace < minimumButtonWidth)
            {
                buttonsContainer.RemoveAllViews();
                // In the column the order is positive, negative, neutral from top to bottom.
                buttonsContainer.Orientation = Orientation.Vertical;
                if (PositiveButton != null)
                {
                    buttonsContainer.AddView(PositiveButton);
                }
                if (NegativeButton != null)
                {
                    buttonsContainer.AddView(NegativeButton);
                }
                if (NeutralButton != null)
                {
                    buttonsContainer.AddView(NeutralButton);
                }
            }
        }

        /// <summary>
        /// Действия по отображению View фрагмента для диалога.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // This runs before every frame, not once, so the divider and bottom spacing follow the
            // content height as it changes.
            view.ViewTreeObserver.PreDraw += (sender, args) => {
                var scrollView = RootView.FindViewById<ScrollView>(Resource.Id.scroll);
                if (_container.Visibility == ViewStates.Visible)
                {
                    var dialogContent = RootView.FindViewById<ViewGroup>(Resource.Id.dialog_content);
                    int scrollHeight = scrollView.Height;
                    // Content taller than the scroll view means it scrolls, so a divider separates
                    // it from the buttons and the bottom space gets button_padding height.
                    if (dialogContent.Height > scrollHeight)
                    {
                        RootView.FindViewById(Resource.Id.buttons_divider).Visibility = ViewStates.Visible;
                        RootView.FindViewById(Resource.Id.buttons_bottom_space).LayoutParameters.Height = view.Context.Resources.GetDimensionPixelSize(Resource.Dimension.button_padding);
                        return;
                    }
                    // The content fits, so there is no divider and the bottom space is shown with
                    // button_spacing height.
                    RootView.FindViewById(Resource.Id.buttons_divider).Visibility = ViewStates.Gone;
                    RootView.FindViewById(Resource.Id.buttons_bottom_space).Visibility = ViewStates.Visible;
                    RootView.FindViewById(Resource.Id.buttons_bottom_space).LayoutParameters.Height = view.Context.Resources.GetDimensionPixelSize(Resource.Dimension.button_spacing);
                }
            };
        }

        /// <summary>
        /// Добавить заголовок.
        /// </summary>
        /// <param name="title">заголовок.</param>
        public void SetTitle(string title)
        {
            // Works only after OnCreateView has inflated RootView, normally when called from
            // OnCreateDialogView.
            SetTitle(title, RootView.FindViewById<TextView>(Resource.Id.dialog_header), RootView.FindViewById(Resource.Id.dialog_header_container));
        }

        /// <summary>
        /// Добавить заголовок.
        /// </summary>
        /// <param name="title">Текст заголовка.</param>
        /// <param name="dialogHeader">View заголовка.</param>
        /// <param name="dialogContainer">контейнер для заголовка.</param>
        public void SetTitle(string title, TextView dialogHeader, View dialogContainer)
        {
            // A null title hides the whole header container. An empty string keeps the header
            // visible with empty text.
            if (title != null)
            {
                dialogContainer.Visibility = ViewStates.Visible;
                dialogHeader.Text = title;
            }
            else
            {
                dialogContainer.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
		/// Добавление позитивной кнопки в диалог. позитивная кнопка всегда справа
        /// </summary>
        /// <param name="text">Текст на кнопке.</param>
        /// <param name="handler">Обработчик.</param>
        public void SetPositiveButton(string text, System.EventHandler handler)
        {
			var buttonsContainer = RootView.FindViewById<LinearLayout>(Resource.Id.buttons_container);
            // The button is created once per view and reused. A repeated call replaces the text but adds
            // another handler, so earlier handlers keep firing.
            if (PositiveButton == null)
            {
				// Inflated with the buttons row as parent only to get layout params.
				// ProceedWithButtons attaches it later.
				PositiveButton = (TextView)LayoutInflater.From(Activity).Inflate(Resource.Layout.StandartButtonTextView, buttonsContainer, false);
            }
            // text must not be null. It is upper-cased using the current culture.
            PositiveButton.Text = text.ToUpper();
			PositiveButton.Click += handler;
        }

        /// <summary>
        /// Добавление негативной кнопки в диалог. негативная кнопка - всегда кнопка справа
        /// </summary>
        /// <param name="text">Текст на кнопке.</param>
        /// <param name="handler">Обработчик.</param>
        public void SetNegativeButton(string text, System.EventHandler handler)
        {
			var buttonsContainer = RootView.FindViewById<LinearLayout>(Resource.Id.buttons_container);
            // Same reuse rule as the positive button: the button is created once per view, its
            // text is replaced, and its handlers accumulate.
            if (NegativeButton == null)
            {
				NegativeButton = (TextView)LayoutInflater.From(Activity).Inflate(Resource.Layout.StandartButtonNegativeTextView, buttonsContainer, false);
            }
            NegativeButton.Text = text.ToUpper();
			NegativeButton.Click += handler;
        }

        /// <summary>
        /// Добавление нейтральной кнопки в диалог.
        /// </summary>
        /// <param name="text">Текст на кнопке.</param>
        /// <param name="handler">Обработчик.</param>
        public void SetNeutralButton(string text, System.EventHandler handler)
        {
            var buttonsContainer = RootView.FindViewById<LinearLayout>(Resource.Id.buttons_container);
            if (NeutralButton == null)
            {
                // Uses the same layout as the negative button, so the two look alike and differ
                // only in position.
                NeutralButton = (TextView)LayoutInflater.From(Activity).Inflate(Resource.Layout.StandartButtonNegativeTextView, buttonsContainer, false);
            }
            NeutralButton.Text = text.ToUpper();
            NeutralButton.Click += handler;
        }

		/// <summary>
		/// Shows the dialog on the activity held by LpFrontend.Context. It does nothing when that
		/// context is not a BaseActivity, is finishing, or reports CanShowDialog as false.
		/// </summary>
		public virtual void ShowFragment()
		{
			try
			{
				BaseActivity activity = LpFrontend.Context as BaseActivity;
				if ((activity!=null)&&(!activity.IsFinishing)&&(activity.CanShowDialog)  )
				{
					Android.Support.V4.App.Fragment tagFragment = activity.SupportFragmentManager.FindFragmentByTag(CommonDialogTag);
					// The dialog is already shown under the common tag or already present in the
					// manager. Showing it again would add this instance twice, which the fragment
					// manager does not allow.
					if (this.Equals(tagFragment))
					{
						return;
					}
					if (activity.SupportFragmentManager.Fragments != null)
					{
						foreach (Android.Support.V4.App.Fragment fragment in activity.SupportFragmentManager.Fragments)
						{
							if (this.Equals(fragment))
							{
								return;
							}
						}
					}
					FragmentTransaction ft = activity.SupportFragmentManager.BeginTransaction();
					// Show commits the transaction itself, tagging the dialog with
					// CommonDialogTag.
					base.Show(ft, CommonDialogTag);
				}
			}
			catch (Exception exc)
			{
				// Failures are logged and the dialog is simply not shown, for example when the
				// commit comes after the activity has saved its state.
				LpLogger.LOG_E("Cant show " + Class.SimpleName, exc);
			}
		}
    }
}
