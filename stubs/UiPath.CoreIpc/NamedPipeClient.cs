// Stand-in for the IPC library's client side: a proxy of a contract whose calls go, one JSON
// request line each, to the service host on a named pipe (see ServiceHost for the lines).
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.CoreIpc.NamedPipe
{
    public static class NamedPipeClient
    {
        public static TContract CreateProxy<TContract>(NamedPipeSettings settings) where TContract : class =>
            (TContract)new ClientProxy(typeof(TContract), settings).GetTransparentProxy();

        private sealed class ClientProxy : RealProxy
        {
            private static readonly MethodInfo CallOfT = typeof(ClientProxy).GetMethod(nameof(CallAsync), BindingFlags.NonPublic | BindingFlags.Instance);
            private readonly Type _contract;
            private readonly NamedPipeSettings _settings;
            private int _nextId;

            public ClientProxy(Type contract, NamedPipeSettings settings) : base(contract)
            {
                _contract = contract;
                _settings = settings;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                var ct = call.InArgs.OfType<CancellationToken>().FirstOrDefault();
                var request = new JObject
                {
                    ["Id"] = Interlocked.Increment(ref _nextId),
                    ["Endpoint"] = _contract.Name,
                    ["Method"] = method.Name,
                    ["Args"] = new JArray(call.InArgs.Where(a => !(a is CancellationToken) && !(a is Message)).Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a))),
                };
                var resultType = method.ReturnType.IsGenericType ? method.ReturnType.GetGenericArguments()[0] : typeof(object);
                var task = (Task)CallOf(resultType).Invoke(this, new object[] { request, ct });
                object result = method.ReturnType == typeof(Task) || method.ReturnType.IsGenericType ? task : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }

            private static MethodInfo CallOf(Type resultType) => CallOfT.MakeGenericMethod(resultType);

            private async Task<T> CallAsync<T>(JObject request, CancellationToken ct)
            {
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct))
                using (var pipe = new NamedPipeClientStream(".", _settings.PipeName, PipeDirection.InOut, PipeOptions.Asynchronous))
                {
                    timeout.CancelAfter(_settings.RequestTimeout);
                    await pipe.ConnectAsync((int)_settings.RequestTimeout.TotalMilliseconds, timeout.Token);
                    using (var reader = new StreamReader(pipe))
                    using (var writer = new StreamWriter(pipe) { AutoFlush = true })
                    {
                        await writer.WriteLineAsync(request.ToString(Formatting.None));
                        var reply = JObject.Parse(await reader.ReadLineAsync().ConfigureAwait(false) ?? throw new IOException("The service closed the pipe."));
                        if (reply["Error"] != null)
                            throw new RemoteException((string)reply["Error"]);
                        var result = reply["Result"];
                        return result == null || result.Type == JTokenType.Null ? default : result.ToObject<T>();
                    }
                }
            }
        }
    }

    /// <summary>An error that the service reported for a call.</summary>
    public class RemoteException : Exception
    {
        public RemoteException(string message) : base(message) { }
    }
}
