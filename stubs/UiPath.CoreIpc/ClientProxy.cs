// Stand-in for the IPC library's named-pipe client, the proxy of NamedPipeClientBuilder and of
// NamedPipeClient.CreateProxy. Each call on the built proxy connects to the
// pipe, writes one request line {"Id":1,"Endpoint":"IContract","Method":"Name","Args":[...]} and
// reads lines until the reply with its Id; callback lines that come first are run on the callback
// instance. CancellationToken and plain Message parameters are not sent; the call's token, and the
// connect timeout where one is given, end the wait for the pipe. On .NET Framework a remoting proxy;
// elsewhere a DispatchProxy, which is also an IpcProxy whose Connection tells when a call's pipe closes.
using System;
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

        // Each call has its own pipe here: the client counts as connected from its first call
        // until a call fails to reach the server.
        private bool _connected;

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
                return await CallCoreAsync(request, resultType, ct);
            }
            catch (Exception e) when (e is IOException || e is TimeoutException)
            {
                _connected = false;
                throw;
            }
        }

        private async Task<object> CallCoreAsync(JObject request, Type resultType, CancellationToken ct)
        {
            using (var pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut, PipeOptions.Asynchronous))
            {
                if (OnConnecting != null)
                {
                    await OnConnecting(ct);
                }
                await pipe.ConnectAsync(_connectTimeout, ct);
                using (var reader = new StreamReader(pipe))
                using (var writer = new StreamWriter(pipe) { AutoFlush = true })
                {
                    await writer.WriteLineAsync(request.ToString(Formatting.None));
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        var reply = JObject.Parse(line);
                        if (reply["Callback"] != null)
                        {
                            var answer = await RunCallback(reply);
                            if (reply["CallbackId"] != null)
                            {
                                await writer.WriteLineAsync(answer.ToString(Formatting.None));
                            }

                            continue;
                        }

                        if ((int)reply["Id"] != (int)request["Id"])
                        {
                            continue;
                        }

                        if (reply["Error"] != null)
                        {
                            throw new UiPath.CoreIpc.RemoteException((string)reply["Error"], (string)reply["ErrorType"]);
                        }

                        var result = reply["Result"];
                        return resultType == null || result == null || result.Type == JTokenType.Null ? null : result.ToObject(resultType, ServiceHost.Json);
                    }
                }
            }

            OnPipeClosed();
            throw new IOException("The server closed the connection before it answered.");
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
