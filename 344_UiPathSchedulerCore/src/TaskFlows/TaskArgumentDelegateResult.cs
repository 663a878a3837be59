/*
 * Carries the outcome of a task argument delegate: an action limited to Execute or Cancel and, for
 * Execute, the arguments to use. The non-generic class offers factory methods for the two allowed
 * forms.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    public class TaskArgumentDelegateResult<TArguments>
    {
        public TaskArgumentDelegateResult(BackgroundTaskAction action, TArguments arguments = default)
        {
            // Any other BackgroundTaskAction is rejected here, so every instance holds one of the
            // two.
            if (action is not (BackgroundTaskAction.Execute or BackgroundTaskAction.Cancel))
            {
                throw new ArgumentException($"Supported values for argument action are Execute or Cancel");
            }

            Action = action;
            Arguments = arguments;
        }

        public BackgroundTaskAction Action { get; internal set; }
        public TArguments Arguments { get; internal set; }
    }

    public class TaskArgumentDelegateResult
    {
        public static TaskArgumentDelegateResult<TArguments> Execute<TArguments>(TArguments arguments)
        {
            return new(BackgroundTaskAction.Execute, arguments);
        }
        /// <summary>
        /// Arguments stays at its default for Cancel.
        /// </summary>
        public static TaskArgumentDelegateResult<TArguments> Cancel<TArguments>()
        {
            return new(BackgroundTaskAction.Cancel);
        }
    }
}
