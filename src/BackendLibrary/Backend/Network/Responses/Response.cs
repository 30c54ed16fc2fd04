/*
 * Base for server responses that arrive as XML text: the constructor loads the string into an
 * XDocument, keeps its root in RootElement, then calls the subclass's Parse to fill typed
 * properties from it. Shared helpers turn common parts of the XML into model objects: question
 * lists with their answers and display rules, outlet lists with phones and metro stations, and
 * mappings from attribute strings to question, meta and feedback enums. Subclasses call these
 * helpers from Parse and rely on RootElement being set before Parse runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using BackendLibrary.LogFolder;
using System.Globalization;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Network.ResponseParser;


namespace BackendLibrary.Backend.Network.Responses
{
    public abstract class Response
    {
        /// <summary>
        /// Fills the subclass's properties from RootElement; it runs from the base constructor,
        /// before the subclass constructor body.
        /// </summary>
        public abstract void Parse();

        /// <summary>
        /// Root of the loaded document, set once in the constructor and read by the Parse
        /// overrides.
        /// </summary>
        public XElement RootElement { get; }
        public string ProtocolVersion { get; set; }

        protected Response(string response)
        {
            // DTDs are processed, but with a null resolver no external resource they reference is
            // fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
            // Malformed XML throws here, outside the try below, so the error reaches whoever
            // called the subclass constructor.
            using (XmlReader reader = XmlReader.Create(new StringReader(response), settings)) {
                RootElement = XDocument.Load(reader).Root;
            }
            // Any exception from Parse is dropped, so the object is still built, and any property
            // Parse had not yet set keeps its default value.
            try {
                Parse ();
            } catch (Exception) {
            }
        }

        #region Parsing methods

        #region Parsing questions

        /// <summary>
        /// Reads each question element under the questionsTagName list element into a Question.
        /// Each question has its own try block, so one that fails to parse is logged and left out
        /// while the rest are still returned; an unknown type or a non-numeric id, priority or
        /// answer id all end up this way.
        /// </summary>
        public List<Question> ParseQuestions(XElement rootElement, string questionsTagName)
        {
            List<Question> result = new List<Question>();
            List<XElement> xQuestions = rootElement.GetElementsList(questionsTagName, "question");
            foreach(XElement xQuestion in xQuestions)
            {                
                //It must be in try catch because if some attribute isn't found it should launch exception
                //For example <question id="50" type="edit-text" priority="50" required="true">
                int id = -1;
                try {
                    // id is assigned first so the error log can name the question; if this
                    // conversion itself fails, the log shows -1.
                    id = Convert.ToInt32(xQuestion.GetAttributeValue("id"));                
                    QuestionType type = ParseQuestionType(xQuestion.GetAttributeValue("type"));
                    int priority = Convert.ToInt32(xQuestion.GetAttributeValue("priority"));
                    // A missing required attribute means the question is required; when present it
                    // must read true or false in any letter case, or Convert.ToBoolean throws and
                    // the question is skipped.
                    bool required = xQuestion.Attribute("required") == null 
                        ? true : Convert.ToBoolean(xQuestion.GetAttributeValue("required"));                
                    // Without a meta attribute the question gets QuestionMeta.Default; an
                    // unrecognized value also maps to Default in ParseMetaData.
                    QuestionMeta metaData = xQuestion.Attribute("meta") == null  
                        ? QuestionMeta.Default : ParseMetaData(xQuestion.GetAttributeValue("meta"));
                    string placeholder = xQuestion.Contains("placeholder") ?
                        xQuestion.GetCData("placeholder") : "";
                    // Unlike placeholder, value-to-show is read without first checking that it is
                    // present.
                    string valueToShow = xQuestion.GetCData("value-to-show");               
                   
                    List<Answer> answers = new List<Answer>();
                    if (xQuestion.Contains ("answer")) {
                        // Descendants matches answer elements at any depth, not only direct
                        // children; answers keep document order, and their priority is passed to
                        // Answer but not used here to sort.
                        IEnumerable<XElement> answerElements = from answerElement in xQuestion.Descendants ("answer") select answerElement;
                        if (answerElements != null) {
                            foreach (XElement answerElement in answerElements) {
                                int answerId = Convert.ToInt32 (answerElement.GetAttributeValue ("id"));
                                int answerPriority = Convert.ToInt32 (answerElement.GetAttributeValue ("priority"));
                                string answerText = answerElement.Value;
                                Answer answer = new Answer (answerId, answerPriority, answerText);
                                answers.Add (answer);
                            }
                        }                                  
                    }
                    // An absent when-show attribute and any value other than the three listed both
                    // give WhenShow.Default, so "third-launch" becomes Default.
                    WhenShow whenShow = WhenShow.Default;
                    if(xQuestion.Attribute("when-show") != null)
                    {
                        switch (xQuestion.Attribute("when-show").Value)
                        {
                        case "first-launch":
                            whenShow = WhenShow.FirstLaunch;
                            break;
                        case "second-launch":
                            whenShow = WhenShow.SecondLaunch;
                            break;
                        case "after-validation":
                            whenShow = WhenShow.AfterValidation;
                            break;
                        default:
                            whenShow = WhenShow.Default;
                            break;
                        }
                    }
                    Question newQuestion = new Question(id, type, priority, required, valueToShow, answers, metaData, placeholder, whenShow);
                    // The entered answer is attached after construction and is built by
                    // EnteredAnswer.ValueOf from the raw CDATA text together with the question's
                    // type and id.
                    if (xQuestion.Contains ("entered-answer")) {
                        string enteredAnswerText = xQuestion.GetCData ("entered-answer");
                        newQuestion.EnteredAnswer = EnteredAnswer.ValueOf (enteredAnswerText, type, id);
                    }
                    result.Add(newQuestion);
                }
                catch (Exception ex)
                {
                    LpLogger.LOG_E ("Error while parsing question: " + id, ex);
                }
            }          
            return result;
        }

        /// <summary>
        /// Maps the type attribute to a QuestionType with exact, case-sensitive matching; any other
        /// string, including null, throws NotSupportedException, which ParseQuestions catches to
        /// drop that question, so "Edit-Text" is rejected.
        /// </summary>
        public static QuestionType ParseQuestionType(string type)
        {
            switch (type)
            {
                case "edit-phone":
                    return QuestionType.EditPhone;
                case "edit-email":
                    return QuestionType.EditEmail;
                case "multiline-edit-text":
                    return QuestionType.MutliLineEditText;
                case "edit-number":
                    return QuestionType.EditNumber;
                case "edit-text":
                    return QuestionType.EditText;              
                case "date":
                    return QuestionType.Date;
                case "time":
                    return QuestionType.Time;
                case "toggle":
                    return QuestionType.Toggle;
                case "combobox":
                    return QuestionType.Combobox;
                case "password":
                    return QuestionType.Password;
                case "text-only":
                    return QuestionType.TextOnly;
                default:
                    throw new NotSupportedException("Unsupported question type: " + type);
            }
        }

        /// <summary>
        /// Maps the meta attribute value to QuestionMeta; unlike ParseQuestionType it never throws,
        /// returning Default for anything unrecognized.
        /// </summary>
        QuestionMeta ParseMetaData(string type)
        {
            switch(type)
            {
                case "name":
                    return QuestionMeta.Name;
                case "surname":
                    return QuestionMeta.Surname;
                case "birthdate":
                    return QuestionMeta.Birthdate;
                case "phone":
                    return QuestionMeta.Phone;
                case "email":
                    return QuestionMeta.Email;
                case "zip":
                    return QuestionMeta.Zip;
                default:
                    return QuestionMeta.Default;
            }
        }

        #endregion

        #region Parsing feedback

        /// <summary>
        /// Anything other than exactly "kitchen" or "service", including null, gives
        /// FeedbackType.Default rather than an error.
        /// </summary>
        public static FeedbackType ParseFeedbackType(string feedbackType)
        {
            switch (feedbackType)
            {
                case "kitchen":
                    return FeedbackType.Kitchen;
                case "service":
                    return FeedbackType.Service;
                default:
                    return FeedbackType.Default;                 
            }
        }
        #endregion

        #region Parsing token

        /// <summary>
        /// Converts a hex string to bytes two characters at a time, starting at each even index:
        /// for "0aff" the indices are 0 and 2, "0a" becomes 10 and "ff" becomes 255, giving {10,
        /// 255}. An odd length makes the last Substring run past the end and throw
        /// ArgumentOutOfRangeException, and non-hex characters throw FormatException.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }

        #endregion

        #region Parsing outlets

        /// <summary>
        /// Builds Outlet objects from the outlet elements under outlets. One try block wraps the
        /// whole loop, so the first outlet that fails ends parsing: the error is logged and only
        /// the outlets already added are returned.
        /// </summary>
        public List<Outlet> ParseOutlets(XElement rootElement)
        {
            var outlets = new List<Outlet> ();
            try {
                List<XElement> outletElements = rootElement.GetElementsList ("outlets", "outlet");
                foreach (XElement outletElement in outletElements) {
                    // InvariantCulture fixes the dot as the decimal separator whatever the device
                    // locale, so "55.75" reads as 55.75.
                    double latitude = Convert.ToDouble (outletElement.GetAttributeValue ("latitude"), CultureInfo.InvariantCulture);
                    double longitude = Convert.ToDouble (outletElement.GetAttributeValue ("longitude"), CultureInfo.InvariantCulture);
                    // Unlike the coordinates, id comes from a child element; if that element is
                    // missing, Element returns null, reading Value throws, and the loop stops
                    // here.
                    int id = Convert.ToInt32 (outletElement.Element ("id").Value);
                    string name = outletElement.Contains ("name") ?
                        outletElement.GetCData ("name") : "";
                    string address = outletElement.Contains ("address") ?
                        outletElement.GetCData ("address") : "";
                    string openingHours = outletElement.Contains ("opening-hours") ?
                        outletElement.GetCData ("opening-hours") : "";
                    // Metro stations are kept as plain strings, one per metro-station element.
                    var metroStations = outletElement.GetElementsList ("metro-stations", "metro-station").Select (metroElement => metroElement.Value).ToList ();


                    var phones = new List<Phone> ();
                    List<XElement> phoneElements = outletElement.GetElementsList ("phones", "phone");
                    foreach (XElement phoneElement in phoneElements) {
                        string phoneToCall = phoneElement.GetCData ("phone-to-call");
                        string phoneToShow = phoneElement.GetCData ("phone-to-show");
                        phones.Add (new Phone (phoneToCall, phoneToShow));
                    }
                    outlets.Add (new Outlet (id, latitude, longitude, name, address, phones, metroStations, openingHours));
                }
            } catch (Exception ex) {
                LpLogger.LOG_E ("Cant parse outlets element", ex);
            }
            return outlets;
        }

        #endregion

        #endregion

    }
}
