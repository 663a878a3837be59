using System;
using System.Windows.Threading;

namespace UiPath.Studio.Contracts.Desktop.MVVM
{
    public static class DispatcherServicePriorityExtensions
    {
        /// <summary>
        /// Runs the action on the UI thread before the call returns. The service runs it at its own priority (the
        /// priority asked for only orders work that is queued, and this runs at once).
        /// </summary>
        public static void Invoke(this IDispatcherService dispatcherService, Action action, DispatcherPriority priority)
        {
            dispatcherService.Invoke(action);
        }
    }
}
