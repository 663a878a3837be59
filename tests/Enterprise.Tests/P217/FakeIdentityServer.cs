using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Enterprise.Tests.P217;

/// <summary>
/// The identity server's client and API resource endpoints on a loopback port, keeping what is
/// posted in memory; a missing item answers 404 with an error body. Its token endpoint issues a
/// client-credentials token while IssuesTokens is set, and an Orchestrator folders feed on the
/// same port accepts only that token.
/// </summary>
internal sealed class FakeIdentityServer : IDisposable
{
    private readonly HttpListener _listener;

    public FakeIdentityServer()
    {
        _listener = LoopbackPort.Http(out var url);
        Url = url.TrimEnd('/');
        _ = Task.Run(ServeAsync);
    }

    public string Url { get; }

    public ConcurrentDictionary<string, JObject> Clients { get; } = new(StringComparer.OrdinalIgnoreCase);

    public ConcurrentDictionary<string, JObject> ApiResources { get; } = new(StringComparer.OrdinalIgnoreCase);

    public ConcurrentBag<string> Authorizations { get; } = new();

    public bool IssuesTokens { get; set; } = true;

    private const string S2SToken = "s2s-token";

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

            Authorizations.Add(context.Request.Headers["Authorization"]);
            var segments = context.Request.Url!.AbsolutePath.Trim('/').Split('/');
            var store = segments.Length > 1 && segments[1] == "Client" ? Clients : ApiResources;
            var key = segments.Length > 2 ? Uri.UnescapeDataString(segments[2]) : null;
            var body = new StreamReader(context.Request.InputStream).ReadToEnd();

            var path = context.Request.Url.AbsolutePath.Trim('/');
            (int status, string response) = context.Request.HttpMethod switch
            {
                "POST" when path == "connect/token" => IssuesTokens
                    ? (200, $"{{\"access_token\":\"{S2SToken}\",\"token_type\":\"Bearer\",\"expires_in\":3600}}")
                    : (400, "{\"error\":\"invalid_client\"}"),
                "GET" when path == "odata/Folders" => context.Request.Headers["Authorization"] == $"Bearer {S2SToken}"
                    ? (200, "{\"value\":[]}")
                    : (401, "{}"),
                "GET" when key != null && store.TryGetValue(key, out var item) => (200, item.ToString()),
                "GET" => (404, "{\"StatusCode\":404,\"Message\":\"Not found\"}"),
                "POST" or "PUT" => Store(store, JObject.Parse(body)),
                _ => (405, "{}")
            };

            var bytes = Encoding.UTF8.GetBytes(response);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    private (int, string) Store(ConcurrentDictionary<string, JObject> store, JObject item)
    {
        store[(string)(item["ClientId"] ?? item["clientId"] ?? item["Name"] ?? item["name"])!] = item;
        return (200, "{}");
    }
}
