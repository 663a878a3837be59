// Stand-in for the IPC library's callback helpers: the callbacks of the clients that registered
// with a service (each client once, by its connection), and one client's callback whose calls are
// sent in order; plus what a client's call hook is told.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.CoreIpc
{
    /// <summary>What a call hook is told of the call.</summary>
    public class CallInfo
    {
        public CallInfo(bool newConnection, string methodName)
        {
            NewConnection = newConnection;
            MethodName = methodName;
        }

        /// <summary>The call opens the client's connection anew (the server may have restarted).</summary>
        public bool NewConnection { get; }

        public string MethodName { get; }
    }

    /// <summary>The registered clients' callbacks; a callback whose call fails is dropped.</summary>
    public class Callbacks<TCallback> where TCallback : class
    {
        private readonly object _lock = new object();
        private readonly Dictionary<object, TCallback> _callbacks = new Dictionary<object, TCallback>();

        /// <summary>
        /// Registers the caller's callback; false when its client is registered already, or when the
        /// call came without a client connection (an in-process call has no callback).
        /// </summary>
        public bool TryRegister(Message message, out TCallback callback)
        {
            callback = null;
            if (message?.CallbackFactory == null)
                return false;
            var client = message.CallbackFactory.Target;
            lock (_lock)
            {
                if (_callbacks.TryGetValue(client, out callback))
                    return false;
                callback = message.GetCallback<TCallback>();
                _callbacks.Add(client, callback);
                return true;
            }
        }

        public bool Any()
        {
            lock (_lock)
                return _callbacks.Count > 0;
        }

        /// <summary>Calls every callback; those that fail are traced and dropped.</summary>
        public void Invoke(Func<TCallback, Task> call)
        {
            KeyValuePair<object, TCallback>[] callbacks;
            lock (_lock)
                callbacks = _callbacks.ToArray();
            foreach (var entry in callbacks)
                _ = InvokeOne(entry.Key, entry.Value, call);
        }

        private async Task InvokeOne(object client, TCallback callback, Func<TCallback, Task> call)
        {
            try
            {
                await call(callback);
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Callback {typeof(TCallback).Name} dropped: {e.Message}");
                lock (_lock)
                    _callbacks.Remove(client);
            }
        }
    }

    /// <summary>One client's callback: its calls are sent one after the other.</summary>
    public class Callback<TCallback> where TCallback : class
    {
        private readonly TCallback _callback;
        private Task _last = Task.CompletedTask;

        /// <summary>A call without a client connection (in-process) has no callback: its calls are dropped.</summary>
        public Callback(Message message) => _callback = message?.CallbackFactory == null ? null : message.GetCallback<TCallback>();

        /// <summary>Queues the call after the earlier ones; a failed call is traced.</summary>
        public void Invoke(Func<TCallback, Task> call)
        {
            if (_callback == null)
                return;
            lock (this)
                _last = Next(_last, call);
        }

        private async Task Next(Task previous, Func<TCallback, Task> call)
        {
            await previous;
            try
            {
                await call(_callback);
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Callback {typeof(TCallback).Name} failed: {e.Message}");
            }
        }

        /// <summary>Completes when the calls queued so far are done.</summary>
        public Task FlushAsync()
        {
            lock (this)
                return _last;
        }
    }
}
