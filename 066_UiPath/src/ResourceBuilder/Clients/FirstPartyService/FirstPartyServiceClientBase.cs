/*
 * Applies a per-service configuration to outgoing requests. Both PrepareRequest overloads ignore
 * the URL and only merge the configured headers into the request, and ProcessResponse leaves
 * responses as they are. The configuration is kept by reference, so headers added to it later
 * still reach each request.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Text.Json;
using System.Text;

namespace UiPath.ResourceBuilder.Clients.FirstPartyService;

[ExcludeFromCodeCoverage]
public class FirstPartyServiceClientBase
{
    private readonly FirstPartyServiceClientConfig _configuration;

    public FirstPartyServiceClientBase(FirstPartyServiceClientConfig configuration)
    {
        _configuration = configuration;
        // Name and version are copied once here, so later use of the config's setters does not
        // change these properties.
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
        // Makes enums read and write as their names instead of numbers.
        options.Converters.Add(new System.Text.Json.Serialization.JsonStringEnumConverter());
    }

    private void OverrideHeaders(HttpRequestMessage request)
    {
        foreach (var (key, value) in Configuration.Headers)
        {
            // A header already set on the request wins, and configured values are added only when
            // that name is missing.
            if (!request.Headers.Contains(key))
            {
                request.Headers.Add(key, value);
            }
        }
    }
}

[ExcludeFromCodeCoverage]
public class FirstPartyServiceClientConfig
{
    public Dictionary<string, List<string>> Headers { get; } = new Dictionary<string, List<string>>();

    public FirstPartyServiceClientConfig(string serviceName, string apiVersion)
    {
        ServiceName = serviceName;
        ApiVersion = apiVersion;
    }

    public string ServiceName { get; set; }

    public string ApiVersion { get; set; }
}
