/*
 * Builds an application message: it passes the shared fields to the base class with an infinite
 * expiration time, stores the optional extras, then picks a visual type and asks the frontend to
 * create the matching dialog object. The extras are all assigned before the branch because each
 * frontend factory is handed this instance, so any field it reads is already set.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.PaymentProcessing.Internal;

namespace BackendLibrary.Backend.Utils.Messages
{
    public partial class ApplicationMessage
    {
        /// <summary>
        /// The visual type follows from what the message carries: districts give the smart
        /// district selector, a selection list the selector, a do-not-disturb text the check box,
        /// and the feedback and text-entry logic types their own dialogs. The frontend dialog is
        /// created for it at once, so the message can be shown as soon as it is queued.
        /// </summary>
        public ApplicationMessage(MessageLogicType logicType,
                                  string text,
                                  string positiveButtonText,
                                  PositiveButtonClick positiveButtonCallback,
                                  NegativeButtonClick negativeButtonCallback = null,
                                  string beelineUri = null,
                                  Present presentToRedeem = null,
                                  Present presentToLeaveValidationScreen = null,
                                  string watermarkText = null,
                                  string doNotDisturbText = null,
                                  List<Language> languages = null,
                                  List<District> districts = null,
                                  string negativeButtonText = null,
                                  UpdateInfo updateInfo = null,
                                  PayBySmsCard payBySmsCard = null,
                                  List<string> selectionList = null,
                                  List<string> deliveryOptions = null,
                                  int currentSelectedIndex = 0,
                                  bool isFirstLaunchMessage = false,
                                  BankCard bankCard = null,
                                  string header = null,
                                  bool isFullView = false)
            : base(text, positiveButtonText, negativeButtonText, positiveButtonCallback, negativeButtonCallback,
                   logicType, InfinityExpirationTime, watermarkText)
        {
            BeelineUri = beelineUri;
            PresentToRedeem = presentToRedeem;
            PresentToLeaveValidationScreen = presentToLeaveValidationScreen;
            DoNotDisturbText = doNotDisturbText;
            Languages = languages;
            Districts = districts;
            UpdateInfo = updateInfo;
            PayBySmsCard = payBySmsCard;
            SelectionList = selectionList;
            DeliveryOptions = deliveryOptions;
            // CurrentSelectedIndex defaults to 0, the first entry, when no index is passed.
            CurrentSelectedIndex = currentSelectedIndex;
            IsFirstLaunchMessage = isFirstLaunchMessage;
            BankCard = bankCard;
            Header = header;
            // IsFullView and Header are only stored; neither changes which dialog is created.
            IsFullView = isFullView;

            // The checks run in a fixed order, and the first match wins: HtmlMessage logic beats
            // every payload, then come districts, selection list, do-not-disturb text, and then
            // the feedback and text-field logic types. For example, PleaseEnterPromoCode with a
            // doNotDisturbText gets the check box dialog, not the text field.
            var frontend = LpBackend.Instance.Frontend;
            if (logicType == MessageLogicType.HtmlMessage)
            {
                VisualType = MessageVisualType.HtmlMessage;
                FrontendMessage = frontend.CreateHtmlMessage(this);
            }
            else if (districts != null)
            {
                // Only null is tested, so an empty districts list still selects the district
                // selector.
                VisualType = MessageVisualType.SmartSelectDistrictMessage;
                FrontendMessage = frontend.CreateSmartSelectDistrictMessage(this);
            }
            else if (selectionList != null)
            {
                // A non-null selection list decides the dialog here; languages, deliveryOptions,
                // bankCard and the other extras never affect the choice.
                VisualType = MessageVisualType.MessageWithSelection;
                FrontendMessage = frontend.CreateMessageWithSelection(this);
            }
            else if (doNotDisturbText != null)
            {
                // Any non-null text, even an empty string, selects the check box dialog.
                VisualType = MessageVisualType.MessageWithCheckBox;
                FrontendMessage = frontend.CreateMessageWithCheckBox(this);
            }
            else if (logicType == MessageLogicType.LeaveFeedbackAfterBonusCardValidation)
            {
                VisualType = MessageVisualType.MessageWithStarsAndTextField;
                FrontendMessage = frontend.CreateFeedbackMessage(this);
            }
            else if (logicType == MessageLogicType.PleaseEnterPromoCode
                     || logicType == MessageLogicType.SmsDonation
                     || logicType == MessageLogicType.Need3DS)
            {
                // These three logic types share one text field dialog kind.
                VisualType = MessageVisualType.MessageWithTextField;
                FrontendMessage = frontend.CreateMessageWithTextField(this);
            }
            else
            {
                // Everything not matched above, which includes most logic types, falls back to the
                // plain text dialog.
                VisualType = MessageVisualType.PlainTextMessage;
                FrontendMessage = frontend.CreatePlainTextMessage(this);
            }
        }
    }
}
