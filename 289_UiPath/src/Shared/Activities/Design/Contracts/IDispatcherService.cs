/*
 * Abstracts invoking delegates on a dispatcher. Calls can be synchronous or return Tasks, with or
 * without results, and can take plain or async delegates. DoEvents is declared alongside them.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Shared.Activities.Design.Contracts
{
    internal interface IDispatcherService
    {
        void Invoke(Action action);

        T Invoke<T>(Func<T> action);

        Task InvokeAsync(Action action);

        Task InvokeAsync(Func<Task> func);

        Task<T> InvokeAsync<T>(Func<T> func);

        Task<T> InvokeAsync<T>(Func<Task<T>> func);
        void DoEvents();
    }
}
