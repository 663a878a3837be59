using System;
using System.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core.ComponentResolution
{
    /// <summary>
    /// The reflected metadata of a handler's single IBackgroundTaskHandler interface.
    /// </summary>
    public class BackgroundTaskHandlerTypeInfo
    {
        /// <summary>
        /// Gets or sets background task handler type.
        /// </summary>
        /// <remarks>
        /// Stored on class in order to avoid multiple computations in delegate for each invocation.
        /// </remarks>
        public Type HandlerType { get; }

        /// <summary>
        /// Gets AutoScan implemented generic interface type.
        /// </summary>
        public Type InterfaceType { get; }

        /// <summary>
        /// Gets task args type from generic arg type of AutoScan implemented generic interface.
        /// </summary>
        public Type ArgumentType { get; }

        /// <summary>
        /// Gets task info type from generic arg type of AutoScan implemented generic interface.
        /// </summary>
        public Type TaskRuntimeInfoType { get; }

        /// <summary>
        /// Gets a value indicating whether the task data should be persisted or not.
        /// </summary>
        public bool TaskDataPersist { get; }

        public BackgroundTaskHandlerTypeInfo(Type handlerType)
        {
            HandlerType = handlerType;
            InterfaceType = ValidateHandlerType(handlerType);

            var genArgs = InterfaceType.GenericTypeArguments;
            ArgumentType = genArgs[0];
            // The one-argument interface form defaults the task info type to
            // IBackgroundTaskRuntimeInfo.
            TaskRuntimeInfoType = genArgs.Length == 2 ? genArgs[1] : typeof(IBackgroundTaskRuntimeInfo);

            // Persisting is on by default. Any inherited TaskDataPersist attribute with Persist
            // set to false turns it off.
            TaskDataPersist = !handlerType.GetCustomAttributes(typeof(TaskDataPersistAttribute), true)
                .Any(attr => (attr is TaskDataPersistAttribute tdpa) && !tdpa.Persist);
        }

        /// <summary>
        /// Throws on failure, so a true return only ever means the arguments are valid.
        /// </summary>
        public bool CheckArguments(object arg, Type taskType)
        {
            if (arg == null)
            {
                throw new InvalidOperationException("Invalid task argument for " + HandlerType.Name);
            }

            if (!ArgumentType.IsAssignableFrom(arg.GetType()))
            {
                throw new InvalidOperationException("The task argument type " + arg.GetType().Name + " is incompatible with the expected argument type " + ArgumentType.Name);
            }

            // Checks the concrete task type, not the argument, against the task info type the
            // handler declares.
            if (!TaskRuntimeInfoType.IsAssignableFrom(taskType))
            {
                throw new InvalidOperationException("The task info type " + taskType.Name + " is incompatible with the actual implementation type for task info " + TaskRuntimeInfoType.Name);
            }

            return true;
        }

        /// <summary>
        /// Checks if task argument type is correct for this handler type.
        /// </summary>
        /// <param name="handlerType">Task handler type.</param>
        /// <param name="queueName">Custom queue name; optionally provided.</param>
        /// <param name="arg">Task argument.</param>
        /// <param name="taskType">Information about task type/instance.</param>
        /// <returns>The handler resolution if the task is valid.</returns>
        public static IBackgroundTaskHandlerResolution CheckArguments(Type handlerType, string queueName, object arg, Type taskType)
        {
            // Uses the same name as resolution, including the queue name, so the check and the
            // execution share one cache entry.
            var resolution = BackgroundTaskHandlerResolutionCache.GetOrAdd(ComponentNameManager.GetHandlerType(handlerType, queueName), handlerType);
            resolution.TypeInfo.CheckArguments(arg, taskType);

            return resolution;
        }

        /// <summary>
        /// Checks if background task handler's implementation type implements IBackgroundTaskHandler interface and returns that interface type.
        /// </summary>
        /// <param name="implType">Task handler type.</param>
        /// <returns>IBackgroundTaskHandler interface.</returns>
        public static Type ValidateHandlerType(Type implType)
        {
            // More than one match is rejected because the invoker could not choose which
            // ExecuteAsync to call.
            var interfaces = implType.GetMatchingGenericInterfaces(typeof(IBackgroundTaskHandler<,>));
            if (interfaces.Length == 0)
            {
                throw new InvalidOperationException("Task handler " + implType.Name + " does not implement either IBackgroundTaskHandler<TArgs> or IBackgroundTaskHandler<TArgs, TTaskInfo>");
            }

            if (interfaces.Length >= 2)
            {
                throw new InvalidOperationException("Task handler " + implType.Name + " should not implement multiple IBackgroundTaskHandler<TArgs> or IBackgroundTaskHandler<TArgs, TTaskInfo> interfaces");
            }

            return interfaces[0];
        }
    }
}
