// Stand-in for the IPC library's named-pipe client. Each call on the built proxy connects to the
// pipe, writes one request line {"Id":1,"Endpoint":"IContract","Method":"Name","Args":[...]} and
// reads lines until the reply with its Id; callback lines that come first are run on the callback
// instance. CancellationToken and plain Message parameters are not sent.
using System;

namespace UiPath.CoreIpc.NamedPipe
{
    public class NamedPipeClientBuilder<TInterface, TCallbackInterface>
        where TInterface : class
        where TCallbackInterface : class
    {
        private readonly string _pipeName;
        private object _callback;

        public NamedPipeClientBuilder(string pipeName, IServiceProvider serviceProvider)
        {
            _pipeName = pipeName;
        }

        public NamedPipeClientBuilder<TInterface, TCallbackInterface> CallbackInstance(TCallbackInterface callback)
        {
            _callback = callback;
            return this;
        }

        public TInterface Build()
        {
            return (TInterface)new ClientProxy(typeof(TInterface), _pipeName, _callback).GetTransparentProxy();
        }
    }

    /// <summary>A client without callbacks; its request timeout also bounds the wait for the pipe.</summary>
    public class NamedPipeClientBuilder<TInterface> where TInterface : class
    {
        private readonly string _pipeName;
        private TimeSpan _requestTimeout = TimeSpan.FromSeconds(40);

        public NamedPipeClientBuilder(string pipeName)
        {
            _pipeName = pipeName;
        }

        public NamedPipeClientBuilder<TInterface> RequestTimeout(TimeSpan timeout)
        {
            _requestTimeout = timeout;
            return this;
        }

        public TInterface Build()
        {
            return (TInterface)new ClientProxy(typeof(TInterface), _pipeName, null, (int)_requestTimeout.TotalMilliseconds).GetTransparentProxy();
        }
    }
}
