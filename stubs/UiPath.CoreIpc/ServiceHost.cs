// Stand-in for the IPC library's service host. One JSON object a line over a connection that the
// transport (a named pipe, or TCP) hands in: a request {"Id":1,"Endpoint":"ITerminalService","Method":"GetText","Args":[...]}
// is answered by {"Id":1,"Result":...} or {"Id":1,"Error":"..."}; a callback that the service raises reaches the
// client as {"Callback":"ConnectionChanged","Args":[...]}, and one that returns a value also carries
// "CallbackId":n, which the client's {"CallbackId":n,"Result":...} (or "Error") answers. A connection
// may carry many requests; each is served as it comes. Message and CancellationToken
// parameters are not sent: the host fills them in. Versions travel as strings ("1.2.3"), streams
// as their bytes in base64.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
#if NET48
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
#endif
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.CoreIpc
{
    public class ServiceHost : IDisposable
    {
        private readonly Listener _listener;
        private readonly List<(object Service, Type Contract, Type Callback)> _endpoints;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        /// <summary>The serializer of the values on both ends of the connection.</summary>
        internal static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new Newtonsoft.Json.Converters.VersionConverter(), new StreamConverter() } });

        internal ServiceHost(Listener listener, List<(object, Type, Type)> endpoints)
        {
            _listener = listener;
            _endpoints = endpoints;
        }

        private TaskScheduler _scheduler = TaskScheduler.Default;

        /// <summary>As RunAsync(), with the services' calls run on the given scheduler.</summary>
        public Task RunAsync(TaskScheduler scheduler)
        {
            _scheduler = scheduler ?? TaskScheduler.Default;
            return RunAsync();
        }

        /// <summary>Starts listening at once; the returned task runs until the host is disposed.</summary>
        public Task RunAsync()
        {
            _listener.Start();
            return Task.Run(async () =>
            {
                while (!_stop.IsCancellationRequested)
                {
                    Stream connection;
                    try
                    {
                        connection = await _listener.AcceptAsync(_stop.Token);
                    }
                    catch (Exception e)
                    {
                        if (_stop.IsCancellationRequested)
                            return;
                        // A transport that can't take connections (a pipe that can't be made) ends the run.
                        System.Diagnostics.Trace.TraceError($"The IPC host stopped: it could not accept a connection: {e.Message}");
                        throw;
                    }
                    _ = Task.Run(() => ServeConnection(connection));
                }
            });
        }

        private async Task ServeConnection(Stream stream)
        {
            var connection = new Connection(stream, _listener.RequestTimeout);
            // Disposing the host closes its connections.
            using (_stop.Token.Register(stream.Dispose))
            using (stream)
            using (var reader = new StreamReader(stream))
            {
                try
                {
                    string line;
                    while (!_stop.IsCancellationRequested && (line = await reader.ReadLineAsync()) != null)
                    {
                        if (line.Trim().Length == 0)
                            continue;
                        var message = JObject.Parse(line);
                        if (message["CallbackId"] != null && message["Method"] == null)
                            connection.Answer(message);
                        else
                            _ = Task.Run(async () => await connection.Send(await Task.Factory.StartNew(() => Invoke(message, connection), CancellationToken.None, TaskCreationOptions.None, _scheduler).Unwrap()));
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // The client went away, or the host was disposed.
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        private async Task<JObject> Invoke(JObject request, Connection connection)
        {
            var reply = new JObject { ["Id"] = request["Id"] };
            try
            {
                var endpointName = (string)request["Endpoint"];
                var endpoint = _endpoints.FirstOrDefault(e => endpointName == null || e.Contract.Name == endpointName);
                if (endpoint.Service == null)
                    throw new InvalidOperationException($"Unknown endpoint {endpointName}.");
                var method = new[] { endpoint.Contract }.Concat(endpoint.Contract.GetInterfaces()).Select(t => t.GetMethod((string)request["Method"])).FirstOrDefault(m => m != null)
                    ?? throw new InvalidOperationException($"Unknown method {request["Method"]}.");
                var args = (JArray)request["Args"] ?? new JArray();
                using (var timeout = new CancellationTokenSource(_listener.RequestTimeout))
                {
                    var values = new List<object>();
                    int next = 0;
                    foreach (var parameter in method.GetParameters())
                    {
                        if (parameter.ParameterType == typeof(Message))
                            values.Add(new Message { CallbackFactory = connection.CreateCallback });
                        else if (parameter.ParameterType == typeof(CancellationToken))
                            values.Add(timeout.Token);
                        else if (next < args.Count)
                        {
                            var value = args[next++].ToObject(parameter.ParameterType, Json);
                            if (value is Message message)
                                message.CallbackFactory = connection.CreateCallback;
                            values.Add(value);
                        }
                        else
                            values.Add(parameter.HasDefaultValue ? parameter.DefaultValue : null);
                    }
                    var task = (Task)method.Invoke(endpoint.Service, values.ToArray());
                    if (await Task.WhenAny(task, Task.Delay(_listener.RequestTimeout)) != task)
                        throw new TimeoutException($"{method.Name} timed out after {_listener.RequestTimeout}.");
                    await task;
                    var result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                    reply["Result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result, Json);
                }
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex;
                reply["Error"] = inner.GetType().Name + ": " + inner.Message;
                reply["ErrorType"] = inner.GetType().FullName;
            }
            return reply;
        }

        public void Dispose()
        {
            _stop.Cancel();
            _listener.Stop();
        }

        /// <summary>One client's connection: its writes, and the callbacks that wait for its answers.</summary>
        private sealed class Connection
        {
            private readonly StreamWriter _writer;
            private readonly TimeSpan _timeout;
            private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
            private readonly ConcurrentDictionary<int, TaskCompletionSource<JToken>> _pending = new ConcurrentDictionary<int, TaskCompletionSource<JToken>>();
            private int _lastCallbackId;

            public Connection(Stream stream, TimeSpan timeout)
            {
                _writer = new StreamWriter(stream) { AutoFlush = true };
                _timeout = timeout;
            }

            public async Task Send(JObject line)
            {
                await _writeLock.WaitAsync();
                try { await _writer.WriteLineAsync(line.ToString(Formatting.None)); }
                finally { _writeLock.Release(); }
            }

            public object CreateCallback(Type type) => CallbackProxy.Create(type, this);

            /// <summary>Sends a callback line; for a callback with a result, waits for the client's answer.</summary>
            public object Call(MethodInfo method, object[] args)
            {
                var line = new JObject
                {
                    ["Callback"] = method.Name,
                    ["Args"] = new JArray(args.Where(a => !(a is CancellationToken)).Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a, Json)))
                };
                var returnType = method.ReturnType;
                if (!returnType.IsGenericType || returnType.GetGenericTypeDefinition() != typeof(Task<>))
                {
                    var sent = Send(line);
                    return returnType == typeof(Task) ? sent : null;
                }
                var id = Interlocked.Increment(ref _lastCallbackId);
                var answer = new TaskCompletionSource<JToken>(TaskCreationOptions.RunContinuationsAsynchronously);
                _pending[id] = answer;
                line["CallbackId"] = id;
                var resultType = returnType.GetGenericArguments()[0];
                return typeof(Connection).GetMethod(nameof(CallAsync), BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(resultType).Invoke(this, new object[] { line, id, answer });
            }

            private async Task<T> CallAsync<T>(JObject line, int id, TaskCompletionSource<JToken> answer)
            {
                try
                {
                    await Send(line);
                    if (await Task.WhenAny(answer.Task, Task.Delay(_timeout)) != answer.Task)
                        throw new TimeoutException($"{line["Callback"]} timed out after {_timeout}.");
                    var result = await answer.Task;
                    return result == null || result.Type == JTokenType.Null ? default(T) : result.ToObject<T>(Json);
                }
                finally
                {
                    _pending.TryRemove(id, out _);
                }
            }

            /// <summary>The client's answer to a callback.</summary>
            public void Answer(JObject reply)
            {
                if (!_pending.TryRemove((int)reply["CallbackId"], out var answer))
                    return;
                if (reply["Error"] != null)
                    answer.TrySetException(new RemoteException((string)reply["Error"], (string)reply["ErrorType"]));
                else
                    answer.TrySetResult(reply["Result"]);
            }

            /// <summary>Callbacks still waiting fail once the client is gone.</summary>
            public void Close()
            {
                foreach (var id in _pending.Keys.ToList())
                    if (_pending.TryRemove(id, out var answer))
                        answer.TrySetException(new IOException("The client closed the connection before it answered."));
            }
        }

#if NET48
        /// <summary>Turns each call on the callback interface into a callback line to the client.</summary>
        private class CallbackProxy : RealProxy
        {
            private readonly Connection _connection;

            private CallbackProxy(Type type, Connection connection) : base(type) => _connection = connection;

            public static object Create(Type type, Connection connection) => new CallbackProxy(type, connection).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Object's own methods (the container compares handed-in values with Equals) are
                // answered here, as the proxy itself, not sent to the client.
                if (call.MethodBase.DeclaringType == typeof(object))
                    return new ReturnMessage(call.MethodName == nameof(Equals) ? ReferenceEquals(GetTransparentProxy(), call.InArgs[0]) : call.MethodBase.Invoke(this, call.InArgs), null, 0, call.LogicalCallContext, call);
                var result = _connection.Call((MethodInfo)call.MethodBase, call.InArgs);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
#else
        /// <summary>Turns each call on the callback interface into a callback line to the client.
        /// Object's own methods (Equals by reference, GetHashCode, ToString) are the proxy's own and
        /// never reach the client.</summary>
        private class CallbackProxy : DispatchProxy
        {
            private static readonly MethodInfo CreateMethod = typeof(DispatchProxy).GetMethods().First(m => m.Name == nameof(DispatchProxy.Create) && m.IsGenericMethodDefinition);
            private Connection _connection;

            public static object Create(Type type, Connection connection)
            {
                var proxy = CreateMethod.MakeGenericMethod(type, typeof(CallbackProxy)).Invoke(null, null);
                ((CallbackProxy)proxy)._connection = connection;
                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args) => _connection.Call(targetMethod, args ?? new object[0]);
        }
#endif
    }

    /// <summary>A transport that the host takes its connections from.</summary>
    internal abstract class Listener
    {
        public abstract TimeSpan RequestTimeout { get; }

        public virtual void Start()
        {
        }

        public abstract Task<Stream> AcceptAsync(CancellationToken cancellationToken);

        public virtual void Stop()
        {
        }
    }

    /// <summary>A stream travels as its bytes in base64, and is read back as a memory stream.</summary>
    internal sealed class StreamConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(Stream).IsAssignableFrom(objectType);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            using (var stream = (Stream)value)
            using (var bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                writer.WriteValue(Convert.ToBase64String(bytes.ToArray()));
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            reader.TokenType == JsonToken.Null ? null : new MemoryStream(Convert.FromBase64String((string)reader.Value));
    }
}
