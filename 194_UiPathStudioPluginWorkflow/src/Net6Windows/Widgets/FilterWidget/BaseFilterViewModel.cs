namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.FilterWidget;

/// <summary>
/// The base of the filter widgets' view models, which their windows are bound to.
/// </summary>
public class BaseFilterViewModel
{
    /// <summary>Asks the window to close: true to keep the edited filter, false to drop it.</summary>
    public event EventHandler<bool> RequestClose;
}
