/*
 * Keeps a stack of active Excel process scopes. The most recent scope is the one that activities
 * resolve. PushScope adds a scope and returns a handle whose disposal removes and disposes it.
 * Each scope collects cleanup disposables that run when the scope is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using UiPath.Shared;

namespace UiPath.Excel
{
    internal class ExcelProcessScopeController : IExcelProcessScopeController
    {
        private readonly List<ExcelProcessScope> _scopeStack = new List<ExcelProcessScope>();
        private readonly object _sync = new object();
        public ExcelProcessScope GetActiveProcessScope()
        {
            // The last pushed scope is the active one; with no scope pushed this returns null.
            return _scopeStack.LastOrDefault();
        }

        public IDisposable PushScope(ExcelProcessScope scope)
        {    
                lock (_sync)
                {
                    _scopeStack.Add(scope);
                }

                // The returned handle removes this particular scope, not necessarily the top one,
                // then runs its cleanups inside the same lock.
                return new DisposableAction(() =>
                {
                    lock (_sync)
                    {
                        _scopeStack.Remove(scope);
                        scope.Dispose();
                    }
                });         
        }
    }

    internal sealed class ExcelProcessScope : IDisposable
    {
        /// <summary>
        /// ConcurrentBag lets cleanups be registered from several threads; its enumeration order is
        /// not guaranteed, so cleanups run in no set order.
        /// </summary>
        private readonly ConcurrentBag<IDisposable> _cleanupActions = new ConcurrentBag<IDisposable>();

        public ExcelProcessScope(Func<IExcelProcess> getExcelProcess, ProcessScopeKind kind)
        {
            GetExcelProcess = getExcelProcess;
            Kind = kind;
        }

        public Func<IExcelProcess> GetExcelProcess { get; }

        public ProcessScopeKind Kind { get; }

        public void Dispose()
        {
            foreach (var action in this._cleanupActions)
            {
                action.Dispose();
            }
        }

        public void RegisterCleanup(IDisposable cleanup)
        {
            this._cleanupActions.Add(cleanup);
        }
    }
}
