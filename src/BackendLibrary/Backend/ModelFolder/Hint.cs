/*
 * Read-only hint record with a type, a header and three text parts, plus a lookup that returns the
 * partner's hint of a given type from the engine's model.
 */
using BackendLibrary.Backend.EngineFolder;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class Hint
    {
        [DataMember]
        public readonly HintText1 Text1;

        [DataMember]
        public readonly HintText2 Text2;

        [DataMember]
        public readonly HintText3 Text3;

        [DataMember]
        public readonly string Header;

        [DataMember]
        public readonly HintType Type;

        public Hint(HintType type, string header, HintText1 text1, HintText2 text2, HintText3 text3)
        {
            this.Header = header;
            this.Type = type;
            this.Text1 = text1;
            this.Text2 = text2;
            this.Text3 = text3;
        }

        public static Hint GetHintByType(HintType type)
        {
            // Returns null when partner info or its hint list is absent, and also when no hint has
            // the requested type; if several hints share a type, the first in list order wins.
            if (Engine.Instance.Model.PartnerInfo == null || Engine.Instance.Model.PartnerInfo.Hints == null)
                return null;
            return Engine.Instance.Model.PartnerInfo.Hints.FirstOrDefault(hint => hint.Type == type);
        }
    }
}
