namespace UiPath.Studio.Plugin.Workflow.Net6Windows;

public interface ICollectibleAssemblyCache
{
}
