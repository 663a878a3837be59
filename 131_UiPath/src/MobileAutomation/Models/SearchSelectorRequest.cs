using UiPath.MobileAutomation.Contracts.Target;

namespace UiPath.MobileAutomation.Models
{
    internal class SearchSelectorRequest : ISearchSelectorRequest
    {
        public virtual bool IncludeText => false;
    }
}
