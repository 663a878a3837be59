using System.Collections.Generic;
using UiPath.Shared.Workflow;

namespace UiPath.Workflow.Operations.Handling;

/// <summary>
/// Walks a workflow's design-time tree of <typeparamref name="TModelItem"/> (the designer's model items):
/// parents, the ids that the debugger knows activities by, and the variables each scope declares.
/// </summary>
public interface IWorkflowExplorer<TModelItem>
{
    /// <summary>The item's id as the debugger addresses it, or null for an item that has none.</summary>
    CompositeActivityId GetSmartCompositeId(TModelItem item);

    CompositeActivityId GetCompositeId(TModelItem item);

    /// <summary>The direct parent, or null at the root.</summary>
    TModelItem GetParent(TModelItem item);

    /// <summary>The nearest ancestor that has an id, or null.</summary>
    TModelItem GetParentWithId(TModelItem item);

    /// <summary>The names of the variables declared on the item.</summary>
    IEnumerable<string> GetVariablesNames(TModelItem item);

    /// <summary>The object (activity) that the item stands for.</summary>
    object GetValue(TModelItem item);
}
