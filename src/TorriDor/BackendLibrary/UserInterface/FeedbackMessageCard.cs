/*
 * A main-screen element that holds a rating set at construction and always reports itself as the
 * feedback element type.
 */
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.UserInterface;

namespace TorriDor.BackendLibrary.UserInterface
{
    public class FeedbackMessageCard : IMainScreenElement
    {
        public int CurrentRating { get; set; }

        /// <summary>
        /// Read from the engine on every access, so Engine.Instance and its Model must be set
        /// whenever the text is requested.
        /// </summary>
        public string MessageText => Engine.Instance.Model.PartnerInfo.TextLeaveFeedbackAfterBonusCardValidation;

        public FeedbackMessageCard(int currentRating)
        {
            CurrentRating = currentRating;
        }

        public MainScreenElementType GetScreenCardType(ApplicationScreenType type = ApplicationScreenType.Default)
        {
            return MainScreenElementType.FeedbackElement;
        }
    }
}
