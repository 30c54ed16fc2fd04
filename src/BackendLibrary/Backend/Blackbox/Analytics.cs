/*
 * Collects app-lifecycle and user-action analytics through one wrapper. Most calls go to two
 * places: an entry is added to the in-memory AnalyticsSession, and the event is sent on to
 * GoogleAnalytics. Some methods use only one of these. Every method swallows all exceptions, so an
 * analytics failure never reaches the calling UI or engine code. The constructor starts a session
 * right away. APPLICATION_RESUMED is the only place that replaces the session with a new one.
 */
using AnalyticsFolder;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Utils.Messages;

namespace BackendLibrary.Backend.Blackbox
{
  public class Analytics : IAnalytics
  {
    public readonly GoogleAnalytics GoogleAnalytics;
    /// <summary>
    /// Only APPLICATION_RESUMED reassigns this field. Code outside this class should read it each
    /// time it needs the session rather than keep a reference, because a kept reference can point
    /// to a session that has already ended.
    /// </summary>
    public AnalyticsSession CurrentAnalyticsSession;

    /// <summary>
    /// Each member has an explicit number, so its value stays the same if members are reordered.
    /// UserActionEntry gets these values together with the card id.
    /// </summary>
    public enum UserActionTypes
    {
      CARD_OPENED = 1,
      CARD_VALIDATED = 2,
      OFFER_SHARE_BUTTON_PRESSED = 3,
      CARD_OFFER_DETAILS_OPENED = 4,
      CARD_OFFER_DETAILS_CLOSED = 5,
      CALL_PHONE_CLICKED = 6,
      OPEN_URL_CLICKED = 7
    }

    #region public methods

    /// <summary>
    /// The session is started here so that APPLICATION_OPENED and any later call can add entries
    /// without a separate start step.
    /// </summary>
    public Analytics()
    {
      GoogleAnalytics = new GoogleAnalytics();
      CurrentAnalyticsSession = new AnalyticsSession();
      CurrentAnalyticsSession.StartSession();
    }

    public void APPLICATION_OPENED()
    {
      // Both session entries and the GoogleAnalytics call share one try block. If AddEntry throws,
      // the GoogleAnalytics call is skipped and nothing is reported.
      try
      {
        CurrentAnalyticsSession.AddEntry(new ApplicationStateEntry("OPENED"));
        CurrentAnalyticsSession.AddEntry(new NavigationEntry(ApplicationScreenType.LoadingScreen.ToString(), 0));
        GoogleAnalytics.APPLICATION_OPENED();
      }
      catch
      {
        //do nothing
      }
    }

    public void APPLICATION_CLOSED()
    {
      try
      {
        CurrentAnalyticsSession.AddEntry(new ApplicationStateEntry("CLOSED"));
        GoogleAnalytics.APPLICATION_CLOSED();
      }
      catch
      {
        //do nothing
      }
    }

    public void APPLICATION_PAUSED()
    {
      try
      {
        CurrentAnalyticsSession.AddEntry(new ApplicationStateEntry("PAUSED"));
        GoogleAnalytics.APPLICATION_PAUSED();       
      }
      catch
      {
        //do nothing
      }
    }

    public void APPLICATION_RESUMED()
    {
      try
      {
        // A resume more than 300000 ms after the last recorded entry counts as a new visit.
        // Example: last entry at t and resume at t+400000 gives a gap of 400000 > 300000, so the
        // old session ends and a fresh one starts before RESUMED is recorded. A resume at t+200000
        // keeps the current session.
        if (LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow) - CurrentAnalyticsSession.GetLastEntryTimestamp() > 300000)
        {
          CurrentAnalyticsSession.EndSession();
          CurrentAnalyticsSession = new AnalyticsSession();
          CurrentAnalyticsSession.StartSession();
        }
        CurrentAnalyticsSession.AddEntry(new ApplicationStateEntry("RESUMED"));
        GoogleAnalytics.APPLICATION_RESUMED();
      }
      catch
      {
        //do nothing
      }
    }
      
    /// <summary>
    /// Sent only to GoogleAnalytics. No session entry is recorded, and the same holds for the
    /// message, button, hint, custom-event and SET_VALUE methods below.
    /// </summary>
    public void SIDEBAR_ITEM_SELECTED(string i18NIdentifier) 
    {
      try
      {
        GoogleAnalytics.SIDEBAR_ITEM_SELECTED(i18NIdentifier);
      }
      catch
      {
        //do nothing
      }
    }

    public void CARD_OPENED(AbstractCard card)
    {
      try
      {
        CurrentAnalyticsSession.AddEntry(new UserActionEntry(UserActionTypes.CARD_OPENED, card.Id));
        GoogleAnalytics.CARD_OPENED(card);
      }
      catch
      {
        //do nothing
      }
    }

