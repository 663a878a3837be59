using System;

namespace UiPath.MobileAutomation.Enums
{
    /// <summary>
    /// How a selector's text is written as XML.
    /// </summary>
    [Flags]
    internal enum SelectorToXmlOptions
    {
        None = 0,
        AddNamespaceDeclarations = 1,
    }
}
