/*
 * Provides hooks that callers run around each HTTP request and response. Both PrepareRequest
 * overloads copy the header lists from the shared ClientConfig onto the request, but only for
 * names the request does not already carry. UpdateJsonSerializerSettings makes enums serialize by
 * name. ProcessResponse does nothing.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Clients;

[ExcludeFromCodeCoverage]
public class ClientBase
{
    private readonly ClientConfig _configuration;

    public ClientBase(ClientConfig configuration)
    {
        _configuration = configuration;
    }

    public ClientConfig Configuration => _configuration;

    /// <summary>
    /// The client and url arguments are ignored, so this overload has the same effect as the
    /// StringBuilder overload.
    /// </summary>
    public void PrepareRequest(HttpClient client, HttpRequestMessage request, string url)
    {
        OverrideHeaders(request);
    }

    public void PrepareRequest(HttpClient client, HttpRequestMessage request, StringBuilder urlBuilder)
    {
        OverrideHeaders(request);
    }

    public static void ProcessResponse(HttpClient client, HttpResponseMessage response)
    {
    }

    public static void UpdateJsonSerializerSettings(JsonSerializerOptions options)
    {
        // Enums are read and written as names. A value serialized as 2 would instead appear as its
        // member name.
        options.Converters.Add(new JsonStringEnumConverter());
    }

    private void OverrideHeaders(HttpRequestMessage request)
    {
        foreach (var (name, value) in Configuration.Headers)
        {
            // Headers already on the request are left alone, so a header set for one request wins
            // over the configured default. Each configured name adds all of its listed values.
            if (!request.Headers.Contains(name))
            {
                request.Headers.Add(name, value);
            }
        }
    }
}
