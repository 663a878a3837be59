using UiPath.MobileAutomation.Enums;
using UiPath.MobileAutomation.Models.Selectors;

namespace UiPath.MobileAutomation.Contracts
{
    /// <summary>
    /// Turns a selector's text into its XML form and parses selector text.
    /// </summary>
    internal interface ISelectorService
    {
        bool TryToXml(string selector, SelectorToXmlOptions options, out string xml);

        bool TryCreate(string selector, out SelectorModel selectorModel);
    }
}
