using System;
using System.Collections.Generic;

namespace BackendLibrary.TextsFolder
{
    /// <summary>
    /// Texts sent by the server (get-i18n), cached per Version.
    /// </summary>
    [Serializable]
    public class ServerTexts : AbstractTextsSource
    {
        public readonly long Version;

        public ServerTexts(long version, Dictionary<string, string> texts)
        {
            Version = version;
            Texts = texts;
        }
    }
}
