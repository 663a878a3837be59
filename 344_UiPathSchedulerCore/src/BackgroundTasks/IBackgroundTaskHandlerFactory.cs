/*
 * Resolves handler types from resolution arguments and creates handler instances.
 */
using System;
using UiPath.Scheduler.Core.ComponentResolution;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskHandlerFactory
    {
        /// <summary>
        /// The flag, true by default, selects whether an unregistered handler throws.
        /// </summary>
        Type GetHandlerRegisteredType(ComponentResolutionArgs args, bool throwNotRegistered = true);

        IBackgroundTaskHandler Create(ComponentResolutionArgs args);
    }
}
