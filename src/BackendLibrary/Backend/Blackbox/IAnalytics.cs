using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.Messages;
namespace BackendLibrary.Backend.Blackbox
{
    /// <summary>
    /// простенький интерфейс к аналитике из google
    /// почти не меняется
    /// Основной интерфейс
    /// </summary>
    public interface IAnalytics
    {
        /// <summary>
        /// Application lifecycle events, reported without arguments.
        /// </summary>
        void APPLICATION_OPENED();
        void APPLICATION_CLOSED();
        void APPLICATION_PAUSED();
        void APPLICATION_RESUMED();

        void CARD_OPENED(AbstractCard card);

	    void OFFER_SHARE_BUTTON_PRESSED(AbstractCard card);

        /// <summary>
        /// При переходе по сообщению со скидкой
        /// </summary>
        /// <param name="card">Card.</param>
        void CARD_OFFER_DETAILS_OPENED(AbstractCard card);

        /// <summary>
        /// При закрытии сообщения со скидкой
        /// </summary>
        /// <param name="card">Card.</param>
        void CARD_OFFER_DETAILS_CLOSED(AbstractCard card);

        void CARD_VALIDATED(AbstractCard card);

        void CALL_PHONE_CLICKED(int cardId, int phoneId);

        void OPEN_URL_CLICKED(int cardId, int urlId);

        /// <summary>
        /// options may be empty. Each event takes any number of extra key and value pairs.
        /// </summary>
        void MESSAGE_OPENED(MessageLogicType type, params AnalyticsOption[] options);

        void MESSAGE_CLOSED(MessageLogicType type, params AnalyticsOption[] options);

        /// <summary>
        /// i18NIdentifier identifies the pressed button by its localisation key rather than its
        /// displayed text.
        /// </summary>
        void MESSAGE_BUTTON_CLICKED(MessageLogicType type, string i18NIdentifier, params AnalyticsOption[] options);

        void BUTTON_PRESSED(ApplicationScreenType screen, string i18NIdentifier, params AnalyticsOption[] options);

        void HINT_OPENED(HintType hint);

        void HINT_CLOSED(HintType hint);

        // добавленна для конкретных евэнтов для которых не подходят типовые константы
        void CUSTOM_EVENT(string eventKey, params AnalyticsOption[] options);

        /// <summary>
        /// Sets a numeric value of the given kind rather than recording an event.
        /// </summary>
        void SET_VALUE(AnalyticsOption.AnalyticsValues type, int value);
    }
}
