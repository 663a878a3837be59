/*
 * Extends the item view model contract with the argument direction defined by System.Activities.
 */
using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels
{
    internal interface IArgumentItemViewModel : IItemViewModel
    {
        ArgumentDirection Direction { get; }
    }
}