    public void CARD_OFFER_DETAILS_OPENED(AbstractCard card)
    {
      try
      {
        CurrentAnalyticsSession.AddEntry(new UserActionEntry(UserActionTypes.CARD_OFFER_DETAILS_OPENED, card.Id));
        GoogleAnalytics.CARD_OFFER_DETAILS_OPENED(card);
      }
      catch
      {
        //do nothing
      }
    }

    public void CARD_OFFER_DETAILS_CLOSED(AbstractCard card) 
    {
      try
      {
        CurrentAnalyticsSession.AddEntry(new UserActionEntry(UserActionTypes.CARD_OFFER_DETAILS_CLOSED, card.Id));
        GoogleAnalytics.CARD_OFFER_DETAILS_CLOSED(card);
      }
      catch
      {
        //do nothing
      }
    }

    public void OFFER_SHARE_BUTTON_PRESSED(AbstractCard card)
    {
      try
      {
        CurrentAnalyticsSession.AddEntry(new UserActionEntry(UserActionTypes.OFFER_SHARE_BUTTON_PRESSED, card.Id));
        GoogleAnalytics.OFFER_SHARE_BUTTON_PRESSED(card);
      }
      catch
      {
        //do nothing
      }
    }

    public void CARD_VALIDATED(AbstractCard card)
    {
      try
      {
        CurrentAnalyticsSession.AddEntry(new UserActionEntry(UserActionTypes.CARD_VALIDATED, card.Id));
        GoogleAnalytics.CARD_VALIDATED(card);
      }
      catch
      {
        //do nothing
      }
    }

    /// <summary>
    /// Recorded only in the session with the card id and the phone id. Nothing is sent to
    /// GoogleAnalytics; OPEN_URL_CLICKED works the same way with a url id.
    /// </summary>
    public void CALL_PHONE_CLICKED(int cardId, int phoneId)
    {
      try
      {
        CurrentAnalyticsSession.AddEntry(new UserActionEntry(UserActionTypes.CALL_PHONE_CLICKED, cardId, phoneId));
      }
      catch
      {
        //do nothing
      }
    }

    public void OPEN_URL_CLICKED(int cardId, int urlId)
    {
      try
      {
        CurrentAnalyticsSession.AddEntry(new UserActionEntry(UserActionTypes.OPEN_URL_CLICKED, cardId, urlId));
      }
      catch
      {
        //do nothing
      }
    }

    public void MESSAGE_OPENED(MessageLogicType type, params AnalyticsOption[] options)
    {
      try
      {
        GoogleAnalytics.MESSAGE_OPENED(type, options);
      }
      catch
      {
        //do nothing
      }
    }

    public void MESSAGE_CLOSED(MessageLogicType type, params AnalyticsOption[] options)
    {
      try
      {
        GoogleAnalytics.MESSAGE_CLOSED(type, options);
      }
      catch
      {
        //do nothing
      }
    }

    public void MESSAGE_BUTTON_CLICKED(MessageLogicType type, string i18NIdentifier, params AnalyticsOption[] options)
    {
      try
      {
        GoogleAnalytics.MESSAGE_BUTTON_CLICKED(type, i18NIdentifier, options);
      }
      catch
      {
        //do nothing
      }
    }

    public void BUTTON_PRESSED(ApplicationScreenType screen, string i18NIdentifier, params AnalyticsOption[] options)
    {
      try
      {
        GoogleAnalytics.BUTTON_PRESSED(screen, i18NIdentifier, options);
      }
      catch
      {
        //do nothing
      }
    }

    public void HINT_OPENED(HintType hint)
    {
      try
      {
        GoogleAnalytics.HINT_OPENED(hint);
      }
      catch
      {
        //do nothing
      }
    }

    public void HINT_CLOSED(HintType hint)
    {
      try
      {
        GoogleAnalytics.HINT_CLOSED(hint);
      }
      catch
      {
        //do nothing
      }
    }

    public void CUSTOM_EVENT(string eventKey, params AnalyticsOption[] options)
    {
      try
      {
        GoogleAnalytics.CUSTOM_EVENT(eventKey, options);
      }
      catch
      {
        //do nothing
      }
    }

    /// <summary>
    /// Passes a numeric identifier value, chosen by AnalyticsOption.AnalyticsValues, straight to
    /// GoogleAnalytics without touching the session.
    /// </summary>
    public void SET_VALUE(AnalyticsOption.AnalyticsValues type, int value)
    {
      try
      {
        GoogleAnalytics.SET_VALUE(type, value);
      }
      catch
      {
        //do nothing
      }
    }

    #endregion
  }
}
