/*
 * Defers producing a value until Value is first read or the object is awaited, then shares that
 * one Task. Both factories run through Task.Factory.StartNew, and the task-returning one is
 * unwrapped so awaiting yields T.
 */
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Common;

public class AsyncLazy<T> : System.Lazy<System.Threading.Tasks.Task<T>>
{
    public AsyncLazy(System.Func<T> valueFactory) :
        base(() => Task.Factory.StartNew(valueFactory))
    { }

    public AsyncLazy(System.Func<System.Threading.Tasks.Task<T>> taskFactory) :
        base(() => Task.Factory.StartNew(() => taskFactory()).Unwrap())
    { }

#pragma warning disable CA1024 // Use properties where appropriate
    public System.Runtime.CompilerServices.TaskAwaiter<T> GetAwaiter() { return Value.GetAwaiter(); }
#pragma warning restore CA1024 // Use properties where appropriate
}
