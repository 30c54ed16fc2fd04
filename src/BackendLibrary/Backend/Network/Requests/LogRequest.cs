/*
 * Builds the log request body from a batch of log entries, using the client id given to the
 * constructor in place of the model's public id.
 */
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Body for log: the given client id in the envelope, then
    /// &lt;logs&gt;&lt;log level= timestamp=&gt;CDATA&lt;/log&gt;*&lt;/logs&gt;.
    /// </summary>
    public class LogRequest : Request
    {
        private readonly Log[] _logs;

        public LogRequest(Log[] logs, string clientId) : base("log", clientId)
        {
            _logs = logs;
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteStartElement("logs");
            // Entries are written in array order; an empty array yields an empty logs element.
            foreach (var log in _logs)
            {
                Writer.WriteStartElement("log");
                Writer.WriteAttributeString("level", log.LevelString);
                Writer.WriteAttributeString("timestamp", log.Timestamp.ToString());
                // Log text goes in CDATA, so its markup characters need no escaping.
                Writer.WriteCData(log.Data);
                Writer.WriteEndElement();
            }
            Writer.WriteEndElement();
            EndRequest();
        }
    }
}
