/*
 * Holds the external integration settings carried in the engine model: the server address plus the
 * texts and limits for the external registration and SMS validation screens. All four types are
 * plain data-contract property bags with no logic of their own.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class ExternalIntegration
    {
        /// <summary>
        /// EIServerRequester builds each request URL as this value followed by /1.0/ and the
        /// request type, for example ServerUrl + "/1.0/check-client-existence".
        /// </summary>
        [DataMember]
        public string ServerUrl { get; set; }

        [DataMember]
        public ExternalRegistrationSettings ExternalRegistrationSettings { get; set; }

        [DataMember]
        public ExternalSmsValidationSettings ExternalSmsValidationSettings { get; set; }
    }

    /// <summary>
    /// Texts, links and call buttons for the external registration screens, plus the UserAuthorized
    /// flag, all read and written as public properties.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ExternalRegistrationSettings
    {
        [DataMember]
        public string Header { get; set; }

        [DataMember]
        public string EnterPhoneText { get; set; }

        [DataMember]
        public string EulaLink { get; set; }

        [DataMember]
        public string CheckboxText { get; set; }

        [DataMember]
        public string EnterRegistrationDataText { get; set; }

        [DataMember]
        public string ExternalAccountNotFoundHeader { get; set; }

        [DataMember]
        public string ExternalAccountNotFoundMessage { get; set; }

        /// <summary>
        /// Each CallButton pairs a label with a phone number.
        /// </summary>
        [DataMember]
        public System.Collections.Generic.List<CallButton> ExternalAccountCallButtonsList { get; set; }

        [DataMember]
        public bool UserAuthorized { get; set; }
        [DataMember]
        public string PhoneInfoMessageText { get; set; }
        [DataMember]
        public string YourPhoneText { get; set; }
        [DataMember]
        public string YourNameText { get; set; }
        [DataMember]
        public string YourSurnameText { get; set; }
        [DataMember]
        public string HintErrorText { get; set; }
    }

    [Serializable]
    [DataContract]
    public class CallButton
    {
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string Phone { get; set; }
    }

    [Serializable]
    [DataContract]
    public class ExternalSmsValidationSettings
    {
        [DataMember]
        public string Header { get; set; }

        [DataMember]
        public string SmsInformationText { get; set; }

        [DataMember]
        public string SmsEnterCodePlaceholderText { get; set; }

        /// <summary>
        /// Timeout in seconds and maximum retry count for requesting another SMS; these types store
        /// the numbers as given.
        /// </summary>
        [DataMember]
        public int RetrySmsRequestTimeoutSeconds { get; set; }

        [DataMember]
        public int RetrySmsRequestMaxCount { get; set; }

        /// <summary>
        /// Lower and upper bounds on the length of the SMS code the user types.
        /// </summary>
        [DataMember]
        public int SmsCodeMinLength { get; set; }

        [DataMember]
        public int SmsCodeMaxLength { get; set; }

        [DataMember]
        public string SmsEnterCodeMaxRetriesReached { get; set; }

        [DataMember]
        public string SmsNotRecievedText { get; set; }

        [DataMember]
        public string SmsRetryButtonText { get; set; }
    }
}
