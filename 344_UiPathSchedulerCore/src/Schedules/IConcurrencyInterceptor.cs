/*
 * Optional async hooks that run before and after lock acquisition and I/O, each given a source
 * label and optional arguments. Every hook defaults to a completed task, so an implementer
 * overrides only the hooks it needs.
 */
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Schedules
{
    /// <summary>
    /// Hooks to intercept concurrency related calls.
    /// </summary>
    internal interface IConcurrencyInterceptor
    {
        Task OnBeforeLockAsync(string source, object args = null) => Task.CompletedTask;

        Task OnAfterLockAsync(string source, object args = null) => Task.CompletedTask; 

        Task OnBeforeIOAsync(string source, object args = null) => Task.CompletedTask; 

        Task OnAfterIOAsync(string source, object args = null) => Task.CompletedTask;
    }
}
