/*
 * Holds one key/value pair passed as a params option to the analytics methods. The static strings
 * are the shared key names. Value is an object, so any type can be attached.
 */
namespace BackendLibrary.Backend.Blackbox
{
  public class AnalyticsOption
  {
    public string Key;
    public object Value;

    public static readonly string Action = "ACTION";
    public static readonly string ScreenType = "SCREEN_TYPE";
    public static readonly string MessageType = "MESSAGE_TYPE";
    public static readonly string HintType = "HINT_TYPE";
    public static readonly string I18NIdentifier = "I18N_IDENTIFIER";
    public static readonly string Text = "TEXT";
    public static readonly string ButtonText = "BUTTON_TEXT";
    public static readonly string CardId = "CARD_ID";

    /// <summary>
    /// Selects which value SET_VALUE sets; the numbers are fixed explicitly.
    /// </summary>
    public enum AnalyticsValues
    {
      PublicClientId = 1,
      PartnerId = 2
    }

    public AnalyticsOption(string key, object value) 
    {
      Key = key;
      Value = value;
    }
  }
}
