using System.Activities.Presentation.Model;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;

/// <summary>
/// The model items of one open workflow's variables, arguments and imported namespaces, as its
/// designer holds them.
/// </summary>
public interface IAdvancedDocumentVariablesService
{
    /// <summary>The workflow's arguments (their values are the dynamic activity properties).</summary>
    IEnumerable<ModelItem> GetArguments();

    /// <summary>The namespaces that the workflow imports.</summary>
    IEnumerable<ModelItem> GetImports();

    /// <summary>The variables visible at the model item; with the flag, those of the item itself too.</summary>
    IEnumerable<ModelItem> GetVariablesInScope(ModelItem modelItem, bool includeSelf);
}
