namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// Nothing is read from the reply; its arrival is the answer.
    /// </summary>
    public class ChangeLanguageResponse : Response
    {
        public ChangeLanguageResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
        }
    }
}
