using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.TaskFlows.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="AwaiterOptions"/>
    /// </summary>
    public static class AwaiterOptionsExtensions
    {
        /// <summary>
        /// Sets the awaiter arguments if set in the <see cref="TaskArguments"/> object
        /// </summary>
        /// <param name="options"></param>
        /// <param name="arguments"></param>
        /// <param name="argumentDelegateFactory"><see cref="ITaskArgumentDelegateFactory"/></param>
        /// <returns><see cref="AwaiterOptions"/> object</returns>
        public static AwaiterOptions WithArguments(this AwaiterOptions options, TaskArguments arguments, ITaskArgumentDelegateFactory argumentDelegateFactory)
        {
            // Without a delegate the options are returned unchanged, so only a plain argument
            // value travels with the task and no delegate type or params are stored on the
            // awaiter.
            if (arguments.HasDelegate)
            {
                // if the awaiter is more complicated in terms of arguments, set callback name and arguments
                string argumentsDelegateName = ComponentNameManager.GetTaskArgumentDelegate(arguments.ArgumentDelegateType);
                // Resolving with the second argument set to true fails here, at build time, if the
                // delegate type is not registered, instead of when the awaiter later fires.
                argumentDelegateFactory.GetTaskArgumentDelegateRegisteredType(new ComponentResolutionArgs(argumentsDelegateName, null), true);  // make sure the implementation type is registered

                options.TaskArgumentDelegateType = argumentsDelegateName;
                // The delegate params are stored as a serialized string so they can be saved with
                // the awaiter row and rebuilt later.
                options.TaskArgumentDelegateParams = SerializationHelper.Serialize(arguments.ArgumentDelegateParams);
            }

            return options;
        }
    }
}
