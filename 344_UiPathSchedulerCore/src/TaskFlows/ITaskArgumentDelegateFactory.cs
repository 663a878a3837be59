using System;
using UiPath.Scheduler.Core.ComponentResolution;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// Resolves task argument delegates by their registered names.
    /// </summary>
    public interface ITaskArgumentDelegateFactory
    {
        /// <summary>
        /// With throwNotRegistered false, an unknown name gives null instead of an error.
        /// </summary>
        Type GetTaskArgumentDelegateRegisteredType(ComponentResolutionArgs args, bool throwNotRegistered = true);

        ITaskArgumentsDelegate Create(ComponentResolutionArgs args);
    }
}
