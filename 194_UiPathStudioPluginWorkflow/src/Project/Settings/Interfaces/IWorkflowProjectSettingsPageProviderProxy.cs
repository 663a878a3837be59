namespace UiPath.Studio.Plugin.Workflow.Project.Settings.Interfaces;

public interface IWorkflowProjectSettingsPageProviderProxy
{
}
