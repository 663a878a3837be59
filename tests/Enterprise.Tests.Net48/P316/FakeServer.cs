using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Enterprise.Tests.P316
{
    /// <summary>A request as the fake server received it.</summary>
    internal sealed class Received
    {
        public string Method;
        public string Path;
        public NameValueCollection Query;
        public NameValueCollection Headers;
        public string ContentType;
        public byte[] Body;

        public string Text => Encoding.UTF8.GetString(Body);
    }

    /// <summary>
    /// An HTTP server on a free local port: each request is recorded and answered by the test's
    /// function (status, body); a null answer leaves the request unanswered.
    /// </summary>
    internal sealed class FakeServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public FakeServer(Func<Received, (int Status, byte[] Body)?> answer)
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    var received = new Received
                    {
                        Method = context.Request.HttpMethod,
                        Path = context.Request.Url.AbsolutePath,
                        Query = context.Request.QueryString,
                        Headers = context.Request.Headers,
                        ContentType = context.Request.ContentType,
                        Body = body.ToArray()
                    };
                    lock (Requests) Requests.Add(received);
                    var reply = answer(received);
                    if (reply == null) continue;
                    context.Response.StatusCode = reply.Value.Status;
                    context.Response.OutputStream.Write(reply.Value.Body, 0, reply.Value.Body.Length);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public List<Received> Requests { get; } = new List<Received>();

        public static (int, byte[])? Json(int status, string json) => (status, Encoding.UTF8.GetBytes(json));

        public void Dispose() => _listener.Close();
    }
}
