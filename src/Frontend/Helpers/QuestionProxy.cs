/*
 * Adapts one rendered answer view to the backend question proxy interface. Depending on the
 * question type, the view is read as a text view, checkbox or spinner, and its value becomes an
 * EnteredAnswer string. The view must be of the type matching the question type, or the cast
 * throws. The proxy can also mark the view as wrong and move focus to it.
 */
#region Using Directives
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Questions;
using QuestionProxyInterface = BackendLibrary.QuestionProxy.IQuestionProxy;
using Frontend.Customviews;
using Frontend.Fragments;
#endregion

namespace Frontend.Helpers
{
    class QuestionProxy : QuestionProxyInterface
    {
        View _answerView;
        QuestionType _questionType;
        int _questionId;

        public QuestionProxy(View answerView, QuestionType questionType, int questionId)
        {
            this._answerView = answerView;
            _questionType = questionType;
            _questionId = questionId;
        }

        /// <summary>
        /// The answer starts as "-1", which is returned unchanged for TextOnly and for a combobox
        /// whose question cannot be found.
        /// </summary>
        public EnteredAnswer GetAnswer()
        {
            var answer = "-1";
            switch (_questionType)
            {
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.EditPhone:
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.EditEmail:
                    answer = ((TextView)_answerView).Text;
                    // Only space characters are trimmed from the ends; tabs and line breaks in
                    // phone or email input are kept.
                    answer = answer.Trim(new[] { ' ' });
                    break;
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.EditNumber:
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.EditText:
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.Date:
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.Password:
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.MutliLineEditText:
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.Time:
                    answer = ((TextView)_answerView).Text;
                    break;
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.Toggle:
                    answer = ((CheckBox)_answerView).Checked ? "true" : "false";
                    break;
                // The question with the same id is searched for, first in the personal info
                // questions and then in the delivery questions. Delivery questions are included
                // only when a menu is loaded, and the first match wins. The selected spinner text
                // is then mapped back to its answer id.
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.Combobox:
                    Question combobox = null;
                    var questions = new List<Question>();
                    if (LpBackend.Instance.PersonalInfoQuestions != null)
                    {
                        questions.AddRange(LpBackend.Instance.PersonalInfoQuestions);
                    }
                    if ((LpBackend.Instance.Menu != null) && (LpBackend.Instance.DeliveryQuestions != null))
                    {
                        questions.AddRange(LpBackend.Instance.DeliveryQuestions);
                    }
                    foreach (var q in questions)
                    {
                        if (q.Id == _questionId)
                        {
                            combobox = q;
                            break;
                        }
                    }

                    var content = ((Spinner)_answerView).SelectedItem.ToString();

                    // An empty selection is sent as an empty string, which is distinct from the
                    // "-1" used when no question matched.
                    if (string.IsNullOrEmpty(content))
                    {
                        answer = "";
                        break;
                    }

                    if (combobox == null)
                        break;

                    answer = combobox.FindComboboxAnswerIdByString(content).ToString();
                    break;
                case BackendLibrary.Backend.ModelFolder.Questions.QuestionType.TextOnly:
                    break;
                default:
                    // Question types not listed above throw, so a new QuestionType needs its own
                    // case here.
                    throw new ArgumentOutOfRangeException();
            }
            return EnteredAnswer.ValueOf(answer, _questionType, _questionId);
        }

        /// <summary>
        /// Only StyledEditText views can show the error state; other view types are left unchanged.
        /// </summary>
        public void HightlightWrongAnswer()
        {
            if (_answerView is StyledEditText)
                (_answerView as StyledEditText).ErrorHighlighted = true;
        }

        public void SetFocusToAnswer()
        {
            if (_answerView != null)
                _answerView.RequestFocus();
        }
    }
}
