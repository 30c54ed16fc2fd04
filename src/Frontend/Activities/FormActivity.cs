/*
 * Builds a question form at runtime for one of three screens (personal info, delivery form or form
 * card), picked by an intent extra, and passes the answers to LpBackend when the single accent
 * button is pressed. OnCreate picks the questions, header, button text, optional EULA row and done
 * action for the screen. It then inflates one shared row layout per question, shows only the
 * widget that fits the question's type, and tags the row with the question's id and type. Those
 * tags tie the class together: OnSaveInstanceState walks the rows to store each value as a string
 * keyed by question id, OnCreate reads those strings back ahead of any earlier answer, and
 * GetAnswers turns the rows into question proxies. Date and time rows open picker dialogs, and the
 * row being edited waits in _currentDateTimePickerView until OnDateSet or OnTimeSet writes the
 * chosen value into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Android.Accounts;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.LogFolder;
using BackendLibrary.QuestionProxy;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Fragments;
using Frontend.Helpers;
using Type = BackendLibrary.Backend.ModelFolder.Questions.QuestionType;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class FormActivity : BaseActivity, DatePickerDialog.IOnDateSetListener, TimePickerDialog.IOnTimeSetListener
    {
        /// <summary>
        /// Read from the intent in OnCreate and returned by both GetCurrentScreenType and the
        /// ApplicationScreenType property; it also picks the date picker's starting value and
        /// whether OnDestroy saves the delivery form.
        /// </summary>
        private ApplicationScreenType _applicationScreenType;
        /// <summary>
        /// Questions shown on the screen, in row order; each one becomes one child of
        /// _questionsContainer.
        /// </summary>
        private List<Question> _questions;
        private string _headerText;
        private string _doneButtonText;
        private string _eulaText;
        /// <summary>
        /// True only when the intent extra asks not to exit the app on close; it hides the action
        /// bar, drops the header and switches the button text on the personal info screen.
        /// </summary>
        private bool _canGoBack;
        private bool _needToShowEULA;
        private WhenShow _whenShow;
        /// <summary>
        /// Set by the screen-type switch in OnCreate and run by the accent button, so GetAnswers is
        /// only called at click time and reads the widgets' current values.
        /// </summary>
        private Action _onDoneButtonAction;
        private FormCard _formCard;

        private LinearLayout _questionsContainer;
        /// <summary>
        /// The date or time input waiting for a picker result. It is set just before a dialog is
        /// shown and cleared by OnDateSet or OnTimeSet once it has been written, so only one field
        /// can be waiting at a time.
        /// </summary>
        private TextView _currentDateTimePickerView;
        private Button _doneFormButton;

        /// <summary>
        /// Used both as the EULA row's id tag and, as the string "-100", as that row's key in the
        /// saved-state bundle.
        /// </summary>
        private const int IdTagForEula = -100;

        /// <summary>
        /// Mirrors the EULA checkbox through its CheckedChange handler and is passed along when the
        /// delivery checkout is completed.
        /// </summary>
        private bool _isEulaChecked;

        /// <summary>
        /// Saves each row's current value as a string under its question id, and OnCreate later
        /// reads these back. Text-style rows save their text and toggles save "true" or "false". A
        /// combobox is saved only when an item is selected, so a combobox with no selection gets no
        /// key and falls back to its entered answer on restore. The EULA row is tagged as a Toggle,
        /// so its checkbox state is saved here under "-100" with no special case.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Each child was inflated from form_question_item and carries both tags, which is why
            // the ViewGroup cast and the two tag reads are made without checks.
            for (int i = 0; i < _questionsContainer.ChildCount; i++)
            {
                ViewGroup view = (ViewGroup)_questionsContainer.GetChildAt(i);
                int questionId = (int)view.GetTag(Resource.Id.question_tag_id);
                Type questionType = (Type)(int)view.GetTag(Resource.Id.question_tag_type);
                // TextOnly rows have no input and fall through the switch, so nothing is saved for
                // them.
                switch (questionType)
                {
                    case Type.EditPhone:
                    case Type.EditEmail:
                    case Type.EditNumber:
                    case Type.EditText:
                    case Type.Date:
                    case Type.Password:
                    case Type.MutliLineEditText:
                    case Type.Time:
                        var inputField = view.FindViewById<EditText>(Resource.Id.question_input);
                        outState.PutString(questionId.ToString(), inputField.Text);
                        break;
                    case Type.Toggle:
                        var checkBox = view.FindViewById<CheckBox>(Resource.Id.question_input_checkbox);
                        outState.PutString(questionId.ToString(), checkBox.Checked ? "true" : "false");
                        break;
                    case Type.Combobox:
                        var spinner = view.FindViewById<Spinner>(Resource.Id.question_input_spinner);
                        if (spinner.SelectedItem != null)
                        {
                            outState.PutString(questionId.ToString(), spinner.SelectedItem.ToString());
                        }
                        break;
                }

            }
        }

        public override ApplicationScreenType GetCurrentScreenType()
        {
            return _applicationScreenType;
        }

        /// <summary>
        /// The whole form is built here. The layout is built first, the screen's inputs are chosen
        /// from the intent, then each question row is added, with values taken from the saved
        /// bundle ahead of the question's entered answer, and the EULA row comes last.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_form);

            // A missing extra gives 0, which is cast to the enum as it is; an unknown value ends
            // in the default branch, which logs and finishes.
            _applicationScreenType = (ApplicationScreenType)Intent.GetIntExtra("APPLICATION_SCREEN_TYPE", 0);
            _canGoBack = !Intent.GetBooleanExtra("EXIT_APP_ON_CLOSING_ACTIVITY", true);
            _whenShow = (WhenShow)Intent.GetIntExtra("PERSONAL_INFO_SCREEN_WHEN_SHOW", 0);

            // Only a positive card id is looked up, so with no CARD_ID extra _formCard stays null
            // and the FormCardScreen branch closes the activity.
            int cardId = Intent.GetIntExtra("CARD_ID", 0);
            if (cardId > 0)
                _formCard = (FormCard)LpBackend.Instance.GetCard(cardId);


            // Shows the up arrow, which OnOptionsItemSelected handles by finishing the activity;
            // the title is blanked because the form header text is shown in the layout instead.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = "";

            // Whether the activity should be opened and with which screen
            switch (_applicationScreenType)
            {
                case ApplicationScreenType.PersonalInfoScreen:
                    if (!_canGoBack)
                        SupportActionBar.Hide();
                    _questions = LpBackend.Instance.GetPersonalInfoQuestions(_whenShow);
                    _headerText = _canGoBack ? null : LpBackend.Instance.GetTextEnterPersonalInfo(_whenShow);
                    _doneButtonText = _canGoBack ? I18N.SAVE : I18N.NEXT;
                    _eulaText = LpBackend.Instance.EulaText;
                    // The EULA row is only added on the screen that cannot go back, and only when
                    // the backend also asks for it.
                    _needToShowEULA = LpBackend.Instance.NeedToShowEulaText(_whenShow) && !_canGoBack;
                    _onDoneButtonAction = () =>
                    {
                        LpBackend.Instance.OnClickedNextButtonOnPersonalInfoScreen(GetAnswers(), !Intent.GetBooleanExtra("EXIT_APP_ON_CLOSING_ACTIVITY", false));
                    };
                    break;
                case ApplicationScreenType.DeliveryFormScreen:
                    _questions = LpBackend.Instance.DeliveryQuestions;
                    _headerText = LpBackend.Instance.DeliveryFormText;
                    _doneButtonText = I18N.COMPLETE_CHECKOUT;
                    _eulaText = LpBackend.Instance.Menu.DeliveryEula;
                    _needToShowEULA = LpBackend.Instance.NeedToShowDeliveryEulaText();
                    _onDoneButtonAction = () =>
                    {
                        LpBackend.Instance.OnClickedCompleteCheckoutButtonOnDeliveryFormScreen(
                            LpBackend.Instance.DeliveryQuestions, GetAnswers(), _isEulaChecked);
                    };
                    break;
                case ApplicationScreenType.FormCardScreen:
                    SupportActionBar.Hide();
                    // Without a card there is nothing to show, so the activity finishes and
                    // returns before any view is touched.
                    if (_formCard == null)
                    {
                        LpLogger.LOG_W("FormCard is null");
                        Finish();
                        return;
                    }
                    _questions = _formCard.FormQuestions;
                    _headerText = _formCard.Header;
                    _doneButtonText = _formCard.SubmitButtonText;
                    // Form cards never show a EULA, so the empty text here is never rendered.
                    _eulaText = "";
                    _needToShowEULA = false;
                    _onDoneButtonAction = () =>
                    {
                        LpBackend.Instance.OnClickedSubmitButtonOnFormCardScreen(_formCard, GetAnswers());
                    };
                    break;
                // Returning right after Finish skips building the rows, since no question list was
                // chosen.
                default:
                    LpLogger.LOG_W("Unsupported screen type");
                    Finish();
                    return;
            }

            // Setting header text for screen
            if (!string.IsNullOrEmpty(_headerText))
            {
                FindViewById<TextView>(Resource.Id.form_header_text).Text = _headerText;
                FindViewById<TextView>(Resource.Id.form_header_text).Visibility = ViewStates.Visible;
            }
            else
            {
                FindViewById<TextView>(Resource.Id.form_header_text).Visibility = ViewStates.Gone;
            }

            // Setting form_done_button
            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.nav);
            // The click handler only forwards to the action chosen in the switch above, so each
            // screen needs only a new delegate and no new button wiring.
            NavigationButtons.SetOneLongAccentButton(_doneButtonText, (sender, args) =>
            {
                _onDoneButtonAction();
            });

            // Creating
            _questionsContainer = FindViewById<LinearLayout>(Resource.Id.question_container);
            // Shared across the loop and reused for the EULA row; it is recomputed for each
            // question from the bundle, which is null on a first launch.
            string saved = null;
            LayoutInflater inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);
            foreach (Question question in _questions)
            {
                // Every row uses the same layout holding a text input, a spinner and a checkbox;
                // the switch below hides the ones a question type does not use.
                View itemView = inflater.Inflate(Resource.Layout.form_question_item, null);
                // These two tags are what OnSaveInstanceState and GetAnswers read to find a row's
                // question and type, so any new row must set both.
                itemView.SetTag(Resource.Id.question_tag_id, question.Id);
                itemView.SetTag(Resource.Id.question_tag_type, (int)question.Type);

                var tvQuestion = itemView.FindViewById<TextView>(Resource.Id.question_text);
                tvQuestion.Text = question.Text;
                var spinner = itemView.FindViewById<Spinner>(Resource.Id.question_input_spinner);
                var answersInput = itemView.FindViewById<StyledEditText>(Resource.Id.question_input);
                var checkBox = itemView.FindViewById<CheckBox>(Resource.Id.question_input_checkbox);
                // Keys are question ids as strings, matching what OnSaveInstanceState writes; a
                // saved value always wins over question.EnteredAnswer, which keeps edits across a
                // recreation.
                saved = bundle == null ? null : bundle.GetString(question.Id.ToString());

                answersInput.Hint = question.Placeholder;
                // Any edit clears the error highlight, so a field that failed a check returns to
                // normal as soon as the user types.
                answersInput.TextChanged += (sender, args) =>
                {
                    if (answersInput.ErrorHighlighted)
                        answersInput.ErrorHighlighted = false;
                };

                switch (question.Type)
                {
                    case Type.EditNumber:
                        spinner.Visibility = ViewStates.Gone;
                        answersInput.Visibility = ViewStates.Visible;
                        checkBox.Visibility = ViewStates.Gone;

                        answersInput.InputType = InputTypes.ClassNumber;

                        if (saved != null)
                            answersInput.Text = saved;
                        else
                            answersInput.Text = question.EnteredAnswer == null ? "" : question.EnteredAnswer.Value.ToString();
                        break;

                    case Type.EditText:
                        spinner.Visibility = ViewStates.Gone;
                        answersInput.Visibility = ViewStates.Visible;
                        checkBox.Visibility = ViewStates.Gone;

                        answersInput.InputType = InputTypes.ClassText;

                        if (saved != null)
                            answersInput.Text = saved;
                        else
                            answersInput.Text = question.EnteredAnswer == null ? "" : question.EnteredAnswer.Value.ToString();
                        break;

                    case Type.MutliLineEditText:
                        spinner.Visibility = ViewStates.Gone;
                        answersInput.Visibility = ViewStates.Visible;
                        checkBox.Visibility = ViewStates.Gone;

                        answersInput.InputType = InputTypes.ClassText;
                        answersInput.SetSingleLine(false);

                        if (saved != null)
                            answersInput.Text = saved;
                        else
                            answersInput.Text = question.EnteredAnswer == null ? "" : question.EnteredAnswer.Value.ToString();
                        break;

                    case Type.EditPhone:
                        spinner.Visibility = ViewStates.Gone;
                        answersInput.Visibility = ViewStates.Visible;
                        checkBox.Visibility = ViewStates.Gone;

                        answersInput.InputType = InputTypes.ClassPhone;
                        // Limits typed characters to digits and '+'; with no saved or entered
                        // value the field is prefilled with the backend's phone prefix, and the
                        // cursor is then moved to the end so typing continues after it.
                        answersInput.KeyListener = DigitsKeyListener.GetInstance("+0123456789");

                        if (saved != null)
                            answersInput.Text = saved;
                        else
                            answersInput.Text = question.EnteredAnswer == null ? LpBackend.Instance.PhonePrefix : question.EnteredAnswer.Value.ToString();
                        answersInput.SetSelection(answersInput.Text.Length);
                        break;

                    case Type.EditEmail:
                        spinner.Visibility = ViewStates.Gone;
                        answersInput.Visibility = ViewStates.Visible;
                        answersInput.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
                        checkBox.Visibility = ViewStates.Gone;

                        // Order of precedence is saved text, then the entered answer, then the
                        // first device account name containing "@". If GetDefaultUsersEmail fails
                        // it returns an empty string, which still counts as non-null and sets the
                        // text to empty.
                        if (saved != null)
                            answersInput.Text = saved;
                        else if (question.EnteredAnswer != null)
                            answersInput.Text = question.EnteredAnswer.Value.ToString();
                        else if (GetDefaultUsersEmail() != null)
                            answersInput.Text = GetDefaultUsersEmail();
                        break;

                    case Type.Password:
                        spinner.Visibility = ViewStates.Gone;
                        answersInput.Visibility = ViewStates.Visible;
                        // The transformation method masks the shown characters on top of the input
                        // type.
                        answersInput.InputType = InputTypes.TextVariationPassword;
                        answersInput.TransformationMethod = PasswordTransformationMethod.Instance;
                        checkBox.Visibility = ViewStates.Gone;

                        if (saved != null)
                            answersInput.Text = saved;
                        else
                            answersInput.Text = question.EnteredAnswer == null ? "" : question.EnteredAnswer.Value.ToString();
                        break;

                    case Type.Date:
                        spinner.Visibility = ViewStates.Gone;
                        answersInput.Visibility = ViewStates.Visible;
                        checkBox.Visibility = ViewStates.Gone;

                        if (saved != null)
                            answersInput.Text = saved;
                        else
                            answersInput.Text = question.EnteredAnswer == null ? "" : question.EnteredAnswer.Value.ToString();
                        // A null input type stops the soft keyboard, so the value can only change
                        // through the date picker.
                        answersInput.InputType = InputTypes.Null;

                        // Both handlers are needed because a tap on an unfocused text field can
                        // deliver focus rather than a click; the focus handler covers that first
                        // tap and Click covers later taps on the focused field.
                        answersInput.Click += (sender, args) =>
                        {
                            ShowDatePickerDialog(answersInput, question.EnteredAnswer);
                        };
                        answersInput.FocusChange += (sender, args) =>
                        {
                            if (args.HasFocus)
                            {
                                ShowDatePickerDialog(answersInput, question.EnteredAnswer);
                            }
                        };
                        break;

                    case Type.Time:
                        spinner.Visibility = ViewStates.Gone;
                        answersInput.Visibility = ViewStates.Visible;
                        checkBox.Visibility = ViewStates.Gone;

                        if (saved != null)
                        {
                            answersInput.Text = saved;
                        }
                        else
                        {
                            // Without a saved entry, time rows open at one hour from now, so the
                            // row never starts empty.
                            var inAnHour = LpDateTime.Now.AddHours(1);
                            // Sets the row's text directly and then again through OnTimeSet.
                            // OnTimeSet writes only when _currentDateTimePickerView is set, so the
                            // field is pointed at this input first, and OnTimeSet clears it again
                            // afterwards. For example, 9:05 is written as "09:05".
                            answersInput.Text = inAnHour.ToString("HH:mm");
                            _currentDateTimePickerView = answersInput;
                            OnTimeSet(null, inAnHour.Hour, inAnHour.Minute);
                        }

                        answersInput.InputType = InputTypes.Null;

                        answersInput.Click += (sender, args) =>
                        {
                            ShowTimePickerDialog(answersInput, question.EnteredAnswer);
                        };
                        answersInput.FocusChange += (sender, args) =>
                        {
                            if (args.HasFocus)
                            {
                                ShowTimePickerDialog(answersInput, question.EnteredAnswer);
                            }
                        };
                        break;

                    case Type.Toggle:
                        spinner.Visibility = ViewStates.Gone;
                        answersInput.Visibility = ViewStates.Gone;
                        checkBox.Visibility = ViewStates.Visible;

                        // Saved values are compared with the literal "true", so any other string
                        // leaves the box unchecked.
                        if (saved != null)
                        {
                            checkBox.Checked = ("true".Equals(saved));
                        }
                        else if (question.EnteredAnswer != null)
                        {
                            checkBox.Checked = ("true".Equals(question.EnteredAnswer.ToString()));
                        }
                        break;

                    case Type.Combobox:
                        spinner.Visibility = ViewStates.Visible;
                        answersInput.Visibility = ViewStates.Gone;
                        checkBox.Visibility = ViewStates.Gone;

                        // Spinner entries are the answer texts in the order of question.Answers,
                        // so the selected index matches an answer position.
                        String[] strArray = new String[question.Answers.Count];
                        for (int i = 0; i < question.Answers.Count; i++)
                        {
                            strArray[i] = question.Answers[i].Text;
                        }
                        var adapter = new ArrayAdapter<string>(BaseContext, Android.Resource.Layout.SimpleSpinnerItem, strArray);
                        // Picks the platform drop-down row layout on IceCreamSandwich or later and
                        // the app's own layout on older versions.
                        adapter.SetDropDownViewResource(Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich ? Android.Resource.Layout.SimpleSpinnerDropDownItem : Resource.Layout.sherlock_spinner_dropdown_item);
                        spinner.Adapter = adapter;
                        spinner.SetSelection(-1);

                        // Maps the stored answer id to its text and then to a spinner index. Later
                        // matches overwrite earlier ones, and an id or text that is not found
                        // falls back to index 0. For example, with answers A (id 4) and B (id 7)
                        // and a stored value of 7, realValue is "B" and index 1 is selected.
                        if (question.EnteredAnswer != null)
                        {
                            int id = Convert.ToInt32(question.EnteredAnswer.Value);
                            string realValue = "";

                            foreach (Answer answer in question.Answers)
                            {
                                if (answer.Id == id)
                                {
                                    realValue = answer.Text;
                                }
                            }

                            int foundIndex = 0;
                            for (int j = 0; j < strArray.Length; j++)
                            {
                                if (realValue.Equals(strArray[j]))
                                {
                                    foundIndex = j;
                                }
                            }

                            spinner.SetSelection(foundIndex);


                        }

                        // Runs after the entered-answer block so that a saved selection replaces
                        // it; saved holds the item text written by OnSaveInstanceState, and
                        // unknown text again selects index 0.
                        if (saved != null)
                        {
                            int foundIndex = 0;
                            for (int j = 0; j < strArray.Length; j++)
                            {
                                if (saved.Equals(strArray[j]))
                                {
                                    foundIndex = j;
                                }
                            }
                            spinner.SetSelection(foundIndex);
                        }
                        break;
                    case Type.TextOnly:
                        // Replaces the plain text set above with the question text parsed as HTML;
                        // LinkMovementMethod makes its links respond to taps.
                        var question_textwithlinks = itemView.FindViewById<TextView>(Resource.Id.question_text);
                        question_textwithlinks.Text = "";
                        question_textwithlinks.Append(Android.Text.Html.FromHtml(question.Text));
                        question_textwithlinks.MovementMethod = new LinkMovementMethod();
                        break;

                }
                // Rows are added in question order, which is also the order GetAnswers returns
                // them in.
                _questionsContainer.AddView(itemView);
            }

            // EULA Text
            if (_needToShowEULA)
            {
                // The EULA row reuses the question layout and is tagged as a Toggle, so
                // OnSaveInstanceState stores its checkbox state with the other rows while
                // GetAnswers skips it by its id tag.
                View eulaView = inflater.Inflate(Resource.Layout.form_question_item, null);
                eulaView.SetTag(Resource.Id.question_tag_id, IdTagForEula);
                eulaView.SetTag(Resource.Id.question_tag_type, (int)Type.Toggle);
                var eulaCheckbox = eulaView.FindViewById<CheckBox>(Resource.Id.question_input_checkbox);
                var eulaText = eulaView.FindViewById<TextView>(Resource.Id.question_text);

                // The wrapping html tags are stripped before the text is parsed with
                // Html.FromHtml.
                _eulaText = _eulaText.Replace("<html>", "").Replace("</html>", "");

                eulaText.SetTextColor(Resources.GetColor(Resource.Color.dark_text));
                eulaText.SetHintTextColor(Resources.GetColor(Resource.Color.dark_text));
                eulaText.SetLinkTextColor(Resources.GetColor(Resource.Color.dark_text));
                eulaText.Gravity = GravityFlags.Center;
                eulaText.Text = "";
                eulaText.Append(Android.Text.Html.FromHtml(_eulaText));
                eulaText.MovementMethod = new LinkMovementMethod();
                eulaText.Visibility = ViewStates.Visible;
                eulaCheckbox.Visibility = ViewStates.Gone;

                // Each change is reported to the backend and copied to _isEulaChecked for the
                // delivery checkout action.
                eulaCheckbox.CheckedChange += (sender, args) =>
                {
                    LpBackend.Instance.OnCheckEulaTextAgree(eulaCheckbox.Checked);
                    _isEulaChecked = eulaCheckbox.Checked;
                };

                // Reads the value saved under "-100" and otherwise starts unchecked; setting
                // Checked here also raises the handler above, so the backend and _isEulaChecked
                // receive the starting state.
                saved = bundle == null ? null : bundle.GetString(IdTagForEula.ToString());
                if (saved != null)
                {
                    eulaCheckbox.Checked = ("true".Equals(saved));
                }
                else
                {
                    eulaCheckbox.Checked = false;
                }
                _questionsContainer.AddView(eulaView);
            }
        }

        /// <summary>
        /// Opens the date picker for the given field. The starting value comes from the field's
        /// text if it parses as a date, then from a fixed value on the personal info screen or
        /// today on other screens when there is no entered answer, and otherwise from the entered
        /// answer. Any failure, including a number that does not parse, is logged and no dialog is
        /// shown.
        /// </summary>
        public void ShowDatePickerDialog(TextView v, EnteredAnswer enteredAnswer)
        {
            try
            {
                HideSoftKeyboard();

                // Must be set before the dialog opens, because OnDateSet only writes into this
                // field.
                _currentDateTimePickerView = v;

                Android.Support.V4.App.DialogFragment datePicker;
                var cal = Java.Util.Calendar.Instance;
                var parsedDate = ParseDate(_currentDateTimePickerView.Text);
                if (parsedDate != null)
                {
                    cal.Time = parsedDate;
                    // Java Calendar months are zero-based, and that is the form NewInstance
                    // receives here.
                    datePicker = DatePickerFragment.NewInstance(cal.Get(Java.Util.CalendarField.Year), cal.Get(Java.Util.CalendarField.Month), cal.Get(Java.Util.CalendarField.Date));
                }
                else if (enteredAnswer == null)
                {
                    if (_applicationScreenType == ApplicationScreenType.PersonalInfoScreen)
                    {
                        datePicker = DatePickerFragment.NewInstance(1950, 0, 1);
                    }
                    else
                    {
                        // LpDateTime's month is treated as one-based, hence the minus one.
                        datePicker = DatePickerFragment.NewInstance(LpDateTime.Now.Year, LpDateTime.Now.Month - 1, LpDateTime.Now.Day);
                    }
                }
                else
                {
                    // Splits the answer on '.' into day, month and year. For example, "7.3.<year>"
                    // gives day 7 and month index 2.
                    var date = enteredAnswer.Value.ToString().Split(new[] { '.' }, 3);
                    datePicker = DatePickerFragment.NewInstance(int.Parse(date[2]), int.Parse(date[1]) - 1, int.Parse(date[0]));
                }
                datePicker.Show(SupportFragmentManager, "datePicker");
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Cant show datePickerDialog", e);
            }
        }

        /// <summary>
        /// Handles the action bar's up arrow by finishing the activity; other items go to the base
        /// class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    this.Finish();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Returns null for text that does not match, which ShowDatePickerDialog treats as having
        /// no usable date. For parsing, SimpleDateFormat reads "dd" and "MM" without needing two
        /// digits, so the unpadded text OnDateSet writes parses back.
        /// </summary>
        private Java.Util.Date ParseDate(string text)
        {
            try
            {
                Java.Text.DateFormat format = new Java.Text.SimpleDateFormat("dd.MM.yyyy");
                return format.Parse(text);
            }
            catch (Java.Text.ParseException e)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the picked date as day.month.year without zero padding, adding one to the
        /// zero-based month, and clears the waiting field so a later callback cannot overwrite it.
        /// For example, day 5 and monthOfYear 2 produce "5.3." followed by the year.
        /// </summary>
        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            if (_currentDateTimePickerView != null)
            {
                _currentDateTimePickerView.Text = (dayOfMonth + "." + (monthOfYear + 1) + "." + year);
                _currentDateTimePickerView = null;
            }
        }

        /// <summary>
        /// Opens the time picker at the time already in the field, or at one hour from now when the
        /// text does not parse. Failures are logged and no dialog is shown.
        /// </summary>
        public void ShowTimePickerDialog(TextView v, EnteredAnswer enteredAnswer)
        {
            try
            {
                HideSoftKeyboard();

                // Must be set before the dialog opens, because OnTimeSet only writes into this
                // field.
                _currentDateTimePickerView = v;

                Android.Support.V4.App.DialogFragment timePicker;
                var cal = Java.Util.Calendar.Instance;
                var parsedDate = ParseTime(_currentDateTimePickerView.Text);
                if (parsedDate != null)
                {
                    cal.Time = parsedDate;
                    // Only hour of day and minute are read back from the parsed value, so its date
                    // part does not matter.
                    timePicker = TimePickerFragment.NewInstance(cal.Get(Java.Util.CalendarField.HourOfDay), cal.Get(Java.Util.CalendarField.Minute));
                }
                else
                {
                    var inAnHour = LpDateTime.Now.AddHours(1);
                    timePicker = TimePickerFragment.NewInstance(inAnHour.Hour, inAnHour.Minute);
                }

                timePicker.Show(SupportFragmentManager, "timePicker");
            }
            catch (Exception e)
            {
                LpLogger.LOG_W("Cant show timePickerDialog", e);
            }
        }

        /// <summary>
        /// Returns null for text that does not match "HH:mm", which sends ShowTimePickerDialog to
        /// its one-hour-from-now default.
        /// </summary>
        private Java.Util.Date ParseTime(string text)
        {
            try
            {
                Java.Text.DateFormat format = new Java.Text.SimpleDateFormat("HH:mm");
                return format.Parse(text);
            }
            catch (Java.Text.ParseException e)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes two-digit hour and minute, for example 14 and 7 as "14:07", then clears the
        /// waiting field. OnCreate also calls this with a null picker to fill a new time row.
        /// </summary>
        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            if (_currentDateTimePickerView != null)
            {
                _currentDateTimePickerView.Text = (hourOfDay < 10 ? "0" + hourOfDay : "" + hourOfDay)
                    + ":" + (minute < 10 ? "0" + minute : "" + minute);
                _currentDateTimePickerView = null;
            }
        }

        /// <summary>
        /// Builds one proxy per answerable row, in container order, passing the row's input view
        /// itself together with its type and question id. The EULA row is skipped by its id tag,
        /// and TextOnly rows add nothing, so the result can be shorter than the row count.
        /// </summary>
        private List<IQuestionProxy> GetAnswers()
        {
            List<IQuestionProxy> result = new List<IQuestionProxy>();
            for (int i = 0; i < _questionsContainer.ChildCount; i++)
            {
                ViewGroup view = (ViewGroup)_questionsContainer.GetChildAt(i);
                var viewId = view.GetTag(Resource.Id.question_tag_id);

                if ((int)viewId == IdTagForEula || (string)viewId == "eula")
                    continue;

                int questionId = (int)view.GetTag(Resource.Id.question_tag_id);

                switch ((Type)(int)view.GetTag(Resource.Id.question_tag_type))
                {
                    case Type.EditPhone:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input), Type.EditPhone, questionId));
                        break;

                    case Type.EditEmail:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input), Type.EditEmail, questionId));
                        break;

                    case Type.EditNumber:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input), Type.EditNumber, questionId));
                        break;

                    case Type.MutliLineEditText:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input), Type.MutliLineEditText, questionId));
                        break;

                    case Type.EditText:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input), Type.EditText, questionId));
                        break;

                    case Type.Password:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input), Type.Password, questionId));
                        break;

                    case Type.Date:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input), Type.Date, questionId));
                        break;

                    case Type.Time:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input), Type.Time, questionId));
                        break;

                    case Type.Toggle:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input_checkbox), Type.Toggle, questionId));
                        break;

                    case Type.Combobox:
                        result.Add(new QuestionProxy(view.FindViewById(Resource.Id.question_input_spinner), Type.Combobox, questionId));
                        break;
                    case Type.TextOnly:
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Leaving out the base call keeps the framework from restoring view state over the values
        /// OnCreate has already set from the bundle.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            // Don't restore the state.
            // We have our own state saving and restoring process
        }

        /// <summary>
        /// Returns the first device account name containing "@", null when there is none, and an
        /// empty string if reading the accounts throws.
        /// </summary>
        private string GetDefaultUsersEmail()
        {
            try
            {
                var emails = AccountManager.Get(this).GetAccounts().Where(account => account.Name.Contains("@")).Select(account => account.Name);
                return emails.FirstOrDefault();
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// On the delivery screen the current answers are handed to the backend whenever the
        /// activity is destroyed, so the inputs are kept even without checking out. The rows are
        /// still in the container here, so GetAnswers works after base.OnDestroy.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_applicationScreenType == ApplicationScreenType.DeliveryFormScreen)
            {
                LpBackend.Instance.TemporarySaveDeliveryForm(LpBackend.Instance.DeliveryQuestions, GetAnswers());
            }
        }

        /// <summary>
        /// Returns the same value as GetCurrentScreenType.
        /// </summary>
        public ApplicationScreenType ApplicationScreenType
        {
            get { return _applicationScreenType; }
        }
    }
}
