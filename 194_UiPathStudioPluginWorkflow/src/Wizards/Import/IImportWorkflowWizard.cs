namespace UiPath.Studio.Plugin.Workflow.Wizards.Import;

public interface IImportWorkflowWizard
{
}
