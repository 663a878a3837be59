using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Enterprise.Tests.P367;

/// <summary>
/// A loopback HTTP server on a free port that answers each request through the test's own
/// function of method, path and body, and keeps what it received.
/// </summary>
internal sealed class LoopbackServer : IDisposable
{
    private readonly HttpListener _listener;
    private readonly Func<string, string, string, (int Status, string Body)> _answer;

    public LoopbackServer(Func<string, string, string, (int Status, string Body)> answer)
    {
        _answer = answer;
        _listener = LoopbackPort.Http(out var url);
        Url = url.TrimEnd('/');
        _ = Task.Run(ServeAsync);
    }

    public string Url { get; }

    public ConcurrentQueue<(string Method, string Path, string Body, string Authorization)> Requests { get; } = new();

    public void Dispose() => _listener.Close();

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            var body = new StreamReader(context.Request.InputStream).ReadToEnd();
            var path = context.Request.Url!.AbsolutePath;
            Requests.Enqueue((context.Request.HttpMethod, path, body, context.Request.Headers["Authorization"]));
            var (status, response) = _answer(context.Request.HttpMethod, path, body);
            var bytes = Encoding.UTF8.GetBytes(response);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }
}
