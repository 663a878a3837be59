using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;

namespace UiPath.Presentations
{
    /// <summary>
    /// An element that the Open XML schema doesn't name, made from its XML (an element with attributes,
    /// as the slide and table extension lists hold).
    /// </summary>
    internal static class OpenXmlUnknownElements
    {
        public static OpenXmlUnknownElement Create(string outerXml)
        {
            var xml = XElement.Parse(outerXml);
            var element = new OpenXmlUnknownElement(xml.GetPrefixOfNamespace(xml.Name.Namespace), xml.Name.LocalName, xml.Name.NamespaceName);
            foreach (var attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                element.SetAttribute(new OpenXmlAttribute(string.Empty, attribute.Name.LocalName, attribute.Name.NamespaceName, attribute.Value));
            }

            return element;
        }
    }
}
