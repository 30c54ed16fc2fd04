/*
 * Collects the partner-level settings received as one serializable object. These include texts for
 * screens, contacts and phones, the currency format and phone prefix, the list of profile
 * questions, hints and outlets. It also carries a set of integer weights and a multiplier, plus
 * external integration and images. Other model code reads it through
 * Engine.Instance.Model.PartnerInfo. GiftCertificateItem formats prices with CurrencyFormat, and
 * Question.IsAnswerCorrect checks phone answers against PhonePrefix. The class has no constructor
 * logic and no validation, so any property may be null or zero until it is filled.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
	public class PartnerInfo
	{
		[DataMember]
		public string ApplicationName { get; set;}

		[DataMember]
        public List<PartnerContact> PartnerContacts { get; set; }

		[DataMember]
		public Phone PartnerPhone { get; set; }

		[DataMember]
		public Site PartnerSite { get; set; }

        /// <summary>
        /// Long version number of this partner data set. No comparison or update rule is applied
        /// here.
        /// </summary>
        [DataMember]
        public long Version { get; set; }

        [DataMember]
        public string QrCodePrefix { get; set; }

        [DataMember]
        public string TextAboutApp { get; set; }

        [DataMember]
        public string TextAboutPartner { get; set; }

        [DataMember]
        public string TextEnterPersonalInfo { get; set; }

        [DataMember]
        public string TextEnterPersonalInfoFirstLaunch { get; set; }

        [DataMember]
        public string TextEnterPersonalInfoSecondLaunch { get; set; }

        [DataMember]
        public string TextEnterPersonalInfoAfterValidation { get; set; }

        [DataMember]
        public string TextLeaveFeedbackAfterBonusCardValidation { get; set; }

        [DataMember]
        public string ApplicationsMarketLink { get; set; }

        [DataMember]
        public Phone TechSupportPhone { get; set; }

        /// <summary>
        /// Question.IsAnswerCorrect rejects a phone answer that equals this prefix exactly. For
        /// partner id 1919, it also requires phone answers to start with it.
        /// </summary>
        [DataMember]
        public string PhonePrefix { get; set; }

        /// <summary>
        /// Used as a composite format string with the price as {0}, so it must contain a valid
        /// placeholder or string.Format will throw.
        /// </summary>
        [DataMember]
        public string CurrencyFormat { get; set; }

        /// <summary>
        /// The profile questions. Each one carries its own validation in Question.IsAnswerCorrect.
        /// </summary>
        [DataMember]
        public List<Questions.Question> Questions { get; set; }

        [DataMember]
        public string EulaText { get; set; }

        [DataMember]
        public List<Hint> Hints {get;set;}

        [DataMember]
        public List<Outlet> Outlets {get;set;}

        /// <summary>
        /// Multiplier and the weights below are plain integers carried with the partner settings.
        /// This class gives them no range or default beyond zero.
        /// </summary>
        [DataMember]
        public int Multiplier { get; set; }

        [DataMember]
        public int ExpirationTimestampIsComingWeight { get; set; }

        [DataMember]
        public int CardWasUsedInMessageWeight { get; set; }

        [DataMember]
        public int ShownOnMainScreenCounterWeight { get; set; }

        [DataMember]
        public int PriorityWeight { get; set; }

        [DataMember]
        public int ActivityTimeIsComingWeight { get; set; }

        [DataMember]
        public int ActivityTimeIsNowWeight { get; set; }

        [DataMember]
        public int WasOpenedWeight { get; set; }

        [DataMember]
        public int HavingCtaButtonWeight { get; set; }

        [DataMember]
        public string DigitalCodeValidationHintText { get; set; }

        [DataMember]
        public string TextToShowWithDigitalCode { get; set; }

        /// <summary>
        /// The remaining members carry integration settings and the info screen image. Like the
        /// rest, they are unset until filled.
        /// </summary>
        [DataMember]
        public ExternalIntegration ExternalIntegration { get; set; }

        [DataMember]
        public LPImage InfoScreenImage { get; set; }

        [DataMember]
        public string ImageUrl { get; set; }

    }
}
