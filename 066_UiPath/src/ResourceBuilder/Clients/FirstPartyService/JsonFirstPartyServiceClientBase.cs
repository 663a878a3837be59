/*
 * Acts as the base for clients that handle JSON through an injected IJsonSerializer. Its header,
 * response and enum-converter hooks match those of FirstPartyServiceClientBase. Its protected
 * helpers pass response-body reading and value-to-string conversion on to GeneratedClientSupport,
 * so derived clients share one serializer.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text.Json;
using System.Text;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService;

[ExcludeFromCodeCoverage]
public class JsonFirstPartyServiceClientBase
{
    protected readonly IJsonSerializer JsonSerializer;
    private readonly FirstPartyServiceClientConfig _configuration;

    public JsonFirstPartyServiceClientBase(FirstPartyServiceClientConfig configuration, IJsonSerializer jsonSerializer)
    {
        _configuration = configuration;
        JsonSerializer = jsonSerializer;
        // Copied once, so later edits to the config's ServiceName or ApiVersion are not seen here,
        // while Headers are read again on every request.
        ServiceName = _configuration.ServiceName;
        ApiVersion = _configuration.ApiVersion;
    }

    public FirstPartyServiceClientConfig Configuration => _configuration;

    public string ServiceName { get; }

    public string ApiVersion { get; }

    public void PrepareRequest(HttpClient client, HttpRequestMessage request, string url)
    {
        OverrideHeaders(request);
    }

    public void PrepareRequest(HttpClient client, HttpRequestMessage request, StringBuilder urlBuilder)
    {
        OverrideHeaders(request);
    }

    public void ProcessResponse(HttpClient client, HttpResponseMessage response)
    {
    }

    public void UpdateJsonSerializerSettings(JsonSerializerOptions options)
    {
        options.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter());
    }

    private void OverrideHeaders(HttpRequestMessage request)
    {
        foreach (var (key, value) in Configuration.Headers)
        {
            // Headers already on the request are kept, and configured values are added only for
            // missing names.
            if (!request.Headers.Contains(key))
            {
                request.Headers.Add(key, value);
            }
        }
    }

    protected Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(HttpResponseMessage response,
        IReadOnlyDictionary<string, IEnumerable<string>> headers, CancellationToken cancellationToken)
    {
        // The headers argument goes unused; only the serializer, response and token are passed on.
        return GeneratedClientSupport.ReadObjectResponseAsync<T>(JsonSerializer, response, cancellationToken);
    }

    protected static string ConvertToString(object value, System.Globalization.CultureInfo cultureInfo)
    {
        return GeneratedClientSupport.ConvertToString(value, cultureInfo);
    }
}

#pragma warning restore 1591
