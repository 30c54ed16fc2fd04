/*
 * Parses a form submission reply the same way as the restore points reply: Success from the root's
 * success attribute, ResultText from all text inside the root. A non-boolean success value throws
 * in Parse and leaves both properties at their defaults.
 */
using System;
using BackendLibrary.LogFolder;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class SubmitFormResponse : Response
    {
        #region Public properties successfully submited or not
        public bool Success { get; set; }

        public string ResultText { get; set; }
        #endregion

        public SubmitFormResponse (string response) : base (response)
        {
        }

        public override void Parse ()
        {
            Success = Convert.ToBoolean (RootElement.GetAttributeValue ("success"));
            ResultText = RootElement.Value;
        }
    }
}
