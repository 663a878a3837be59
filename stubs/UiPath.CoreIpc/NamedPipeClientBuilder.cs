// Stand-in for the IPC library's named-pipe client builder. The built proxy keeps one connection to
// the pipe and sends its requests on it (see ClientProxy); callback lines that the server sends
// are run on the callback instance (on the given task scheduler, where one is set). A connecting
// hook runs before each connection is opened.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CoreIpc.NamedPipe
{
    public class NamedPipeClientBuilder<TInterface, TCallbackInterface>
        where TInterface : class
        where TCallbackInterface : class
    {
        private readonly string _pipeName;
        private object _callback;
        private Func<CancellationToken, Task> _onConnecting;
        private Func<CallInfo, CancellationToken, Task> _beforeCall;
        private TaskScheduler _scheduler;
        // The request timeout (40 s unless set, as for a client without callbacks) also bounds the wait for the pipe.
        private int _connectTimeout = (int)TimeSpan.FromSeconds(40).TotalMilliseconds;

        public NamedPipeClientBuilder(string pipeName, IServiceProvider serviceProvider)
        {
            _pipeName = pipeName;
        }

        public NamedPipeClientBuilder<TInterface, TCallbackInterface> CallbackInstance(TCallbackInterface callback)
        {
            _callback = callback;
            return this;
        }

        public NamedPipeClientBuilder<TInterface, TCallbackInterface> OnConnecting(Func<CancellationToken, Task> onConnecting)
        {
            _onConnecting = onConnecting;
            return this;
        }

        /// <summary>Runs the steps in their order before each connection.</summary>
        public NamedPipeClientBuilder<TInterface, TCallbackInterface> OnConnecting(params Func<CancellationToken, Task>[] steps) =>
            OnConnecting(async ct =>
            {
                foreach (var step in steps)
                    await step(ct);
            });

        /// <summary>
        /// The connecting step that lets the server impersonate this client. Pipe impersonation is a
        /// Windows feature that this pipe client leaves to the system: nothing to do here.
        /// </summary>
        public Func<CancellationToken, Task> AllowImpersonation() => _ => Task.CompletedTask;

        public NamedPipeClientBuilder<TInterface, TCallbackInterface> BeforeCall(Func<CallInfo, CancellationToken, Task> beforeCall)
        {
            _beforeCall = beforeCall;
            return this;
        }

        /// <summary>Also bounds the wait for the pipe.</summary>
        public NamedPipeClientBuilder<TInterface, TCallbackInterface> RequestTimeout(TimeSpan timeout)
        {
            _connectTimeout = (int)timeout.TotalMilliseconds;
            return this;
        }

        public NamedPipeClientBuilder<TInterface, TCallbackInterface> TaskScheduler(TaskScheduler scheduler)
        {
            _scheduler = scheduler;
            return this;
        }

        public TInterface Build()
        {
            return ClientProxy.Create<TInterface>(_pipeName, _callback, _connectTimeout, proxy =>
            {
                proxy.CallbackContract = typeof(TCallbackInterface);
                proxy.OnConnecting = _onConnecting;
                proxy.BeforeCall = _beforeCall;
                proxy.Scheduler = _scheduler;
            });
        }
    }

    /// <summary>A client without callbacks; its request timeout also bounds the wait for the pipe.</summary>
    public class NamedPipeClientBuilder<TInterface> where TInterface : class
    {
        private readonly string _pipeName;
        private TimeSpan _requestTimeout = TimeSpan.FromSeconds(40);
        private Func<CancellationToken, Task> _onConnecting;

        public NamedPipeClientBuilder(string pipeName)
        {
            _pipeName = pipeName;
        }

        public NamedPipeClientBuilder<TInterface> RequestTimeout(TimeSpan timeout)
        {
            _requestTimeout = timeout;
            return this;
        }

        public NamedPipeClientBuilder<TInterface> OnConnecting(Func<CancellationToken, Task> onConnecting)
        {
            _onConnecting = onConnecting;
            return this;
        }

        public TInterface Build()
        {
            return ClientProxy.Create<TInterface>(_pipeName, null, (int)_requestTimeout.TotalMilliseconds,
                proxy => proxy.OnConnecting = _onConnecting);
        }
    }
}
