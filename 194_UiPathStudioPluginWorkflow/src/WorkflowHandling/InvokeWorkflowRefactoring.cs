using System.Activities;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// Creates the activity that invokes a workflow file; the activities package that owns that
/// activity supplies it through the refactorings service.
/// </summary>
public abstract class InvokeWorkflowRefactoring
{
    /// <summary>
    /// An invoke of the workflow at the path (relative to the project), with no arguments bound.
    /// </summary>
    public abstract Activity CreateInvokeActivity(string workflowPath);

    /// <summary>
    /// An invoke of the workflow at the path with the arguments bound by name; null when it can't
    /// be created.
    /// </summary>
    public abstract Activity TryCreateInvokeActivityWithArguments(string workflowPath, IDictionary<string, Argument> arguments);
}
