/*
 * Selector search request that also carries the text to look for and a design-time rectangle.
 */
using UiPath.MobileAutomation.Contracts.Target;
using UiPath.MobileAutomation.Models;

namespace UiPath.MobileAutomation.Contracts
{
    internal interface ISearchTextBySelectorRequest : ISearchSelectorRequest
    {
        string Text { get; }

        System.Drawing.Rectangle DesignTimeArea { get; }
    }
}
