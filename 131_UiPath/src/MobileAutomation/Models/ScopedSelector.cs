/*
 * Holds a scope selector and a selector, both set once in the constructor and read-only
 * afterwards; neither is checked for null.
 */
using UiPath.MobileAutomation.Extensions;
using UiPath.MobileAutomation.Models;
using UiPath.MobileAutomation.Models.Selectors;


namespace UiPath.MobileAutomation.Models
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
