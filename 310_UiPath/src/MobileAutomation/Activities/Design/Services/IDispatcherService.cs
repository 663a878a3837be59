/*
 * Contract for running a value-returning function, an action or an async function, each awaited as
 * a task.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared.Contracts;

namespace UiPath.MobileAutomation.Activities.Design.Services
{
    public interface IDispatcherService : IServiceBase
    {
        Task<T> InvokeAsync<T>(Func<T> func);

        Task InvokeAsync(Action action);

        Task<T> InvokeAsync<T>(Func<Task<T>> func);
    }
}
