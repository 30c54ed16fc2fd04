/*
 * Collects the server's localized texts from the texts list into a key-to-value dictionary and
 * wraps it, with the numeric version, in ServerTexts.
 */
using System;
using System.Collections.Generic;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.TextsFolder;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// [version] and &lt;texts&gt;&lt;text key=&gt;value&lt;/text&gt;*&lt;/texts&gt;. A repeated key keeps its last
    /// value.
    /// </summary>
    public class GetI18NResponse : Response
    {
        public ServerTexts ServerTexts { get; set; }

        public GetI18NResponse(string response) : base(response)
        {
        }

        public override void Parse()
        {
            var texts = new Dictionary<string, string>();
            foreach (var textElement in RootElement.GetElementsList("texts", "text"))
            {
                texts[textElement.GetAttributeValue("key")] = textElement.Value;
            }
            // The version is converted to a 64-bit integer after the texts are collected;
            // non-numeric text throws FormatException, and no ServerTexts is set.
            ServerTexts = new ServerTexts(Convert.ToInt64(RootElement.GetAttributeValueTag("version")), texts);
        }
    }
}
