// Stand-in for the IPC library's service host. One JSON object a line over a named pipe:
// a request {"Id":1,"Endpoint":"ITerminalService","Method":"GetText","Args":[...]} is answered by
// {"Id":1,"Result":...} or {"Id":1,"Error":"..."}; a callback that the service raises reaches the
// client as {"Callback":"ConnectionChanged","Args":[...]}. Message and CancellationToken
// parameters are not sent: the host fills them in. Versions travel as strings ("1.2.3").
using System;
using System.Collections.Generic;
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
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.CoreIpc
{
    public class ServiceHost : IDisposable
    {
        private readonly NamedPipeSettings _settings;
        private readonly List<(object Service, Type Contract, Type Callback)> _endpoints;
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();

        /// <summary>The serializer of the values on both ends of the pipe.</summary>
        internal static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new Newtonsoft.Json.Converters.VersionConverter() } });

        internal ServiceHost(NamedPipeSettings settings, List<(object, Type, Type)> endpoints)
        {
            _settings = settings;
            _endpoints = endpoints;
        }

        public Task RunAsync() => Task.Run(async () =>
        {
            while (!_stop.IsCancellationRequested)
            {
                var pipe = new NamedPipeServerStream(_settings.PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await pipe.WaitForConnectionAsync(_stop.Token);
                }
                catch (Exception)
                {
                    pipe.Dispose();
                    if (_stop.IsCancellationRequested)
                        return;
                    continue;
                }
                _ = Task.Run(() => ServeConnection(pipe));
            }
        });

        private async Task ServeConnection(NamedPipeServerStream pipe)
        {
            using (pipe)
            using (var reader = new StreamReader(pipe))
            using (var writer = new StreamWriter(pipe) { AutoFlush = true })
            {
                var writeLock = new SemaphoreSlim(1, 1);
                async Task Send(JObject reply)
                {
                    await writeLock.WaitAsync();
                    try { await writer.WriteLineAsync(reply.ToString(Formatting.None)); }
                    finally { writeLock.Release(); }
                }
                string line;
                while (!_stop.IsCancellationRequested && (line = await reader.ReadLineAsync()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    var request = JObject.Parse(line);
                    await Send(await Invoke(request, Send));
                }
            }
        }

        private async Task<JObject> Invoke(JObject request, Func<JObject, Task> send)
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
                using (var timeout = new CancellationTokenSource(_settings.RequestTimeout))
                {
                    var values = new List<object>();
                    int next = 0;
                    foreach (var parameter in method.GetParameters())
                    {
                        if (parameter.ParameterType == typeof(Message))
                            values.Add(new Message { CallbackFactory = type => CallbackProxy.Create(type, send) });
                        else if (parameter.ParameterType == typeof(CancellationToken))
                            values.Add(timeout.Token);
                        else if (next < args.Count)
                        {
                            var value = args[next++].ToObject(parameter.ParameterType, Json);
                            if (value is Message message)
                                message.CallbackFactory = type => CallbackProxy.Create(type, send);
                            values.Add(value);
                        }
                        else
                            values.Add(parameter.HasDefaultValue ? parameter.DefaultValue : null);
                    }
                    var task = (Task)method.Invoke(endpoint.Service, values.ToArray());
                    if (await Task.WhenAny(task, Task.Delay(_settings.RequestTimeout)) != task)
                        throw new TimeoutException($"{method.Name} timed out after {_settings.RequestTimeout}.");
                    await task;
                    var result = task.GetType().IsGenericType ? task.GetType().GetProperty("Result").GetValue(task) : null;
                    reply["Result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result, Json);
                }
            }
            catch (Exception ex)
            {
                var inner = ex is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : ex;
                reply["Error"] = inner.GetType().Name + ": " + inner.Message;
            }
            return reply;
        }

        public void Dispose() => _stop.Cancel();

        /// <summary>Turns each call on the callback interface into a callback line to the client.</summary>
        private class CallbackProxy : RealProxy
        {
            private readonly Func<JObject, Task> _send;

            private CallbackProxy(Type type, Func<JObject, Task> send) : base(type) => _send = send;

            public static object Create(Type type, Func<JObject, Task> send) => new CallbackProxy(type, send).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Object's own methods (the container compares handed-in values with Equals) are
                // answered here, as the proxy itself, not sent to the client.
                if (call.MethodBase.DeclaringType == typeof(object))
                    return new ReturnMessage(call.MethodName == nameof(Equals) ? ReferenceEquals(GetTransparentProxy(), call.InArgs[0]) : call.MethodBase.Invoke(this, call.InArgs), null, 0, call.LogicalCallContext, call);
                var line = new JObject
                {
                    ["Callback"] = call.MethodName,
                    ["Args"] = new JArray(call.InArgs.Where(a => !(a is CancellationToken)).Select(a => a == null ? JValue.CreateNull() : JToken.FromObject(a, Json)))
                };
                var sent = _send(line);
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                object result = returnType == typeof(Task) ? sent : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
