/*
 * Hosts the local HTTP server. Each registered handler's name becomes a URL prefix under the base
 * URI and is also registered with the dispatcher, so one path segment maps to one handler. The two
 * image handlers are always registered at construction. Start opens the listener and runs Listen
 * on its own thread, which posts one asynchronous context request at a time. Each completed
 * request is wrapped and passed to the dispatcher. GetAuthScheme lets subclasses pick a token
 * scheme by protocol name.
 */
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using UiPath.BrowserInvocation.Shared.Impl.AuthenticationScheme;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.RequestHandlers;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.Shared.Impl
{
    public class HttpListenerBase : IHttpListener
    {
        /// <summary>
        /// Thread running Listen; it is created in Start and aborted and cleared in Dispose.
        /// </summary>
        private Thread _connectionThread;
        private readonly IRequestDispatcher _requestDispatcher;
        private bool _disposed;
        /// <summary>
        /// Base URI that AddPrefix joins with a slash to each handler name.
        /// </summary>
        private readonly string _uri;

        protected HttpListener _httpListener;

        public HttpListenerBase(string uri, IRequestDispatcher requestDispatcher)
        {
            // IsSupported is false where the operating system lacks the HTTP stack HttpListener
            // needs, so construction fails at once rather than at Start.
            if (!HttpListener.IsSupported)
            {
                Log.Error<HttpListenerBase>("The Http Server cannot run on this operating system. Requires at least a Windows XP with Service Pack 2");
                throw new NotSupportedException("The Http Server cannot run on this operating system.");
            }

            _uri = uri;
            _httpListener = new HttpListener();
            _requestDispatcher = requestDispatcher;
            AddRequestHandler(new BrowserPromptImageHandler());
            AddRequestHandler(new ConsentWindowImageHandler());
        }

        public void AddRequestHandler(IRequestHandler requestHandler)
        {
            _requestDispatcher.AddRequestHandler(requestHandler);
            AddPrefix(requestHandler.Name());
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Start()
        {
            // The guard makes a repeated Start harmless: while the listener is listening, no
            // second Listen thread is created.
            if (!_httpListener.IsListening)
            {
                _httpListener.Start();
                _connectionThread = new Thread(Listen);
                _connectionThread.Start();
                Log.Trace<HttpListenerBase>("HttpListener started");
            }
        }

        public void Stop()
        {
            if (_httpListener.IsListening)
            {
                _httpListener.Stop();
                Log.Trace<HttpListenerBase>("HttpListener stopped");
            }
        }

        /// <summary>
        /// Each pass starts one BeginGetContext and waits up to 60 seconds for it to signal, then
        /// rechecks IsListening. After Stop, the pending call completes, the callback logs the
        /// failed EndGetContext, and the loop exits.
        /// </summary>
        public void Listen()
        {
            try
            {
                while (_httpListener.IsListening)
                {
                    IAsyncResult result = _httpListener.BeginGetContext(new AsyncCallback(ListenerCallback), _httpListener);
                    result.AsyncWaitHandle.WaitOne(60000);
                    result.AsyncWaitHandle.Dispose();
                }
            }
            #pragma warning disable 168
            catch (Exception ex)
            {
                Log.Error<HttpListenerBase>(ex, "Method:" + MethodBase.GetCurrentMethod().Name);
            }
            #pragma warning restore 168
        }

        /// <summary>
        /// A case-insensitive match on "Custom" picks CustomProtocol. Any other name, including
        /// null, falls back to WindowsIntegratedProtocol.
        /// </summary>
        protected IAuthenticationScheme GetAuthScheme(string protocolName)
        {
            if (string.Equals("Custom", protocolName, StringComparison.InvariantCultureIgnoreCase))
            {
                Log.Information<HttpListenerBase>("Request to be handled with custom auth scheme");
                return new CustomProtocol();
            }

            Log.Information<HttpListenerBase>("Request to be handled with NTLM auth scheme");
            return new WindowsIntegratedProtocol();
        }

        /// <summary>
        /// Does work only once, and only when called through Dispose(). It stops the listener first
        /// so the Listen loop can end, then aborts the thread if one was started.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                Stop();

                if (_connectionThread != null)
                {
                    _connectionThread.Abort();
                    _connectionThread = null;
                }

                _disposed = true;
                Log.Trace<HttpListenerBase>("HttpListener disposed");
            }
        }

        private void AddPrefix(string prefix)
        {
            _httpListener.Prefixes.Add(_uri + "/" + prefix + "/");
        }

        /// <summary>
        /// Runs on a pool thread when a request arrives or the listener closes. If EndGetContext
        /// throws, the error is logged and nothing is dispatched.
        /// </summary>
        private void ListenerCallback(IAsyncResult result)
        {
            HttpListenerContext httpListenerContext;
            try
            {
                httpListenerContext = _httpListener.EndGetContext(result);
            }
            catch (Exception ex)
            {
                Log.Error<HttpListenerBase>(ex, "Method:" + MethodBase.GetCurrentMethod().Name);
                return;
            }
            var context = new HttpListenerContextWrapper(httpListenerContext);
            // Returns almost at once, because the dispatcher runs the handler on a separate task.
            _requestDispatcher.DispatchRequest(context);
        }
    }
}
