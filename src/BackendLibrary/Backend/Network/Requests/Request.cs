using System;
using System.IO;
using System.Xml;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Base for every request body. Generate writes through Writer: an XML request opens with
    /// StartRequest, adds its own attributes right after it, then its children, and closes with
    /// EndRequest. A GET request writes its url part with Writer.WriteRaw instead.
    /// </summary>
    public abstract class Request
    {
        private readonly string _requestName;
        private readonly string _clientId;

        protected XmlWriter Writer { get; private set; }

        protected Request(string requestName)
            : this(requestName, Engine.Instance != null && Engine.Instance.Model != null ? Engine.Instance.Model.ClientId : null)
        {
        }

        protected Request(string requestName, string clientId)
        {
            _requestName = requestName;
            _clientId = clientId;
        }

        public abstract void Generate();

        /// <summary>
        /// Opens &lt;request type protocol-version client-id current-client-timestamp&gt; and leaves
        /// it open for the subclass's attributes and children.
        /// </summary>
        protected void StartRequest()
        {
            Writer.WriteStartElement("request");
            Writer.WriteAttributeString("type", _requestName);
            Writer.WriteAttributeString("protocol-version", TorriDor.Configuration.Configuration.ProtocolVersion);
            Writer.WriteAttributeString("client-id", _clientId);
            Writer.WriteAttributeString("current-client-timestamp", LpDateTime.DateTimeTotalMillis(LpDateTime.UtcNow).ToString());
        }

        protected void EndRequest()
        {
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the generated text, or null when Generate throws.
        /// </summary>
        public string GenerateRequestAndCatchExceptions()
        {
            try
            {
                var stringWriter = new StringWriter();
                using (Writer = XmlWriter.Create(stringWriter, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
                {
                    Generate();
                }
                return stringWriter.ToString();
            }
            catch (Exception ex)
            {
                LpLogger.LOG_E("Cant generate request: " + _requestName, ex);
                return null;
            }
        }
    }
}
