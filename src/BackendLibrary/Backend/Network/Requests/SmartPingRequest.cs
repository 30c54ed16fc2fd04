namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// GET ping: the url part added to the server's GET url. The reply is the plain text true or
    /// false.
    /// </summary>
    public class SmartPingRequest : Request
    {
        public SmartPingRequest() : base("ping")
        {
        }

        public override void Generate()
        {
            Writer.WriteRaw("/ping");
        }
    }
}
