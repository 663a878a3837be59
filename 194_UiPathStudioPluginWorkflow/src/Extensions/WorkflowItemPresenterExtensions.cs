/*
 * Replaces the item shown in a WorkflowItemPresenter with that item wrapped in a sequence, calling
 * the presenter's non-public UpdateItem(object, bool) through reflection. It returns false for a
 * null presenter or when that method is not found, and true when the presenter is empty or after
 * the swap.
 */
using System.Activities.Presentation;
using System.Reflection;
using UiPath.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Extensions;

public static class WorkflowItemPresenterExtensions
{
    public static bool EncapsulateItemInSequence(this WorkflowItemPresenter presenter)
    {
        if (presenter == null)
        {
            return false;
        }

        if (presenter.Item == null)
        {
            return true;
        }

        var updateWorkflowItemTypeMethod = typeof(WorkflowItemPresenter).GetMethodEx("UpdateItem", [typeof(object), typeof(bool)], BindingFlags.NonPublic | BindingFlags.Instance);
        if (updateWorkflowItemTypeMethod == null)
        {
            return false;
        }

        var modelItem = presenter.Item.EncapsulateInSequence();
        updateWorkflowItemTypeMethod.Invoke(presenter, [modelItem, true]);

        return true;
    }
}
