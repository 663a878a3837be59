/*
 * Declares synchronous and async ways to run delegates, async ones included, through a dispatcher,
 * plus DoEvents to process pending work.
 */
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
