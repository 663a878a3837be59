using UiPath.Studio.Plugin.Workflow.Debugger.Locals.Models;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;

/// <summary>
/// The variables of one open workflow, as its designer knows them, for the debugger's locals.
/// </summary>
public interface IDocumentVariablesService
{
    /// <summary>The variables in scope at the activity; those of the whole workflow when no activity is given.</summary>
    VariableDescription[] GetVariablesInScope(string activityId);

    /// <summary>The properties of the activity of the categories asked for.</summary>
    VariableDescription[] GetProperties(string activityId, VariableCategory category);
}
