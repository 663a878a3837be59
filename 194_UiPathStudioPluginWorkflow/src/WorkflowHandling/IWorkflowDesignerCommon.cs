using System.Activities.Presentation.Services;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

/// <summary>
/// What every workflow designer has, whatever its kind: the file it edits (moved along when the
/// file or a folder above it is renamed) and its model service.
/// </summary>
public interface IWorkflowDesignerCommon
{
    string FilePath { get; set; }

    ModelService GetModelService();
}
