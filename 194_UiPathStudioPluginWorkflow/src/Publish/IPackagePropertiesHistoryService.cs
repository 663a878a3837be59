namespace UiPath.Studio.Plugin.Workflow.Publish;

public interface IPackagePropertiesHistoryService
{
}
