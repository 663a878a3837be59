/*
 * A Lazy<Task<T>> that can be awaited directly; the factory starts through Task.Factory.StartNew
 * on first access of Value, and Unwrap makes an async factory's own task the awaited one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.Threading
{
    public class AsyncLazy<T> : Lazy<Task<T>>
    {
        public AsyncLazy(Func<T> valueFactory) :
            base(() => Task.Factory.StartNew(valueFactory))
        {
        }

        public AsyncLazy(Func<Task<T>> taskFactory) :
            base(() => Task.Factory.StartNew(() => taskFactory()).Unwrap())
        {
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return Value.GetAwaiter();
        }
    }
}
