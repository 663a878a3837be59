using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Enterprise.Tests.P181
{
    /// <summary>
    /// A local HTTP listener in the gateway's place: answers each path with the JSON set for it
    /// (a queue of answers is given out in turn, the last one repeating) and records every request.
    /// </summary>
    internal sealed class FakeGateway : IDisposable
    {
        private readonly HttpListener _listener;
        private readonly Dictionary<string, Queue<string>> _answers = new Dictionary<string, Queue<string>>();

        public string Url { get; }
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public FakeGateway()
        {
            _listener = LoopbackPort.Http(out var url);
            Url = url;
            Task.Run(Serve);
        }

        public FakeGateway Answer(string path, params string[] json)
        {
            lock (_answers) _answers[path] = new Queue<string>(json);
            return this;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                Requests.Enqueue($"{context.Request.HttpMethod} {path}" + (body.Length > 0 ? " " + body : ""));
                string answer = "null";
                lock (_answers)
                {
                    if (_answers.TryGetValue(path, out var queue))
                        answer = queue.Count > 1 ? queue.Dequeue() : queue.Peek();
                }
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
