using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Services;

/// <summary>
/// The designer of the project's global variables and constants: the scope that holds them, which
/// the data manager lists beside the active workflow's own scopes.
/// </summary>
public interface IGlobalVariablesDesignerService
{
    ModelItem GlobalScope { get; }
}
