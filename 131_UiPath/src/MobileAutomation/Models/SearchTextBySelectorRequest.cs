/*
 * Settable implementation of the text-by-selector request whose IncludeText always reports true.
 */
using System.Drawing;
using UiPath.MobileAutomation.Contracts;

namespace UiPath.MobileAutomation.Models
{
    internal class SearchTextBySelectorRequest : SearchSelectorRequest, ISearchTextBySelectorRequest
    {
        public string Text { get; set; }

        public override bool IncludeText => true;

        public Rectangle DesignTimeArea { get; set; }
    }
}
