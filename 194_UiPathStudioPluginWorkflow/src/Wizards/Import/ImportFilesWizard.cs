namespace UiPath.Studio.Plugin.Workflow.Wizards.Import;

public class ImportFilesWizard
{
}
