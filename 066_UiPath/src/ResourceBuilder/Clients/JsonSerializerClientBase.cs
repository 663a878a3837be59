/*
 * Extends ClientBase with an IJsonSerializer that is used for reading response bodies. The
 * PrepareRequest and ProcessResponse members hide the base ones by re-declaring them and only
 * forward the call. Reading a response body and converting a value to a string are both handed to
 * GeneratedClientSupport, which receives this instance's serializer for the read.
 */
using System.Net.Http;
using System.Text;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Clients;

public class JsonSerializerClientBase : ClientBase
{
    /// <summary>
    /// Passed to GeneratedClientSupport on every call to ReadObjectResponseAsync.
    /// </summary>
    protected readonly IJsonSerializer JsonSerializer;

    public JsonSerializerClientBase(ClientConfig configuration, IJsonSerializer jsonSerializer)
        : base(configuration)
    {
        JsonSerializer = jsonSerializer;
    }

    public void PrepareRequest(HttpClient client, HttpRequestMessage request, string url)
    {
        base.PrepareRequest(client, request, url);
    }

    public void PrepareRequest(HttpClient client, HttpRequestMessage request, StringBuilder urlBuilder)
    {
        base.PrepareRequest(client, request, urlBuilder);
    }

    /// <summary>
    /// 'new' hides the base static method. A call made through either type runs the same empty base
    /// logic.
    /// </summary>
    public static new void ProcessResponse(HttpClient client, HttpResponseMessage response)
    {
        ClientBase.ProcessResponse(client, response);
    }

    protected Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(HttpResponseMessage response,
        IReadOnlyDictionary<string, IEnumerable<string>> headers, CancellationToken cancellationToken)
    {
        return GeneratedClientSupport.ReadObjectResponseAsync<T>(JsonSerializer, response, cancellationToken);
    }

    protected static string ConvertToString(object value, System.Globalization.CultureInfo cultureInfo)
    {
        return GeneratedClientSupport.ConvertToString(value, cultureInfo);
    }
}
