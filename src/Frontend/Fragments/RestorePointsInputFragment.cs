/*
 * Builds one dialog whose content depends on a FragmentType passed in through the fragment
 * arguments: phone entry, SMS code entry, answering a restore-points question, or offering a call
 * to tech support. NewInstance packs the type, the description text and optional question data
 * into a Bundle. OnCreateDialogView reads them back, inflates one shared layout, and sets the
 * title, input field and both buttons for that type. Button clicks hand the entered text or the
 * question to LpBackend, so the dialog keeps no answer of its own.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Helpers;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary;
using Android.Gms.Common.Apis;
using Android.Locations;
using Android.Gms.Maps.Model;
using Android.Util;
using Android.Text;
using Android.Content;
using Android.Support.V4.View;
using Android.Graphics;
using Frontend.Activities;
using BackendLibrary.Backend.ModelFolder.Internal;
using Android.Gms.Common;
using Android.Gms.Location;

namespace Frontend.Fragments
{
    /// <summary>
    /// Only OnCreateDialogView is overridden; the title and button setters come from
    /// BaseDialogFragment.
    /// </summary>
    public class RestorePointsInputFragment : BaseDialogFragment
    {
        /// <summary>
        /// Picks which of the four setups OnCreateDialogView builds; NewInstance stores its int
        /// value under the ..._IS_TECHSUPPORT key for every type.
        /// </summary>
        public enum FragmentType
        {
            RestoreAccountEnterField, RestoreAccountTechsupport, ConfirmPhoneEnterPhone,
            ConfirmPhoneEnterCode
        }

        bool _notRememeberButtonShowsTechsupportScreen;
        bool _isTechsupportScreen;
        Question _question;
        QuestionProxy _questionProxy;
        string _text;
        EditText _inputView;

        /// <summary>
        /// The question id and the bool are stored only when a question is given; otherwise
        /// OnCreateDialogView reads the defaults -1 and false. Arguments keep these values when the
        /// platform recreates the fragment, which constructor fields would not.
        /// </summary>
        public static RestorePointsInputFragment NewInstance(FragmentType type, string text = "", Question question = null,
                    bool notRememeberButtonShowsTechsupportScreen = false)
        {
            RestorePointsInputFragment fragment = new RestorePointsInputFragment();
            Bundle args = new Bundle();
            args.PutInt("RESTORE_ACCOUNT_ACTIVITY_IS_TECHSUPPORT", (int)type);
            args.PutString("RESTORE_ACCOUNT_ACTIVITY_TEXT", text);
            if (question != null)
            {
                args.PutInt("RESTORE_ACCOUNT_ACTIVITY_QUESTION_ID", question.Id);
                args.PutBoolean("RESTORE_ACCOUNT_ACTIVITY_NOT_REMEMBER_BUTTON_OPTION", notRememeberButtonShowsTechsupportScreen);
            }
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnCreateDialogView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The inflater is cloned into a HoloEditText-themed context so the edit text gets that
            // style; the inflated view is added to the container at the end.
            var context = new ContextThemeWrapper(Activity, Resource.Style.HoloEditText);
            ViewGroup view = (ViewGroup)inflater.CloneInContext(context).Inflate(Resource.Layout.RestorePointsInputFragment, null);
            TextView descriptionTextView = view.FindViewById<TextView>(Resource.Id.description);
            StyledEditText inputEditText = view.FindViewById<StyledEditText>(Resource.Id.input);
            // For every type the input's tint starts in the disabled-button colour.
            ViewCompat.SetBackgroundTintList(inputEditText, Resources.GetColorStateList(Resource.Color.button_disabled));

            // -1 is the fallback when the key is absent; it matches no case, which leaves the
            // description, input and buttons as inflated.
            FragmentType type = (FragmentType)Arguments.GetInt("RESTORE_ACCOUNT_ACTIVITY_IS_TECHSUPPORT", -1);
            string text = Arguments.GetString("RESTORE_ACCOUNT_ACTIVITY_TEXT");
            bool notRememeberButtonShowsTechsupportScreen = Arguments.GetBoolean("RESTORE_ACCOUNT_ACTIVITY_NOT_REMEMBER_BUTTON_OPTION", false);
            switch (type)
            {
                case FragmentType.ConfirmPhoneEnterPhone:
                    SetTitle(null);
                    descriptionTextView.Text = text;
                    inputEditText.InputType = InputTypes.ClassPhone;
                    // The phone screen and the SMS-code screen both send the negative button to a
                    // tech support call and then close.
                    SetNegativeButton(I18N.NOT_REMEMBER, (sender, args) =>
                    {
                        LpBackend.Instance.MakeCallToTechsupport();
                        Dismiss();
                    });
                    // This positive button does not call Dismiss, so the dialog stays open after
                    // the backend is asked for a code, unlike the code screen below.
                    SetPositiveButton(I18N.CONTINUE, (sender, args) =>
                    {
                        LpBackend.Instance.OnClickedGetCodeButtonOnPhoneConfirmationScreen(inputEditText.Text);
                    });
                    break;
                case FragmentType.ConfirmPhoneEnterCode:
                    SetTitle(null);
                    descriptionTextView.Text = I18N.ENTER_CODE_FROM_SMS;
                    inputEditText.InputType = InputTypes.ClassNumber;
                    SetNegativeButton(I18N.I_DO_NOT_RECEIVED_SMS, (sender, args) =>
                    {
                        LpBackend.Instance.MakeCallToTechsupport();
                        Dismiss();
                    });
                    SetPositiveButton(I18N.CONTINUE, (sender, args) =>
                    {
                        LpBackend.Instance.OnClickedContinueButtonOnPhoneConfirmationCodeScreen(inputEditText.Text);
                        Dismiss();
                    });
                    break;
                case FragmentType.RestoreAccountEnterField:
                    // The question is found among the backend's personal info questions by the id
                    // saved in NewInstance, so this case relies on NewInstance having been given a
                    // question.
                    int questionId = Arguments.GetInt("RESTORE_ACCOUNT_ACTIVITY_QUESTION_ID", -1);
                    Question question = Question.GetQuestion(questionId, LpBackend.Instance.PersonalInfoQuestions);
                    // The positive button later reads the answer through this proxy, which wraps
                    // the input field.
                    QuestionProxy questionProxy = new QuestionProxy(inputEditText, question.Type, question.Id);
                    // Any edit clears an earlier error highlight, so the highlight lasts only
                    // until the user types again.
                    inputEditText.TextChanged += (sender, args) =>
                    {
                        if (inputEditText.ErrorHighlighted)
                        {
                            inputEditText.ErrorHighlighted = false;
                        }
                    };
                    SetTitle(I18N.RESTORE_POINTS);
                    descriptionTextView.Text = text;
                    inputEditText.InputType = InputTypes.ClassText | InputTypes.TextVariationEmailAddress;
                    // A previously entered answer is shown again; if there is none, the field
                    // starts empty.
                    inputEditText.Text = (question.EnteredAnswer == null) ? "" : question.EnteredAnswer.ToString();
                    SetNegativeButton(I18N.NOT_REMEMBER.ToLower(), (sender, args) =>
                    {
                        // The flag from NewInstance is passed on unchanged together with the
                        // question.
                        LpBackend.Instance.OnClickedForgetButtonOnRestorePointsScreen(question, notRememeberButtonShowsTechsupportScreen);
                        Dismiss();
                    });
                    SetPositiveButton(I18N.CONTINUE, (sender, args) =>
                    {
                        LpBackend.Instance.OnClickedContinueButtonOnRestorePointsScreen(questionProxy, question,
                                questionProxy.GetAnswer().ToString());
                    });
                    break;
                case FragmentType.RestoreAccountTechsupport:
                    // Only this type sets Cancelable; it takes no input, so the edit text is
                    // hidden.
                    Cancelable = true;
                    SetTitle(I18N.RESTORE_POINTS);
                    descriptionTextView.Text = text;
                    inputEditText.Visibility = ViewStates.Gone;
                    SetPositiveButton(I18N.CALL, (sender, args) =>
                    {
                        LpBackend.Instance.MakeCallToTechsupport();
                        Dismiss();
                    });
                    SetNegativeButton(I18N.CANCEL, (sender, args) =>
                    {
                        Dismiss();
                    });
                    break;
            }
            container.AddView(view);
        }
    }
}
