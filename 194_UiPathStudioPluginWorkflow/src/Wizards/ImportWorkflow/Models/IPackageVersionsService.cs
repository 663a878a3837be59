namespace UiPath.Studio.Plugin.Workflow.Wizards.ImportWorkflow.Models;

public interface IPackageVersionsService
{
}
