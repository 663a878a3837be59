/*
 * Contracts for awaiting cross-domain work. IAppDomainAwaitable supplies a GetAwaiter method, and
 * its awaiter offers IsCompleted, GetResult and INotifyCompletion, so `await` works on an
 * IAppDomainAwaitable and produces an R.
 */
using System;
using System.Runtime.CompilerServices;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    // wihtout generics
    public interface INotifyCompletionEvent
    {
        event EventHandler Completed;
    }

    public interface IAppDomainAwaitable<out R> : IDisposable
    {
        IAppDomainAwaiter<R> GetAwaiter();
    }

    public interface IAppDomainAwaiter<out R> : INotifyCompletion, IDisposable
    {
        bool IsCompleted { get;}
        R GetResult();
    }
}
