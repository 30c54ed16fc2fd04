/*
 * Third hint text part; its constructor stores the text and an image name.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class HintText3 : HintText
    {
        public HintText3(string value, string imageName = null)
        {
            Value = value;
            // A null or empty name leaves ImageName null; "arrow" becomes "arrow.png".
            if (!string.IsNullOrEmpty(imageName))
            {
                ImageName = imageName + ".png";
            }
        }
    }
}
