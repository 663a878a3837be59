namespace UiPath.Studio.Plugin.Workflow.Wrappers;

public class WindowWrapperBase
{
}
