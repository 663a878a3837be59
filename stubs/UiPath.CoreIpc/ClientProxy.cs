// Stand-in for the IPC library's named-pipe client, the proxy of NamedPipeClientBuilder and of
// NamedPipeClient.CreateProxy. A proxy keeps one connection to the pipe, opened by its first call
// and opened anew by the call after it closes; each call writes one request line
// {"Id":1,"Endpoint":"IContract","Method":"Name","Args":[...]} and waits for the reply with its Id.
// Callback lines that the server sends on the connection are run on the callback instance, one
// after the other, and those with a CallbackId are answered on it. CancellationToken and plain
// Message parameters are not sent; the call's token, and the connect timeout where one is given,
// end the wait for the pipe, and the token the wait for the reply. On .NET Framework a remoting
// proxy; elsewhere a DispatchProxy, which is also an IpcProxy whose Connection tells when the
// server closes the connection.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
#if NETFRAMEWORK
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
#endif
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.CoreIpc.NamedPipe
{
#if NETFRAMEWORK
    internal sealed class ClientProxy : RealProxy
    {
        private static int _lastId;
        private readonly Type _contract;
        private readonly string _pipeName;
        private readonly object _callback;
        private readonly int _connectTimeout;

        public ClientProxy(Type contract, string pipeName, object callback, int connectTimeout = Timeout.Infinite) : base(contract)
        {
            _contract = contract;
            _pipeName = pipeName;
            _callback = callback;
            _connectTimeout = connectTimeout;
        }

        public static T Create<T>(string pipeName, object callback, int connectTimeout = Timeout.Infinite, Action<ClientProxy> configure = null)
        {
            var proxy = new ClientProxy(typeof(T), pipeName, callback, connectTimeout);
            configure?.Invoke(proxy);
            return (T)proxy.GetTransparentProxy();
        }
#else
    public class ClientProxy : IpcProxy
    {
        private static int _lastId;
        private Type _contract;
        private string _pipeName;
        private object _callback;
        private int _connectTimeout;

        public static T Create<T>(string pipeName, object callback, int connectTimeout = Timeout.Infinite, Action<ClientProxy> configure = null)
        {
            var proxy = Create<T, ClientProxy>();
            var client = (ClientProxy)(object)proxy;
            client._contract = typeof(T);
            client._pipeName = pipeName;
            client._callback = callback;
            client._connectTimeout = connectTimeout;
            configure?.Invoke(client);
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] callArgs)
        {
            if (method.DeclaringType == typeof(IDisposable))
            {
                Dispose();
                return null;
            }

            callArgs = callArgs ?? new object[0];
            var ct = callArgs.OfType<CancellationToken>().FirstOrDefault();
            var request = Request(method, callArgs);
            var resultType = method.ReturnType.IsGenericType ? method.ReturnType.GetGenericArguments()[0] : null;
            var reply = Task.Run(() => CallAsync(request, resultType, ct));
            return resultType == null
                ? reply
                : typeof(ClientProxy).GetMethod(nameof(Cast), BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(resultType).Invoke(null, new object[] { reply });
        }
#endif

        private JObject Request(MethodInfo method, object[] inArgs) => new JObject
        {
            ["Id"] = Interlocked.Increment(ref _lastId),
            ["Endpoint"] = _contract.Name,
            ["Method"] = method.Name,
            ["Args"] = new JArray(inArgs.Where(a => !(a is CancellationToken) && !(a != null && a.GetType() == typeof(Message)))
                .Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a, ServiceHost.Json)))
        };

        /// <summary>The callback interface; its methods are found there (an explicit implementation too).</summary>
        public Type CallbackContract { get; set; }

        public Func<CancellationToken, Task> OnConnecting { get; set; }

        /// <summary>Where callbacks run; null runs them on the pipe's thread.</summary>
        public TaskScheduler Scheduler { get; set; }

#if NETFRAMEWORK
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            if (method.DeclaringType == typeof(IDisposable))
            {
                Dispose();
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
            var ct = call.InArgs.OfType<CancellationToken>().FirstOrDefault();
            var request = Request(method, call.InArgs);
            var resultType = method.ReturnType.IsGenericType ? method.ReturnType.GetGenericArguments()[0] : null;
            var reply = Task.Run(() => CallAsync(request, resultType, ct));
            object result = resultType == null
                ? reply
                : typeof(ClientProxy).GetMethod(nameof(Cast), BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(resultType).Invoke(null, new object[] { reply });
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
#endif

        private static async Task<T> Cast<T>(Task<object> reply)
        {
            return (T)await reply;
        }

        /// <summary>Run before each call; told whether the call opens the client's connection anew.</summary>
        public Func<CallInfo, CancellationToken, Task> BeforeCall { get; set; }

        // The client counts as connected from its first call until its connection closes or a call
        // fails to reach the server.
        private bool _connected;
        private readonly SemaphoreSlim _opening = new SemaphoreSlim(1, 1);
        private PipeConnection _pipe;
        private bool _disposed;

        private async Task<object> CallAsync(JObject request, Type resultType, CancellationToken ct)
        {
            if (BeforeCall != null)
            {
                var newConnection = !_connected;
                _connected = true;
                try
                {
                    await BeforeCall(new CallInfo(newConnection, (string)request["Method"]), ct);
                }
                catch
                {
                    _connected = false;
                    throw;
                }
            }
            try
            {
                var reply = await (await ConnectAsync(ct)).CallAsync(request, ct);
                if (reply["Error"] != null)
                {
                    throw new UiPath.CoreIpc.RemoteException((string)reply["Error"], (string)reply["ErrorType"]);
                }

                var result = reply["Result"];
                return resultType == null || result == null || result.Type == JTokenType.Null ? null : result.ToObject(resultType, ServiceHost.Json);
            }
            catch (Exception e) when (e is IOException || e is TimeoutException)
            {
                _connected = false;
                throw;
            }
        }

        /// <summary>The open connection, else a new one (after the connecting hook).</summary>
        private async Task<PipeConnection> ConnectAsync(CancellationToken ct)
        {
            await _opening.WaitAsync(ct);
            try
            {
                if (_pipe == null || _pipe.IsClosed)
                {
                    var pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                    try
                    {
                        if (OnConnecting != null)
                        {
                            await OnConnecting(ct);
                        }
                        await pipe.ConnectAsync(_connectTimeout, ct);
                    }
                    catch
                    {
                        pipe.Dispose();
                        throw;
                    }
                    _pipe = new PipeConnection(this, pipe);
                }
                return _pipe;
            }
            finally
            {
                _opening.Release();
            }
        }

        /// <summary>No longer tells of the connection's close; the calls sent go on (the server ends the connection).</summary>
#if NETFRAMEWORK
        public void Dispose()
#else
        public override void Dispose()
#endif
        {
            _disposed = true;
        }

        private void OnConnectionClosed()
        {
            _connected = false;
            if (!_disposed)
            {
                OnPipeClosed();
            }
        }

        /// <summary>One open pipe: the calls that wait for their replies, and the callbacks the server sends.</summary>
        private sealed class PipeConnection
        {
            private readonly ClientProxy _owner;
            private readonly Stream _stream;
            private readonly StreamWriter _writer;
            private readonly SemaphoreSlim _writing = new SemaphoreSlim(1, 1);
            private readonly ConcurrentDictionary<int, TaskCompletionSource<JObject>> _replies = new ConcurrentDictionary<int, TaskCompletionSource<JObject>>();
            private Task _callbacks = Task.CompletedTask;
            private int _closed;

            public PipeConnection(ClientProxy owner, Stream stream)
            {
                _owner = owner;
                _stream = stream;
                _writer = new StreamWriter(stream) { AutoFlush = true };
                Task.Run(ReadAsync);
            }

            public bool IsClosed => _closed != 0;

            public async Task<JObject> CallAsync(JObject request, CancellationToken ct)
            {
                var id = (int)request["Id"];
                var reply = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
                _replies[id] = reply;
                try
                {
                    if (IsClosed)
                    {
                        throw Lost();
                    }
                    using (ct.Register(() => reply.TrySetCanceled()))
                    {
                        await WriteAsync(request);
                        return await reply.Task;
                    }
                }
                finally
                {
                    _replies.TryRemove(id, out _);
                }
            }

            private async Task WriteAsync(JObject line)
            {
                await _writing.WaitAsync();
                try
                {
                    await _writer.WriteLineAsync(line.ToString(Formatting.None));
                }
                finally
                {
                    _writing.Release();
                }
            }

            private async Task ReadAsync()
            {
                try
                {
                    using (var reader = new StreamReader(_stream))
                    {
                        string line;
                        while ((line = await reader.ReadLineAsync()) != null)
                        {
                            if (line.Trim().Length == 0)
                            {
                                continue;
                            }
                            var message = JObject.Parse(line);
                            if (message["Callback"] != null)
                            {
                                // Run after the earlier callbacks, while the replies go on being read:
                                // a callback may wait for a call of its own.
                                _callbacks = RunCallbackAsync(_callbacks, message);
                            }
                            else if (message["Id"] != null && _replies.TryRemove((int)message["Id"], out var reply))
                            {
                                reply.TrySetResult(message);
                            }
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // The pipe is gone.
                }
                finally
                {
                    Close();
                }
            }

            private async Task RunCallbackAsync(Task previous, JObject line)
            {
                await previous;
                try
                {
                    var answer = await _owner.RunCallback(line);
                    if (line["CallbackId"] != null)
                    {
                        await WriteAsync(answer);
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceWarning($"Callback {line["Callback"]} failed: {e.Message}");
                }
            }

            private static IOException Lost() => new IOException("The server closed the connection before it answered.");

            /// <summary>The calls still waiting fail; the proxy is told once.</summary>
            public void Close()
            {
                if (Interlocked.Exchange(ref _closed, 1) != 0)
                {
                    return;
                }
                _stream.Dispose();
                foreach (var id in _replies.Keys.ToList())
                {
                    if (_replies.TryRemove(id, out var reply))
                    {
                        reply.TrySetException(Lost());
                    }
                }
                _owner.OnConnectionClosed();
            }
        }

#if NETFRAMEWORK
        private void OnPipeClosed() { }
#endif

        /// <summary>Runs a callback line on the callback instance; the answer to send back where it carries a CallbackId.</summary>
        private async Task<JObject> RunCallback(JObject line)
        {
            var answer = new JObject { ["CallbackId"] = line["CallbackId"] };
            var method = _callback == null ? null : (CallbackContract ?? _callback.GetType()).GetMethod((string)line["Callback"]);
            if (method == null)
            {
                answer["Error"] = $"Unknown callback {line["Callback"]}.";
                return answer;
            }

            var args = (JArray)line["Args"];
            var values = method.GetParameters()
                .Select((p, i) => i < args.Count ? args[i].ToObject(p.ParameterType, ServiceHost.Json) : (p.HasDefaultValue ? p.DefaultValue : null))
                .ToArray();
            try
            {
                var invoked = Scheduler == null
                    ? method.Invoke(_callback, values)
                    : await Task.Factory.StartNew(() => method.Invoke(_callback, values), CancellationToken.None, TaskCreationOptions.DenyChildAttach, Scheduler);
                if (invoked is Task task)
                {
                    await task;
                    var result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                    answer["Result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result, ServiceHost.Json);
                }
            }
            catch (Exception ex) when (line["CallbackId"] != null)
            {
                var inner = ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex;
                answer["Error"] = inner.GetType().Name + ": " + inner.Message;
                answer["ErrorType"] = inner.GetType().FullName;
            }

            return answer;
        }
    }
}
