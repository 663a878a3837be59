namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.FilterWidget;

public class BaseFilterViewModel
{
}
