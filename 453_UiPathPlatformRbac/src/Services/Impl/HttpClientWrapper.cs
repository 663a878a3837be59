using System.Text;

using Newtonsoft.Json;

using UiPath.Platform.Rbac.Exceptions;

namespace UiPath.Platform.Rbac.Services.Impl;

/// <summary>
/// Initialize must be called before GetAsync or PostAsync; until then _client is null and the
/// request fails.
/// </summary>
internal class HttpClientWrapper : IHttpClientWrapper
{
    /// <summary>
    /// Dates are serialized in UTC ISO format and null properties are left out. The same settings
    /// apply to request bodies and responses.
    /// </summary>
    private readonly static JsonSerializerSettings DefaultSerializerSettings = new()
    {
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        DateFormatHandling = DateFormatHandling.IsoDateFormat,
        NullValueHandling = NullValueHandling.Ignore,
    };
    /// <summary>
    /// Built once and shared between calls, because Deserialize reads from a stream and needs a
    /// serializer rather than JsonConvert.
    /// </summary>
    private readonly static JsonSerializer DefaultSerializer = JsonSerializer.CreateDefault(DefaultSerializerSettings);

    private HttpClient? _client;

    /// <summary>
    /// Initializes the wrapper. Must be called prior to making requests.
    /// </summary>
    /// <param name="client"></param>
    public void Initialize(HttpClient client)
    {
        _client = client;
    }

    /// <summary>
    /// Performs a GET request to a specific URL and returns the content of the response as deserialized to the type T
    /// </summary>
    /// <typeparam name="T">The type to deserialize the response to</typeparam>
    /// <param name="requestUri">The URL where to make the GET request</param>
    public async Task<T> GetAsync<T>(string requestUri)
    {
        // The response is disposed after deserialization, which also releases its content stream.
        using var httpResponse = await TryClientAction(() => _client.GetAsync(requestUri));
        return await Deserialize<T>(httpResponse);
    }
    
    /// <summary>
    /// Performs a POST request to a specific URL and returns the content of the response as deserialized to the type T
    /// </summary>
    /// <typeparam name="T">The type to deserialize the response to</typeparam>
    /// <param name="requestUri">The URL where to make the POST request</param>
    /// <param name="content">The content of the request</param>
    public async Task<T> PostAsync<T>(string requestUri, object content)
    {
        var payload = CreateJsonHttpContent(content);
        // The payload is not disposed here; it is left to the HttpClient request.
        using var httpResponse = await TryClientAction(() => _client.PostAsync(requestUri, payload));
        return await Deserialize<T>(httpResponse);
    }

    /// <summary>
    /// Every failure becomes an HttpClientApiException: connection errors are wrapped, and
    /// non-success statuses carry the status code and response body.
    /// </summary>
    private async Task<HttpResponseMessage> TryClientAction(Func<Task<HttpResponseMessage>> clientAction)
    {
        HttpResponseMessage response;
        try
        {
            // Any exception here, including cancellation and timeout, is reported as a connection
            // error.
            response = await clientAction();
        }
        catch (Exception ex)
        {
            throw new HttpClientApiException("Error encountered when connecting", ex);
        }

        try
        {
            response.EnsureSuccessStatusCode();
            return response;
        }
        catch (HttpRequestException ex)
        {
            // The body is read before the content is disposed, so the error text is kept in the
            // exception.
            var content = await response.Content.ReadAsStringAsync();
            response?.Content?.Dispose();
            // The failing request URI and status are taken from the response, which always has
            // RequestMessage set after a send through HttpClient.
            throw new HttpClientApiException($"The call to {response.RequestMessage.RequestUri} failed with status {response.StatusCode}", response.StatusCode, ex, content);
        }
    }

    private HttpContent CreateJsonHttpContent(object content)
    {
        return new StringContent(JsonConvert.SerializeObject(content, DefaultSerializerSettings), Encoding.UTF8, "application/json");
    }

    private async Task<T> Deserialize<T>(HttpResponseMessage response)
    {
        await using var contentStream = await response.Content.ReadAsStreamAsync();
        using var sr = new StreamReader(contentStream);
        using var jsonReader = new JsonTextReader(sr);

        // An empty body deserializes to default(T) and does not throw.
        return DefaultSerializer.Deserialize<T>(jsonReader);
    }
}
