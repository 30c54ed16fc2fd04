using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TorriDor.Android.Texts;

namespace BackendLibrary.TextsFolder
{
    /// <summary>
    /// The default texts embedded in the application (AppLanguage), used until texts come from
    /// the server.
    /// </summary>
    public class ResourcesTexts : AbstractTextsSource
    {
        public ResourcesTexts()
        {
            Texts = new Dictionary<string, string>();
            var resourceSet = AppLanguage.ResourceManager.GetResourceSet(AppLanguage.Culture ?? CultureInfo.InvariantCulture, true, true);
            foreach (DictionaryEntry entry in resourceSet)
            {
                Texts[(string)entry.Key] = entry.Value as string;
            }
        }
    }
}
