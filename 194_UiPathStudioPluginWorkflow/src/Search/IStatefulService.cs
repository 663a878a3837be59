namespace UiPath.Studio.Plugin.Workflow.Search;

public interface IStatefulService
{
}
