namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IWorkflowImportReferenceService
{
}
