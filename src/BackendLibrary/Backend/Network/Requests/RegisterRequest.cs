/*
 * Builds the register request body from the app and device details written by the writer's helper
 * methods, followed by the linked social accounts held in the engine model.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for register: the application and device-ids elements, then social-networks with one
    /// social-network per linked account.
    /// </summary>
    public class RegisterRequest : Request
    {
        public RegisterRequest() : base("register")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteApplicationElement();
            Writer.WriteDeviceIdentifiersElement();
            Writer.WriteStartElement("social-networks");
            foreach (var account in new[] { Engine.Instance.Model.VkontakteAccount, Engine.Instance.Model.FacebookAccount,
                                            Engine.Instance.Model.TwitterAccount, Engine.Instance.Model.OdnoklassnikiAccount })
            {
                // A null account or one with an empty id is skipped, so social-networks is always
                // written but may be empty; accounts appear in the fixed order of the array above.
                if (account != null && !string.IsNullOrEmpty(account.Id))
                    Writer.WriteSocialNetworkInfo(account);
            }
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
