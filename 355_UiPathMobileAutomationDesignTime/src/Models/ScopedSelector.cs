/*
 * Pairs a scope selector with a selector in one holder whose two values are set once through the
 * constructor and then exposed read-only.
 */
using UiPath.MobileAutomation.Models.Selectors;

namespace UiPath.MobileAutomation.DesignTime.Models
{
    internal class ScopedSelector
    {
        public ScopedSelector(SelectorModel scopeSelector, SelectorModel selector)
        {
            ScopeSelector = scopeSelector;
            Selector = selector;
        }

        public SelectorModel ScopeSelector { get; }

        public SelectorModel Selector { get; }
    }
}
