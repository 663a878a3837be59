/*
 * Decides whether a workflow designer model item, or any item reachable through its parents, is a
 * flowchart or state machine. The public method checks the item itself, then the private overload
 * searches its parents recursively.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Utils;

public static class ModelItemExtensions
{
    public static bool HasFlowchartOrStateMachineAncestor(this ModelItem modelItem)
    {
        if (modelItem.IsFlowchart() || modelItem.IsStateMachine())
            return true;

        return HasFlowchartOrStateMachineAncestor((modelItem.Parents));
    }

    private static bool HasFlowchartOrStateMachineAncestor(IEnumerable<ModelItem> parents)
    {
        // Null parents give a null array, so an item without parents ends that branch with false.
        var parentsArray = parents as ModelItem[] ?? parents?.ToArray();
        if (parentsArray == null || !parentsArray.Any())
            return false;

        // Any stops at the first match, and each parent's own parents are searched depth-first
        // before the next sibling.
        return parentsArray.Any(parentModel => parentModel.IsFlowchart() ||
                                               parentModel.IsStateMachine() ||
                                               HasFlowchartOrStateMachineAncestor(parentModel.Parents));
    }
}
