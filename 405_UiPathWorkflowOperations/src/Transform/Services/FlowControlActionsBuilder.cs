/*
 * Builds the ordered debugger flow-control actions that lead execution down to a chosen workflow
 * item and set variable values on the way. Build walks from the start item up through its parents,
 * adding variable assignments and a child jump for each ancestor that has an id. It then adds
 * root-level assignments for the remaining variables and for globals, and reverses the list so the
 * outermost actions come first. The action list and the set of scheduled names are instance state
 * that persists across calls.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Executor.Debugger.Api.Models.FlowControl;
using UiPath.Shared.Workflow;
using UiPath.Workflow.Operations.Handling;
using UiPath.Workflow.Operations.Models;
using IFlowControlAction = UiPath.Executor.Debugger.Api.Models.FlowControl.IFlowControlAction;

namespace UiPath.Workflow.Operations.Transform.Services;

public sealed class FlowControlActionsBuilder<TModelItem>
{
    private readonly IWorkflowExplorer<TModelItem> _workflowExplorer;
    private List<IFlowControlAction> Actions { get; } = new List<IFlowControlAction>();
    /// <summary>
    /// Names already assigned at some visited item; this stops a second assignment and keeps them
    /// out of the root pass in WithArguments.
    /// </summary>
    private readonly HashSet<string> _scheduledVariables = new();

    public FlowControlActionsBuilder(IWorkflowExplorer<TModelItem> workflowExplorer)
    {
        _workflowExplorer = workflowExplorer;
    }

    public IFlowControlAction[] Build(TModelItem startItem, Dictionary<string, VariableModel> variablesToGenerate,
        List<VariableModel> globalVariablesToGenerate)
    {
        // Ends as the id of the topmost item that had one and serves as the root for arguments and
        // globals; stays null if no item had an id.
        CompositeActivityId lastId = null;
        while (startItem != null)
        {
            var activityId = _workflowExplorer.GetSmartCompositeId(startItem);
            // Items without an id add nothing, but the walk still moves on to their parent.
            if (activityId == null)
            {
                startItem = _workflowExplorer.GetParent(startItem);
                continue;
            }

            var variablesNames = _workflowExplorer.GetVariablesNames(startItem);
            // Items are visited from the start upward, so the innermost declaring scope wins: if
            // both the start item and its parent declare x, x is set on the start item's id.
            WithVariableAssignments(activityId, variablesNames, variablesToGenerate);

            var parentWithId = _workflowExplorer.GetParentWithId(startItem);

            if (parentWithId != null)
            {
                WithJumpToFile(activityId, _workflowExplorer.GetCompositeId(parentWithId),
                    _workflowExplorer.GetValue(parentWithId));
            }

            lastId = activityId;
            startItem = _workflowExplorer.GetParent(startItem);
        }

        WithArguments(lastId, variablesToGenerate);
        WithGlobalVariableAssignments(lastId, globalVariablesToGenerate);
        // Actions were added innermost first; after reversing, globals and arguments lead, and
        // each jump into an item comes before that item's assignments.
        return Actions.AsEnumerable().Reverse().ToArray();
    }

    private void WithVariableAssignments(CompositeActivityId currentActivityId,
        IEnumerable<string> variablesNames, Dictionary<string, VariableModel> variablesToGenerate)
    {
        foreach (var variable in variablesNames)
        {
            // Null names, names that were not requested and names already set lower in the tree
            // are skipped.
            if (variable == null || !variablesToGenerate.ContainsKey(variable) || _scheduledVariables.Contains(variable)) continue;
            Actions.Add(new SetValue(currentActivityId, variable, variablesToGenerate[variable].ExpressionText));
            _scheduledVariables.Add(variable);
        }
    }

    private void WithGlobalVariableAssignments(CompositeActivityId rootActivityId, List<VariableModel> variablesToGenerate)
    {
        foreach (var variableToGenerate in variablesToGenerate)
        {
            Actions.Add(new SetValue(rootActivityId,
                UiPath.Shared.GlobalVariables.GlobalVariableExpressionsUtils.CreateGlobalVariableExpression(
                    variableToGenerate.Name), variableToGenerate.ExpressionText));
        }
    }

    private void WithArguments(CompositeActivityId rootActivityId, Dictionary<string, VariableModel> variablesToGenerate)
    {
        foreach (var entry in variablesToGenerate)
        {
            // Requested names that no visited item declared are set at the root; with a and b
            // requested and only a declared, b lands here.
            if (_scheduledVariables.Contains(entry.Key)) continue;

            Actions.Add(new SetValue(rootActivityId, entry.Key, entry.Value.ExpressionText));
        }
    }

    private void WithJumpToFile(CompositeActivityId activityId, CompositeActivityId parentId, object parent)
    {
        // A container holding only one child gets no jump action.
        if (parent.IsSingleChildContainer()) return;

        Actions.Add(new JumpToChildActivity(parentId, activityId));
    }
}
