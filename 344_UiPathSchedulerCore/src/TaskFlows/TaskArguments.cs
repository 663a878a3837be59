/*
 * Describes a task's arguments either as a plain value or as a delegate type plus its parameters;
 * the private constructor limits creation to Null, ValueOf and DelegateOf.
 */
using System;

namespace UiPath.Scheduler.Core.TaskFlows
{
    public class TaskArguments
    {
        private TaskArguments()
        {
        }

        /// <summary>
        /// Shared instance with every property null, so HasDelegate is false.
        /// </summary>
        public static TaskArguments Null { get; } = new TaskArguments();
        public static TaskArguments ValueOf(object value)
        {
            // An existing TaskArguments is returned as is rather than wrapped as the value of
            // another.
            return value is TaskArguments taskArguments
                ? taskArguments
                : new TaskArguments { ArgumentValue = value };
        }

        public static TaskArguments DelegateOf<T, TParameters>(TParameters delegateParams) where T : class, ITaskArgumentsDelegate<TParameters>, new()
        {
            return new TaskArguments
            {
                ArgumentDelegateType = typeof(T),
                ArgumentDelegateParams = delegateParams,
            };
        }

        public object ArgumentValue { get; private set; }
        public Type ArgumentDelegateType { get; private set; }
        public object ArgumentDelegateParams { get; private set; }
        public bool HasDelegate => ArgumentDelegateType != null;
    }
}
