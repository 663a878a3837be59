namespace UiPath.Studio.Plugin.Workflow.Settings.Models;

public interface IGovernanceCategoryConfigProvider
{
}
