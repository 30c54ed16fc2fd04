/*
 * Builds a message that came from the server. It copies the extra fields the caller gives, then
 * picks the visual type from the logic type and has the frontend create the matching dialog
 * straight away, so every new ServerMessage leaves with FrontendMessage set.
 */
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Utils.Messages
{
    public partial class ServerMessage
    {
        /// <summary>
        /// Points messages show as the points badge and the feedback form as the stars dialog;
        /// every other server message is plain text. The frontend dialog is created for it at once.
        /// </summary>
        public ServerMessage(MessageLogicType logicType,
                             string text,
                             long expirationTimestamp,
                             string positiveButtonText,
                             PositiveButtonClick positiveButtonCallback,
                             NegativeButtonClick negativeButtonCallback,
                             string negativeButtonText = null,
                             int points = 0,
                             string pointsString = null,
                             string url = null,
                             string phone = null,
                             int cardId = 0,
                             FeedbackType feedbackType = FeedbackType.None,
                             int clientCouponId = 0,
                             long id = -1,
                             int orderId = 0,
                             int lastOutletId = 0,
                             bool isFullView = false)
            : base(text, positiveButtonText, negativeButtonText, positiveButtonCallback, negativeButtonCallback,
                   logicType, expirationTimestamp, null, id)
        {
            // All fields are set before the switch because the frontend factories below receive
            // this object. Any value assigned after them would be missing when the dialog is
            // built.
            Points = points;
            PointsString = pointsString;
            Url = url;
            Phone = phone;
            CardId = cardId;
            FeedbackType = feedbackType;
            ClientCouponId = clientCouponId;
            OrderId = orderId;
            LastOutletId = lastOutletId;
            IsFullView = isFullView;

            // LpBackend.Instance and its Frontend must already exist when a server message is
            // constructed, since the dialog is created here and not on first display.
            var frontend = LpBackend.Instance.Frontend;
            // Both points logic types share the BadgePoints visual type but use different
            // factories. Any logic type not listed, including every non-server type, falls to the
            // plain text dialog.
            switch (logicType)
            {
                case MessageLogicType.ServerPointsOnly:
                    VisualType = MessageVisualType.BadgePoints;
                    FrontendMessage = frontend.CreatePointsOnlyMessage(this);
                    break;
                case MessageLogicType.ServerTextWithPoints:
                    VisualType = MessageVisualType.BadgePoints;
                    FrontendMessage = frontend.CreatePointsWithTextMessage(this);
                    break;
                case MessageLogicType.LeaveFeedbackAfterBonusCardValidation:
                    VisualType = MessageVisualType.MessageWithStarsAndTextField;
                    FrontendMessage = frontend.CreateFeedbackMessage(this);
                    break;
                default:
                    VisualType = MessageVisualType.PlainTextMessage;
                    FrontendMessage = frontend.CreatePlainTextMessage(this);
                    break;
            }
        }
    }
}
