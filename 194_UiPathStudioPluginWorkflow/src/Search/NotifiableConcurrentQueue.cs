namespace UiPath.Studio.Plugin.Workflow.Search;

public class NotifiableConcurrentQueue<T>
{
}
