using System;
using System.Collections.Generic;

namespace BackendLibrary.TextsFolder
{
    /// <summary>
    /// The user-facing texts by key. A key missing from the source throws
    /// KeyNotFoundException.
    /// </summary>
    [Serializable]
    public abstract class AbstractTextsSource
    {
        public Dictionary<string, string> Texts { get; protected set; }

        public string this[string key]
        {
            get { return Texts[key]; }
        }
    }
}
