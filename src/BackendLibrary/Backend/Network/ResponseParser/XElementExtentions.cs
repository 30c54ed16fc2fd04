using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder.Internal;

namespace BackendLibrary.Backend.Network.ResponseParser
{
    /// <summary>
    /// Reading helpers for reply elements. A missing attribute or child gives null (an empty list
    /// for GetElementsList) rather than throwing.
    /// </summary>
    public static class XElementExtentions
    {
        public static string GetAttributeValue(this XElement element, string name)
        {
            var attribute = element.Attribute(name);
            return attribute != null ? attribute.Value : null;
        }

        /// <summary>
        /// The value attribute of the child: &lt;name value="..."/&gt;.
        /// </summary>
        public static string GetAttributeValueTag(this XElement element, string name)
        {
            var child = element.Element(name);
            return child != null ? child.GetAttributeValue("value") : null;
        }

        /// <summary>
        /// The text of the child, CDATA or plain.
        /// </summary>
        public static string GetCData(this XElement element, string name)
        {
            var child = element.Element(name);
            return child != null ? child.Value : null;
        }

        public static XElement GetElement(this XElement element, string name)
        {
            return element.Element(name);
        }

        /// <summary>
        /// The itemTag children of the listTag child.
        /// </summary>
        public static List<XElement> GetElementsList(this XElement element, string listTag, string itemTag)
        {
            var list = element.Element(listTag);
            return list != null ? list.Elements(itemTag).ToList() : new List<XElement>();
        }

        public static bool Contains(this XElement element, string name)
        {
            return element.Element(name) != null;
        }

        /// <summary>
        /// &lt;phone-confirmation required="true|false" confirmed="true|false"&gt;&lt;text-why-confirm&gt;text&lt;/text-why-confirm&gt;&lt;/phone-confirmation&gt;
        /// </summary>
        public static PhoneConfirmation ParsePhoneConfirmation(XElement element)
        {
            return new PhoneConfirmation
            {
                IsRequired = Convert.ToBoolean(element.GetAttributeValue("required")),
                IsConfirmed = Convert.ToBoolean(element.GetAttributeValue("confirmed")),
                TextWhyConfirm = element.Contains("text-why-confirm") ? element.GetCData("text-why-confirm") : ""
            };
        }
    }
}
