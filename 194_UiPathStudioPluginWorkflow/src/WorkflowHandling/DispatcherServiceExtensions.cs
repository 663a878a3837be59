using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

internal static class DispatcherServiceExtensions
{
    /// <summary>
    /// Completes once the UI dispatcher reaches idle priority, i.e. after the layout and render
    /// work pending now; at once when there is no application dispatcher.
    /// </summary>
    public static Task ObserveWhenIdle(this IDispatcherService dispatcherService)
    {
        var dispatcher = Application.Current?.Dispatcher;
        return dispatcher == null
            ? Task.CompletedTask
            : dispatcher.InvokeAsync(() => { }, DispatcherPriority.ApplicationIdle).Task;
    }
}
