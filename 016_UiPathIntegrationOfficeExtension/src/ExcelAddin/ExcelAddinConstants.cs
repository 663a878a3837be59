/*
 * Text constants for the Excel add-in: its display name and description, the .vsto manifest and
 * DLL file names, and an XML namespace URI.
 */
namespace UiPath.Integration.OfficeExtensions.ExcelAddin
{
    internal static class ExcelAddinConstants
    {
        public const string ExcelFriendlyNameValue = "UiPath Integration for Excel";
        public const string ExcelDescriptionValue = "UiPath Integration for Excel";
        public const string ExcelAddInFileName = "UiPath.Integration.ExcelAddIn.vsto";
        public const string ExcelAddInDllName = "UiPath.Integration.ExcelAddIn.dll";
        public const string NamespaceURL = "http://www.w3.org/2000/09/xmldsig#";
    }
}
