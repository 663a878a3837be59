/*
 * Minimal item contract that exposes the item's type and whether it is valid.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels
{
    public interface IItemViewModel
    {
        Type ItemType { get; }
        bool IsValid { get; }
    }
}
