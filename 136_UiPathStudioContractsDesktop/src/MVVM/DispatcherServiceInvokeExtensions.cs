using System;

namespace UiPath.Studio.Contracts.Desktop.MVVM
{
    /// <summary>Runs an action on the dispatcher now, or queues it.</summary>
    public static class DispatcherServiceSynchronousExtensions
    {
        /// <summary>With <paramref name="runSynchronously"/> the action runs before the call returns; else it is queued.</summary>
        public static void Invoke(this IDispatcherService dispatcherService, Action action, bool runSynchronously)
        {
            if (runSynchronously)
            {
                dispatcherService.Invoke(action);
            }
            else
            {
                dispatcherService.BeginInvoke(action, onlyBeginInvokeWhenNoAccess: false);
            }
        }
    }

    /// <summary>Runs an action on the dispatcher, through it even from its own thread.</summary>
    public static class DispatcherServiceForcedExtensions
    {
        /// <summary>
        /// With <paramref name="forceInvoke"/> the action runs through the dispatcher and before the call returns; else it is
        /// queued when the caller is not on the dispatcher's thread and runs at once when it is.
        /// </summary>
        public static void Invoke(this IDispatcherService dispatcherService, Action action, bool forceInvoke)
        {
            if (forceInvoke)
            {
                dispatcherService.Invoke(action);
            }
            else
            {
                dispatcherService.BeginInvoke(action, onlyBeginInvokeWhenNoAccess: true);
            }
        }
    }
}
