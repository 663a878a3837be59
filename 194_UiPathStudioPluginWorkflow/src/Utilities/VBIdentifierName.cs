/*
 * Validates a name as a XAML member name, throwing a localized XamlException when invalid, and
 * then as an XML name, where XmlConvert.VerifyName throws on failure.
 */
using System.Xaml;
using System.Xml;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    internal static class VBIdentifierName
    {
        static XamlSchemaContextWrapper xamlContext = new XamlSchemaContextWrapper();
        static XamlType xamlType = new XamlType(typeof(string), xamlContext.SchemaContext);

        public static void ThrowOnInvalidXamlName(string name)
        {
            // The member is built on the shared string XamlType only to read IsNameValid.
            var xamlMember = new XamlMember(name, xamlType, false);
            if (!xamlMember.IsNameValid)
            {
                throw new XamlException(string.Format(ExceptionMessages.InvalidXamlName, name));
            }
            XmlConvert.VerifyName(name);
        }
    }
}
