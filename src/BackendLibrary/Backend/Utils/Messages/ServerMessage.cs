/*
 * ServerMessage adds server-supplied data to Message, stored as persisted fields: points, card,
 * coupon, order, outlet, phone, URL and feedback type. Each factory builds one logic type with its
 * button labels and callbacks. Because labels and callbacks are not persisted,
 * CreateMessageFromCached rebuilds a loaded message through the matching factory, keeping its id
 * and expiry so it does not count as new. The feedback form's submit callback reads the answers
 * from the frontend dialog, so that dialog must implement IMessageWithStarsAndTextField.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.Utils.Messages
{
    [Serializable]
    [DataContract]
    public partial class ServerMessage : Message
    {
        [DataMember] public readonly int Points;
        [DataMember] public readonly int CardId;
        [DataMember] public readonly int ClientCouponId;
        [DataMember] public readonly int OrderId;
        [DataMember] public readonly int LastOutletId;
        [DataMember] public readonly string Phone;
        [DataMember] public readonly string Url;
        [DataMember] public readonly string PointsString;
        [DataMember] public readonly bool IsFullView;
        [DataMember] public bool NeedToShowOutletsButtonFeedback;
        [DataMember] public readonly FeedbackType FeedbackType;

        /// <summary>
        /// Only an OK button with an empty callback. There is no negative label or callback, so
        /// there is no cancel action.
        /// </summary>
        public static ServerMessage CreateTextOnly(string text, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(
                MessageLogicType.ServerTextOnly,
                text,
                expirationTimestamp,
                I18N.OK,
                () => { },
                null,
                null,
                id: id,
                orderId: 0,
                lastOutletId: -1);
        }

        /// <summary>
        /// The text is null, so Message.Show logs it to analytics without a TEXT option.
        /// </summary>
        public static ServerMessage CreatePointsOnly(int points, string pointsString, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(
                MessageLogicType.ServerPointsOnly,
                null,
                expirationTimestamp,
                I18N.OK,
                () => { },
                null,
                pointsString: pointsString,
                points: points,
                id: id,
                orderId: 0,
                lastOutletId: -1);
        }

        public static ServerMessage CreateTextWithPoints(string text, int points, string pointsString, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(
                MessageLogicType.ServerTextWithPoints,
                text,
                expirationTimestamp,
                I18N.OK,
                () => { },
                null,
                points: points,
                id: id,
                pointsString: pointsString,
                orderId: 0,
                lastOutletId: -1);
        }

        public static ServerMessage CreateOpenUrl(string text, string url, string buttonText, long expirationTimestamp, long id = -1)
        {
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                url = url.Insert(0, "http://");
            }
            return new ServerMessage(
                MessageLogicType.ServerOpenUrl,
                text,
                expirationTimestamp,
                string.IsNullOrWhiteSpace(buttonText) ? I18N.GO : buttonText,
                () => { LpBackend.Instance.Frontend.OpenUrl(url, false, false); },
                () => { },
                url: url,
                id: id,
                negativeButtonText: I18N.CANCEL,
                orderId: 0,
                lastOutletId: -1);
        }

        public static ServerMessage CreateMakeCall(string text, string phone, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(
                MessageLogicType.ServerMakeCall,
                text,
                expirationTimestamp,
                I18N.CALL,
                () => { LpBackend.Instance.Frontend.MakeCall(phone); },
                () => { },
                phone: phone,
                id: id,
                negativeButtonText: I18N.CANCEL,
                orderId: 0,
                lastOutletId: -1);
        }

        /// <summary>
        /// Nothing is awaited, so the returned task is already complete and
        /// CreateMessageFromCached's .Result returns at once.
        /// </summary>
        public static async Task<ServerMessage> CreateTextWithCard(string text, int cardId, long expirationTimestamp, long id = -1)
        {
            return new ServerMessage(
                MessageLogicType.ServerTextWithCard,
                text,
                expirationTimestamp,
                I18N.MORE_INFO,
                () =>
                {
                    LpBackend.Instance.Analytics.GoogleAnalytics.OPEN_CARD_FROM_PUSH_NOTIFICATION(cardId);
                    LpBackend.Instance.OnClickedCardOnMainScreen(cardId);
                },
                () => { },
                cardId: cardId,
                id: id,
                negativeButtonText: I18N.CLOSE,
                orderId: 0,
                lastOutletId: -1);
        }

        /// <summary>
        /// The form's "later" button clears NeedToAskFeedbackAfterBonuscardValidation, saves, and
        /// reports to the backend with 0 as the first argument. "Done" submits the answers.
        /// </summary>
        public static ServerMessage CreateFeedbackForm(
            FeedbackType type,
            string text,
            long expirationTimestamp,
            int ccid,
            int orderId,
            int lastOutletId,
            long id = -1,
            bool isFullView = false)
        {
            var message = new ServerMessage(
                MessageLogicType.LeaveFeedbackAfterBonusCardValidation,
                text,
                expirationTimestamp,
                I18N.DONE,
                () => { },
                () => 
                {
                    Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation = false;
                    Engine.ScheduleSaveModelImmediately();
                    LpBackend.Instance.OnClickedLateButtonOnFeedbackMessage(0, ccid, type, text, orderId, lastOutletId);
                },
                feedbackType: type,
                id: id,
                clientCouponId: ccid,
                orderId: orderId,
                lastOutletId: lastOutletId,
                isFullView: isFullView
                );

            message.NeedToShowOutletsButtonFeedback = false;

            // Assigned after construction because the callback needs the built message's
            // FrontendMessage. Each cast needs that object to implement
            // IMessageWithStarsAndTextField.
            message.PositiveButtonCallback =
                () =>
                {
                    Engine.Instance.Model.NeedToAskFeedbackAfterBonuscardValidation = false;
                    var userHint =
                        ((IMessageWithStarsAndTextField)message.FrontendMessage)
                            .GetTextFieldAnswer();
                    var stars =
                        ((IMessageWithStarsAndTextField)message.FrontendMessage)
                            .GetRatingNumber();
                    var selectedOutletId =
                        ((IMessageWithStarsAndTextField)message.FrontendMessage)
                            .GetSelectedOutletId();
                    // The outlet sent is the one picked in the dialog, not lastOutletId.
                    LpBackend.Instance.OnClickedSubmitButtonOnFeedbackMessagebox(
                        userHint,
                        stars,
                        message.FeedbackType,
                        ccid,
                        orderId,
                        selectedOutletId);
                    LpBackend.Instance.Frontend.ShowMainScreen();
                    // The save is scheduled after the submit, so the cleared ask flag is
                    // persisted.
                    Engine.ScheduleSaveModelImmediately();
                };
            return message;
        }

        /// <summary>
        /// Loaded messages lack labels and callbacks, so each known type is rebuilt from its
        /// persisted fields. A cached ServerOpenUrl passes its PositiveButtonText, which is null
        /// after loading, so its label falls back to I18N.GO. Its URL already has a scheme and is
        /// not prefixed again.
        /// </summary>
        public static ServerMessage CreateMessageFromCached(ServerMessage message)
        {
            switch (message.LogicType)
            {
                case MessageLogicType.ServerPointsOnly:
                    return CreatePointsOnly(message.Points, message.PointsString, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.ServerTextOnly:
                    return CreateTextOnly(message.Text, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.ServerTextWithPoints:
                    return CreateTextWithPoints(message.Text, message.Points, message.PointsString, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.ServerTextWithCard:
                    return CreateTextWithCard(message.Text, message.CardId, message.ExpirationTimestamp, message.Id).Result;
                case MessageLogicType.ServerMakeCall:
                    return CreateMakeCall(message.Text, message.Phone, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.ServerOpenUrl:
                    return CreateOpenUrl(message.Text, message.Url, message.PositiveButtonText, message.ExpirationTimestamp, message.Id);
                case MessageLogicType.LeaveFeedbackAfterBonusCardValidation:
                    return CreateFeedbackForm(
                        message.FeedbackType,
                        message.Text,
                        message.ExpirationTimestamp,
                        message.ClientCouponId,
                        message.OrderId,
                        message.LastOutletId,
                        message.Id);
                // Any other type is returned unchanged, keeping whatever callbacks it has, which
                // are null after loading.
                default:
                    return message;
            }
        }
    }
}
