// Stand-in for Android (Android.Util.IAttributeSet): the attributes of one element of a layout file, as
// the layout inflater hands them to a view's (Context, IAttributeSet) constructor.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Android.Util
{
    public partial interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceURI, string name);
    }

    // The attributes of an XML element (namespace declarations left out).
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly List<XAttribute> _attributes;

        public XmlAttributeSet(XElement element)
        {
            Element = element;
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        }

        public XElement Element { get; private set; }

        public int AttributeCount { get { return _attributes.Count; } }
        public string GetAttributeName(int index) { return _attributes[index].Name.LocalName; }
        public string GetAttributeValue(int index) { return _attributes[index].Value; }

        public string GetAttributeValue(string namespaceURI, string name)
        {
            var a = _attributes.FirstOrDefault(x => x.Name.LocalName == name && x.Name.NamespaceName == (namespaceURI ?? ""));
            return a == null ? null : a.Value;
        }

        // An android: attribute, or an app attribute (any other namespace: res-auto or the package's).
        public string ValueOf(bool android, string name)
        {
            var a = _attributes.FirstOrDefault(x => x.Name.LocalName == name && (x.Name.NamespaceName == AndroidNs) == android && (android || x.Name.NamespaceName != ""));
            return a == null ? null : a.Value;
        }
    }
}
