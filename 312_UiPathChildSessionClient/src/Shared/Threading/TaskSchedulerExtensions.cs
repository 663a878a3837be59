using System;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;

namespace UiPath.Shared.Threading
{
    /// <summary>
    /// Runs work on a given scheduler (a UI thread's or an async context thread's).
    /// </summary>
    public static class TaskSchedulerExtensions
    {
        public static Task Run(this TaskScheduler scheduler, Action action) =>
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler);

        public static Task<T> Run<T>(this TaskScheduler scheduler, Func<T> function) =>
            Task.Factory.StartNew(function, CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler);

        public static Task Run(this TaskScheduler scheduler, Func<Task> function) =>
            Task.Factory.StartNew(function, CancellationToken.None, TaskCreationOptions.DenyChildAttach, scheduler).Unwrap();

        public static TaskScheduler Scheduler(this AsyncContextThread thread) => thread.Factory.Scheduler;
    }
}
