using System.Xml;

namespace UiPath.Studio.Plugin.Workflow.QA.Extensions
{
    /// <summary>
    /// Names that XML can hold, for test data column headers that become argument names in the workflow file.
    /// </summary>
    internal static class XmlNameExtensions
    {
        /// <summary>The name with each character that an XML name can't hold encoded (XmlConvert's escaping).</summary>
        public static string ToValidXMLName(this string name) => XmlConvert.EncodeLocalName(name);
    }
}
