/*
 * Routes each message to the methods marked with MessageHandlerAttribute on registered objects,
 * chosen by the message's exact runtime type. Registration scans a handler by reflection into a
 * table guarded by one lock. Dispatch snapshots the matching targets, calls each with the message
 * and a shutdown-linked token, and completes when all their tasks have. Work is queued onto one
 * thread context's scheduler, except that a dispatch already on that thread may run inline. After
 * Shutdown, dispatching and Run throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using UiPath.Service.Core;
using UiPath.Service.Impl;
using UiPath.Shared.Threading;

namespace UiPath.Service.Messages
{
    public class MessageDispatcher : IMessageDispatcher, IHostedService, IDisposable
    {
        /// <summary>
        /// Guards _registeredObjects and _dispatchTargets together; DispatchingTask takes it too,
        /// but only while copying a target list.
        /// </summary>
        private readonly object _registrationLock = new object();
        /// <summary>
        /// Supplies the scheduler all factory tasks run on and the ThreadId that OnProcessingThread
        /// and Shutdown compare against.
        /// </summary>
        private readonly Utils.ThreadWithAffinityContext _threadContext = new Utils.ThreadWithAffinityContext();
        private readonly CancellationTokenSource _shutdownCts = new CancellationTokenSource();
        /// <summary>
        /// Tasks it starts carry the shutdown token, so work still queued when Shutdown cancels
        /// never runs and its task ends cancelled.
        /// </summary>
        private readonly TaskFactory _taskFactory;
        private int _shutdownCalled;

        private readonly HashSet<object> _registeredObjects = new HashSet<object>();
        /// <summary>
        /// Keyed by the handler's declared first parameter type while lookup uses
        /// message.GetType(), so a handler taking a base class or an interface such as IMessage is
        /// never matched by a derived message.
        /// </summary>
        private readonly Dictionary<Type, List<DispatchTarget>> _dispatchTargets = new Dictionary<Type, List<DispatchTarget>>();

        public MessageDispatcher(bool inlineExecution = true)
        {
            InlineExecution = inlineExecution;

            _taskFactory = new TaskFactory(
                _shutdownCts.Token,
                TaskCreationOptions.DenyChildAttach,
                TaskContinuationOptions.None,
                _threadContext.Scheduler);

            Trace.TraceInformation($"Dispatcher started on thread: {_threadContext.ThreadId}");
        }

        public bool InlineExecution { get; }

        public TaskScheduler Scheduler => _threadContext.Scheduler;

        public CancellationToken ShutdownToken => _shutdownCts.Token;

        public bool OnProcessingThread()
        {
            return Thread.CurrentThread.ManagedThreadId == _threadContext.ThreadId;
        }

        public void Shutdown()
        {
            // Shutdown disposes the thread context, so it must be called from another thread. A
            // second call throws rather than being ignored. Cancelling before disposal makes new
            // calls throw and cancels queued factory tasks first.
            if (Thread.CurrentThread.ManagedThreadId == _threadContext.ThreadId)
            {
                throw new NotSupportedException("Shutdown cannot be called from the dispatcher thread");
            }

            if (Interlocked.Exchange(ref _shutdownCalled, 1) != 0)
            {
                throw new NotSupportedException("Shutdown already called");
            }

            _shutdownCts.Cancel();
            _threadContext.Dispose();

            Trace.TraceInformation("Dispatcher shut down");
        }

        public bool RegisterHandler(object handlerObject)
        {
            lock (_registrationLock)
            {
                // An object already in the set is not scanned again and yields false.
                if (_registeredObjects.Contains(handlerObject))
                {
                    return false;
                }

                // Every method is validated before anything is recorded, so a handler with one
                // malformed method throws NotSupportedException and is not partially registered.
                var targetsMethods = EnumerateAttributedMethodsInType(handlerObject.GetType());
                foreach (var method in targetsMethods)
                {
                    var messageType = method.GetParameters()[0].ParameterType;

                    if (!_dispatchTargets.ContainsKey(messageType))
                    {
                        _dispatchTargets[messageType] = new List<DispatchTarget>();
                    }

                    var target = new DispatchTarget { HandlerObject = handlerObject, HandlerMethod = method };

                    _dispatchTargets[messageType].Add(target);
                }

                _registeredObjects.Add(handlerObject);
                return true;
            }
        }

        public bool UnregisterHandler(object handlerObject)
        {
            lock (_registrationLock)
            {
                if (!_registeredObjects.Contains(handlerObject))
                {
                    return false;
                }

                // Keys are collected and removed after the loop because a Dictionary cannot be
                // changed while it is being enumerated; the lists themselves may be edited in
                // place. Emptied keys are dropped so that dispatch finds no entry at all.
                var keysToRemove = new List<Type>();
                foreach (var kvp in _dispatchTargets)
                {
                    kvp.Value.RemoveAll(dt => dt.HandlerObject == handlerObject);
                    if (kvp.Value.Count == 0)
                    {
                        keysToRemove.Add(kvp.Key);
                    }
                }

                foreach (var key in keysToRemove)
                {
                    _dispatchTargets.Remove(key);
                }

                _registeredObjects.Remove(handlerObject);
                return true;
            }
        }

        /// <summary>
        /// Invokes all handler methods in registered objects matching the type of <paramref name="message"/>
        /// </summary>
        public Task DispatchMessage(IMessage message, CancellationToken messageCt = default)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // After shutdown the call throws synchronously instead of returning a faulted task.
            if (ShutdownToken.IsCancellationRequested)
            {
                throw new NotSupportedException("Cannot dispatch message, Dispatcher has shut down");
            }

            // On the processing thread with InlineExecution set, dispatch starts on the current
            // call stack instead of being queued behind other work. Elsewhere it is queued on the
            // factory, and Unwrap yields the inner dispatch task rather than the task that merely
            // started it.
            if (InlineExecution && OnProcessingThread())
            {
                return DispatchingTask(message, messageCt);
            }

            return _taskFactory.StartNew(() => DispatchingTask(message, messageCt)).Unwrap();
        }

        private async Task DispatchingTask(IMessage message, CancellationToken messageCt)
        {
            List<DispatchTarget> targets = null;

            lock (_registrationLock)
            {
                if (_dispatchTargets.TryGetValue(message.GetType(), out var t))
                {
                    // Copying under the lock lets handlers register or unregister during dispatch
                    // without altering this loop, and keeps the lock released while handlers run.
                    targets = t.ToList();
                }
            }

            // A message type with no handlers completes at once; nothing runs and, for a response
            // message, Response stays as it was.
            if (targets?.Count > 0)
            {
                var results = new List<Task>();

                CancellationTokenSource linkedCts = null;
                CancellationToken linkedToken = ShutdownToken;
                // A linked source is created only when the caller passed a token; otherwise
                // handlers get the shutdown token directly. using on a null source disposes
                // nothing, and the source lives until all handler tasks finish.
                if(messageCt != CancellationToken.None)
                {
                    linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ShutdownToken, messageCt);
                    linkedToken = linkedCts.Token;
                }
                using (linkedCts)
                {
                    foreach (var target in targets)
                    {
                        try
                        {
                            // A handler that throws before returning its task surfaces as
                            // TargetInvocationException. It is turned into a faulted task so the
                            // remaining handlers still run.
                            var msgDispatchTask = (Task)target.HandlerMethod.Invoke(target.HandlerObject, new object[] { message, linkedToken });
                            results.Add(msgDispatchTask);
                        }
                        catch (TargetInvocationException tie)
                        {
                            var tcs = new TaskCompletionSource<object>();
                            tcs.SetException(tie.InnerException ?? tie);
                            results.Add(tcs.Task);
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError($"Message dispatcher failed to invoke: {ex}");
                            var tcs = new TaskCompletionSource<object>();
                            tcs.SetException(ex);
                            results.Add(tcs.Task);
                        }
                    }

                    // Awaiting WhenAll rethrows only the first handler exception; the others stay
                    // on the combined task.
                    await Task.WhenAll(results);
                }
            }
        }

        public Task Run(Func<Task> func)
        {
            if (ShutdownToken.IsCancellationRequested)
            {
                throw new NotSupportedException("Dispatcher has shut down");
            }
            // Unwrap makes the returned task track the whole asynchronous func, not just the point
            // where it first yields.
            return _taskFactory.StartNew(func).Unwrap();
        }

        public Task<T> Run<T>(Func<Task<T>> func)
        {
            if (ShutdownToken.IsCancellationRequested)
            {
                throw new NotSupportedException("Dispatcher has shut down");
            }
            return _taskFactory.StartNew(func).Unwrap();
        }

        public Task Run(Action func)
        {
            if (ShutdownToken.IsCancellationRequested)
            {
                throw new NotSupportedException("Dispatcher has shut down");
            }
            // A synchronous action needs no Unwrap; the token, options and scheduler match those
            // of _taskFactory.
            return Task.Factory.StartNew(func, ShutdownToken, TaskCreationOptions.DenyChildAttach, _threadContext.Scheduler);
        }

        public Task<T> Run<T>(Func<T> func)
        {
            if (ShutdownToken.IsCancellationRequested)
            {
                throw new NotSupportedException("Dispatcher has shut down");
            }
            return Task.Factory.StartNew(func, ShutdownToken, TaskCreationOptions.DenyChildAttach, _threadContext.Scheduler);
        }

        private List<MethodInfo> EnumerateAttributedMethodsInType(Type type)
        {
            var list = new List<MethodInfo>();

            // Public and non-public instance methods are scanned, static ones are not. Private
            // methods declared on a base class are not returned by GetMethods, so they cannot be
            // handlers. The attribute must be exactly MessageHandlerAttribute, not a subclass.
            foreach (var m in type.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                var attributes = m.CustomAttributes
                    .Where(attr => attr.AttributeType == typeof(MessageHandlerAttribute));

                if (attributes.Any())
                {
                    var parameters = m.GetParameters();

                    // For example, Task Handle(SomeMsg m, CancellationToken ct) passes, while a
                    // Task<bool> return type or a missing token parameter throws.
                    var isValidMethod =
                        parameters.Length == 2
                        && typeof(IMessage).IsAssignableFrom(parameters[0].ParameterType)
                        && parameters[1].ParameterType == typeof(CancellationToken)
                        && (m.ReturnType == typeof(Task));

                    if (!isValidMethod)
                    {
                        throw new NotSupportedException(
                            $"Method type invalid for {nameof(MessageHandlerAttribute)}: {m}");
                    }

                    list.Add(m);
                }
            }

            return list;
        }

        Task IHostedService.StartAsync(System.Threading.CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        async Task IHostedService.StopAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Gives handlers up to two minutes to react to ShutdownMsg; the thread is torn down
            // when the container is disposed, after the services that are disposed on it.
            await DispatchMessage(new Execution.ShutdownMsg()).WithTimeout(TimeSpan.FromMinutes(2));
        }

        /// <summary>Shuts the dispatcher down unless that was done already (the container may dispose it twice).</summary>
        public void Dispose()
        {
            // Shutdown still throws if Dispose runs on the dispatcher thread.
            if (Volatile.Read(ref _shutdownCalled) == 0)
                Shutdown();
        }

        private class DispatchTarget
        {
            public object HandlerObject;
            public MethodInfo HandlerMethod;
        }
    }
}
