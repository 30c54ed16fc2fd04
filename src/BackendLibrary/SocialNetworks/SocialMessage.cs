namespace BackendLibrary.SocialNetworks
{
    /// <summary>
    /// A text and a link to post on the user's wall.
    /// </summary>
    public class SocialMessage
    {
        public readonly string Message;
        public readonly string Link;

        public SocialMessage(string message, string link)
        {
            Message = message;
            Link = link;
        }
    }
}
