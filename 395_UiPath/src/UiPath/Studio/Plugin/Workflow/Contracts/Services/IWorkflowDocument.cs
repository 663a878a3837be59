using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Services;

/// <summary>
/// A document open in the designer that holds a workflow.
/// </summary>
public interface IWorkflowDocument : IDocument
{
}
