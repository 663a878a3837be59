namespace UiPath.Studio.Plugin.Workflow.Tutorial.Services.Interfaces;

public interface IWorkflowTutorialViewService
{
}
