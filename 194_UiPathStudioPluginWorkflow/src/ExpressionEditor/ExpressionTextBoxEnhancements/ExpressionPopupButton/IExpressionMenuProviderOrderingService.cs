/*
 * Reorders a list of nested menu items using a menu factory context and returns the ordered list.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public interface IExpressionMenuProviderOrderingService
    {
        List<NestedMenuItem> ReturnOrderedItems(List<NestedMenuItem> items, IMenuFactoryContext context);
    }
}
