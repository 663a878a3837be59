/*
 * Holds a found node, if any, together with its tag and role strings.
 */
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Js
{
    internal class MainPopupResult
    {
        public IUiNodeX? Node { get; set; }
        public string Tag { get; set; }
        public string Role { get; set; }
    }
}
